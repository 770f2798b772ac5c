/*
 * Copies an appointment item read from a store into a Redemption RDOAppointmentItem that the
 * caller supplies. The single method first marks the target as a meeting, then copies attachments,
 * plain properties and recipients, and finally writes appointment and task values through named
 * MAPI property strings in rdoAppObj.Fields. Most values are copied only when they differ from a
 * default, such as a non-empty string, a true flag, a number inside a range, or a date other than
 * 1/1/4500 midnight, so the target keeps its own value where the source has none. Failures are
 * written to m_objLogFile and swallowed at several levels, so the method returns false only for
 * null arguments and true otherwise, even when some values were not copied. The method saves the
 * attachments it adds but never saves rdoAppObj itself.
 */
#region Directives

using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Redemption;

#endregion

namespace PrinoVex.Recovery.Email
{
    public partial class PSTReader64Bit : PSTReaderManager
    {
        /// <summary>
        /// Mapping Appointment Item to RDOAppointment Item
        /// </summary>
        /// <param name="apptItem">Appointment Object</param>
        /// <param name="rdoAppObj">RDOAppointmentItem Object</param>
        /// <returns>Boolean to show success/failure</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool AppointmentItemToRDOAppt(AppointmentItem apptItem, ref RDOAppointmentItem rdoAppObj)
        {
            // A null source or target ends the mapping at once with false, the only false result;
            // every other path, including ones that log exceptions, reaches the return true at the
            // end.
            if (apptItem == null || rdoAppObj == null) return false;
            try
            {
                // Every target is marked as a meeting before anything else, whatever the source
                // item's own state.
                rdoAppObj.MeetingStatus = rdoMeetingStatus.olMeeting;
                // Copied only when positive; zero or a negative value leaves the target's value
                // untouched.
                if (apptItem._Reserved4 > 0) rdoAppObj._Reserved4 = apptItem._Reserved4;
                // Boolean flags here and further down are copied only when true, so a false source
                // never clears a true value already on the target.
                if (apptItem.AllDayEvent) rdoAppObj.AllDayEvent = apptItem.AllDayEvent;
                if (apptItem.AlternateRecipientAllowed) rdoAppObj.AlternateRecipientAllowed = apptItem.AlternateRecipientAllowed;
                // Attachments are copied one by one. result counts the non-embedded ones whose
                // content ID is referenced by the source HTML body, and after the loop it decides
                // whether the named boolean property is set.
                if (apptItem.Attachments != null && apptItem.Attachments.Count > 0)
                {
                    // rdoAttachment is shared across iterations and set back to null in each
                    // finally, so one attachment's COM object never carries into the next.
                    RDOAttachment rdoAttachment = null;
                    bool EmbedFlag = false;
                    int result = 0;
                    foreach (Attachment attach in apptItem.Attachments)
                    {
                        // Each attachment has its own try, so a failing attachment is logged and
                        // the loop moves on to the next one.
                        try
                        {
                            // A non-embedded attachment with no byte content has nothing to add
                            // and is skipped; it never counts toward result, so the property after
                            // the loop will not be set.
                            if (attach.IsEmbedded == false && attach.AsArray == null) continue;
                            // An embedded message is handed to MapToRDOEmbeddedAttachmentObject
                            // with the target boxed as object and rdoAttachment passed by ref, so
                            // whatever attachment that call assigns is released by the finally
                            // below. An embedded attachment whose EmbeddedMessage is null falls to
                            // the else branch and is added from AsArray instead.
                            if (attach.IsEmbedded == true && attach.EmbeddedMessage != null)
                            {
                                int iResult = 2;
                                object oRDOMail = (object)rdoAppObj;
                                MapToRDOEmbeddedAttachmentObject(iResult, ref oRDOMail, ref rdoAttachment, attach);
                            }
                            else
                            {
                                // The attachment is created from its bytes, type, position and
                                // display name, and the optional fields below are then reapplied
                                // only when present.
                                rdoAttachment = rdoAppObj.Attachments.Add(attach.AsArray, attach.Type, attach.Position, attach.DisplayName);
                                // EmbedFlag is reset for each added attachment so the state of the
                                // previous one does not carry over.
                                EmbedFlag = false;
                                if (!string.IsNullOrEmpty(attach.DisplayName)) rdoAttachment.DisplayName = attach.DisplayName;
                                if (!string.IsNullOrEmpty(attach.FileName)) rdoAttachment.FileName = attach.FileName;
                                if (!string.IsNullOrEmpty(attach.PathName)) rdoAttachment.PathName = attach.PathName;
                                if (attach.Position > 0) rdoAttachment.Position = attach.Position;
                                if (!string.IsNullOrEmpty(attach.ContentID))
                                {
                                    // The content ID is stored in attachment property 0x3712001E.
                                    // It counts as referenced when the source has no HTML body at
                                    // all, or when the HTML body contains the ID; for example, ID
                                    // img1 in a body containing cid:img1 sets EmbedFlag and adds
                                    // one to result.
                                    rdoAttachment.Fields[0x3712001E] = attach.ContentID;
                                    if (apptItem.HTMLBody == null || apptItem.HTMLBody != null && apptItem.HTMLBody.IndexOf(attach.ContentID) != -1)
                                    {
                                        EmbedFlag = true; result++;
                                    }
                                }
                                // Hidden is copied only for attachments judged referenced above; a
                                // hidden attachment without a referenced content ID stays visible
                                // on the target. Save commits the attachment before its COM
                                // reference is released in finally.
                                if (EmbedFlag && attach.Hidden) rdoAttachment.Hidden = attach.Hidden;
                                rdoAttachment.Save();
                            }
                        }
                        catch (Exception excep)
                        {
                            m_objLogFile.Fatal(excep.Message);
                            m_objLogFile.Fatal(excep.StackTrace);
                        }
                        finally
                        {
                            // The object is released only when it is a COM wrapper, and the
                            // variable is nulled afterwards so a released wrapper is never touched
                            // again.
                            if (rdoAttachment != null && Marshal.IsComObject(rdoAttachment))
                                Marshal.ReleaseComObject(rdoAttachment);
                            rdoAttachment = null;
                        }
                    }
                    try
                    {
                        // The property is set only when result equals the total count, that is
                        // every attachment was non-embedded, had a content ID and was referenced.
                        // With three attachments of which one is embedded, result reaches at most
                        // two and the property stays unset. A failure writing it is ignored.
                        if (result == apptItem.Attachments.Count) rdoAppObj.Fields["http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/8514000B"] = true;
                    }
                    catch (Exception) { }
                }
                if (apptItem.AutoForwarded) rdoAppObj.AutoForwarded = apptItem.AutoForwarded;
                // Strings here and below are copied only when non-empty, so an empty source string
                // never blanks the target.
                if (!string.IsNullOrEmpty(apptItem.BillingInformation)) rdoAppObj.BillingInformation = apptItem.BillingInformation;
                if (!string.IsNullOrEmpty(apptItem.Body)) rdoAppObj.Body = apptItem.Body;
                // BodyFormat is copied only for 1 to 3; 0 and anything from 4 up leave the
                // target's format as it is.
                if (apptItem.BodyFormat > 0 && apptItem.BodyFormat < 4) rdoAppObj.BodyFormat = apptItem.BodyFormat;
                // BusyStatus is copied only for 1 to 3 and cast to rdoBusyStatus, so a source
                // value of 0 or 4 is not copied.
                if (apptItem.BusyStatus > 0 && apptItem.BusyStatus < 4) rdoAppObj.BusyStatus = (rdoBusyStatus)apptItem.BusyStatus;
                if (!string.IsNullOrEmpty(apptItem.Categories)) rdoAppObj.Categories = apptItem.Categories;
                if (!string.IsNullOrEmpty(apptItem.Companies)) rdoAppObj.Companies = apptItem.Companies;
                if (apptItem.ConferenceServerAllowExternal) rdoAppObj.ConferenceServerAllowExternal = apptItem.ConferenceServerAllowExternal;
                if (!string.IsNullOrEmpty(apptItem.ConferenceServerPassword)) rdoAppObj.ConferenceServerPassword = apptItem.ConferenceServerPassword;
                if (!string.IsNullOrEmpty(apptItem.ConversationTopic)) rdoAppObj.ConversationTopic = apptItem.ConversationTopic;
                // A date equal to 1/1/4500 midnight is treated as unset and not copied; parsing
                // with the invariant culture keeps the comparison independent of the machine's
                // locale. The same test guards every date further down.
                if (apptItem.DeferredDeliveryTime != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture)) rdoAppObj.DeferredDeliveryTime = apptItem.DeferredDeliveryTime;
                if (apptItem.DeleteAfterSubmit) rdoAppObj.DeleteAfterSubmit = apptItem.DeleteAfterSubmit;
                if (apptItem.DownloadPictures) rdoAppObj.DownloadPictures = apptItem.DownloadPictures;
                if (apptItem.ExpiryTime != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture)) rdoAppObj.ExpiryTime = apptItem.ExpiryTime;
                if (apptItem.FlagDueBy != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture)) rdoAppObj.FlagDueBy = apptItem.FlagDueBy;
                // FlagIcon is copied only for 1 to 6.
                if (apptItem.FlagIcon > 0 && apptItem.FlagIcon <= 6) rdoAppObj.FlagIcon = apptItem.FlagIcon;
                if (!string.IsNullOrEmpty(apptItem.FlagRequest)) rdoAppObj.FlagRequest = apptItem.FlagRequest;
                if (apptItem.FlagStatus > 0) rdoAppObj.FlagStatus = apptItem.FlagStatus;
                if (apptItem.ForceUpdateToAllAttendees) rdoAppObj.ForceUpdateToAllAttendees = apptItem.ForceUpdateToAllAttendees;
                if (!string.IsNullOrEmpty(apptItem.GlobalAppointmentID)) rdoAppObj.GlobalAppointmentID = apptItem.GlobalAppointmentID;
                if (apptItem.HidePaperClip) rdoAppObj.HidePaperClip = apptItem.HidePaperClip;
                if (!string.IsNullOrEmpty(apptItem.HTMLBody)) rdoAppObj.HTMLBody = apptItem.HTMLBody;
                // Importance is copied for 0 to 2 inclusive, so unlike the ranges above a zero is
                // copied.
                if (apptItem.Importance >= 0 && apptItem.Importance <= 2) rdoAppObj.Importance = apptItem.Importance;
                if (apptItem.InternetCodepage > 0) rdoAppObj.InternetCodepage = apptItem.InternetCodepage;
                if (apptItem.IsOnlineMeeting) rdoAppObj.IsOnlineMeeting = apptItem.IsOnlineMeeting;
                if (!string.IsNullOrEmpty(apptItem.Location)) rdoAppObj.Location = apptItem.Location;
                if (!string.IsNullOrEmpty(apptItem.MeetingWorkspaceURL)) rdoAppObj.MeetingWorkspaceURL = apptItem.MeetingWorkspaceURL;
                // Both branches leave the target's MessageClass as IPM.Appointment: a source class
                // such as IPM.Appointment.Custom, or none at all, is replaced rather than copied.
                if (!string.IsNullOrEmpty(apptItem.MessageClass) && "IPM.Appointment" == apptItem.MessageClass) rdoAppObj.MessageClass = apptItem.MessageClass;
                else rdoAppObj.MessageClass = "IPM.Appointment";
                if (!string.IsNullOrEmpty(apptItem.Mileage)) rdoAppObj.Mileage = apptItem.Mileage;
                if (apptItem.NetMeetingAutoStart) rdoAppObj.NetMeetingAutoStart = apptItem.NetMeetingAutoStart;
                if (!string.IsNullOrEmpty(apptItem.NetMeetingDocPathName)) rdoAppObj.NetMeetingDocPathName = apptItem.NetMeetingDocPathName;
                if (!string.IsNullOrEmpty(apptItem.NetMeetingOrganizerAlias)) rdoAppObj.NetMeetingOrganizerAlias = apptItem.NetMeetingOrganizerAlias;
                if (!string.IsNullOrEmpty(apptItem.NetMeetingServer)) rdoAppObj.NetMeetingServer = apptItem.NetMeetingServer;
                if (!string.IsNullOrEmpty(apptItem.NetShowURL)) rdoAppObj.NetShowURL = apptItem.NetShowURL;
                if (apptItem.NoAging) rdoAppObj.NoAging = apptItem.NoAging;
                if (apptItem.OriginatorDeliveryReportRequested) rdoAppObj.OriginatorDeliveryReportRequested = apptItem.OriginatorDeliveryReportRequested;
                if (apptItem.ReadReceiptRequested) rdoAppObj.ReadReceiptRequested = apptItem.ReadReceiptRequested;
                if (!string.IsNullOrEmpty(apptItem.ReceivedByName)) rdoAppObj.ReceivedByName = apptItem.ReceivedByName;
                if (!string.IsNullOrEmpty(apptItem.ReceivedOnBehalfOfName)) rdoAppObj.ReceivedOnBehalfOfName = apptItem.ReceivedOnBehalfOfName;
                if (apptItem.ReceivedTime != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture)) rdoAppObj.ReceivedTime = apptItem.ReceivedTime;
                if (apptItem.RecipientReassignmentProhibited) rdoAppObj.RecipientReassignmentProhibited = apptItem.RecipientReassignmentProhibited;
                // All recipients are mapped inside one try, so a failure on any of them, such as a
                // flags string that long.Parse rejects, abandons the remaining recipients and
                // skips ResolveAll, without logging.
                if (apptItem.Recipients != null)
                {
                    try
                    {
                        int i = 0;
                        long type = 0;
                        long resultType = -1;
                        for (i = 0; i < apptItem.Recipients.Count; i++)
                        {
                            DistListEntry recipient = (DistListEntry)apptItem.Recipients[i];
                            type = long.Parse(recipient.flags);
                            // The new recipient is addressed at i + 1, treating the target's
                            // recipient collection as indexed from 1; this assumes the target had
                            // no recipients before the loop, so the (i + 1)th entry is the one
                            // just added.
                            rdoAppObj.Recipients.Add(recipient.Name);
                            rdoAppObj.Recipients[(i + 1)].Address = recipient.EmailID;

                            // Bit 2 of the parsed flags selects the branch: flags 3 or 6 take this
                            // branch, flags 1 or 4 take the other. Here the parsed flags are
                            // stored as they are, together with address, type and entry ID written
                            // unconditionally, and no attendee type is derived.
                            if ((type & (long)2) == (long)2)
                            {
                                rdoAppObj.Recipients[(i + 1)].Fields["http://schemas.microsoft.com/mapi/proptag/0x5FFD0003"] = type;
                                rdoAppObj.Recipients[(i + 1)].Fields["http://schemas.microsoft.com/mapi/proptag/0x3003001E"] = recipient.EmailID;
                                rdoAppObj.Recipients[(i + 1)].Fields["http://schemas.microsoft.com/mapi/proptag/0x3002001E"] = recipient.Type;
                                rdoAppObj.Recipients[(i + 1)].Fields["http://schemas.microsoft.com/mapi/proptag/0x5FF70102"] = recipient.EntryID;
                            }
                            else
                            {
                                // The attendee type is found by substring search of the name in
                                // the attendee strings, checked in the order required, optional,
                                // resources; a name contained in another name can match the wrong
                                // list. A recipient that matches no list keeps the type it was
                                // given when added.
                                resultType = -1;
                                if (apptItem.RequiredAttendees != null && apptItem.RequiredAttendees.IndexOf(recipient.Name) != -1) resultType = 1;
                                else if (apptItem.OptionalAttendees != null && apptItem.OptionalAttendees.IndexOf(recipient.Name) != -1) resultType = 2;
                                else if (apptItem.Resources != null && apptItem.Resources.IndexOf(recipient.Name) != -1) resultType = 3;
                                if (resultType != -1) rdoAppObj.Recipients[(i + 1)].Fields["http://schemas.microsoft.com/mapi/proptag/0x0C150003"] = resultType;
                                // Unlike the other branch, address, type and entry ID are each
                                // written only when not null.
                                if (recipient.EmailID != null) rdoAppObj.Recipients[(i + 1)].Fields["http://schemas.microsoft.com/mapi/proptag/0x3003001E"] = recipient.EmailID;
                                if (recipient.Type != null) rdoAppObj.Recipients[(i + 1)].Fields["http://schemas.microsoft.com/mapi/proptag/0x3002001E"] = recipient.Type;
                                if (recipient.EntryID != null) rdoAppObj.Recipients[(i + 1)].Fields["http://schemas.microsoft.com/mapi/proptag/0x5FF70102"] = recipient.EntryID;
                            }
                        }
                        // ResolveAll runs once, after all recipients are added, and only when the
                        // loop finished without throwing.
                        rdoAppObj.Recipients.ResolveAll(false);
                    }
                    catch (Exception) { }
                }
                // Reminder minutes are copied only when positive, so a zero-minute reminder is not
                // carried over.
                if (apptItem.ReminderMinutesBeforeStart > 0) rdoAppObj.ReminderMinutesBeforeStart = apptItem.ReminderMinutesBeforeStart;
                if (apptItem.ReminderOverrideDefault) rdoAppObj.ReminderOverrideDefault = apptItem.ReminderOverrideDefault;
                if (apptItem.ReminderPlaySound) rdoAppObj.ReminderPlaySound = apptItem.ReminderPlaySound;
                // ReminderSet is always written, so a false source clears a reminder the target
                // had, unlike the true-only flags above.
                if (apptItem.ReminderSet) rdoAppObj.ReminderSet = true; else rdoAppObj.ReminderSet = false;
                if (!string.IsNullOrEmpty(apptItem.ReminderSoundFile)) rdoAppObj.ReminderSoundFile = apptItem.ReminderSoundFile;
                if (apptItem.ReminderTime != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture)) rdoAppObj.ReminderTime = apptItem.ReminderTime;
                if (apptItem.ReplyTime != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture)) rdoAppObj.ReplyTime = apptItem.ReplyTime;
                if (apptItem.ResponseRequested) rdoAppObj.ResponseRequested = apptItem.ResponseRequested;
                if (!string.IsNullOrEmpty(apptItem.RTFBody)) rdoAppObj.RTFBody = apptItem.RTFBody;
                if (apptItem.SendAsICal) rdoAppObj.SendAsICal = apptItem.SendAsICal;
                if (!string.IsNullOrEmpty(apptItem.SenderEmailAddress)) rdoAppObj.SenderEmailAddress = apptItem.SenderEmailAddress;
                if (!string.IsNullOrEmpty(apptItem.SenderEmailType)) rdoAppObj.SenderEmailType = apptItem.SenderEmailType;
                if (!string.IsNullOrEmpty(apptItem.SenderEntryID)) rdoAppObj.SenderEntryID = apptItem.SenderEntryID;
                if (!string.IsNullOrEmpty(apptItem.SenderName)) rdoAppObj.SenderName = apptItem.SenderName;
                // Sensitivity is copied for 0 to 3 inclusive.
                if (apptItem.Sensitivity >= 0 && apptItem.Sensitivity < 4) rdoAppObj.Sensitivity = apptItem.Sensitivity;
                if (apptItem.SentOn != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture)) rdoAppObj.SentOn = apptItem.SentOn;
                if (!string.IsNullOrEmpty(apptItem.SentOnBehalfOfEmailAddress)) rdoAppObj.SentOnBehalfOfEmailAddress = apptItem.SentOnBehalfOfEmailAddress;
                if (!string.IsNullOrEmpty(apptItem.SentOnBehalfOfEmailType)) rdoAppObj.SentOnBehalfOfEmailType = apptItem.SentOnBehalfOfEmailType;
                if (!string.IsNullOrEmpty(apptItem.SentOnBehalfOfEntryID)) rdoAppObj.SentOnBehalfOfEntryID = apptItem.SentOnBehalfOfEntryID;
                if (!string.IsNullOrEmpty(apptItem.SentOnBehalfOfName)) rdoAppObj.SentOnBehalfOfName = apptItem.SentOnBehalfOfName;
                // Duration is copied only when positive; Start and End follow under the usual date
                // test.
                if (apptItem.Duration > 0) rdoAppObj.Duration = apptItem.Duration;
                if (apptItem.Start != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture)) rdoAppObj.Start = apptItem.Start;
                if (apptItem.End != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture)) rdoAppObj.End = apptItem.End;
                if (!string.IsNullOrEmpty(apptItem.Subject)) rdoAppObj.Subject = apptItem.Subject;
                // UnRead is always copied, so the target's read state follows the source in both
                // directions.
                rdoAppObj.UnRead = apptItem.UnRead;
                if (!string.IsNullOrEmpty(apptItem.VotingOptions)) rdoAppObj.VotingOptions = apptItem.VotingOptions;
                if (!string.IsNullOrEmpty(apptItem.VotingResponse)) rdoAppObj.VotingResponse = apptItem.VotingResponse;
                // Flags is always written to property 0x0E070003 as a long, even when it is zero.
                rdoAppObj.Fields[0x0E070003] = (long)apptItem.Flags;

                #region Appointment kind of message properties

                // Each named-property write below sits in its own try, so a value the store
                // rejects is logged and the remaining properties are still attempted.
                try
                {
                    if (apptItem.MeetingRequestWasSent) rdoAppObj.Fields["http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/8229000B"] = apptItem.MeetingRequestWasSent;
                }
                catch (Exception excep)
                {
                    m_objLogFile.Fatal(excep.Message);
                    m_objLogFile.Fatal(excep.StackTrace);
                }

                try
                {
                    // ApptColor is written only for 1 to 10.
                    if (apptItem.ApptColor > 0 && apptItem.ApptColor <= 10) rdoAppObj.Fields["http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/82140003"] = apptItem.ApptColor;
                }
                catch (Exception excep)
                {
                    m_objLogFile.Fatal(excep.Message);
                    m_objLogFile.Fatal(excep.StackTrace);
                }

                try
                {
                    // IntendedBusyStatus is written for 1 to 4, a range one wider than the
                    // BusyStatus check above.
                    if (apptItem.IntendedBusyStatus > 0 && apptItem.IntendedBusyStatus <= 4) rdoAppObj.Fields["http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/82240003"] = apptItem.IntendedBusyStatus;
                }
                catch (Exception excep)
                {
                    m_objLogFile.Fatal(excep.Message);
                    m_objLogFile.Fatal(excep.StackTrace);
                }

                try
                {
                    // Counter-proposal duration and the auxiliary flags below are written only
                    // when positive.
                    if (apptItem.ApptCounterProposalDuration > 0) rdoAppObj.Fields["http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/82560003"] = apptItem.ApptCounterProposalDuration;
                }
                catch (Exception excep)
                {
                    m_objLogFile.Fatal(excep.Message);
                    m_objLogFile.Fatal(excep.StackTrace);
                }

                try
                {
                    if (apptItem.ApptAuxFlags > 0) rdoAppObj.Fields["http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/82070003"] = apptItem.ApptAuxFlags;
                }
                catch (Exception excep)
                {
                    m_objLogFile.Fatal(excep.Message);
                    m_objLogFile.Fatal(excep.StackTrace);
                }

                try
                {
                    if (apptItem.ApptCounterProposal) rdoAppObj.Fields["http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/8257000B"] = apptItem.ApptCounterProposal;
                }
                catch (Exception excep)
                {
                    m_objLogFile.Fatal(excep.Message);
                    m_objLogFile.Fatal(excep.StackTrace);
                }

                try
                {
                    // Unlike its neighbours, a failure writing ApptProposalNum is ignored without
                    // logging.
                    if (apptItem.ApptProposalNum > 0) rdoAppObj.Fields["http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/82590003"] = apptItem.ApptProposalNum;
                }
                catch (Exception)
                {
                }

                try
                {
                    // The value written is the negation, so the property becomes true only when
                    // the source forbids new time proposals; when they are allowed nothing is
                    // written.
                    if (!apptItem.AllowNewTimeProposal) rdoAppObj.Fields["http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/825A000B"] = !apptItem.AllowNewTimeProposal;
                }
                catch (Exception excep)
                {
                    m_objLogFile.Fatal(excep.Message);
                    m_objLogFile.Fatal(excep.StackTrace);
                }

                try
                {
                    // The recurrence flag, type, pattern, state and time zone are each written
                    // only when true, positive or non-empty respectively.
                    if (apptItem.IsRecurring) rdoAppObj.Fields["http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/8223000B"] = apptItem.IsRecurring;
                }
                catch (Exception excep)
                {
                    m_objLogFile.Fatal(excep.Message);
                    m_objLogFile.Fatal(excep.StackTrace);
                }

                try
                {
                    if (apptItem.RecurrenceType > 0) rdoAppObj.Fields["http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/82310003"] = apptItem.RecurrenceType;
                }
                catch (Exception excep)
                {
                    m_objLogFile.Fatal(excep.Message);
                    m_objLogFile.Fatal(excep.StackTrace);
                }

                try
                {
                    if (!string.IsNullOrEmpty(apptItem.RecurrencePattern)) rdoAppObj.Fields["http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/8232001F"] = apptItem.RecurrencePattern;
                }
                catch (Exception excep)
                {
                    m_objLogFile.Fatal(excep.Message);
                    m_objLogFile.Fatal(excep.StackTrace);
                }

                try
                {
                    if (!string.IsNullOrEmpty(apptItem.RecurrenceState)) rdoAppObj.Fields["http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/82160102"] = apptItem.RecurrenceState;
                }
                catch (Exception excep)
                {
                    m_objLogFile.Fatal(excep.Message);
                    m_objLogFile.Fatal(excep.StackTrace);
                }

                try
                {
                    if (!string.IsNullOrEmpty(apptItem.TimeZone)) rdoAppObj.Fields["http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/8234001F"] = apptItem.TimeZone;
                }
                catch (Exception excep)
                {
                    m_objLogFile.Fatal(excep.Message);
                    m_objLogFile.Fatal(excep.StackTrace);
                }

                try
                {
                    // ClipStart and ClipEnd use the same 1/1/4500 date test as the plain date
                    // properties.
                    if (apptItem.ClipStart != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture)) rdoAppObj.Fields["http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/82350040"] = apptItem.ClipStart;
                }
                catch (Exception excep)
                {
                    m_objLogFile.Fatal(excep.Message);
                    m_objLogFile.Fatal(excep.StackTrace);
                }

                try
                {
                    if (apptItem.ClipEnd != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture)) rdoAppObj.Fields["http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/82360040"] = apptItem.ClipEnd;
                }
                catch (Exception excep)
                {
                    m_objLogFile.Fatal(excep.Message);
                    m_objLogFile.Fatal(excep.StackTrace);
                }

                try
                {
                    // AutoStartWhen is written only when positive.
                    if (apptItem.AutoStartWhen > 0) rdoAppObj.Fields["http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/82450003"] = apptItem.AutoStartWhen;
                }
                catch (Exception excep)
                {
                    m_objLogFile.Fatal(excep.Message);
                    m_objLogFile.Fatal(excep.StackTrace);
                }

                #endregion

                #region Task Kind of PropertySet

                // These values use a second property set GUID, the same one used for the
                // attachment property after the attachment loop.
                try
                {
                    if (apptItem.CommonStart != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture)) rdoAppObj.Fields["http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/85160040"] = apptItem.CommonStart;
                }
                catch (Exception excep)
                {
                    m_objLogFile.Fatal(excep.Message);
                    m_objLogFile.Fatal(excep.StackTrace);
                }

                try
                {
                    if (apptItem.CommonEnd != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture)) rdoAppObj.Fields["http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/85170040"] = apptItem.CommonEnd;
                }
                catch (Exception excep)
                {
                    m_objLogFile.Fatal(excep.Message);
                    m_objLogFile.Fatal(excep.StackTrace);
                }

                try
                {
                    // TaskMode is written only when positive.
                    if (apptItem.TaskMode > 0) rdoAppObj.Fields["http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/85180003"] = apptItem.TaskMode;
                }
                catch (Exception excep)
                {
                    m_objLogFile.Fatal(excep.Message);
                    m_objLogFile.Fatal(excep.StackTrace);
                }

                try
                {
                    // Contacts is written only when non-empty.
                    if (!string.IsNullOrEmpty(apptItem.Contacts)) rdoAppObj.Fields["http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/853A101F"] = apptItem.Contacts;
                }
                catch (Exception excep)
                {
                    m_objLogFile.Fatal(excep.Message);
                    m_objLogFile.Fatal(excep.StackTrace);
                }
                #endregion
            }
            catch (Exception excep)
            {
                // An exception outside the inner try blocks stops all remaining copies, leaving
                // the target partly filled, and is only logged; the method still returns true.
                m_objLogFile.Fatal(excep.Message);
                m_objLogFile.Fatal(excep.StackTrace);
            }
            // true reports only that both arguments were non-null, not that every property was
            // copied.
            return true;
        }
    }
}
