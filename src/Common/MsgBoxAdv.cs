/*
 * Passes an error text and exception unchanged to XMsgBox.Error.
 */
namespace MessageBoxAdv
{
    public class MsgBoxAdv
    {
        public static void Error(string pText, System.Exception pEx)
        {
            OT.Common.XMsgBox.Error(pText, pEx);
        }
    }
}
