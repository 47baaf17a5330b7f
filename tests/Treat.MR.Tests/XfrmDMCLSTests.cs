/*
 * Drives the CLS catalogue form through its real controls against the fixture rows inserted in the
 * constructor, then checks what the grids, text boxes, buttons and tabs show and what the link
 * table holds. Each test opens the form through MoManHinh or MoCauHinh, acts through Bam or by
 * setting a grid's binding position or filter, and reads displayed rows through Cot. Message boxes
 * raised by a click are answered by a HopThoai that must wrap that click. The form is kept in frm
 * so Dispose can close it after each test.
 */
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTab;
using Treat.MR.Forms;
using Xunit;

namespace Treat.MR.Tests
{
    public class XfrmDMCLSTests : CsdlThu, System.IDisposable
    {
        private XfrmDMCLS frm;

        public XfrmDMCLSTests()
        {
            // Five CLS rows cover each listing rule: CLS01 and CLS02 are active top-level rows,
            // CLS03 is unused, CLS04 carries tt37, and CLS05 has a parent. The only link present
            // at the start is CLS02 to A01.
            ThucThi(@"INSERT INTO current.dmkhocls VALUES ('XN', 'Xét nghiệm'), ('CDHA', 'Chẩn đoán hình ảnh');
                INSERT INTO current.dmcls (macls, tencls, dvt, kho, sudung, tt37, macha) VALUES
                    ('CLS01', 'Công thức máu', 'Lần', 'XN', 1, 0, NULL),
                    ('CLS02', 'Siêu âm bụng', 'Lần', 'CDHA', 1, 0, NULL),
                    ('CLS03', 'Ngừng dùng', 'Lần', 'XN', 0, 0, NULL),
                    ('CLS04', 'Theo thông tư 37', 'Lần', 'XN', 1, 1, NULL),
                    ('CLS05', 'Mục con', 'Lần', 'XN', 1, 0, 'CLS01');
                INSERT INTO current.dmphanicd VALUES ('1', 'Bệnh nhiễm trùng'), ('2', 'Bướu tân sinh');
                INSERT INTO current.dmnhomicd VALUES ('A00', 'Nhiễm trùng đường ruột', '1'), ('C00', 'U ác môi', '2');
                INSERT INTO current.dmicd VALUES ('A00', 'Bệnh tả', 'A00'), ('A01', 'Thương hàn', 'A00'), ('C00', 'U ác môi trên', 'C00');
                INSERT INTO current.cauhinh_cls_icd VALUES ('CLS02', 'A01');");
        }

        public void Dispose()
        {
            // Dong_DongManHinh leaves the form already disposed, so it is only disposed here when
            // still open.
            if (frm != null && !frm.IsDisposed)
                frm.Dispose();
        }

        private T Tim<T>(string pName) where T : Control
        {
            // Searches nested controls too; Single throws if no control or more than one control
            // has that name.
            return (T)frm.Controls.Find(pName, true).Single();
        }

        private GridView View(string pGrid)
        {
            return (GridView)Tim<GridControl>(pGrid).MainView;
        }

        private string[] Cot(string pGrid, string pField)
        {
            // Returns the cell values of one bound field in displayed row order, so tests see
            // insertion order and active filters; it throws if no column is bound to pField.
            return Tim<GridControl>(pGrid).Rows.Cast<DataGridViewRow>()
                .Select(r => r.Cells.Cast<DataGridViewCell>().First(c => c.OwningColumn.DataPropertyName == pField).Value.ToString())
                .ToArray();
        }

        private void MoManHinh()
        {
            frm = new XfrmDMCLS();
            frm.Show();
            // Lets the load and binding handlers run before the test reads any control.
            Application.DoEvents();
        }

        private void MoCauHinh()
        {
            MoManHinh();
            // Selecting the configuration tab loads the two ICD lists for the CLS row that is
            // current at that moment, which is CLS02 right after opening.
            Tim<XtraTabControl>("xTab").SelectedTab = Tim<XtraTabPage>("xCauHinh");
            Application.DoEvents();
        }

        private void Bam(string pButton)
        {
            Tim<Button>(pButton).PerformClick();
            Application.DoEvents();
        }

        private string[] DaLuu(string pMaCLS)
        {
            DataTable vDt = new DataTable();
            // Reads the saved links straight from the database, sorted by maicd, so results do not
            // depend on grid order.
            new Npgsql.NpgsqlDataAdapter("SELECT maicd FROM current.cauhinh_cls_icd WHERE macls = '" + pMaCLS + "' ORDER BY maicd", LibraryApp.ClsConnection.conn).Fill(vDt);
            return vDt.Rows.Cast<DataRow>().Select(r => r[0].ToString()).ToArray();
        }

        [Fact]
        public void Mo_LietKeCLSDangDung_ToXenKe_VaTheoDongHienHanh()
        {
            MoManHinh();
            // With thongtu37 set to 0, CLS03 (unused), CLS04 (tt37) and CLS05 (has a parent) are
            // left out.
            Assert.Equal(new[] { "CLS02", "CLS01" }, Cot("dgDanhMuc", "macls"));
            Assert.Equal("CLS02", Tim<TextBox>("txtMaCLS").Text);

            // Moving the binding position to row 1 must refill the detail text boxes from CLS01.
            frm.BindingContext[Tim<GridControl>("dgDanhMuc").DataSource].Position = 1;
            Application.DoEvents();
            Assert.Equal("CLS01", Tim<TextBox>("txtMaCLS").Text);
            Assert.Equal("Công thức máu", Tim<TextBox>("txtTenCLS").Text);

            GridControl vGrid = Tim<GridControl>("dgDanhMuc");
            using (System.Drawing.Bitmap vBmp = new System.Drawing.Bitmap(vGrid.Width, vGrid.Height))
            {
                vGrid.DrawToBitmap(vBmp, new System.Drawing.Rectangle(0, 0, vGrid.Width, vGrid.Height));
                System.Drawing.Rectangle vCell = vGrid.GetCellDisplayRectangle(1, 0, false);
                // Samples a point just inside cell (1, 0) of the drawn grid to check that row 0 is
                // painted Azure.
                Assert.Equal(System.Drawing.Color.Azure.ToArgb(), vBmp.GetPixel(vCell.Right - 3, vCell.Bottom - 3).ToArgb());
            }
        }

        [Fact]
        public void Mo_TheoThamSoThongTu37()
        {
            DatThamSo("thongtu37", "1");
            MoManHinh();
            // With the parameter at 1, CLS04 is the only active top-level row with tt37 set.
            Assert.Equal(new[] { "CLS04" }, Cot("dgDanhMuc", "macls"));
        }

        [Fact]
        public void MoCauHinh_ChiaMaICDTheoCLSHienHanh()
        {
            MoCauHinh();
            Assert.Equal("Cấu hình CLS : [CLS02] Siêu âm bụng", Tim<Control>("grCauHinh").Text);
            // The left grid holds the ICD codes not yet linked to CLS02 and the right grid holds
            // the linked A01.
            Assert.Equal(new[] { "A00", "C00" }, Cot("dgICD", "maicd"));
            Assert.Equal(new[] { "A01" }, Cot("dgCauHinh", "maicd"));
        }

        [Fact]
        public void MoCauHinh_TaoBangLienKetKhiChuaCo()
        {
            ThucThi("DROP TABLE current.cauhinh_cls_icd");
            MoCauHinh();
            // Count 0 shows that opening the configuration tab recreated the dropped table, so
            // every code starts on the left.
            Assert.Equal(0L, GiaTri("SELECT count(*) FROM current.cauhinh_cls_icd"));
            Assert.Equal(new[] { "A00", "A01", "C00" }, Cot("dgICD", "maicd"));
            Assert.Empty(Cot("dgCauHinh", "maicd"));
        }

        [Fact]
        public void CapNhat_ChuyenTungMa()
        {
            MoCauHinh();
            // The move buttons stay disabled until btnAdd switches the form into edit mode.
            Assert.False(Tim<Button>("btnChon1").Enabled);
            Bam("btnAdd");
            Assert.Equal("Lưu", Tim<Button>("btnAdd").Text);
            Assert.Equal("Bỏ qua", Tim<Button>("btnClose").Text);
            Assert.True(Tim<Button>("btnChon1").Enabled && Tim<Button>("btnChonAll").Enabled
                && Tim<Button>("btnBochon1").Enabled && Tim<Button>("btnBoChonAll").Enabled);
            Assert.False(Tim<XtraTabPage>("xDMCLS").PageEnabled);

            Bam("btnChon1");
            Assert.Equal(new[] { "C00" }, Cot("dgICD", "maicd"));
            // btnChon1 moves the focused left row, A00, to the end of the right list and focuses
            // it there.
            Assert.Equal(new[] { "A01", "A00" }, Cot("dgCauHinh", "maicd"));
            Assert.Equal("A00", View("dgCauHinh").GetRowCellValue(View("dgCauHinh").FocusedRowHandle, "maicd"));

            // Focuses A01 so btnBochon1 moves it back; it lands after C00 on the left.
            frm.BindingContext[Tim<GridControl>("dgCauHinh").DataSource].Position = 0;
            Bam("btnBochon1");
            Assert.Equal(new[] { "C00", "A01" }, Cot("dgICD", "maicd"));
            Assert.Equal(new[] { "A00" }, Cot("dgCauHinh", "maicd"));
        }

        [Fact]
        public void CapNhat_ChuyenTatCa_HoiTruoc()
        {
            MoCauHinh();
            Bam("btnAdd");
            // The message box is modal, so the HopThoai timer answers it from inside the click; No
            // must leave both lists unchanged.
            using (HopThoai vHop = new HopThoai(DialogResult.No))
                Bam("btnChonAll");
            Assert.Equal(new[] { "A00", "C00" }, Cot("dgICD", "maicd"));

            using (HopThoai vHop = new HopThoai(DialogResult.Yes))
            {
                Bam("btnChonAll");
                Assert.Equal(new[] { "Xác nhận: Đồng ý chọn tất cả?" }, vHop.DaHien);
            }
            Assert.Empty(Cot("dgICD", "maicd"));
            Assert.Equal(new[] { "A01", "A00", "C00" }, Cot("dgCauHinh", "maicd"));

            using (HopThoai vHop = new HopThoai(DialogResult.Yes))
                Bam("btnBoChonAll");
            // Moved rows are appended, so the left list is sorted before comparing.
            Assert.Equal(new[] { "A00", "A01", "C00" }, Cot("dgICD", "maicd").OrderBy(m => m));
            Assert.Empty(Cot("dgCauHinh", "maicd"));
        }

        [Fact]
        public void CapNhat_ChuyenTatCa_ChiDongQuaBoLoc()
        {
            MoCauHinh();
            Bam("btnAdd");
            // With the filter, only A00 is visible on the left, so only it moves; the filter is
            // cleared before Cot so every row is read.
            View("dgICD").ActiveFilterString = "[maicd] Like 'A%'";
            using (HopThoai vHop = new HopThoai(DialogResult.Yes))
                Bam("btnChonAll");
            View("dgICD").ActiveFilterString = "";
            Assert.Equal(new[] { "C00" }, Cot("dgICD", "maicd"));
            Assert.Equal(new[] { "A01", "A00" }, Cot("dgCauHinh", "maicd"));

            View("dgCauHinh").ActiveFilterString = "[maicd] = 'A00'";
            using (HopThoai vHop = new HopThoai(DialogResult.Yes))
                Bam("btnBoChonAll");
            View("dgCauHinh").ActiveFilterString = "";
            Assert.Equal(new[] { "A00", "C00" }, Cot("dgICD", "maicd").OrderBy(m => m));
            Assert.Equal(new[] { "A01" }, Cot("dgCauHinh", "maicd"));
        }

        [Fact]
        public void CapNhat_KhongCoDongChon_CanhBao()
        {
            MoCauHinh();
            Bam("btnAdd");
            using (HopThoai vHop = new HopThoai(DialogResult.Yes))
            {
                Bam("btnChonAll");
                // The left list is now empty, so btnChon1 only warns and moves nothing.
                Bam("btnChon1");
                Assert.Equal("Cảnh báo: Chưa chọn dữ liệu !", vHop.DaHien.Last());
            }
            Assert.Empty(Cot("dgICD", "maicd"));
            Assert.Equal(3, Cot("dgCauHinh", "maicd").Length);
        }

        [Fact]
        public void Luu_ThayLienKetCuaCLS()
        {
            ThucThi("INSERT INTO current.cauhinh_cls_icd VALUES ('CLS01', 'C00')");
            MoCauHinh();
            Bam("btnAdd");
            Bam("btnChon1");
            // The second btnAdd click saves: CLS02's links become A00 and A01, while CLS01's link,
            // inserted before opening, stays unchanged.
            Bam("btnAdd");
            Assert.Equal(new[] { "A00", "A01" }, DaLuu("CLS02"));
            Assert.Equal(new[] { "C00" }, DaLuu("CLS01"));
            Assert.Equal("Cập nhật", Tim<Button>("btnAdd").Text);
            Assert.Equal("Đóng", Tim<Button>("btnClose").Text);
            Assert.False(Tim<Button>("btnChon1").Enabled);
            Assert.True(Tim<XtraTabPage>("xDMCLS").PageEnabled && Tim<XtraTabPage>("xCauHinh").PageEnabled);
        }

        [Fact]
        public void BoQua_TraLaiHaiDanhSach()
        {
            MoCauHinh();
            Bam("btnAdd");
            Bam("btnChon1");
            // Outside a save, btnClose in edit mode cancels and restores both lists as they were
            // loaded.
            Bam("btnClose");
            Assert.Equal(new[] { "A00", "C00" }, Cot("dgICD", "maicd"));
            Assert.Equal(new[] { "A01" }, Cot("dgCauHinh", "maicd"));
            Assert.Equal("Cập nhật", Tim<Button>("btnAdd").Text);
            Assert.True(Tim<XtraTabPage>("xDMCLS").PageEnabled);

            // Entering and saving again without moves must keep A01 as the only stored link,
            // proving the cancelled move was not kept.
            Bam("btnAdd");
            Bam("btnAdd");
            Assert.Equal(new[] { "A01" }, DaLuu("CLS02"));
        }

        [Fact]
        public void Dong_DongManHinh()
        {
            MoCauHinh();
            // Outside edit mode btnClose closes the form directly; the HopThoai is there to answer
            // any box, and DaHien stays empty.
            using (HopThoai vHop = new HopThoai(DialogResult.OK))
            {
                Bam("btnClose");
                Assert.Empty(vHop.DaHien);
            }
            Assert.True(frm.IsDisposed);
        }
    }
}
