using System;
using System.Collections.Generic;
using System.IO;

namespace PrinoVex.IExporter.PDFLibrary
{
    /// <summary>
    /// A mail to be written as PDF by ConvertToPDF: its headers, its body (HTML or plain text), the files its
    /// HTML body shows (related files) and its attachments.
    /// </summary>
    public class Mail
    {
        private Dictionary<string, byte[]> m_objRelatedFiles = new Dictionary<string, byte[]>();
        private List<KeyValuePair<string, byte[]>> m_objAttachments = new List<KeyValuePair<string, byte[]>>();

        public string HTMLBody { get; set; }

        public string Body { get; set; }

        public string To { get; set; }

        public string CC { get; set; }

        public string BCC { get; set; }

        public string From { get; set; }

        public string Subject { get; set; }

        public DateTime LocalDate { get; set; }

        /// <summary>
        /// Reads the file at p_strPath (it may be deleted afterwards) and returns the id the HTML body uses
        /// for it, as in src="cid:&lt;id&gt;".
        /// </summary>
        public string AddRelatedFile(string p_strPath)
        {
            byte[] arrData = File.ReadAllBytes(p_strPath);
            string strID = Guid.NewGuid().ToString("N");
            m_objRelatedFiles.Add(strID, arrData);
            return strID;
        }

        public void AddAttachmentFile(string p_strFileName, byte[] p_arrData)
        {
            m_objAttachments.Add(new KeyValuePair<string, byte[]>(p_strFileName, p_arrData));
        }

        internal Dictionary<string, byte[]> RelatedFiles
        {
            get { return m_objRelatedFiles; }
        }

        internal List<KeyValuePair<string, byte[]>> Attachments
        {
            get { return m_objAttachments; }
        }
    }
}
