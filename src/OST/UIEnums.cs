namespace PrinoVex.Recovery.OST
{
    /// <summary>
    /// Options of the export jobs.
    /// </summary>
    public class UIEnums
    {
        /// <summary>
        /// The export formats; the values are the option numbers FrmMain hands to MainControl.RecoverAs.
        /// </summary>
        public enum OSTExportOptions
        {
            PST = 1,
            EML = 2,
            MSG = 3,
            PDF = 4
        }

        /// <summary>
        /// The file kind each item is written as when exporting through a temporary PST.
        /// </summary>
        public enum ExportingToPSTOptions
        {
            EML,
            OutlookMSG
        }
    }
}
