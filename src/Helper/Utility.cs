using System;
using System.Configuration;

namespace GarsaTec.Helper
{
    /// <summary>
    /// Reads and writes the appSettings of the running program's own config file
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// Gets the setting stored under the key, or null when there is none
        /// </summary>
        public static string ReadFromConfig(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }

        /// <summary>
        /// Stores the value under the key and saves the config file, so it is there at the next
        /// start
        /// </summary>
        public static void WriteToConfig(string key, string value)
        {
            ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap
            {
                ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile
            };
            Configuration config = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
            if (config.AppSettings.Settings[key] == null)
            {
                config.AppSettings.Settings.Add(key, value);
            }
            else
            {
                config.AppSettings.Settings[key].Value = value;
            }
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }
    }
}
