/*
 * Builds a sticky note from its property row: the common fields come from the base constructor,
 * and only the creation time is added here.
 */
using System;
using System.Collections;
using System.Data;

namespace PrinoVex.Recovery.Email
{
    /// <summary>
    /// A sticky note (IPM.StickyNote).
    /// </summary>
    [Serializable]
    public class NoteItem : OutlookItem
    {
        public DateTime CreationTime { get; set; }

        public NoteItem(long p_lngID, DataRow p_dataRowObj, DataTable p_dTblAttachments)
            : base(p_lngID, p_dataRowObj, p_dTblAttachments)
        {
            CreationTime = getTime(p_dataRowObj, "3007");
        }
    }
}
