// Stand-in for the DevExpress editors (XtraForm, GroupControl, SimpleButton, TextEdit), which no
// package registry serves. Each control is the matching Windows Forms control with the members
// that XfrmDMCLS sets; it is not DevExpress code.
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class XtraForm : Form
    {
    }

    public class GroupControl : GroupBox, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class SimpleButton : Button
    {
        public SimpleButton()
        {
            TextImageRelation = TextImageRelation.ImageBeforeText;
        }
    }

    public class TextEdit : TextBox
    {
        private readonly Repository.RepositoryItemTextEdit properties = new Repository.RepositoryItemTextEdit();
        public Repository.RepositoryItemTextEdit Properties { get { return properties; } }
    }

    public enum FindMode { Default, Always }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemTextEdit : ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.Utils
{
    /// <summary>
    /// This stub's HorzAlignment has only Default and Center, unlike DevExpress, which also has
    /// Near and Far; DefaultBoolean here also lacks True.
    /// </summary>
    public enum HorzAlignment { Default, Center }
    public enum DefaultBoolean { Default, False }

    public class AppearanceOptions
    {
        public bool UseTextOptions { get; set; }
    }

    public class TextOptions
    {
        public HorzAlignment HAlignment { get; set; }
    }

    public class AppearanceObject
    {
        public System.Drawing.Color BackColor { get; set; }
        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public TextOptions TextOptions { get; } = new TextOptions();
    }
}

namespace DevExpress.Data
{
    public enum ColumnSortOrder { None, Descending }
}
