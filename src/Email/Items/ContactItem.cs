using System;
using System.Collections;
using System.Data;

namespace PrinoVex.Recovery.Email
{
    /// <summary>
    /// A contact (IPM.Contact).
    /// </summary>
    [Serializable]
    public class ContactItem : OutlookItem
    {
        public string AddressCountryCode { get; set; }
        public DateTime Anniversary { get; set; }
        public string AssistantName { get; set; }
        public string AssistantTelephoneNumber { get; set; }
        public string BCC { get; set; }
        public DateTime Birthday { get; set; }
        public string Business2TelephoneNumber { get; set; }
        public string BusinessAddress { get; set; }
        public string BusinessAddressCity { get; set; }
        public string BusinessAddressCountry { get; set; }
        public string BusinessAddressPostalCode { get; set; }
        public string BusinessAddressPostOfficeBox { get; set; }
        public string BusinessAddressState { get; set; }
        public string BusinessAddressStreet { get; set; }
        public string BusinessFaxNumber { get; set; }
        public string BusinessHomePage { get; set; }
        public string BusinessTelephoneNumber { get; set; }
        public string CallbackTelephoneNumber { get; set; }
        public string CarTelephoneNumber { get; set; }
        public string CC { get; set; }
        public string Children { get; set; }
        public string CompanyMainTelephoneNumber { get; set; }
        public string CompanyName { get; set; }
        public string ComputerNetworkName { get; set; }
        public int ConfDefServerIndex { get; set; }
        public string ConfServerNames { get; set; }
        public string ContactAccount { get; set; }
        public int ContactCharSet { get; set; }
        public string ContactItemData { get; set; }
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
        public DateTime ExpiryTime { get; set; }
        public string Fax1AddrType { get; set; }
        public string Fax1EmailAddress { get; set; }
        public string Fax1OriginalDisplayName { get; set; }
        public string Fax2AddrType { get; set; }
        public string Fax2EmailAddress { get; set; }
        public string Fax2OriginalDisplayName { get; set; }
        public string Fax3AddrType { get; set; }
        public string Fax3EmailAddress { get; set; }
        public string Fax3OriginalDisplayName { get; set; }
        public string FileAs { get; set; }
        public string FirstName { get; set; }
        public DateTime FlagDueBy { get; set; }
        public int Flags { get; set; }
        public string FTPSite { get; set; }
        public string FullName { get; set; }
        public int Gender { get; set; }
        public string GovernmentIDNumber { get; set; }
        public string Hobby { get; set; }
        public string Home2TelephoneNumber { get; set; }
        public string HomeAddress { get; set; }
        public string HomeAddressCity { get; set; }
        public string HomeAddressCountry { get; set; }
        public string HomeAddressCountryCode { get; set; }
        public string HomeAddressPostalCode { get; set; }
        public string HomeAddressPostOfficeBox { get; set; }
        public string HomeAddressState { get; set; }
        public string HomeAddressStreet { get; set; }
        public string HomeFaxNumber { get; set; }
        public string HomeTelephoneNumber { get; set; }
        public string IMAddress { get; set; }
        public string Initials { get; set; }
        public string InternetFreeBusyAddress { get; set; }
        public string ISDNNumber { get; set; }
        public string JobTitle { get; set; }
        public bool Journal { get; set; }
        public string Language { get; set; }
        public string LastName { get; set; }
        public string Location { get; set; }
        public string MailingAddress { get; set; }
        public string MailingAddressCity { get; set; }
        public string MailingAddressCountry { get; set; }
        public string MailingAddressPostalCode { get; set; }
        public string MailingAddressPostOfficeBox { get; set; }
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
        public string OtherAddressCountryCode { get; set; }
        public string OtherAddressPostalCode { get; set; }
        public string OtherAddressPostOfficeBox { get; set; }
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
        public string ReferredBy2 { get; set; }
        public int ReminderMinutesBeforeStart { get; set; }
        public bool ReplyRequested { get; set; }
        public bool ResponseRequested { get; set; }
        public int SelectedMailingAddress { get; set; }
        public string Spouse { get; set; }
        public string Suffix { get; set; }
        public int TaskMode { get; set; }
        public string TelexNumber { get; set; }
        public string Title { get; set; }
        public string To { get; set; }
        public string TTYTDDTelephoneNumber { get; set; }
        public bool UnRead { get; set; }
        public string User1 { get; set; }
        public string User2 { get; set; }
        public string User3 { get; set; }
        public string User4 { get; set; }
        public string UserCertificate { get; set; }
        public ArrayList UserProperties { get; set; }
        public string WebPage { get; set; }
        public string WorkAddressCountryCode { get; set; }
        public string YomiCompanyName { get; set; }
        public string YomiFirstName { get; set; }
        public string YomiLastName { get; set; }

        public ContactItem(long p_lngID, DataRow p_dataRowObj, DataTable p_dTblAttachments)
            : base(p_lngID, p_dataRowObj, p_dTblAttachments)
        {
            DataRow r = p_dataRowObj;
            AddressCountryCode = Text(r, "80dd");
            Anniversary = Time(r, "3a41");
            AssistantName = Text(r, "3a30");
            AssistantTelephoneNumber = Text(r, "3a2e");
            BCC = Text(r, "e02");
            Birthday = Time(r, "3a42");
            Business2TelephoneNumber = Text(r, "3a1b");
            BusinessAddress = Text(r, "801b");
            BusinessAddressCity = Text(r, "8046");
            BusinessAddressCountry = Text(r, "8049");
            BusinessAddressPostalCode = Text(r, "8048");
            BusinessAddressPostOfficeBox = Text(r, "804a");
            BusinessAddressState = Text(r, "8047");
            BusinessAddressStreet = Text(r, "8045");
            BusinessFaxNumber = Text(r, "3a24");
            BusinessHomePage = Text(r, "3a51");
            BusinessTelephoneNumber = Text(r, "3a08");
            CallbackTelephoneNumber = Text(r, "3a02");
            CarTelephoneNumber = Text(r, "3a1e");
            CC = Text(r, "e03");
            Children = Text(r, "3a58");
            CompanyMainTelephoneNumber = Text(r, "3a57");
            CompanyName = Text(r, "3a16");
            ComputerNetworkName = Text(r, "3a49");
            ContactAccount = Text(r, "3a00");
            ContactCharSet = Number(r, "8023");
            ContactItemData = Text(r, "8007");
            CustomerID = Text(r, "3a4a");
            Department = Text(r, "3a18");
            Email1Address = Text(r, "8083");
            Email1AddressType = Text(r, "8082");
            Email1DisplayName = Text(r, "8080");
            Email1EntryID = Hex(r, "8085");
            Email2Address = Text(r, "8093");
            Email2AddressType = Text(r, "8092");
            Email2DisplayName = Text(r, "8090");
            Email2EntryID = Hex(r, "8095");
            Email3Address = Text(r, "80a3");
            Email3AddressType = Text(r, "80a2");
            Email3DisplayName = Text(r, "80a0");
            Email3EntryID = Hex(r, "80a5");
            ExpiryTime = Time(r, "15");
            Fax1AddrType = Text(r, "80b2");
            Fax1EmailAddress = Text(r, "80b3");
            Fax1OriginalDisplayName = Text(r, "80b4");
            Fax2AddrType = Text(r, "80c2");
            Fax2EmailAddress = Text(r, "80c3");
            Fax2OriginalDisplayName = Text(r, "80c4");
            Fax3AddrType = Text(r, "80d2");
            Fax3EmailAddress = Text(r, "80d3");
            Fax3OriginalDisplayName = Text(r, "80d4");
            FileAs = Text(r, "8005");
            FirstName = Text(r, "3a06");
            FlagDueBy = Time(r, "8105");
            Flags = Number(r, "e07");
            FTPSite = Text(r, "3a4c");
            FullName = Text(r, "3001");
            Gender = Number(r, "3a4d");
            GovernmentIDNumber = Text(r, "3a07");
            Hobby = Text(r, "3a43");
            Home2TelephoneNumber = Text(r, "3a2f");
            HomeAddress = Text(r, "801a");
            HomeAddressCity = Text(r, "3a59");
            HomeAddressCountry = Text(r, "3a5a");
            HomeAddressCountryCode = Text(r, "80da");
            HomeAddressPostalCode = Text(r, "3a5b");
            HomeAddressPostOfficeBox = Text(r, "3a5e");
            HomeAddressState = Text(r, "3a5c");
            HomeAddressStreet = Text(r, "3a5d");
            HomeFaxNumber = Text(r, "3a25");
            HomeTelephoneNumber = Text(r, "3a09");
            IMAddress = Text(r, "8062");
            Initials = Text(r, "3a0a");
            InternetFreeBusyAddress = Text(r, "80d8");
            ISDNNumber = Text(r, "3a2d");
            JobTitle = Text(r, "3a17");
            Journal = Flag(r, "8025");
            Language = Text(r, "3a0c");
            LastName = Text(r, "3a11");
            Location = Text(r, "3a0d");
            MailingAddress = Text(r, "3a15");
            MailingAddressCity = Text(r, "3a27");
            MailingAddressCountry = Text(r, "3a26");
            MailingAddressPostalCode = Text(r, "3a2a");
            MailingAddressPostOfficeBox = Text(r, "3a2b");
            MailingAddressState = Text(r, "3a28");
            MailingAddressStreet = Text(r, "3a29");
            ManagerName = Text(r, "3a4e");
            MiddleName = Text(r, "3a44");
            MobileTelephoneNumber = Text(r, "3a1c");
            NickName = Text(r, "3a4f");
            OfficeLocation = Text(r, "3a19");
            OrganizationalIDNumber = Text(r, "3a10");
            OtherAddress = Text(r, "801c");
            OtherAddressCity = Text(r, "3a5f");
            OtherAddressCountry = Text(r, "3a60");
            OtherAddressCountryCode = Text(r, "80dc");
            OtherAddressPostalCode = Text(r, "3a61");
            OtherAddressPostOfficeBox = Text(r, "3a64");
            OtherAddressState = Text(r, "3a62");
            OtherAddressStreet = Text(r, "3a63");
            OtherFaxNumber = Text(r, "3a23");
            OtherTelephoneNumber = Text(r, "3a1f");
            PagerNumber = Text(r, "3a21");
            PersonalHomePage = Text(r, "3a50");
            PrimaryTelephoneNumber = Text(r, "3a1a");
            Profession = Text(r, "3a46");
            RadioTelephoneNumber = Text(r, "3a1d");
            ReferredBy = Text(r, "3a47");
            ReminderMinutesBeforeStart = Number(r, "8501");
            ReplyRequested = Flag(r, "c17");
            ResponseRequested = Flag(r, "63");
            SelectedMailingAddress = Number(r, "8022");
            Spouse = Text(r, "3a48");
            Suffix = Text(r, "3a05");
            TaskMode = Number(r, "8518");
            TelexNumber = Text(r, "3a2c");
            Title = Text(r, "3a45");
            To = Text(r, "e04");
            TTYTDDTelephoneNumber = Text(r, "3a4b");
            UnRead = (Number(r, "e07") & 0x1) == 0;
            User1 = Text(r, "804f");
            User2 = Text(r, "8050");
            User3 = Text(r, "8051");
            User4 = Text(r, "8052");
            UserCertificate = Hex(r, "3a22");
            UserProperties = ReadUserProperties(r);
            WebPage = Text(r, "802b");
            WorkAddressCountryCode = Text(r, "80db");
            YomiCompanyName = Text(r, "802e");
            YomiFirstName = Text(r, "802c");
            YomiLastName = Text(r, "802d");
        }
    }
}
