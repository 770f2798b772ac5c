using System;
using System.Collections;
using System.Data;

namespace PrinoVex.Recovery.Email
{
    /// <summary>
    /// A distribution list (IPM.DistList).
    /// </summary>
    [Serializable]
    public class DistListItem : OutlookItem
    {
        public string BCC { get; set; }
        public string CC { get; set; }
        public int CheckSum { get; set; }
        public string DLName { get; set; }
        public DateTime ExpiryTime { get; set; }
        public string FileAs { get; set; }
        public DateTime FlagDueBy { get; set; }
        public int Flags { get; set; }
        public ArrayList Members { get; set; }
        public string ReceivedOnBehalfOfEntryID { get; set; }
        public string To { get; set; }

        public DistListItem(long p_lngID, DataRow p_dataRowObj, DataTable p_dTblAttachments)
            : base(p_lngID, p_dataRowObj, p_dTblAttachments)
        {
            DataRow r = p_dataRowObj;
            BCC = Text(r, "e02");
            CC = Text(r, "e03");
            CheckSum = Number(r, "804c");
            DLName = Text(r, "8053");
            ExpiryTime = Time(r, "15");
            FileAs = Text(r, "8005");
            FlagDueBy = Time(r, "8105");
            Flags = Number(r, "e07");
            Members = ReadMembers(Text(r, "8054"));
            ReceivedOnBehalfOfEntryID = Text(r, "43");
            To = Text(r, "e04");
        }
    }
}
