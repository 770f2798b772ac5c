using System;
using System.Collections;
using System.Data;

namespace PrinoVex.Recovery.Email
{
    /// <summary>
    /// A journal entry (IPM.Activity).
    /// </summary>
    [Serializable]
    public class JournalItem : OutlookItem
    {
        public string BCC { get; set; }
        public string CC { get; set; }
        public bool DocPosted { get; set; }
        public bool DocPrinted { get; set; }
        public bool DocRouted { get; set; }
        public bool DocSaved { get; set; }
        public int Duration { get; set; }
        public DateTime End { get; set; }
        public DateTime ExpiryTime { get; set; }
        public DateTime FlagDueBy { get; set; }
        public int Flags { get; set; }
        public string ReceivedOnBehalfOfEntryID { get; set; }
        public DateTime Start { get; set; }
        public string To { get; set; }
        public string Type { get; set; }
        public bool UnRead { get; set; }

        public JournalItem(long p_lngID, DataRow p_dataRowObj, DataTable p_dTblAttachments)
            : base(p_lngID, p_dataRowObj, p_dTblAttachments)
        {
            DataRow r = p_dataRowObj;
            BCC = Text(r, "e02");
            CC = Text(r, "e03");
            DocPosted = Flag(r, "8711");
            DocPrinted = Flag(r, "870e");
            DocRouted = Flag(r, "870d");
            DocSaved = Flag(r, "870f");
            Duration = Number(r, "8707");
            End = Time(r, "8708");
            ExpiryTime = Time(r, "15");
            FlagDueBy = Time(r, "8105");
            Flags = Number(r, "e07");
            ReceivedOnBehalfOfEntryID = Text(r, "43");
            Start = Time(r, "8706");
            To = Text(r, "e04");
            Type = Text(r, "8700");
            UnRead = (Number(r, "e07") & 0x1) == 0;
        }
    }
}
