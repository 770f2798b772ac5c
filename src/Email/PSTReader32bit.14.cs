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
            // Returns false without touching the target when either object is missing. Otherwise
            // it returns true, even if some attachments or optional properties could not be
            // copied.
            if (JrnlItem == null || rdoJrnlObj == null)
            {
                return false;
            }

            if (JrnlItem._Reserved4 > 0)
            {
                rdoJrnlObj._Reserved4 = JrnlItem._Reserved4;
            }

            if (JrnlItem.AlternateRecipientAllowed)
            {
                rdoJrnlObj.AlternateRecipientAllowed = JrnlItem.AlternateRecipientAllowed;
            }

            if (JrnlItem.Attachments != null && JrnlItem.Attachments.Count > 0)
            {
                RDOAttachment rdoAttachment = null;
                bool bIsInlineAttachment = false;
                int iInLineAttachmentCount = 0;
                foreach (Attachment objAttach in JrnlItem.Attachments)
                {
                    try
                    {
                        // A non-embedded attachment with no byte content has nothing to add, so it
                        // is skipped before any COM call.
                        if (!objAttach.IsEmbedded && (null == objAttach.AsArray))
                            continue;

                        // Embedded messages go through the shared embedded-attachment mapper
                        // instead of Attachments.Add. The target is passed as object because that
                        // helper takes any item kind.
                        if (objAttach.IsEmbedded
                            && (null != objAttach.EmbeddedMessage))
                        {
                            int iObjType = 13;
                            object rdoItem = rdoJrnlObj;
                            // The helper receives the attachment variable by reference. Whatever
                            // it leaves there is released in the finally block below.
                            this.MapToRDOEmbeddedAttachmentObject(iObjType, ref rdoItem, ref rdoAttachment, objAttach);
                            continue;
                        } 
                        
                        rdoAttachment = rdoJrnlObj.Attachments.Add(objAttach.AsArray,
                                                                objAttach.Type,
                                                                objAttach.Position,
                                                                objAttach.DisplayName);
                        // This flag is cleared for each attachment, so one inline attachment
                        // cannot mark the next one as inline.
                        bIsInlineAttachment = false;
                        if (!String.IsNullOrEmpty(objAttach.DisplayName))
                            rdoAttachment.DisplayName = objAttach.DisplayName;
                        if (!String.IsNullOrEmpty(objAttach.FileName))
                            rdoAttachment.FileName = objAttach.FileName;
                        if (!String.IsNullOrEmpty(objAttach.PathName))
                            rdoAttachment.PathName = objAttach.PathName;
                        if (objAttach.Position > 0)
                            rdoAttachment.Position = objAttach.Position;
                        if (!String.IsNullOrEmpty(objAttach.ContentID))
                        {
                            rdoAttachment.set_Fields(0x3712001E, objAttach.ContentID);

                            // An attachment with a content ID counts as inline when the item has
                            // no HTML body at all, or when the HTML body contains that ID. An ID
                            // absent from a non-null body leaves the attachment counted as a
                            // regular one.
                            if (null == JrnlItem.HTMLBody
                                || (JrnlItem.HTMLBody != null
                                    && JrnlItem.HTMLBody.IndexOf(objAttach.ContentID) != -1))
                            {
                                bIsInlineAttachment = true;
                                iInLineAttachmentCount++;
                            }
                        }

                        // Hidden is copied only for attachments counted as inline. A hidden
                        // attachment that is not referenced from the HTML body stays visible on
                        // the target.
                        if (bIsInlineAttachment && objAttach.Hidden)
                        {
                            rdoAttachment.Hidden = objAttach.Hidden;
                        }

                        rdoAttachment.Save();

                    }
                    catch (Exception ex) { m_objLogFile.Fatal(ex.Message); m_objLogFile.Fatal(ex.StackTrace); continue; }
                    finally
                    {
                        // The COM wrapper is released and the variable is cleared after every
                        // attachment, including skipped and failed ones. A later attachment
                        // therefore never reuses or double-releases an earlier wrapper.
                        if (rdoAttachment != null && System.Runtime.InteropServices.Marshal.IsComObject(rdoAttachment))
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(rdoAttachment);
                        rdoAttachment = null;
                    }

                    try
                    {
                        // This check runs after every attachment, not only after the last one, so
                        // the named property is set as soon as the running inline count equals the
                        // total attachment count. Embedded and skipped attachments are never
                        // counted, so any of them keeps the count below the total.
                        if (iInLineAttachmentCount == JrnlItem.Attachments.Count)
                        {
                            // This is set only when every attachment counted as inline. Any
                            // failure to write it is ignored, and the mapping carries on.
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

            if (!String.IsNullOrEmpty(JrnlItem.Body))
            {
                rdoJrnlObj.Body = JrnlItem.Body;
            }

            // Only body format values 1 to 3 are copied. Zero and out-of-range values leave the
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

            // A date equal to 1/1/4500 is treated as unset and is not copied, so the target keeps
            // its own default. The same sentinel is used for every date field in both methods.
            if (JrnlItem.DeferredDeliveryTime != DateTime.Parse("1/1/4500 12:00:00 AM"))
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

            if (JrnlItem.ExpiryTime != DateTime.Parse("1/1/4500 12:00:00 AM"))
            {
                rdoJrnlObj.ExpiryTime = JrnlItem.ExpiryTime;
            }

            if (JrnlItem.FlagDueBy != DateTime.Parse("1/1/4500 12:00:00 AM"))
            {
                rdoJrnlObj.FlagDueBy = JrnlItem.FlagDueBy;
            }

            // Only flag icon values 1 to 6 are copied. Zero means no icon and is not written.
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

            // Importance is copied only in the range 0 to 2. For example, 2 is copied, while 3 or
            // -1 leave the target's default in place.
            if (JrnlItem.Importance >= 0 && JrnlItem.Importance <= 2)
            {
                rdoJrnlObj.Importance = JrnlItem.Importance;
            }

            if (JrnlItem.InternetCodepage > 0)
            {
                rdoJrnlObj.InternetCodepage = JrnlItem.InternetCodepage;
            }

            // The message class is always forced to IPM.Activity. Any other source class,
            // including an empty one, is replaced, so the target is always written as a journal
            // item.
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

            if (JrnlItem.ReceivedTime != DateTime.Parse("1/1/4500 12:00:00 AM"))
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

            // ReminderSet is always written, false included, unlike the other flags, which are
            // copied only when true.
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

            if (JrnlItem.ReminderTime != DateTime.Parse("1/1/4500 12:00:00 AM"))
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

            // Sensitivity is copied only in the range 0 to 3. Other values are dropped.
            if (JrnlItem.Sensitivity >= 0 && JrnlItem.Sensitivity < 4)
            {
                rdoJrnlObj.Sensitivity = JrnlItem.Sensitivity;
            }

            if (JrnlItem.SentOn != DateTime.Parse("1/1/4500 12:00:00 AM"))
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

            if (JrnlItem.Start != DateTime.Parse("1/1/4500 12:00:00 AM"))
            {
                rdoJrnlObj.Start = JrnlItem.Start;
            }

            if (JrnlItem.End != DateTime.Parse("1/1/4500 12:00:00 AM"))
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

            // Message flags are always written, even when zero, and they overwrite whatever the
            // earlier property setters left in that field.
            rdoJrnlObj.set_Fields(0x0E070003, (long)JrnlItem.Flags);

            try
            {
                // Writing contacts through the named property may fail on some targets. Any
                // failure is ignored so that the item is still reported as mapped.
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


		/// <summary>
		/// To Map the Properties of Distribution List to RDO Object
		/// </summary>
		/// <param name="distListItem"></param>
		/// <param name="rdoDistLstObj"></param>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool DistListItemToRDODistLst(DistListItem distListItem, ref Redemption.RDODistListItem rdoDistLstObj)
		{
            // Returns false when either object is null. Otherwise it returns true even if
            // attachments fail.
            if (distListItem == null || rdoDistLstObj == null)
            {
                return false;
            }

            if (distListItem._Reserved4 > 0)
            {
                rdoDistLstObj._Reserved4 = distListItem._Reserved4;
            }

            if (distListItem.AlternateRecipientAllowed)
            {
                rdoDistLstObj.AlternateRecipientAllowed = distListItem.AlternateRecipientAllowed;
            }

            if (distListItem.Attachments != null && distListItem.Attachments.Count > 0)
            {
                RDOAttachment rdoAttachment = null;
                // Each attachment is added from its byte content. Unlike journal items, there is
                // no skip for empty or embedded attachments, and any exception from one attachment
                // is swallowed silently.
                foreach (Attachment objAttach in distListItem.Attachments)
                {
                    try
                    {
                        rdoAttachment = rdoDistLstObj.Attachments.Add(objAttach.AsArray,
                                                                objAttach.Type,
                                                                objAttach.Position,
                                                                objAttach.DisplayName);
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
                        // The contact-photo flag is written only when true. The link ID is written
                        // only for photo attachments, and only when it is zero or more.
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
            {
                rdoDistLstObj.AutoForwarded = distListItem.AutoForwarded;
            }

            if (!String.IsNullOrEmpty(distListItem.BCC))
            {
                rdoDistLstObj.BCC = distListItem.BCC;
            }

            if (!String.IsNullOrEmpty(distListItem.BillingInformation))
            {
                rdoDistLstObj.BillingInformation = distListItem.BillingInformation;
            }

            if (!String.IsNullOrEmpty(distListItem.Body))
            {
                rdoDistLstObj.Body = distListItem.Body;
            }

            if (distListItem.BodyFormat > 0 && distListItem.BodyFormat < 4)
            {
                rdoDistLstObj.BodyFormat = distListItem.BodyFormat;
            }

            if (!String.IsNullOrEmpty(distListItem.Categories))
            {
                rdoDistLstObj.Categories = distListItem.Categories;
            }

            if (!String.IsNullOrEmpty(distListItem.CC))
            {
                rdoDistLstObj.CC = distListItem.CC;
            }

            // A checksum of zero or less is treated as unset and is not copied.
            if (distListItem.CheckSum > 0)
            {
                rdoDistLstObj.CheckSum = distListItem.CheckSum;
            }

            if (!String.IsNullOrEmpty(distListItem.Companies))
            {
                rdoDistLstObj.Companies = distListItem.Companies;
            }

            if (!String.IsNullOrEmpty(distListItem.ConversationTopic))
            {
                rdoDistLstObj.ConversationTopic = distListItem.ConversationTopic;
            }

            if (distListItem.DeferredDeliveryTime != DateTime.Parse("1/1/4500 12:00:00 AM"))
            {
                rdoDistLstObj.DeferredDeliveryTime = distListItem.DeferredDeliveryTime;
            }

            if (distListItem.DeleteAfterSubmit)
            {
                rdoDistLstObj.DeleteAfterSubmit = distListItem.DeleteAfterSubmit;
            }

            if (!String.IsNullOrEmpty(distListItem.DLName))
            {
                rdoDistLstObj.DLName = distListItem.DLName;
            }

            if (distListItem.DownloadPictures)
            {
                rdoDistLstObj.DownloadPictures = distListItem.DownloadPictures;
            }

            if (distListItem.ExpiryTime != DateTime.Parse("1/1/4500 12:00:00 AM"))
            {
                rdoDistLstObj.ExpiryTime = distListItem.ExpiryTime;
            }

            if (distListItem.FlagDueBy != DateTime.Parse("1/1/4500 12:00:00 AM"))
            {
                rdoDistLstObj.FlagDueBy = distListItem.FlagDueBy;
            }

            if (distListItem.FlagIcon > 0 && distListItem.FlagIcon <= 6)
            {
                rdoDistLstObj.FlagIcon = distListItem.FlagIcon;
            }

            if (!String.IsNullOrEmpty(distListItem.FlagRequest))
            {
                rdoDistLstObj.FlagRequest = distListItem.FlagRequest;
            }

            if (distListItem.FlagStatus > 0)
            {
                rdoDistLstObj.FlagStatus = distListItem.FlagStatus;
            }

            if (distListItem.HidePaperClip)
            {
                rdoDistLstObj.HidePaperClip = distListItem.HidePaperClip;
            }

            if (!String.IsNullOrEmpty(distListItem.HTMLBody))
            {
                rdoDistLstObj.HTMLBody = distListItem.HTMLBody;
            }

            if (distListItem.Importance >= 0 && distListItem.Importance <= 2)
            {
                rdoDistLstObj.Importance = distListItem.Importance;
            }

            if (distListItem.InternetCodepage > 0)
            {
                rdoDistLstObj.InternetCodepage = distListItem.InternetCodepage;
            }

            // Members are appended with AddMemberEx in source order. An empty list adds nothing,
            // and a null list is skipped.
            if (distListItem.Members != null)
            {
                foreach (DistListEntry objEntry in distListItem.Members)
                {
                    rdoDistLstObj.AddMemberEx(objEntry.Name, objEntry.EmailID, objEntry.Type);
                }
            }

            // Unlike the journal mapper, the source message class is kept as it is when present.
            // When it is empty, the target keeps its own class.
            if (!String.IsNullOrEmpty(distListItem.MessageClass))
            {
                rdoDistLstObj.MessageClass = distListItem.MessageClass;
            }

            if (!String.IsNullOrEmpty(distListItem.Mileage))
            {
                rdoDistLstObj.Mileage = distListItem.Mileage;
            }

            if (distListItem.NoAging)
            {
                rdoDistLstObj.NoAging = distListItem.NoAging;
            }

            if (distListItem.OriginatorDeliveryReportRequested)
            {
                rdoDistLstObj.OriginatorDeliveryReportRequested = distListItem.OriginatorDeliveryReportRequested;
            }

            if (distListItem.ReadReceiptRequested)
            {
                rdoDistLstObj.ReadReceiptRequested = distListItem.ReadReceiptRequested;
            }

            if (!String.IsNullOrEmpty(distListItem.ReceivedByName))
            {
                rdoDistLstObj.ReceivedByName = distListItem.ReceivedByName;
            }

            if (!String.IsNullOrEmpty(distListItem.ReceivedOnBehalfOfEntryID))
            {
                rdoDistLstObj.ReceivedOnBehalfOfEntryID = distListItem.ReceivedOnBehalfOfEntryID;
            }

            if (!String.IsNullOrEmpty(distListItem.ReceivedOnBehalfOfName))
            {
                rdoDistLstObj.ReceivedOnBehalfOfName = distListItem.ReceivedOnBehalfOfName;
            }

            if (distListItem.ReceivedTime != DateTime.Parse("1/1/4500 12:00:00 AM"))
            {
                rdoDistLstObj.ReceivedTime = distListItem.ReceivedTime;
            }

            if (distListItem.RecipientReassignmentProhibited)
            {
                rdoDistLstObj.RecipientReassignmentProhibited = distListItem.RecipientReassignmentProhibited;
            }

            if (distListItem.ReminderOverrideDefault)
            {
                rdoDistLstObj.ReminderOverrideDefault = distListItem.ReminderOverrideDefault;
            }

            if (distListItem.ReminderPlaySound)
            {
                rdoDistLstObj.ReminderPlaySound = distListItem.ReminderPlaySound;
            }

            // ReminderSet is always written, false included.
            if (distListItem.ReminderSet)
            {
                rdoDistLstObj.ReminderSet = true;
            }
            else
            {
                rdoDistLstObj.ReminderSet = false;
            }

            if (!String.IsNullOrEmpty(distListItem.ReminderSoundFile))
            {
                rdoDistLstObj.ReminderSoundFile = distListItem.ReminderSoundFile;
            }

            if (distListItem.ReminderTime != DateTime.Parse("1/1/4500 12:00:00 AM"))
            {
                rdoDistLstObj.ReminderTime = distListItem.ReminderTime;
            }

            if (!String.IsNullOrEmpty(distListItem.RTFBody))
            {
                rdoDistLstObj.RTFBody = distListItem.RTFBody;
            }

            if (!String.IsNullOrEmpty(distListItem.SenderEmailAddress))
            {
                rdoDistLstObj.SenderEmailAddress = distListItem.SenderEmailAddress;
            }

            if (!String.IsNullOrEmpty(distListItem.SenderEmailType))
            {
                rdoDistLstObj.SenderEmailType = distListItem.SenderEmailType;
            }

            if (!String.IsNullOrEmpty(distListItem.SenderEntryID))
            {
                rdoDistLstObj.SenderEntryID = distListItem.SenderEntryID;
            }

            if (!String.IsNullOrEmpty(distListItem.SenderName))
            {
                rdoDistLstObj.SenderName = distListItem.SenderName;
            }

            if (distListItem.Sensitivity >= 0 && distListItem.Sensitivity < 4)
            {
                rdoDistLstObj.Sensitivity = distListItem.Sensitivity;
            }

            // Sent is always set to true, whatever the source says.
            rdoDistLstObj.Sent = true;

            if (distListItem.SentOn != DateTime.Parse("1/1/4500 12:00:00 AM"))
            {
                rdoDistLstObj.SentOn = distListItem.SentOn;
            }

            if (!String.IsNullOrEmpty(distListItem.SentOnBehalfOfEmailAddress))
            {
                rdoDistLstObj.SentOnBehalfOfEmailAddress = distListItem.SentOnBehalfOfEmailAddress;
            }

            if (!String.IsNullOrEmpty(distListItem.SentOnBehalfOfEmailType))
            {
                rdoDistLstObj.SentOnBehalfOfEmailType = distListItem.SentOnBehalfOfEmailType;
            }

            if (!String.IsNullOrEmpty(distListItem.SentOnBehalfOfEntryID))
            {
                rdoDistLstObj.SentOnBehalfOfEntryID = distListItem.SentOnBehalfOfEntryID;
            }

            if (!String.IsNullOrEmpty(distListItem.SentOnBehalfOfName))
            {
                rdoDistLstObj.SentOnBehalfOfName = distListItem.SentOnBehalfOfName;
            }

            if (!String.IsNullOrEmpty(distListItem.Subject))
            {
                rdoDistLstObj.Subject = distListItem.Subject;
            }

            if (!String.IsNullOrEmpty(distListItem.To))
            {
                rdoDistLstObj.To = distListItem.To;
            }

            if (!String.IsNullOrEmpty(distListItem.VotingOptions))
            {
                rdoDistLstObj.VotingOptions = distListItem.VotingOptions;
            }

            if (!String.IsNullOrEmpty(distListItem.VotingResponse))
            {
                rdoDistLstObj.VotingResponse = distListItem.VotingResponse;
            }

            // Message flags are always written last among the plain properties, overriding any
            // flags set by earlier assignments.
            rdoDistLstObj.set_Fields(0x0E070003, (long)distListItem.Flags);

            // Any failure to write the named contacts property is ignored.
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

		#endregion

    }
}
