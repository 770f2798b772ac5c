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

        public AppointmentItem(long p_lngID, DataRow p_dataRowObj, DataTable p_dTblAttachments, DataTable p_dTblRecipients)
            : base(p_lngID, p_dataRowObj, p_dTblAttachments)
        {
            DataRow r = p_dataRowObj;
            AllDayEvent = Flag(r, "8215");
            AllowNewTimeProposal = !Flag(r, "825a");
            ApptAuxFlags = Number(r, "8207");
            ApptColor = Number(r, "8214");
            ApptCounterProposal = Flag(r, "8257");
            ApptProposalNum = Number(r, "8259");
            BusyStatus = Number(r, "8205");
            ClipEnd = Time(r, "8236");
            ClipStart = Time(r, "8235");
            CommonEnd = Time(r, "8517");
            CommonStart = Time(r, "8516");
            ConferenceServerAllowExternal = Flag(r, "8246");
            ConferenceServerPassword = Text(r, "8249");
            Duration = Number(r, "8213");
            End = Time(r, "820e");
            ExpiryTime = Time(r, "15");
            FlagDueBy = Time(r, "8105");
            Flags = Number(r, "e07");
            GlobalAppointmentID = Hex(r, "3");
            IntendedBusyStatus = Number(r, "8224");
            IsOnlineMeeting = Flag(r, "8240");
            IsRecurring = Flag(r, "8223");
            Location = Text(r, "8208");
            MeetingRequestWasSent = Flag(r, "8229");
            MeetingWorkspaceURL = Text(r, "8209");
            NetMeetingAutoStart = Flag(r, "8245");
            NetMeetingDocPathName = Text(r, "8247");
            NetMeetingOrganizerAlias = Text(r, "8243");
            NetMeetingServer = Text(r, "8242");
            NetShowURL = Text(r, "8248");
            OptionalAttendees = Text(r, "823c");
            Recipients = ReadRecipients(p_dTblRecipients, 0);
            RecurrencePattern = Text(r, "8232");
            RecurrenceState = Hex(r, "8216");
            RecurrenceType = Number(r, "8231");
            ReminderMinutesBeforeStart = Number(r, "8501");
            ReplyTime = Time(r, "8220");
            RequiredAttendees = Text(r, "823b");
            ResponseRequested = Flag(r, "63");
            SendAsICal = Flag(r, "8200");
            Start = Time(r, "820d");
            TaskMode = Number(r, "8518");
            TimeZone = Text(r, "8234");
            UnRead = (Number(r, "e07") & 0x1) == 0;
        }
    }
}
