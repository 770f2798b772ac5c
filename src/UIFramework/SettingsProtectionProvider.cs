using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace PrinoVex.UIFramework
{
    /// <summary>
    /// Protects a configuration section with the data protection of the current user
    /// (ProtectedData), which works on Windows and under Mono alike; the configuration system
    /// calls Decrypt when it reads the protected section, so the settings read as before.
    /// The configuration file names it in configProtectedData.
    /// </summary>
    public class SettingsProtectionProvider : ProtectedConfigurationProvider
    {
        public override XmlNode Encrypt(XmlNode p_objNode)
        {
            byte[] arrProtected = ProtectedData.Protect(Encoding.UTF8.GetBytes(p_objNode.OuterXml), null, DataProtectionScope.CurrentUser);
            XmlDocument objDoc = new XmlDocument();
            objDoc.LoadXml("<EncryptedData>" + Convert.ToBase64String(arrProtected) + "</EncryptedData>");
            return objDoc.DocumentElement;
        }

        public override XmlNode Decrypt(XmlNode p_objEncryptedNode)
        {
            byte[] arrClear = ProtectedData.Unprotect(Convert.FromBase64String(p_objEncryptedNode.InnerText), null, DataProtectionScope.CurrentUser);
            XmlDocument objDoc = new XmlDocument();
            objDoc.PreserveWhitespace = true;
            objDoc.LoadXml(Encoding.UTF8.GetString(arrClear));
            return objDoc.DocumentElement;
        }
    }
}
