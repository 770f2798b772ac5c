/*
 * Builds a distribution list from its property row. The base constructor fills the common fields;
 * this constructor then adds the list's own values and turns the member entry ids into
 * DistListEntry objects through readMembers.
 */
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
            BCC = getText(p_dataRowObj, "e02");
            CC = getText(p_dataRowObj, "e03");
            CheckSum = getNumber(p_dataRowObj, "804c");
            DLName = getText(p_dataRowObj, "8053");
            // ExpiryTime and FlagDueBy become NoDate when their columns are missing or do not
            // parse as dates.
            ExpiryTime = getTime(p_dataRowObj, "15");
            FileAs = getText(p_dataRowObj, "8005");
            FlagDueBy = getTime(p_dataRowObj, "8105");
            Flags = getNumber(p_dataRowObj, "e07");
            // Column 8054 is read through getText, so readMembers receives hex text split on ",";
            // parts that are not one-off entry ids are dropped, and a missing column gives an
            // empty list.
            Members = readMembers(getText(p_dataRowObj, "8054"));
            ReceivedOnBehalfOfEntryID = getText(p_dataRowObj, "43");
            To = getText(p_dataRowObj, "e04");
        }
    }
}
