/*
 * Copies the properties of a JournalItem read from a PST into a Redemption RDOJournalItem that the
 * caller supplies, as part of the 32-bit reader's partial class. The single method first rebuilds
 * the attachments. It hands embedded messages to MapToRDOEmbeddedAttachmentObject and adds
 * byte-content attachments through the target's Attachments collection. It then copies scalar
 * fields one at a time. Most fields are written only when the source holds a non-empty string, a
 * true flag, a positive number, an in-range enum value or a date other than a fixed sentinel, so
 * untouched properties keep whatever the target already had.
 */
using System;
using System.Runtime.InteropServices;

using Redemption;

using Microsoft.Win32;


namespace PrinoVex.Recovery.Email
{
    public partial class PSTReader32Bit : PSTReaderManager
    {
		#region Helping function which refers COM Objects

		/// <summary>
		/// To map the Journal item to the RDO Object
		/// </summary>
		/// <param name="JrnlItem"></param>
		/// <param name="rdoJrnlObj"></param>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool JournalItemToRDOJrnl(JournalItem JrnlItem, ref Redemption.RDOJournalItem rdoJrnlObj)
		{
            // Returns false only when either argument is null. Past this point the method always
            // returns true, even if some attachments failed and were only logged.
            if (JrnlItem == null || rdoJrnlObj == null)
            {
                return false;
            }

            // Only positive values are copied; zero or a negative value leaves the target's
            // existing value.
            if (JrnlItem._Reserved4 > 0)
            {
                rdoJrnlObj._Reserved4 = JrnlItem._Reserved4;
            }

            // Boolean properties in this method are copied only when true, so a false source never
            // clears a flag already set on the target. ReminderSet further down is the one flag
            // written both ways.
            if (JrnlItem.AlternateRecipientAllowed)
            {
                rdoJrnlObj.AlternateRecipientAllowed = JrnlItem.AlternateRecipientAllowed;
            }

            if (JrnlItem.Attachments != null && JrnlItem.Attachments.Count > 0)
            {
                // rdoAttachment is shared across iterations so the finally block can release
                // whichever wrapper the current iteration produced, including one set through the
                // ref parameter of the embedded-message mapper. iInLineAttachmentCount tallies the
                // attachments judged inline, for the all-inline check that follows each added
                // attachment.
                RDOAttachment rdoAttachment = null;
                bool bIsInlineAttachment = false;
                int iInLineAttachmentCount = 0;
                foreach (Attachment objAttach in JrnlItem.Attachments)
                {
                    try
                    {
                        // A non-embedded attachment with no byte content has nothing to add and is
                        // skipped. The continue still runs the finally block but bypasses the
                        // all-inline check for this iteration.
                        if (!objAttach.IsEmbedded && (null == objAttach.AsArray))
                            continue;

                        // Embedded messages are delegated to MapToRDOEmbeddedAttachmentObject with
                        // the target boxed as object and the fixed type code. They are never
                        // counted as inline.
                        if (objAttach.IsEmbedded
                            && (null != objAttach.EmbeddedMessage))
                        {
                            int iObjType = 13;
                            object rdoItem = rdoJrnlObj;
                            this.MapToRDOEmbeddedAttachmentObject(iObjType, ref rdoItem, ref rdoAttachment, objAttach);
                            continue;
                        } 
                        
                        // Adds the attachment from its raw bytes. The display name, file name,
                        // path and position are then reapplied one by one, each only when set,
                        // before Save.
                        rdoAttachment = rdoJrnlObj.Attachments.Add(objAttach.AsArray,
                                                                objAttach.Type,
                                                                objAttach.Position,
                                                                objAttach.DisplayName);
                        bIsInlineAttachment = false;
                        if (!String.IsNullOrEmpty(objAttach.DisplayName))
                            rdoAttachment.DisplayName = objAttach.DisplayName;
                        if (!String.IsNullOrEmpty(objAttach.FileName))
                            rdoAttachment.FileName = objAttach.FileName;
                        if (!String.IsNullOrEmpty(objAttach.PathName))
                            rdoAttachment.PathName = objAttach.PathName;
                        if (objAttach.Position > 0)
                            rdoAttachment.Position = objAttach.Position;
                        // The content ID is written through a numeric field tag. An attachment is
                        // treated as inline when the source item has no HTML body at all, or when
                        // its HTML body contains the content ID text. For example, a ContentID of
                        // img1 is inline if img1 appears anywhere in HTMLBody. The source's
                        // HTMLBody is used here because the target's HTMLBody is assigned only
                        // later in this method.
                        if (!String.IsNullOrEmpty(objAttach.ContentID))
                        {
                            rdoAttachment.set_Fields(0x3712001E, objAttach.ContentID);

                            if (null == JrnlItem.HTMLBody
                                || (JrnlItem.HTMLBody != null
                                    && JrnlItem.HTMLBody.IndexOf(objAttach.ContentID) != -1))
                            {
                                bIsInlineAttachment = true;
                                iInLineAttachmentCount++;
                            }
                        }

                        // Hidden is carried over only for inline attachments, so a hidden source
                        // attachment without a matching content ID is saved without Hidden being
                        // set here.
                        if (bIsInlineAttachment && objAttach.Hidden)
                        {
                            rdoAttachment.Hidden = objAttach.Hidden;
                        }

                        rdoAttachment.Save();

                    }
                    catch (Exception ex) { m_objLogFile.Fatal(ex.Message); m_objLogFile.Fatal(ex.StackTrace); continue; }
                    finally
                    {
                        // Runs on success, skip and failure alike. It releases the COM wrapper and
                        // clears the variable so that a later iteration never releases the same
                        // wrapper again.
                        if (rdoAttachment != null && System.Runtime.InteropServices.Marshal.IsComObject(rdoAttachment))
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(rdoAttachment);
                        rdoAttachment = null;
                    }

                    try
                    {
                        // The named property is set to true once the inline tally equals the total
                        // attachment count, for example three attachments that are all inline.
                        // Skipped and embedded attachments never reach this check and are never
                        // tallied, so any one of them keeps it from firing. Any failure while
                        // setting the property is ignored.
                        if (iInLineAttachmentCount == JrnlItem.Attachments.Count)
                        {
                            rdoJrnlObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/8514000B", true);
                        }
                    }
                    catch
                    {

                    }
                }
            }

            if (JrnlItem.AutoForwarded)
            {
                rdoJrnlObj.AutoForwarded = JrnlItem.AutoForwarded;
            }

            if (!String.IsNullOrEmpty(JrnlItem.BCC))
            {
                rdoJrnlObj.BCC = JrnlItem.BCC;
            }

            if (!String.IsNullOrEmpty(JrnlItem.BillingInformation))
            {
                rdoJrnlObj.BillingInformation = JrnlItem.BillingInformation;
            }

            // Body, HTMLBody and RTFBody are assigned in that order further down, each only when
            // non-empty.
            if (!String.IsNullOrEmpty(JrnlItem.Body))
            {
                rdoJrnlObj.Body = JrnlItem.Body;
            }

            // BodyFormat is accepted only from 1 to 3; a value of 0, or 4 and above, leaves the
            // target's format unchanged.
            if (JrnlItem.BodyFormat > 0 && JrnlItem.BodyFormat < 4)
            {
                rdoJrnlObj.BodyFormat = JrnlItem.BodyFormat;
            }

            if (!String.IsNullOrEmpty(JrnlItem.Categories))
            {
                rdoJrnlObj.Categories = JrnlItem.Categories;
            }

            if (!String.IsNullOrEmpty(JrnlItem.CC))
            {
                rdoJrnlObj.CC = JrnlItem.CC;
            }

            if (!String.IsNullOrEmpty(JrnlItem.Companies))
            {
                rdoJrnlObj.Companies = JrnlItem.Companies;
            }

            if (!String.IsNullOrEmpty(JrnlItem.ConversationTopic))
            {
                rdoJrnlObj.ConversationTopic = JrnlItem.ConversationTopic;
            }

            // Each date property is compared against the same sentinel DateTime, which is parsed
            // with invariant culture on every check. A source date equal to it is treated as unset
            // and is not copied.
            if (JrnlItem.DeferredDeliveryTime != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
            {
                rdoJrnlObj.DeferredDeliveryTime = JrnlItem.DeferredDeliveryTime;
            }

            if (JrnlItem.DeleteAfterSubmit)
            {
                rdoJrnlObj.DeleteAfterSubmit = JrnlItem.DeleteAfterSubmit;
            }

            if (JrnlItem.DocPosted)
            {
                rdoJrnlObj.DocPosted = JrnlItem.DocPosted;
            }

            if (JrnlItem.DocPrinted)
            {
                rdoJrnlObj.DocPrinted = JrnlItem.DocPrinted;
            }

            if (JrnlItem.DocRouted)
            {
                rdoJrnlObj.DocRouted = JrnlItem.DocRouted;
            }

            if (JrnlItem.DocSaved)
            {
                rdoJrnlObj.DocSaved = JrnlItem.DocSaved;
            }

            if (JrnlItem.DownloadPictures)
            {
                rdoJrnlObj.DownloadPictures = JrnlItem.DownloadPictures;
            }

            if (JrnlItem.Duration > 0)
            {
                rdoJrnlObj.Duration = JrnlItem.Duration;
            }

            if (JrnlItem.ExpiryTime != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
            {
                rdoJrnlObj.ExpiryTime = JrnlItem.ExpiryTime;
            }

            if (JrnlItem.FlagDueBy != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
            {
                rdoJrnlObj.FlagDueBy = JrnlItem.FlagDueBy;
            }

            // FlagIcon is copied only from 1 to 6, while FlagStatus below needs just a positive
            // value.
            if (JrnlItem.FlagIcon > 0 && JrnlItem.FlagIcon <= 6)
            {
                rdoJrnlObj.FlagIcon = JrnlItem.FlagIcon;
            }

            if (!String.IsNullOrEmpty(JrnlItem.FlagRequest))
            {
                rdoJrnlObj.FlagRequest = JrnlItem.FlagRequest;
            }

            if (JrnlItem.FlagStatus > 0)
            {
                rdoJrnlObj.FlagStatus = JrnlItem.FlagStatus;
            }

            if (JrnlItem.HidePaperClip)
            {
                rdoJrnlObj.HidePaperClip = JrnlItem.HidePaperClip;
            }

            if (!String.IsNullOrEmpty(JrnlItem.HTMLBody))
            {
                rdoJrnlObj.HTMLBody = JrnlItem.HTMLBody;
            }

            // Importance accepts 0 through 2, so unlike the other numeric checks a zero value is
            // copied.
            if (JrnlItem.Importance >= 0 && JrnlItem.Importance <= 2)
            {
                rdoJrnlObj.Importance = JrnlItem.Importance;
            }

            if (JrnlItem.InternetCodepage > 0)
            {
                rdoJrnlObj.InternetCodepage = JrnlItem.InternetCodepage;
            }

            // MessageClass always ends up as IPM.Activity. The source value is kept only when it
            // already equals that text, so any other class, null or empty value is replaced.
            if (!String.IsNullOrEmpty(JrnlItem.MessageClass)
                && "IPM.Activity" == JrnlItem.MessageClass)
            {
                rdoJrnlObj.MessageClass = JrnlItem.MessageClass;
            }
            else
            {
                rdoJrnlObj.MessageClass = "IPM.Activity";
            }

            if (!String.IsNullOrEmpty(JrnlItem.Mileage))
            {
                rdoJrnlObj.Mileage = JrnlItem.Mileage;
            }

            if (JrnlItem.NoAging)
            {
                rdoJrnlObj.NoAging = JrnlItem.NoAging;
            }

            if (JrnlItem.OriginatorDeliveryReportRequested)
            {
                rdoJrnlObj.OriginatorDeliveryReportRequested = JrnlItem.OriginatorDeliveryReportRequested;
            }

            if (JrnlItem.ReadReceiptRequested)
            {
                rdoJrnlObj.ReadReceiptRequested = JrnlItem.ReadReceiptRequested;
            }

            if (!String.IsNullOrEmpty(JrnlItem.ReceivedByName))
            {
                rdoJrnlObj.ReceivedByName = JrnlItem.ReceivedByName;
            }

            if (!String.IsNullOrEmpty(JrnlItem.ReceivedOnBehalfOfEntryID))
            {
                rdoJrnlObj.ReceivedOnBehalfOfEntryID = JrnlItem.ReceivedOnBehalfOfEntryID;
            }

            if (!String.IsNullOrEmpty(JrnlItem.ReceivedOnBehalfOfName))
            {
                rdoJrnlObj.ReceivedOnBehalfOfName = JrnlItem.ReceivedOnBehalfOfName;
            }

            if (JrnlItem.ReceivedTime != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
            {
                rdoJrnlObj.ReceivedTime = JrnlItem.ReceivedTime;
            }

            if (JrnlItem.RecipientReassignmentProhibited)
            {
                rdoJrnlObj.RecipientReassignmentProhibited = JrnlItem.RecipientReassignmentProhibited;
            }

            if (JrnlItem.ReminderOverrideDefault)
            {
                rdoJrnlObj.ReminderOverrideDefault = JrnlItem.ReminderOverrideDefault;
            }

            if (JrnlItem.ReminderPlaySound)
            {
                rdoJrnlObj.ReminderPlaySound = JrnlItem.ReminderPlaySound;
            }

            // ReminderSet is written in both branches, so the target's reminder flag always
            // matches the source, unlike the true-only flags.
            if (JrnlItem.ReminderSet)
            {
                rdoJrnlObj.ReminderSet = true;
            }
            else
            {
                rdoJrnlObj.ReminderSet = false;
            }

            if (!String.IsNullOrEmpty(JrnlItem.ReminderSoundFile))
            {
                rdoJrnlObj.ReminderSoundFile = JrnlItem.ReminderSoundFile;
            }

            if (JrnlItem.ReminderTime != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
            {
                rdoJrnlObj.ReminderTime = JrnlItem.ReminderTime;
            }

            if (!String.IsNullOrEmpty(JrnlItem.RTFBody))
            {
                rdoJrnlObj.RTFBody = JrnlItem.RTFBody;
            }

            if (!String.IsNullOrEmpty(JrnlItem.SenderEmailAddress))
            {
                rdoJrnlObj.SenderEmailAddress = JrnlItem.SenderEmailAddress;
            }

            if (!String.IsNullOrEmpty(JrnlItem.SenderEmailType))
            {
                rdoJrnlObj.SenderEmailType = JrnlItem.SenderEmailType;
            }

            if (!String.IsNullOrEmpty(JrnlItem.SenderEntryID))
            {
                rdoJrnlObj.SenderEntryID = JrnlItem.SenderEntryID;
            }

            if (!String.IsNullOrEmpty(JrnlItem.SenderName))
            {
                rdoJrnlObj.SenderName = JrnlItem.SenderName;
            }

            // Sensitivity accepts 0 through 3, including zero.
            if (JrnlItem.Sensitivity >= 0 && JrnlItem.Sensitivity < 4)
            {
                rdoJrnlObj.Sensitivity = JrnlItem.Sensitivity;
            }

            if (JrnlItem.SentOn != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
            {
                rdoJrnlObj.SentOn = JrnlItem.SentOn;
            }

            if (!String.IsNullOrEmpty(JrnlItem.SentOnBehalfOfEmailAddress))
            {
                rdoJrnlObj.SentOnBehalfOfEmailAddress = JrnlItem.SentOnBehalfOfEmailAddress;
            }

            if (!String.IsNullOrEmpty(JrnlItem.SentOnBehalfOfEmailType))
            {
                rdoJrnlObj.SentOnBehalfOfEmailType = JrnlItem.SentOnBehalfOfEmailType;
            }

            if (!String.IsNullOrEmpty(JrnlItem.SentOnBehalfOfEntryID))
            {
                rdoJrnlObj.SentOnBehalfOfEntryID = JrnlItem.SentOnBehalfOfEntryID;
            }

            if (!String.IsNullOrEmpty(JrnlItem.SentOnBehalfOfName))
            {
                rdoJrnlObj.SentOnBehalfOfName = JrnlItem.SentOnBehalfOfName;
            }

            // Start and End are checked independently, so one can be copied while the other is
            // left unchanged.
            if (JrnlItem.Start != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
            {
                rdoJrnlObj.Start = JrnlItem.Start;
            }

            if (JrnlItem.End != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
            {
                rdoJrnlObj.End = JrnlItem.End;
            }

            if (!String.IsNullOrEmpty(JrnlItem.Subject))
            {
                rdoJrnlObj.Subject = JrnlItem.Subject;
            }

            if (!String.IsNullOrEmpty(JrnlItem.To))
            {
                rdoJrnlObj.To = JrnlItem.To;
            }

            if (!String.IsNullOrEmpty(JrnlItem.Type))
            {
                rdoJrnlObj.Type = JrnlItem.Type;
            }

            if (JrnlItem.UnRead)
            {
                rdoJrnlObj.UnRead = JrnlItem.UnRead;
            }

            if (!String.IsNullOrEmpty(JrnlItem.VotingOptions))
            {
                rdoJrnlObj.VotingOptions = JrnlItem.VotingOptions;
            }

            if (!String.IsNullOrEmpty(JrnlItem.VotingResponse))
            {
                rdoJrnlObj.VotingResponse = JrnlItem.VotingResponse;
            }

            // Flags is always written through a numeric field tag, cast to long, with no zero or
            // range check. An exception here propagates to the caller because this line lies
            // outside any try block.
            rdoJrnlObj.set_Fields(0x0E070003, (long)JrnlItem.Flags);

            try
            {
                // Contacts is written to a named property, and any failure while writing it is
                // swallowed so the method still returns true.
                if (!String.IsNullOrEmpty(JrnlItem.Contacts))
                {
                    rdoJrnlObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/853A101F", JrnlItem.Contacts);
                }
            }
            catch
            {
            }

            return true;
		}



		#endregion

    }
}
