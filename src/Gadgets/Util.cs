using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;

namespace PrinoVex.Gadgets
{
    /// <summary>
    /// Message boxes, licence state and prerequisite helpers shared by the programs.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Activation state of the product. Only a successful activation sets it, so a product
        /// that was never activated runs as the demo version.
        /// </summary>
        private static bool m_bActivated = false;

        /// <summary> True only when the product has been activated. </summary>
        public static bool IsFullVersion()
        {
            return m_bActivated;
        }

        /// <summary> Shows a message box with the given buttons and icon. </summary>
        public static DialogResult ShowAlert(string p_strCompanyName, string p_strCaption, string p_strMessage, Choice p_objChoice, IconType p_objIcon)
        {
            MessageBoxButtons objButtons = (p_objChoice == Choice.YESNO) ? MessageBoxButtons.YesNo : MessageBoxButtons.OK;
            MessageBoxIcon objIcon = (p_objIcon == IconType.QUESTION) ? MessageBoxIcon.Question : MessageBoxIcon.Information;
            return MessageBox.Show(p_strMessage, p_strCaption, objButtons, objIcon);
        }

        /// <summary> Shows a plain message box. </summary>
        public static DialogResult ShowAlert(string p_strCaption, string p_strMessage)
        {
            return MessageBox.Show(p_strMessage, p_strCaption);
        }

        /// <summary> Shows the company, application name, version and web address. </summary>
        public static void ShowAboutUs(string p_strCompanyName, string p_strAppName, string p_strVersion, string p_strWebSite)
        {
            MessageBox.Show(p_strAppName + " " + p_strVersion + Environment.NewLine + p_strCompanyName + Environment.NewLine + p_strWebSite,
                "About " + p_strAppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Asks for a licence key and has the licence server check it; the product becomes the
        /// full version only when the server accepts the key.
        /// </summary>
        public static void ActivateProduct(string p_strAppName)
        {
            string strKey;
            using (LicenceKeyForm objForm = new LicenceKeyForm(p_strAppName))
            {
                if (objForm.ShowDialog() != DialogResult.OK || objForm.LicenceKey.Length == 0)
                {
                    return;
                }
                strKey = objForm.LicenceKey;
            }

            string strReason;
            if (PrinoVex.License.LicenceServer.CheckKey(p_strAppName, strKey, out strReason))
            {
                m_bActivated = true;
                ShowAlert(p_strAppName, p_strAppName, "The product is activated.", Choice.OK, IconType.INFORMATION);
            }
            else
            {
                ShowAlert(p_strAppName, p_strAppName, "Activation failed. " + strReason, Choice.OK, IconType.INFORMATION);
            }
        }

        /// <summary>
        /// Checks each requisite asked for and says which are missing. With p_bCheckOnce (the
        /// check at start-up) it says something only when a requisite is missing; otherwise it
        /// lists every requisite with its state.
        /// </summary>
        public static void CheckPrerequisite(Requisite p_objRequisite, bool p_bCheckOnce)
        {
            List<string> lstLines = new List<string>();
            bool bMissing = false;
            if (p_objRequisite.AccessToFileSystem)
            {
                bMissing |= addState(lstLines, "Access to the file system", hasFileSystemAccess());
            }
            if (p_objRequisite.Redemption)
            {
                bMissing |= addState(lstLines, "Redemption component", isRedemptionRegistered());
            }
            if (p_objRequisite.Outlook)
            {
                bMissing |= addState(lstLines, "Microsoft Outlook", isOutlookInstalled());
            }
            if (p_objRequisite.OutlookConfigured)
            {
                bMissing |= addState(lstLines, "Outlook mail profile", isOutlookConfigured());
            }
            if (bMissing || !p_bCheckOnce)
            {
                ShowAlert("Prerequisites", (bMissing ? "Some prerequisites are missing:" : "All prerequisites are present:")
                    + Environment.NewLine + string.Join(Environment.NewLine, lstLines.ToArray()));
            }
        }

        /// <summary>
        /// Registers the Redemption component for the current user (the key COM reads for a
        /// per-user registration) and says how it went.
        /// </summary>
        public static void RegisterOutlookComponent(string p_strCompanyName, string p_strAppName)
        {
            try
            {
                string strPath = Assembly.Load(REDEMPTION_ASSEMBLY).Location;
                using (RegistryKey objKey = Registry.CurrentUser.CreateSubKey(REDEMPTION_KEY))
                {
                    objKey.SetValue("", strPath);
                }
                ShowAlert(p_strCompanyName, p_strAppName, "The Redemption component is registered: " + strPath, Choice.OK, IconType.INFORMATION);
            }
            catch (Exception ex)
            {
                ShowAlert(p_strCompanyName, p_strAppName, "The Redemption component could not be registered: " + ex.Message, Choice.OK, IconType.INFORMATION);
            }
        }

        private const string REDEMPTION_ASSEMBLY = "Redemption";
        private const string REDEMPTION_KEY = @"Software\Classes\Redemption.RDOSession\InprocServer32";

        /// <summary> Adds "name: present/missing" and returns true when missing. </summary>
        private static bool addState(List<string> p_lstLines, string p_strName, bool p_bPresent)
        {
            p_lstLines.Add(p_strName + ": " + (p_bPresent ? "present" : "missing"));
            return !p_bPresent;
        }

        /// <summary> A file can be written to and removed from the temp folder. </summary>
        private static bool hasFileSystemAccess()
        {
            try
            {
                string strFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".tmp");
                File.WriteAllText(strFile, "");
                File.Delete(strFile);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary> The component is registered and its registered file exists. </summary>
        private static bool isRedemptionRegistered()
        {
            using (RegistryKey objKey = Registry.CurrentUser.OpenSubKey(REDEMPTION_KEY))
            {
                string strPath = (objKey == null) ? null : objKey.GetValue("") as string;
                return strPath != null && File.Exists(strPath);
            }
        }

        /// <summary> Outlook's program is registered with Windows. </summary>
        private static bool isOutlookInstalled()
        {
            using (RegistryKey objKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\OUTLOOK.EXE"))
            {
                return objKey != null;
            }
        }

        /// <summary> The user has at least one mail profile. </summary>
        private static bool isOutlookConfigured()
        {
            foreach (string strProfiles in new string[] {
                @"Software\Microsoft\Windows NT\CurrentVersion\Windows Messaging Subsystem\Profiles",
                @"Software\Microsoft\Office\16.0\Outlook\Profiles",
                @"Software\Microsoft\Office\15.0\Outlook\Profiles" })
            {
                using (RegistryKey objKey = Registry.CurrentUser.OpenSubKey(strProfiles))
                {
                    if (objKey != null && objKey.SubKeyCount > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
