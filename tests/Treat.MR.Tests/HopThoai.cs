using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Treat.MR.Tests
{
    /// <summary>
    /// Answers the message boxes that a click opens by clicking the dialog's own button (the given
    /// answer, else OK), and keeps the caption and text of each one.
    /// </summary>
    public sealed class HopThoai : System.IDisposable
    {
        private readonly Timer timer = new Timer();
        private readonly DialogResult traLoi;
        public readonly List<string> DaHien = new List<string>();

        public HopThoai(DialogResult pTraLoi)
        {
            traLoi = pTraLoi;
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form vForm in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (vForm.GetType().Name != "MessageBoxForm" || !vForm.Visible)
                        continue;
                    FieldInfo vText = vForm.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    DaHien.Add(vForm.Text + ": " + vText?.GetValue(vForm));
                    Button vButton = vForm.Controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == traLoi.ToString())
                        ?? vForm.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == "OK");
                    vButton.PerformClick();
                }
            };
            timer.Start();
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
