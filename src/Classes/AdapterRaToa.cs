/*
 * Provides a lazily created shared adapter whose inherited bsConn field holds the connection taken
 * from LibraryApp.ClsConnection.conn.
 */
namespace Treat.MR.Classes
{
    public class AdapterRaToa : PgFunctions
    {
        #region Khai báo Adapter toa thuốc
        private static AdapterRaToa instance;

        public static AdapterRaToa Instance
        {
            get { if (instance == null) instance = new AdapterRaToa(); return instance; }
            private set { instance = value; }
        }
        public AdapterRaToa()
        {
            // The value is read once, at construction, so the shared instance keeps whatever conn
            // held when it was first accessed.
            this.bsConn = LibraryApp.ClsConnection.conn;
        }
        #endregion
    }
}
