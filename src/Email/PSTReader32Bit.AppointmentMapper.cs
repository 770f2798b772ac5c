/*
 * Copies the fields of an AppointmentItem onto a Redemption RDOAppointmentItem that the caller
 * supplies, and reports false only when either object is null. It first forces the meeting status,
 * then copies attachments one by one, saving and releasing each new RDOAttachment. Next it copies
 * scalar properties, each guarded by a sentinel date, a range check or a non-empty test. It then
 * adds recipients, sets their types from the attendee lists and resolves them, and last writes
 * extended named properties through set_Fields, each in its own try. Attachment failures go to the
 * m_objLogFile logger; the appointment itself is never saved here.
 */
namespace PrinoVex.Recovery.Email
{
    using System;
    using System.Linq;
    using Redemption;
    using System.Runtime.InteropServices;
    using log4net;

    public partial class PSTReader32Bit : PSTReaderManager
    {
        /// <summary>
        /// It will map AppointmentItem object to RDOAppointmentItem object
        /// ref object of RDOAppointmentItem
        /// object of AppointmentItem
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool AppointmentItemToRDOAppt(AppointmentItem apptItem, ref RDOAppointmentItem rdoAppObj)
        {
            // With a null source or target the method returns false at once and writes nothing, so
            // callers can tell this case apart from a mapping that ran.
            if ((apptItem == null) || (rdoAppObj == null))
            {
                return false;
            }
            // Every mapped item becomes a meeting, whatever the source held, because this is set
            // before any source field is read.
            rdoAppObj.MeetingStatus = rdoMeetingStatus.olMeeting;
            // _Reserved4 is copied only when positive, so zero or a negative value leaves the
            // target's own value in place.
            if(apptItem._Reserved4 > 0)
            {
                rdoAppObj._Reserved4 = apptItem._Reserved4;
            }
            // Like most boolean properties below, this is copied only when true; a false source
            // leaves whatever the target already held rather than writing false.
            if (apptItem.AllDayEvent == true)
            {
                rdoAppObj.AllDayEvent = apptItem.AllDayEvent;
            }

            if (apptItem.AlternateRecipientAllowed == true)
            {
                rdoAppObj.AlternateRecipientAllowed = apptItem.AlternateRecipientAllowed;
            }
            // Attachment mapping runs only when the source has at least one attachment, so the
            // inline-only flag further down is never set for an item with none.
            if (apptItem.Attachments != null && apptItem.Attachments.Count > 0)
            {
                // Declared outside the loop so the finally block can release whichever COM object
                // the current pass created.
                RDOAttachment att = null;
                bool inlineAtt = false;
                // Counts attachments whose content id ties them to the HTML body; it is compared
                // with the total once the loop ends.
                int inlineAttachmnetCount = 0;

                // Each attachment has its own try, so one failure is logged and the loop moves on
                // to the next attachment.
                foreach (Attachment t in apptItem.Attachments)
                {
                    try
                    {
                        // A non-embedded attachment with no byte data is skipped and neither added
                        // nor counted.
                        if (!t.IsEmbedded)
                        {
                            if (t.AsArray == null)
                                continue;
                        }
                        // An embedded attachment whose EmbeddedMessage is null is not skipped; it
                        // falls through and is added as a plain attachment from AsArray.
                        if (t.IsEmbedded)
                        {
                            if (t.EmbeddedMessage != null)
                            {
                                int code = 2;
                                object data = rdoAppObj;
                                // The target is boxed as object and passed with code 2 together
                                // with att by reference, so whatever attachment that call leaves
                                // in att is still released by the finally block.
                                MapToRDOEmbeddedAttachmentObject(code, ref data, ref att, t);
                                continue;
                            }
                        }
                        // Add receives the byte array, type, position and display name; the
                        // properties set below overwrite some of these only when the source has a
                        // value.
                        att = (RDOAttachment)rdoAppObj.Attachments.Add((object)t.AsArray, (object)t.Type, (object)t.Position, (object)t.DisplayName);
                        // Reset on every added attachment so a previous attachment's inline state
                        // cannot carry over into this one.
                        inlineAtt = false;

                        // Empty or null names are not copied, so the names given by Add remain.
                        if (!string.IsNullOrEmpty(t.DisplayName))
                        {
                            att.DisplayName = t.DisplayName;
                        }
                        if (!string.IsNullOrEmpty(t.FileName))
                        {
                            att.FileName = t.FileName;
                        }
                        if (!string.IsNullOrEmpty(t.PathName))
                        {
                            att.PathName = t.PathName;
                        }

                        // A position of zero or less is not copied.
                        if (t.Position > 0)
                        {
                            att.Position = t.Position;
                        }
                        if (!string.IsNullOrEmpty(t.ContentID))
                        {
                            // The content id is stored under a numeric property tag, which is how
                            // an HTML body can refer to this attachment.
                            att.set_Fields((object)923926558, (object)t.ContentID);

                            // With no HTML body the attachment counts as inline; otherwise it
                            // counts only if the content id text occurs in the HTML. For example,
                            // content id "img1" and HTML holding "cid:img1" give a match, and the
                            // count goes up by one.
                            if (apptItem.HTMLBody == null || (apptItem.HTMLBody != null && apptItem.HTMLBody.IndexOf(t.ContentID) != -1))
                            {
                                inlineAtt = true;
                                ++inlineAttachmnetCount;
                            }
                        }
                        // The hidden flag is copied only for inline attachments and only when
                        // true; a hidden attachment that is not inline stays visible.
                        if (inlineAtt && t.Hidden == true)
                        {
                            att.Hidden = t.Hidden;
                        }
                        // Each attachment is saved on its own before it is released; without this
                        // the properties set above would not be stored.
                        att.Save();
                    }
                    catch (Exception ex)
                    {
                        // Message and stack trace are logged at Fatal level, but the exception is
                        // not rethrown, so the appointment mapping goes on.
                        m_objLogFile.Fatal(ex.Message);
                        m_objLogFile.Fatal(ex.StackTrace);
                    }
                    finally
                    {
                        // Releasing in finally frees the COM reference on success, on skip and on
                        // failure alike, so no attachment handle is held across passes.
                        if (att != null && Marshal.IsComObject(att))
                        {
                            Marshal.ReleaseComObject(att);
                        }
                        att = null;
                    }
                }
                try
                {
                    // The flag is written only when every attachment counted as inline. Skipped or
                    // embedded attachments are never counted, so one such attachment among three
                    // leaves the count at most 2 and the flag unset.
                    if (inlineAttachmnetCount == apptItem.Attachments.Count)
                    {
                        // Convert.ToBoolean("true") yields true; any exception from this write is
                        // caught and dropped.
                        rdoAppObj.set_Fields((object)"http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/8514000B", (object)Convert.ToBoolean("true"));
                    }
                }
                catch (Exception ex)
                {
                }
            }
            if (apptItem.AutoForwarded == true)
            {
                rdoAppObj.AutoForwarded = apptItem.AutoForwarded;
            }
            if (!string.IsNullOrEmpty(apptItem.BillingInformation))
            {
                rdoAppObj.BillingInformation = apptItem.BillingInformation;
            }
            if (!string.IsNullOrEmpty(apptItem.Body))
            {
                rdoAppObj.Body = apptItem.Body;
            }
            // Only BodyFormat values 1 to 3 are copied; 0 or anything above 3 leaves the target's
            // format unchanged.
            if (apptItem.BodyFormat > 0 && apptItem.BodyFormat < 4)
            {
                rdoAppObj.BodyFormat = apptItem.BodyFormat;
            }
            // Only 1 to 3 pass, so a busy status of 0 is never copied, and the value is cast
            // straight to rdoBusyStatus.
            if (apptItem.BusyStatus > 0 && apptItem.BusyStatus < 4)
            {
                rdoAppObj.BusyStatus = (rdoBusyStatus)(apptItem.BusyStatus);
            }
            if (!string.IsNullOrEmpty(apptItem.Categories))
            {
                rdoAppObj.Categories = apptItem.Categories;
            }
            if (!string.IsNullOrEmpty(apptItem.Companies))
            {
                rdoAppObj.Companies = apptItem.Companies;
            }
            if (apptItem.ConferenceServerAllowExternal == true)
            {
                rdoAppObj.ConferenceServerAllowExternal = apptItem.ConferenceServerAllowExternal;
            }
            if (!string.IsNullOrEmpty(apptItem.ConferenceServerPassword))
            {
                rdoAppObj.ConferenceServerPassword = apptItem.ConferenceServerPassword;
            }
            if (!string.IsNullOrEmpty(apptItem.ConversationTopic))
            {
                rdoAppObj.ConversationTopic = apptItem.ConversationTopic;
            }
            // The date 1/1/4500 marks an unset date throughout this method; only dates different
            // from it are copied. DateTime.Parse reads the string with the invariant culture.
            if (apptItem.DeferredDeliveryTime != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
            {
                // The same sentinel comparison guards every date copy and date field write in this
                // method.
                rdoAppObj.DeferredDeliveryTime = apptItem.DeferredDeliveryTime;
            }
            if (apptItem.DeleteAfterSubmit == true)
            {
                rdoAppObj.DeleteAfterSubmit = apptItem.DeleteAfterSubmit;
            }
            if (apptItem.DownloadPictures == true)
            {
                rdoAppObj.DownloadPictures = apptItem.DownloadPictures;
            }
            if (apptItem.ExpiryTime != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
            {
                rdoAppObj.ExpiryTime = apptItem.ExpiryTime;
            }
            if (apptItem.FlagDueBy != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
            {
                rdoAppObj.FlagDueBy = apptItem.FlagDueBy;
            }
            // Flag icons 1 to 6 are copied; 0 and larger values are ignored.
            if (apptItem.FlagIcon > 0 && apptItem.FlagIcon <= 6)
            {
                rdoAppObj.FlagIcon = apptItem.FlagIcon;
            }
            if (!string.IsNullOrEmpty(apptItem.FlagRequest))
            {
                rdoAppObj.FlagRequest = apptItem.FlagRequest;
            }
            if (apptItem.FlagStatus > 0)
            {
                rdoAppObj.FlagStatus = apptItem.FlagStatus;
            }
            if (apptItem.ForceUpdateToAllAttendees == true)
            {
                rdoAppObj.ForceUpdateToAllAttendees = apptItem.ForceUpdateToAllAttendees;
            }
            if (!string.IsNullOrEmpty(apptItem.GlobalAppointmentID))
            {
                rdoAppObj.GlobalAppointmentID = apptItem.GlobalAppointmentID;
            }
            if (apptItem.HidePaperClip == true)
            {
                rdoAppObj.HidePaperClip = apptItem.HidePaperClip;
            }
            if (!string.IsNullOrEmpty(apptItem.HTMLBody))
            {
                rdoAppObj.HTMLBody = apptItem.HTMLBody;
            }
            // Unlike the checks above, zero is accepted here, so the range is 0 to 2.
            if (apptItem.Importance >= 0 && apptItem.Importance <= 2)
            {
                rdoAppObj.Importance = apptItem.Importance;
            }
            // A codepage of zero or less is not copied.
            if (apptItem.InternetCodepage > 0)
            {
                rdoAppObj.InternetCodepage = apptItem.InternetCodepage;
            }
            if (apptItem.IsOnlineMeeting == true)
            {
                rdoAppObj.IsOnlineMeeting = apptItem.IsOnlineMeeting;
            }
            if (!string.IsNullOrEmpty(apptItem.Location))
            {
                rdoAppObj.Location = apptItem.Location;
            }
            if (!string.IsNullOrEmpty(apptItem.MeetingWorkspaceURL))
            {
                rdoAppObj.MeetingWorkspaceURL = apptItem.MeetingWorkspaceURL;
            }
            // The target's message class always ends up as "IPM.Appointment": a matching source
            // value is copied, and any other or empty value is replaced by the same constant.
            if (!string.IsNullOrEmpty(apptItem.MessageClass) && "IPM.Appointment" == apptItem.MessageClass)
            {
                rdoAppObj.MessageClass = apptItem.MessageClass;
            }
            else
            {
                rdoAppObj.MessageClass = "IPM.Appointment";
            }
            if (!string.IsNullOrEmpty(apptItem.Mileage))
            {
                rdoAppObj.Mileage = apptItem.Mileage;
            }
            if (apptItem.NetMeetingAutoStart == true)
            {
                rdoAppObj.NetMeetingAutoStart = apptItem.NetMeetingAutoStart;
            }
            if (!string.IsNullOrEmpty(apptItem.NetMeetingDocPathName))
            {
                rdoAppObj.NetMeetingDocPathName = apptItem.NetMeetingDocPathName;
            }
            if (!string.IsNullOrEmpty(apptItem.NetMeetingOrganizerAlias))
            {
                rdoAppObj.NetMeetingOrganizerAlias = apptItem.NetMeetingOrganizerAlias;
            }
            if (!string.IsNullOrEmpty(apptItem.NetMeetingServer))
            {
                rdoAppObj.NetMeetingServer = apptItem.NetMeetingServer;
            }
            if (!string.IsNullOrEmpty(apptItem.NetShowURL))
            {
                rdoAppObj.NetShowURL = apptItem.NetShowURL;
            }
            if (apptItem.NoAging == true)
            {
                rdoAppObj.NoAging = apptItem.NoAging;
            }
            if (apptItem.OriginatorDeliveryReportRequested == true)
            {
                rdoAppObj.OriginatorDeliveryReportRequested = apptItem.OriginatorDeliveryReportRequested;
            }
            if (apptItem.ReadReceiptRequested == true)
            {
                rdoAppObj.ReadReceiptRequested = apptItem.ReadReceiptRequested;
            }
            if (!string.IsNullOrEmpty(apptItem.ReceivedByName))
            {
                rdoAppObj.ReceivedByName = apptItem.ReceivedByName;
            }
            if (!string.IsNullOrEmpty(apptItem.ReceivedOnBehalfOfName))
            {
                rdoAppObj.ReceivedOnBehalfOfName = apptItem.ReceivedOnBehalfOfName;
            }
            if (apptItem.ReceivedTime != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
            {
                rdoAppObj.ReceivedTime = apptItem.ReceivedTime;
            }
            if (apptItem.RecipientReassignmentProhibited == true)
            {
                rdoAppObj.RecipientReassignmentProhibited = apptItem.RecipientReassignmentProhibited;
            }
            // One try covers the whole recipient loop, so the first failure, such as an unparsable
            // flags string, stops all remaining recipients and also skips ResolveAll.
            try
            {
                if (apptItem.Recipients != null)
                {
                    // recipientType uses -1 to mean that no attendee list matched.
                    long lFlags = 0, recipientType = -1;

                    DistListEntry dlEntry;
                    for (int iCount = 0; iCount < apptItem.Recipients.Count; iCount++)
                    {
                        // Every entry in the source Recipients is cast to DistListEntry; an entry
                        // of another type throws and ends the recipient mapping.
                        dlEntry = (DistListEntry)apptItem.Recipients[iCount];
                        // flags is text; long.Parse throws on null or non-numeric input, which
                        // lands in the catch below.
                        lFlags = long.Parse(dlEntry.flags);

                        // The new recipient is then reached as iCount + 1, so the Recipients
                        // collection is treated as one-based and as holding no recipients before
                        // this loop.
                        rdoAppObj.Recipients.Add(dlEntry.Name);
                        rdoAppObj.Recipients[iCount + 1].Address = dlEntry.EmailID;

                        // Bit value 2 picks the branch. For example, flags "3" gives 3 & 2 = 2, so
                        // the flags, address, type and entry id are written as they are, without
                        // null checks; flags "1" gives 0 and goes to the else branch.
                        if ((lFlags & 2L) == 2L)
                        {
                            rdoAppObj.Recipients[iCount + 1].set_Fields("http://schemas.microsoft.com/mapi/proptag/0x5FFD0003", (object)lFlags);
                            rdoAppObj.Recipients[iCount + 1].set_Fields("http://schemas.microsoft.com/mapi/proptag/0x3003001E", (object)dlEntry.EmailID);
                            rdoAppObj.Recipients[iCount + 1].set_Fields("http://schemas.microsoft.com/mapi/proptag/0x3002001E", (object)dlEntry.Type);
                            rdoAppObj.Recipients[iCount + 1].set_Fields("http://schemas.microsoft.com/mapi/proptag/0x5FF70102", (object)dlEntry.EntryID);
                        }
                        else
                        {
                            // Reset on each recipient so an earlier match does not carry over.
                            recipientType = -1;
                            // Matching is a substring search on the attendee text, checked in the
                            // order required, optional, resources: a name "Ann" inside "Anna Lee;
                            // Bob" in RequiredAttendees gives type 1 even if an optional list also
                            // holds it.
                            if (apptItem.RequiredAttendees != null && apptItem.RequiredAttendees.IndexOf(dlEntry.Name) != -1)
                            {
                                recipientType = 1L;
                            }
                            else if (apptItem.OptionalAttendees != null && apptItem.OptionalAttendees.IndexOf(dlEntry.Name) != -1)
                            {
                                recipientType = 2L;
                            }
                            else if (apptItem.Resources != null && apptItem.Resources.IndexOf(dlEntry.Name) != -1)
                            {
                                recipientType = 3L;
                            }

                            // A recipient that matches no attendee list keeps the type it was
                            // given when added.
                            if (recipientType != -1)
                                rdoAppObj.Recipients[iCount + 1].set_Fields(
                                    "http://schemas.microsoft.com/mapi/proptag/0x0C150003", (object)recipientType);

                            // In this branch each of the three values is written only when not
                            // null, unlike the bit-2 branch above.
                            if (dlEntry.EmailID != null)
                            {
                                rdoAppObj.Recipients[iCount + 1].set_Fields("http://schemas.microsoft.com/mapi/proptag/0x3003001E", (object)dlEntry.EmailID);
                            }
                            if (dlEntry.Type != null)
                            {
                                rdoAppObj.Recipients[iCount + 1].set_Fields("http://schemas.microsoft.com/mapi/proptag/0x3002001E", (object)dlEntry.Type);
                            }
                            if (dlEntry.EntryID != null)
                            {
                                rdoAppObj.Recipients[iCount + 1].set_Fields("http://schemas.microsoft.com/mapi/proptag/0x5FF70102", (object)dlEntry.EntryID);
                            }
                        }
                    }
                    // Resolution runs once, after every recipient has been added and given its
                    // fields.
                    rdoAppObj.Recipients.ResolveAll(false);
                }
            }
            catch (Exception ex)
            {
            }
            // Only a positive lead time is copied, so zero minutes before start is never written.
            if (apptItem.ReminderMinutesBeforeStart > 0)
            {
                rdoAppObj.ReminderMinutesBeforeStart = apptItem.ReminderMinutesBeforeStart;
            }
            if (apptItem.ReminderOverrideDefault == true)
            {
                rdoAppObj.ReminderOverrideDefault = apptItem.ReminderOverrideDefault;
            }
            if (apptItem.ReminderPlaySound == true)
            {
                rdoAppObj.ReminderPlaySound = apptItem.ReminderPlaySound;
            }
            // ReminderSet is always written, true or false, unlike the other booleans, which copy
            // only true.
            if (apptItem.ReminderSet)
            {
                rdoAppObj.ReminderSet = true;
            }
            else
            {
                rdoAppObj.ReminderSet = false;
            }
            if (!string.IsNullOrEmpty(apptItem.ReminderSoundFile))
            {
                rdoAppObj.ReminderSoundFile = apptItem.ReminderSoundFile;
            }
            if (apptItem.ReminderTime != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
            {
                rdoAppObj.ReminderTime = apptItem.ReminderTime;
            }
            if (apptItem.ReplyTime != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
            {
                rdoAppObj.ReplyTime = apptItem.ReplyTime;
            }
            if (apptItem.ResponseRequested == true)
            {
                rdoAppObj.ResponseRequested = apptItem.ResponseRequested;
            }
            if (!string.IsNullOrEmpty(apptItem.RTFBody))
            {
                rdoAppObj.RTFBody = apptItem.RTFBody;
            }
            if (apptItem.SendAsICal == true)
            {
                rdoAppObj.SendAsICal = apptItem.SendAsICal;
            }
            if (!string.IsNullOrEmpty(apptItem.SenderEmailAddress))
            {
                rdoAppObj.SenderEmailAddress = apptItem.SenderEmailAddress;
            }
            if (!string.IsNullOrEmpty(apptItem.SenderEmailType))
            {
                rdoAppObj.SenderEmailType = apptItem.SenderEmailType;
            }
            if (!string.IsNullOrEmpty(apptItem.SenderEntryID))
            {
                rdoAppObj.SenderEntryID = apptItem.SenderEntryID;
            }
            if (!string.IsNullOrEmpty(apptItem.SenderName))
            {
                rdoAppObj.SenderName = apptItem.SenderName;
            }
            // Sensitivity 0 to 3 is accepted, zero included.
            if (apptItem.Sensitivity >= 0 && apptItem.Sensitivity < 4)
            {
                rdoAppObj.Sensitivity = apptItem.Sensitivity;
            }
            if (apptItem.SentOn != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
            {
                rdoAppObj.SentOn = apptItem.SentOn;
            }
            if (!string.IsNullOrEmpty(apptItem.SentOnBehalfOfEmailAddress))
            {
                rdoAppObj.SentOnBehalfOfEmailAddress = apptItem.SentOnBehalfOfEmailAddress;
            }
            if (!string.IsNullOrEmpty(apptItem.SentOnBehalfOfEmailType))
            {
                rdoAppObj.SentOnBehalfOfEmailType = apptItem.SentOnBehalfOfEmailType;
            }
            if (!string.IsNullOrEmpty(apptItem.SentOnBehalfOfEntryID))
            {
                rdoAppObj.SentOnBehalfOfEntryID = apptItem.SentOnBehalfOfEntryID;
            }
            if (!string.IsNullOrEmpty(apptItem.SentOnBehalfOfName))
            {
                rdoAppObj.SentOnBehalfOfName = apptItem.SentOnBehalfOfName;
            }

            // Duration is written before Start and End, so those two are applied after it; a
            // duration of zero or less is skipped.
            if (apptItem.Duration > 0)
            {
                rdoAppObj.Duration = apptItem.Duration;
            }
            // Start and End are each checked against the sentinel on their own, so one can be
            // copied without the other.
            if (apptItem.Start != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
            {
                rdoAppObj.Start = apptItem.Start;
            }
            if (apptItem.End != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
            {
                rdoAppObj.End = apptItem.End;
            }
            if (!string.IsNullOrEmpty(apptItem.Subject))
            {
                rdoAppObj.Subject = apptItem.Subject;
            }
            // UnRead is copied unconditionally, false included.
            rdoAppObj.UnRead = apptItem.UnRead;
            if (!string.IsNullOrEmpty(apptItem.VotingOptions))
            {
                rdoAppObj.VotingOptions = apptItem.VotingOptions;
            }
            if (!string.IsNullOrEmpty(apptItem.VotingResponse))
            {
                rdoAppObj.VotingResponse = apptItem.VotingResponse;
            }
            // Flags is always written, cast to long, and has no try of its own, so a failure here
            // leaves the method with an exception before the extended properties are set.
            rdoAppObj.set_Fields(
                "http://schemas.microsoft.com/mapi/proptag/0x0E070003", (object)(long)apptItem.Flags);
            #region APPTITEM EXTENDED PROPERTIES
            // Each extended property below sits in its own try with an empty catch, so one write
            // that fails does not stop the rest.
            try
            {
                if (apptItem.MeetingRequestWasSent == true)
                {
                    rdoAppObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/8229000B",
                    (object)apptItem.MeetingRequestWasSent);
                }
            }
            catch (Exception ex)
            { }

            try
            {
                // Colour values 1 to 10 are written; 0 and anything above 10 are skipped.
                if (apptItem.ApptColor > 0 && apptItem.ApptColor <= 10)
                {
                    rdoAppObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/82140003", (object)apptItem.ApptColor);
                }
            }
            catch (Exception ex)
            { }

            try
            {
                // Intended busy status 1 to 4 is written; zero is skipped.
                if (apptItem.IntendedBusyStatus > 0 && apptItem.IntendedBusyStatus <= 4)
                {
                    rdoAppObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/82240003", (object)apptItem.IntendedBusyStatus);
                }
            }
            catch (Exception ex)
            { }

            try
            {
                if (apptItem.ApptCounterProposalDuration > 0)
                {
                    rdoAppObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/82560003", (object)apptItem.ApptCounterProposalDuration);
                }
            }
            catch (Exception ex)
            { }

            try
            {
                if (apptItem.ApptAuxFlags > 0)
                {
                    rdoAppObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/82070003",
                      (object)apptItem.ApptAuxFlags);
                }
            }
            catch (Exception ex)
            { }

            try
            {
                if (apptItem.ApptCounterProposal == true)
                {
                    rdoAppObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/8257000B",
                        (object)apptItem.ApptCounterProposal);
                }
            }
            catch (Exception ex)
            { }

            try
            {
                if (apptItem.ApptProposalNum > 0)
                {
                    rdoAppObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/82590003",
                        (object)apptItem.ApptProposalNum);
                }
            }
            catch (Exception ex)
            { }

            try
            {
                // The field is written only when proposals are not allowed, and the value is
                // inverted: AllowNewTimeProposal false stores !false, which is true.
                if (apptItem.AllowNewTimeProposal == false)
                {
                    rdoAppObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/825A000B",
                        (object)(!apptItem.AllowNewTimeProposal));
                }
            }
            catch (Exception ex)
            { }

            try
            {
                // Only a recurring item writes this flag; a false value writes nothing.
                if (apptItem.IsRecurring == true)
                {
                    rdoAppObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/8223000B",
                        (object)apptItem.IsRecurring);
                }
            }
            catch (Exception ex)
            { }

            try
            {
                if (apptItem.RecurrenceType > 0)
                {
                    rdoAppObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/82310003",
                        (object)apptItem.RecurrenceType);
                }
            }
            catch (Exception ex)
            { }

            try
            {
                if (!string.IsNullOrEmpty(apptItem.RecurrencePattern))
                {
                    rdoAppObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/8232001F",
                        (object)apptItem.RecurrencePattern);
                }
            }
            catch (Exception ex)
            { }

            try
            {
                if (!string.IsNullOrEmpty(apptItem.RecurrenceState))
                {
                    rdoAppObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/82160102",
                       (object)apptItem.RecurrenceState);
                }
            }
            catch (Exception ex)
            { }

            try
            {
                if (!string.IsNullOrEmpty(apptItem.TimeZone))
                {
                    rdoAppObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/8234001F", (object)apptItem.TimeZone);
                }
            }
            catch (Exception ex)
            { }

            try
            {
                // Clip start and end are each written only when they differ from the sentinel
                // date, like the plain dates above.
                if (apptItem.ClipStart != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
                {
                    rdoAppObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/82350040",
                        (object)apptItem.ClipStart);
                }
            }
            catch (Exception ex)
            { }

            try
            {
                if (apptItem.ClipEnd != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
                {
                    rdoAppObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/82360040",
                        (object)apptItem.ClipEnd);
                }
            }
            catch (Exception ex)
            { }

            try
            {
                if (apptItem.AutoStartWhen > 0)
                {
                    rdoAppObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/82450003",
                        (object)apptItem.AutoStartWhen);
                }
            }
            catch (Exception ex)
            { }

            try
            {
                if (apptItem.CommonStart != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
                {
                    rdoAppObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/85160040", (object)apptItem.CommonStart);
                }
            }
            catch (Exception ex)
            { }

            try
            {
                if (apptItem.CommonEnd != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
                {
                    rdoAppObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/85170040",
                        (object)apptItem.CommonEnd);
                }
            }
            catch (Exception ex)
            { }

            try
            {
                // A task mode of zero or less is not written.
                if (apptItem.TaskMode > 0)
                {
                    rdoAppObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/85180003", (object)apptItem.TaskMode);
                }
            }
            catch (Exception ex)
            { }

            try
            {
                if (!string.IsNullOrEmpty(apptItem.Contacts))
                {
                    rdoAppObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/853A101F", (object)apptItem.Contacts);
                }
            }
            catch (Exception ex)
            { }
            #endregion
            // True is returned once both objects exist, even if some attachments, recipients or
            // extended properties failed and were only caught or logged.
            return true;
        }
    }
}
