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
            if (frm != null && !frm.IsDisposed)
                frm.Dispose();
        }

        private T Tim<T>(string pName) where T : Control
        {
            return (T)frm.Controls.Find(pName, true).Single();
        }

        private GridView View(string pGrid)
        {
            return (GridView)Tim<GridControl>(pGrid).MainView;
        }

        private string[] Cot(string pGrid, string pField)
        {
            return Tim<GridControl>(pGrid).Rows.Cast<DataGridViewRow>()
                .Select(r => r.Cells.Cast<DataGridViewCell>().First(c => c.OwningColumn.DataPropertyName == pField).Value.ToString())
                .ToArray();
        }

        private void MoManHinh()
        {
            frm = new XfrmDMCLS();
            frm.Show();
            Application.DoEvents();
        }

        private void MoCauHinh()
        {
            MoManHinh();
            Tim<XtraTabControl>("xTab").SelectedTab = Tim<XtraTabPage>("xCauHinh");
            Application.DoEvents();
        }

        [Fact]
        public void Mo_LietKeCLSDangDung()
        {
            MoManHinh();
            Assert.Equal(new[] { "CLS02", "CLS01" }, Cot("dgDanhMuc", "macls"));
            Assert.Equal("CLS02", Tim<TextBox>("txtMaCLS").Text);
        }
    }
}
