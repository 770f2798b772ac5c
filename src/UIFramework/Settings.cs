using System;
using System.Configuration;

namespace PrinoVex.UIFramework
{
    /// <summary>
    /// Reads the program's settings from the appSettings section of its configuration file.
    /// </summary>
    public static class Settings
    {
        /// <summary> The value of the appSettings key, or null when the key is missing. </summary>
        public static string GetSettingValue(string p_strKey)
        {
            return ConfigurationManager.AppSettings[p_strKey];
        }

        /// <summary>
        /// Protects the named section of the program's configuration file, so the values are not
        /// stored as plain text. The values read back the same after protection. The provider
        /// (SettingsProtectionProvider) is named in the file's configProtectedData section; the
        /// whole file is saved, as Mono writes an unmodified section only then.
        /// </summary>
        public static void encryptConfigSection(string p_strSectionName)
        {
            Configuration objConfig = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            ConfigurationSection objSection = objConfig.GetSection(p_strSectionName);
            if (objSection != null && !objSection.SectionInformation.IsProtected)
            {
                objSection.SectionInformation.ProtectSection("PrinoVexProtectionProvider");
                objSection.SectionInformation.ForceSave = true;
                objConfig.Save(ConfigurationSaveMode.Full);
            }
        }
    }
}
