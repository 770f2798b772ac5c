using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Redemption;

namespace PrinoVex.Recovery.Email
{
    /// <summary>
    /// The export mappers a reader family does not override (PSTReader32Bit has no
    /// EmailItemToRDOMail, PSTReader64Bit no DistListItemToRDODistLst), done here in the manner
    /// of the family that has them, and the embedded-message mapper both families call.
    /// </summary>
    public abstract partial class PSTReaderManager
    {
        /// <summary>
        /// Copies an EmailItem onto a Redemption message, as PSTReader64Bit does.
        /// </summary>
        /// <param name="p_EmailItemObj">EmailItem object</param>
        /// <param name="p_RDOMailObj">Redemption Mail object</param>
        /// <param name="p_bIsDraft">true if email is draft</param>
        /// <returns>false when an object is missing or the copy failed</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool EmailItemToRDOMail(EmailItem p_EmailItemObj, ref RDOMail p_RDOMailObj, bool p_bIsDraft)
        {
            if (p_EmailItemObj == null || p_RDOMailObj == null)
                return false;
            try
            {
                if (p_EmailItemObj._Reserved4 > 0)
                    p_RDOMailObj._Reserved4 = p_EmailItemObj._Reserved4;
                if (p_EmailItemObj.AlternateRecipientAllowed == true)
                    p_RDOMailObj.AlternateRecipientAllowed = p_EmailItemObj.AlternateRecipientAllowed;

                if (p_EmailItemObj.Attachments != null && p_EmailItemObj.Attachments.Count > 0)
                {
                    RDOAttachment rDOAttachment = null;
                    bool bIsWorkingImage = false;
                    int iWorkingImageCount = 0;
                    foreach (Attachment attachment in p_EmailItemObj.Attachments)
                    {
                        try
                        {
                            if (attachment.IsEmbedded && attachment.EmbeddedMessage != null)
                            {
                                object objMessage = p_RDOMailObj;
                                MapToRDOEmbeddedAttachmentObject(4, ref objMessage, ref rDOAttachment, attachment);
                                continue;
                            }
                            if (attachment.AsArray == null)
                                continue;
                            rDOAttachment = p_RDOMailObj.Attachments.Add(attachment.AsArray, attachment.Type, attachment.Position, attachment.DisplayName);
                            bIsWorkingImage = false;
                            if (!string.IsNullOrEmpty(attachment.DisplayName))
                                rDOAttachment.DisplayName = attachment.DisplayName;
                            if (!string.IsNullOrEmpty(attachment.FileName))
                                rDOAttachment.FileName = attachment.FileName;
                            if (!string.IsNullOrEmpty(attachment.ContentID))
                            {
                                rDOAttachment.set_Fields(0x3712001E, attachment.ContentID);
                                // An inline image counts as working when there is no HTML body or
                                // the HTML body refers to its content id.
                                if (p_EmailItemObj.HTMLBody == null || p_EmailItemObj.HTMLBody.IndexOf(attachment.ContentID) != -1)
                                {
                                    bIsWorkingImage = true;
                                    iWorkingImageCount += 1;
                                }
                            }
                            if (bIsWorkingImage == true && attachment.Hidden == true)
                                rDOAttachment.Hidden = attachment.Hidden;
                            if (!string.IsNullOrEmpty(attachment.PathName))
                                rDOAttachment.PathName = attachment.PathName;
                            if (attachment.Position > 0)
                                rDOAttachment.Position = attachment.Position;
                            if (!string.IsNullOrEmpty(attachment.ContentLocation))
                                rDOAttachment.set_Fields(0x3713001E, attachment.ContentLocation);
                            rDOAttachment.Save();
                        }
                        catch (Exception e)
                        {
                            m_objLogFile.Fatal(e.Message);
                            m_objLogFile.Fatal(e.StackTrace);
                        }
                        finally
                        {
                            if (rDOAttachment != null && Marshal.IsComObject(rDOAttachment))
                                Marshal.ReleaseComObject(rDOAttachment);
                            rDOAttachment = null;
                        }
                    }
                    try
                    {
                        if (iWorkingImageCount == p_EmailItemObj.Attachments.Count)
                            p_RDOMailObj.set_Fields(@"http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/8514000B", true);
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
                // With no plain body, the text of the RTF body (BodyPrefix) stands in for it.
                p_RDOMailObj.Body = !string.IsNullOrEmpty(p_EmailItemObj.Body) ? p_EmailItemObj.Body : p_EmailItemObj.BodyPrefix;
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
                p_RDOMailObj.DeferredDeliveryTime = p_EmailItemObj.DeferredDeliveryTime;
                if (p_EmailItemObj.DeleteAfterSubmit == true)
                    p_RDOMailObj.DeleteAfterSubmit = p_EmailItemObj.DeleteAfterSubmit;
                if (p_EmailItemObj.DownloadPictures == true)
                    p_RDOMailObj.DownloadPictures = p_EmailItemObj.DownloadPictures;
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
                    // A charset declared in the HTML with no code page: the bytes are converted
                    // from it to UTF-8; with a code page: the bytes go in as they are (PR_HTML).
                    string charSet = getCharSet(p_EmailItemObj.HTMLBody);
                    if (charSet != "" && p_EmailItemObj.InternetCodepage == 0)
                        p_RDOMailObj.HTMLBody = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.Convert(System.Text.Encoding.GetEncoding(charSet), System.Text.Encoding.UTF8, p_EmailItemObj.ByteArrHtmlBody));
                    else if (p_EmailItemObj.InternetCodepage != 0 && p_EmailItemObj.ByteArrHtmlBody != null && p_EmailItemObj.ByteArrHtmlBody.Length > 0)
                        p_RDOMailObj.set_Fields(@"http://schemas.microsoft.com/mapi/proptag/0x10130102", p_EmailItemObj.ByteArrHtmlBody);
                    else if (!string.IsNullOrEmpty(p_EmailItemObj.HTMLBody))
                        p_RDOMailObj.HTMLBody = p_EmailItemObj.HTMLBody;
                }
                catch (Exception)
                {
                }

                if (p_EmailItemObj.Importance >= 0 && p_EmailItemObj.Importance <= 2)
                    p_RDOMailObj.Importance = p_EmailItemObj.Importance;
                if (p_EmailItemObj.InternetCodepage > 0)
                    p_RDOMailObj.InternetCodepage = p_EmailItemObj.InternetCodepage;
                // Every copied mail becomes a plain note.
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
                if (p_EmailItemObj.ReceivedTime != OutlookItem.NoDate)
                    p_RDOMailObj.ReceivedTime = p_EmailItemObj.ReceivedTime;
                if (p_EmailItemObj.RecipientReassignmentProhibited == true)
                    p_RDOMailObj.RecipientReassignmentProhibited = p_EmailItemObj.RecipientReassignmentProhibited;
                if (p_EmailItemObj.ReminderOverrideDefault == true)
                    p_RDOMailObj.ReminderOverrideDefault = p_EmailItemObj.ReminderOverrideDefault;
                if (p_EmailItemObj.ReminderPlaySound == true)
                    p_RDOMailObj.ReminderPlaySound = p_EmailItemObj.ReminderPlaySound;
                p_RDOMailObj.ReminderSet = p_EmailItemObj.ReminderSet;
                if (!string.IsNullOrEmpty(p_EmailItemObj.ReminderSoundFile))
                    p_RDOMailObj.ReminderSoundFile = p_EmailItemObj.ReminderSoundFile;
                if (p_EmailItemObj.ReminderTime != OutlookItem.NoDate)
                    p_RDOMailObj.ReminderTime = p_EmailItemObj.ReminderTime;
                if (!string.IsNullOrEmpty(p_EmailItemObj.RTFBody))
                    p_RDOMailObj.RTFBody = p_EmailItemObj.RTFBody;
                if (!string.IsNullOrEmpty(p_EmailItemObj.SenderEmailAddress))
                    p_RDOMailObj.SenderEmailAddress = p_EmailItemObj.SenderEmailAddress;
                if (!string.IsNullOrEmpty(p_EmailItemObj.SenderEmailType))
                    p_RDOMailObj.SenderEmailType = p_EmailItemObj.SenderEmailType;
                if (!string.IsNullOrEmpty(p_EmailItemObj.SenderEntryID))
                    p_RDOMailObj.SenderEntryID = p_EmailItemObj.SenderEntryID;
                if (!string.IsNullOrEmpty(p_EmailItemObj.SenderName))
                    p_RDOMailObj.SenderName = p_EmailItemObj.SenderName;
                if (p_EmailItemObj.Sensitivity >= 0 && p_EmailItemObj.Sensitivity < 4)
                    p_RDOMailObj.Sensitivity = p_EmailItemObj.Sensitivity;
                // Non-draft items are marked as sent; drafts keep the target's default.
                if (!p_bIsDraft)
                    p_RDOMailObj.Sent = true;
                if (p_EmailItemObj.SentOn != OutlookItem.NoDate)
                    p_RDOMailObj.SentOn = p_EmailItemObj.SentOn;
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

                // Named and tagged properties: one rejected value does not stop the others.
                setField(p_RDOMailObj, @"http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/853A101F", p_EmailItemObj.Contacts);
                setField(p_RDOMailObj, @"http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/8581001F", p_EmailItemObj.InetAcctID);
                setField(p_RDOMailObj, @"http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/8580001F", p_EmailItemObj.InetAcctName);
                setField(p_RDOMailObj, @"http://schemas.microsoft.com/mapi/id/{00062014-0000-0000-C000-000000000046}/8F010102", p_EmailItemObj.RemoteEID);
                setField(p_RDOMailObj, @"http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/x-mailer", p_EmailItemObj.XMailer);
                setField(p_RDOMailObj, 0x0E29001F, p_EmailItemObj.NextSendAcct);
                setField(p_RDOMailObj, 0x0E28001F, p_EmailItemObj.PrimarySentAcct);
                setField(p_RDOMailObj, 0x007D001F, p_EmailItemObj.TransportMessageHeader);
                setField(p_RDOMailObj, 0x1035001F, p_EmailItemObj.InternetMessageID);
                setField(p_RDOMailObj, 0x1045001F, p_EmailItemObj.ListUnsubscribe);
                return true;
            }
            catch (Exception e)
            {
                m_objLogFile.Fatal(e.Message);
                m_objLogFile.Fatal(e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Sets a non-empty text property of the message; a failure is logged and ignored.
        /// </summary>
        private static void setField(RDOMail p_RDOMailObj, object p_objPropTag, string p_strValue)
        {
            try
            {
                if (!string.IsNullOrEmpty(p_strValue))
                    p_RDOMailObj.set_Fields(p_objPropTag, p_strValue);
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
            }
        }

        /// <summary>
        /// The charset an HTML body declares in its meta tag, or "" when it declares none.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static string getCharSet(string p_strHtml)
        {
            if (string.IsNullOrEmpty(p_strHtml))
            {
                return "";
            }
            Match objMatch = Regex.Match(p_strHtml, "<meta[^>]*charset\\s*=\\s*[\"']?([A-Za-z0-9_:.\\-]+)", RegexOptions.IgnoreCase);
            if (objMatch.Success)
            {
                return objMatch.Groups[1].Value;
            }
            return "";
        }

        /// <summary>
        /// Copies a DistListItem onto a Redemption distribution list, as PSTReader32Bit does.
        /// </summary>
        /// <returns>false when an object is missing; true even if attachments fail</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool DistListItemToRDODistLst(DistListItem distListItem, ref RDODistListItem rdoDistLstObj)
        {
            if (distListItem == null || rdoDistLstObj == null)
                return false;

            if (distListItem._Reserved4 > 0)
                rdoDistLstObj._Reserved4 = distListItem._Reserved4;
            if (distListItem.AlternateRecipientAllowed)
                rdoDistLstObj.AlternateRecipientAllowed = distListItem.AlternateRecipientAllowed;

            if (distListItem.Attachments != null && distListItem.Attachments.Count > 0)
            {
                foreach (Attachment objAttach in distListItem.Attachments)
                {
                    try
                    {
                        RDOAttachment rdoAttachment = rdoDistLstObj.Attachments.Add(objAttach.AsArray, objAttach.Type,
                                                                                    objAttach.Position, objAttach.DisplayName);
                        if (!String.IsNullOrEmpty(objAttach.DisplayName))
                            rdoAttachment.DisplayName = objAttach.DisplayName;
                        if (!String.IsNullOrEmpty(objAttach.FileName))
                            rdoAttachment.FileName = objAttach.FileName;
                        if (objAttach.Hidden)
                            rdoAttachment.Hidden = objAttach.Hidden;
                        if (!String.IsNullOrEmpty(objAttach.PathName))
                            rdoAttachment.PathName = objAttach.PathName;
                        if (objAttach.Position > 0)
                            rdoAttachment.Position = objAttach.Position;
                        if (!String.IsNullOrEmpty(objAttach.ContentID))
                            rdoAttachment.set_Fields(0x3712001E, objAttach.ContentID);
                        if (objAttach.AttachmentContactPhoto)
                            rdoAttachment.set_Fields(0x7FFF000B, objAttach.AttachmentContactPhoto);
                        if (objAttach.AttachmentContactPhoto && objAttach.AttachmentLinkID >= 0)
                            rdoAttachment.set_Fields(0x7FFA0003, objAttach.AttachmentLinkID);
                        rdoAttachment.Save();
                    }
                    catch (System.Exception) { }
                }
            }

            if (distListItem.AutoForwarded)
                rdoDistLstObj.AutoForwarded = distListItem.AutoForwarded;
            if (!String.IsNullOrEmpty(distListItem.BCC))
                rdoDistLstObj.BCC = distListItem.BCC;
            if (!String.IsNullOrEmpty(distListItem.BillingInformation))
                rdoDistLstObj.BillingInformation = distListItem.BillingInformation;
            if (!String.IsNullOrEmpty(distListItem.Body))
                rdoDistLstObj.Body = distListItem.Body;
            if (distListItem.BodyFormat > 0 && distListItem.BodyFormat < 4)
                rdoDistLstObj.BodyFormat = distListItem.BodyFormat;
            if (!String.IsNullOrEmpty(distListItem.Categories))
                rdoDistLstObj.Categories = distListItem.Categories;
            if (!String.IsNullOrEmpty(distListItem.CC))
                rdoDistLstObj.CC = distListItem.CC;
            if (distListItem.CheckSum > 0)
                rdoDistLstObj.CheckSum = distListItem.CheckSum;
            if (!String.IsNullOrEmpty(distListItem.Companies))
                rdoDistLstObj.Companies = distListItem.Companies;
            if (!String.IsNullOrEmpty(distListItem.ConversationTopic))
                rdoDistLstObj.ConversationTopic = distListItem.ConversationTopic;
            if (distListItem.DeferredDeliveryTime != OutlookItem.NoDate)
                rdoDistLstObj.DeferredDeliveryTime = distListItem.DeferredDeliveryTime;
            if (distListItem.DeleteAfterSubmit)
                rdoDistLstObj.DeleteAfterSubmit = distListItem.DeleteAfterSubmit;
            if (!String.IsNullOrEmpty(distListItem.DLName))
                rdoDistLstObj.DLName = distListItem.DLName;
            if (distListItem.DownloadPictures)
                rdoDistLstObj.DownloadPictures = distListItem.DownloadPictures;
            if (distListItem.ExpiryTime != OutlookItem.NoDate)
                rdoDistLstObj.ExpiryTime = distListItem.ExpiryTime;
            if (distListItem.FlagDueBy != OutlookItem.NoDate)
                rdoDistLstObj.FlagDueBy = distListItem.FlagDueBy;
            if (distListItem.FlagIcon > 0 && distListItem.FlagIcon <= 6)
                rdoDistLstObj.FlagIcon = distListItem.FlagIcon;
            if (!String.IsNullOrEmpty(distListItem.FlagRequest))
                rdoDistLstObj.FlagRequest = distListItem.FlagRequest;
            if (distListItem.FlagStatus > 0)
                rdoDistLstObj.FlagStatus = distListItem.FlagStatus;
            if (distListItem.HidePaperClip)
                rdoDistLstObj.HidePaperClip = distListItem.HidePaperClip;
            if (!String.IsNullOrEmpty(distListItem.HTMLBody))
                rdoDistLstObj.HTMLBody = distListItem.HTMLBody;
            if (distListItem.Importance >= 0 && distListItem.Importance <= 2)
                rdoDistLstObj.Importance = distListItem.Importance;
            if (distListItem.InternetCodepage > 0)
                rdoDistLstObj.InternetCodepage = distListItem.InternetCodepage;
            // Members are added in their order; the source message class is kept when present.
            if (distListItem.Members != null)
            {
                foreach (DistListEntry objEntry in distListItem.Members)
                    rdoDistLstObj.AddMemberEx(objEntry.Name, objEntry.EmailID, objEntry.Type);
            }
            if (!String.IsNullOrEmpty(distListItem.MessageClass))
                rdoDistLstObj.MessageClass = distListItem.MessageClass;
            if (!String.IsNullOrEmpty(distListItem.Mileage))
                rdoDistLstObj.Mileage = distListItem.Mileage;
            if (distListItem.NoAging)
                rdoDistLstObj.NoAging = distListItem.NoAging;
            if (distListItem.OriginatorDeliveryReportRequested)
                rdoDistLstObj.OriginatorDeliveryReportRequested = distListItem.OriginatorDeliveryReportRequested;
            if (distListItem.ReadReceiptRequested)
                rdoDistLstObj.ReadReceiptRequested = distListItem.ReadReceiptRequested;
            if (!String.IsNullOrEmpty(distListItem.ReceivedByName))
                rdoDistLstObj.ReceivedByName = distListItem.ReceivedByName;
            if (!String.IsNullOrEmpty(distListItem.ReceivedOnBehalfOfEntryID))
                rdoDistLstObj.ReceivedOnBehalfOfEntryID = distListItem.ReceivedOnBehalfOfEntryID;
            if (!String.IsNullOrEmpty(distListItem.ReceivedOnBehalfOfName))
                rdoDistLstObj.ReceivedOnBehalfOfName = distListItem.ReceivedOnBehalfOfName;
            if (distListItem.ReceivedTime != OutlookItem.NoDate)
                rdoDistLstObj.ReceivedTime = distListItem.ReceivedTime;
            if (distListItem.RecipientReassignmentProhibited)
                rdoDistLstObj.RecipientReassignmentProhibited = distListItem.RecipientReassignmentProhibited;
            if (distListItem.ReminderOverrideDefault)
                rdoDistLstObj.ReminderOverrideDefault = distListItem.ReminderOverrideDefault;
            if (distListItem.ReminderPlaySound)
                rdoDistLstObj.ReminderPlaySound = distListItem.ReminderPlaySound;
            rdoDistLstObj.ReminderSet = distListItem.ReminderSet;
            if (!String.IsNullOrEmpty(distListItem.ReminderSoundFile))
                rdoDistLstObj.ReminderSoundFile = distListItem.ReminderSoundFile;
            if (distListItem.ReminderTime != OutlookItem.NoDate)
                rdoDistLstObj.ReminderTime = distListItem.ReminderTime;
            if (!String.IsNullOrEmpty(distListItem.RTFBody))
                rdoDistLstObj.RTFBody = distListItem.RTFBody;
            if (!String.IsNullOrEmpty(distListItem.SenderEmailAddress))
                rdoDistLstObj.SenderEmailAddress = distListItem.SenderEmailAddress;
            if (!String.IsNullOrEmpty(distListItem.SenderEmailType))
                rdoDistLstObj.SenderEmailType = distListItem.SenderEmailType;
            if (!String.IsNullOrEmpty(distListItem.SenderEntryID))
                rdoDistLstObj.SenderEntryID = distListItem.SenderEntryID;
            if (!String.IsNullOrEmpty(distListItem.SenderName))
                rdoDistLstObj.SenderName = distListItem.SenderName;
            if (distListItem.Sensitivity >= 0 && distListItem.Sensitivity < 4)
                rdoDistLstObj.Sensitivity = distListItem.Sensitivity;
            rdoDistLstObj.Sent = true;
            if (distListItem.SentOn != OutlookItem.NoDate)
                rdoDistLstObj.SentOn = distListItem.SentOn;
            if (!String.IsNullOrEmpty(distListItem.SentOnBehalfOfEmailAddress))
                rdoDistLstObj.SentOnBehalfOfEmailAddress = distListItem.SentOnBehalfOfEmailAddress;
            if (!String.IsNullOrEmpty(distListItem.SentOnBehalfOfEmailType))
                rdoDistLstObj.SentOnBehalfOfEmailType = distListItem.SentOnBehalfOfEmailType;
            if (!String.IsNullOrEmpty(distListItem.SentOnBehalfOfEntryID))
                rdoDistLstObj.SentOnBehalfOfEntryID = distListItem.SentOnBehalfOfEntryID;
            if (!String.IsNullOrEmpty(distListItem.SentOnBehalfOfName))
                rdoDistLstObj.SentOnBehalfOfName = distListItem.SentOnBehalfOfName;
            if (!String.IsNullOrEmpty(distListItem.Subject))
                rdoDistLstObj.Subject = distListItem.Subject;
            if (!String.IsNullOrEmpty(distListItem.To))
                rdoDistLstObj.To = distListItem.To;
            if (!String.IsNullOrEmpty(distListItem.VotingOptions))
                rdoDistLstObj.VotingOptions = distListItem.VotingOptions;
            if (!String.IsNullOrEmpty(distListItem.VotingResponse))
                rdoDistLstObj.VotingResponse = distListItem.VotingResponse;
            // The message flags go last, over what the setters above left in them.
            rdoDistLstObj.set_Fields(0x0E070003, (long)distListItem.Flags);
            try
            {
                if (!String.IsNullOrEmpty(distListItem.Contacts))
                    rdoDistLstObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/853A101F", distListItem.Contacts);
            }
            catch
            {
            }
            return true;
        }

        /// <summary>
        /// Adds the message embedded in p_objAttachment (its EmbeddedMessage: an EmailItem,
        /// ContactItem, ...) to the RDO item p_objParent as an embedded item (olEmbeddeditem),
        /// copied by the mapper of its kind; an item embedded in it is added the same way by that
        /// mapper. p_iParentType is the kind of the parent item; the attachment made is left in
        /// p_objRDOAttachment for the caller to release.
        /// </summary>
        /// <returns>false when nothing was added</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool MapToRDOEmbeddedAttachmentObject(int p_iParentType, ref object p_objParent,
            ref RDOAttachment p_objRDOAttachment, Attachment p_objAttachment)
        {
            RDOMail objParent = p_objParent as RDOMail;
            if (objParent == null || p_objAttachment == null || p_objAttachment.EmbeddedMessage == null)
                return false;
            try
            {
                RDOMail objEmbedded = null;
                bool bMapped = false;
                object objItem = p_objAttachment.EmbeddedMessage;
                if (objItem is EmailItem)
                {
                    objEmbedded = new RDOMail();
                    bMapped = EmailItemToRDOMail((EmailItem)objItem, ref objEmbedded, false);
                }
                else if (objItem is ContactItem)
                {
                    RDOContactItem objCont = new RDOContactItem();
                    bMapped = ContactItemToRDOCont((ContactItem)objItem, ref objCont);
                    objEmbedded = objCont;
                }
                else if (objItem is AppointmentItem)
                {
                    RDOAppointmentItem objAppt = new RDOAppointmentItem();
                    bMapped = AppointmentItemToRDOAppt((AppointmentItem)objItem, ref objAppt);
                    objEmbedded = objAppt;
                }
                else if (objItem is TaskItem)
                {
                    RDOTaskItem objTask = new RDOTaskItem();
                    bMapped = TaskItemToRDOTask((TaskItem)objItem, ref objTask);
                    objEmbedded = objTask;
                }
                else if (objItem is JournalItem)
                {
                    RDOJournalItem objJrnl = new RDOJournalItem();
                    bMapped = JournalItemToRDOJrnl((JournalItem)objItem, ref objJrnl);
                    objEmbedded = objJrnl;
                }
                else if (objItem is DistListItem)
                {
                    RDODistListItem objDistLst = new RDODistListItem();
                    bMapped = DistListItemToRDODistLst((DistListItem)objItem, ref objDistLst);
                    objEmbedded = objDistLst;
                }
                else if (objItem is NoteItem)
                {
                    // No mapper takes a note: its class, subject and body are copied, as the export does.
                    NoteItem objNote = (NoteItem)objItem;
                    objEmbedded = new RDOMail();
                    objEmbedded.MessageClass = "IPM.StickyNote";
                    objEmbedded.Subject = objNote.Subject;
                    objEmbedded.Body = objNote.Body;
                    bMapped = true;
                }
                if (!bMapped)
                    return false;
                p_objRDOAttachment = objParent.Attachments.Add(objEmbedded, 5, p_objAttachment.Position,
                    string.IsNullOrEmpty(p_objAttachment.DisplayName) ? objEmbedded.Subject : p_objAttachment.DisplayName);
                p_objRDOAttachment.Save();
                return true;
            }
            catch (Exception e)
            {
                m_objLogFile.Fatal(e.Message);
                m_objLogFile.Fatal(e.StackTrace);
                return false;
            }
        }
    }
}
