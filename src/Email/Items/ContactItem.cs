/*
 * Builds a contact from one recovered item row. The OutlookItem constructor handles the id, the
 * row and the attachment table first. Each property is then copied from the row column named by
 * its hex property id, using the inherited getText, getTime, getNumber and getFlag readers, and
 * readUserProperties gathers UserProperties from the same row. Unlike the appointment, it takes no
 * recipient table, so To, CC and BCC come as text from row columns. Related fields sit in runs of
 * neighbouring ids, mapped out in the comments below.
 */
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

        /// <summary>
        /// This constructor takes no recipient table. Everything except the attachments comes from
        /// p_dataRowObj, and the properties are filled only here, in the order written.
        /// </summary>
        public ContactItem(long p_lngID, DataRow p_dataRowObj, DataTable p_dTblAttachments)
            : base(p_lngID, p_dataRowObj, p_dTblAttachments)
        {
            // AddressCountryCode takes 80dd, the last of the country-code run.
            // HomeAddressCountryCode is 80da, WorkAddressCountryCode is 80db and
            // OtherAddressCountryCode is 80dc, each read further down.
            AddressCountryCode = getText(p_dataRowObj, "80dd");
            // Anniversary and Birthday go through getTime, so they are held as DateTime values
            // rather than text; their columns are the neighbours 3a41 and 3a42.
            Anniversary = getTime(p_dataRowObj, "3a41");
            AssistantName = getText(p_dataRowObj, "3a30");
            AssistantTelephoneNumber = getText(p_dataRowObj, "3a2e");
            // BCC, CC and To read the adjacent columns e02, e03 and e04 as plain text. Since no
            // recipient table is passed in, these strings are the only recipient data this
            // constructor fills.
            BCC = getText(p_dataRowObj, "e02");
            Birthday = getTime(p_dataRowObj, "3a42");
            Business2TelephoneNumber = getText(p_dataRowObj, "3a1b");
            // BusinessAddress is the whole-address text at 801b. HomeAddress and OtherAddress use
            // its neighbours 801a and 801c, while MailingAddress comes from 3a15 in another range.
            BusinessAddress = getText(p_dataRowObj, "801b");
            // The business address parts sit in one run: street 8045, city 8046, state 8047,
            // postal code 8048, country 8049 and post office box 804a.
            BusinessAddressCity = getText(p_dataRowObj, "8046");
            BusinessAddressCountry = getText(p_dataRowObj, "8049");
            BusinessAddressPostalCode = getText(p_dataRowObj, "8048");
            BusinessAddressPostOfficeBox = getText(p_dataRowObj, "804a");
            BusinessAddressState = getText(p_dataRowObj, "8047");
            BusinessAddressStreet = getText(p_dataRowObj, "8045");
            BusinessFaxNumber = getText(p_dataRowObj, "3a24");
            BusinessHomePage = getText(p_dataRowObj, "3a51");
            // Telephone and fax numbers are read with getText from ids in the 3a range and are
            // never parsed as numbers here, so leading zeros or plus signs are not lost to numeric
            // conversion.
            BusinessTelephoneNumber = getText(p_dataRowObj, "3a08");
            CallbackTelephoneNumber = getText(p_dataRowObj, "3a02");
            CarTelephoneNumber = getText(p_dataRowObj, "3a1e");
            CC = getText(p_dataRowObj, "e03");
            Children = getText(p_dataRowObj, "3a58");
            CompanyMainTelephoneNumber = getText(p_dataRowObj, "3a57");
            CompanyName = getText(p_dataRowObj, "3a16");
            ComputerNetworkName = getText(p_dataRowObj, "3a49");
            ContactAccount = getText(p_dataRowObj, "3a00");
            // ContactCharSet is kept as the raw number from 8023; nothing here turns it into an
            // encoding.
            ContactCharSet = getNumber(p_dataRowObj, "8023");
            ContactItemData = getText(p_dataRowObj, "8007");
            CustomerID = getText(p_dataRowObj, "3a4a");
            Department = getText(p_dataRowObj, "3a18");
            // Each of the three e-mail slots has the same layout, offset by 0x10. For slot 1, the
            // display name is at 8080, the address type at 8082, the address at 8083 and the entry
            // id at 8085. Slot 2 uses 8090 to 8095, and slot 3 uses 80a0 to 80a5.
            Email1Address = getText(p_dataRowObj, "8083");
            Email1AddressType = getText(p_dataRowObj, "8082");
            Email1DisplayName = getText(p_dataRowObj, "8080");
            // Email1EntryID goes through getText like the other slot fields, so it is held as a
            // string rather than as bytes.
            Email1EntryID = getText(p_dataRowObj, "8085");
            Email2Address = getText(p_dataRowObj, "8093");
            Email2AddressType = getText(p_dataRowObj, "8092");
            Email2DisplayName = getText(p_dataRowObj, "8090");
            Email2EntryID = getText(p_dataRowObj, "8095");
            Email3Address = getText(p_dataRowObj, "80a3");
            Email3AddressType = getText(p_dataRowObj, "80a2");
            Email3DisplayName = getText(p_dataRowObj, "80a0");
            Email3EntryID = getText(p_dataRowObj, "80a5");
            // ExpiryTime, FlagDueBy, Flags, ReminderMinutesBeforeStart, ResponseRequested and
            // TaskMode read the same columns as in AppointmentItem (15, 8105, e07, 8501, 63 and
            // 8518), so both item kinds fill them from the same properties.
            ExpiryTime = getTime(p_dataRowObj, "15");
            // The fax slots repeat one pattern, offset by 0x10: address type at x2, address at x3
            // and original display name at x4. This gives 80b2 to 80b4, 80c2 to 80c4 and 80d2 to
            // 80d4.
            Fax1AddrType = getText(p_dataRowObj, "80b2");
            Fax1EmailAddress = getText(p_dataRowObj, "80b3");
            Fax1OriginalDisplayName = getText(p_dataRowObj, "80b4");
            Fax2AddrType = getText(p_dataRowObj, "80c2");
            Fax2EmailAddress = getText(p_dataRowObj, "80c3");
            Fax2OriginalDisplayName = getText(p_dataRowObj, "80c4");
            Fax3AddrType = getText(p_dataRowObj, "80d2");
            Fax3EmailAddress = getText(p_dataRowObj, "80d3");
            Fax3OriginalDisplayName = getText(p_dataRowObj, "80d4");
            FileAs = getText(p_dataRowObj, "8005");
            FirstName = getText(p_dataRowObj, "3a06");
            FlagDueBy = getTime(p_dataRowObj, "8105");
            Flags = getNumber(p_dataRowObj, "e07");
            FTPSite = getText(p_dataRowObj, "3a4c");
            // FullName reads 3001, the same column Folder takes as a folder's name. The contact's
            // full name is therefore read as one value rather than joined from FirstName,
            // MiddleName and LastName.
            FullName = getText(p_dataRowObj, "3001");
            // Gender is kept as the raw number from 3a4d; no label is mapped to it here.
            Gender = getNumber(p_dataRowObj, "3a4d");
            GovernmentIDNumber = getText(p_dataRowObj, "3a07");
            Hobby = getText(p_dataRowObj, "3a43");
            Home2TelephoneNumber = getText(p_dataRowObj, "3a2f");
            // HomeAddress is the whole-address text. Its parts come from the 3a59 to 3a5e run in a
            // different order from the business run: city 3a59, country 3a5a, postal code 3a5b,
            // state 3a5c, street 3a5d and post office box 3a5e.
            HomeAddress = getText(p_dataRowObj, "801a");
            HomeAddressCity = getText(p_dataRowObj, "3a59");
            HomeAddressCountry = getText(p_dataRowObj, "3a5a");
            HomeAddressCountryCode = getText(p_dataRowObj, "80da");
            HomeAddressPostalCode = getText(p_dataRowObj, "3a5b");
            HomeAddressPostOfficeBox = getText(p_dataRowObj, "3a5e");
            HomeAddressState = getText(p_dataRowObj, "3a5c");
            HomeAddressStreet = getText(p_dataRowObj, "3a5d");
            HomeFaxNumber = getText(p_dataRowObj, "3a25");
            HomeTelephoneNumber = getText(p_dataRowObj, "3a09");
            IMAddress = getText(p_dataRowObj, "8062");
            Initials = getText(p_dataRowObj, "3a0a");
            InternetFreeBusyAddress = getText(p_dataRowObj, "80d8");
            ISDNNumber = getText(p_dataRowObj, "3a2d");
            JobTitle = getText(p_dataRowObj, "3a17");
            // Journal, at 8025, is read with getFlag. The only other flags in this constructor are
            // ReplyRequested at c17 and ResponseRequested at 63.
            Journal = getFlag(p_dataRowObj, "8025");
            Language = getText(p_dataRowObj, "3a0c");
            LastName = getText(p_dataRowObj, "3a11");
            Location = getText(p_dataRowObj, "3a0d");
            // MailingAddress comes from 3a15, separate from the 801a to 801c run. Its parts use
            // 3a26 to 3a2b: country 3a26, city 3a27, state 3a28, street 3a29, postal code 3a2a and
            // post office box 3a2b.
            MailingAddress = getText(p_dataRowObj, "3a15");
            MailingAddressCity = getText(p_dataRowObj, "3a27");
            MailingAddressCountry = getText(p_dataRowObj, "3a26");
            MailingAddressPostalCode = getText(p_dataRowObj, "3a2a");
            MailingAddressPostOfficeBox = getText(p_dataRowObj, "3a2b");
            MailingAddressState = getText(p_dataRowObj, "3a28");
            MailingAddressStreet = getText(p_dataRowObj, "3a29");
            ManagerName = getText(p_dataRowObj, "3a4e");
            MiddleName = getText(p_dataRowObj, "3a44");
            MobileTelephoneNumber = getText(p_dataRowObj, "3a1c");
            NickName = getText(p_dataRowObj, "3a4f");
            OfficeLocation = getText(p_dataRowObj, "3a19");
            OrganizationalIDNumber = getText(p_dataRowObj, "3a10");
            // The other-address parts mirror the home run six ids higher: city 3a5f, country 3a60,
            // postal code 3a61, state 3a62, street 3a63 and post office box 3a64. Its country code
            // is 80dc.
            OtherAddress = getText(p_dataRowObj, "801c");
            OtherAddressCity = getText(p_dataRowObj, "3a5f");
            OtherAddressCountry = getText(p_dataRowObj, "3a60");
            OtherAddressCountryCode = getText(p_dataRowObj, "80dc");
            OtherAddressPostalCode = getText(p_dataRowObj, "3a61");
            OtherAddressPostOfficeBox = getText(p_dataRowObj, "3a64");
            OtherAddressState = getText(p_dataRowObj, "3a62");
            OtherAddressStreet = getText(p_dataRowObj, "3a63");
            OtherFaxNumber = getText(p_dataRowObj, "3a23");
            OtherTelephoneNumber = getText(p_dataRowObj, "3a1f");
            PagerNumber = getText(p_dataRowObj, "3a21");
            PersonalHomePage = getText(p_dataRowObj, "3a50");
            PrimaryTelephoneNumber = getText(p_dataRowObj, "3a1a");
            Profession = getText(p_dataRowObj, "3a46");
            RadioTelephoneNumber = getText(p_dataRowObj, "3a1d");
            ReferredBy = getText(p_dataRowObj, "3a47");
            ReminderMinutesBeforeStart = getNumber(p_dataRowObj, "8501");
            ReplyRequested = getFlag(p_dataRowObj, "c17");
            ResponseRequested = getFlag(p_dataRowObj, "63");
            // SelectedMailingAddress is kept as the number from 8022. Nothing in this constructor
            // uses it to choose among the home, business, other and mailing address fields.
            SelectedMailingAddress = getNumber(p_dataRowObj, "8022");
            Spouse = getText(p_dataRowObj, "3a48");
            Suffix = getText(p_dataRowObj, "3a05");
            TaskMode = getNumber(p_dataRowObj, "8518");
            TelexNumber = getText(p_dataRowObj, "3a2c");
            Title = getText(p_dataRowObj, "3a45");
            To = getText(p_dataRowObj, "e04");
            TTYTDDTelephoneNumber = getText(p_dataRowObj, "3a4b");
            // UnRead is true when bit 0 of the e07 value is clear, the same test AppointmentItem
            // makes. For example, e07 = 4 gives true and e07 = 5 gives false; Flags, above, keeps
            // the whole value.
            UnRead = (getNumber(p_dataRowObj, "e07") & 0x1) == 0;
            // User1 to User4 come from the consecutive ids 804f, 8050, 8051 and 8052.
            User1 = getText(p_dataRowObj, "804f");
            User2 = getText(p_dataRowObj, "8050");
            User3 = getText(p_dataRowObj, "8051");
            User4 = getText(p_dataRowObj, "8052");
            UserCertificate = getText(p_dataRowObj, "3a22");
            // UserProperties is the only list-valued property set here; readUserProperties builds
            // it from this same row rather than from a separate table.
            UserProperties = readUserProperties(p_dataRowObj);
            WebPage = getText(p_dataRowObj, "802b");
            WorkAddressCountryCode = getText(p_dataRowObj, "80db");
            // The Yomi fields sit at 802c for the first name, 802d for the last name and 802e for
            // the company name.
            YomiCompanyName = getText(p_dataRowObj, "802e");
            YomiFirstName = getText(p_dataRowObj, "802c");
            YomiLastName = getText(p_dataRowObj, "802d");
        }
    }
}
