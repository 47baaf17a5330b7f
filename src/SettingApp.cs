/*
 * Reads and writes appSettings entries in the running executable's configuration file, reporting
 * configuration errors through XMsgBox.Error instead of throwing them.
 */
using System.Configuration;
using OT.Common;

namespace Treat.MR
{
    class SettingApp
    {

        /// <summary>
        /// Adds key or overwrites its value, saves the changed settings, then refreshes appSettings
        /// so a later ReadAppSetting sees the new value. A ConfigurationErrorsException is shown
        /// with the key and value; other exceptions propagate.
        /// </summary>
        public static void AddUpdateAppSettings(string key, string value)
        {
            try
            {
                Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                KeyValueConfigurationCollection settings = configuration.AppSettings.Settings;
                if (settings[key] == null)
                {
                    settings.Add(key, value);
                }
                else
                {
                    settings[key].Value = value;
                }
                configuration.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection(configuration.AppSettings.SectionInformation.Name);
            }
            catch (ConfigurationErrorsException)
            {
                XMsgBox.Error("Lỗi cập nhật cấu hình. \n" + key + "\n" + value);
            }
        }

        /// <summary>
        /// Returns null for an absent key, since the indexer returns null. The empty string comes
        /// back only when reading throws ConfigurationErrorsException.
        /// </summary>
        public static string ReadAppSetting(string key)
        {
            string result = "";
            try
            {
                System.Collections.Specialized.NameValueCollection appSettings = ConfigurationManager.AppSettings;
                result = appSettings[key];
            }
            catch (ConfigurationErrorsException)
            {
                XMsgBox.Error("Lỗi lấy thông tin cấu hình. \n" + key);
            }
            return result;
        }
    }
}
