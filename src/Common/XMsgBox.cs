/*
 * Shows modal Windows Forms message boxes for errors, warnings and yes/no questions, and the
 * exception overload builds on the text-only Error.
 */
using System.Windows.Forms;

namespace OT.Common
{
    public class XMsgBox
    {
        #region Hộp thông báo
        public static void Error(string pText)
        {
            MessageBox.Show(pText, "Lỗi", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void Error(string pText, System.Exception pEx)
        {
            // Only the exception's Message is added, after a newline, and a null pEx throws before
            // any dialog appears.
            Error(pText + "\n" + pEx.Message);
        }

        public static void Warn(string pText)
        {
            MessageBox.Show(pText, "Cảnh báo", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Hỏi người dùng; true khi chọn Yes.
        /// </summary>
        public static bool Ques(string pText)
        {
            return MessageBox.Show(pText, "Xác nhận", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }
        #endregion
    }
}
