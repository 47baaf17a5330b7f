namespace LibraryApp
{
    public class ClsThamSo
    {
        /// <summary>
        /// Tham số hệ thống, đọc từ appSettings của chương trình.
        /// </summary>
        public static string GetThamSo(string pKey)
        {
            return Treat.MR.SettingApp.ReadAppSetting(pKey);
        }
    }
}
