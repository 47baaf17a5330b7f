/*
 * Lets a user pick one CLS entry from a list and edit the set of ICD codes configured for it. The
 * first tab shows the list from objAdapters and binds the code and name boxes to its current row.
 * Opening the second tab creates the current.cauhinh_cls_icd table if needed, then loads the
 * available codes into dtICD and the configured codes into dtChon for the code in txtMaCLS. The
 * four transfer buttons move rows between these two tables, which stay the grids' data sources.
 * btnAdd and btnClose enter and leave edit mode, and their captions record which mode the form is
 * in: entering snapshots both tables, saving hands dtChon to updateCauHinh, and cancelling
 * restores the snapshots.
 */
using System;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraTab;
using LibraryApp;
using OT.Common;

namespace Treat.MR.Forms
{
    public class XfrmDMCLS : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Used for every database call here: loading the CLS list, the two ICD lists, checking and
        /// creating the table, and saving.
        /// </summary>
        private Classes.Adapters objAdapters = new Classes.Adapters();
        /// <summary>
        /// Codes still available for the current CLS, bound to dgICD. LoadICD, btnChonAll and the
        /// cancel path replace it with a new instance, so always reach it through this field rather
        /// than through a saved reference.
        /// </summary>
        private DataTable dtICD = new DataTable();
        /// <summary>
        /// Copy of dtICD taken when edit mode starts. Restored by the cancel path and reset to an
        /// empty table after a save.
        /// </summary>
        private DataTable dtICD_Old = new DataTable();
        /// <summary>
        /// Codes configured for the current CLS, bound to dgCauHinh. This is the table the save
        /// passes to updateCauHinh.
        /// </summary>
        private DataTable dtChon = new DataTable();
        /// <summary>
        /// Copy of dtChon taken when edit mode starts, paired with dtICD_Old.
        /// </summary>
        private DataTable dtChon_Old = new DataTable();

        public XfrmDMCLS()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gives each group box half the working area minus 35 pixels, so a 1366-pixel-wide area
        /// yields 1366 / 2 - 35 = 648 each. The form then starts in view mode, loads the list and
        /// binds the boxes. dataBinding must run after LoadCLS because it binds to whatever
        /// dgDanhMuc.DataSource holds at that moment.
        /// </summary>
        private void XfrmDMCLS_Load(System.Object sender, System.EventArgs e)
        {
            System.Drawing.Size size = System.Windows.Forms.SystemInformation.WorkingArea.Size;
            grDanhMuc.Width = size.Width / 2 - 35;
            grCauHinh.Width = size.Width / 2 - 35;

            try
            {
                setButton(2);
                LoadCLS();
                dataBinding();
            }
            catch (Exception ex)
            {
                XMsgBox.Error("Lỗi !", ex);
            }
        }
        private void dgDanhMuc_Click(System.Object sender, System.EventArgs e)
        {
        }
        #region Method

        /// <summary>
        /// Enables or disables the four transfer buttons together. setButton calls this with true
        /// for edit mode and false for view mode.
        /// </summary>
        private void setButtonEnable(bool flag)
        {
            clsCommon.setStatus(btnChon1, flag);
            clsCommon.setStatus(btnChonAll, flag);
            clsCommon.setStatus(btnBochon1, flag);
            clsCommon.setStatus(btnBoChonAll, flag);
        }
        private void LoadCLS()
        {
            // Clearing the source first drops the old binding before the freshly loaded list is
            // attached.
            dgDanhMuc.DataSource = null;
            dgDanhMuc.DataSource = objAdapters.getCanLamSang();
        }
        private void LoadICD()
        {
            // The code comes from txtMaCLS, which follows the row focused in the first tab, so the
            // lists always belong to that CLS.
            dtICD = objAdapters.getICD(txtMaCLS.Text);
            dgICD.DataSource = null;
            dgICD.DataSource = dtICD;
        }
        private void LoadCauHinh()
        {
            dtChon = objAdapters.getCauHinh(txtMaCLS.Text);
            dgCauHinh.DataSource = null;
            dgCauHinh.DataSource = dtChon;
        }
        /// <summary>
        /// Binds both boxes to the same list object the grid shows, so they follow its current row.
        /// Clearing first matters on a repeat call, because WinForms throws when a second binding
        /// is added for the same property.
        /// </summary>
        private void dataBinding()
        {
            txtMaCLS.DataBindings.Clear();
            txtTenCLS.DataBindings.Clear();

            txtMaCLS.DataBindings.Add("Text", dgDanhMuc.DataSource, "macls");
            txtTenCLS.DataBindings.Add("Text", dgDanhMuc.DataSource, "tencls");
        }
        #endregion

        #region Event
        private void xTab_SelectedPageChanged(object sender, TabPageChangedEventArgs e)
        {
            try
            {
                // Only the configuration page does any work. Returning to the list page leaves the
                // two tables as they are.
                switch (xTab.SelectedTabPage.Name)
                {
                    case "xDMCLS":
                        break;
                    case "xCauHinh":
                        // The table is created only when checkTableExists reports false for the
                        // count query. It then holds just the CLS code and the ICD code.
                        if (!objAdapters.checkTableExists("SELECT COUNT(*) FROM current.cauhinh_cls_icd"))
                        {
                            objAdapters.insertTable("CREATE TABLE current.cauhinh_cls_icd ( macls VARCHAR(20) NOT NULL, maicd VARCHAR(20) NOT NULL)");
                        }
                        grCauHinh.Text = "Cấu hình CLS : [" + txtMaCLS.Text + "] " + txtTenCLS.Text;
                        // Both loads read txtMaCLS, so every entry to this tab reloads both grids
                        // for the CLS focused in the first tab. setTab locks the first tab during
                        // editing so this reload cannot run over unsaved moves.
                        LoadICD();
                        LoadCauHinh();

                        dgICD.Select();
                        break;
                }
            }
            catch (Exception ex)
            {
                XMsgBox.Error("Lỗi !", ex);
            }
        }

        /// <summary>
        /// Shades every second data row. Group rows and the auto-filter row have negative handles,
        /// so the first check leaves them unstyled. Handles 0, 2 and 4 become Azure, while 1 and 3
        /// keep the default colour.
        /// </summary>
        private void viewICD_RowCellStyle(System.Object sender, DevExpress.XtraGrid.Views.Grid.RowCellStyleEventArgs e)
        {
            if (e.RowHandle >= 0)
            {
                if (e.RowHandle % 2 == 0)
                {
                    e.Appearance.BackColor = System.Drawing.Color.Azure;
                }
            }
        }

        /// <summary>
        /// Same alternate shading as viewICD, applied to the configured grid.
        /// </summary>
        private void viewCauHinh_RowCellStyle(System.Object sender, DevExpress.XtraGrid.Views.Grid.RowCellStyleEventArgs e)
        {
            if (e.RowHandle >= 0)
            {
                if (e.RowHandle % 2 == 0)
                {
                    e.Appearance.BackColor = System.Drawing.Color.Azure;
                }
            }
        }

        /// <summary>
        /// Same alternate shading, applied to the CLS list. Its grouping by diengiai produces the
        /// negative handles that are skipped here.
        /// </summary>
        private void viewDanhMuc_RowCellStyle(System.Object sender, DevExpress.XtraGrid.Views.Grid.RowCellStyleEventArgs e)
        {
            if (e.RowHandle >= 0)
            {
                if (e.RowHandle % 2 == 0)
                {
                    e.Appearance.BackColor = System.Drawing.Color.Azure;
                }
            }
        }
        /// <summary>
        /// Moves the focused available row into dtChon, removes it from dtICD, then focuses the
        /// moved row in the configured grid.
        /// </summary>
        private void btnChon1_Click(object sender, EventArgs e)
        {
            try
            {
                // If no data row is focused, the cell value is null and ToString throws. The catch
                // below turns that into a "no data selected" warning.
                string maICD = viewICD.GetRowCellValue(viewICD.FocusedRowHandle, "maicd").ToString();
                if (maICD.Length > 0)
                {
                    DataRow drChon = dtChon.NewRow();
                    drChon["maicd"] = maICD;
                    drChon["tenviet"] = viewICD.GetRowCellValue(viewICD.FocusedRowHandle, "tenviet").ToString();
                    drChon["manhom"] = viewICD.GetRowCellValue(viewICD.FocusedRowHandle, "manhom").ToString();
                    drChon["tennhom"] = viewICD.GetRowCellValue(viewICD.FocusedRowHandle, "tennhom").ToString();
                    drChon["maphan"] = viewICD.GetRowCellValue(viewICD.FocusedRowHandle, "maphan").ToString();
                    drChon["tenphan"] = viewICD.GetRowCellValue(viewICD.FocusedRowHandle, "tenphan").ToString();
                    dtChon.Rows.Add(drChon);
                    // AcceptChanges leaves every row in the Unchanged state, so the table carries
                    // no pending add flags.
                    dtChon.AcceptChanges();

                    // Only the first row with this code is removed, so a duplicate code would stay
                    // in the list.
                    DataRow[] drdelete = dtICD.Select("maicd='" + maICD + "'");
                    if (drdelete.GetLength(0) > 0)
                    {
                        dtICD.Rows.Remove(drdelete[0]);
                        dtICD.AcceptChanges();
                    }
                    dgCauHinh.DataSource = null;
                    dgCauHinh.DataSource = dtChon;

                    // The moved row was appended, so the row found is normally the last one. If
                    // dtChon already held the same code, the earlier row gets focus instead.
                    setPosition(this, "maicd", maICD, (DataTable)dgCauHinh.DataSource);
                    dgCauHinh.Select();
                }
            }
            catch (Exception ex)
            {
                // The catch recognises a null reference by its message text. Any other exception
                // shows as a general error.
                if (ex.ToString().IndexOf("Object reference not set to an instance of an object") != -1)
                {
                    XMsgBox.Warn("Chưa chọn dữ liệu !");
                }
                else
                {
                    XMsgBox.Error("Lỗi !", ex);
                }
            }
        }
        /// <summary>
        /// Focuses the first row of dt whose column name equals value by moving the form's currency
        /// position for dt. Single quotes are doubled, so O'B becomes the filter maicd ='O''B'.
        /// When nothing matches, the position stays where it was.
        /// </summary>
        private void setPosition(System.Windows.Forms.Form frm, string name, string value, DataTable dt)
        {
            //tìm kiếm
            System.Data.DataRow[] dr = dt.Select(name + " ='" + value.Replace("'", "''") + "'");
            if (dr.GetLength(0) > 0)
            {
                //set vị trí
                frm.BindingContext[dt].Position = dt.Rows.IndexOf(dr[0]);
            }
        }
        /// <summary>
        /// Moves every row that passes the available grid's filter (viewICD.RowFilter, which its
        /// auto-filter row sets) into the chosen list.
        /// Rows hidden by the filter stay available. For example, with 10 rows and a filter
        /// matching 3, the 3 are merged into dtChon and the 7 others become the new dtICD.
        /// </summary>
        private void btnChonAll_Click(object sender, EventArgs e)
        {
            try
            {
                DataTable dtcopy = dtICD.Copy();
                // Holds the rows that pass the grid's filter. An empty filter lets every current
                // row through.
                DataTable dtcopy1 = new DataView(dtICD, viewICD.RowFilter, "", DataViewRowState.CurrentRows).ToTable();
                DataTable dtaddnew;
                var filter = viewICD.RowFilter;
                // With no filter, every row moves across, so the remaining table is an empty clone
                // that keeps only the columns.
                if (filter.Trim().Equals(""))
                {
                    dtaddnew = dtcopy.Clone();
                }
                else
                {
                    // Negating the filter keeps exactly the rows that were not selected.
                    dtcopy.DefaultView.RowFilter = " NOT (" + filter + ")";
                    dtaddnew = dtcopy.DefaultView.ToTable();
                }

                if (dtcopy1.Rows.Count > 0)
                {
                    // Nothing changes unless at least one row passes the filter and the user
                    // confirms.
                    if (XMsgBox.Ques("Đồng ý chọn tất cả?"))
                    {
                        this.Cursor = Cursors.WaitCursor;

                        dtChon.Merge(dtcopy1);
                        dgCauHinh.DataSource = null;
                        dgCauHinh.DataSource = dtChon;

                        // dtICD becomes a new table, and dgICD is pointed at it, so both field and
                        // grid stay in step.
                        dtICD = dtaddnew.Copy();
                        dgICD.DataSource = dtICD;
                        this.Cursor = Cursors.Default;
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex.ToString().IndexOf("Object reference not set to an instance of an object") != -1)
                {
                    XMsgBox.Warn("Chưa chọn dữ liệu !");
                }
                else
                {
                    XMsgBox.Error("Lỗi !", ex);
                }
            }
        }
        /// <summary>
        /// Mirror of btnChon1: moves the focused configured row back into dtICD and focuses it
        /// there.
        /// </summary>
        private void btnBochon1_Click(object sender, EventArgs e)
        {
            try
            {
                string maICD = viewCauHinh.GetRowCellValue(viewCauHinh.FocusedRowHandle, "maicd").ToString();
                if (maICD.Length > 0)
                {
                    DataRow drChon = dtICD.NewRow();
                    drChon["maicd"] = maICD;
                    drChon["tenviet"] = viewCauHinh.GetRowCellValue(viewCauHinh.FocusedRowHandle, "tenviet").ToString();
                    drChon["manhom"] = viewCauHinh.GetRowCellValue(viewCauHinh.FocusedRowHandle, "manhom").ToString();
                    drChon["tennhom"] = viewCauHinh.GetRowCellValue(viewCauHinh.FocusedRowHandle, "tennhom").ToString();
                    drChon["maphan"] = viewCauHinh.GetRowCellValue(viewCauHinh.FocusedRowHandle, "maphan").ToString();
                    drChon["tenphan"] = viewCauHinh.GetRowCellValue(viewCauHinh.FocusedRowHandle, "tenphan").ToString();
                    dtICD.Rows.Add(drChon);
                    dtICD.AcceptChanges();

                    // The lookup uses the code unescaped, unlike setPosition, and only the first
                    // match is removed.
                    DataRow[] drdelete = dtChon.Select("maicd='" + maICD + "'");
                    if (drdelete.GetLength(0) > 0)
                    {
                        dtChon.Rows.Remove(drdelete[0]);
                        dtChon.AcceptChanges();
                    }
                    dgICD.DataSource = null;
                    dgICD.DataSource = dtICD;

                    setPosition(this, "maicd", maICD, (DataTable)dgICD.DataSource);
                    dgICD.Select();
                }
            }
            catch (Exception ex)
            {
                if (ex.ToString().IndexOf("Object reference not set to an instance of an object") != -1)
                {
                    XMsgBox.Warn("Chưa chọn dữ liệu !");
                }
                else
                {
                    XMsgBox.Error("Lỗi !", ex);
                }
            }
        }
        /// <summary>
        /// Mirror of btnChonAll in the other direction. For example, with 5 configured rows and no
        /// filter, all 5 are merged into dtICD and dtChon becomes an empty clone.
        /// </summary>
        private void btnBoChonAll_Click(object sender, EventArgs e)
        {
            try
            {
                DataTable dtcopy = dtChon.Copy();
                DataTable dtcopy1 = new DataView(dtChon, viewCauHinh.RowFilter, "", DataViewRowState.CurrentRows).ToTable();
                DataTable dtaddnew;
                var filter = viewCauHinh.RowFilter;
                if (filter.Trim().Equals(""))
                {
                    dtaddnew = dtcopy.Clone();
                }
                else
                {
                    dtcopy.DefaultView.RowFilter = " NOT (" + filter + ")";
                    dtaddnew = dtcopy.DefaultView.ToTable();
                }

                if (dtcopy1.Rows.Count > 0)
                {
                    if (XMsgBox.Ques("Đồng ý bỏ chọn tất cả?"))
                    {
                        this.Cursor = Cursors.WaitCursor;

                        // Merged first, before dtChon is replaced, so the rows cannot be lost
                        // between the two steps.
                        dtICD.Merge(dtcopy1);
                        dgICD.DataSource = null;
                        dgICD.DataSource = dtICD;

                        dtChon = dtaddnew.Copy();
                        dgCauHinh.DataSource = dtChon;
                        this.Cursor = Cursors.Default;
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex.ToString().IndexOf("Object reference not set to an instance of an object") != -1)
                {
                    XMsgBox.Warn("Chưa chọn dữ liệu !");
                }
                else
                {
                    XMsgBox.Error("Lỗi !", ex);
                }
            }
        }
        /// <summary>
        /// Both footer buttons are wired here and told apart by control name. Their captions, set
        /// by setButton, decide which branch runs.
        /// </summary>
        private void Button_Click(System.Object sender, System.EventArgs e)
        {
            try
            {
                string strName = ((Control)sender).Name;
                switch (strName)
                {
                    case "btnAdd":
                        // "Cập nhật" is the view-mode caption, so this branch starts editing.
                        if (btnAdd.Text == "Cập nhật")
                        {
                            // Copy makes independent snapshots, so later row moves in dtICD and
                            // dtChon leave them untouched.
                            dtICD_Old = dtICD.Copy();

                            dtChon_Old = dtChon.Copy();

                            // Disables the list tab while editing on the configuration tab, which
                            // keeps txtMaCLS from changing before the save.
                            setTab(xTab.SelectedTabPage.Name, false);
                            dgICD.Select();
                            setButton(1);
                        }
                        else
                        {
                            this.Cursor = Cursors.WaitCursor;

                            // dgCauHinh.DataSource is dtChon on every path that rebinds it. The
                            // save is keyed to the code shown in txtMaCLS.
                            objAdapters.updateCauHinh((DataTable)dgCauHinh.DataSource, txtMaCLS.Text);
                            // The snapshots are dropped only once the save went through, so that
                            // "Bỏ qua" still puts both grids back after a failed save.
                            dtChon_Old = new DataTable();
                            dtICD_Old = new DataTable();

                            this.Cursor = Cursors.Default;
                            setTab(xTab.SelectedTabPage.Name, true);
                            setButton(2);
                        }
                        break;
                    case "btnClose":
                        // In edit mode this button reads "Bỏ qua". Both grids go back to the
                        // snapshots taken when editing started, the tabs are unlocked and view
                        // mode is restored.
                        if (btnClose.Text == "Bỏ qua")
                        {
                            dtICD = dtICD_Old.Copy();
                            dtChon = dtChon_Old.Copy();
                            // Both grids are pointed at the restored copies, because the fields
                            // now reference new tables.
                            dgICD.DataSource = dtICD;
                            dgCauHinh.DataSource = dtChon;
                            setTab(xTab.SelectedTabPage.Name, true);

                            setButton(2);
                        }
                        else
                        {
                            // Outside edit mode this button reads "Đóng" and closes the form.
                            this.Dispose();
                            this.Close();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Resets the cursor after a failed save, which otherwise leaves the wait cursor
                // set.
                this.Cursor = Cursors.Default;
                if (ex.ToString().IndexOf("Object reference not set to an instance of an object") != -1)
                {
                    XMsgBox.Warn("Chưa chọn dữ liệu !");
                }
                else
                {
                    XMsgBox.Error("Lỗi !", ex);
                }
            }
        }
        /// <summary>
        /// Mode 1 is edit mode (Lưu and Bỏ qua, transfer buttons on) and mode 2 is view mode (Cập
        /// nhật and Đóng, transfer buttons off). Button_Click compares these exact captions, so any
        /// change to them must be made in both places. Image indexes follow the key order in
        /// InitializeComponent: 0 Edit, 1 Save, 2 Abort, 3 Close. Any other number changes nothing.
        /// </summary>
        private void setButton(int num)
        {
            switch (num)
            {
                case 1:
                    btnAdd.Text = "Lưu";
                    btnAdd.Image = imglist.Images[1];
                    btnClose.Text = "Bỏ qua";
                    btnClose.Image = imglist.Images[2];
                    setButtonEnable(true);
                    break;
                case 2:
                    btnAdd.Text = "Cập nhật";
                    btnAdd.Image = imglist.Images[0];
                    btnClose.Text = "Đóng";
                    btnClose.Image = imglist.Images[3];
                    setButtonEnable(false);
                    break;
            }
        }
        /// <summary>
        /// True unlocks both pages. False locks only when the current page is the configuration
        /// tab, by disabling the list tab. From the list tab, or any other page name, both pages
        /// stay enabled or unchanged.
        /// </summary>
        private void setTab(string pName, bool flag)
        {
            if (flag)
            {
                xDMCLS.PageEnabled = true;
                xCauHinh.PageEnabled = true;
            }
            else
            {
                switch (pName)
                {
                    case "xDMCLS":
                        xDMCLS.PageEnabled = true;
                        xCauHinh.PageEnabled = true;
                        break;
                    case "xCauHinh":
                        xDMCLS.PageEnabled = false;
                        xCauHinh.PageEnabled = true;
                        break;
                }
            }
        }

        #endregion

        #region Form Designer
        private DevExpress.XtraTab.XtraTabControl xTab;
        private DevExpress.XtraTab.XtraTabPage xDMCLS;
        private DevExpress.XtraTab.XtraTabPage xCauHinh;
        private DevExpress.XtraEditors.GroupControl grButton;
        private DevExpress.XtraEditors.GroupControl grCauHinh;
        private DevExpress.XtraEditors.GroupControl grDanhMuc;
        private DevExpress.XtraEditors.GroupControl groupControl1;
        private DevExpress.XtraEditors.SimpleButton btnChon1;
        private DevExpress.XtraEditors.SimpleButton btnBoChonAll;
        private DevExpress.XtraEditors.SimpleButton btnBochon1;
        private DevExpress.XtraEditors.SimpleButton btnChonAll;
        private DevExpress.XtraEditors.SimpleButton btnClose;
        private DevExpress.XtraEditors.SimpleButton btnAdd;
        private DevExpress.XtraGrid.GridControl dgDanhMuc;
        private DevExpress.XtraGrid.Views.Grid.GridView viewDanhMuc;
        private DevExpress.XtraGrid.Columns.GridColumn macls;
        private DevExpress.XtraGrid.Columns.GridColumn tencls;
        private DevExpress.XtraGrid.Columns.GridColumn dvt;
        private DevExpress.XtraGrid.Columns.GridColumn kho;
        private DevExpress.XtraGrid.Columns.GridColumn diengiai;
        private DevExpress.XtraEditors.TextEdit txtTenCLS;
        private DevExpress.XtraEditors.TextEdit txtMaCLS;
        private DevExpress.XtraGrid.GridControl dgICD;
        private DevExpress.XtraGrid.Views.Grid.GridView viewICD;
        private DevExpress.XtraGrid.Columns.GridColumn maicd;
        private DevExpress.XtraGrid.Columns.GridColumn tenviet;
        private DevExpress.XtraGrid.Columns.GridColumn manhom;
        private DevExpress.XtraGrid.Columns.GridColumn tennhom;
        private DevExpress.XtraGrid.Columns.GridColumn maphan;
        private DevExpress.XtraGrid.Columns.GridColumn tenphan;
        private DevExpress.XtraGrid.GridControl dgCauHinh;
        private DevExpress.XtraGrid.Views.Grid.GridView viewCauHinh;
        private DevExpress.XtraGrid.Columns.GridColumn maicd2;
        private DevExpress.XtraGrid.Columns.GridColumn tenviet2;
        private DevExpress.XtraGrid.Columns.GridColumn manhom2;
        private DevExpress.XtraGrid.Columns.GridColumn nhom2;
        private DevExpress.XtraGrid.Columns.GridColumn maphan2;
        private DevExpress.XtraGrid.Columns.GridColumn tenphan2;
        private System.Windows.Forms.ImageList imglist;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes the designer component container, which owns imglist, before the base form
        /// cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the two tabs and wires the Load, tab-change, row-style and button events. Both
        /// footer buttons share Button_Click. With GroupCount 1, the first sorted column becomes
        /// the grouping column, so viewICD groups by tennhom and viewDanhMuc by diengiai. The
        /// auto-filter rows set the RowFilter values that the select-all buttons read.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(XfrmDMCLS));
            this.xTab = new DevExpress.XtraTab.XtraTabControl();
            this.xDMCLS = new DevExpress.XtraTab.XtraTabPage();
            this.dgDanhMuc = new DevExpress.XtraGrid.GridControl();
            this.viewDanhMuc = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.macls = new DevExpress.XtraGrid.Columns.GridColumn();
            this.tencls = new DevExpress.XtraGrid.Columns.GridColumn();
            this.dvt = new DevExpress.XtraGrid.Columns.GridColumn();
            this.kho = new DevExpress.XtraGrid.Columns.GridColumn();
            this.diengiai = new DevExpress.XtraGrid.Columns.GridColumn();
            this.txtTenCLS = new DevExpress.XtraEditors.TextEdit();
            this.txtMaCLS = new DevExpress.XtraEditors.TextEdit();
            this.xCauHinh = new DevExpress.XtraTab.XtraTabPage();
            this.grButton = new DevExpress.XtraEditors.GroupControl();
            this.btnBoChonAll = new DevExpress.XtraEditors.SimpleButton();
            this.btnBochon1 = new DevExpress.XtraEditors.SimpleButton();
            this.btnChonAll = new DevExpress.XtraEditors.SimpleButton();
            this.btnChon1 = new DevExpress.XtraEditors.SimpleButton();
            this.grCauHinh = new DevExpress.XtraEditors.GroupControl();
            this.dgCauHinh = new DevExpress.XtraGrid.GridControl();
            this.viewCauHinh = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.maicd2 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.tenviet2 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.manhom2 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.nhom2 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.maphan2 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.tenphan2 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.grDanhMuc = new DevExpress.XtraEditors.GroupControl();
            this.dgICD = new DevExpress.XtraGrid.GridControl();
            this.viewICD = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.maicd = new DevExpress.XtraGrid.Columns.GridColumn();
            this.tenviet = new DevExpress.XtraGrid.Columns.GridColumn();
            this.manhom = new DevExpress.XtraGrid.Columns.GridColumn();
            this.tennhom = new DevExpress.XtraGrid.Columns.GridColumn();
            this.maphan = new DevExpress.XtraGrid.Columns.GridColumn();
            this.tenphan = new DevExpress.XtraGrid.Columns.GridColumn();
            this.groupControl1 = new DevExpress.XtraEditors.GroupControl();
            this.btnClose = new DevExpress.XtraEditors.SimpleButton();
            this.btnAdd = new DevExpress.XtraEditors.SimpleButton();
            this.imglist = new System.Windows.Forms.ImageList();
            ((System.ComponentModel.ISupportInitialize)(this.xTab)).BeginInit();
            this.xTab.SuspendLayout();
            this.xDMCLS.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgDanhMuc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewDanhMuc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtTenCLS.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMaCLS.Properties)).BeginInit();
            this.xCauHinh.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grButton)).BeginInit();
            this.grButton.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grCauHinh)).BeginInit();
            this.grCauHinh.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgCauHinh)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewCauHinh)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grDanhMuc)).BeginInit();
            this.grDanhMuc.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgICD)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewICD)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).BeginInit();
            this.groupControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // xTab
            // 
            this.xTab.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xTab.Location = new System.Drawing.Point(0, 0);
            this.xTab.Name = "xTab";
            this.xTab.SelectedTabPage = this.xDMCLS;
            this.xTab.Size = new System.Drawing.Size(817, 434);
            this.xTab.TabIndex = 0;
            this.xTab.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.xDMCLS,
            this.xCauHinh});
            this.xTab.SelectedPageChanged += new DevExpress.XtraTab.TabPageChangedEventHandler(this.xTab_SelectedPageChanged);
            // 
            // xDMCLS
            // 
            this.xDMCLS.Controls.Add(this.dgDanhMuc);
            this.xDMCLS.Controls.Add(this.txtTenCLS);
            this.xDMCLS.Controls.Add(this.txtMaCLS);
            this.xDMCLS.Name = "xDMCLS";
            this.xDMCLS.Size = new System.Drawing.Size(811, 406);
            this.xDMCLS.Text = "Danh mục cận lâm sàng";
            // 
            // dgDanhMuc
            // 
            this.dgDanhMuc.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgDanhMuc.EmbeddedNavigator.TextStringFormat = "Dòng : {0} / {1}";
            this.dgDanhMuc.Location = new System.Drawing.Point(0, 0);
            this.dgDanhMuc.MainView = this.viewDanhMuc;
            this.dgDanhMuc.Name = "dgDanhMuc";
            this.dgDanhMuc.Size = new System.Drawing.Size(811, 406);
            this.dgDanhMuc.TabIndex = 0;
            this.dgDanhMuc.UseEmbeddedNavigator = true;
            this.dgDanhMuc.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewDanhMuc});
            this.dgDanhMuc.Click += new System.EventHandler(this.dgDanhMuc_Click);
            // 
            // viewDanhMuc
            // 
            this.viewDanhMuc.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.macls,
            this.tencls,
            this.dvt,
            this.kho,
            this.diengiai});
            this.viewDanhMuc.GridControl = this.dgDanhMuc;
            this.viewDanhMuc.GroupCount = 1;
            this.viewDanhMuc.Name = "viewDanhMuc";
            this.viewDanhMuc.OptionsBehavior.AutoExpandAllGroups = true;
            this.viewDanhMuc.OptionsPrint.ExpandAllDetails = true;
            this.viewDanhMuc.OptionsView.ShowAutoFilterRow = true;
            this.viewDanhMuc.OptionsView.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
            this.viewDanhMuc.OptionsView.ShowDetailButtons = false;
            this.viewDanhMuc.OptionsView.ShowFooter = true;
            this.viewDanhMuc.OptionsView.ShowGroupPanel = false;
            this.viewDanhMuc.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.diengiai, DevExpress.Data.ColumnSortOrder.Descending)});
            this.viewDanhMuc.RowCellStyle += new DevExpress.XtraGrid.Views.Grid.RowCellStyleEventHandler(this.viewDanhMuc_RowCellStyle);
            // 
            // macls
            // 
            this.macls.AppearanceHeader.Options.UseTextOptions = true;
            this.macls.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.macls.Caption = "Mã CLS";
            this.macls.FieldName = "macls";
            this.macls.Name = "macls";
            this.macls.OptionsColumn.AllowEdit = false;
            this.macls.Visible = true;
            this.macls.VisibleIndex = 0;
            this.macls.Width = 81;
            // 
            // tencls
            // 
            this.tencls.AppearanceHeader.Options.UseTextOptions = true;
            this.tencls.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.tencls.Caption = "Tên CLS";
            this.tencls.FieldName = "tencls";
            this.tencls.Name = "tencls";
            this.tencls.OptionsColumn.AllowEdit = false;
            this.tencls.Visible = true;
            this.tencls.VisibleIndex = 1;
            this.tencls.Width = 648;
            // 
            // dvt
            // 
            this.dvt.AppearanceHeader.Options.UseTextOptions = true;
            this.dvt.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.dvt.Caption = "ĐVT";
            this.dvt.FieldName = "dvt";
            this.dvt.Name = "dvt";
            this.dvt.OptionsColumn.AllowEdit = false;
            this.dvt.Visible = true;
            this.dvt.VisibleIndex = 2;
            this.dvt.Width = 64;
            // 
            // kho
            // 
            this.kho.AppearanceHeader.Options.UseTextOptions = true;
            this.kho.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.kho.Caption = "kho";
            this.kho.FieldName = "kho";
            this.kho.Name = "kho";
            this.kho.OptionsColumn.AllowEdit = false;
            // 
            // diengiai
            // 
            this.diengiai.AppearanceHeader.Options.UseTextOptions = true;
            this.diengiai.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.diengiai.Caption = "Kho";
            this.diengiai.FieldName = "diengiai";
            this.diengiai.Name = "diengiai";
            this.diengiai.OptionsColumn.AllowEdit = false;
            this.diengiai.Visible = true;
            this.diengiai.VisibleIndex = 3;
            this.diengiai.Width = 424;
            // 
            // txtTenCLS
            // 
            this.txtTenCLS.Location = new System.Drawing.Point(199, 215);
            this.txtTenCLS.Name = "txtTenCLS";
            this.txtTenCLS.Size = new System.Drawing.Size(148, 20);
            this.txtTenCLS.TabIndex = 2;
            // 
            // txtMaCLS
            // 
            this.txtMaCLS.Location = new System.Drawing.Point(93, 215);
            this.txtMaCLS.Name = "txtMaCLS";
            this.txtMaCLS.Size = new System.Drawing.Size(100, 20);
            this.txtMaCLS.TabIndex = 1;
            // 
            // xCauHinh
            // 
            this.xCauHinh.Controls.Add(this.grButton);
            this.xCauHinh.Controls.Add(this.grCauHinh);
            this.xCauHinh.Controls.Add(this.grDanhMuc);
            this.xCauHinh.Controls.Add(this.groupControl1);
            this.xCauHinh.Name = "xCauHinh";
            this.xCauHinh.Size = new System.Drawing.Size(811, 406);
            this.xCauHinh.Text = "Cấu hình bệnh ICD10";
            // 
            // grButton
            // 
            this.grButton.Controls.Add(this.btnBoChonAll);
            this.grButton.Controls.Add(this.btnBochon1);
            this.grButton.Controls.Add(this.btnChonAll);
            this.grButton.Controls.Add(this.btnChon1);
            this.grButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grButton.Location = new System.Drawing.Point(367, 0);
            this.grButton.Name = "grButton";
            this.grButton.Size = new System.Drawing.Size(63, 355);
            this.grButton.TabIndex = 3;
            // 
            // btnBoChonAll
            //
            this.btnBoChonAll.Anchor = ((AnchorStyles)((AnchorStyles.Top)));
            this.btnBoChonAll.Location = new System.Drawing.Point(7, 310);
            this.btnBoChonAll.Name = "btnBoChonAll";
            this.btnBoChonAll.Size = new System.Drawing.Size(49, 23);
            this.btnBoChonAll.TabIndex = 3;
            this.btnBoChonAll.Text = "<<";
            this.btnBoChonAll.Click += new System.EventHandler(this.btnBoChonAll_Click);
            // 
            // btnBochon1
            // 
            this.btnBochon1.Anchor = ((AnchorStyles)((AnchorStyles.Top)));
            this.btnBochon1.Location = new System.Drawing.Point(7, 284);
            this.btnBochon1.Name = "btnBochon1";
            this.btnBochon1.Size = new System.Drawing.Size(49, 23);
            this.btnBochon1.TabIndex = 2;
            this.btnBochon1.Text = "<";
            this.btnBochon1.Click += new System.EventHandler(this.btnBochon1_Click);
            // 
            // btnChonAll
            //
            this.btnChonAll.Anchor = ((AnchorStyles)((AnchorStyles.Top)));
            this.btnChonAll.Location = new System.Drawing.Point(7, 208);
            this.btnChonAll.Name = "btnChonAll";
            this.btnChonAll.Size = new System.Drawing.Size(49, 23);
            this.btnChonAll.TabIndex = 1;
            this.btnChonAll.Text = ">>";
            this.btnChonAll.Click += new System.EventHandler(this.btnChonAll_Click);
            // 
            // btnChon1
            //
            this.btnChon1.Anchor = ((AnchorStyles)((AnchorStyles.Top)));
            this.btnChon1.Location = new System.Drawing.Point(7, 182);
            this.btnChon1.Name = "btnChon1";
            this.btnChon1.Size = new System.Drawing.Size(49, 23);
            this.btnChon1.TabIndex = 0;
            this.btnChon1.Text = ">";
            this.btnChon1.Click += new System.EventHandler(this.btnChon1_Click);
            // 
            // grCauHinh
            // 
            this.grCauHinh.Controls.Add(this.dgCauHinh);
            this.grCauHinh.Dock = System.Windows.Forms.DockStyle.Right;
            this.grCauHinh.Location = new System.Drawing.Point(430, 0);
            this.grCauHinh.Name = "grCauHinh";
            this.grCauHinh.Size = new System.Drawing.Size(381, 355);
            this.grCauHinh.TabIndex = 2;
            this.grCauHinh.Text = "Cấu hình :";
            // 
            // dgCauHinh
            // 
            this.dgCauHinh.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgCauHinh.EmbeddedNavigator.TextStringFormat = "Dòng : {0} / {1}";
            this.dgCauHinh.Location = new System.Drawing.Point(2, 20);
            this.dgCauHinh.MainView = this.viewCauHinh;
            this.dgCauHinh.Name = "dgCauHinh";
            this.dgCauHinh.Size = new System.Drawing.Size(377, 333);
            this.dgCauHinh.TabIndex = 1;
            this.dgCauHinh.UseEmbeddedNavigator = true;
            this.dgCauHinh.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewCauHinh});
            // 
            // viewCauHinh
            // 
            this.viewCauHinh.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.maicd2,
            this.tenviet2,
            this.manhom2,
            this.nhom2,
            this.maphan2,
            this.tenphan2});
            this.viewCauHinh.GridControl = this.dgCauHinh;
            this.viewCauHinh.Name = "viewCauHinh";
            this.viewCauHinh.OptionsBehavior.AutoExpandAllGroups = true;
            this.viewCauHinh.OptionsView.ShowAutoFilterRow = true;
            this.viewCauHinh.OptionsView.ShowGroupPanel = false;
            this.viewCauHinh.RowCellStyle += new DevExpress.XtraGrid.Views.Grid.RowCellStyleEventHandler(this.viewCauHinh_RowCellStyle);
            // 
            // maicd2
            // 
            this.maicd2.AppearanceHeader.Options.UseTextOptions = true;
            this.maicd2.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.maicd2.Caption = "Mã ICD";
            this.maicd2.FieldName = "maicd";
            this.maicd2.Name = "maicd2";
            this.maicd2.OptionsColumn.AllowEdit = false;
            this.maicd2.Visible = true;
            this.maicd2.VisibleIndex = 0;
            this.maicd2.Width = 74;
            // 
            // tenviet2
            // 
            this.tenviet2.AppearanceHeader.Options.UseTextOptions = true;
            this.tenviet2.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.tenviet2.Caption = "Tên ICD";
            this.tenviet2.FieldName = "tenviet";
            this.tenviet2.Name = "tenviet2";
            this.tenviet2.OptionsColumn.AllowEdit = false;
            this.tenviet2.Visible = true;
            this.tenviet2.VisibleIndex = 1;
            this.tenviet2.Width = 273;
            // 
            // manhom2
            // 
            this.manhom2.AppearanceHeader.Options.UseTextOptions = true;
            this.manhom2.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.manhom2.Caption = "manhom";
            this.manhom2.FieldName = "manhom";
            this.manhom2.Name = "manhom2";
            this.manhom2.OptionsColumn.AllowEdit = false;
            // 
            // nhom2
            // 
            this.nhom2.AppearanceHeader.Options.UseTextOptions = true;
            this.nhom2.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.nhom2.Caption = "Nhóm ";
            this.nhom2.FieldName = "nhom";
            this.nhom2.Name = "nhom2";
            this.nhom2.OptionsColumn.AllowEdit = false;
            // 
            // maphan2
            // 
            this.maphan2.AppearanceHeader.Options.UseTextOptions = true;
            this.maphan2.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.maphan2.Caption = "maphan";
            this.maphan2.FieldName = "maphan";
            this.maphan2.Name = "maphan2";
            this.maphan2.OptionsColumn.AllowEdit = false;
            // 
            // tenphan2
            // 
            this.tenphan2.AppearanceHeader.Options.UseTextOptions = true;
            this.tenphan2.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.tenphan2.Caption = "tenphan";
            this.tenphan2.FieldName = "tenphan";
            this.tenphan2.Name = "tenphan2";
            this.tenphan2.OptionsColumn.AllowEdit = false;
            // 
            // grDanhMuc
            // 
            this.grDanhMuc.Controls.Add(this.dgICD);
            this.grDanhMuc.Dock = System.Windows.Forms.DockStyle.Left;
            this.grDanhMuc.Location = new System.Drawing.Point(0, 0);
            this.grDanhMuc.Name = "grDanhMuc";
            this.grDanhMuc.Size = new System.Drawing.Size(367, 355);
            this.grDanhMuc.TabIndex = 1;
            this.grDanhMuc.Text = "Danh mục cận lâm sàng";
            // 
            // dgICD
            // 
            this.dgICD.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgICD.EmbeddedNavigator.TextStringFormat = "Dòng : {0} / {1}";
            this.dgICD.Location = new System.Drawing.Point(2, 20);
            this.dgICD.MainView = this.viewICD;
            this.dgICD.Name = "dgICD";
            this.dgICD.Size = new System.Drawing.Size(363, 333);
            this.dgICD.TabIndex = 0;
            this.dgICD.UseEmbeddedNavigator = true;
            this.dgICD.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewICD});
            // 
            // viewICD
            // 
            this.viewICD.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.maicd,
            this.tenviet,
            this.manhom,
            this.tennhom,
            this.maphan,
            this.tenphan});
            this.viewICD.GridControl = this.dgICD;
            this.viewICD.GroupCount = 1;
            this.viewICD.Name = "viewICD";
            this.viewICD.OptionsBehavior.AutoExpandAllGroups = true;
            this.viewICD.OptionsDetail.ShowEmbeddedDetailIndent = DevExpress.Utils.DefaultBoolean.False;
            this.viewICD.OptionsFind.FindMode = DevExpress.XtraEditors.FindMode.Always;
            this.viewICD.OptionsNavigation.EnterMoveNextColumn = true;
            this.viewICD.OptionsPrint.ExpandAllDetails = true;
            this.viewICD.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Bottom;
            this.viewICD.OptionsView.ShowAutoFilterRow = true;
            this.viewICD.OptionsView.ShowGroupExpandCollapseButtons = false;
            this.viewICD.OptionsView.ShowGroupPanel = false;
            this.viewICD.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.tennhom, DevExpress.Data.ColumnSortOrder.Descending)});
            this.viewICD.RowCellStyle += new DevExpress.XtraGrid.Views.Grid.RowCellStyleEventHandler(this.viewICD_RowCellStyle);
            // 
            // maicd
            // 
            this.maicd.AppearanceHeader.Options.UseTextOptions = true;
            this.maicd.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.maicd.Caption = "Mã ICD";
            this.maicd.FieldName = "maicd";
            this.maicd.Name = "maicd";
            this.maicd.OptionsColumn.AllowEdit = false;
            this.maicd.Visible = true;
            this.maicd.VisibleIndex = 0;
            this.maicd.Width = 74;
            // 
            // tenviet
            // 
            this.tenviet.AppearanceHeader.Options.UseTextOptions = true;
            this.tenviet.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.tenviet.Caption = "Tên ICD";
            this.tenviet.FieldName = "tenviet";
            this.tenviet.Name = "tenviet";
            this.tenviet.OptionsColumn.AllowEdit = false;
            this.tenviet.Visible = true;
            this.tenviet.VisibleIndex = 1;
            this.tenviet.Width = 273;
            // 
            // manhom
            // 
            this.manhom.AppearanceHeader.Options.UseTextOptions = true;
            this.manhom.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.manhom.Caption = "manhom";
            this.manhom.FieldName = "manhom";
            this.manhom.Name = "manhom";
            this.manhom.OptionsColumn.AllowEdit = false;
            // 
            // tennhom
            // 
            this.tennhom.AppearanceHeader.Options.UseTextOptions = true;
            this.tennhom.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.tennhom.Caption = "Nhóm ";
            this.tennhom.FieldName = "tennhom";
            this.tennhom.Name = "tennhom";
            this.tennhom.OptionsColumn.AllowEdit = false;
            this.tennhom.Visible = true;
            this.tennhom.VisibleIndex = 2;
            // 
            // maphan
            // 
            this.maphan.AppearanceHeader.Options.UseTextOptions = true;
            this.maphan.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.maphan.Caption = "maphan";
            this.maphan.FieldName = "maphan";
            this.maphan.Name = "maphan";
            this.maphan.OptionsColumn.AllowEdit = false;
            // 
            // tenphan
            // 
            this.tenphan.AppearanceHeader.Options.UseTextOptions = true;
            this.tenphan.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.tenphan.Caption = "tenphan";
            this.tenphan.FieldName = "tenphan";
            this.tenphan.Name = "tenphan";
            this.tenphan.OptionsColumn.AllowEdit = false;
            // 
            // groupControl1
            // 
            this.groupControl1.Controls.Add(this.btnClose);
            this.groupControl1.Controls.Add(this.btnAdd);
            this.groupControl1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.groupControl1.Location = new System.Drawing.Point(0, 355);
            this.groupControl1.Name = "groupControl1";
            this.groupControl1.Size = new System.Drawing.Size(811, 51);
            this.groupControl1.TabIndex = 0;
            // 
            // btnClose
            //
            this.btnClose.Anchor = ((AnchorStyles)((AnchorStyles.Top)));
            this.btnClose.Location = new System.Drawing.Point(399, 23);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "Đóng";
            this.btnClose.Click += new System.EventHandler(this.Button_Click);
            // 
            // btnAdd
            //
            this.btnAdd.Anchor = ((AnchorStyles)((AnchorStyles.Top)));
            this.btnAdd.Location = new System.Drawing.Point(318, 23);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(75, 23);
            this.btnAdd.TabIndex = 0;
            this.btnAdd.Text = "Cập nhật";
            this.btnAdd.Click += new System.EventHandler(this.Button_Click);
            // 
            // imglist
            // 
            this.imglist.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imglist.ImageStream")));
            this.imglist.TransparentColor = System.Drawing.Color.Transparent;
            this.imglist.Images.SetKeyName(0, "Edit_16.png");
            this.imglist.Images.SetKeyName(1, "Save_16.png");
            this.imglist.Images.SetKeyName(2, "Abort_16.png");
            this.imglist.Images.SetKeyName(3, "Close_16.png");
            // 
            // XfrmDMCLS
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(817, 434);
            this.Controls.Add(this.xTab);
            this.Name = "XfrmDMCLS";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Danh mục cận lâm sàng";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.XfrmDMCLS_Load);
            ((System.ComponentModel.ISupportInitialize)(this.xTab)).EndInit();
            this.xTab.ResumeLayout(false);
            this.xDMCLS.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgDanhMuc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewDanhMuc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtTenCLS.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMaCLS.Properties)).EndInit();
            this.xCauHinh.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grButton)).EndInit();
            this.grButton.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grCauHinh)).EndInit();
            this.grCauHinh.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgCauHinh)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewCauHinh)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grDanhMuc)).EndInit();
            this.grDanhMuc.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgICD)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewICD)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).EndInit();
            this.groupControl1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

    }
}
