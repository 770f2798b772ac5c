/*
 * Builds a journal entry from its property row. The base constructor supplies the common fields,
 * and this constructor adds addressing, document-action flags, start, end, duration and type.
 */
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
            BCC = getText(p_dataRowObj, "e02");
            CC = getText(p_dataRowObj, "e03");
            // Each Doc flag is true for any non-zero number in its column and false when the
            // column is missing or holds text that is not a number.
            DocPosted = getFlag(p_dataRowObj, "8711");
            DocPrinted = getFlag(p_dataRowObj, "870e");
            DocRouted = getFlag(p_dataRowObj, "870d");
            DocSaved = getFlag(p_dataRowObj, "870f");
            Duration = getNumber(p_dataRowObj, "8707");
            // End, Start, ExpiryTime and FlagDueBy fall back to NoDate when their column is
            // missing or does not parse as a date.
            End = getTime(p_dataRowObj, "8708");
            ExpiryTime = getTime(p_dataRowObj, "15");
            FlagDueBy = getTime(p_dataRowObj, "8105");
            Flags = getNumber(p_dataRowObj, "e07");
            ReceivedOnBehalfOfEntryID = getText(p_dataRowObj, "43");
            Start = getTime(p_dataRowObj, "8706");
            To = getText(p_dataRowObj, "e04");
            Type = getText(p_dataRowObj, "8700");
            // This reads the same e07 column as Flags; UnRead is true when bit 0x1 is clear,
            // including when the column is missing.
            UnRead = (getNumber(p_dataRowObj, "e07") & 0x1) == 0;
        }
    }
}
