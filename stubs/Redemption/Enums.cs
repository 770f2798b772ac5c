// Stand-in for the Redemption COM library (Outlook/MAPI objects), which can't be had here: it is a
// licensed Windows COM server. Only the enum members that the program calls (or that the stand-in's
// own writers read) are declared, with the library's numbers.
namespace Redemption
{
    public enum rdoStoreType
    {
        olStoreDefault = 1
    }

    public enum rdoDefaultFolders
    {
        olFolderInbox = 6,
        olFolderCalendar = 9,
        olFolderContacts = 10,
        olFolderJournal = 11,
        olFolderNotes = 12,
        olFolderTasks = 13
    }

    public enum rdoSaveAsType
    {
        olMSG = 3,
        olVCard = 6,
        olMSGUnicode = 9,
        olRFC822 = 1024
    }

    public enum rdoUserPropertyType
    {
        olText = 1
    }

    public enum rdoGender
    {
        olUnspecified = 0,
        olFemale = 1,
        olMale = 2
    }

    public enum rdoMailingAddress
    {
        olHome = 1,
        olBusiness = 2,
        olOther = 3
    }

    // The readers only cast numbers to this one.
    public enum rdoBusyStatus
    {
    }

    // The readers only cast numbers to this one; the MSG writer hands the number on to MsgKit, whose
    // task states have the same numbers (not started 0, in progress 1, complete 2, waiting 3, deferred 4).
    public enum rdoTaskStatus
    {
    }

    public enum rdoMeetingStatus
    {
        olMeeting = 1
    }
}
