// Stand-in for the Redemption COM library's message objects (see RDOSession.cs for why). An item keeps
// the properties the callers set; Save puts it into its folder, SaveAs writes it as .msg (MsgKit), .eml
// (MimeKit) or, for a contact, a vCard.
using System;
using System.Collections.Generic;
using System.IO;

namespace Redemption
{
    public class RDOMail
    {
        // MAPI recipient kinds, as PR_RECIPIENT_TYPE holds them.
        internal const int MAPI_TO = 1;
        internal const int MAPI_CC = 2;
        internal const int MAPI_BCC = 3;

        internal RDOFolder m_objFolder;
        private readonly RDOFields m_objFields;
        private readonly RDOAttachments m_objAttachments = new RDOAttachments();
        private readonly RDORecipients m_objRecipients = new RDORecipients();
        private readonly RDOUserProperties m_objUserProperties = new RDOUserProperties();

        public RDOMail()
        {
            m_objFields = new RDOFields(FieldSet);
            MessageClass = "IPM.Note";
            BodyFormat = 1;
            Importance = 1;
        }

        public int _Reserved4 { get; set; }
        public bool AlternateRecipientAllowed { get; set; }
        public bool AutoForwarded { get; set; }
        public string BillingInformation { get; set; }
        public string Body { get; set; }
        public int BodyFormat { get; set; }
        public string Categories { get; set; }
        public string Companies { get; set; }
        public string ConversationIndex { get; set; }
        public string ConversationTopic { get; set; }
        public DateTime DeferredDeliveryTime { get; set; }
        public bool DeleteAfterSubmit { get; set; }
        public bool DownloadPictures { get; set; }
        public DateTime ExpiryTime { get; set; }
        public DateTime FlagDueBy { get; set; }
        public int FlagIcon { get; set; }
        public string FlagRequest { get; set; }
        public int FlagStatus { get; set; }
        public string HTMLBody { get; set; }
        public bool HidePaperClip { get; set; }
        public int Importance { get; set; }
        public int InternetCodepage { get; set; }
        public string MessageClass { get; set; }
        public string Mileage { get; set; }
        public bool NoAging { get; set; }
        public bool OriginatorDeliveryReportRequested { get; set; }
        public string RTFBody { get; set; }
        public bool ReadReceiptRequested { get; set; }
        public string ReceivedByName { get; set; }
        public string ReceivedOnBehalfOfEntryID { get; set; }
        public string ReceivedOnBehalfOfName { get; set; }
        public DateTime ReceivedTime { get; set; }
        public bool RecipientReassignmentProhibited { get; set; }
        public bool ReminderOverrideDefault { get; set; }
        public bool ReminderPlaySound { get; set; }
        public bool ReminderSet { get; set; }
        public string ReminderSoundFile { get; set; }
        public DateTime ReminderTime { get; set; }
        public string SenderEmailAddress { get; set; }
        public string SenderEmailType { get; set; }
        public string SenderEntryID { get; set; }
        public string SenderName { get; set; }
        public int Sensitivity { get; set; }
        public bool Sent { get; set; }
        public DateTime SentOn { get; set; }
        public string SentOnBehalfOfEmailAddress { get; set; }
        public string SentOnBehalfOfEmailType { get; set; }
        public string SentOnBehalfOfEntryID { get; set; }
        public string SentOnBehalfOfName { get; set; }
        public string Subject { get; set; }
        public bool UnRead { get; set; }
        public string VotingOptions { get; set; }
        public string VotingResponse { get; set; }

        // To, CC and BCC are the display names of the recipients of that kind, joined by "; ".
        // Setting one replaces the recipients of that kind with the entries of the given list.
        public string To
        {
            get { return m_objRecipients.JoinNames(MAPI_TO); }
            set { m_objRecipients.ReplaceKind(MAPI_TO, value); }
        }

        public string CC
        {
            get { return m_objRecipients.JoinNames(MAPI_CC); }
            set { m_objRecipients.ReplaceKind(MAPI_CC, value); }
        }

        public string BCC
        {
            get { return m_objRecipients.JoinNames(MAPI_BCC); }
            set { m_objRecipients.ReplaceKind(MAPI_BCC, value); }
        }

        public RDOAttachments Attachments
        {
            get { return m_objAttachments; }
        }

        public RDORecipients Recipients
        {
            get { return m_objRecipients; }
        }

        public RDOUserProperties UserProperties
        {
            get { return m_objUserProperties; }
        }

        // MAPI properties by tag (0x0E070003) or by name ("http://schemas.microsoft.com/mapi/...").
        public RDOFields Fields
        {
            get { return m_objFields; }
        }

        public void set_Fields(object PropTag, object Value)
        {
            m_objFields[PropTag] = Value;
        }

        // PR_MESSAGE_FLAGS carries the read and unsent states of the item.
        private void FieldSet(object p_objKey, object p_objValue)
        {
            // Only a write of PR_MESSAGE_FLAGS by its integer tag is copied into named properties.
            // A tag given by name, or any other property set through Fields, leaves Subject, Body
            // and the rest unchanged. In Redemption, by contrast, the named properties read and
            // write the same MAPI properties as Fields.
            if (p_objKey is int && (int)p_objKey == RDOFields.PR_MESSAGE_FLAGS && p_objValue != null)
            {
                long lFlags = Convert.ToInt64(p_objValue);
                // Worked example: flags 0x1 (MSGFLAG_READ set, MSGFLAG_UNSENT clear) give UnRead
                // false and Sent true, and flags 0x8 give UnRead true and Sent false.
                UnRead = (lFlags & 0x1) == 0;
                Sent = (lFlags & 0x8) == 0;
            }
        }

        // Stores the item in the folder it was made in; saving it again changes nothing more.
        public void Save()
        {
            // Save only adds the item to its folder's in-memory list, so an item whose folder is
            // null, such as one made with new RDOMail(), is stored nowhere. Redemption instead
            // commits the item's changes to its store.
            if (m_objFolder != null && !m_objFolder.Items.m_lstItems.Contains(this))
            {
                m_objFolder.Items.m_lstItems.Add(this);
            }
        }

        // Type is an rdoSaveAsType (or its number): olMSG/olMSGUnicode write an Outlook .msg file,
        // olRFC822 an .eml file and olVCard, for a contact, a vCard.
        public void SaveAs(string Path, object Type = null)
        {
            int iType = (Type == null) ? (int)rdoSaveAsType.olMSG : Convert.ToInt32(Type);
            switch (iType)
            {
                case (int)rdoSaveAsType.olMSG:
                case (int)rdoSaveAsType.olMSGUnicode:
                    MsgWriter.Write(this, Path);
                    break;
                case (int)rdoSaveAsType.olRFC822:
                    EmlWriter.Write(this, Path);
                    break;
                case (int)rdoSaveAsType.olVCard:
                    RDOContactItem pContactObj = this as RDOContactItem;
                    if (pContactObj == null)
                    {
                        throw new NotSupportedException("Only a contact can be saved as a vCard.");
                    }
                    VCardWriter.Write(pContactObj, Path);
                    break;
                // Other save types, such as plain text or HTML, which Redemption can write, throw
                // NotSupportedException here.
                default:
                    throw new NotSupportedException("The stand-in does not save items as type " + iType + ".");
            }
        }
    }

    public class RDOContactItem : RDOMail
    {
        public RDOContactItem()
        {
            MessageClass = "IPM.Contact";
        }

        public DateTime Anniversary { get; set; }
        public DateTime Birthday { get; set; }
        public rdoGender Gender { get; set; }
        public bool Journal { get; set; }
        public rdoMailingAddress SelectedMailingAddress { get; set; }
        public string AssistantName { get; set; }
        public string AssistantTelephoneNumber { get; set; }
        public string Business2TelephoneNumber { get; set; }
        public string BusinessAddress { get; set; }
        public string BusinessAddressCity { get; set; }
        public string BusinessAddressCountry { get; set; }
        public string BusinessAddressPostOfficeBox { get; set; }
        public string BusinessAddressPostalCode { get; set; }
        public string BusinessAddressState { get; set; }
        public string BusinessAddressStreet { get; set; }
        public string BusinessFaxNumber { get; set; }
        public string BusinessHomePage { get; set; }
        public string BusinessTelephoneNumber { get; set; }
        public string CallbackTelephoneNumber { get; set; }
        public string CarTelephoneNumber { get; set; }
        public string Children { get; set; }
        public string CompanyMainTelephoneNumber { get; set; }
        public string CompanyName { get; set; }
        public string ComputerNetworkName { get; set; }
        public string ContactAccount { get; set; }
        public string CustomerID { get; set; }
        public string Department { get; set; }
        public string Email1Address { get; set; }
        public string Email1AddressType { get; set; }
        public string Email1DisplayName { get; set; }
        public string Email1EntryID { get; set; }
        public string Email2Address { get; set; }
        public string Email2AddressType { get; set; }
        public string Email2DisplayName { get; set; }
        public string Email2EntryID { get; set; }
        public string Email3Address { get; set; }
        public string Email3AddressType { get; set; }
        public string Email3DisplayName { get; set; }
        public string Email3EntryID { get; set; }
        public string FTPSite { get; set; }
        public string FileAs { get; set; }
        public string FirstName { get; set; }
        public string FullName { get; set; }
        public string GovernmentIDNumber { get; set; }
        public string Hobby { get; set; }
        public string Home2TelephoneNumber { get; set; }
        public string HomeAddress { get; set; }
        public string HomeAddressCity { get; set; }
        public string HomeAddressCountry { get; set; }
        public string HomeAddressPostOfficeBox { get; set; }
        public string HomeAddressPostalCode { get; set; }
        public string HomeAddressState { get; set; }
        public string HomeAddressStreet { get; set; }
        public string HomeFaxNumber { get; set; }
        public string HomeTelephoneNumber { get; set; }
        public string IMAddress { get; set; }
        public string ISDNNumber { get; set; }
        public string Initials { get; set; }
        public string InternetFreeBusyAddress { get; set; }
        public string JobTitle { get; set; }
        public string Language { get; set; }
        public string LastName { get; set; }
        public string MailingAddress { get; set; }
        public string MailingAddressCity { get; set; }
        public string MailingAddressCountry { get; set; }
        public string MailingAddressPostOfficeBox { get; set; }
        public string MailingAddressPostalCode { get; set; }
        public string MailingAddressState { get; set; }
        public string MailingAddressStreet { get; set; }
        public string ManagerName { get; set; }
        public string MiddleName { get; set; }
        public string MobileTelephoneNumber { get; set; }
        public string NetMeetingAlias { get; set; }
        public string NetMeetingServer { get; set; }
        public string NickName { get; set; }
        public string OfficeLocation { get; set; }
        public string OrganizationalIDNumber { get; set; }
        public string OtherAddress { get; set; }
        public string OtherAddressCity { get; set; }
        public string OtherAddressCountry { get; set; }
        public string OtherAddressPostOfficeBox { get; set; }
        public string OtherAddressPostalCode { get; set; }
        public string OtherAddressState { get; set; }
        public string OtherAddressStreet { get; set; }
        public string OtherFaxNumber { get; set; }
        public string OtherTelephoneNumber { get; set; }
        public string PagerNumber { get; set; }
        public string PersonalHomePage { get; set; }
        public string PrimaryTelephoneNumber { get; set; }
        public string Profession { get; set; }
        public string RadioTelephoneNumber { get; set; }
        public string ReferredBy { get; set; }
        public string Spouse { get; set; }
        public string Suffix { get; set; }
        public string TTYTDDTelephoneNumber { get; set; }
        public string TelexNumber { get; set; }
        public string Title { get; set; }
        public string User1 { get; set; }
        public string User2 { get; set; }
        public string User3 { get; set; }
        public string User4 { get; set; }
        public string UserCertificate { get; set; }
        public string WebPage { get; set; }
        public string YomiCompanyName { get; set; }
        public string YomiFirstName { get; set; }
        public string YomiLastName { get; set; }
        // The picture becomes the contact's photo attachment; the file is read now, the caller may delete it.
        public void AddPicture(string Path)
        {
            RDOAttachment pAttachObj = Attachments.Add(File.ReadAllBytes(Path), 1, -1, "ContactPicture.jpg");
            pAttachObj.FileName = "ContactPicture.jpg";
            pAttachObj.Hidden = true;
            pAttachObj.Fields[RDOFields.PR_ATTACHMENT_CONTACTPHOTO] = true;
        }
    }

    public class RDOAppointmentItem : RDOMail
    {
        public RDOAppointmentItem()
        {
            MessageClass = "IPM.Appointment";
        }

        public bool AllDayEvent { get; set; }
        public rdoBusyStatus BusyStatus { get; set; }
        public bool ConferenceServerAllowExternal { get; set; }
        public string ConferenceServerPassword { get; set; }
        public int Duration { get; set; }
        public DateTime End { get; set; }
        public bool ForceUpdateToAllAttendees { get; set; }
        public string GlobalAppointmentID { get; set; }
        public bool IsOnlineMeeting { get; set; }
        public string Location { get; set; }
        public rdoMeetingStatus MeetingStatus { get; set; }
        public string MeetingWorkspaceURL { get; set; }
        public bool NetMeetingAutoStart { get; set; }
        public string NetMeetingDocPathName { get; set; }
        public string NetMeetingOrganizerAlias { get; set; }
        public string NetMeetingServer { get; set; }
        public string NetShowURL { get; set; }
        public int ReminderMinutesBeforeStart { get; set; }
        public DateTime ReplyTime { get; set; }
        public bool ResponseRequested { get; set; }
        public bool SendAsICal { get; set; }
        public DateTime Start { get; set; }
    }

    public class RDOTaskItem : RDOMail
    {
        public RDOTaskItem()
        {
            MessageClass = "IPM.Task";
        }

        public int ActualWork { get; set; }
        public string CardData { get; set; }
        public bool Complete { get; set; }
        public DateTime DateCompleted { get; set; }
        public DateTime DueDate { get; set; }
        public int Ordinal { get; set; }
        public string Owner { get; set; }
        public int PercentComplete { get; set; }
        public string Role { get; set; }
        public string SchedulePlusPriority { get; set; }
        public DateTime StartDate { get; set; }
        public rdoTaskStatus Status { get; set; }
        public string StatusOnCompletionRecipients { get; set; }
        public string StatusUpdateRecipients { get; set; }
        public bool TeamTask { get; set; }
        public int TotalWork { get; set; }
    }

    public class RDOJournalItem : RDOMail
    {
        public RDOJournalItem()
        {
            MessageClass = "IPM.Activity";
        }

        public bool DocPosted { get; set; }
        public bool DocPrinted { get; set; }
        public bool DocRouted { get; set; }
        public bool DocSaved { get; set; }
        public int Duration { get; set; }
        public DateTime End { get; set; }
        public DateTime Start { get; set; }
        public string Type { get; set; }
    }

    public class RDODistListItem : RDOMail
    {
        internal readonly List<string[]> m_lstMembers = new List<string[]>();

        public RDODistListItem()
        {
            MessageClass = "IPM.DistList";
        }

        public int CheckSum { get; set; }
        public string DLName { get; set; }

        // Each member is kept as its name, address and address type, in the order added.
        public void AddMemberEx(string Name, string Address, string AddressType)
        {
            m_lstMembers.Add(new string[] { Name, Address, AddressType });
        }
    }
}
