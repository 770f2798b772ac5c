/*
 * Builds Redemption contact items from table rows, exports the email table as CSV, reads one kind
 * of data block, and writes debug dumps of in-memory tables. fillContactDetails walks the columns
 * of a given DataTable and copies each non-empty cell of a row into the matching RDOContactItem
 * property. Columns it does not recognise and whose names and values are not integers become text
 * user properties. exportAsCSV hands the shared m_dTblEmail table to exportDataTableToCSV.
 * readCompressibleBCBlock and readStrongBCBlock run the same three-step page read, passing 1 or 2
 * to decryptNodePage. PrintFolderNEmailDetails dumps m_dTblFolders, m_dTblEmail and
 * m_dTblHierarchy to CSV files when a fixed debug directory exists; failures go to the shared
 * m_objLogFile or are ignored.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using Microsoft.Win32;
using Microsoft.VisualBasic;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

using Redemption;


namespace PrinoVex.Recovery.Email
{
    public partial class PSTReader32Bit : PSTReaderManager
    {
        /// <summary>
        /// Returns false only when the row or contact is null or the table has no columns;
        /// otherwise it returns true, even if some columns failed. Column names come from
        /// m_dTblObj, but values are read from p_objDataRow by the same name, so the row must carry
        /// every column of that table. A missing column makes the indexer throw; that exception is
        /// logged and the loop moves on. m_dTblObj itself must not be null, because its Columns
        /// property is read in the guard outside any try block.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool fillContactDetails(DataRow p_objDataRow, RDOContactItem objContact, DataTable m_dTblObj)
        {
            // Counter for names of recovered-field user properties, local to this call, so
            // numbering restarts at 1 for every contact. For example, two recovered columns become
            // "Recovered Field 1" and "Recovered Field 2".
            int iNumber = 1;
            string strName = string.Empty;
            string strDate = string.Empty;

            // Guard that leaves the contact untouched when there is nothing to copy from or into.
            if (p_objDataRow == null || objContact == null || m_dTblObj.Columns.Count <= 0)
            {

                return false;
            }

            // Columns are visited in table order. Later assignments therefore win when two columns
            // set the same property.
            foreach (DataColumn ColumnObj in m_dTblObj.Columns)
            {
                // The try sits inside the loop, so a bad value in one column (an unparsable date
                // or number) skips only that column. The remaining columns are still copied.
                try
                {
                    strName = ColumnObj.ColumnName;
                    // Empty cells are skipped before the switch, so an empty cell never clears a
                    // property that already has a value. A DBNull cell also gives an empty string
                    // from ToString, so database nulls are skipped the same way.
                    if (p_objDataRow[strName].ToString() == null || p_objDataRow[strName].ToString() == string.Empty)
                    {
                        continue;
                    }

                    #region switch
                    // The switch matches exact, case-sensitive column names. A column whose name
                    // differs only in case falls to the default branch and is treated as a custom
                    // field.
                    switch (strName)
                    {

                        // DateTime.Parse uses the current culture. Text it cannot read throws, the
                        // outer catch logs it, and Anniversary keeps its earlier value.
                        case "Anniversary":
                            strDate = p_objDataRow["Anniversary"].ToString();
                            if (strDate != null && strDate != string.Empty)
                            {
                                objContact.Anniversary = DateTime.Parse(strDate);
                            }
                            break;

                        case "Assistant Name":
                            objContact.AssistantName = p_objDataRow["Assistant Name"].ToString();
                            break;

                        case "Assistant Phone":
                            objContact.AssistantTelephoneNumber = p_objDataRow["Assistant Phone"].ToString();
                            break;

                        case "Billing Information":
                            objContact.BillingInformation = p_objDataRow["Billing Information"].ToString();
                            break;

                        // Same rule as the anniversary case: unreadable date text is logged and
                        // Birthday is left unchanged.
                        case "Birthday":
                            strDate = p_objDataRow["Birthday"].ToString();
                            if (strDate != null && strDate != string.Empty)
                            {
                                objContact.Birthday = DateTime.Parse(strDate);
                            }
                            break;

                        // The plain-text body column becomes the contact's Body, that is, its
                        // notes text.
                        case "Plain Text Email Body":
                            objContact.Body = p_objDataRow["Plain Text Email Body"].ToString();
                            break;

                        case "Business Phone2":
                            objContact.Business2TelephoneNumber = p_objDataRow["Business Phone2"].ToString();
                            break;

                        case "Business Address":
                            objContact.BusinessAddress = p_objDataRow["Business Address"].ToString();
                            break;
                        case "Business City":
                            objContact.BusinessAddressCity = p_objDataRow["Business City"].ToString();
                            break;

                        case "Business Country":
                            objContact.BusinessAddressCountry = p_objDataRow["Business Country"].ToString();
                            break;

                        case "Business Postal Code":
                            objContact.BusinessAddressPostalCode = p_objDataRow["Business Postal Code"].ToString();
                            break;

                        case "Business PO Box":
                            objContact.BusinessAddressPostOfficeBox = p_objDataRow["Business PO Box"].ToString();
                            break;

                        case "Business State":
                            objContact.BusinessAddressState = p_objDataRow["Business State"].ToString();
                            break;

                        case "Business Street":
                            objContact.BusinessAddressStreet = p_objDataRow["Business Street"].ToString();
                            break;

                        case "Business Fax":
                            objContact.BusinessFaxNumber = p_objDataRow["Business Fax"].ToString();
                            break;

                        case "Business Home Page":
                            objContact.BusinessHomePage = p_objDataRow["Business Home Page"].ToString();
                            break;

                        case "Business Telephone":
                            objContact.BusinessTelephoneNumber = p_objDataRow["Business Telephone"].ToString();
                            break;


                        case "Callback Telephone":
                            objContact.CallbackTelephoneNumber = p_objDataRow["Callback Telephone"].ToString();
                            break;

                        case "Car Phone":
                            objContact.CarTelephoneNumber = p_objDataRow["Car Phone"].ToString();
                            break;

                        case "childrens Names":
                            objContact.Children = p_objDataRow["childrens Names"].ToString();
                            break;

                        case "Company Main Phone":
                            objContact.CompanyMainTelephoneNumber = p_objDataRow["Company Main Phone"].ToString();
                            break;

                        case "Company Name":
                            objContact.CompanyName = p_objDataRow["Company Name"].ToString();
                            break;

                        case "Computer Network Name":
                            objContact.ComputerNetworkName = p_objDataRow["Computer Network Name"].ToString();
                            break;

                        case "Contact Account Name":
                            objContact.ContactAccount = p_objDataRow["Contact Account Name"].ToString();
                            break;

                        case "Conversation Index":
                            objContact.ConversationIndex = p_objDataRow["Conversation Index"].ToString();
                            break;

                        case "Conversation Topic":
                            objContact.ConversationTopic = p_objDataRow["Conversation Topic"].ToString();
                            break;

                        case "Customer ID":
                            objContact.CustomerID = p_objDataRow["Customer ID"].ToString();
                            break;

                        case "Department":
                            objContact.Department = p_objDataRow["Department"].ToString();
                            break;

                        // The three email slots each have separate columns for the address,
                        // transport (address type) and description (display name). Each is copied
                        // only if its own cell is non-empty.
                        case "Email Address 1 Address":
                            objContact.Email1Address = p_objDataRow["Email Address 1 Address"].ToString();
                            break;

                        case "Email Address 1 Transport":
                            objContact.Email1AddressType = p_objDataRow["Email Address 1 Transport"].ToString();
                            break;

                        case "Email Address 1 Description":
                            objContact.Email1DisplayName = p_objDataRow["Email Address 1 Description"].ToString();
                            break;

                        case "Email Address 2 Address":
                            objContact.Email2Address = p_objDataRow["Email Address 2 Address"].ToString();
                            break;

                        case "Email Address 2 Transport":
                            objContact.Email2AddressType = p_objDataRow["Email Address 2 Transport"].ToString();
                            break;

                        case "Email Address 2 Description":
                            objContact.Email2DisplayName = p_objDataRow["Email Address 2 Description"].ToString();
                            break;

                        case "Email Address 3 Address":
                            objContact.Email3Address = p_objDataRow["Email Address 3 Address"].ToString();
                            break;

                        case "Email Address 3 Transport":
                            objContact.Email3AddressType = p_objDataRow["Email Address 3 Transport"].ToString();
                            break;

                        case "Email Address 3 Description":
                            objContact.Email3DisplayName = p_objDataRow["Email Address 3 Description"].ToString();
                            break;

                        case "First Name":
                            objContact.FirstName = p_objDataRow["First Name"].ToString();
                            break;

                        case "FollowUp":
                            objContact.FlagRequest = p_objDataRow["FollowUp"].ToString();
                            break;

                        case "Ftp Site":
                            objContact.FTPSite = p_objDataRow["Ftp Site"].ToString();
                            break;

                        // Full Name fills both FullName and FileAs, so the contact is filed under
                        // the same text. A later File As assignment would need its own case.
                        case "Full Name":
                            objContact.FullName = p_objDataRow["Full Name"].ToString();
                            objContact.FileAs = p_objDataRow["Full Name"].ToString();
                            break;

                        // The cell is parsed as an integer: 1 maps to olFemale, 2 maps to olMale,
                        // and any other number, such as 0 or 7, maps to olUnspecified. Non-numeric
                        // text such as "F" throws and is logged by the outer catch, and Gender is
                        // not set.
                        case "Gender":
                            objContact.Gender = ((int.Parse(p_objDataRow["Gender"].ToString()) == 1) ? rdoGender.olFemale : ((int.Parse(p_objDataRow["Gender"].ToString()) == 2) ? rdoGender.olMale : rdoGender.olUnspecified));
                            break;

                        case "Government ID Number":
                            objContact.GovernmentIDNumber = p_objDataRow["Government ID Number"].ToString();
                            break;

                        case "Hobbies":
                            objContact.Hobby = p_objDataRow["Hobbies"].ToString();

                            break;

                        case "Home Phone2":
                            objContact.Home2TelephoneNumber = p_objDataRow["Home Phone2"].ToString();
                            break;

                        case "Home Address":
                            objContact.HomeAddress = p_objDataRow["Home Address"].ToString();
                            break;

                        case "Home City":
                            objContact.HomeAddressCity = p_objDataRow["Home City"].ToString();
                            break;

                        case "Home Country":
                            objContact.HomeAddressCountry = p_objDataRow["Home Country"].ToString();
                            break;

                        case "Home Postal Code":
                            objContact.HomeAddressPostalCode = p_objDataRow["Home Postal Code"].ToString();
                            break;

                        case "Home Post Office Box":
                            objContact.HomeAddressPostOfficeBox = p_objDataRow["Home Post Office Box"].ToString();
                            break;

                        case "Home State":
                            objContact.HomeAddressState = p_objDataRow["Home State"].ToString();
                            break;

                        case "Home Street":
                            objContact.HomeAddressStreet = p_objDataRow["Home Street"].ToString();
                            break;

                        case "Home Fax":
                            objContact.HomeFaxNumber = p_objDataRow["Home Fax"].ToString();
                            break;

                        case "Home Telephone":
                            objContact.HomeTelephoneNumber = p_objDataRow["Home Telephone"].ToString();
                            break;

                        case "IM Address":
                            objContact.IMAddress = p_objDataRow["IM Address"].ToString();
                            break;

                        // Only 0, 1 and 2 are applied. A value such as 3 is read but ignored,
                        // leaving Importance as it was, and non-numeric text throws and is logged.
                        case "Importance Level":
                            int importance = int.Parse(p_objDataRow["Importance Level"].ToString());
                            if (importance == 2 || importance == 1 || importance == 0)
                            {
                                objContact.Importance = importance;
                            }
                            break;

                        case "Initials":
                            objContact.Initials = p_objDataRow["Initials"].ToString();
                            break;
                        case "Internet Free":
                            objContact.InternetFreeBusyAddress = p_objDataRow["Internet Free"].ToString();
                            break;

                        case "ISDN Number":
                            objContact.ISDNNumber = p_objDataRow["ISDN Number"].ToString();
                            break;

                        case "Job Title":
                            objContact.JobTitle = p_objDataRow["Job Title"].ToString();
                            break;

                        case "Language":
                            objContact.Language = p_objDataRow["Language"].ToString();
                            break;

                        case "Surname":
                            objContact.LastName = p_objDataRow["Surname"].ToString();
                            break;

                        case "Manager Name":
                            objContact.ManagerName = p_objDataRow["Manager Name"].ToString();
                            break;

                        case "Middle Name":
                            objContact.MiddleName = p_objDataRow["Middle Name"].ToString();
                            break;

                        case "Mileage":
                            objContact.Mileage = p_objDataRow["Mileage"].ToString();
                            break;

                        case "Mobile Phone":
                            objContact.MobileTelephoneNumber = p_objDataRow["Mobile Phone"].ToString();
                            break;

                        case "Nickname":
                            objContact.NickName = p_objDataRow["Nickname"].ToString();
                            break;

                        case "Office Location":
                            objContact.OfficeLocation = p_objDataRow["Office Location"].ToString();
                            break;

                        case "Organizational ID":
                            objContact.OrganizationalIDNumber = p_objDataRow["Organizational ID"].ToString();
                            break;

                        case "Other Address":
                            objContact.OtherAddress = p_objDataRow["Other Address"].ToString();
                            break;

                        case "Other City":
                            objContact.OtherAddressCity = p_objDataRow["Other City"].ToString();
                            break;

                        case "Other Country":
                            objContact.OtherAddressCountry = p_objDataRow["Other Country"].ToString();
                            break;

                        case "Other Postal Code":
                            objContact.OtherAddressPostalCode = p_objDataRow["Other Postal Code"].ToString();
                            break;

                        case "Other Post Office Box":
                            objContact.OtherAddressPostOfficeBox = p_objDataRow["Other Post Office Box"].ToString();
                            break;

                        case "Other State":
                            objContact.OtherAddressState = p_objDataRow["Other State"].ToString();
                            break;

                        case "Other Street":
                            objContact.OtherAddressStreet = p_objDataRow["Other Street"].ToString();
                            break;

                        // Values from the Primary Fax column are written to OtherFaxNumber.
                        case "Primary Fax":
                            objContact.OtherFaxNumber = p_objDataRow["Primary Fax"].ToString();
                            break;

                        case "Other Phone":
                            objContact.OtherTelephoneNumber = p_objDataRow["Other Phone"].ToString();
                            break;

                        case "Pager Phone":
                            objContact.PagerNumber = p_objDataRow["Pager Phone"].ToString();
                            break;

                        case "Personal Home Page":
                            objContact.PersonalHomePage = p_objDataRow["Personal Home Page"].ToString();
                            break;

                        case "Primary Telephone":
                            objContact.PrimaryTelephoneNumber = p_objDataRow["Primary Telephone"].ToString();
                            break;

                        case "Profession":
                            objContact.Profession = p_objDataRow["Profession"].ToString();
                            break;

                        case "Radio Phone":
                            objContact.RadioTelephoneNumber = p_objDataRow["Radio Phone"].ToString();
                            break;


                        // Only the exact text "1" gives true. "0", "True", "yes" or any other
                        // non-empty text sets the flag to false.
                        case "Reassignment Prohibited":
                            objContact.RecipientReassignmentProhibited =
                            (p_objDataRow["Reassignment Prohibited"].ToString() == "1" ? true : false);
                            break;

                        // The Preferred By Name column fills ReferredBy.
                        case "Preferred By Name":
                            objContact.ReferredBy = p_objDataRow["Preferred By Name"].ToString();
                            break;

                        // Only 0 to 3 are applied, for example 2 is stored and 4 is dropped. The
                        // existing Sensitivity remains when the value is out of range.
                        case "Sensitivity":
                            int sensitivity = int.Parse(p_objDataRow["Sensitivity"].ToString());
                            if (sensitivity == 3 || sensitivity == 0 || sensitivity == 1 || sensitivity == 2)
                            {
                                objContact.Sensitivity = sensitivity;
                            }
                            break;

                        case "Spouse Name":
                            objContact.Spouse = p_objDataRow["Spouse Name"].ToString();
                            break;

                        case "Email Subject":
                            objContact.Subject = p_objDataRow["Email Subject"].ToString();
                            break;

                        case "Suffix":
                            objContact.Suffix = p_objDataRow["Suffix"].ToString();
                            break;

                        case "Telex Number":
                            objContact.TelexNumber = p_objDataRow["Telex Number"].ToString();
                            break;

                        case "Title":
                            objContact.Title = p_objDataRow["Title"].ToString();
                            break;

                        case "TTY/TDD Phone":
                            objContact.TTYTDDTelephoneNumber = p_objDataRow["TTY/TDD Phone"].ToString();
                            break;

                        case "User Field 1":
                            objContact.User1 = p_objDataRow["User Field 1"].ToString();
                            break;

                        case "User Field 2":
                            objContact.User2 = p_objDataRow["User Field 2"].ToString();
                            break;

                        case "User Field 3":
                            objContact.User3 = p_objDataRow["User Field 3"].ToString();
                            break;

                        case "User Field 4":
                            objContact.User4 = p_objDataRow["User Field 4"].ToString();
                            break;

                        case "User Certificate":
                            objContact.UserCertificate = p_objDataRow["User Certificate"].ToString();
                            break;

                        case "Webpage":
                            objContact.WebPage = p_objDataRow["Webpage"].ToString();
                            break;

                        case "Yomi Company Name":
                            objContact.YomiCompanyName = p_objDataRow["Yomi Company Name"].ToString();
                            break;

                        case "Yomi First Name":
                            objContact.YomiFirstName = p_objDataRow["Yomi First Name"].ToString();
                            break;

                        case "Yomi Last Name":
                            objContact.YomiLastName = p_objDataRow["Yomi Last Name"].ToString();
                            break;

                        // These columns are recognised and dropped without touching the contact.
                        // Listing them here keeps them out of the default branch, where they would
                        // otherwise be added as user properties.
                        case "Flags":
                        case "Folder Name":
                        case "Sender Structure Name":
                        case "Sender Access Method":
                        case "Sender Address":
                        case "Second Sender Structure Name":
                        case "Second Sender Access Method":
                        case "Second Sender Address":

                        case "Creation Date":

                        case "Modification Date":

                        case "IPM Class":

                        case "Submit date":

                        case "Date":

                        case "Message Size":

                        case "Global Delivery Report":

                        case "Priority":

                        case "Read Receipt":

                        case "Response Requested":

                        case "Reply Requested":

                        case "Delete After Submit":

                        case "Reminder Alarm":

                        case "Outlook Version":

                        case "Reminder Minutes Before Appointment Start":

                        case "Work City":

                        case "Work State":

                        case "Work Postal Code":

                        case "Work Country":

                        case "Work Post Office Box":

                        case "Postal Address":

                        case "Internet Code Page":
                            break;

                        // Any column name not matched above reaches this branch. It may become a
                        // custom user property after two integer checks.
                        default:
                            // A column name that parses as an integer, such as "12", makes the
                            // break run and the column is skipped. A name such as "Pet Name"
                            // throws FormatException, which is swallowed so execution continues
                            // into the custom-field handling below.
                            try
                            {
                                int.Parse(strName);
                                break;
                            }
                            catch (Exception)
                            {

                            }

                            #region Custom Fields
                            // Own try block so a failure while adding one user property is logged
                            // with its own message and ends only this column.
                            try
                            {
                                // Repeats the empty-value test; an empty cell leaves the switch
                                // without adding a property.
                                if (p_objDataRow[strName].ToString() == null || p_objDataRow[strName].ToString() == string.Empty)
                                {
                                    break;
                                }

                                // Integer-looking values are not stored as custom fields. For
                                // example "42" or "-3" is skipped, while "42a" or "3.5" fails the
                                // parse and continues to be added as text.
                                try
                                {
                                    int.Parse(p_objDataRow[strName].ToString());
                                    break;
                                }
                                catch (Exception)
                                {

                                }

                                // Columns whose names carry the recovered-field prefix are stored
                                // under generated names built from iNumber rather than under their
                                // raw column names. Other names are used as the property name
                                // unchanged.
                                if (strName.StartsWith("#PrinoVex_Recovered_Field_#"))
                                {
                                    string strRecoveredHTMLFieldName = "";
                                    strRecoveredHTMLFieldName = "Recovered Field " + iNumber.ToString();
                                    iNumber++;
                                    // The property is added as a text type and its value is set
                                    // from the cell's string form, so every custom field is stored
                                    // as text whatever the column's data type.
                                    RDOUserProperty UPobj = objContact.UserProperties.Add(strRecoveredHTMLFieldName, rdoUserPropertyType.olText, null,
                                    rdoUserPropertyType.olText);
                                    // iNumber was already advanced before this line, so a failure
                                    // in Add or in setting Value still uses up that number. The
                                    // next recovered column gets the following number.
                                    UPobj.Value = p_objDataRow[strName].ToString();
                                }
                                else
                                {
                                    RDOUserProperty UPobj = objContact.UserProperties.Add(strName, rdoUserPropertyType.olText, null,
                                    rdoUserPropertyType.olText);
                                    UPobj.Value = p_objDataRow[strName].ToString();
                                }
                            }
                            catch (Exception ex)
                            {
                                // Logged at Fatal level, then break leaves the switch so the
                                // foreach continues with the next column.
                                m_objLogFile.Fatal("createContactItem1: Exception writing custom fields; Exception: " + ex.Message);
                                break;
                            }
                            #endregion

                            break;
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    // Catches parse failures and indexer errors from any case above. The error is
                    // logged and the loop moves on, so the method still reaches its final return
                    // true.
                    m_objLogFile.Fatal("createContactItem1: Exception creating contact item; Exception: " + ex.Message);
                }
            }

            // Success here means the inputs passed the guard, not that every column was copied.
            return true;
        }



        /// <summary>
        /// Returns whatever exportDataTableToCSV reports for the shared email table, passing null
        /// as its third argument. Any exception is logged together with the destination path and
        /// turned into false, so callers only see a boolean.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool exportAsCSV(string p_strDestPath)
        {
            try
            {
                if (exportDataTableToCSV(m_dTblEmail, p_strDestPath, null))
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal("exportAsCSV: Exception exporting file : " + p_strDestPath + "; Exception 3: " + ex.Message);
                return false;
            }
        }




        #region Compressible & StrongBCBlock
        /// <summary>
        /// Runs three steps in a fixed order, and each later step runs only if the one before
        /// returned true. First decryptNodePage is called with 1, then readPageMetaData with 0,
        /// then readMappingRecord. The item and mail type are passed by ref so the called methods
        /// can update them for the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool readCompressibleBCBlock(ref int p_iMailItemType, ref BTreeIndexLeafNode p_DIDNodeObj, ref MessageItem p_tempTblObj)
        {
            try
            {
                // A new, empty ByteArrPages list is set before decryption, so the item does not
                // carry pages from an earlier block into this read.
                p_tempTblObj.ByteArrPages = new ArrayList();
                if (!decryptNodePage(1, p_DIDNodeObj, ref p_tempTblObj))
                {
                    return false;
                }
                // PDataPages is likewise replaced with an empty list, after decryption succeeds
                // and before the metadata step runs.
                p_tempTblObj.PDataPages = new ArrayList();
                if (!readPageMetaData(0, ref p_tempTblObj))
                {
                    return false;
                }
                if (!readMappingRecord(ref p_iMailItemType, ref p_tempTblObj))
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // The log line includes the node's Offset so the failing block can be located. Any
                // exception ends the read with false.
                m_objLogFile.Fatal("readCompressibleBCBlock : Exception recovering Compressible BC block(offset)=" + p_DIDNodeObj.Offset + "; Exception : " + ex.Message);
                return false;
            }
        }
		
        /// <summary>
        /// Follows the same three-step sequence as readCompressibleBCBlock but passes 2 to
        /// decryptNodePage. On failure it logs the exception message and stack trace, without the
        /// node offset.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool readStrongBCBlock(ref int p_iMailItemType, ref BTreeIndexLeafNode p_DIDNodeObj, ref MessageItem p_tempTblObj)
        {
            try
            {
                p_tempTblObj.ByteArrPages = new ArrayList();
                if (!decryptNodePage(2, p_DIDNodeObj, ref p_tempTblObj))
                {
                    return false;
                }
                p_tempTblObj.PDataPages = new ArrayList();
                if (!readPageMetaData(0, ref p_tempTblObj))
                {
                    return false;
                }
                if (!readMappingRecord(ref p_iMailItemType, ref p_tempTblObj))
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Writes debug dumps only when a fixed directory exists on drive C; otherwise it does
        /// nothing. Each of the three tables is handled in its own try block, so a failure writing
        /// one file does not stop the other two. Exceptions are discarded without logging.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PrintFolderNEmailDetails()
        {
            try
            {
                if (Directory.Exists("c:\\Prinovex-Debug-Point-AddressBook"))
                {
                    // CreateText creates the file or overwrites an existing one, so each call
                    // replaces the previous dump rather than appending to it.
                    FileInfo FIObj = new FileInfo("c:\\Prinovex-Debug-Point-AddressBook\\Folder Details.csv");
                    StreamWriter SWObj = FIObj.CreateText();

                    // Every header and every cell is written with a comma after it, so a
                    // three-column table gives lines like "a,b,c,". Values are written as their
                    // ToString text with no quoting, and each line ends with a single "\n".
                    foreach (DataColumn DColObj in m_dTblFolders.Columns)
                    {
                        SWObj.Write("{0},", DColObj.ColumnName);
                    }

                    SWObj.Write("\n");

                    foreach (DataRow DRObj in m_dTblFolders.Rows)
                    {
                        foreach (DataColumn DColObj in m_dTblFolders.Columns)
                        {
                            SWObj.Write("{0},", DRObj[DColObj.ColumnName]);
                        }

                        SWObj.Write("\n");
                    }
                    // Closing the writer flushes the buffered text to disk; the file is complete
                    // only after this line runs.
                    SWObj.Close();
                    SWObj = null;
                    FIObj = null;

                }
            }
            catch (Exception)
            {
                
            }

            // Second dump: the email table, using the same header-then-rows format as the folder
            // dump above.
            try
            {
                if (Directory.Exists("c:\\Prinovex-Debug-Point-AddressBook"))
                {
                    FileInfo FIObj = new FileInfo("c:\\Prinovex-Debug-Point-AddressBook\\Email Details.csv");
                    StreamWriter SWObj = FIObj.CreateText();

                    foreach (DataColumn DColObj in m_dTblEmail.Columns)
                    {
                        SWObj.Write("{0},", DColObj.ColumnName);
                    }

                    SWObj.Write("\n");

                    foreach (DataRow DRObj in m_dTblEmail.Rows)
                    {
                        foreach (DataColumn DColObj in m_dTblEmail.Columns)
                        {
                            SWObj.Write("{0},", DRObj[DColObj.ColumnName]);
                        }

                        SWObj.Write("\n");
                    }
                    SWObj.Close();
                    SWObj = null;
                    FIObj = null;

                }
            }
            catch (Exception)
            {
                
            }

            // Third dump: the hierarchy table, written to its own file in the same directory and
            // format.
            try
            {
                if (Directory.Exists("c:\\Prinovex-Debug-Point-AddressBook"))
                {
                    FileInfo FIObj = new FileInfo("c:\\Prinovex-Debug-Point-AddressBook\\Hiearachy Details.csv");
                    StreamWriter SWObj = FIObj.CreateText();

                    foreach (DataColumn DColObj in m_dTblHierarchy.Columns)
                    {
                        SWObj.Write("{0},", DColObj.ColumnName);
                    }

                    SWObj.Write("\n");

                    foreach (DataRow DRObj in m_dTblHierarchy.Rows)
                    {
                        foreach (DataColumn DColObj in m_dTblHierarchy.Columns)
                        {
                            SWObj.Write("{0},", DRObj[DColObj.ColumnName]);
                        }

                        SWObj.Write("\n");
                    }
                    SWObj.Close();
                    SWObj = null;
                    FIObj = null;

                }
            }
            catch (Exception)
            {
                
            }
        }

    }
}
