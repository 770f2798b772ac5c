/*
 * Copies recovered items onto Redemption RDO objects for export: an email through
 * EmailItemToRDOMail, a distribution list through DistListItemToRDODistLst and a note through
 * NoteItemToRDONote. Each mapper writes a target field only when the source holds a usable value:
 * a non-empty string, a true flag, a number in range, or a date other than the sentinel date the
 * code parses. Fields it skips keep the target's own values. Attachments come first. A plain
 * attachment is added from its bytes. An embedded message goes through
 * MapToRDOEmbeddedAttachmentObject, which picks the mapper by the runtime type of the item and
 * calls it for the embedded item too, so nested messages are mapped to any depth. getCharSet
 * supplies the charset that decides how the email's HTML body is written.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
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
        /// Method to create Redempion MAPI Email message from EMailItem
        /// </summary>
        /// <param name="p_EmailItemObj">EmailItem object</param>
        /// <param name="p_RDOMailObj">Redemption Mail object</param>
        /// <param name="p_bIsDraft">true if email is draft</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool EmailItemToRDOMail(EmailItem p_EmailItemObj, ref RDOMail p_RDOMailObj, bool p_bIsDraft)
        {
            // Returns false without writing anything when the source item or the target RDO mail
            // is null.
            if (p_EmailItemObj == null || p_EmailItemObj == null || p_RDOMailObj == null)
                return false;
            // Any exception that no inner block catches ends the mapping here with false, and the
            // properties written so far stay on the target.
            try
            {
                // Copied only when positive; zero or a negative value leaves the target's own
                // value in place.
                if (p_EmailItemObj._Reserved4 > 0)
                    p_RDOMailObj._Reserved4 = p_EmailItemObj._Reserved4;

                if (p_EmailItemObj.AlternateRecipientAllowed == true)
                    p_RDOMailObj.AlternateRecipientAllowed = p_EmailItemObj.AlternateRecipientAllowed;

                // With no attachments this whole block is skipped, so the working-images property
                // below is never written for such mail.
                if (p_EmailItemObj.Attachments != null && p_EmailItemObj.Attachments.Count > 0)
                {
                    // Parsing Email Attachment(s)
                    RDOAttachment rDOAttachment = null;
                    // bIsWorkingImage marks the current attachment as an inline image that the
                    // HTML body uses. iWorkingImageCount totals these marks over the loop and is
                    // compared with the attachment count once the loop ends.
                    bool bIsWorkingImage = false;
                    int iWorkingImageCount = 0;
                    // Each attachment runs in its own try, so a failing attachment is logged and
                    // the loop moves to the next one. The finally runs on every pass, including
                    // after continue, and releases whatever rDOAttachment holds.
                    foreach (Attachment attachment in p_EmailItemObj.Attachments)
                    {
                        try
                        {
                            // writing Attachment to stream
                            if ((attachment.IsEmbedded) || (attachment.AsArray != null))
                            {
                                try
                                {
                                    // An embedded message is added and saved entirely by the
                                    // helper, which leaves the new attachment in rDOAttachment.
                                    // continue skips the per-field writes below but still reaches
                                    // the finally, which releases that attachment.
                                    if (attachment.IsEmbedded && attachment.EmbeddedMessage != null)
                                    {
                                        int iAttachementCount = 4;
                                        object objMessage = p_RDOMailObj;
                                        MapToRDOEmbeddedAttachmentObject(iAttachementCount, ref objMessage, ref rDOAttachment, attachment);
                                        continue;
                                    }
                                    else
                                    {
                                        // Adds the attachment from its byte content, type,
                                        // position and display name. The flag is reset here so the
                                        // image state of the previous attachment does not carry
                                        // over to this one.
                                        rDOAttachment = p_RDOMailObj.Attachments.Add(attachment.AsArray, attachment.Type, attachment.Position, attachment.DisplayName);
                                        bIsWorkingImage = false;
                                    }
                                }
                                catch (Exception)
                                {
                                    m_objLogFile.Fatal("exception while creating attachment object");
                                }

                                // The content is written again only when it is non-empty, so an
                                // empty array keeps what Add stored.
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
                                    // Writes the content ID as a string property. The attachment
                                    // counts as a working image when the mail has no HTML body, or
                                    // when the HTML contains the ID text. For example, ID "img1"
                                    // with HTML containing "cid:img1" gives IndexOf ≥ 0, so the
                                    // count goes up by one.
                                    rDOAttachment.set_Fields(0x3712001E, attachment.ContentID);
                                    if (p_EmailItemObj.HTMLBody == null || (p_EmailItemObj.HTMLBody != null && p_EmailItemObj.HTMLBody.IndexOf(attachment.ContentID) != -1))
                                    {
                                        bIsWorkingImage = true;
                                        iWorkingImageCount += 1;
                                    }
                                }
                                // Hidden is copied only for attachments counted as working images;
                                // a hidden attachment that the HTML does not use is left with the
                                // target's default.
                                if (bIsWorkingImage == true && attachment.Hidden == true)
                                {
                                    rDOAttachment.Hidden = attachment.Hidden;
                                }
                                if (!string.IsNullOrEmpty(attachment.PathName))
                                {
                                    rDOAttachment.PathName = attachment.PathName;
                                }
                                // Position is copied only when positive.
                                if (attachment.Position > 0)
                                {
                                    rDOAttachment.Position = attachment.Position;
                                }
                                if (!string.IsNullOrEmpty(attachment.ContentID))
                                {
                                    rDOAttachment.set_Fields(0x3712001E, attachment.ContentID);
                                }
                                // Content location is written as a string property, only when
                                // present.
                                if (!string.IsNullOrEmpty(attachment.ContentLocation))
                                {
                                    rDOAttachment.set_Fields(0x3713001E, attachment.ContentLocation);
                                }
                                // Commits the attachment to the message before the finally
                                // releases the COM object.
                                rDOAttachment.Save();
                            }
                        }
                        catch (Exception e)
                        {
                            m_objLogFile.Fatal(e.Message);
                            m_objLogFile.Fatal(e.StackTrace);
                            continue;
                        }
                        finally
                        {
                            // Releases the RDO attachment only when it is a COM object. Clearing
                            // the variable means the next pass starts from null.
                            if (rDOAttachment != null && System.Runtime.InteropServices.Marshal.IsComObject(rDOAttachment))
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(rDOAttachment);
                            }
                            rDOAttachment = null;
                        }
                    }

                    // A failure while setting this flag is swallowed without logging, and the rest
                    // of the mapping continues.
                    try
                    {
                        // Set Has working images
                        if (iWorkingImageCount == p_EmailItemObj.Attachments.Count)
                        {
                            // Set to true only when every attachment counted as a working image.
                            // With 3 attachments, 2 of them referenced by content ID, 2 ≠ 3 and
                            // the flag stays unset. Embedded attachments never add to the count,
                            // so one embedded message keeps the flag unset.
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

                // When Body is empty, BodyPrefix is used instead, and it is assigned even if it is
                // itself empty or null.
                if (!string.IsNullOrEmpty(p_EmailItemObj.Body))
                {
                    p_RDOMailObj.Body = p_EmailItemObj.Body;
                }
                else
                {
                    p_RDOMailObj.Body = p_EmailItemObj.BodyPrefix;
                }

                // Only body formats 1 to 3 are copied; any other value leaves the target's format
                // unchanged.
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

                // Copied with no sentinel check, unlike the other dates in this mapper.
                p_RDOMailObj.DeferredDeliveryTime = p_EmailItemObj.DeferredDeliveryTime;

                if (p_EmailItemObj.DeleteAfterSubmit == true)
                    p_RDOMailObj.DeleteAfterSubmit = p_EmailItemObj.DeleteAfterSubmit;

                if (p_EmailItemObj.DownloadPictures == true)
                    p_RDOMailObj.DownloadPictures = p_EmailItemObj.DownloadPictures;

                // FlagIcon is copied only in the range 1 to 6.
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
                    // getCharSet returns "" for a null or empty body or for one with no meta
                    // charset, and that sends the choice to the later branches.
                    string charSet = getCharSet(p_EmailItemObj.HTMLBody);

                    // A charset declared in the HTML with no stored code page means the raw bytes
                    // are decoded with that charset and converted to UTF-8 before being assigned.
                    // With no raw bytes, or a charset name this system does not know, the catch
                    // assigns the decoded HTML string instead.
                    if (charSet != "" && p_EmailItemObj.InternetCodepage == 0)
                    {
                        // For example, a body whose meta tag says charset=windows-1252 with
                        // InternetCodepage 0: the raw bytes are converted from windows-1252 to
                        // UTF-8, decoded as UTF-8 and assigned as the HTML string.
                        p_RDOMailObj.HTMLBody = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.Convert(System.Text.Encoding.GetEncoding(charSet), System.Text.Encoding.UTF8, p_EmailItemObj.ByteArrHtmlBody));
                    }
                    else if (p_EmailItemObj.InternetCodepage != 0 && p_EmailItemObj.ByteArrHtmlBody != null && p_EmailItemObj.ByteArrHtmlBody.Length > 0)
                    {
                        // With a stored code page, the raw HTML bytes go in unchanged as a binary
                        // property. Their reading is left to the InternetCodepage that is set just
                        // below.
                        p_RDOMailObj.set_Fields(@"http://schemas.microsoft.com/mapi/proptag/0x10130102", p_EmailItemObj.ByteArrHtmlBody);
                    }
                    else if (!string.IsNullOrEmpty(p_EmailItemObj.HTMLBody))
                    {
                        // Otherwise the decoded string is used. When it is empty too, the target's
                        // HTML body is not touched.
                        p_RDOMailObj.HTMLBody = p_EmailItemObj.HTMLBody;
                    }
                }
                catch (Exception)
                {
                    // Falls back to the decoded HTML string whenever the conversion above throws.
                    p_RDOMailObj.HTMLBody = p_EmailItemObj.HTMLBody;
                }

                // Importance is copied only for values 0 to 2.
                if (p_EmailItemObj.Importance >= 0 && p_EmailItemObj.Importance <= 2)
                    p_RDOMailObj.Importance = p_EmailItemObj.Importance;

                // Set only when positive, which matches the branch that stored raw HTML bytes.
                if (p_EmailItemObj.InternetCodepage > 0)
                {
                    p_RDOMailObj.InternetCodepage = p_EmailItemObj.InternetCodepage;
                }

                // Both branches give "IPM.Note", so every exported email ends up with class
                // "IPM.Note". A derived class such as "IPM.Note.Something", or a null class, is
                // replaced.
                if (!string.IsNullOrEmpty(p_EmailItemObj.MessageClass) && (p_EmailItemObj.MessageClass == "IPM.Note"))
                    p_RDOMailObj.MessageClass = p_EmailItemObj.MessageClass;
                else
                    p_RDOMailObj.MessageClass = "IPM.Note";

                if (!string.IsNullOrEmpty(p_EmailItemObj.Mileage))
                    p_RDOMailObj.Mileage = p_EmailItemObj.Mileage;

                // Boolean options like this one are written only when true; false leaves the
                // target's default.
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

                // DateTime.Parse uses the invariant culture. A value equal to this date is treated
                // as no time and is not copied.
                if (p_EmailItemObj.ReceivedTime != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture)) p_RDOMailObj.ReceivedTime = p_EmailItemObj.ReceivedTime;

                if (p_EmailItemObj.RecipientReassignmentProhibited == true)
                    p_RDOMailObj.RecipientReassignmentProhibited = p_EmailItemObj.RecipientReassignmentProhibited;

                if (p_EmailItemObj.ReminderOverrideDefault == true)
                    p_RDOMailObj.ReminderOverrideDefault = p_EmailItemObj.ReminderOverrideDefault;

                if (p_EmailItemObj.ReminderPlaySound == true)
                    p_RDOMailObj.ReminderPlaySound = p_EmailItemObj.ReminderPlaySound;

                // Written in both cases, so the target's reminder state always matches the source.
                if (p_EmailItemObj.ReminderSet == true)
                    p_RDOMailObj.ReminderSet = true;
                else
                    p_RDOMailObj.ReminderSet = false;

                if (!string.IsNullOrEmpty(p_EmailItemObj.ReminderSoundFile))
                    p_RDOMailObj.ReminderSoundFile = p_EmailItemObj.ReminderSoundFile;

                // Same sentinel rule as ReceivedTime: the source value equal to the parsed
                // sentinel is taken as no reminder time.
                if (p_EmailItemObj.ReminderTime != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture)) p_RDOMailObj.ReminderTime = p_EmailItemObj.ReminderTime;

                if (!string.IsNullOrEmpty(p_EmailItemObj.RTFBody))
                    p_RDOMailObj.RTFBody = p_EmailItemObj.RTFBody;

                if (!string.IsNullOrEmpty(p_EmailItemObj.SenderEmailAddress))
                    p_RDOMailObj.SenderEmailAddress = p_EmailItemObj.SenderEmailAddress;

                if (!string.IsNullOrEmpty(p_EmailItemObj.SenderEmailType))
                    p_RDOMailObj.SenderEmailType = p_EmailItemObj.SenderEmailType;

                if (!string.IsNullOrEmpty(p_EmailItemObj.SenderEntryID))
                    p_RDOMailObj.SenderEntryID = p_EmailItemObj.SenderEntryID;

                // The sender name is set after the address, type and entry ID, and only when
                // non-empty.
                if (!string.IsNullOrEmpty(p_EmailItemObj.SenderName))
                {
                    p_RDOMailObj.SenderName = p_EmailItemObj.SenderName;
                }

                // Sensitivity is copied only for 0 to 3.
                if (p_EmailItemObj.Sensitivity >= 0 && p_EmailItemObj.Sensitivity < 4)
                    p_RDOMailObj.Sensitivity = p_EmailItemObj.Sensitivity;

                // A non-draft is marked sent; for a draft the target's Sent is left as it is.
                if (!p_bIsDraft)
                    p_RDOMailObj.Sent = true;

                // SentOn follows the same sentinel rule as the other dates.
                if (p_EmailItemObj.SentOn != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture)) p_RDOMailObj.SentOn = p_EmailItemObj.SentOn;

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

                // Each named or tagged property below has its own try, so one the store rejects
                // does not stop the others. Most failures are logged, but the two account
                // properties further down are swallowed without a log entry.
                try
                {
                    if (!string.IsNullOrEmpty(p_EmailItemObj.Contacts))
                    {
                        // Contacts goes to a named property in the same property set as the
                        // working-images flag, keyed by its own id.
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
                    // The remote entry ID is written under a different property set from the other
                    // named properties above.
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
                        // X-Mailer is a string-named property, not a numeric one.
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
                    // A failure here, and for PrimarySentAcct below, is ignored silently.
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
                        // The transport header and the tags below are written as Unicode strings
                        // (type 0x001F in the low word), while the attachment strings above use
                        // type 0x001E.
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
                // Returns true even when some of the guarded property writes above failed and were
                // only logged.
                return true;
            }
            catch (Exception e)
            {
                // Logs the message and the stack trace, then reports failure. The target keeps
                // whatever was already written.
                m_objLogFile.Fatal(e.Message);
                m_objLogFile.Fatal(e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// The charset an HTML body declares in its meta tag, or "" when it declares none.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static string getCharSet(string p_strHtml)
        {
            // An empty or null body has no charset; "" tells the caller to take its other
            // branches.
            if (string.IsNullOrEmpty(p_strHtml))
            {
                return "";
            }
            // Matches the first meta tag (case-insensitive) that has charset=, with an optional
            // quote, and captures letters, digits and _:.- only. For example, content="text/html;
            // charset=utf-8" gives "utf-8", and <META CHARSET='ISO-8859-1'> gives "ISO-8859-1".
            // [^>]* keeps the match inside one tag.
            Match objMatch = Regex.Match(p_strHtml, "<meta[^>]*charset\\s*=\\s*[\"']?([A-Za-z0-9_:.\\-]+)", RegexOptions.IgnoreCase);
            if (objMatch.Success)
            {
                return objMatch.Groups[1].Value;
            }
            return "";
        }

		/// <summary>
		/// To Map the Properties of Distribution List to RDO Object
		/// </summary>
		/// <param name="distListItem"></param>
		/// <param name="rdoDistLstObj"></param>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual bool DistListItemToRDODistLst(DistListItem distListItem, ref Redemption.RDODistListItem rdoDistLstObj)
		{
            // Returns false on a null source or target. This mapper has no outer try, so an
            // exception outside the attachment and Contacts blocks reaches the caller.
            if (distListItem == null || rdoDistLstObj == null)
            {
                return false;
            }

            if (distListItem._Reserved4 > 0)
            {
                // Copied only when positive, as in the email mapper.
                rdoDistLstObj._Reserved4 = distListItem._Reserved4;
            }

            if (distListItem.AlternateRecipientAllowed)
            {
                rdoDistLstObj.AlternateRecipientAllowed = distListItem.AlternateRecipientAllowed;
            }

            if (distListItem.Attachments != null && distListItem.Attachments.Count > 0)
            {
                RDOAttachment rdoAttachment = null;
                // Each attachment is added from its byte content, an embedded item by the embedded
                // helper. Unlike journal items, there is no skip for empty attachments, and any
                // exception from one attachment is swallowed silently.
                foreach (Attachment objAttach in distListItem.Attachments)
                {
                    try
                    {
                        // An embedded item goes to the helper with the distribution-list kind as
                        // parent type. continue skips the plain-attachment path below.
                        if (objAttach.IsEmbedded && objAttach.EmbeddedMessage != null)
                        {
                            object objList = rdoDistLstObj;
                            MapToRDOEmbeddedAttachmentObject((int)RecoverableItemsTypes.DISTLISTITEM, ref objList, ref rdoAttachment, objAttach);
                            continue;
                        }
                        // Adds from the byte content with type, position and display name; the
                        // fields below overwrite only those the source fills in.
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
                        // The content ID uses the same string tag as in the email mapper.
                        if (!String.IsNullOrEmpty(objAttach.ContentID))
                            rdoAttachment.set_Fields(0x3712001E, objAttach.ContentID);
                        // The contact-photo flag is written only when true. The link ID goes with
                        // it only when it is also zero or more, so a negative link ID writes the
                        // flag alone.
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

            // Unlike the email mapper, an empty Body is not replaced by a prefix; the target body
            // is left alone.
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

            // CheckSum is copied only when positive.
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

            // Here the deferred delivery time does get the sentinel check, unlike in the email
            // mapper.
            if (distListItem.DeferredDeliveryTime != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
            {
                rdoDistLstObj.DeferredDeliveryTime = distListItem.DeferredDeliveryTime;
            }

            if (distListItem.DeleteAfterSubmit)
            {
                rdoDistLstObj.DeleteAfterSubmit = distListItem.DeleteAfterSubmit;
            }

            // The list's display name is copied only when non-empty.
            if (!String.IsNullOrEmpty(distListItem.DLName))
            {
                rdoDistLstObj.DLName = distListItem.DLName;
            }

            if (distListItem.DownloadPictures)
            {
                rdoDistLstObj.DownloadPictures = distListItem.DownloadPictures;
            }

            if (distListItem.ExpiryTime != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
            {
                rdoDistLstObj.ExpiryTime = distListItem.ExpiryTime;
            }

            // The flag due date follows the same sentinel rule as the other dates.
            if (distListItem.FlagDueBy != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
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

            // The HTML body is copied as a string only, with no charset handling as in the email
            // mapper.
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

            // Members are added one by one in list order, each with its name, email address and
            // type. A null list adds none, and an exception from AddMemberEx reaches the caller.
            if (distListItem.Members != null)
            {
                foreach (DistListEntry objEntry in distListItem.Members)
                {
                    rdoDistLstObj.AddMemberEx(objEntry.Name, objEntry.EmailID, objEntry.Type);
                }
            }

            // The source message class is kept as it is, unlike the email mapper, which forces its
            // class.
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

            // This mapper also copies the received-on-behalf-of entry ID, which the email mapper
            // does not.
            if (!String.IsNullOrEmpty(distListItem.ReceivedOnBehalfOfEntryID))
            {
                rdoDistLstObj.ReceivedOnBehalfOfEntryID = distListItem.ReceivedOnBehalfOfEntryID;
            }

            if (!String.IsNullOrEmpty(distListItem.ReceivedOnBehalfOfName))
            {
                rdoDistLstObj.ReceivedOnBehalfOfName = distListItem.ReceivedOnBehalfOfName;
            }

            if (distListItem.ReceivedTime != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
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

            // Written both ways, so the target always reflects the source flag.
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

            if (distListItem.ReminderTime != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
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

            // Every exported distribution list is marked sent; there is no draft case here.
            rdoDistLstObj.Sent = true;

            if (distListItem.SentOn != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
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

            // Written unconditionally as tag 0x0E070003, with the flags widened to long, even when
            // they are zero.
            rdoDistLstObj.set_Fields(0x0E070003, (long)distListItem.Flags);

            // A failure writing Contacts is swallowed without logging.
            try
            {
                if (!String.IsNullOrEmpty(distListItem.Contacts))
                    rdoDistLstObj.set_Fields("http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/853A101F", distListItem.Contacts);
            }
            catch
            {
            }

            // Returns true once all writes have run; exceptions inside the attachment loop never
            // change the result.
            return true;
		}

        /// <summary>
        /// Method to create a Redemption sticky note from a NoteItem: no reader family maps a note,
        /// so its class, subject, body and creation time (as SentOn) are copied.
        /// </summary>
        /// <param name="p_NoteItemObj">NoteItem object</param>
        /// <param name="p_RDONoteObj">Redemption Mail object</param>
        /// <returns>true</returns>
        public bool NoteItemToRDONote(NoteItem p_NoteItemObj, ref RDOMail p_RDONoteObj)
        {
            // Both arguments must be non-null; there is no check or catch here, so any exception
            // reaches the caller. The embedded-message helper catches it.
            p_RDONoteObj.MessageClass = "IPM.StickyNote";
            p_RDONoteObj.Subject = p_NoteItemObj.Subject;
            p_RDONoteObj.Body = p_NoteItemObj.Body;
            // The note's creation time becomes SentOn, whatever its value; there is no sentinel
            // check here.
            p_RDONoteObj.SentOn = p_NoteItemObj.CreationTime;
            // Always returns true, so the embedded helper adds every note that copies without an
            // exception.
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
            // The parent must convert to RDOMail; for any other object the as cast gives null and
            // the call returns false. The distribution-list mapper passes an RDODistListItem,
            // which converts as the assignments below also require.
            RDOMail objParent = p_objParent as RDOMail;
            if (objParent == null || p_objAttachment == null || p_objAttachment.EmbeddedMessage == null)
                return false;
            try
            {
                RDOMail objEmbedded = null;
                bool bMapped = false;
                // The mapper is chosen by the runtime type of the embedded item. A type matching
                // none of the branches leaves bMapped false, and nothing is added.
                object objItem = p_objAttachment.EmbeddedMessage;
                if (objItem is EmailItem)
                {
                    objEmbedded = new RDOMail();
                    // An embedded email is mapped as a non-draft, so it is marked sent. Its own
                    // attachments run back through this helper, so nesting is followed to any
                    // depth.
                    bMapped = EmailItemToRDOMail((EmailItem)objItem, ref objEmbedded, false);
                }
                else if (objItem is ContactItem)
                {
                    RDOContactItem objCont = new RDOContactItem();
                    // The mappers are virtual, so a reader family's override is the one used for
                    // embedded items as well.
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
                    objEmbedded = new RDOMail();
                    bMapped = NoteItemToRDONote((NoteItem)objItem, ref objEmbedded);
                }
                // When the mapper fails, no attachment is created and p_objRDOAttachment is left
                // as the caller passed it.
                if (!bMapped)
                    return false;
                // Attachment type 5 embeds the mapped item at the source position. An empty
                // display name falls back to the item's subject; for example, DisplayName "" with
                // subject "Minutes" gives "Minutes".
                p_objRDOAttachment = objParent.Attachments.Add(objEmbedded, 5, p_objAttachment.Position,
                    string.IsNullOrEmpty(p_objAttachment.DisplayName) ? objEmbedded.Subject : p_objAttachment.DisplayName);
                // Saves the new attachment. The caller keeps it through p_objRDOAttachment and
                // releases it.
                p_objRDOAttachment.Save();
                return true;
            }
            catch (Exception e)
            {
                // Logs and returns false. If Save threw, p_objRDOAttachment already holds the
                // attachment Add made.
                m_objLogFile.Fatal(e.Message);
                m_objLogFile.Fatal(e.StackTrace);
                return false;
            }
        }
    }
}
