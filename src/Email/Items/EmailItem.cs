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
            DataRow r = p_dataRowObj;
            BCC = Text(r, "e02");
            BodyPrefix = RTFToText(RTFBody);
            CC = Text(r, "e03");
            InetAcctID = Text(r, "8581");
            InetAcctName = Text(r, "8580");
            InternetMessageID = Text(r, "1035");
            ListUnsubscribe = Text(r, "list-unsubscribe");
            NextSendAcct = Text(r, "e29");
            PrimarySentAcct = Text(r, "e28");
            RemoteEID = Hex(r, "7fc6");
            To = Text(r, "e04");
            TransportMessageHeader = Text(r, "7d");
            UnRead = (Number(r, "e07") & 0x1) == 0;
            XMailer = Text(r, "x-mailer");
        }
    }
}
