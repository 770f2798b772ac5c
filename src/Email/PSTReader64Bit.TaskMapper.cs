/*
 * Copies a recovered TaskItem onto a caller-supplied Redemption RDOTaskItem, property by property.
 * A value is written only when it differs from its unset form: false, zero, an empty string, an
 * out-of-range code, or the sentinel date 1/1/4500. Attachments are copied first. Each one is
 * either handed to MapToRDOEmbeddedAttachmentObject or added and saved directly, and its COM
 * reference is released after each pass. Plain task properties follow, then extra MAPI properties
 * written through set_Fields. Failures are logged through m_objLogFile.Fatal rather than thrown,
 * and the task object itself is not saved here.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using log4net;
using Redemption;

#region Outlook Folder Reader

namespace PrinoVex.Recovery.Email
{
    public partial class PSTReader64Bit : PSTReaderManager
    {
        /// <summary>
        /// Conversion
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool TaskItemToRDOTask(TaskItem taskItem, ref RDOTaskItem rdoTaskObj)
        {
            // The outer try means an exception from any plain property setter stops all later
            // copies. It is logged at the bottom, and the method still returns true, so the caller
            // cannot tell a partial copy from a full one.
            try
            {
                // As with every numeric and boolean field below, a zero or false source value is
                // not written, so whatever the target already holds stays in place.
                if (taskItem._Reserved4 > 0)
                {
                    rdoTaskObj._Reserved4 = taskItem._Reserved4;
                }

                if (taskItem.ActualWork > 0)
                {
                    rdoTaskObj.ActualWork = taskItem.ActualWork;
                }

                if (taskItem.AlternateRecipientAllowed)
                {
                    rdoTaskObj.AlternateRecipientAllowed = taskItem.AlternateRecipientAllowed;
                }

                // A null or empty attachment collection skips the whole block, including the
                // all-attachments-have-content-ids check further down.
                if (taskItem.Attachments != null && taskItem.Attachments.Count > 0)
                {
                    // Declared outside the loop so the finally block can release whatever COM
                    // object the current pass created, whether it was added here or set by the
                    // embedded-attachment helper through its ref parameter.
                    RDOAttachment rdoAttach = null;
                    // Counts attachments that carry a content id and are either referenced by the
                    // HTML body or belong to an item with no HTML body.
                    int nCidAttachmentFound = 0;
                    foreach (Attachment curAttach in taskItem.Attachments)
                    {
                        try
                        {
                            // A non-embedded attachment with no byte array has nothing to add, so
                            // it is skipped and is not counted toward the content-id total.
                            if (!curAttach.IsEmbedded && curAttach.AsArray == null)
                            {
                                continue;
                            }

                            // Embedded messages are copied by the shared helper rather than by
                            // Attachments.Add. The task is passed as a boxed object because the
                            // helper takes a ref object. The value 4 is passed through as that
                            // helper's attachment type argument.
                            if (curAttach.IsEmbedded && curAttach.EmbeddedMessage != null)
                            {
                                int nAttachType = 4;
                                object rdoObj = rdoTaskObj;
                                this.MapToRDOEmbeddedAttachmentObject(nAttachType, ref rdoObj, ref rdoAttach, curAttach);
                                continue;
                            }

                            // Add already receives the display name and position; the setters
                            // below reapply them and add file name, path and hidden state only
                            // when the source has them.
                            rdoAttach = rdoTaskObj.Attachments.Add(curAttach.AsArray, curAttach.Type, curAttach.Position, curAttach.DisplayName);

                            if (!String.IsNullOrEmpty(curAttach.DisplayName))
                            {
                                rdoAttach.DisplayName = curAttach.DisplayName;
                            }

                            if (!String.IsNullOrEmpty(curAttach.FileName))
                            {
                                rdoAttach.FileName = curAttach.FileName;
                            }

                            if (!String.IsNullOrEmpty(curAttach.PathName))
                            {
                                rdoAttach.PathName = curAttach.PathName;
                            }

                            // Position is reapplied only when positive, so a zero position keeps
                            // what Add produced.
                            if (curAttach.Position > 0)
                            {
                                rdoAttach.Position = curAttach.Position;
                            }

                            if (!String.IsNullOrEmpty(curAttach.ContentID))
                            {
                                // Writes the content id under the numeric property tag before
                                // Save, so it is stored with the attachment.
                                rdoAttach.set_Fields(0x3712001E, curAttach.ContentID);
                                // A null HTML body counts the attachment unconditionally.
                                // Otherwise the raw content id must appear somewhere in the HTML
                                // text, found by an ordinal substring search.
                                if (taskItem.HTMLBody == null || (taskItem.HTMLBody != null && taskItem.HTMLBody.IndexOf(curAttach.ContentID) != -1))
                                {
                                    nCidAttachmentFound++;
                                }
                            }

                            if (curAttach.Hidden)
                            {
                                rdoAttach.Hidden = curAttach.Hidden;
                            }

                            // Each attachment is saved individually. A failure here is caught
                            // below and affects only this attachment.
                            rdoAttach.Save();
                        }
                        catch (Exception ex)
                        {
                            // Message and stack trace are logged, and the loop moves on to the
                            // next attachment.
                            m_objLogFile.Fatal(ex.Message);
                            m_objLogFile.Fatal(ex.StackTrace);
                        }
                        finally
                        {
                            // Runs on every pass, including the continue paths, so the embedded
                            // branch's object is released too. Setting the variable to null keeps
                            // a later pass from releasing the same reference twice.
                            if (rdoAttach != null && Marshal.IsComObject(rdoAttach))
                            {
                                Marshal.ReleaseComObject(rdoAttach);
                            }
                            rdoAttach = null;
                        }
                    }

                    try
                    {
                        // Example: three attachments all carrying content ids that appear in the
                        // HTML give 3 == 3, and the named boolean is set true. If one of them is a
                        // plain file with no content id, the count is 2 against 3 and nothing is
                        // written. Failures from set_Fields are swallowed without logging.
                        if (nCidAttachmentFound == taskItem.Attachments.Count)
                        {
                            rdoTaskObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/8514000B", true);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                if (taskItem.AutoForwarded)
                {
                    rdoTaskObj.AutoForwarded = taskItem.AutoForwarded;
                }

                // String properties follow one rule: null and empty source values are not written.
                if (!String.IsNullOrEmpty(taskItem.BCC))
                {
                    rdoTaskObj.BCC = taskItem.BCC;
                }

                if (!String.IsNullOrEmpty(taskItem.BillingInformation))
                {
                    rdoTaskObj.BillingInformation = taskItem.BillingInformation;
                }

                if (!String.IsNullOrEmpty(taskItem.Body))
                {
                    rdoTaskObj.Body = taskItem.Body;
                }

                // Only BodyFormat codes 1 to 3 are copied; 0 and anything from 4 up leave the
                // target's format unchanged.
                if (taskItem.BodyFormat > 0 && taskItem.BodyFormat < 4)
                {
                    rdoTaskObj.BodyFormat = taskItem.BodyFormat;
                }

                if (!String.IsNullOrEmpty(taskItem.CardData))
                {
                    rdoTaskObj.CardData = taskItem.CardData;
                }

                if (!String.IsNullOrEmpty(taskItem.Categories))
                {
                    rdoTaskObj.Categories = taskItem.Categories;
                }

                if (!String.IsNullOrEmpty(taskItem.CC))
                {
                    rdoTaskObj.CC = taskItem.CC;
                }

                if (!String.IsNullOrEmpty(taskItem.Companies))
                {
                    rdoTaskObj.Companies = taskItem.Companies;
                }

                if (taskItem.Complete)
                {
                    rdoTaskObj.Complete = taskItem.Complete;
                }

                if (!String.IsNullOrEmpty(taskItem.ConversationTopic))
                {
                    rdoTaskObj.ConversationTopic = taskItem.ConversationTopic; 
                }

                // The date 1/1/4500 is parsed with the invariant culture and used as the "no date"
                // marker. A field equal to it is not copied, and the same check guards every date
                // property below.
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

                // FlagIcon is copied only for 1 to 6 inclusive.
                if (taskItem.FlagIcon > 0 && taskItem.FlagIcon <= 6)
                {
                    rdoTaskObj.FlagIcon = taskItem.FlagIcon;
                }

                if (!String.IsNullOrEmpty(taskItem.FlagRequest))
                {
                    rdoTaskObj.FlagRequest = taskItem.FlagRequest;
                }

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

                // Unlike most numeric fields, Importance accepts 0, so codes 0, 1 and 2 are all
                // copied.
                if (taskItem.Importance >=0 && taskItem.Importance <= 2)
                {
                    rdoTaskObj.Importance = taskItem.Importance;
                }

                if (taskItem.InternetCodepage > 0)
                {
                    rdoTaskObj.InternetCodepage = taskItem.InternetCodepage;
                }

                // Both branches write "IPM.Task": a source with that exact class copies it, and
                // any other or empty class is replaced. The target therefore always ends up with
                // that message class.
                if (!String.IsNullOrEmpty(taskItem.MessageClass) && "IPM.Task" == taskItem.MessageClass)
                {
                    rdoTaskObj.MessageClass = taskItem.MessageClass;
                }
                else
                {
                    rdoTaskObj.MessageClass = "IPM.Task";
                }
                

                if (!String.IsNullOrEmpty(taskItem.Mileage))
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

                if (!String.IsNullOrEmpty(taskItem.Owner))
                {
                    rdoTaskObj.Owner = taskItem.Owner;
                }

                // PercentComplete is copied only for 1 to 100. A value of 0 or above 100 is
                // dropped; for example, 150 leaves the target's percentage as it was.
                if (taskItem.PercentComplete > 0 && taskItem.PercentComplete <= 100)
                {
                    rdoTaskObj.PercentComplete = taskItem.PercentComplete;
                }

                if (taskItem.ReadReceiptRequested)
                {
                    rdoTaskObj.ReadReceiptRequested = taskItem.ReadReceiptRequested;
                }

                if (!String.IsNullOrEmpty(taskItem.ReceivedByName))
                {
                    rdoTaskObj.ReceivedByName = taskItem.ReceivedByName;
                }

                if (!String.IsNullOrEmpty(taskItem.ReceivedOnBehalfOfEntryID))
                {
                    rdoTaskObj.ReceivedOnBehalfOfEntryID = taskItem.ReceivedOnBehalfOfEntryID;
                }

                if (!String.IsNullOrEmpty(taskItem.ReceivedOnBehalfOfName))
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

                // Unlike the other booleans, ReminderSet is written in both states, so a target
                // that already had a reminder set is cleared when the source has none.
                if (taskItem.ReminderSet)
                {
                    rdoTaskObj.ReminderSet = true;
                }
                else
                {
                    rdoTaskObj.ReminderSet = false;
                }

                if (!String.IsNullOrEmpty(taskItem.ReminderSoundFile))
                {
                    rdoTaskObj.ReminderSoundFile = taskItem.ReminderSoundFile;
                }

                if (taskItem.ReminderTime != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
                {
                    rdoTaskObj.ReminderTime = taskItem.ReminderTime;
                }

                if (!String.IsNullOrEmpty(taskItem.Role))
                {
                    rdoTaskObj.Role = taskItem.Role;
                }

                if (!String.IsNullOrEmpty(taskItem.RTFBody))
                {
                    rdoTaskObj.RTFBody = taskItem.RTFBody;
                }

                if (!String.IsNullOrEmpty(taskItem.SchedulePlusPriority))
                {
                    rdoTaskObj.SchedulePlusPriority = taskItem.SchedulePlusPriority;
                }

                if (!String.IsNullOrEmpty(taskItem.SenderEmailAddress))
                {
                    rdoTaskObj.SenderEmailAddress = taskItem.SenderEmailAddress;
                }

                if (!String.IsNullOrEmpty(taskItem.SenderEmailType))
                {
                    rdoTaskObj.SenderEmailType = taskItem.SenderEmailType;
                }

                if (!String.IsNullOrEmpty(taskItem.SenderEntryID))
                {
                    rdoTaskObj.SenderEntryID = taskItem.SenderEntryID;
                }

                if (!String.IsNullOrEmpty(taskItem.SenderName))
                {
                    rdoTaskObj.SenderName = taskItem.SenderName;
                }

                // Sensitivity accepts 0 to 3, including 0.
                if (taskItem.Sensitivity >= 0 && taskItem.Sensitivity < 4)
                {
                    rdoTaskObj.Sensitivity = taskItem.Sensitivity;
                }

                if (taskItem.SentOn != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
                {
                    rdoTaskObj.SentOn = taskItem.SentOn;
                }

                if (!String.IsNullOrEmpty(taskItem.SentOnBehalfOfEmailAddress))
                {
                    rdoTaskObj.SentOnBehalfOfEmailAddress = taskItem.SentOnBehalfOfEmailAddress;
                }

                if (!String.IsNullOrEmpty(taskItem.SentOnBehalfOfEmailType))
                {
                    rdoTaskObj.SentOnBehalfOfEmailType = taskItem.SentOnBehalfOfEmailType;
                }

                if (!String.IsNullOrEmpty(taskItem.SentOnBehalfOfEntryID))
                {
                    rdoTaskObj.SentOnBehalfOfEntryID = taskItem.SentOnBehalfOfEntryID;
                }

                if (!String.IsNullOrEmpty(taskItem.SentOnBehalfOfName))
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

                if (taskItem.Status > 0)
                {
                    // Status is cast straight to rdoTaskStatus when positive, so the numeric codes
                    // of the two sides must match.
                    rdoTaskObj.Status = (rdoTaskStatus)taskItem.Status;
                }

                if (!String.IsNullOrEmpty(taskItem.StatusOnCompletionRecipients))
                {
                    rdoTaskObj.StatusOnCompletionRecipients = taskItem.StatusOnCompletionRecipients;
                }

                if (!String.IsNullOrEmpty(taskItem.StatusUpdateRecipients))
                {
                    rdoTaskObj.StatusUpdateRecipients = taskItem.StatusUpdateRecipients;
                }
                
                if (!String.IsNullOrEmpty(taskItem.Subject))
                {
                    rdoTaskObj.Subject = taskItem.Subject;
                }

                if (taskItem.TeamTask)
                {
                    rdoTaskObj.TeamTask = taskItem.TeamTask;
                }

                if (!String.IsNullOrEmpty(taskItem.To))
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

                if (!String.IsNullOrEmpty(taskItem.VotingOptions))
                {
                    rdoTaskObj.VotingOptions = taskItem.VotingOptions;
                }

                if (!String.IsNullOrEmpty(taskItem.VotingResponse))
                {
                    rdoTaskObj.VotingResponse = taskItem.VotingResponse;
                }

                // Flags is always written, even when zero, as a long under the numeric property
                // tag. It sits outside the per-property try blocks, so a failure here skips
                // everything below.
                rdoTaskObj.set_Fields(0x0E070003, (long)taskItem.Flags);

                // Each named property below has its own try block, so one that fails to write is
                // logged and the rest are still attempted.
                try
                {
                    if (taskItem.TaskAccepted)
                    {
                        rdoTaskObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062003-0000-0000-C000-000000000046}/8108000B", taskItem.TaskAccepted);
                    }
                }
                catch (Exception ex)
                {
                    m_objLogFile.Fatal(ex.Message);
                    m_objLogFile.Fatal(ex.StackTrace);
                }
                try
                {
                    if (taskItem.TaskResetReminder)
                    {
                        rdoTaskObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062003-0000-0000-C000-000000000046}/8107000B", taskItem.TaskResetReminder);
                    }
                }
                catch (Exception ex)
                {
                    m_objLogFile.Fatal(ex.Message);
                    m_objLogFile.Fatal(ex.StackTrace);
                }
                try
                {
                    if (taskItem.TaskDeadOccur)
                    {
                        rdoTaskObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062003-0000-0000-C000-000000000046}/8109000B", taskItem.TaskDeadOccur);
                    }
                }
                catch (Exception ex)
                {
                    m_objLogFile.Fatal(ex.Message);
                    m_objLogFile.Fatal(ex.StackTrace);
                }

                try
                {
                    // TaskHistory is written only when positive, as the integer value.
                    if (taskItem.TaskHistory > 0)
                    {
                        rdoTaskObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062003-0000-0000-C000-000000000046}/811A0003", taskItem.TaskHistory);
                    }
                }
                catch (Exception ex)
                {
                    m_objLogFile.Fatal(ex.Message);
                    m_objLogFile.Fatal(ex.StackTrace);
                }
                try
                {
                    // Recurrence is a string, written only when non-empty, and passed to
                    // set_Fields unchanged.
                    if (!String.IsNullOrEmpty(taskItem.Recurrence))
                    {
                        rdoTaskObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062003-0000-0000-C000-000000000046}/81160102", taskItem.Recurrence);
                    }
                }
                catch (Exception ex)
                {
                    m_objLogFile.Fatal(ex.Message);
                    m_objLogFile.Fatal(ex.StackTrace);
                }
                try
                {
                    if (taskItem.TaskFCreator)
                    {
                        rdoTaskObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062003-0000-0000-C000-000000000046}/811E000B", taskItem.TaskFCreator);
                    }
                }
                catch (Exception ex)
                {
                    m_objLogFile.Fatal(ex.Message);
                    m_objLogFile.Fatal(ex.StackTrace);
                }

                try
                {
                    // Contacts is written only when non-empty, as the single string held on the
                    // source item.
                    if (!String.IsNullOrEmpty(taskItem.Contacts))
                    {
                        rdoTaskObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/853A101F", taskItem.Contacts);
                    }
                }
                catch (Exception ex)
                {
                    m_objLogFile.Fatal(ex.Message);
                    m_objLogFile.Fatal(ex.StackTrace);
                }
            }
            catch (Exception ex)
            {
                // Catches anything outside the inner try blocks, such as a failing plain property
                // setter, and logs it. The properties not yet copied at that point stay unset.
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
            }

            // Always true, whether every property was copied or an exception cut the copy short.
            return true;
        }
    }
}
#endregion
