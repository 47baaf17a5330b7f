// Stand-in for the DevExpress tab control, which no package registry serves: a Windows Forms
// TabControl whose pages can be made unusable (PageEnabled) and which raises SelectedPageChanged
// when the page changes. It is not DevExpress code.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraTab
{
    public delegate void TabPageChangedEventHandler(object sender, TabPageChangedEventArgs e);

    public class TabPageChangedEventArgs : EventArgs
    {
    }

    public class XtraTabPage : TabPage
    {
        public bool PageEnabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }
    }

    public class XtraTabControl : TabControl, ISupportInitialize
    {
        public event TabPageChangedEventHandler SelectedPageChanged;

        public XtraTabPage SelectedTabPage
        {
            get { return SelectedTab as XtraTabPage; }
            set { if (TabPages.Contains(value)) SelectedTab = value; }
        }

        public void BeginInit() { }
        public void EndInit() { }

        protected override void OnSelecting(TabControlCancelEventArgs e)
        {
            XtraTabPage vPage = e.TabPage as XtraTabPage;
            if (vPage != null && !vPage.PageEnabled)
                e.Cancel = true;
            base.OnSelecting(e);
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            SelectedPageChanged?.Invoke(this, new TabPageChangedEventArgs());
        }
    }
}
