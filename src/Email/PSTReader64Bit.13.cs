using System;
using System.Data;
using System.Text;
using Redemption;
using System.Security;
using log4net;
using Microsoft.Win32;
using System.Runtime.CompilerServices;

namespace PrinoVex.Recovery.Email
{
    // PSTReader64Bit
    public partial class PSTReader64Bit : PSTReaderManager
    {

        /// <summary>
        /// Get conatct list
        /// </summary>
        /// <param name="p_strFilter"></param>
        /// <returns>returns list of conatcts as Datatable object</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataTable GetContacts(string p_strFirstNameFilter, string p_strAllFieldFilter, DataTable m_dTblObj)
        {
            string strFilter = string.Empty;
            DataTable dTbl = new DataTable();

            // Only one filter kind is applied per call. When both arguments are non-empty, no
            // branch builds a clause and the method returns an empty, column-less table unless one
            // of them is "#ALL#".
            if (p_strFirstNameFilter == null || p_strFirstNameFilter == string.Empty)
            {

                if ((p_strAllFieldFilter != null) && (p_strAllFieldFilter != string.Empty) && (p_strAllFieldFilter != "#ALL#"))
                {
                    // The value is escaped once here and then reused in every clause below, so
                    // LIKE wildcards and quotes typed by the user are matched literally.
                    p_strAllFieldFilter = EscapeLikeValue(p_strAllFieldFilter);
                    strFilter = "[First Name] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Title] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[First Name] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Nickname] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Job Title] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Profession] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Company Name] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Department] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Manager Name] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Assistant Name] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Business Postal Code] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Home Postal Code] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Other Postal Code] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Business Telephone] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Business Phone2] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Assistant Phone] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Company Main Phone] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Home Telephone] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Home Phone2] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Mobile Phone] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Car Phone] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Radio Phone] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Pager Phone] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Callback Telephone] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Telex Number] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[TTY/TDD Phone] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[ISDN Number] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Other Phone] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Primary Telephone] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Business Fax] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Home Fax] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Email Address 1 Address] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Ftp Site] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Business Home Page] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Personal Home Page] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Folder Name] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Sender Structure Name] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Sender Access Method] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Sender Address] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Second Sender Structure Name] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Second Sender Access Method] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Second Sender Address] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Creation Date] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Modification Date] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Contact Account Name] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Anniversary] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Birthday] LIKE '%" + p_strAllFieldFilter + "%'";
                }
            }
            else if (p_strFirstNameFilter != null && p_strFirstNameFilter != string.Empty)
            {
                if (p_strAllFieldFilter == null || p_strAllFieldFilter == string.Empty)
                {
                    if (p_strFirstNameFilter != "#ALL#")
                    {

                        // Each character is handled on its own, so a multi-letter filter is an OR
                        // list of starting letters, not a name prefix.
                        char[] CharArr = p_strFirstNameFilter.ToCharArray();

                        for (int i = 0; i < CharArr.Length; i++)
                        {
                            // Each character of the first-name filter is a separate starting
                            // letter. For example, "AB" becomes "[First Name] LIKE 'A%' OR [First
                            // Name] LIKE 'B%'", which matches names starting with either letter.
                            strFilter += "[First Name] LIKE '" + EscapeLikeValue(CharArr[i].ToString()) + "%'";

                            if (i < CharArr.Length - 1)
                            {
                                strFilter += " OR ";
                            }
                        }
                    }
                }
            }

            if (strFilter == string.Empty)
            {
                // An empty filter string passed to DataTable.Select returns every row, so "#ALL#"
                // in either argument lists all contacts.
                if (p_strFirstNameFilter == "#ALL#" || p_strAllFieldFilter == "#ALL#")
                {
                    strFilter = "";
                }
                else
                {
                    // Neither filter produced a clause and no "#ALL#" was requested, so the result
                    // is a new table with no columns and no rows, not a copy of the contact
                    // schema.
                    return dTbl;
                }
            }

            try
            {
                dTbl = new DataTable();
                // Clone copies the columns and constraints but no rows, so the imported rows fit
                // the source schema.
                if (m_dTblObj != null)
                    dTbl = m_dTblObj.Clone();

                dTbl.Rows.Clear();

                if (m_dTblObj != null && m_dTblObj.Rows != null)
                {
                    // Select with a filter the table cannot parse, or one naming a column the
                    // table lacks, throws. The catch below then returns null, so callers must
                    // handle both a null table and an empty one.
                    DataRow[] dR1 = m_dTblObj.Select(strFilter, "[First Name] ASC");

                    foreach (DataRow dR in dR1)
                    {
                        // ImportRow copies each row into the new table, so edits to the returned
                        // table do not affect the cached contact table.
                        dTbl.ImportRow(dR);
                    }
                }

                return dTbl;
            }
            catch (Exception e)
            {
                // On failure the error is logged and null is returned, which is different from the
                // empty table returned for no filter.
                m_objLogFile.Fatal(e.Message);
                m_objLogFile.Fatal(e.StackTrace);
                dTbl = null;
                return dTbl;
            }

        }

        /// <summary>
        /// Escapes a value for use inside a quoted LIKE pattern of a DataTable filter.
        /// </summary>
        private static string EscapeLikeValue(string p_strValue)
        {
            StringBuilder sbValue = new StringBuilder();
            // An empty input returns an empty string. A null input throws, so callers must pass
            // non-null text.
            foreach (char ch in p_strValue)
            {
                // In a DataTable LIKE pattern, '*' and '%' are wildcards and '[' and ']' delimit
                // escapes, so each one is wrapped in brackets to match literally. For example,
                // "50%" becomes "50[%]".
                if (ch == '*' || ch == '%' || ch == '[' || ch == ']')
                    sbValue.Append('[').Append(ch).Append(']');
                else if (ch == '\'')
                    sbValue.Append("''");
                else
                    sbValue.Append(ch);
            }
            return sbValue.ToString();
        }

        /// get emails
        /// <param name="p_strFilter"></param>
        /// <returns>returns list of emails as Datatable object</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataTable GetEmails(string strFilter)
        {
            // "ALL", null and empty input are all treated as no filter.
            if ((strFilter == null) || (strFilter == string.Empty) || (strFilter == "ALL"))
                strFilter = "";

            // The result always has the email table's schema and no rows. The filter argument is
            // normalised but has no effect on what is returned.
            DataTable m_dTblEmail = PSTReaderManager.m_dTblEmail.Clone();
            m_dTblEmail.Rows.Clear();
            return m_dTblEmail;

        }

        /// <summary>
        /// Save Advance Settings.
        /// </summary>
        /// <param name="advSet"></param>
        /// <returns>return a boolean value.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SaveAdvanceSettings(AdvSettings advSet)
        {
            try
            {
                // The current settings are the default. They are replaced by the argument only
                // when it carries a temp directory path.
                AdvSettings advSettings = AdvSettingsObj;

                if (advSet.strTempDirPath != null)
                {
                    advSettings = advSet;
                }

                // A false result from serialization is reported to the caller.
                if (!serializeAdvanceSetting(advSettings))
                    return false;
            }
            catch (Exception e)
            {
                // An exception is logged and the method still returns true, so true does not prove
                // the settings were written.
                m_objLogFile.Fatal(e.Message);
                m_objLogFile.Fatal(e.StackTrace);
            }
            return true;
        }

        /// <summary>
        /// Method to create Redempion MAPI Email message from EMailItem
        /// </summary>
        /// <param name="p_EmailItemObj">EmailItem object</param>
        /// <param name="p_RDOMailObj">Redemption Mail object</param>
        /// <param name="p_bIsDraft">true if email is draft</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool EmailItemToRDOMail(EmailItem p_EmailItemObj, ref RDOMail p_RDOMailObj, bool p_bIsDraft)
        {
            // Returns false without touching the target when either object is missing.
            if (p_EmailItemObj == null || p_EmailItemObj == null || p_RDOMailObj == null)
                return false;
            try
            {
                // Most properties below are copied only when the source holds a meaningful value,
                // so defaults on the target message are not overwritten with empty or false
                // values.
                if (p_EmailItemObj._Reserved4 > 0)
                    p_RDOMailObj._Reserved4 = p_EmailItemObj._Reserved4;

                if (p_EmailItemObj.AlternateRecipientAllowed == true)
                    p_RDOMailObj.AlternateRecipientAllowed = p_EmailItemObj.AlternateRecipientAllowed;

                if (p_EmailItemObj.Attachments != null && p_EmailItemObj.Attachments.Count > 0)
                {
                    // Parsing Email Attachment(s)
                    RDOAttachment rDOAttachment = null;
                    bool bIsWorkingImage = false;
                    int iWorkingImageCount = 0;
                    // Each attachment is processed inside its own try block with a finally, so the
                    // COM object is released whatever happens.
                    foreach (Attachment attachment in p_EmailItemObj.Attachments)
                    {
                        try
                        {
                            // writing Attachment to stream
                            if ((attachment.IsEmbedded) || (attachment.AsArray != null))
                            {
                                try
                                {
                                    if (attachment.IsEmbedded && attachment.EmbeddedMessage != null)
                                    {
                                        // The value 4 is passed unchanged to
                                        // MapToRDOEmbeddedAttachmentObject.
                                        int iAttachementCount = 4;
                                        object objMessage = p_RDOMailObj;
                                        MapToRDOEmbeddedAttachmentObject(iAttachementCount, ref objMessage, ref rDOAttachment, attachment);
                                        // An embedded message is fully handled by the helper, so
                                        // the property copying and Save below are skipped for it.
                                        // The finally block still runs and releases rDOAttachment.
                                        continue;
                                    }
                                    else
                                    {
                                        rDOAttachment = p_RDOMailObj.Attachments.Add(attachment.AsArray, attachment.Type, attachment.Position, attachment.DisplayName);
                                        // The working-image flag is reset for each new attachment,
                                        // so the Hidden flag below depends only on this
                                        // attachment's own content id.
                                        bIsWorkingImage = false;
                                    }
                                }
                                catch (Exception)
                                {
                                    m_objLogFile.Fatal("exception while creating attachment object");
                                }

                                // Only non-empty content is assigned again after the attachment is
                                // created.
                                if (attachment.AsArray != null && attachment.AsArray.Length > 0)
                                {
                                    rDOAttachment.AsArray = attachment.AsArray;
                                }
                                if (!string.IsNullOrEmpty(attachment.DisplayName))
                                {
                                    rDOAttachment.DisplayName = attachment.DisplayName;
                                }
                                if (!string.IsNullOrEmpty(attachment.FileName))
                                {
                                    rDOAttachment.FileName = attachment.FileName;
                                }
                                if (!string.IsNullOrEmpty(attachment.ContentID))
                                {
                                    rDOAttachment.set_Fields(0x3712001E, attachment.ContentID);
                                    // An inline image counts as working when there is no HTML
                                    // body, or when the HTML body refers to its content id.
                                    if (p_EmailItemObj.HTMLBody == null || (p_EmailItemObj.HTMLBody != null && p_EmailItemObj.HTMLBody.IndexOf(attachment.ContentID) != -1))
                                    {
                                        bIsWorkingImage = true;
                                        iWorkingImageCount += 1;
                                    }
                                }
                                // Hidden is copied only for attachments that count as working
                                // images, so other attachments stay visible.
                                if (bIsWorkingImage == true && attachment.Hidden == true)
                                {
                                    rDOAttachment.Hidden = attachment.Hidden;
                                }
                                if (!string.IsNullOrEmpty(attachment.PathName))
                                {
                                    rDOAttachment.PathName = attachment.PathName;
                                }
                                // Position is copied only when it is positive, so zero keeps the
                                // value set by Add.
                                if (attachment.Position > 0)
                                {
                                    rDOAttachment.Position = attachment.Position;
                                }
                                if (!string.IsNullOrEmpty(attachment.ContentID))
                                {
                                    rDOAttachment.set_Fields(0x3712001E, attachment.ContentID);
                                }
                                if (!string.IsNullOrEmpty(attachment.ContentLocation))
                                {
                                    rDOAttachment.set_Fields(0x3713001E, attachment.ContentLocation);
                                }
                                // Save commits this attachment's properties before the COM object
                                // is released in the finally block.
                                rDOAttachment.Save();
                            }
                        }
                        catch (Exception e)
                        {
                            m_objLogFile.Fatal(e.Message);
                            m_objLogFile.Fatal(e.StackTrace);
                            // One failed attachment is logged and skipped, so the remaining
                            // attachments are still copied.
                            continue;
                        }
                        finally
                        {
                            if (rDOAttachment != null && System.Runtime.InteropServices.Marshal.IsComObject(rDOAttachment))
                            {
                                // The COM reference is released after every attachment, including
                                // skipped and failed ones. It is then cleared so the next pass
                                // cannot reuse a stale object.
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(rDOAttachment);
                            }
                            rDOAttachment = null;
                        }
                    }

                    try
                    {
                        // Set Has working images
                        if (iWorkingImageCount == p_EmailItemObj.Attachments.Count)
                        {
                            // This named property is set to true. Any failure is ignored, so the
                            // message is still created without it.
                            p_RDOMailObj.set_Fields(@"http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/8514000B", true);
                        }
                    }
                    catch (Exception)
                    {

                    }
                }

                if (p_EmailItemObj.AutoForwarded == true)
                    p_RDOMailObj.AutoForwarded = p_EmailItemObj.AutoForwarded;

                if (!string.IsNullOrEmpty(p_EmailItemObj.BCC))
                    p_RDOMailObj.BCC = p_EmailItemObj.BCC;

                if (!string.IsNullOrEmpty(p_EmailItemObj.BillingInformation))
                    p_RDOMailObj.BillingInformation = p_EmailItemObj.BillingInformation;

                if (!string.IsNullOrEmpty(p_EmailItemObj.Body))
                {
                    p_RDOMailObj.Body = p_EmailItemObj.Body;
                }
                else
                {
                    // When Body is empty, BodyPrefix is used instead, even if it is empty or null.
                    p_RDOMailObj.Body = p_EmailItemObj.BodyPrefix;
                }

                // Only format values 1 to 3 are copied. Zero and out-of-range values keep the
                // target's default.
                if (p_EmailItemObj.BodyFormat > 0 && p_EmailItemObj.BodyFormat < 4)
                    p_RDOMailObj.BodyFormat = p_EmailItemObj.BodyFormat;

                if (!string.IsNullOrEmpty(p_EmailItemObj.Categories))
                    p_RDOMailObj.Categories = p_EmailItemObj.Categories;

                if (!string.IsNullOrEmpty(p_EmailItemObj.CC))
                    p_RDOMailObj.CC = p_EmailItemObj.CC;

                if (!string.IsNullOrEmpty(p_EmailItemObj.Companies))
                    p_RDOMailObj.Companies = p_EmailItemObj.Companies;

                if (!string.IsNullOrEmpty(p_EmailItemObj.ConversationTopic))
                    p_RDOMailObj.ConversationTopic = p_EmailItemObj.ConversationTopic;

                // Unlike its neighbours, DeferredDeliveryTime is copied unconditionally.
                p_RDOMailObj.DeferredDeliveryTime = p_EmailItemObj.DeferredDeliveryTime;

                if (p_EmailItemObj.DeleteAfterSubmit == true)
                    p_RDOMailObj.DeleteAfterSubmit = p_EmailItemObj.DeleteAfterSubmit;

                if (p_EmailItemObj.DownloadPictures == true)
                    p_RDOMailObj.DownloadPictures = p_EmailItemObj.DownloadPictures;

                // Only flag icon values 1 to 6 are copied.
                if (p_EmailItemObj.FlagIcon > 0 && p_EmailItemObj.FlagIcon <= 6)
                    p_RDOMailObj.FlagIcon = p_EmailItemObj.FlagIcon;

                if (!string.IsNullOrEmpty(p_EmailItemObj.FlagRequest))
                    p_RDOMailObj.FlagRequest = p_EmailItemObj.FlagRequest;

                if (p_EmailItemObj.FlagStatus > 0)
                    p_RDOMailObj.FlagStatus = p_EmailItemObj.FlagStatus;

                if (p_EmailItemObj.HidePaperClip == true)
                    p_RDOMailObj.HidePaperClip = p_EmailItemObj.HidePaperClip;

                try
                {
                    string charSet = getCharSet(p_EmailItemObj.HTMLBody);

                    // A charset declared in the HTML with no stored code page means the raw bytes
                    // are decoded with that charset and converted to UTF-8 before being assigned.
                    // An unknown charset name makes GetEncoding throw, and the catch then leaves
                    // HTMLBody unset.
                    if (charSet != "" && p_EmailItemObj.InternetCodepage == 0)
                    {
                        p_RDOMailObj.HTMLBody = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.Convert(System.Text.Encoding.GetEncoding(charSet), System.Text.Encoding.UTF8, p_EmailItemObj.ByteArrHtmlBody));
                    }
                    else if (p_EmailItemObj.InternetCodepage != 0 && p_EmailItemObj.ByteArrHtmlBody != null && p_EmailItemObj.ByteArrHtmlBody.Length > 0)
                    {
                        // With a known code page, the raw HTML bytes are written to the binary
                        // property unchanged, so the code page set below governs how they are
                        // read.
                        p_RDOMailObj.set_Fields(@"http://schemas.microsoft.com/mapi/proptag/0x10130102", p_EmailItemObj.ByteArrHtmlBody);
                    }
                    else if (!string.IsNullOrEmpty(p_EmailItemObj.HTMLBody))
                    {
                        // Fallback for when there are no usable bytes or charset: the decoded HTML
                        // string is used.
                        p_RDOMailObj.HTMLBody = p_EmailItemObj.HTMLBody;
                    }
                }
                catch (Exception)
                {

                }

                // Importance is copied only when it is in the range 0 to 2.
                if (p_EmailItemObj.Importance >= 0 && p_EmailItemObj.Importance <= 2)
                    p_RDOMailObj.Importance = p_EmailItemObj.Importance;

                // The code page is copied only when it is positive.
                if (p_EmailItemObj.InternetCodepage > 0)
                {
                    p_RDOMailObj.InternetCodepage = p_EmailItemObj.InternetCodepage;
                }

                // Every copied item becomes a plain note. Any other message class is replaced with
                // "IPM.Note".
                if (!string.IsNullOrEmpty(p_EmailItemObj.MessageClass) && (p_EmailItemObj.MessageClass == "IPM.Note"))
                    p_RDOMailObj.MessageClass = p_EmailItemObj.MessageClass;
                else
                    p_RDOMailObj.MessageClass = "IPM.Note";

                if (!string.IsNullOrEmpty(p_EmailItemObj.Mileage))
                    p_RDOMailObj.Mileage = p_EmailItemObj.Mileage;

                if (p_EmailItemObj.NoAging == true)
                    p_RDOMailObj.NoAging = p_EmailItemObj.NoAging;

                if (p_EmailItemObj.OriginatorDeliveryReportRequested == true)
                    p_RDOMailObj.OriginatorDeliveryReportRequested = p_EmailItemObj.OriginatorDeliveryReportRequested;

                if (p_EmailItemObj.ReadReceiptRequested == true)
                    p_RDOMailObj.ReadReceiptRequested = p_EmailItemObj.ReadReceiptRequested;

                if (!string.IsNullOrEmpty(p_EmailItemObj.ReceivedByName))
                    p_RDOMailObj.ReceivedByName = p_EmailItemObj.ReceivedByName;

                if (!string.IsNullOrEmpty(p_EmailItemObj.ReceivedOnBehalfOfName))
                    p_RDOMailObj.ReceivedOnBehalfOfName = p_EmailItemObj.ReceivedOnBehalfOfName;

                // DateTime.Parse uses the current culture. A value equal to this date is treated
                // as no time and is not copied.
                if (p_EmailItemObj.ReceivedTime != DateTime.Parse("1/1/4500 12:00:00 AM")) p_RDOMailObj.ReceivedTime = p_EmailItemObj.ReceivedTime;

                if (p_EmailItemObj.RecipientReassignmentProhibited == true)
                    p_RDOMailObj.RecipientReassignmentProhibited = p_EmailItemObj.RecipientReassignmentProhibited;

                if (p_EmailItemObj.ReminderOverrideDefault == true)
                    p_RDOMailObj.ReminderOverrideDefault = p_EmailItemObj.ReminderOverrideDefault;

                if (p_EmailItemObj.ReminderPlaySound == true)
                    p_RDOMailObj.ReminderPlaySound = p_EmailItemObj.ReminderPlaySound;

                // ReminderSet is always written explicitly, so a target that was true is reset to
                // false.
                if (p_EmailItemObj.ReminderSet == true)
                    p_RDOMailObj.ReminderSet = true;
                else
                    p_RDOMailObj.ReminderSet = false;

                if (!string.IsNullOrEmpty(p_EmailItemObj.ReminderSoundFile))
                    p_RDOMailObj.ReminderSoundFile = p_EmailItemObj.ReminderSoundFile;

                if (p_EmailItemObj.ReceivedTime != DateTime.Parse("1/1/4500 12:00:00 AM")) p_RDOMailObj.ReminderTime = p_EmailItemObj.ReminderTime;

                if (!string.IsNullOrEmpty(p_EmailItemObj.RTFBody))
                    p_RDOMailObj.RTFBody = p_EmailItemObj.RTFBody;

                if (!string.IsNullOrEmpty(p_EmailItemObj.SenderEmailAddress))
                    p_RDOMailObj.SenderEmailAddress = p_EmailItemObj.SenderEmailAddress;

                if (!string.IsNullOrEmpty(p_EmailItemObj.SenderEmailType))
                    p_RDOMailObj.SenderEmailType = p_EmailItemObj.SenderEmailType;

                if (!string.IsNullOrEmpty(p_EmailItemObj.SenderEntryID))
                    p_RDOMailObj.SenderEntryID = p_EmailItemObj.SenderEntryID;

                if (!string.IsNullOrEmpty(p_EmailItemObj.SenderName))
                {
                    p_RDOMailObj.SenderName = p_EmailItemObj.SenderName;
                }

                // Sensitivity is copied only when it is in the range 0 to 3.
                if (p_EmailItemObj.Sensitivity >= 0 && p_EmailItemObj.Sensitivity < 4)
                    p_RDOMailObj.Sensitivity = p_EmailItemObj.Sensitivity;

                // Non-draft items are marked as sent. Drafts keep the target's default.
                if (!p_bIsDraft)
                    p_RDOMailObj.Sent = true;

                // SentOn is copied only when it differs from the no-time date.
                if (p_EmailItemObj.SentOn != DateTime.Parse("1/1/4500 12:00:00 AM")) p_RDOMailObj.SentOn = p_EmailItemObj.SentOn;

                if (!string.IsNullOrEmpty(p_EmailItemObj.SentOnBehalfOfEmailAddress))
                    p_RDOMailObj.SentOnBehalfOfEmailAddress = p_EmailItemObj.SentOnBehalfOfEmailAddress;

                if (!string.IsNullOrEmpty(p_EmailItemObj.SentOnBehalfOfEmailType))
                    p_RDOMailObj.SentOnBehalfOfEmailType = p_EmailItemObj.SentOnBehalfOfEmailType;

                if (!string.IsNullOrEmpty(p_EmailItemObj.SentOnBehalfOfEntryID))
                    p_RDOMailObj.SentOnBehalfOfEntryID = p_EmailItemObj.SentOnBehalfOfEntryID;

                if (!string.IsNullOrEmpty(p_EmailItemObj.SentOnBehalfOfName))
                    p_RDOMailObj.SentOnBehalfOfName = p_EmailItemObj.SentOnBehalfOfName;

                if (!string.IsNullOrEmpty(p_EmailItemObj.Subject))
                    p_RDOMailObj.Subject = p_EmailItemObj.Subject;

                if (!string.IsNullOrEmpty(p_EmailItemObj.To))
                    p_RDOMailObj.To = p_EmailItemObj.To;

                if (p_EmailItemObj.UnRead == true)
                    p_RDOMailObj.UnRead = p_EmailItemObj.UnRead;

                if (!string.IsNullOrEmpty(p_EmailItemObj.VotingOptions))
                    p_RDOMailObj.VotingOptions = p_EmailItemObj.VotingOptions;

                if (!string.IsNullOrEmpty(p_EmailItemObj.VotingResponse))
                    p_RDOMailObj.VotingResponse = p_EmailItemObj.VotingResponse;

                try
                {
                    // Each named or tagged property below has its own try block, so one rejected
                    // value does not stop the rest from being copied.
                    if (!string.IsNullOrEmpty(p_EmailItemObj.Contacts))
                    {
                        p_RDOMailObj.set_Fields(@"http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/853A101F", p_EmailItemObj.Contacts);
                    }
                }
                catch (Exception ex)
                {
                    m_objLogFile.Fatal(ex.Message);
                    m_objLogFile.Fatal(ex.StackTrace);
                }

                try
                {
                    if (!string.IsNullOrEmpty(p_EmailItemObj.InetAcctID))
                    {
                        p_RDOMailObj.set_Fields(@"http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/8581001F", p_EmailItemObj.InetAcctID);
                    }
                }
                catch (Exception ex)
                {
                    m_objLogFile.Fatal(ex.Message);
                    m_objLogFile.Fatal(ex.StackTrace);
                }

                try
                {
                    if (!string.IsNullOrEmpty(p_EmailItemObj.InetAcctName))
                    {
                        p_RDOMailObj.set_Fields(@"http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/8580001F", p_EmailItemObj.InetAcctName);
                    }
                }
                catch (Exception ex)
                {
                    m_objLogFile.Fatal(ex.Message);
                    m_objLogFile.Fatal(ex.StackTrace);
                }

                try
                {
                    if (!string.IsNullOrEmpty(p_EmailItemObj.RemoteEID))
                    {
                        p_RDOMailObj.set_Fields(@"http://schemas.microsoft.com/mapi/id/{00062014-0000-0000-C000-000000000046}/8F010102", p_EmailItemObj.RemoteEID);
                    }
                }
                catch (Exception ex)
                {
                    m_objLogFile.Fatal(ex.Message);
                    m_objLogFile.Fatal(ex.StackTrace);
                }

                try
                {
                    if (!string.IsNullOrEmpty(p_EmailItemObj.XMailer))
                    {
                        p_RDOMailObj.set_Fields(@"http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/x-mailer", p_EmailItemObj.XMailer);
                    }
                }
                catch (Exception ex)
                {
                    m_objLogFile.Fatal(ex.Message);
                    m_objLogFile.Fatal(ex.StackTrace);
                }

                try
                {
                    if (!string.IsNullOrEmpty(p_EmailItemObj.NextSendAcct))
                    {
                        p_RDOMailObj.set_Fields(0x0E29001F, p_EmailItemObj.NextSendAcct);
                    }
                }
                catch { }

                try
                {
                    if (!string.IsNullOrEmpty(p_EmailItemObj.PrimarySentAcct))
                    {
                        p_RDOMailObj.set_Fields(0x0E28001F, p_EmailItemObj.PrimarySentAcct);
                    }
                }
                catch { }

                try
                {
                    if (!string.IsNullOrEmpty(p_EmailItemObj.TransportMessageHeader))
                    {
                        p_RDOMailObj.set_Fields(0x007D001F, p_EmailItemObj.TransportMessageHeader);
                    }
                }
                catch (Exception ex)
                {
                    m_objLogFile.Fatal(ex.Message);
                    m_objLogFile.Fatal(ex.StackTrace);
                }

                try
                {
                    if (!string.IsNullOrEmpty(p_EmailItemObj.InternetMessageID))
                    {
                        p_RDOMailObj.set_Fields(0x1035001F, p_EmailItemObj.InternetMessageID);
                    }
                }
                catch (Exception ex)
                {
                    m_objLogFile.Fatal(ex.Message);
                    m_objLogFile.Fatal(ex.StackTrace);
                }

                try
                {
                    if (!string.IsNullOrEmpty(p_EmailItemObj.ListUnsubscribe))
                    {
                        p_RDOMailObj.set_Fields(0x1045001F, p_EmailItemObj.ListUnsubscribe);
                    }
                }
                catch (Exception ex)
                {
                    m_objLogFile.Fatal(ex.Message);
                    m_objLogFile.Fatal(ex.StackTrace);
                }
                // Returns true once all property steps have run, even if some of them were logged
                // as failed.
                return true;
            }
            catch (Exception e)
            {
                // Only an exception outside the inner try blocks leads here. The message may
                // already be partly filled when false is returned.
                m_objLogFile.Fatal(e.Message);
                m_objLogFile.Fatal(e.StackTrace);
                return false;
            }
        }
    }// End Class
}
