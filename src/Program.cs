/*
 * Opens the shared ClsConnection.conn from the ConnectionString app setting, then runs XfrmDMCLS
 * on this thread until that form closes.
 */
using System;
using System.Windows.Forms;
using LibraryApp;

namespace Treat.MR
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            ClsConnection.conn = new Npgsql.NpgsqlConnection(SettingApp.ReadAppSetting("ConnectionString"));
            ClsConnection.conn.Open();
            Application.Run(new Forms.XfrmDMCLS());
        }
    }
}
