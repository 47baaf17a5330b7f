namespace LibraryApp
{
    public class ClsConnection
    {
        /// <summary>
        /// Kết nối dùng chung của chương trình, mở một lần khi khởi động.
        /// </summary>
        public static Npgsql.NpgsqlConnection conn;
    }
}
