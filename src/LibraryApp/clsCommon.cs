/*
 * Holds two static helpers: one enables or disables a control, and one packs a date into a
 * yyyyMMdd integer.
 */
namespace LibraryApp
{
    public class clsCommon
    {
        #region Trạng thái nút
        public static void setStatus(System.Windows.Forms.Control pControl, bool pFlag)
        {
            pControl.Enabled = pFlag;
        }
        #endregion

        #region Ngày thành số
        /// <summary>
        /// Ngày thành số dạng yyyyMMdd, ví dụ 14/12/2026 thành 20261214.
        /// </summary>
        public static int Ngay2Number8(System.DateTime pNgay)
        {
            // Month and day each take two digits, so month 3 and day 7 add 300 + 7 to Year ×
            // 10000.
            return pNgay.Year * 10000 + pNgay.Month * 100 + pNgay.Day;
        }
        #endregion
    }
}
