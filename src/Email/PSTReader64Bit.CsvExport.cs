/*
 * Copies one exported contact row into a Redemption contact item, writes the email table to CSV,
 * parses the two BC block kinds into a MessageItem's page lists, and dumps three internal tables
 * for debugging. fillContactDetails walks the columns of the given DataTable and dispatches each
 * non-empty cell by exact column name, either to a contact property, to an ignore list, or to the
 * default branch that creates a text user property. The two block readers run the same three steps
 * in order, decryptNodePage, readPageMetaData and readMappingRecord, and stop at the first one
 * that returns false. All methods share the partial class's m_objLogFile for error reporting and
 * read its m_dTblEmail, m_dTblFolders and m_dTblHierarchy tables. Failures are logged with Fatal
 * and are either turned into a false return or skipped.
 */
#region NameSpaceDirectives

#region System Assemblies

using System;
using System.Collections;
using System.Data;
using System.IO;

#endregion System Assemblies

#region Derived Assemblies

using Redemption;

#endregion Derived Assemblies

#endregion NameSpaceDirectives

namespace PrinoVex.Recovery.Email
{
    public partial class PSTReader64Bit : PSTReaderManager
    {
        #region Create Export File Basing on Config Settings

        /// <summary>
        /// Fills objContact from p_objDataRow, one column of m_dTblObj at a time, and returns true
        /// once the guard passes, even if some columns failed. Each failure is logged and skipped,
        /// so the caller cannot tell a partially filled contact from a complete one. The order of
        /// the table's columns sets the order of the writes to the contact. NoInlining prevents the
        /// JIT from inlining the method, so it keeps its own frame in the stack traces logged
        /// below.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool fillContactDetails(DataRow p_objDataRow
            , RDOContactItem objContact, DataTable m_dTblObj)
        {
            // For creating custom field
            int Iterator = 1;
            string StrTagName = string.Empty;
            string strVal = String.Empty;
            // Catches anything that escapes the per-column handlers. The method still reaches the
            // final return true after it logs.
            try
            {

                //  Passing the Mail item real data
                if (p_objDataRow == null || objContact == null || m_dTblObj.Columns.Count <= 0)
                {
                    // This is the only path that returns false: a null row, a null contact, or a
                    // table with no columns. Nothing is written to the contact in that case.
                    return false;
                }
                
                // The loop walks the table's columns, not the row's own items, and reads each cell
                // by name. A row whose table lacks one of these names makes the indexer throw. The
                // per-column catch then logs it and moves on to the next column.
                foreach (DataColumn dcolObj in m_dTblObj.Columns)
                {
                    // Isolates each column. An unparseable date, gender or number is logged and
                    // skipped, and the columns after it are still copied into the contact.
                    try
                    {
                        //  Extract file name from tag id
                        StrTagName = dcolObj.ColumnName;

                        // If field is empty then go to next field & skip current field
                        if (p_objDataRow[StrTagName].ToString() ==
                            null ||
                          p_objDataRow[StrTagName].ToString() ==
                          string.Empty)
                        {
                            // A DBNull cell converts to an empty string, so missing values are
                            // skipped here. Because of this, an empty cell never clears a value
                            // the contact already holds.
                            continue;
                        }

                        // The match uses the exact column name with case-sensitive comparison. For
                        // example, a column titled "Childrens Names" with a capital C does not
                        // match the "childrens Names" case below, so it falls to default and
                        // becomes a custom property instead.
                        switch (StrTagName)
                        {
                            case "Anniversary":
                                // DateTime.Parse uses the current culture, so a date such as
                                // 03/04/2020 is read day-first or month-first depending on the
                                // machine. Text it cannot parse throws FormatException, which the
                                // per-column catch logs.
                                strVal = p_objDataRow["Anniversary"].ToString();
                                
                                if (strVal != null)
                                {
                                    if (strVal != string.Empty)
                                    {
                                        // This is only reached with a non-empty value, because the
                                        // check above the switch has already skipped empty cells.
                                        objContact.Anniversary =
                                            DateTime.Parse(strVal);
                                    }
                                }
                                break;

                            case "Assistant Name":
                                objContact.AssistantName =
                                     p_objDataRow
                                     ["Assistant Name"].ToString();
                                break;

                            case "Assistant Phone":
                                objContact.AssistantTelephoneNumber =
                                   p_objDataRow
                                   ["Assistant Phone"].ToString();
                                break;

                            case "Billing Information":
                                objContact.BillingInformation =
                                    p_objDataRow["Billing Information"]
                                    .ToString();
                                break;

                            case "Birthday":
                                // The Birthday value is parsed the same way as Anniversary: with
                                // the current culture, and with a FormatException going to the
                                // per-column catch.
                                strVal = p_objDataRow["Birthday"].ToString();
                                
                                if (strVal != null)
                                {
                                    if (strVal != string.Empty)
                                    {
                                        objContact.Birthday =
                                            DateTime.Parse(strVal);
                                    }
                                }
                                break;

                            case "Plain Text Email Body":
                                // The contact's Body is taken from the column named for the plain
                                // text email body.
                                objContact.Body =
                                    p_objDataRow["Plain Text Email Body"]
                                    .ToString();
                                break;

                            case "Business Phone2":
                                objContact.Business2TelephoneNumber =
                                   p_objDataRow["Business Phone2"].ToString();
                                break;

                            case "Business Address":
                                objContact.BusinessAddress =
                                   p_objDataRow["Business Address"].ToString();
                                break;

                            case "Business City":
                                objContact.BusinessAddressCity =
                                  p_objDataRow["Business City"].ToString();
                                break;

                            case "Business Country":
                                objContact.BusinessAddressCountry =
                                 p_objDataRow["Business Country"].ToString();
                                break;

                            case "Business Postal Code":
                                objContact.BusinessAddressPostalCode =
                                p_objDataRow
                                ["Business Postal Code"].ToString();
                                break;

                            case "Business PO Box":
                                objContact.BusinessAddressPostOfficeBox =
                                p_objDataRow
                                ["Business PO Box"].ToString();
                                break;

                            case "Business State":
                                objContact.BusinessAddressState =
                                  p_objDataRow["Business State"].ToString();
                                break;

                            case "Business Street":
                                objContact.BusinessAddressStreet =
                                  p_objDataRow["Business Street"].ToString();
                                break;

                            case "Business Fax":
                                objContact.BusinessFaxNumber =
                                   p_objDataRow["Business Fax"].ToString();
                                break;

                            case "Business Home Page":
                                objContact.BusinessHomePage =
                                   p_objDataRow["Business Home Page"].ToString();
                                break;

                            case "Business Telephone":
                                objContact.BusinessTelephoneNumber =
                                      p_objDataRow["Business Telephone"]
                                      .ToString();
                                break;

                            case "Callback Telephone":
                                objContact.CallbackTelephoneNumber =
                                      p_objDataRow
                                      ["Callback Telephone"].ToString();
                                break;

                            case "Car Phone":
                                objContact.CarTelephoneNumber =
                                       p_objDataRow["Car Phone"].ToString();
                                break;

                            case "childrens Names":
                                objContact.Children =
                                       p_objDataRow["childrens Names"]
                                       .ToString();
                                break;

                            case "Company Main Phone":
                                objContact.CompanyMainTelephoneNumber =
                                 p_objDataRow
                                 ["Company Main Phone"].ToString();
                                break;

                            case "Company Name":
                                objContact.CompanyName =
                                        p_objDataRow["Company Name"].ToString();
                                break;

                            case "Computer Network Name":
                                objContact.ComputerNetworkName =
                                      p_objDataRow["Computer Network Name"]
                                      .ToString();
                                break;

                            case "Contact Account Name":
                                objContact.ContactAccount =
                                      p_objDataRow["Contact Account Name"]
                                      .ToString();
                                break;

                            case "Conversation Index":
                                objContact.ConversationIndex =
                                 p_objDataRow["Conversation Index"].ToString();
                                break;

                            case "Conversation Topic":
                                objContact.ConversationTopic =
                                 p_objDataRow["Conversation Topic"]
                                 .ToString();
                                break;

                            case "Customer ID":
                                objContact.CustomerID =
                                     p_objDataRow["Customer ID"].ToString();
                                break;

                            case "Department":
                                objContact.Department =
                                     p_objDataRow["Department"].ToString();
                                break;

                            case "Email Address 1 Address":
                                objContact.Email1Address =
                                   p_objDataRow["Email Address 1 Address"]
                                   .ToString();
                                break;

                            case "Email Address 1 Transport":
                                objContact.Email1AddressType =
                                     p_objDataRow
                                     ["Email Address 1 Transport"].ToString();
                                break;

                            case "Email Address 1 Description":
                                objContact.Email1DisplayName =
                                   p_objDataRow
                                   ["Email Address 1 Description"].ToString();
                                break;

                            case "Email Address 2 Address":
                                objContact.Email2Address =
                                  p_objDataRow["Email Address 2 Address"]
                                  .ToString();
                                break;

                            case "Email Address 2 Transport":
                                objContact.Email2AddressType =
                                   p_objDataRow
                                   ["Email Address 2 Transport"].ToString();
                                break;

                            case "Email Address 2 Description":
                                objContact.Email2DisplayName =
                                    p_objDataRow
                                    ["Email Address 2 Description"].ToString();
                                break;

                            case "Email Address 3 Address":
                                objContact.Email3Address =
                                     p_objDataRow["Email Address 3 Address"]
                                     .ToString();
                                break;

                            case "Email Address 3 Transport":
                                objContact.Email3AddressType =
                                     p_objDataRow
                                     ["Email Address 3 Transport"].ToString();
                                break;

                            case "Email Address 3 Description":
                                objContact.Email3DisplayName =
                                     p_objDataRow
                                     ["Email Address 3 Description"].ToString();
                                break;

                            case "First Name":
                                objContact.FirstName =
                                         p_objDataRow["First Name"].ToString();
                                break;

                            case "FollowUp":
                                // The FollowUp text is stored as the flag request string,
                                // unchanged.
                                objContact.FlagRequest =
                                          p_objDataRow["FollowUp"].ToString();
                                break;

                            case "Ftp Site":
                                objContact.FTPSite =
                                         p_objDataRow["Ftp Site"].ToString();
                                break;

                            case "Full Name":
                                // A full name is written to both FullName and FileAs. No other
                                // column sets FileAs, so the contact is filed under this name
                                // whenever the column is present.
                                objContact.FullName =
                                         p_objDataRow["Full Name"].ToString();
                                objContact.FileAs =
                                p_objDataRow["Full Name"].ToString();
                                break;

                            case "Gender":
                                // Maps the numeric code to rdoGender: 1 gives olFemale, 2 gives
                                // olMale, and any other integer, such as 0 or 7, gives
                                // olUnspecified. Non-numeric text such as "M" makes int.Parse
                                // throw, and the gender is then left unchanged.
                                objContact.Gender =
                                 (int.Parse(p_objDataRow["Gender"].ToString()) ==
                                 1) ? rdoGender.olFemale :
                                 (int.Parse(p_objDataRow["Gender"].ToString()) ==
                                 2) ? rdoGender.olMale :
                                 rdoGender.olUnspecified;
                                break;

                            case "Government ID Number":
                                objContact.GovernmentIDNumber =
                                      p_objDataRow["Government ID Number"]
                                      .ToString();
                                break;

                            case "Hobbies":
                                objContact.Hobby =
                                         p_objDataRow["Hobbies"].ToString();
                                break;

                            case "Home Phone2":
                                objContact.Home2TelephoneNumber =
                                      p_objDataRow["Home Phone2"].ToString();
                                break;

                            case "Home Address":
                                objContact.HomeAddress =
                                      p_objDataRow["Home Address"].ToString();
                                break;

                            case "Home City":
                                objContact.HomeAddressCity =
                                     p_objDataRow["Home City"].ToString();
                                break;

                            case "Home Country":
                                objContact.HomeAddressCountry =
                               p_objDataRow["Home Country"].ToString();
                                break;

                            case "Home Postal Code":
                                objContact.HomeAddressPostalCode =
                                   p_objDataRow
                                   ["Home Postal Code"].ToString();
                                break;

                            case "Home Post Office Box":
                                objContact.HomeAddressPostOfficeBox =
                                 p_objDataRow
                                 ["Home Post Office Box"].ToString();
                                break;

                            case "Home State":
                                objContact.HomeAddressState =
                                    p_objDataRow["Home State"].ToString();
                                break;

                            case "Home Street":
                                objContact.HomeAddressStreet =
                                    p_objDataRow["Home Street"].ToString();
                                break;

                            case "Home Fax":
                                objContact.HomeFaxNumber =
                                         p_objDataRow["Home Fax"].ToString();
                                break;

                            case "Home Telephone":
                                objContact.HomeTelephoneNumber =
                                    p_objDataRow["Home Telephone"].ToString();
                                break;

                            case "IM Address":
                                // Convert.ToString is used here instead of ToString, which gives
                                // the same text for the non-empty values that reach this point.
                                objContact.IMAddress =
                                Convert.ToString(p_objDataRow["IM Address"]);
                                break;

                            case "Importance Level":
                                // Only 0, 1 and 2 are copied into Importance. A value such as 5
                                // leaves the contact's importance as it was, and non-numeric text
                                // throws into the per-column catch.
                                int importance =
                                int.Parse(p_objDataRow["Importance Level"].ToString());
                                if (importance == 2 ||
                                    importance == 1 ||
                                    importance == 0)
                                {
                                    objContact.Importance = importance;
                                }
                                break;

                            case "Initials":
                                objContact.Initials =
                                        p_objDataRow["Initials"].ToString();
                                break;

                            case "Internet Free":
                                objContact.InternetFreeBusyAddress =
                                   p_objDataRow["Internet Free"].ToString();
                                break;

                            case "ISDN Number":
                                objContact.ISDNNumber =
                                      p_objDataRow["ISDN Number"].ToString();
                                break;

                            case "Job Title":
                                objContact.JobTitle =
                                        p_objDataRow["Job Title"].ToString();
                                break;

                            case "Language":
                                objContact.Language =
                                        p_objDataRow["Language"].ToString();
                                break;

                            case "Surname":
                                objContact.LastName =
                                        p_objDataRow["Surname"].ToString();
                                break;

                            case "Manager Name":
                                objContact.ManagerName =
                                     p_objDataRow["Manager Name"].ToString();
                                break;

                            case "Middle Name":
                                objContact.MiddleName =
                                      p_objDataRow["Middle Name"].ToString();
                                break;

                            case "Mileage":
                                objContact.Mileage =
                                        p_objDataRow["Mileage"].ToString();
                                break;

                            case "Mobile Phone":
                                objContact.MobileTelephoneNumber =
                                       p_objDataRow["Mobile Phone"].ToString();
                                break;

                            case "Nickname":
                                objContact.NickName =
                                        p_objDataRow["Nickname"].ToString();
                                break;

                            case "Office Location":
                                objContact.OfficeLocation =
                                       p_objDataRow["Office Location"]
                                       .ToString();
                                break;

                            case "Organizational ID":
                                objContact.OrganizationalIDNumber =
                                      p_objDataRow["Organizational ID"]
                                      .ToString();
                                break;

                            case "Other Address":
                                objContact.OtherAddress =
                                      p_objDataRow["Other Address"].ToString();
                                break;

                            case "Other City":
                                objContact.OtherAddressCity =
                                       p_objDataRow["Other City"].ToString();
                                break;

                            case "Other Country":
                                objContact.OtherAddressCountry =
                                   p_objDataRow["Other Country"].ToString();
                                break;

                            case "Other Postal Code":
                                objContact.OtherAddressPostalCode =
                                     p_objDataRow["Other Postal Code"]
                                     .ToString();
                                break;

                            case "Other Post Office Box":
                                objContact.OtherAddressPostOfficeBox =
                                 p_objDataRow
                                 ["Other Post Office Box"].ToString();
                                break;

                            case "Other State":
                                objContact.OtherAddressState =
                                     p_objDataRow["Other State"].ToString();
                                break;

                            case "Other Street":
                                objContact.OtherAddressStreet =
                                     p_objDataRow["Other Street"].ToString();
                                break;

                            case "Primary Fax":
                                // The "Primary Fax" column is the one mapped to OtherFaxNumber.
                                objContact.OtherFaxNumber =
                                  p_objDataRow["Primary Fax"].ToString();
                                break;

                            case "Other Phone":
                                objContact.OtherTelephoneNumber =
                                      p_objDataRow["Other Phone"].ToString();
                                break;

                            case "Pager Phone":
                                objContact.PagerNumber =
                                     p_objDataRow["Pager Phone"].ToString();
                                break;

                            case "Personal Home Page":
                                objContact.PersonalHomePage =
                                      p_objDataRow["Personal Home Page"]
                                      .ToString();
                                break;

                            case "Primary Telephone":
                                objContact.PrimaryTelephoneNumber =
                                   p_objDataRow
                                   ["Primary Telephone"].ToString();
                                break;

                            case "Profession":
                                objContact.Profession =
                                     p_objDataRow["Profession"].ToString();
                                break;

                            case "Radio Phone":
                                objContact.RadioTelephoneNumber =
                                      p_objDataRow["Radio Phone"].ToString();
                                break;

                            case "Reassignment Prohibited":
                                // Only the exact text "1" gives true. Other text, such as "True"
                                // or "yes", gives false.
                                objContact.RecipientReassignmentProhibited =
                                    (p_objDataRow
                                    ["Reassignment Prohibited"].ToString() ==
                                    "1") ? true : false;
                                break;

                            case "Preferred By Name":
                                // The "Preferred By Name" column is the one mapped to the
                                // contact's ReferredBy property.
                                objContact.ReferredBy =
                                 p_objDataRow["Preferred By Name"].ToString();
                                break;

                            case "Sensitivity":
                                // Only 0 through 3 are copied into Sensitivity. For example, 4 or
                                // -1 leaves the existing sensitivity unchanged.
                                int sensitivity =
                                    int.Parse(p_objDataRow["Sensitivity"] .ToString());
                                if ((sensitivity == 3) ||
                                    (sensitivity == 0) ||
                                    (sensitivity == 1) ||
                                    (sensitivity == 2))
                                {
                                    objContact.Sensitivity = sensitivity;
                                }
                                break;

                            case "Spouse Name":
                                objContact.Spouse =
                                       p_objDataRow["Spouse Name"].ToString();
                                break;

                            case "Email Subject":
                                objContact.Subject =
                                     p_objDataRow["Email Subject"].ToString();
                                break;

                            case "Suffix":
                                objContact.Suffix =
                                        p_objDataRow["Suffix"].ToString();
                                break;

                            case "Telex Number":
                                objContact.TelexNumber =
                                      p_objDataRow["Telex Number"].ToString();
                                break;

                            case "Title":
                                objContact.Title =
                                         p_objDataRow["Title"].ToString();
                                break;

                            case "TTY/TDD Phone":
                                objContact.TTYTDDTelephoneNumber =
                                     p_objDataRow["TTY/TDD Phone"].ToString();
                                break;

                            case "User Field 1":
                                objContact.User1 =
                                    p_objDataRow["User Field 1"]
                                    .ToString();
                                break;

                            case "User Field 2":
                                objContact.User2 =
                                          p_objDataRow["User Field 2"]
                                          .ToString();
                                break;

                            case "User Field 3":
                                objContact.User3 =
                                         p_objDataRow["User Field 3"]
                                         .ToString();
                                break;

                            case "User Field 4":
                                objContact.User4 =
                                       p_objDataRow["User Field 4"]
                                       .ToString();
                                break;

                            case "User Certificate":
                                objContact.UserCertificate =
                                       p_objDataRow["User Certificate"]
                                       .ToString();
                                break;

                            case "Webpage":
                                objContact.WebPage =
                                         p_objDataRow["Webpage"]
                                         .ToString();
                                break;

                            case "Yomi Company Name":
                                objContact.YomiCompanyName =
                                    p_objDataRow["Yomi Company Name"]
                                    .ToString();
                                break;

                            case "Yomi First Name":
                                objContact.YomiFirstName =
                                  p_objDataRow["Yomi First Name"].ToString();
                                break;

                            case "Yomi Last Name":
                                objContact.YomiLastName =
                                  p_objDataRow["Yomi Last Name"]
                                  .ToString();
                                break;

                            // Fields that do not belong to a contact are skipped.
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
                                // Listing these message-level names here keeps them out of the
                                // default branch. Without them, each name would be stored on the
                                // contact as a text user property.
                                break;

                            // Custom properties.
                            default:
                                // Handles every column name not matched above. A failure while the
                                // user property is being added or assigned is logged by the inner
                                // catch and goes no further.
                                try
                                {
                                    //  We don't need to extract tag value 
                                    try
                                    {
                                        //  If the column name is number
                                        //  then Ignore storing as 
                                        //  user defined field
                                        int.Parse(dcolObj.ColumnName);
                                        // A column whose name parses as an integer, such as "12",
                                        // is skipped. This continue leaves the switch and moves on
                                        // to the next column of the loop.
                                        continue;
                                    }
                                    catch (Exception)
                                    {
                                        //  We don't need to extract tag value
                                    }

                                    // If field is empty then go to
                                    // next field & skip current field
                                    if (p_objDataRow[dcolObj.ColumnName]
                                        .ToString() ==
                                        null ||
                                        p_objDataRow[dcolObj.ColumnName]
                                        .ToString() ==
                                        string.Empty)
                                    {
                                        // This check repeats the empty-value check made before the
                                        // switch, so no empty custom property is added.
                                        continue;
                                    }

                                    try
                                    {
                                        //  Identify by field value if it is an integer
                                        int.Parse(p_objDataRow[dcolObj.ColumnName]
                                                           .ToString());
                                        // A value that parses as an integer is skipped, so the
                                        // column never becomes a user property. For example, "42"
                                        // or " -7" are both skipped, because int.Parse accepts
                                        // surrounding whitespace and a sign. A value such as "4.5"
                                        // is not an integer and is still stored.
                                        continue;
                                    }
                                    catch (Exception)
                                    {
                                        //  If it is not a number we need not do anything
                                    }

                                    // Columns whose names begin with the recovered-field prefix
                                    // are renamed with a running number instead of keeping their
                                    // own column name.
                                    if (dcolObj.ColumnName
                                        .StartsWith(@"#PrinoVex_Recovered_Field_#"))
                                    {
                                        //  Recovered fields have no well-known
                                        //  property, so they are stored under
                                        //  a generated name.

                                        var strProp =
                                        "Recovered Field " + Iterator;
                                        // Iterator is local and starts at 1, so numbering restarts
                                        // for each contact. For example, three recovered columns
                                        // in one row become "Recovered Field 1", "Recovered Field
                                        // 2" and "Recovered Field 3", in column order.
                                        Iterator++;

                                        //  Add it as a new text field
                                        RDOUserProperty objField =
                                        objContact.UserProperties
                                        .Add(strProp,
                                        rdoUserPropertyType.olText,
                                        null,
                                        rdoUserPropertyType.olText);

                                        //   assign the extracted field value (text)
                                        //   to the new field
                                        objField.Value =
                                        p_objDataRow[dcolObj.ColumnName]
                                        .ToString();
                                    }
                                    else
                                    {
                                        // Any other unmatched, non-numeric column becomes a text
                                        // user property named exactly after the column, and the
                                        // cell text is its value.
                                        RDOUserProperty objField =
                                        objContact.UserProperties
                                        .Add(dcolObj.ColumnName,
                                        rdoUserPropertyType.olText,
                                        null,
                                        rdoUserPropertyType.olText);

                                        //   assign the extracted text value to the new custom property
                                        objField.Value =
                                        p_objDataRow[dcolObj.ColumnName]
                                        .ToString();

                                    }

                                }
                                catch (Exception err)
                                {
                                    // This catch logs only failures inside the default branch. The
                                    // switch then breaks, and the loop goes on to the next column.
                                    m_objLogFile.Fatal("createContactItem1: " +
                                    "Exception writing custom fields; " +
                                    "Exception: " + err.Message);
                                }
                                break;
                        }
                    }
                    catch (Exception err)
                    {
                        // Logs failures from the named cases, such as a bad date or number. The
                        // loop then continues with the next column.
                        m_objLogFile.Fatal("createContactItem1: Exception creating contact item; " +
                            "Exception: " + err.Message);
                    }
           
                }
               
            }
            catch (Exception err)
            {
                // Message and stack trace are logged separately. After this the method falls
                // through to return true.
                m_objLogFile.Fatal(err.Message);
                m_objLogFile.Fatal(err.StackTrace);
            }
            // Reached after the loop completes or after the outer catch. It does not reflect
            // whether any individual column was written.
            return true;
        }

        /// <summary>
        /// Exports the class's m_dTblEmail table to p_strDestPath through exportDataTableToCSV and
        /// passes on its boolean result. NoInlining keeps this method as its own frame in the
        /// logged stack traces.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool exportAsCSV(string p_strDestPath)
        {
            try
            {
                // The third argument is passed as null. The result of the export call decides the
                // return value directly.
                if (exportDataTableToCSV(m_dTblEmail, p_strDestPath, null))
                {
                    //  All data has been exported from src to dest file.
                    return true;
                }
                else
                {
                    //  Error occurred while exporting data from 
                    //  tables to destination file.
                    //  Cannot proceed further.
                    return false;
                }
            }
            catch (Exception err)
            {
                m_objLogFile.Fatal(err.Message);
                m_objLogFile.Fatal(err.StackTrace);
                // An exception from the export call is logged with its stack trace and reported as
                // false, the same as an export that returns false.
                return false;
            }
        }
        #endregion Create Export File Basing on Config Settings

        #region BC Block
        //  BC Block Parsing functions

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool readCompressibleBCBlock(
        ref int p_iMailItemType,
        ref BTreeIndexLeafNode p_DIDNodeObj,
        ref MessageItem p_tempTblObj)
        {
            // Reads a compressible BC block for one DID node into p_tempTblObj in three ordered
            // steps, and returns false at the first step that fails. p_iMailItemType is passed by
            // reference, so readMappingRecord can change it for the caller.
            try
            {
                //  We need to collect all the BC block(s) which bears 
                //  the DID and NID pairs of interest
                //  This array will store the decrypted compressable BC block(s) 
                //  as a byte stream.
                p_tempTblObj.ByteArrPages = new ArrayList();

                //  Decrypt the BC block & obtain the PID, start-off and length 
                //  of Mapping Record buried in the page
                if (decryptNodePage(1, p_DIDNodeObj, ref p_tempTblObj) == false)
                {
                    //  Failed to Decrypt data buried in Page.
                    return false;
                }

                //  This array will store Mapping Record(s) 
                //  of header block(s) separately
                //   so that we don't focus separately on each page
                p_tempTblObj.PDataPages = new ArrayList();

                //   Read Page-tail to obtain signature 
                //   and global page ID of parent page which
                //   holds this Mapping Record
                if (readPageMetaData(0, ref p_tempTblObj) == false)
                {
                    //  Failed to Read Page-tail.
                    return false;
                }

                //  From each BC block we need to extract the Mapping Table 
                //  to identify which data area to extract.
                //  Read total message Mapping Table
                if (readMappingRecord(
                ref p_iMailItemType,
                ref p_tempTblObj) == false)
                {
                    //  Failed to read Mapping Record(s) to memory.
                    return false;
                }
                //  Memory is full - extracted mapping record(s) 
                //  (as per the DID and NID pair is stored in 'm_PDataPages')
                return true;
            }
            catch (Exception err)
            {
                // Any exception from the three steps is logged with its stack trace and turned
                // into false. The caller sees the same result as an ordinary step failure.
                m_objLogFile.Fatal(err.Message);
                m_objLogFile.Fatal(err.StackTrace);
                return false;
            }
        }
        #endregion BC Block

        #region SBC Block
        //   SBC region parsing functions
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool readStrongBCBlock(
        ref int p_iMailItemType,
        ref BTreeIndexLeafNode p_DIDNodeObj,
        ref MessageItem p_tempTblObj)
        {
            // Runs the same sequence as readCompressibleBCBlock: a new ByteArrPages list,
            // decryptNodePage, a new PDataPages list, readPageMetaData(0) and readMappingRecord.
            // The only difference is that decryptNodePage receives 2 as its first argument instead
            // of 1.
            try
            {
                //  We need to collect all the SBC block(s) 
                //  which bears the DID and NID pairs 
                //  of interest
                p_tempTblObj.ByteArrPages = new ArrayList();

                //  Decrypt the SBC block & obtain 
                //  PID, start-off and length of Mapping Record
                //  buried in the page
                if (decryptNodePage(
                2,
                p_DIDNodeObj,
                ref p_tempTblObj) == false)
                {
                    //  Failed to Decrypt data buried in Page.
                    return false;
                }

                //  This array will store Mapping Record(s) 
                //  of Header block(s) separately
                //  so that we don't focus separately on each page
                p_tempTblObj.PDataPages = new ArrayList();

                //  Read Page-tail and obtain global page-ID 
                //  of parent page which holds this Mapping Record
                if (readPageMetaData(0, ref p_tempTblObj) == false)
                {
                    //  Failed to Read Page-tail.
                    return false;
                }

                //  From each SBC block we need to extract the Mapping Table 
                //  to identify which data area to extract.
                // Read total message Mapping Table
                if (readMappingRecord(
                ref p_iMailItemType,
                ref p_tempTblObj) == false)
                {
                    //  Failed to read Mapping Record(s) to memory.
                    return false;
                }

                //  Memory is full - extracted mapping record(s) 
                //  (as per the DID and NID pair is stored in 'm_PDataPages')
                return true;
            }
            catch (Exception err)
            {
                // Exceptions are logged and reported as false, matching the other failure returns.
                m_objLogFile.Fatal(err.Message);
                m_objLogFile.Fatal(err.StackTrace);
                return false;
            }
        }
        #endregion SBC Block

        #region Debugging Purpose
        /// <summary>
        /// Writes the folder, email and hierarchy tables as three CSV files. It runs only when a
        /// fixed debug directory already exists, and otherwise does nothing. The method never
        /// creates the directory itself.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void PrintFolderNEmailDetails()
        {
            // The existence of this directory is the only switch that turns the dump on. Creating
            // the folder enables it without any other setting.
            if (Directory.Exists(@"c:\Prinovex-Debug-Point-AddressBook"))
            {

                // Each table is written inside its own try with an empty catch. A failure on one
                // file is silently ignored, and the remaining files are still attempted.
                try
                {
                    //  Saving folder details as CSV file
                    //  in the debug location
                    var objFile =
                    new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Folder Details.csv");
                    // FileInfo.CreateText creates the file or overwrites an existing one and
                    // writes UTF-8, so each run replaces the previous dump.
                    StreamWriter csvWriter = objFile.CreateText();
                    foreach (DataColumn cols in m_dTblFolders.Columns)
                    {
                        // Every column name is followed by a comma, including the last. For
                        // example, columns A and B give the header "A,B," and no values are
                        // quoted.
                        csvWriter.Write("{0},", cols.ColumnName);
                    }
                    // Rows end with a bare "\n", not the platform line ending.
                    csvWriter.Write("\n");
                    // Rows are written in the table's current row order, one line per DataRow.
                    foreach (DataRow rowObj in m_dTblFolders.Rows)
                    {
                        foreach (DataColumn col in m_dTblFolders.Columns)
                        {
                            // Each value is formatted through its own ToString. A DBNull cell
                            // therefore writes nothing between the commas, so the row 1 and DBNull
                            // gives "1,,".
                            csvWriter.Write("{0},", rowObj[col.ColumnName]);
                        }
                        csvWriter.Write("\n");
                    }
                    // Closing the writer flushes the buffered text to disk. If an exception is
                    // thrown before this point, the writer is left for the catch, which does
                    // nothing.
                    csvWriter.Close();
                    csvWriter = null;
                    objFile = null;

                }
                catch (Exception)
                {

                }

                // The email dump follows the same pattern as the folder dump, using m_dTblEmail.
                try
                {
                    //  Saving email details as CSV file
                    //  in the debug location
                    var objFile =
                      new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Email Details.csv");
                    // The email file is created or overwritten in the same debug directory.
                    StreamWriter csvWriter = objFile.CreateText();
                    foreach (DataColumn cols in m_dTblEmail.Columns)
                    {
                        csvWriter.Write("{0},", cols.ColumnName);
                    }
                    csvWriter.Write("\n");
                    foreach (DataRow rowObj in m_dTblEmail.Rows)
                    {
                        foreach (DataColumn col in m_dTblEmail.Columns)
                        {
                            // For m_dTblEmail, every column is written, including the contact and
                            // message fields used by the export.
                            csvWriter.Write("{0},", rowObj[col.ColumnName]);
                        }
                        csvWriter.Write("\n");
                    }
                    // Close flushes and releases the email file before the hierarchy dump starts.
                    csvWriter.Close();
                    csvWriter = null;
                    objFile = null;
                }
                catch (Exception)
                {
                }

                // The hierarchy dump repeats the same steps for m_dTblHierarchy, with its own try.
                try
                {
                    //  Saving hierarchy details as CSV file
                    //  in the debug location
                    var objFile =
                      new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Hiearachy Details.csv");
                    // The hierarchy file is also overwritten on each run.
                    StreamWriter csvWriter = objFile.CreateText();
                    foreach (DataColumn cols in m_dTblHierarchy.Columns)
                    {
                        csvWriter.Write("{0},", cols.ColumnName);
                    }
                    csvWriter.Write("\n");
                    foreach (DataRow rowObj in m_dTblHierarchy.Rows)
                    {
                        foreach (DataColumn col in m_dTblHierarchy.Columns)
                        {
                            // Cell values are written in column order. As in the other dumps, each
                            // is followed by a comma.
                            csvWriter.Write("{0},", rowObj[col.ColumnName]);
                        }
                        csvWriter.Write("\n");
                    }
                    // The writer is closed here, and the method then ends. Nothing is returned, so
                    // a failed dump is invisible to the caller.
                    csvWriter.Close();
                    csvWriter = null;
                    objFile = null;
                }
                catch (Exception)
                {
                }
            }

            // End of if (Directory.Exists(@"c:\Prinovex-Debug-Point-AddressBook"))

        }
        #endregion Debugging Purpose
    }
}
