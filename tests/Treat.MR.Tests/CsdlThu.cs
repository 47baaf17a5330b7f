using System.Configuration;
using System.Reflection;
using LibraryApp;
using Npgsql;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Treat.MR.Tests
{
    /// <summary>
    /// Opens ClsConnection.conn the way Program does (the connection string from the program's
    /// App.config) and gives each test an empty schema current.
    /// </summary>
    public abstract class CsdlThu
    {
        protected CsdlThu()
        {
            if (ClsConnection.conn == null)
            {
                ClsConnection.conn = new NpgsqlConnection(SettingApp.ReadAppSetting("ConnectionString"));
                ClsConnection.conn.Open();
            }
            ThucThi(@"CREATE TABLE IF NOT EXISTS current.cauhinh_cls_icd (macls varchar(20) NOT NULL, maicd varchar(20) NOT NULL);
                DO $$ DECLARE r record; BEGIN
                FOR r IN SELECT tablename FROM pg_tables WHERE schemaname = 'current' LOOP
                    EXECUTE 'TRUNCATE current.' || r.tablename || ' RESTART IDENTITY';
                END LOOP; END $$;");
            DatThamSo("thongtu37", "0");
            DatThamSo("maubhyt.tenhh", "0");
        }

        protected static void ThucThi(string pSQL)
        {
            using (NpgsqlCommand vCmd = new NpgsqlCommand(pSQL, ClsConnection.conn))
                vCmd.ExecuteNonQuery();
        }

        protected static object GiaTri(string pSQL)
        {
            using (NpgsqlCommand vCmd = new NpgsqlCommand(pSQL, ClsConnection.conn))
                return vCmd.ExecuteScalar();
        }

        /// <summary>
        /// Changes a system parameter in the settings that the running program has loaded. Mono
        /// neither reloads appSettings after a save nor keeps one collection of them, so the change
        /// goes into its cached configuration, and the file is left alone.
        /// </summary>
        protected static void DatThamSo(string pKey, string pValue)
        {
            object vSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Configuration vConfig = (Configuration)vSystem.GetType().GetProperty("Configuration", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(vSystem);
            vConfig.AppSettings.Settings[pKey].Value = pValue;
        }
    }
}
