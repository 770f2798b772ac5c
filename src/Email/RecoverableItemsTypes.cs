namespace PrinoVex.Recovery.Email
{
    /// <summary>
    /// Kinds of the items Folder.GetItem returns; the values are those of
    /// PSTReaderManager.MAPIItemType.
    /// </summary>
    public enum RecoverableItemsTypes
    {
        CONTACTITEM = 1,
        APPOINTMENTITEM = 2,
        DISTLISTITEM = 3,
        EMAILITEM = 4,
        NOTEITEM = 5,
        TASKITEM = 6,
        JOURNALITEM = 13
    }
}
