// Stand-in for the DevExpress grid (GridControl, GridView, GridColumn), which no package registry
// serves. The grid is a Windows Forms DataGridView that shows its DataSource's rows in the view's
// visible columns, keeps its focused row on the form's BindingContext for that list, and paints
// the BackColor set in RowCellStyle. The view's filter (ActiveFilterString, what the auto-filter
// row sets; read back as RowFilter) is written in DataView RowFilter syntax and shows only the
// rows of a DataTable that pass it, through a DataView of its own: the table's DefaultView is left
// alone. Grouping, sorting, the filter row's editor, find panel and navigator settings are kept
// and left unused. It is not DevExpress code.
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    public class GridControlNavigator
    {
        public string TextStringFormat { get; set; }
    }

    public class GridControl : DataGridView
    {
        public GridControl()
        {
            AutoGenerateColumns = false;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            ReadOnly = true;
            MultiSelect = false;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        }

        public GridControlNavigator EmbeddedNavigator { get; } = new GridControlNavigator();
        public bool UseEmbeddedNavigator { get; set; }
        public List<BaseView> ViewCollection { get; } = new List<BaseView>();
        public BaseView MainView { get; set; }

        private object vSource;

        public new object DataSource
        {
            get { return vSource; }
            set
            {
                GridView vView = MainView as GridView;
                if (vView != null && Columns.Count == 0)
                {
                    foreach (GridColumn vCol in vView.Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex))
                    {
                        DataGridViewTextBoxColumn vGridCol = new DataGridViewTextBoxColumn();
                        vGridCol.Name = vCol.Name;
                        vGridCol.DataPropertyName = vCol.FieldName;
                        vGridCol.HeaderText = vCol.Caption;
                        vGridCol.Width = vCol.Width;
                        Columns.Add(vGridCol);
                    }
                }
                vSource = value;
                ApplyFilter();
            }
        }

        /// <summary>The list the rows are shown from: the DataSource, or a view of it under the filter.</summary>
        internal object BoundList
        {
            get { return base.DataSource; }
        }

        internal void ApplyFilter()
        {
            string strFilter = (MainView as GridView)?.ActiveFilterString ?? "";
            DataTable vTable = vSource as DataTable;
            base.DataSource = vTable == null || strFilter == "" ? vSource
                : new DataView(vTable, strFilter, "", DataViewRowState.CurrentRows);
        }

        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            base.OnCellFormatting(e);
            GridView vView = MainView as GridView;
            if (vView != null && e.RowIndex >= 0)
            {
                RowCellStyleEventArgs vArgs = new RowCellStyleEventArgs(e.RowIndex);
                vView.RaiseRowCellStyle(vArgs);
                if (!vArgs.Appearance.BackColor.IsEmpty)
                    e.CellStyle.BackColor = vArgs.Appearance.BackColor;
            }
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public enum ShowButtonModeEnum { Default, ShowAlways }

    public class BaseView : ISupportInitialize
    {
        public string Name { get; set; }
        public GridControl GridControl { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum NewItemRowPosition { None, Bottom }

    public delegate void RowCellStyleEventHandler(object sender, RowCellStyleEventArgs e);

    public class RowCellStyleEventArgs : System.EventArgs
    {
        public RowCellStyleEventArgs(int pRowHandle)
        {
            RowHandle = pRowHandle;
        }
        public int RowHandle { get; private set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    public class GridOptionsBehavior { public bool AutoExpandAllGroups { get; set; } }
    public class GridOptionsPrint { public bool ExpandAllDetails { get; set; } }
    public class GridOptionsDetail { public DefaultBoolean ShowEmbeddedDetailIndent { get; set; } }
    public class GridOptionsFind { public XtraEditors.FindMode FindMode { get; set; } }
    public class GridOptionsNavigation { public bool EnterMoveNextColumn { get; set; } }

    public class GridOptionsView
    {
        public bool ShowAutoFilterRow { get; set; }
        public ShowButtonModeEnum ShowButtonMode { get; set; }
        public bool ShowDetailButtons { get; set; }
        public bool ShowFooter { get; set; }
        public bool ShowGroupPanel { get; set; }
        public bool ShowGroupExpandCollapseButtons { get; set; }
        public NewItemRowPosition NewItemRowPosition { get; set; }
    }

    public class GridView : BaseView
    {
        public event RowCellStyleEventHandler RowCellStyle;

        public List<GridColumn> Columns { get; } = new List<GridColumn>();
        public List<GridColumnSortInfo> SortInfo { get; } = new List<GridColumnSortInfo>();
        public int GroupCount { get; set; }
        public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
        public GridOptionsPrint OptionsPrint { get; } = new GridOptionsPrint();
        public GridOptionsView OptionsView { get; } = new GridOptionsView();
        public GridOptionsDetail OptionsDetail { get; } = new GridOptionsDetail();
        public GridOptionsFind OptionsFind { get; } = new GridOptionsFind();
        public GridOptionsNavigation OptionsNavigation { get; } = new GridOptionsNavigation();

        private string strActiveFilter = "";

        /// <summary>The filter on the view's rows, in DataView RowFilter syntax; "" shows every row.</summary>
        public string ActiveFilterString
        {
            get { return strActiveFilter; }
            set
            {
                strActiveFilter = value ?? "";
                GridControl?.ApplyFilter();
            }
        }

        /// <summary>The expression the displayed rows are filtered by, "" when none.</summary>
        public string RowFilter
        {
            get { return strActiveFilter; }
        }

        private CurrencyManager Manager
        {
            get
            {
                if (GridControl == null || GridControl.BoundList == null || GridControl.BindingContext == null)
                    return null;
                return (CurrencyManager)GridControl.BindingContext[GridControl.BoundList];
            }
        }

        /// <summary>The focused row's index in the bound list, or -1 when no row is focused.</summary>
        public int FocusedRowHandle
        {
            get
            {
                CurrencyManager vManager = Manager;
                return vManager == null || vManager.Count == 0 ? -1 : vManager.Position;
            }
        }

        /// <summary>The value of the field in that row, or null when there is no such row.</summary>
        public object GetRowCellValue(int pRowHandle, string pFieldName)
        {
            CurrencyManager vManager = Manager;
            if (vManager == null || pRowHandle < 0 || pRowHandle >= vManager.Count)
                return null;
            PropertyDescriptor vField = vManager.GetItemProperties()[pFieldName];
            return vField == null ? null : vField.GetValue(vManager.List[pRowHandle]);
        }

        internal void RaiseRowCellStyle(RowCellStyleEventArgs e)
        {
            RowCellStyle?.Invoke(this, e);
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumn { public bool AllowEdit { get; set; } }

    public class GridColumn
    {
        public string Name { get; set; }
        public string Caption { get; set; }
        public string FieldName { get; set; }
        public bool Visible { get; set; }
        public int VisibleIndex { get; set; }
        public int Width { get; set; } = 75;
        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
    }

    public class GridColumnSortInfo
    {
        public GridColumnSortInfo(GridColumn pColumn, Data.ColumnSortOrder pSortOrder)
        {
        }
    }
}
