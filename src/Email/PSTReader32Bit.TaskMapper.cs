/*
 * Copies a recovered task item, field by field, onto a Redemption RDOTaskItem that the caller
 * supplies. TaskItemToRDOTask writes a target property only when the source holds a value it
 * treats as set: non-empty strings, true flags, positive or in-range numbers, and dates other than
 * the sentinel. Any other value leaves the target's current value alone. Attachments are added
 * first, each inside its own try block, and each attachment's COM reference is released
 * afterwards. A count of content-ID attachments decides one extra named property, and the
 * remaining MAPI properties without a typed setter are written through set_Fields. Each attachment
 * is saved here, but the task object itself is not.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.ComponentModel;
using Redemption;

namespace PrinoVex.Recovery.Email
{
    public partial class PSTReader32Bit : PSTReaderManager
    {
        /// <summary>
        /// NoInlining keeps the JIT from inlining this override, so it always runs as its own stack
        /// frame. The method fills the ref target in place and returns true when it completes.
        /// Exceptions from the unguarded property assignments are not caught, so they reach the
        /// caller, while failures in the attachment loop and the set_Fields blocks are logged or
        /// ignored.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool TaskItemToRDOTask(TaskItem taskItem, ref Redemption.RDOTaskItem rdoTaskObj)
        {
            // The same copy-if-set pattern applies to most fields below: zero or negative numbers
            // are skipped, so the target keeps whatever value it already had rather than being
            // overwritten with 0.
            if (taskItem._Reserved4 > 0)
            {
                rdoTaskObj._Reserved4 = taskItem._Reserved4;
            }

            if (taskItem.ActualWork > 0)
            {
                rdoTaskObj.ActualWork = taskItem.ActualWork;
            }

            // Boolean fields are copied only when true. A false source value is never written, so
            // a target that is already true stays true. ReminderSet further down is the one flag
            // written both ways.
            if (taskItem.AlternateRecipientAllowed)
            {
                rdoTaskObj.AlternateRecipientAllowed = taskItem.AlternateRecipientAllowed;
            }

            // An empty or null collection skips the whole block. Without this guard, the count
            // check after the loop would compare 0 with 0 and set the inline-attachment property
            // on a task that has no attachments.
            if (taskItem.Attachments != null && taskItem.Attachments.Count > 0)
            {
                // One variable is reused for every attachment. The finally block releases it and
                // resets it to null, so each iteration starts without a reference left over from
                // the previous one.
                RDOAttachment rdoAttachment = null;
                // Counts attachments that carry a ContentID and are either referenced by the HTML
                // body or belong to a task with no HTML body at all.
                int _nConAttach = 0;
                foreach (Attachment _attachment in taskItem.Attachments)
                {
                    // Each attachment has its own try block, so one bad attachment is logged and
                    // the loop moves on to the next attachment instead of abandoning the rest.
                    try
                    {
                        // Attachments that are neither embedded nor backed by a byte array are
                        // skipped entirely. They are not counted, so they also prevent the
                        // inline-attachment property from being set.
                        if (_attachment.IsEmbedded || _attachment.AsArray != null)
                        {
                            if (_attachment.IsEmbedded && _attachment.EmbeddedMessage != null)
                            {
                                int _type = 6;
                                // The helper takes the parent by ref as an object, so the task is
                                // passed through a local object variable. If the helper reassigns
                                // that parameter, only this local changes, not rdoTaskObj.
                                object _nTempObj = rdoTaskObj;

                                MapToRDOEmbeddedAttachmentObject(_type, ref _nTempObj, ref rdoAttachment, _attachment);
                            }
                            else
                            {
                                // Adds the attachment from its raw bytes. The properties below are
                                // then reapplied individually, and each one is written only when
                                // the source actually has a value for it.
                                rdoAttachment = rdoTaskObj.Attachments.Add(_attachment.AsArray, _attachment.Type, _attachment.Position, _attachment.DisplayName);

                                if (!string.IsNullOrEmpty(_attachment.DisplayName))
                                {
                                    rdoAttachment.DisplayName = _attachment.DisplayName;
                                }

                                if (!string.IsNullOrEmpty(_attachment.FileName))
                                {
                                    rdoAttachment.FileName = _attachment.FileName;
                                }

                                if (!string.IsNullOrEmpty(_attachment.PathName))
                                {
                                    rdoAttachment.PathName = _attachment.PathName;
                                }

                                if (_attachment.Position > 0)
                                {
                                    rdoAttachment.Position = _attachment.Position;
                                }

                                if (!string.IsNullOrEmpty(_attachment.ContentID))
                                {
                                    // The content ID is stored through a numeric property tag,
                                    // because it is written with set_Fields rather than through a
                                    // typed property.
                                    rdoAttachment.set_Fields(923926558, _attachment.ContentID);
                                    // Worked example: with HTMLBody "<img src=cid:a1>" and
                                    // ContentID "a1", IndexOf returns a position rather than -1,
                                    // so the counter increments. With ContentID "b2" it is not
                                    // counted. A null HTMLBody counts every ContentID attachment.
                                    if (taskItem.HTMLBody == null)
                                    {
                                        _nConAttach += 1;
                                    }
                                    else if (taskItem.HTMLBody != null && taskItem.HTMLBody.IndexOf(_attachment.ContentID) != -1)
                                    {
                                        _nConAttach += 1;
                                    }
                                }
                                if (_attachment.Hidden)
                                {
                                    rdoAttachment.Hidden = _attachment.Hidden;
                                }

                                // Each attachment is saved individually, immediately after its
                                // properties are set.
                                rdoAttachment.Save();
                            }
                        }
                    }
                    catch (System.Exception exp)
                    {
                        // The message and stack trace are logged at Fatal level, but processing
                        // continues with the next attachment. Counting happens before Save, so an
                        // attachment whose Save throws has already been counted.
                        m_objLogFile.Fatal(exp.Message);
                        m_objLogFile.Fatal(exp.StackTrace);
                    }
                    finally
                    {
                        // Releasing the COM object here, on success or failure, keeps one
                        // attachment's runtime-callable wrapper from lingering across iterations.
                        // The IsComObject check avoids an exception from ReleaseComObject if the
                        // value is not a COM object.
                        if (rdoAttachment != null && Marshal.IsComObject(rdoAttachment))
                        {
                            Marshal.ReleaseComObject(rdoAttachment);
                        }
                        rdoAttachment = null;
                    }
                }

                try
                {
                    // Example: three attachments, all with ContentIDs found in the HTML body, give
                    // 3 == 3, so the flag is written as true. If one attachment has no ContentID,
                    // the comparison is 2 != 3 and the property is left untouched.
                    if (_nConAttach == taskItem.Attachments.Count)
                    {
                        // Any exception from writing this named property is swallowed, so a
                        // failure here never affects the rest of the mapping.
                        rdoTaskObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/8514000B", true);
                    }
                }
                catch (System.Exception )
                {
                    
                }

            }

            if (taskItem.AutoForwarded)
            {
                rdoTaskObj.AutoForwarded = taskItem.AutoForwarded;
            }

            if (!string.IsNullOrEmpty(taskItem.BCC))
            {
                rdoTaskObj.BCC = taskItem.BCC;
            }

            if (!string.IsNullOrEmpty(taskItem.BillingInformation))
            {
                rdoTaskObj.BillingInformation = taskItem.BillingInformation;
            }

            if (!string.IsNullOrEmpty(taskItem.Body))
            {
                rdoTaskObj.Body = taskItem.Body;
            }

            // Only BodyFormat values 1 to 3 are copied. Zero and anything above 3 leave the
            // target's body format unchanged.
            if (taskItem.BodyFormat > 0 && taskItem.BodyFormat < 4)
            {
                rdoTaskObj.BodyFormat = taskItem.BodyFormat;
            }

            if (!string.IsNullOrEmpty(taskItem.CardData))
            {
                rdoTaskObj.CardData = taskItem.CardData;
            }

            if (!string.IsNullOrEmpty(taskItem.Categories))
            {
                rdoTaskObj.Categories = taskItem.Categories;
            }

            if (!string.IsNullOrEmpty(taskItem.CC))
            {
                rdoTaskObj.CC = taskItem.CC;
            }

            if (!string.IsNullOrEmpty(taskItem.Companies))
            {
                rdoTaskObj.Companies = taskItem.Companies;
            }
            
            if (taskItem.Complete)
            {
                rdoTaskObj.Complete = taskItem.Complete;
            }

            if (!string.IsNullOrEmpty(taskItem.ConversationTopic))
            {
                rdoTaskObj.ConversationTopic = taskItem.ConversationTopic;
            }

            // The date 1/1/4500 is the "no date" value, so only real dates are copied. The same
            // check is used for every date field below. DateTime.Parse reads this string with the
            // invariant culture.
            if (taskItem.DateCompleted != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
            {
                rdoTaskObj.DateCompleted = taskItem.DateCompleted;
            }

            if (taskItem.DeferredDeliveryTime != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
            {
                rdoTaskObj.DeferredDeliveryTime = taskItem.DeferredDeliveryTime;
            }

            if (taskItem.DeleteAfterSubmit)
            {
                rdoTaskObj.DeleteAfterSubmit = taskItem.DeleteAfterSubmit;
            }
            
            if (taskItem.DownloadPictures)
            {
                rdoTaskObj.DownloadPictures = taskItem.DownloadPictures;
            }

            if (taskItem.ExpiryTime != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
            {
                rdoTaskObj.ExpiryTime = taskItem.ExpiryTime;
            }

            if (taskItem.FlagDueBy != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
            {
                rdoTaskObj.FlagDueBy = taskItem.FlagDueBy;
            }

            // FlagIcon is copied only in the range 1 to 6, so 0 (no icon) and out-of-range values
            // are dropped.
            if (taskItem.FlagIcon > 0 && taskItem.FlagIcon <= 6)
            {
                rdoTaskObj.FlagIcon = taskItem.FlagIcon;
            }

            if (!string.IsNullOrEmpty(taskItem.FlagRequest))
            {
                rdoTaskObj.FlagRequest = taskItem.FlagRequest;
            }

            // FlagStatus is copied only when positive.
            if (taskItem.FlagStatus > 0)
            {
                rdoTaskObj.FlagStatus = taskItem.FlagStatus;
            }

            if (taskItem.HidePaperClip)
            {
                rdoTaskObj.HidePaperClip = taskItem.HidePaperClip;
            }

            if (!string.IsNullOrEmpty(taskItem.HTMLBody))
            {
                rdoTaskObj.HTMLBody = taskItem.HTMLBody;
            }

            // Unlike most numeric fields, Importance accepts 0, so the full range 0 to 2 is
            // written and a stored 0 does overwrite the target.
            if (taskItem.Importance >= 0 && taskItem.Importance <= 2)
            {
                rdoTaskObj.Importance = taskItem.Importance;
            }

            if (taskItem.InternetCodepage > 0)
            {
                rdoTaskObj.InternetCodepage = taskItem.InternetCodepage;
            }

            // MessageClass is kept only when it equals "IPM.Task" exactly, using case-sensitive
            // ordinal string equality. Any other value, such as "IPM.Task.Custom" or "ipm.task",
            // and any empty value, is replaced with "IPM.Task", so the target always ends up with
            // that class.
            if (!string.IsNullOrEmpty(taskItem.MessageClass) && "IPM.Task" == taskItem.MessageClass)
            {
                rdoTaskObj.MessageClass = taskItem.MessageClass;
            }
            else
            {
                rdoTaskObj.MessageClass = "IPM.Task";
            }

            if (!string.IsNullOrEmpty(taskItem.Mileage))
            {
                rdoTaskObj.Mileage = taskItem.Mileage;
            }

            if (taskItem.NoAging)
            {
                rdoTaskObj.NoAging = taskItem.NoAging;
            }

            if (taskItem.Ordinal > 0)
            {
                rdoTaskObj.Ordinal = taskItem.Ordinal;
            }

            if (taskItem.OriginatorDeliveryReportRequested)
            {
                rdoTaskObj.OriginatorDeliveryReportRequested = taskItem.OriginatorDeliveryReportRequested;
            }

            if (!string.IsNullOrEmpty(taskItem.Owner))
            {
                rdoTaskObj.Owner = taskItem.Owner;
            }

            // PercentComplete is copied only from 1 to 100. A value of 0 is skipped and leaves the
            // target's existing percentage.
            if (taskItem.PercentComplete > 0 && taskItem.PercentComplete <= 100)
            {
                rdoTaskObj.PercentComplete = taskItem.PercentComplete;
            }

            if (taskItem.ReadReceiptRequested)
            {
                rdoTaskObj.ReadReceiptRequested = taskItem.ReadReceiptRequested;
            }

            if (!string.IsNullOrEmpty(taskItem.ReceivedByName))
            {
                rdoTaskObj.ReceivedByName = taskItem.ReceivedByName;
            }

            if (!string.IsNullOrEmpty(taskItem.ReceivedOnBehalfOfEntryID))
            {
                rdoTaskObj.ReceivedOnBehalfOfEntryID = taskItem.ReceivedOnBehalfOfEntryID;
            }

            if (!string.IsNullOrEmpty(taskItem.ReceivedOnBehalfOfName))
            {
                rdoTaskObj.ReceivedOnBehalfOfName = taskItem.ReceivedOnBehalfOfName;
            }

            if (taskItem.ReceivedTime != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
            {
                rdoTaskObj.ReceivedTime = taskItem.ReceivedTime;
            }

            if (taskItem.RecipientReassignmentProhibited)
            {
                rdoTaskObj.RecipientReassignmentProhibited = taskItem.RecipientReassignmentProhibited;
            }

            if (taskItem.ReminderOverrideDefault)
            {
                rdoTaskObj.ReminderOverrideDefault = taskItem.ReminderOverrideDefault;
            }

            if (taskItem.ReminderPlaySound)
            {
                rdoTaskObj.ReminderPlaySound = taskItem.ReminderPlaySound;
            }

            // ReminderSet is written in both branches, so a source value of false explicitly
            // clears the target's reminder instead of leaving it as it was.
            if (taskItem.ReminderSet)
            {
                rdoTaskObj.ReminderSet = true;
            }
            else
            {
                rdoTaskObj.ReminderSet = false;
            }

            if (!string.IsNullOrEmpty(taskItem.ReminderSoundFile))
            {
                rdoTaskObj.ReminderSoundFile = taskItem.ReminderSoundFile;
            }

            if (taskItem.ReminderTime != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
            {
                rdoTaskObj.ReminderTime = taskItem.ReminderTime;
            }

            if (!string.IsNullOrEmpty(taskItem.Role))
            {
                rdoTaskObj.Role = taskItem.Role;
            }

            if (!string.IsNullOrEmpty(taskItem.RTFBody))
            {
                rdoTaskObj.RTFBody = taskItem.RTFBody;
            }

            if (!string.IsNullOrEmpty(taskItem.SchedulePlusPriority))
            {
                rdoTaskObj.SchedulePlusPriority = taskItem.SchedulePlusPriority;
            }

            if (!string.IsNullOrEmpty(taskItem.SenderEmailAddress))
            {
                rdoTaskObj.SenderEmailAddress = taskItem.SenderEmailAddress;
            }

            if (!string.IsNullOrEmpty(taskItem.SenderEmailType))
            {
                rdoTaskObj.SenderEmailType = taskItem.SenderEmailType;
            }

            if (!string.IsNullOrEmpty(taskItem.SenderEntryID))
            {
                rdoTaskObj.SenderEntryID = taskItem.SenderEntryID;
            }

            if (!string.IsNullOrEmpty(taskItem.SenderName))
            {
                rdoTaskObj.SenderName = taskItem.SenderName;
            }

            // Sensitivity values 0 to 3 are copied, including 0. Negative values and values of 4
            // or more are ignored.
            if (taskItem.Sensitivity >= 0 && taskItem.Sensitivity < 4)
            {
                rdoTaskObj.Sensitivity = taskItem.Sensitivity;
            }

            if (taskItem.SentOn != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
            {
                rdoTaskObj.SentOn = taskItem.SentOn;
            }

            if (!string.IsNullOrEmpty(taskItem.SentOnBehalfOfEmailAddress))
            {
                rdoTaskObj.SentOnBehalfOfEmailAddress = taskItem.SentOnBehalfOfEmailAddress;
            }

            if (!string.IsNullOrEmpty(taskItem.SentOnBehalfOfEmailType))
            {
                rdoTaskObj.SentOnBehalfOfEmailType = taskItem.SentOnBehalfOfEmailType;
            }

            if (!string.IsNullOrEmpty(taskItem.SentOnBehalfOfEntryID))
            {
                rdoTaskObj.SentOnBehalfOfEntryID = taskItem.SentOnBehalfOfEntryID;
            }

            if (!string.IsNullOrEmpty(taskItem.SentOnBehalfOfName))
            {
                rdoTaskObj.SentOnBehalfOfName = taskItem.SentOnBehalfOfName;
            }

            if (taskItem.StartDate != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
            {
                rdoTaskObj.StartDate = taskItem.StartDate;
            }

            if (taskItem.DueDate != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
            {
                rdoTaskObj.DueDate = taskItem.DueDate;
            }

            // Status is cast straight to the Redemption task status enum with no range check
            // beyond being positive, so any positive integer is passed through as an enum value.
            if (taskItem.Status > 0)
            {
                rdoTaskObj.Status = (Redemption.rdoTaskStatus)(taskItem.Status);
            }

            if (!string.IsNullOrEmpty(taskItem.StatusOnCompletionRecipients))
            {
                rdoTaskObj.StatusOnCompletionRecipients = taskItem.StatusOnCompletionRecipients;
            }

            if (!string.IsNullOrEmpty(taskItem.StatusUpdateRecipients))
            {
                rdoTaskObj.StatusUpdateRecipients = taskItem.StatusUpdateRecipients;
            }

            if (!string.IsNullOrEmpty(taskItem.Subject))
            {
                rdoTaskObj.Subject = taskItem.Subject;
            }
           
            if (taskItem.TeamTask)
            {
                rdoTaskObj.TeamTask = taskItem.TeamTask;
            }

            if (!string.IsNullOrEmpty(taskItem.To))
            {
                rdoTaskObj.To = taskItem.To;
            }

            if (taskItem.TotalWork > 0)
            {
                rdoTaskObj.TotalWork = taskItem.TotalWork;
            }

            if (taskItem.UnRead)
            {
                rdoTaskObj.UnRead = taskItem.UnRead;
            }

            if (!string.IsNullOrEmpty(taskItem.VotingOptions))
            {
                rdoTaskObj.VotingOptions = taskItem.VotingOptions;
            }

            if (!string.IsNullOrEmpty(taskItem.VotingResponse))
            {
                rdoTaskObj.VotingResponse = taskItem.VotingResponse;
            }

            // The Flags value is widened to long and written through a numeric property tag.
            // Unlike the named-property writes below, a failure here is logged with its stack
            // trace rather than ignored.
            try
            {
                rdoTaskObj.set_Fields(235339779, (long)taskItem.Flags);
            }
            catch (System.Exception exp)
            {
                m_objLogFile.Fatal(exp.Message);
                m_objLogFile.Fatal(exp.StackTrace);
            }
            
            // Each named property from here on sits in its own try block with an empty catch, so a
            // failure on one is silent and does not stop the properties after it. The boolean ones
            // are written only when true.
            try
            {
                if (taskItem.TaskAccepted)
                {
                    rdoTaskObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062003-0000-0000-C000-000000000046}/8108000B", taskItem.TaskAccepted);
                }
            }
            catch (System.Exception)
            {           
            }

            try
            {
                if (taskItem.TaskResetReminder)
                {
                    rdoTaskObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062003-0000-0000-C000-000000000046}/8107000B", taskItem.TaskResetReminder);
                }
            }
            catch (System.Exception)
            {
            }

            try
            {
                if (taskItem.TaskDeadOccur)
                {
                    rdoTaskObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062003-0000-0000-C000-000000000046}/8109000B", taskItem.TaskDeadOccur);
                }
            }
            catch (System.Exception)
            {
            }

            try
            {
                // TaskHistory is written only when positive. A value of 0 leaves the named
                // property unset on the target.
                if (taskItem.TaskHistory > 0)
                {
                    rdoTaskObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062003-0000-0000-C000-000000000046}/811A0003", taskItem.TaskHistory);
                }
            }
            catch (System.Exception)
            {
            }
            
            try
            {
                // The recurrence value is passed to set_Fields as the string held on the source
                // item. The method applies no conversion to it.
                if (!string.IsNullOrEmpty(taskItem.Recurrence))
                {
                    rdoTaskObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062003-0000-0000-C000-000000000046}/81160102", taskItem.Recurrence);
                }
            }
            catch (System.Exception)
            {                
            }
                
            try
            {
                if (taskItem.TaskFCreator)
                {
                    rdoTaskObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062003-0000-0000-C000-000000000046}/811E000B", taskItem.TaskFCreator);
                }
            }
            catch (System.Exception)
            {                
            }

            try
            {
                // Contacts is written as a single string through set_Fields, only when it is
                // non-empty.
                if (!string.IsNullOrEmpty(taskItem.Contacts))
                {
                    rdoTaskObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/853A101F", taskItem.Contacts);
                }
            }
            catch (System.Exception)
            {                
            }

            // Reaching this line means every guarded step either succeeded or had its failure
            // logged or ignored. The result does not report whether any attachment or named
            // property failed.
            return true;
        }

    }
}
