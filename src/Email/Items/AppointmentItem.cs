/*
 * Builds an appointment from one recovered item row. The OutlookItem base constructor runs first
 * with the id, the row and the attachment table. Each property is then copied from the row column
 * named by its hex property id, using the inherited getFlag, getNumber, getTime and getText
 * readers. Recipients alone comes from the separate recipient table. All values are filled once,
 * in the constructor, but every property stays settable afterwards.
 */
using System;
using System.Collections;
using System.Data;

namespace PrinoVex.Recovery.Email
{
    /// <summary>
    /// An appointment or meeting (IPM.Appointment).
    /// </summary>
    [Serializable]
    public class AppointmentItem : OutlookItem
    {
        public bool AllDayEvent { get; set; }
        public bool AllowNewTimeProposal { get; set; }
        public int ApptAuxFlags { get; set; }
        public int ApptColor { get; set; }
        public bool ApptCounterProposal { get; set; }
        public int ApptCounterProposalDuration { get; set; }
        public int ApptProposalNum { get; set; }
        public int AutoStartWhen { get; set; }
        public int BusyStatus { get; set; }
        public DateTime ClipEnd { get; set; }
        public DateTime ClipStart { get; set; }
        public DateTime CommonEnd { get; set; }
        public DateTime CommonStart { get; set; }
        public bool ConferenceServerAllowExternal { get; set; }
        public string ConferenceServerPassword { get; set; }
        public int Duration { get; set; }
        public DateTime End { get; set; }
        public DateTime ExpiryTime { get; set; }
        public DateTime FlagDueBy { get; set; }
        public int Flags { get; set; }
        public bool ForceUpdateToAllAttendees { get; set; }
        public string GlobalAppointmentID { get; set; }
        public int IntendedBusyStatus { get; set; }
        public bool IsOnlineMeeting { get; set; }
        public bool IsRecurring { get; set; }
        public string Location { get; set; }
        public bool MeetingRequestWasSent { get; set; }
        public string MeetingWorkspaceURL { get; set; }
        public bool NetMeetingAutoStart { get; set; }
        public string NetMeetingDocPathName { get; set; }
        public string NetMeetingOrganizerAlias { get; set; }
        public string NetMeetingServer { get; set; }
        public string NetShowURL { get; set; }
        public string OptionalAttendees { get; set; }
        public ArrayList Recipients { get; set; }
        public string RecurrencePattern { get; set; }
        public string RecurrenceState { get; set; }
        public int RecurrenceType { get; set; }
        public int ReminderMinutesBeforeStart { get; set; }
        public DateTime ReplyTime { get; set; }
        public string RequiredAttendees { get; set; }
        public string Resources { get; set; }
        public bool ResponseRequested { get; set; }
        public bool SendAsICal { get; set; }
        public DateTime Start { get; set; }
        public int TaskMode { get; set; }
        public string TimeZone { get; set; }
        public bool UnRead { get; set; }

        /// <summary>
        /// p_dTblRecipients is used only for Recipients. The id, row and attachment table go to the
        /// OutlookItem constructor, which runs before this body, so the base members are already
        /// set when these properties are read.
        /// </summary>
        public AppointmentItem(long p_lngID, DataRow p_dataRowObj, DataTable p_dTblAttachments, DataTable p_dTblRecipients)
            : base(p_lngID, p_dataRowObj, p_dTblAttachments)
        {
            AllDayEvent = getFlag(p_dataRowObj, "8215");
            // This value is stored inverted: AllowNewTimeProposal is true when the flag in column
            // 825a reads false, and false when it reads true. Every other getFlag result in this
            // constructor is kept as read.
            AllowNewTimeProposal = !getFlag(p_dataRowObj, "825a");
            ApptAuxFlags = getNumber(p_dataRowObj, "8207");
            ApptColor = getNumber(p_dataRowObj, "8214");
            ApptCounterProposal = getFlag(p_dataRowObj, "8257");
            ApptProposalNum = getNumber(p_dataRowObj, "8259");
            BusyStatus = getNumber(p_dataRowObj, "8205");
            ClipEnd = getTime(p_dataRowObj, "8236");
            ClipStart = getTime(p_dataRowObj, "8235");
            CommonEnd = getTime(p_dataRowObj, "8517");
            CommonStart = getTime(p_dataRowObj, "8516");
            ConferenceServerAllowExternal = getFlag(p_dataRowObj, "8246");
            ConferenceServerPassword = getText(p_dataRowObj, "8249");
            Duration = getNumber(p_dataRowObj, "8213");
            End = getTime(p_dataRowObj, "820e");
            // Short ids are spelled without leading zeros, as in "15" and "3", matching the
            // lower-case, unpadded spelling used in every lookup here; any other spelling would
            // name a different column.
            ExpiryTime = getTime(p_dataRowObj, "15");
            FlagDueBy = getTime(p_dataRowObj, "8105");
            // Flags keeps the whole number from column e07. UnRead, below, reads the same column
            // again and tests one bit of it.
            Flags = getNumber(p_dataRowObj, "e07");
            GlobalAppointmentID = getText(p_dataRowObj, "3");
            IntendedBusyStatus = getNumber(p_dataRowObj, "8224");
            IsOnlineMeeting = getFlag(p_dataRowObj, "8240");
            IsRecurring = getFlag(p_dataRowObj, "8223");
            Location = getText(p_dataRowObj, "8208");
            MeetingRequestWasSent = getFlag(p_dataRowObj, "8229");
            MeetingWorkspaceURL = getText(p_dataRowObj, "8209");
            NetMeetingAutoStart = getFlag(p_dataRowObj, "8245");
            NetMeetingDocPathName = getText(p_dataRowObj, "8247");
            NetMeetingOrganizerAlias = getText(p_dataRowObj, "8243");
            NetMeetingServer = getText(p_dataRowObj, "8242");
            NetShowURL = getText(p_dataRowObj, "8248");
            OptionalAttendees = getText(p_dataRowObj, "823c");
            // Recipients is the only property not taken from the item row; it is built from the
            // recipient table passed to the constructor.
            Recipients = readRecipients(p_dTblRecipients);
            RecurrencePattern = getText(p_dataRowObj, "8232");
            RecurrenceState = getText(p_dataRowObj, "8216");
            RecurrenceType = getNumber(p_dataRowObj, "8231");
            ReminderMinutesBeforeStart = getNumber(p_dataRowObj, "8501");
            ReplyTime = getTime(p_dataRowObj, "8220");
            RequiredAttendees = getText(p_dataRowObj, "823b");
            ResponseRequested = getFlag(p_dataRowObj, "63");
            SendAsICal = getFlag(p_dataRowObj, "8200");
            Start = getTime(p_dataRowObj, "820d");
            TaskMode = getNumber(p_dataRowObj, "8518");
            TimeZone = getText(p_dataRowObj, "8234");
            // UnRead is true when bit 0 of the e07 value is clear. For example, 8 (1000 in binary)
            // gives true and 9 (1001) gives false.
            UnRead = (getNumber(p_dataRowObj, "e07") & 0x1) == 0;
        }
    }
}
