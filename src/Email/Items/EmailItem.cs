/*
 * Builds a mail message from its property row. The base constructor reads the common fields and
 * decodes the bodies; this constructor then adds addressing, account and header values and a
 * plain-text form of the RTF body.
 */
using System;
using System.Collections;
using System.Data;

namespace PrinoVex.Recovery.Email
{
    /// <summary>
    /// A mail message (IPM.Note and the classes no other item kind takes).
    /// </summary>
    [Serializable]
    public class EmailItem : OutlookItem
    {
        public string BCC { get; set; }
        public string BodyPrefix { get; set; }
        public string CC { get; set; }
        public string InetAcctID { get; set; }
        public string InetAcctName { get; set; }
        public string InternetMessageID { get; set; }
        public string ListUnsubscribe { get; set; }
        public string NextSendAcct { get; set; }
        public string PrimarySentAcct { get; set; }
        public string RemoteEID { get; set; }
        public string To { get; set; }
        public string TransportMessageHeader { get; set; }
        public bool UnRead { get; set; }
        public string XMailer { get; set; }

        public EmailItem(long p_lngID, DataRow p_dataRowObj, DataTable p_dTblAttachments, DataTable p_dTblRecipients)
            : base(p_lngID, p_dataRowObj, p_dTblAttachments)
        {
            BCC = getText(p_dataRowObj, "e02");
            // The base constructor has already run, so RTFBody holds the decompressed RTF here, or
            // null when the row had no binary RTF column.
            BodyPrefix = RTFToText(RTFBody);
            CC = getText(p_dataRowObj, "e03");
            InetAcctID = getText(p_dataRowObj, "8581");
            InetAcctName = getText(p_dataRowObj, "8580");
            InternetMessageID = getText(p_dataRowObj, "1035");
            // "list-unsubscribe" and "x-mailer" are string-named columns, so they are found by
            // name rather than by hex id.
            ListUnsubscribe = getText(p_dataRowObj, "list-unsubscribe");
            NextSendAcct = getText(p_dataRowObj, "e29");
            PrimarySentAcct = getText(p_dataRowObj, "e28");
            RemoteEID = getText(p_dataRowObj, "7fc6");
            To = getText(p_dataRowObj, "e04");
            TransportMessageHeader = getText(p_dataRowObj, "7d");
            // UnRead is true only when bit 0x1 of the e07 number is clear; a missing column reads
            // as 0, so such a message counts as unread.
            UnRead = (getNumber(p_dataRowObj, "e07") & 0x1) == 0;
            XMailer = getText(p_dataRowObj, "x-mailer");
        }
    }
}
