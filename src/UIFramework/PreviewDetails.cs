using System;
using System.Collections.Generic;

namespace PrinoVex.UIFramework
{
    /// <summary>
    /// The fields of a message that MSGPreview shows.
    /// </summary>
    public class PreviewDetails
    {
        /// <summary>
        /// One attachment of the message. Hidden attachments are the inline images of the HTML body.
        /// </summary>
        public class attachmentData
        {
            public string FileName { get; set; }
            public byte[] AsArray { get; set; }
            public string ContentId { get; set; }
            public bool Hidden { get; set; }
        }

        public string From { get; set; }
        public string SentOn { get; set; }
        public string To { get; set; }
        public string CC { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string RTFBody { get; set; }
        public string HTMLBody { get; set; }
        public List<attachmentData> Attachments { get; set; }
    }
}
