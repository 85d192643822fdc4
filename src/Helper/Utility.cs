using System;
using System.Configuration;

namespace GarsaTec.Helper
{
    /// <summary>
    /// Reads and writes the appSettings of the running program's own config file. The file is
    /// read afresh each time, so a value written is read back at once and at the next start.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// Gets the setting stored under the key, or null when there is none
        /// </summary>
        public static string ReadFromConfig(string key)
        {
            KeyValueConfigurationElement setting = OpenConfig().AppSettings.Settings[key];
            return setting == null ? null : setting.Value;
        }

        /// <summary>
        /// Stores the value under the key and saves the config file
        /// </summary>
        public static void WriteToConfig(string key, string value)
        {
            Configuration config = OpenConfig();
            if (config.AppSettings.Settings[key] == null)
            {
                config.AppSettings.Settings.Add(key, value);
            }
            else
            {
                config.AppSettings.Settings[key].Value = value;
            }
            config.Save(ConfigurationSaveMode.Modified);
        }

        private static Configuration OpenConfig()
        {
            ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap
            {
                ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile
            };
            return ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
        }
    }
}
