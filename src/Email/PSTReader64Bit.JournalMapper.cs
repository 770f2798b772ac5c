/*
 * Copies a recovered journal entry (JournalItem) onto a Redemption RDOJournalItem, property by
 * property, and returns whether the mapping was attempted. Attachments come first: embedded
 * messages are passed to MapToRDOEmbeddedAttachmentObject, and ordinary ones are added, filled in,
 * saved and released one at a time. Scalar properties are copied only when they hold a meaningful
 * value, so the target keeps its own value for empty strings, false flags, out-of-range numbers
 * and the 1/1/4500 "no date" sentinel. Two extended MAPI properties are written last through
 * set_Fields, and any failure is logged to m_objLogFile rather than thrown.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace PrinoVex.Recovery.Email
{
    public partial class PSTReader64Bit: PSTReaderManager
    {
        #region "Map To RDO Object"

        /****************** Map To RDO Object **********************/
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool JournalItemToRDOJrnl(JournalItem JrnlItem, ref Redemption.RDOJournalItem rdoJrnlObj)
        {
            // The outer try turns any failure into log entries, so callers get true even when
            // mapping stopped partway; only null arguments produce false.
            try
            {
                // Null input is the only case that returns false; nothing on the target is touched
                // then.
                if (JrnlItem == null || rdoJrnlObj == null)
                    return false;

                // Zero or negative values are treated as unset and leave the target's value as it
                // is.
                if (JrnlItem._Reserved4 > 0)
                    rdoJrnlObj._Reserved4 = JrnlItem._Reserved4;

                // Boolean properties here and below are copied only when true, so a false source
                // never clears a flag already set on the target.
                if (JrnlItem.AlternateRecipientAllowed)
                    rdoJrnlObj.AlternateRecipientAllowed = JrnlItem.AlternateRecipientAllowed;

                #region "Attachment Mapping"

                // A null or empty collection skips all attachment work; the Other Properties
                // section still runs.
                if (JrnlItem.Attachments != null && JrnlItem.Attachments.Count > 0)
                {
                    // These locals are shared across iterations: oAttach is released and nulled in
                    // the finally block each time, flagInline is reset at the top of each pass,
                    // and matchCount accumulates over the whole loop.
                    Redemption.RDOAttachment oAttach = null;
                    bool flagInline = false;
                    int matchCount = 0;
                    int j = 0;

                    foreach (Attachment objAttach in JrnlItem.Attachments)
                    {
                        try
                        {
                            flagInline = false;
                            // A non-embedded attachment with no byte content is skipped; the
                            // finally block still runs on continue. An embedded attachment whose
                            // EmbeddedMessage is null falls through to the ordinary Add path
                            // below.
                            if ((objAttach.IsEmbedded == false) && (objAttach.AsArray == null))
                                continue;
                            if ((objAttach.IsEmbedded == true) && (objAttach.EmbeddedMessage != null))
                            {
                                // The value 13 is passed as the first argument to
                                // MapToRDOEmbeddedAttachmentObject along with the target item.
                                j = 13;

                                // The helper takes the target by ref as object, so the typed
                                // reference is copied into an object local first; rdoJrnlObj
                                // itself is not reassigned.
                                object objTempRDOJournalItem = rdoJrnlObj;

                                // oAttach is passed by ref, so whatever the helper leaves in it is
                                // released by the finally block below.
                                MapToRDOEmbeddedAttachmentObject(j, ref objTempRDOJournalItem, ref oAttach, objAttach);
                                continue;
                            }
                            else
                            {
                                // Add receives the raw bytes, type, position and display name; the
                                // fields below then overwrite individual values only when the
                                // source has something to copy.
                                oAttach = rdoJrnlObj.Attachments.Add(objAttach.AsArray, objAttach.Type, objAttach.Position, objAttach.DisplayName);
                                flagInline = false;

                                //To map DisplayName
                                if (!string.IsNullOrEmpty(objAttach.DisplayName))
                                    oAttach.DisplayName = objAttach.DisplayName;

                                //To map FileName
                                if (!string.IsNullOrEmpty(objAttach.FileName))
                                    oAttach.FileName = objAttach.FileName;

                                //To map PathName
                                if (!string.IsNullOrEmpty(objAttach.PathName))
                                    oAttach.PathName = objAttach.PathName;

                                //To map Position
                                if (objAttach.Position > 0)
                                    oAttach.Position = objAttach.Position;

                                //To Map ContentID
                                if (!string.IsNullOrEmpty(objAttach.ContentID))
                                {
                                    // The ContentID is written through a numeric property tag
                                    // because the attachment object is set here through set_Fields
                                    // rather than a named property.
                                    oAttach.set_Fields(923926558, objAttach.ContentID);// "http://schemas.microsoft.com/mapi/proptag/0x370E001E"

                                    // An attachment with a ContentID counts as inline when there
                                    // is no HTML body, or when the HTML body contains that
                                    // ContentID text. For example, a ContentID "img1" with an
                                    // HTMLBody containing "cid:img1" matches, and matchCount goes
                                    // up by one.
                                    if (JrnlItem.HTMLBody == null) // For same Content ID as of Body
                                    {
                                        flagInline = true;
                                        matchCount++;
                                    }
                                    else if ((JrnlItem.HTMLBody != null) && (JrnlItem.HTMLBody.IndexOf(objAttach.ContentID) != -1))
                                    {
                                        flagInline = true;
                                        matchCount++;
                                    }
                                }

                                //To Map Hidden
                                if (flagInline)
                                    if (objAttach.Hidden)
                                        oAttach.Hidden = objAttach.Hidden;

                                // The attachment is saved before the finally block releases its
                                // COM reference; properties set after release would be lost.
                                oAttach.Save();
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure on one attachment is logged and the loop continues with
                            // the next, so one bad attachment does not stop the rest.
                            m_objLogFile.Fatal(ex.Message);
                            m_objLogFile.Fatal(ex.StackTrace);
                            continue;
                        }
                        finally
                        {
                            // The COM reference is released on every pass, including skips, the
                            // embedded path and exceptions, so wrappers do not pile up across
                            // large attachment sets.
                            if (oAttach != null && Marshal.IsComObject(oAttach))
                                Marshal.ReleaseComObject(oAttach);
                            oAttach = null;
                        }

                        // This check runs after each attachment and becomes true only when every
                        // attachment in the collection was counted as inline. For example, with
                        // three attachments all matched, it fires after the third; if one was
                        // skipped or had no ContentID, matchCount stops at two and the property is
                        // never set.
                        if (matchCount == JrnlItem.Attachments.Count)
                        {
                            try
                            {
                                // Any failure writing this named property is swallowed without
                                // logging.
                                rdoJrnlObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/8514000B", true);//Mapping DAMIM for Inline
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                    }
                }

                #endregion

                #region "Other Properties Mapping"

                if (JrnlItem.AutoForwarded)
                    rdoJrnlObj.AutoForwarded = JrnlItem.AutoForwarded;

                if (string.IsNullOrEmpty(JrnlItem.BCC) == false)
                    rdoJrnlObj.BCC = JrnlItem.BCC;

                if (string.IsNullOrEmpty(JrnlItem.BillingInformation) == false)
                    rdoJrnlObj.BillingInformation = JrnlItem.BillingInformation;

                if (string.IsNullOrEmpty(JrnlItem.Body) == false)
                    rdoJrnlObj.Body = JrnlItem.Body;

                // Only body formats 1 to 3 are copied; 0 or anything larger leaves the target's
                // format unchanged.
                if ((JrnlItem.BodyFormat > 0) && (JrnlItem.BodyFormat < 4))
                    rdoJrnlObj.BodyFormat = JrnlItem.BodyFormat;

                if (string.IsNullOrEmpty(JrnlItem.Categories) == false)
                    rdoJrnlObj.Categories = JrnlItem.Categories;

                if (string.IsNullOrEmpty(JrnlItem.CC) == false)
                    rdoJrnlObj.CC = JrnlItem.CC;

                if (string.IsNullOrEmpty(JrnlItem.Companies) == false)
                    rdoJrnlObj.Companies = JrnlItem.Companies;

                if (string.IsNullOrEmpty(JrnlItem.ConversationTopic) == false)
                    rdoJrnlObj.ConversationTopic = JrnlItem.ConversationTopic;

                // 1/1/4500 midnight, parsed with the invariant culture so it reads the same on
                // every machine, marks a date as unset; only other dates are copied. The same test
                // guards every date property below.
                if (JrnlItem.DeferredDeliveryTime != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
                    rdoJrnlObj.DeferredDeliveryTime = JrnlItem.DeferredDeliveryTime;

                if (JrnlItem.DeleteAfterSubmit)
                    rdoJrnlObj.DeleteAfterSubmit = JrnlItem.DeleteAfterSubmit;

                if (JrnlItem.DocPosted)
                    rdoJrnlObj.DocPosted = JrnlItem.DocPosted;

                if (JrnlItem.DocPrinted)
                    rdoJrnlObj.DocPrinted = JrnlItem.DocPrinted;

                if (JrnlItem.DocRouted)
                    rdoJrnlObj.DocRouted = JrnlItem.DocRouted;

                if (JrnlItem.DocSaved)
                    rdoJrnlObj.DocSaved = JrnlItem.DocSaved;

                if (JrnlItem.DownloadPictures)
                    rdoJrnlObj.DownloadPictures = JrnlItem.DownloadPictures;

                if (JrnlItem.Duration > 0)
                    rdoJrnlObj.Duration = JrnlItem.Duration;

                if (JrnlItem.ExpiryTime != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
                    rdoJrnlObj.ExpiryTime = JrnlItem.ExpiryTime;

                if (JrnlItem.FlagDueBy != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
                    rdoJrnlObj.FlagDueBy = JrnlItem.FlagDueBy;

                // Only flag icon values 1 to 6 are copied.
                if ((JrnlItem.FlagIcon > 0) && (JrnlItem.FlagIcon <= 6))
                    rdoJrnlObj.FlagIcon = JrnlItem.FlagIcon;

                if (string.IsNullOrEmpty(JrnlItem.FlagRequest) == false)
                    rdoJrnlObj.FlagRequest = JrnlItem.FlagRequest;

                // Only positive flag status values are copied.
                if (JrnlItem.FlagStatus > 0)
                    rdoJrnlObj.FlagStatus = JrnlItem.FlagStatus;

                if (JrnlItem.HidePaperClip)
                    rdoJrnlObj.HidePaperClip = JrnlItem.HidePaperClip;

                if (string.IsNullOrEmpty(JrnlItem.HTMLBody) == false)
                    rdoJrnlObj.HTMLBody = JrnlItem.HTMLBody;

                // Importance is copied for 0, 1 or 2; unlike BodyFormat, zero is accepted here.
                if ((JrnlItem.Importance >= 0) && (JrnlItem.Importance <= 2))
                    rdoJrnlObj.Importance = JrnlItem.Importance;

                if (JrnlItem.InternetCodepage > 0)
                    rdoJrnlObj.InternetCodepage = JrnlItem.InternetCodepage;

                if (string.IsNullOrEmpty(JrnlItem.MessageClass) == false)
                {
                    // In every branch the result is "IPM.Activity": the source value is kept only
                    // when it already equals that text, and any other or missing class is replaced
                    // by it.
                    if (Convert.ToString("IPM.Activity", System.Globalization.CultureInfo.InvariantCulture) == JrnlItem.MessageClass)
                        rdoJrnlObj.MessageClass = JrnlItem.MessageClass;
                    else
                        rdoJrnlObj.MessageClass = "IPM.Activity";
                }
                else
                    rdoJrnlObj.MessageClass = "IPM.Activity";

                if (string.IsNullOrEmpty(JrnlItem.Mileage) == false)
                    rdoJrnlObj.Mileage = JrnlItem.Mileage;

                if (JrnlItem.NoAging)
                    rdoJrnlObj.NoAging = JrnlItem.NoAging;

                if (JrnlItem.OriginatorDeliveryReportRequested)
                    rdoJrnlObj.OriginatorDeliveryReportRequested = JrnlItem.OriginatorDeliveryReportRequested;

                if (JrnlItem.ReadReceiptRequested)
                    rdoJrnlObj.ReadReceiptRequested = JrnlItem.ReadReceiptRequested;

                if (string.IsNullOrEmpty(JrnlItem.ReceivedByName) == false)
                    rdoJrnlObj.ReceivedByName = JrnlItem.ReceivedByName;

                if (string.IsNullOrEmpty(JrnlItem.ReceivedOnBehalfOfEntryID) == false)
                    rdoJrnlObj.ReceivedOnBehalfOfEntryID = JrnlItem.ReceivedOnBehalfOfEntryID;

                if (string.IsNullOrEmpty(JrnlItem.ReceivedOnBehalfOfName) == false)
                    rdoJrnlObj.ReceivedOnBehalfOfName = JrnlItem.ReceivedOnBehalfOfName;

                if (JrnlItem.ReceivedTime != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
                    rdoJrnlObj.ReceivedTime = JrnlItem.ReceivedTime;

                if (JrnlItem.RecipientReassignmentProhibited)
                    rdoJrnlObj.RecipientReassignmentProhibited = JrnlItem.RecipientReassignmentProhibited;

                if (JrnlItem.ReminderOverrideDefault)
                    rdoJrnlObj.ReminderOverrideDefault = JrnlItem.ReminderOverrideDefault;

                if (JrnlItem.ReminderPlaySound)
                    rdoJrnlObj.ReminderPlaySound = JrnlItem.ReminderPlaySound;

                // Unlike the other booleans, ReminderSet is always written, so a false source does
                // clear the target's reminder.
                if (JrnlItem.ReminderSet)
                    rdoJrnlObj.ReminderSet = true;
                else
                    rdoJrnlObj.ReminderSet = false;

                if (string.IsNullOrEmpty(JrnlItem.ReminderSoundFile) == false)
                    rdoJrnlObj.ReminderSoundFile = JrnlItem.ReminderSoundFile;

                if (JrnlItem.ReminderTime != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
                    rdoJrnlObj.ReminderTime = JrnlItem.ReminderTime;

                if (string.IsNullOrEmpty(JrnlItem.RTFBody) == false)
                    rdoJrnlObj.RTFBody = JrnlItem.RTFBody;

                if (string.IsNullOrEmpty(JrnlItem.SenderEmailAddress) == false)
                    rdoJrnlObj.SenderEmailAddress = JrnlItem.SenderEmailAddress;

                if (string.IsNullOrEmpty(JrnlItem.SenderEmailType) == false)
                    rdoJrnlObj.SenderEmailType = JrnlItem.SenderEmailType;

                if (string.IsNullOrEmpty(JrnlItem.SenderEntryID) == false)
                    rdoJrnlObj.SenderEntryID = JrnlItem.SenderEntryID;

                if (string.IsNullOrEmpty(JrnlItem.SenderName) == false)
                    rdoJrnlObj.SenderName = JrnlItem.SenderName;

                // Sensitivity is copied for values 0 through 3 only.
                if ((JrnlItem.Sensitivity >= 0) && (JrnlItem.Sensitivity < 4))
                    rdoJrnlObj.Sensitivity = JrnlItem.Sensitivity;

                if (JrnlItem.SentOn != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
                    rdoJrnlObj.SentOn = JrnlItem.SentOn;

                if (string.IsNullOrEmpty(JrnlItem.SentOnBehalfOfEmailAddress) == false)
                    rdoJrnlObj.SentOnBehalfOfEmailAddress = JrnlItem.SentOnBehalfOfEmailAddress;

                if (string.IsNullOrEmpty(JrnlItem.SentOnBehalfOfEmailType) == false)
                    rdoJrnlObj.SentOnBehalfOfEmailType = JrnlItem.SentOnBehalfOfEmailType;

                if (string.IsNullOrEmpty(JrnlItem.SentOnBehalfOfEntryID) == false)
                    rdoJrnlObj.SentOnBehalfOfEntryID = JrnlItem.SentOnBehalfOfEntryID;

                if (string.IsNullOrEmpty(JrnlItem.SentOnBehalfOfName) == false)
                    rdoJrnlObj.SentOnBehalfOfName = JrnlItem.SentOnBehalfOfName;

                if (JrnlItem.Start != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
                    rdoJrnlObj.Start = JrnlItem.Start;

                if (JrnlItem.End != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
                    rdoJrnlObj.End = JrnlItem.End;

                if (string.IsNullOrEmpty(JrnlItem.Subject) == false)
                    rdoJrnlObj.Subject = JrnlItem.Subject;

                if (string.IsNullOrEmpty(JrnlItem.To) == false)
                    rdoJrnlObj.To = JrnlItem.To;

                if (string.IsNullOrEmpty(JrnlItem.Type) == false)
                    rdoJrnlObj.Type = JrnlItem.Type;

                if (JrnlItem.UnRead)
                    rdoJrnlObj.UnRead = JrnlItem.UnRead;

                if (string.IsNullOrEmpty(JrnlItem.VotingOptions) == false)
                    rdoJrnlObj.VotingOptions = JrnlItem.VotingOptions;

                if (string.IsNullOrEmpty(JrnlItem.VotingResponse) == false)
                    rdoJrnlObj.VotingResponse = JrnlItem.VotingResponse;

                #endregion

                #region "Map Extended MAPI Properties"

                //For Flags
                rdoJrnlObj.set_Fields(235339779, (long)JrnlItem.Flags);//"http://schemas.microsoft.com/mapi/proptag/0x0E070003"

                // Flags are written unconditionally above, but the Contacts property gets its own
                // try so a failure there is logged without reaching the outer catch.
                try
                {
                    // The Contacts string is written only when it is non-empty.
                    if (!string.IsNullOrEmpty(JrnlItem.Contacts))
                        rdoJrnlObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/853A101F", JrnlItem.Contacts);
                }
                catch (Exception objEx)
                {
                    m_objLogFile.Fatal(objEx.Message);
                    m_objLogFile.Fatal(objEx.StackTrace);
                }

                #endregion
            }
            catch (Exception ex)
            {
                // Failures outside the per-attachment and Contacts handlers end the mapping early;
                // properties not yet reached keep the target's values.
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
            }
            // True means only that both arguments were non-null, not that every property or
            // attachment was copied.
            return true;
        }

        #endregion
    }
}
