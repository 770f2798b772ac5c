/*
 * Copies a recovered ContactItem into a Redemption RDOContactItem one field at a time, and skips
 * values that count as unset: null or empty strings, false flags, out-of-range numbers and the
 * 1/1/4500 sentinel date. Attachments are mapped first. A contact photo is written to a temp file
 * and passed to AddPicture, an embedded message goes to MapToRDOEmbeddedAttachmentObject, and
 * every other attachment is added as an RDO attachment whose COM wrapper is released after each
 * iteration. Most fields use typed setters on the target. Fields without one are written through
 * the Fields indexer, either by MAPI tag or by named-property URL. The method never calls Save on
 * the contact; it saves only plain attachments.
 */
using System;
using System.Linq;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Redemption;

namespace PrinoVex.Recovery.Email
{
    public partial class PSTReader32Bit : PSTReaderManager
    {
        /// <summary>
        /// Builds a temp-folder path that keeps the attachment's own file name, e.g.
        /// "photos\me.jpg" gives "&lt;temp&gt;\me.jpg". Some names fall back to GetTempFileName:
        /// null or empty, ".", "..", or any name that GetFileName rejects with ArgumentException.
        /// GetTempFileName creates a new empty file with a unique name and returns its path, so
        /// callers must expect the returned path to exist already.
        /// </summary>
        private static string GetTempPictureFilePath(string fileName)
        {
            try
            {
                // GetFileName keeps only the last path segment, so "a\b\c.png" becomes "c.png"
                // before it is joined to the temp folder.
                string name = System.IO.Path.GetFileName(fileName);
                // "." and ".." name directories rather than files, so they take the same fallback
                // as an empty name.
                if (!string.IsNullOrEmpty(name) && name != "." && name != "..")
                    return System.IO.Path.Combine(System.IO.Path.GetTempPath(), name);
            }
            catch (ArgumentException)
            {
            }

            // The file at this path already exists on disk. That is why the caller's first
            // CreateNew can fail and has to be retried after a delete.
            return System.IO.Path.GetTempFileName();
        }

        /// <summary>
        /// Maps p_ContactItemObj onto rdoContObj and returns true when every unguarded step
        /// succeeds. It returns false when either argument is null or when an unguarded step
        /// throws, such as a malformed ContactItemData entry or a typed setter that rejects a
        /// value. In that case the fields already written stay on rdoContObj and the later ones are
        /// never applied. NoInlining stops the JIT from inlining this method into its callers.
        /// rdoContObj is passed by ref but is never reassigned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool ContactItemToRDOCont(ContactItem p_ContactItemObj, ref RDOContactItem rdoContObj)
        {
            try
            {
                // A missing argument ends the mapping before anything is written, so a false
                // result from this check means rdoContObj is untouched.
                if (p_ContactItemObj == null || rdoContObj == null)
                    return false;

                // Only a positive value is copied. Zero or a negative value leaves the target's
                // own value in place.
                if (p_ContactItemObj._Reserved4 > 0)
                    rdoContObj._Reserved4 = p_ContactItemObj._Reserved4;

                // Boolean fields here and below are copied only when true, so a false source never
                // clears a flag that is already set on the target.
                if (p_ContactItemObj.AlternateRecipientAllowed == true)
                    rdoContObj.AlternateRecipientAllowed = p_ContactItemObj.AlternateRecipientAllowed;

                // A date equal to 1/1/4500 midnight counts as "no value" and leaves the target
                // date alone. The invariant culture makes the month-first text parse the same way
                // on every machine. Any other date is copied, including DateTime.MinValue. Every
                // date below uses the same sentinel test.
                if (p_ContactItemObj.Anniversary != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
                    rdoContObj.Anniversary = p_ContactItemObj.Anniversary;

                // Strings follow one rule throughout: null or empty is skipped, and anything else
                // is copied as is, whitespace included.
                if (!string.IsNullOrEmpty(p_ContactItemObj.AssistantName))
                    rdoContObj.AssistantName = p_ContactItemObj.AssistantName;

                if (!string.IsNullOrEmpty(p_ContactItemObj.AssistantTelephoneNumber))
                    rdoContObj.AssistantTelephoneNumber = p_ContactItemObj.AssistantTelephoneNumber;

                // Attachments are handled before the scalar fields. If one attachment fails, the
                // inner catch logs it and skips it, so the contact mapping carries on.
                if (p_ContactItemObj.Attachments != null)
                {
                    if (p_ContactItemObj.Attachments.Count > 0)
                    {
                        // Declared outside the loop so that the finally block can release
                        // whichever RDO attachment the current iteration created and then reset
                        // the variable to null.
                        Redemption.RDOAttachment iRDOAttachment = null;
                        // Marker for the current attachment. It is set to 1 only when the
                        // attachment's ContentID appears in the HTML body, or when there is no
                        // HTML body. It decides whether Hidden is copied.
                        int iEmbeddedAttachmentCntInSatisfiedForSave = 0;
                        // Running count of attachments that passed that ContentID test. After the
                        // loop it is compared with the total attachment count.
                        int iEmbeddedAttachmentCnt = 0;

                        // Each attachment takes exactly one of three routes: contact photo,
                        // embedded message, or plain attachment.
                        foreach (Attachment attachment in p_ContactItemObj.Attachments)
                        {
                            try
                            {
                                // A non-embedded attachment with no data has nothing to write, so
                                // it is skipped. It is never counted, so its presence alone stops
                                // the count check after the loop from matching.
                                if (attachment.IsEmbedded == false && attachment.AsArray == null)
                                    continue;

                                // Photo route. The bytes pass through a temp file because
                                // AddPicture is called with a file path rather than a byte array.
                                if (attachment.AttachmentContactPhoto)
                                {
                                    string pictureFilePath = GetTempPictureFilePath(attachment.FileName);
                                    FileStream fileStream = null;
                                    BinaryWriter binaryWriter = null;

                                    try
                                    {
                                        // CreateNew throws if the file already exists. One case is
                                        // the empty file GetTempFileName has just created.
                                        fileStream = new FileStream(pictureFilePath, FileMode.CreateNew, FileAccess.Write);
                                    }
                                    catch (Exception exceptionObj)
                                    {
                                        try
                                        {
                                            // The first open failed, so the existing file is
                                            // deleted and CreateNew is tried once more. fileStream
                                            // is always null here, because the constructor threw
                                            // before any assignment.
                                            if (fileStream == null)
                                            {
                                                System.IO.File.Delete(pictureFilePath);
                                                fileStream = new FileStream(pictureFilePath, FileMode.CreateNew, FileAccess.Write);
                                            }
                                        }
                                        catch (Exception exceptionObj1)
                                        {
                                            // Second fallback: a fresh unique temp file opened for
                                            // append. That file exists and is empty, so both
                                            // appending and the Seek start at offset zero. If this
                                            // also throws, the exception reaches the
                                            // per-attachment catch, which logs it and moves to the
                                            // next attachment.
                                            pictureFilePath = System.IO.Path.GetTempFileName();
                                            fileStream = new FileStream(pictureFilePath, System.IO.FileMode.Append, FileAccess.Write);
                                            fileStream.Seek(0, System.IO.SeekOrigin.Begin);
                                        }
                                    }
                                    // At this point each branch above has either opened a stream
                                    // or thrown out to the per-attachment catch.
                                    if (fileStream != null)
                                        binaryWriter = new BinaryWriter((Stream)fileStream);


                                    if (fileStream != null && binaryWriter != null)
                                    {
                                        try
                                        {
                                            // The order matters. Writer and stream are closed
                                            // before AddPicture so all bytes are flushed to disk
                                            // and the file is no longer held open. The file is
                                            // deleted only after AddPicture returns. Setting both
                                            // variables to null afterwards tells the finally block
                                            // they are already closed.
                                            binaryWriter.Write(attachment.AsArray);
                                            binaryWriter.Close();
                                            fileStream.Close();
                                            rdoContObj.AddPicture(pictureFilePath);
                                            System.IO.File.Delete(pictureFilePath);
                                            binaryWriter = null;
                                            fileStream = null;
                                        }
                                        catch (IOException e)
                                        {

                                        }
                                        finally
                                        {
                                            // Closes whatever is still open after an exception in
                                            // the write, AddPicture or delete. An IOException is
                                            // swallowed by the empty catch. Any other exception
                                            // type still runs this finally and then reaches the
                                            // per-attachment catch.
                                            if (binaryWriter != null)
                                                binaryWriter.Close();

                                            if (fileStream != null)
                                                fileStream.Close();
                                        }

                                        // Once a stream exists, the photo is finished here,
                                        // whether or not the write succeeded. The generic add
                                        // below runs only when no stream was opened.
                                        continue;
                                    }

                                    // Reached only when no stream was opened. The photo is then
                                    // stored as an ordinary attachment, carrying the photo marker
                                    // properties set below.
                                    iRDOAttachment = rdoContObj.Attachments.Add(attachment.AsArray, attachment.Type, attachment.Position, attachment.DisplayName);

                                    if (!string.IsNullOrEmpty(attachment.DisplayName))
                                        iRDOAttachment.DisplayName = attachment.DisplayName;

                                    if (!string.IsNullOrEmpty(attachment.FileName))
                                        iRDOAttachment.FileName = attachment.FileName;

                                    if (attachment.Hidden)
                                        iRDOAttachment.Hidden = attachment.Hidden;

                                    if (!string.IsNullOrEmpty(attachment.PathName))
                                        iRDOAttachment.PathName = attachment.PathName;

                                    if (attachment.Position > 0)
                                        iRDOAttachment.Position = attachment.Position;

                                    // The suffix 001E in this MAPI tag marks an 8-bit string. The
                                    // ContentID is written by tag through Fields.
                                    if (!string.IsNullOrEmpty(attachment.ContentID))
                                        iRDOAttachment.Fields[(int)0x3712001E] = attachment.ContentID;

                                    // The suffix 000B marks a boolean. The value is always true
                                    // here, because this route is taken only for photos.
                                    if (attachment.AttachmentContactPhoto)
                                        iRDOAttachment.Fields[(int)0x7FFF000B] = attachment.AttachmentContactPhoto;

                                    // The suffix 0003 marks a 32-bit integer. The link ID is
                                    // written when it is zero or more, so only a negative value is
                                    // left out.
                                    if (attachment.AttachmentContactPhoto && attachment.AttachmentLinkID >= 0)
                                        iRDOAttachment.Fields[(int)0x7FFA0003] = attachment.AttachmentLinkID;
                                }
                                else
                                {
                                    // Embedded route: the message carried inside the attachment is
                                    // passed on with nesting level 1 and the contact as the root
                                    // object. An attachment flagged as embedded but with no
                                    // message falls through to the plain add below.
                                    if (attachment.IsEmbedded == true && attachment.EmbeddedMessage != null)
                                    {
                                        int iLevel = 1;

                                        // rootObject is a separate object variable because the
                                        // callee takes the root by ref as object. rdoContObj
                                        // itself is not passed, so that call cannot replace it.
                                        object rootObject = rdoContObj;

                                        // iRDOAttachment is passed by ref, so the finally block
                                        // below releases whatever the callee leaves in it. The
                                        // continue skips the plain add, so embedded attachments
                                        // are never counted.
                                        MapToRDOEmbeddedAttachmentObject(iLevel, ref rootObject, ref iRDOAttachment, attachment);

                                        continue;
                                    }


                                    // Plain route. Attachments.Add receives the raw bytes,
                                    // attachment type, position and display name. DisplayName,
                                    // FileName, PathName and Position are then set again below,
                                    // each only when it holds a value.
                                    iRDOAttachment = rdoContObj.Attachments.Add(attachment.AsArray, attachment.Type, attachment.Position, attachment.DisplayName);

                                    // Reset for every attachment, so the Hidden test below depends
                                    // only on the current one.
                                    iEmbeddedAttachmentCntInSatisfiedForSave = 0;

                                    if (!string.IsNullOrEmpty(attachment.DisplayName))
                                        iRDOAttachment.DisplayName = attachment.DisplayName;

                                    if (!string.IsNullOrEmpty(attachment.FileName))
                                        iRDOAttachment.FileName = attachment.FileName;

                                    if (!string.IsNullOrEmpty(attachment.PathName))
                                        iRDOAttachment.PathName = attachment.PathName;

                                    if (attachment.Position > 0)
                                        iRDOAttachment.Position = attachment.Position;

                                    if (!string.IsNullOrEmpty(attachment.ContentID))
                                    {
                                        // The ContentID is always written when present; only the
                                        // counting below depends on the HTML body.
                                        iRDOAttachment.Fields[(int)0x3712001E] = attachment.ContentID;

                                        // The attachment is counted when there is no HTML body, or
                                        // when the HTML body contains its ContentID as a
                                        // case-sensitive substring. Example: ContentID "image001"
                                        // with a body containing "cid:image001" is counted. An
                                        // empty HTMLBody string is not null and contains no
                                        // ContentID, so it does not count.
                                        if (p_ContactItemObj.HTMLBody == null || (p_ContactItemObj.HTMLBody != null && p_ContactItemObj.HTMLBody.IndexOf(attachment.ContentID) != -1))
                                        {
                                            iEmbeddedAttachmentCntInSatisfiedForSave = 1;
                                            iEmbeddedAttachmentCnt++;
                                        }
                                    }

                                    // Hidden is copied only for an attachment that was counted.
                                    // Any other attachment keeps whatever Hidden value the new RDO
                                    // attachment already has.
                                    if (iEmbeddedAttachmentCntInSatisfiedForSave == 1 && attachment.Hidden)
                                        iRDOAttachment.Hidden = attachment.Hidden;

                                    if (attachment.AttachmentContactPhoto)
                                        iRDOAttachment.Fields[(int)0x7FFF000B] = attachment.AttachmentContactPhoto;

                                    // Save is called here only on the plain route; the photo and
                                    // embedded routes never reach this line.
                                    iRDOAttachment.Save();
                                }
                            }
                            catch (Exception exceptionObj)
                            {
                                // The message and stack trace go to the shared log at Fatal level,
                                // and the loop moves on; one bad attachment does not end the
                                // contact mapping.
                                PSTReaderManager.m_objLogFile.Fatal(exceptionObj.Message);
                                PSTReaderManager.m_objLogFile.Fatal(exceptionObj.StackTrace);

                                continue;
                            }
                            finally
                            {
                                // Runs after every iteration, including each continue, so every
                                // COM wrapper is released before the variable is reused. The
                                // IsComObject check skips anything that is not a runtime-callable
                                // wrapper.
                                if (iRDOAttachment != null && Marshal.IsComObject(iRDOAttachment))
                                    Marshal.ReleaseComObject(iRDOAttachment);

                                iRDOAttachment = null;
                            }

                        }

                        try
                        {
                            // Count is read again here. Example: three attachments that are all
                            // referenced images with ContentIDs give 3 == 3, so the field is
                            // written. If one of the three is a photo or an embedded message, the
                            // count stays at 2 and nothing is written.
                            if (iEmbeddedAttachmentCnt == p_ContactItemObj.Attachments.Count)
                            {
                                // The URL ends in 000B, the boolean type, so true is written. A
                                // failure here is swallowed and does not change the result.
                                rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/8514000B"] = true;
                            }
                        }
                        catch (Exception exceptionObj)
                        {

                        }
                    }
                }

                if (p_ContactItemObj.AutoForwarded == true)
                    rdoContObj.AutoForwarded = p_ContactItemObj.AutoForwarded;

                if (!string.IsNullOrEmpty(p_ContactItemObj.BCC))
                    rdoContObj.BCC = p_ContactItemObj.BCC;

                if (!string.IsNullOrEmpty(p_ContactItemObj.BillingInformation))
                    rdoContObj.BillingInformation = p_ContactItemObj.BillingInformation;

                if (p_ContactItemObj.Birthday != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
                    rdoContObj.Birthday = p_ContactItemObj.Birthday;

                if (!string.IsNullOrEmpty(p_ContactItemObj.Body))
                    rdoContObj.Body = p_ContactItemObj.Body;

                // Only body formats 1 to 3 are copied. A value of 0 or anything above 3 leaves the
                // target's format alone.
                if ((p_ContactItemObj.BodyFormat > 0) && (p_ContactItemObj.BodyFormat < 4))
                    rdoContObj.BodyFormat = p_ContactItemObj.BodyFormat;

                if (!string.IsNullOrEmpty(p_ContactItemObj.Business2TelephoneNumber))
                    rdoContObj.Business2TelephoneNumber = p_ContactItemObj.Business2TelephoneNumber;

                if (!string.IsNullOrEmpty(p_ContactItemObj.BusinessAddressCity))
                    rdoContObj.BusinessAddressCity = p_ContactItemObj.BusinessAddressCity;

                if (!string.IsNullOrEmpty(p_ContactItemObj.BusinessAddressCountry))
                    rdoContObj.BusinessAddressCountry = p_ContactItemObj.BusinessAddressCountry;

                if (!string.IsNullOrEmpty(p_ContactItemObj.BusinessAddressPostalCode))
                    rdoContObj.BusinessAddressPostalCode = p_ContactItemObj.BusinessAddressPostalCode;

                if (!string.IsNullOrEmpty(p_ContactItemObj.BusinessAddressPostOfficeBox))
                    rdoContObj.BusinessAddressPostOfficeBox = p_ContactItemObj.BusinessAddressPostOfficeBox;

                if (!string.IsNullOrEmpty(p_ContactItemObj.BusinessAddressState))
                    rdoContObj.BusinessAddressState = p_ContactItemObj.BusinessAddressState;

                if (!string.IsNullOrEmpty(p_ContactItemObj.BusinessAddressStreet))
                    rdoContObj.BusinessAddressStreet = p_ContactItemObj.BusinessAddressStreet;

                if (!string.IsNullOrEmpty(p_ContactItemObj.BusinessAddress))
                    rdoContObj.BusinessAddress = p_ContactItemObj.BusinessAddress;

                if (!string.IsNullOrEmpty(p_ContactItemObj.BusinessFaxNumber))
                    rdoContObj.BusinessFaxNumber = p_ContactItemObj.BusinessFaxNumber;

                if (!string.IsNullOrEmpty(p_ContactItemObj.BusinessHomePage))
                    rdoContObj.BusinessHomePage = p_ContactItemObj.BusinessHomePage;

                if (!string.IsNullOrEmpty(p_ContactItemObj.BusinessTelephoneNumber))
                    rdoContObj.BusinessTelephoneNumber = p_ContactItemObj.BusinessTelephoneNumber;

                if (!string.IsNullOrEmpty(p_ContactItemObj.CallbackTelephoneNumber))
                    rdoContObj.CallbackTelephoneNumber = p_ContactItemObj.CallbackTelephoneNumber;

                if (!string.IsNullOrEmpty(p_ContactItemObj.CarTelephoneNumber))
                    rdoContObj.CarTelephoneNumber = p_ContactItemObj.CarTelephoneNumber;

                if (!string.IsNullOrEmpty(p_ContactItemObj.Categories))
                    rdoContObj.Categories = p_ContactItemObj.Categories;

                if (!string.IsNullOrEmpty(p_ContactItemObj.CC))
                    rdoContObj.CC = p_ContactItemObj.CC;

                if (!string.IsNullOrEmpty(p_ContactItemObj.Children))
                    rdoContObj.Children = p_ContactItemObj.Children;

                if (!string.IsNullOrEmpty(p_ContactItemObj.Companies))
                    rdoContObj.Companies = p_ContactItemObj.Companies;

                if (!string.IsNullOrEmpty(p_ContactItemObj.CompanyMainTelephoneNumber))
                    rdoContObj.CompanyMainTelephoneNumber = p_ContactItemObj.CompanyMainTelephoneNumber;

                if (!string.IsNullOrEmpty(p_ContactItemObj.CompanyName))
                    rdoContObj.CompanyName = p_ContactItemObj.CompanyName;

                if (!string.IsNullOrEmpty(p_ContactItemObj.ComputerNetworkName))
                    rdoContObj.ComputerNetworkName = p_ContactItemObj.ComputerNetworkName;

                // This write has no local catch, so a failure here ends the mapping with false.
                // The same URL is written again near the end inside its own try.
                if (!string.IsNullOrEmpty(p_ContactItemObj.Contacts))
                    rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/853A101F"] = p_ContactItemObj.Contacts;

                if (!string.IsNullOrEmpty(p_ContactItemObj.ContactAccount))
                    rdoContObj.ContactAccount = p_ContactItemObj.ContactAccount;

                if (!string.IsNullOrEmpty(p_ContactItemObj.ConversationTopic))
                    rdoContObj.ConversationTopic = p_ContactItemObj.ConversationTopic;

                if (!string.IsNullOrEmpty(p_ContactItemObj.CustomerID))
                    rdoContObj.CustomerID = p_ContactItemObj.CustomerID;

                // ContactItemData is a comma-separated list of integers. For example, "10,20,30"
                // becomes boxed longs 10, 20 and 30, stored as an object array under a named field
                // whose suffix 1003 marks multi-valued 32-bit integers.
                if (!string.IsNullOrEmpty(p_ContactItemObj.ContactItemData))
                {
                    // There is no trimming or removal of empty entries. An empty piece, such as
                    // the middle of "1,,2", or a non-numeric piece makes long.Parse throw, which
                    // ends the whole mapping with false before any later field is written.
                    string[] totalStr = p_ContactItemObj.ContactItemData.Split(new char[] { ',' });

                    if (totalStr.Length > 0)
                    {
                        object[] strArray = new object[totalStr.Length];
                        int i = 0;
                        foreach (var str in totalStr)
                        {
                            // i advances once per piece, so it stays in step with totalStr and
                            // every slot of strArray is filled.
                            strArray[i++] = long.Parse(str);
                        }

                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80071003"] = strArray;
                    }
                }

                if (p_ContactItemObj.DeferredDeliveryTime != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
                    rdoContObj.DeferredDeliveryTime = p_ContactItemObj.DeferredDeliveryTime;

                if (p_ContactItemObj.DeleteAfterSubmit == true)
                    rdoContObj.DeleteAfterSubmit = p_ContactItemObj.DeleteAfterSubmit;

                if (!string.IsNullOrEmpty(p_ContactItemObj.Department))
                    rdoContObj.Department = p_ContactItemObj.Department;

                if (p_ContactItemObj.DownloadPictures == true)
                    rdoContObj.DownloadPictures = p_ContactItemObj.DownloadPictures;

                if (!string.IsNullOrEmpty(p_ContactItemObj.Email1Address))
                    rdoContObj.Email1Address = p_ContactItemObj.Email1Address;

                if (!string.IsNullOrEmpty(p_ContactItemObj.Email1AddressType))
                    rdoContObj.Email1AddressType = p_ContactItemObj.Email1AddressType;

                if (!string.IsNullOrEmpty(p_ContactItemObj.Email1DisplayName))
                    rdoContObj.Email1DisplayName = p_ContactItemObj.Email1DisplayName;

                if (!string.IsNullOrEmpty(p_ContactItemObj.Email1EntryID))
                    rdoContObj.Email1EntryID = p_ContactItemObj.Email1EntryID;

                if (!string.IsNullOrEmpty(p_ContactItemObj.Email2Address))
                    rdoContObj.Email2Address = p_ContactItemObj.Email2Address;

                if (!string.IsNullOrEmpty(p_ContactItemObj.Email2AddressType))
                    rdoContObj.Email2AddressType = p_ContactItemObj.Email2AddressType;

                if (!string.IsNullOrEmpty(p_ContactItemObj.Email2DisplayName))
                    rdoContObj.Email2DisplayName = p_ContactItemObj.Email2DisplayName;

                if (!string.IsNullOrEmpty(p_ContactItemObj.Email2EntryID))
                    rdoContObj.Email2EntryID = p_ContactItemObj.Email2EntryID;

                if (!string.IsNullOrEmpty(p_ContactItemObj.Email3Address))
                    rdoContObj.Email3Address = p_ContactItemObj.Email3Address;

                if (!string.IsNullOrEmpty(p_ContactItemObj.Email3AddressType))
                    rdoContObj.Email3AddressType = p_ContactItemObj.Email3AddressType;

                if (!string.IsNullOrEmpty(p_ContactItemObj.Email3DisplayName))
                    rdoContObj.Email3DisplayName = p_ContactItemObj.Email3DisplayName;

                if (!string.IsNullOrEmpty(p_ContactItemObj.Email3EntryID))
                    rdoContObj.Email3EntryID = p_ContactItemObj.Email3EntryID;

                if (p_ContactItemObj.ExpiryTime != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
                    rdoContObj.ExpiryTime = p_ContactItemObj.ExpiryTime;

                if (!string.IsNullOrEmpty(p_ContactItemObj.FileAs))
                    rdoContObj.FileAs = p_ContactItemObj.FileAs;

                if (!string.IsNullOrEmpty(p_ContactItemObj.FirstName))
                    rdoContObj.FirstName = p_ContactItemObj.FirstName;

                if (p_ContactItemObj.FlagDueBy != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
                    rdoContObj.FlagDueBy = p_ContactItemObj.FlagDueBy;

                // Only flag icons 1 to 6 are copied; 0 and larger values are skipped.
                if (p_ContactItemObj.FlagIcon > 0 && p_ContactItemObj.FlagIcon <= 6)
                    rdoContObj.FlagIcon = p_ContactItemObj.FlagIcon;

                if (!string.IsNullOrEmpty(p_ContactItemObj.FlagRequest))
                    rdoContObj.FlagRequest = p_ContactItemObj.FlagRequest;

                // Any positive flag status is copied. Unlike FlagIcon, there is no upper bound.
                if (p_ContactItemObj.FlagStatus > 0)
                    rdoContObj.FlagStatus = p_ContactItemObj.FlagStatus;

                if (!string.IsNullOrEmpty(p_ContactItemObj.FTPSite))
                    rdoContObj.FTPSite = p_ContactItemObj.FTPSite;

                if (!string.IsNullOrEmpty(p_ContactItemObj.FullName))
                    rdoContObj.FullName = p_ContactItemObj.FullName;

                // Only 1 and 2 are cast to rdoGender. A value of 0, or anything from 3 up, leaves
                // the target unchanged.
                if (p_ContactItemObj.Gender > 0 && p_ContactItemObj.Gender < 3)
                    rdoContObj.Gender = (rdoGender)p_ContactItemObj.Gender;

                if (!string.IsNullOrEmpty(p_ContactItemObj.GovernmentIDNumber))
                    rdoContObj.GovernmentIDNumber = p_ContactItemObj.GovernmentIDNumber;

                if (p_ContactItemObj.HidePaperClip == true)
                    rdoContObj.HidePaperClip = p_ContactItemObj.HidePaperClip;

                if (!string.IsNullOrEmpty(p_ContactItemObj.Hobby))
                    rdoContObj.Hobby = p_ContactItemObj.Hobby;

                if (!string.IsNullOrEmpty(p_ContactItemObj.Home2TelephoneNumber))
                    rdoContObj.Home2TelephoneNumber = p_ContactItemObj.Home2TelephoneNumber;

                if (!string.IsNullOrEmpty(p_ContactItemObj.HomeAddressCity))
                    rdoContObj.HomeAddressCity = p_ContactItemObj.HomeAddressCity;

                if (!string.IsNullOrEmpty(p_ContactItemObj.HomeAddressCountry))
                    rdoContObj.HomeAddressCountry = p_ContactItemObj.HomeAddressCountry;

                if (!string.IsNullOrEmpty(p_ContactItemObj.HomeAddressPostalCode))
                    rdoContObj.HomeAddressPostalCode = p_ContactItemObj.HomeAddressPostalCode;

                if (!string.IsNullOrEmpty(p_ContactItemObj.HomeAddressPostOfficeBox))
                    rdoContObj.HomeAddressPostOfficeBox = p_ContactItemObj.HomeAddressPostOfficeBox;

                if (!string.IsNullOrEmpty(p_ContactItemObj.HomeAddressState))
                    rdoContObj.HomeAddressState = p_ContactItemObj.HomeAddressState;

                if (!string.IsNullOrEmpty(p_ContactItemObj.HomeAddressStreet))
                    rdoContObj.HomeAddressStreet = p_ContactItemObj.HomeAddressStreet;

                if (!string.IsNullOrEmpty(p_ContactItemObj.HomeAddress))
                    rdoContObj.HomeAddress = p_ContactItemObj.HomeAddress;

                if (!string.IsNullOrEmpty(p_ContactItemObj.HomeFaxNumber))
                    rdoContObj.HomeFaxNumber = p_ContactItemObj.HomeFaxNumber;

                if (!string.IsNullOrEmpty(p_ContactItemObj.HomeTelephoneNumber))
                    rdoContObj.HomeTelephoneNumber = p_ContactItemObj.HomeTelephoneNumber;

                if (!string.IsNullOrEmpty(p_ContactItemObj.HTMLBody))
                    rdoContObj.HTMLBody = p_ContactItemObj.HTMLBody;

                if (!string.IsNullOrEmpty(p_ContactItemObj.IMAddress))
                    rdoContObj.IMAddress = p_ContactItemObj.IMAddress;

                // Only 1 and 2 are copied, so an importance of 0 is never written and the target
                // keeps its own value.
                if (p_ContactItemObj.Importance > 0 && p_ContactItemObj.Importance <= 2)
                    rdoContObj.Importance = p_ContactItemObj.Importance;

                if (!string.IsNullOrEmpty(p_ContactItemObj.Initials))
                    rdoContObj.Initials = p_ContactItemObj.Initials;

                // Any positive code page is copied; zero counts as unset.
                if (p_ContactItemObj.InternetCodepage > 0)
                    rdoContObj.InternetCodepage = p_ContactItemObj.InternetCodepage;

                if (!string.IsNullOrEmpty(p_ContactItemObj.InternetFreeBusyAddress))
                    rdoContObj.InternetFreeBusyAddress = p_ContactItemObj.InternetFreeBusyAddress;

                if (!string.IsNullOrEmpty(p_ContactItemObj.ISDNNumber))
                    rdoContObj.ISDNNumber = p_ContactItemObj.ISDNNumber;

                if (!string.IsNullOrEmpty(p_ContactItemObj.JobTitle))
                    rdoContObj.JobTitle = p_ContactItemObj.JobTitle;

                if (p_ContactItemObj.Journal == true)
                    rdoContObj.Journal = p_ContactItemObj.Journal;

                if (!string.IsNullOrEmpty(p_ContactItemObj.Language))
                    rdoContObj.Language = p_ContactItemObj.Language;

                if (!string.IsNullOrEmpty(p_ContactItemObj.LastName))
                    rdoContObj.LastName = p_ContactItemObj.LastName;

                if (!string.IsNullOrEmpty(p_ContactItemObj.MailingAddressCity))
                    rdoContObj.MailingAddressCity = p_ContactItemObj.MailingAddressCity;

                if (!string.IsNullOrEmpty(p_ContactItemObj.MailingAddressCountry))
                    rdoContObj.MailingAddressCountry = p_ContactItemObj.MailingAddressCountry;

                if (!string.IsNullOrEmpty(p_ContactItemObj.MailingAddressPostalCode))
                    rdoContObj.MailingAddressPostalCode = p_ContactItemObj.MailingAddressPostalCode;

                if (!string.IsNullOrEmpty(p_ContactItemObj.MailingAddressPostOfficeBox))
                    rdoContObj.MailingAddressPostOfficeBox = p_ContactItemObj.MailingAddressPostOfficeBox;

                if (!string.IsNullOrEmpty(p_ContactItemObj.MailingAddressState))
                    rdoContObj.MailingAddressState = p_ContactItemObj.MailingAddressState;

                if (!string.IsNullOrEmpty(p_ContactItemObj.MailingAddressStreet))
                    rdoContObj.MailingAddressStreet = p_ContactItemObj.MailingAddressStreet;

                if (!string.IsNullOrEmpty(p_ContactItemObj.MailingAddress))
                    rdoContObj.MailingAddress = p_ContactItemObj.MailingAddress;

                if (!string.IsNullOrEmpty(p_ContactItemObj.ManagerName))
                    rdoContObj.ManagerName = p_ContactItemObj.ManagerName;

                // The target class ends up "IPM.Contact" in every case. An exact match is copied,
                // and any other value, empty or different, is replaced by the same literal.
                if (!string.IsNullOrEmpty(p_ContactItemObj.MessageClass) && "IPM.Contact" == p_ContactItemObj.MessageClass)
                    rdoContObj.MessageClass = p_ContactItemObj.MessageClass;
                else
                    rdoContObj.MessageClass = "IPM.Contact";

                if (!string.IsNullOrEmpty(p_ContactItemObj.MiddleName))
                    rdoContObj.MiddleName = p_ContactItemObj.MiddleName;

                if (!string.IsNullOrEmpty(p_ContactItemObj.Mileage))
                    rdoContObj.Mileage = p_ContactItemObj.Mileage;

                if (!string.IsNullOrEmpty(p_ContactItemObj.MobileTelephoneNumber))
                    rdoContObj.MobileTelephoneNumber = p_ContactItemObj.MobileTelephoneNumber;

                if (!string.IsNullOrEmpty(p_ContactItemObj.NetMeetingAlias))
                    rdoContObj.NetMeetingAlias = p_ContactItemObj.NetMeetingAlias;

                if (!string.IsNullOrEmpty(p_ContactItemObj.NetMeetingServer))
                    rdoContObj.NetMeetingServer = p_ContactItemObj.NetMeetingServer;

                if (!string.IsNullOrEmpty(p_ContactItemObj.NickName))
                    rdoContObj.NickName = p_ContactItemObj.NickName;

                if (p_ContactItemObj.NoAging == true)
                    rdoContObj.NoAging = p_ContactItemObj.NoAging;

                if (!string.IsNullOrEmpty(p_ContactItemObj.OfficeLocation))
                    rdoContObj.OfficeLocation = p_ContactItemObj.OfficeLocation;

                if (!string.IsNullOrEmpty(p_ContactItemObj.OrganizationalIDNumber))
                    rdoContObj.OrganizationalIDNumber = p_ContactItemObj.OrganizationalIDNumber;

                if (p_ContactItemObj.OriginatorDeliveryReportRequested == true)
                    rdoContObj.OriginatorDeliveryReportRequested = p_ContactItemObj.OriginatorDeliveryReportRequested;

                if (!string.IsNullOrEmpty(p_ContactItemObj.OtherAddressCity))
                    rdoContObj.OtherAddressCity = p_ContactItemObj.OtherAddressCity;

                if (!string.IsNullOrEmpty(p_ContactItemObj.OtherAddressCountry))
                    rdoContObj.OtherAddressCountry = p_ContactItemObj.OtherAddressCountry;

                if (!string.IsNullOrEmpty(p_ContactItemObj.OtherAddressPostalCode))
                    rdoContObj.OtherAddressPostalCode = p_ContactItemObj.OtherAddressPostalCode;

                if (!string.IsNullOrEmpty(p_ContactItemObj.OtherAddressPostOfficeBox))
                    rdoContObj.OtherAddressPostOfficeBox = p_ContactItemObj.OtherAddressPostOfficeBox;

                if (!string.IsNullOrEmpty(p_ContactItemObj.OtherAddressState))
                    rdoContObj.OtherAddressState = p_ContactItemObj.OtherAddressState;

                if (!string.IsNullOrEmpty(p_ContactItemObj.OtherAddressStreet))
                    rdoContObj.OtherAddressStreet = p_ContactItemObj.OtherAddressStreet;

                if (!string.IsNullOrEmpty(p_ContactItemObj.OtherAddress))
                    rdoContObj.OtherAddress = p_ContactItemObj.OtherAddress;

                if (!string.IsNullOrEmpty(p_ContactItemObj.OtherFaxNumber))
                    rdoContObj.OtherFaxNumber = p_ContactItemObj.OtherFaxNumber;

                if (!string.IsNullOrEmpty(p_ContactItemObj.OtherTelephoneNumber))
                    rdoContObj.OtherTelephoneNumber = p_ContactItemObj.OtherTelephoneNumber;

                if (!string.IsNullOrEmpty(p_ContactItemObj.PagerNumber))
                    rdoContObj.PagerNumber = p_ContactItemObj.PagerNumber;

                if (!string.IsNullOrEmpty(p_ContactItemObj.PersonalHomePage))
                    rdoContObj.PersonalHomePage = p_ContactItemObj.PersonalHomePage;

                if (!string.IsNullOrEmpty(p_ContactItemObj.PrimaryTelephoneNumber))
                    rdoContObj.PrimaryTelephoneNumber = p_ContactItemObj.PrimaryTelephoneNumber;

                if (!string.IsNullOrEmpty(p_ContactItemObj.Profession))
                    rdoContObj.Profession = p_ContactItemObj.Profession;

                if (!string.IsNullOrEmpty(p_ContactItemObj.RadioTelephoneNumber))
                    rdoContObj.RadioTelephoneNumber = p_ContactItemObj.RadioTelephoneNumber;

                if (p_ContactItemObj.ReadReceiptRequested == true)
                    rdoContObj.ReadReceiptRequested = p_ContactItemObj.ReadReceiptRequested;

                if (!string.IsNullOrEmpty(p_ContactItemObj.ReceivedByName))
                    rdoContObj.ReceivedByName = p_ContactItemObj.ReceivedByName;

                if (!string.IsNullOrEmpty(p_ContactItemObj.ReceivedOnBehalfOfName))
                    rdoContObj.ReceivedOnBehalfOfName = p_ContactItemObj.ReceivedOnBehalfOfName;

                if (p_ContactItemObj.ReceivedTime != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
                    rdoContObj.ReceivedTime = p_ContactItemObj.ReceivedTime;

                if (p_ContactItemObj.RecipientReassignmentProhibited == true)
                    rdoContObj.RecipientReassignmentProhibited = p_ContactItemObj.RecipientReassignmentProhibited;

                if (!string.IsNullOrEmpty(p_ContactItemObj.ReferredBy))
                    rdoContObj.ReferredBy = p_ContactItemObj.ReferredBy;

                if (p_ContactItemObj.ReminderOverrideDefault == true)
                    rdoContObj.ReminderOverrideDefault = p_ContactItemObj.ReminderOverrideDefault;

                if (p_ContactItemObj.ReminderPlaySound == true)
                    rdoContObj.ReminderPlaySound = p_ContactItemObj.ReminderPlaySound;

                // Unlike the other flags, ReminderSet is always written. A false source therefore
                // clears a reminder flag already set on the target.
                if (p_ContactItemObj.ReminderSet == true)
                    rdoContObj.ReminderSet = true;
                else
                    rdoContObj.ReminderSet = false;

                if (!string.IsNullOrEmpty(p_ContactItemObj.ReminderSoundFile))
                    rdoContObj.ReminderSoundFile = p_ContactItemObj.ReminderSoundFile;

                if (p_ContactItemObj.ReminderTime != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
                    rdoContObj.ReminderTime = p_ContactItemObj.ReminderTime;

                // RTFBody is applied after Body and HTMLBody, which were set earlier in this
                // method.
                if (!string.IsNullOrEmpty(p_ContactItemObj.RTFBody))
                    rdoContObj.RTFBody = p_ContactItemObj.RTFBody;

                // Values 1 to 3 are cast to rdoMailingAddress; 0 and anything above 3 are skipped.
                if (p_ContactItemObj.SelectedMailingAddress > 0 && p_ContactItemObj.SelectedMailingAddress < 4)
                    rdoContObj.SelectedMailingAddress = (rdoMailingAddress)p_ContactItemObj.SelectedMailingAddress;

                if (!string.IsNullOrEmpty(p_ContactItemObj.SenderEmailAddress))
                    rdoContObj.SenderEmailAddress = p_ContactItemObj.SenderEmailAddress;

                if (!string.IsNullOrEmpty(p_ContactItemObj.SenderEmailType))
                    rdoContObj.SenderEmailType = p_ContactItemObj.SenderEmailType;

                if (!string.IsNullOrEmpty(p_ContactItemObj.SenderEntryID))
                    rdoContObj.SenderEntryID = p_ContactItemObj.SenderEntryID;

                if (!string.IsNullOrEmpty(p_ContactItemObj.SenderName))
                    rdoContObj.SenderName = p_ContactItemObj.SenderName;

                // Sensitivity accepts 0 to 3, so unlike Importance a zero value is copied.
                if (p_ContactItemObj.Sensitivity >= 0 && p_ContactItemObj.Sensitivity < 4)
                    rdoContObj.Sensitivity = p_ContactItemObj.Sensitivity;

                if (p_ContactItemObj.SentOn != DateTime.Parse("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
                    rdoContObj.SentOn = p_ContactItemObj.SentOn;

                if (!string.IsNullOrEmpty(p_ContactItemObj.SentOnBehalfOfEmailAddress))
                    rdoContObj.SentOnBehalfOfEmailAddress = p_ContactItemObj.SentOnBehalfOfEmailAddress;

                if (!string.IsNullOrEmpty(p_ContactItemObj.SentOnBehalfOfEmailType))
                    rdoContObj.SentOnBehalfOfEmailType = p_ContactItemObj.SentOnBehalfOfEmailType;

                if (!string.IsNullOrEmpty(p_ContactItemObj.SentOnBehalfOfEntryID))
                    rdoContObj.SentOnBehalfOfEntryID = p_ContactItemObj.SentOnBehalfOfEntryID;

                if (!string.IsNullOrEmpty(p_ContactItemObj.SentOnBehalfOfName))
                    rdoContObj.SentOnBehalfOfName = p_ContactItemObj.SentOnBehalfOfName;

                if (!string.IsNullOrEmpty(p_ContactItemObj.Spouse))
                    rdoContObj.Spouse = p_ContactItemObj.Spouse;

                if (!string.IsNullOrEmpty(p_ContactItemObj.Subject))
                    rdoContObj.Subject = p_ContactItemObj.Subject;

                if (!string.IsNullOrEmpty(p_ContactItemObj.Suffix))
                    rdoContObj.Suffix = p_ContactItemObj.Suffix;

                if (!string.IsNullOrEmpty(p_ContactItemObj.TelexNumber))
                    rdoContObj.TelexNumber = p_ContactItemObj.TelexNumber;

                if (!string.IsNullOrEmpty(p_ContactItemObj.Title))
                    rdoContObj.Title = p_ContactItemObj.Title;

                if (!string.IsNullOrEmpty(p_ContactItemObj.To))
                    rdoContObj.To = p_ContactItemObj.To;

                if (!string.IsNullOrEmpty(p_ContactItemObj.TTYTDDTelephoneNumber))
                    rdoContObj.TTYTDDTelephoneNumber = p_ContactItemObj.TTYTDDTelephoneNumber;

                if (p_ContactItemObj.UnRead == true)
                    rdoContObj.UnRead = p_ContactItemObj.UnRead;

                if (!string.IsNullOrEmpty(p_ContactItemObj.User1))
                    rdoContObj.User1 = p_ContactItemObj.User1;

                if (!string.IsNullOrEmpty(p_ContactItemObj.User2))
                    rdoContObj.User2 = p_ContactItemObj.User2;

                if (!string.IsNullOrEmpty(p_ContactItemObj.User3))
                    rdoContObj.User3 = p_ContactItemObj.User3;

                if (!string.IsNullOrEmpty(p_ContactItemObj.User4))
                    rdoContObj.User4 = p_ContactItemObj.User4;

                if (!string.IsNullOrEmpty(p_ContactItemObj.UserCertificate))
                    rdoContObj.UserCertificate = p_ContactItemObj.UserCertificate;

                // Each user property is added as text with the UDefProp's name, whatever the type
                // of its value. An Add failure has no local catch and ends the mapping with false.
                if (p_ContactItemObj.UserProperties != null)
                {
                    foreach (UDefProp udef in p_ContactItemObj.UserProperties)
                    {
                        // olText is passed both as the property type and as the last argument,
                        // with null between them. The value is assigned on the next step.
                        RDOUserProperty userProperty = rdoContObj.UserProperties.Add(udef.name, rdoUserPropertyType.olText, null, rdoUserPropertyType.olText);

                        userProperty.Value = udef.value;
                    }
                }

                if (!string.IsNullOrEmpty(p_ContactItemObj.VotingOptions))
                    rdoContObj.VotingOptions = p_ContactItemObj.VotingOptions;

                if (!string.IsNullOrEmpty(p_ContactItemObj.VotingResponse))
                    rdoContObj.VotingResponse = p_ContactItemObj.VotingResponse;

                if (!string.IsNullOrEmpty(p_ContactItemObj.WebPage))
                    rdoContObj.WebPage = p_ContactItemObj.WebPage;

                if (!string.IsNullOrEmpty(p_ContactItemObj.YomiCompanyName))
                    rdoContObj.YomiCompanyName = p_ContactItemObj.YomiCompanyName;

                if (!string.IsNullOrEmpty(p_ContactItemObj.YomiFirstName))
                    rdoContObj.YomiFirstName = p_ContactItemObj.YomiFirstName;

                if (!string.IsNullOrEmpty(p_ContactItemObj.YomiLastName))
                    rdoContObj.YomiLastName = p_ContactItemObj.YomiLastName;

                // Flags is always written, even when zero, under a tag whose suffix 0003 marks a
                // 32-bit integer; the value is cast to long first. This write has no local catch,
                // so a failure yields false.
                rdoContObj.Fields[(int)0x0E070003] = (long)p_ContactItemObj.Flags;

                // From here on, each field sits in its own try with an empty catch. A rejected tag
                // or value skips only that field, and the method can still return true.
                try
                {
                    // Here the tag is passed to the Fields indexer as a hex string rather than an
                    // int. The write is guarded like the rest of this block.
                    if (p_ContactItemObj.ReplyRequested == true)
                        rdoContObj.Fields["0x0C17000B"] = p_ContactItemObj.ReplyRequested;
                }
                catch (Exception exceptionObj)
                {

                }

                try
                {
                    if (p_ContactItemObj.ResponseRequested == true)
                        rdoContObj.Fields["0x0063000B"] = p_ContactItemObj.ResponseRequested;
                }
                catch (Exception exceptionObj)
                {

                }

                try
                {
                    // Only a positive number of minutes is written, cast to int to match the
                    // integer type suffix 0003; zero is skipped.
                    if (p_ContactItemObj.ReminderMinutesBeforeStart > 0)
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/85010003"] = (int)p_ContactItemObj.ReminderMinutesBeforeStart;
                }
                catch (Exception exceptionObj)
                {

                }

                try
                {
                    // Only a positive task mode is written, cast to int; zero is skipped.
                    if (p_ContactItemObj.TaskMode > 0)
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/85180003"] = (int)p_ContactItemObj.TaskMode;
                }
                catch (Exception exceptionObj)
                {

                }

                try
                {
                    // The fax fields are Unicode strings, shown by the 001F suffix, in the
                    // {00062004} named-property set. Each is written only when non-empty, and each
                    // failure is ignored on its own.
                    if (!string.IsNullOrEmpty(p_ContactItemObj.Fax2EmailAddress))
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80C3001F"] = p_ContactItemObj.Fax2EmailAddress;
                }
                catch (Exception exceptionObj)
                {

                }

                try
                {
                    if (!string.IsNullOrEmpty(p_ContactItemObj.Fax3EmailAddress))
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80D3001F"] = p_ContactItemObj.Fax3EmailAddress;
                }
                catch (Exception exceptionObj)
                {

                }

                try
                {
                    if (!string.IsNullOrEmpty(p_ContactItemObj.Fax1EmailAddress))
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80B3001F"] = p_ContactItemObj.Fax1EmailAddress;
                }
                catch (Exception exceptionObj)
                {

                }

                try
                {
                    if (!string.IsNullOrEmpty(p_ContactItemObj.Fax2AddrType))
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80C2001F"] = p_ContactItemObj.Fax2AddrType;
                }
                catch (Exception exceptionObj)
                {

                }

                try
                {
                    if (!string.IsNullOrEmpty(p_ContactItemObj.Fax3AddrType))
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80D2001F"] = p_ContactItemObj.Fax3AddrType;
                }
                catch (Exception exceptionObj)
                {

                }

                try
                {
                    if (!string.IsNullOrEmpty(p_ContactItemObj.Fax1AddrType))
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80B2001F"] = p_ContactItemObj.Fax1AddrType;
                }
                catch (Exception exceptionObj)
                {

                }

                try
                {
                    if (!string.IsNullOrEmpty(p_ContactItemObj.Fax2OriginalDisplayName))
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80C4001F"] = p_ContactItemObj.Fax2OriginalDisplayName;
                }
                catch (Exception exceptionObj)
                {

                }

                try
                {
                    if (!string.IsNullOrEmpty(p_ContactItemObj.Fax3OriginalDisplayName))
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80D4001F"] = p_ContactItemObj.Fax3OriginalDisplayName;
                }
                catch (Exception exceptionObj)
                {

                }

                try
                {
                    if (!string.IsNullOrEmpty(p_ContactItemObj.Fax1OriginalDisplayName))
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80B4001F"] = p_ContactItemObj.Fax1OriginalDisplayName;
                }
                catch (Exception exceptionObj)
                {

                }

                try
                {
                    // ReferredBy2 goes to its own named field, separate from the typed ReferredBy
                    // set earlier.
                    if (!string.IsNullOrEmpty(p_ContactItemObj.ReferredBy2))
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/800E001F"] = p_ContactItemObj.ReferredBy2;
                }
                catch (Exception exceptionObj)
                {

                }

                try
                {
                    // The four country-code fields (work, home, other and the plain address one)
                    // follow the same pattern, each guarded on its own.
                    if (!string.IsNullOrEmpty(p_ContactItemObj.WorkAddressCountryCode))
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80DB001F"] = p_ContactItemObj.WorkAddressCountryCode;
                }
                catch (Exception exceptionObj)
                {

                }

                try
                {
                    if (!string.IsNullOrEmpty(p_ContactItemObj.HomeAddressCountryCode))
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80DA001F"] = p_ContactItemObj.HomeAddressCountryCode;
                }
                catch (Exception exceptionObj)
                {

                }

                try
                {
                    if (!string.IsNullOrEmpty(p_ContactItemObj.OtherAddressCountryCode))
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80DC001F"] = p_ContactItemObj.OtherAddressCountryCode;
                }
                catch (Exception exceptionObj)
                {

                }

                try
                {
                    if (!string.IsNullOrEmpty(p_ContactItemObj.AddressCountryCode))
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80DD001F"] = p_ContactItemObj.AddressCountryCode;
                }
                catch (Exception exceptionObj)
                {

                }

                try
                {
                    // Location is written by hex-string tag, like the two reply flags above.
                    if (!string.IsNullOrEmpty(p_ContactItemObj.Location))
                        rdoContObj.Fields["0x3A0D001F"] = p_ContactItemObj.Location;
                }
                catch (Exception exceptionObj)
                {

                }

                try
                {
                    // Only a positive character set is written, cast to int.
                    if (p_ContactItemObj.ContactCharSet > 0)
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80230003"] = (int)p_ContactItemObj.ContactCharSet;
                }
                catch (Exception exceptionObj)
                {

                }

                try
                {
                    // Index 0 is a valid value and is written; only negative indices are skipped.
                    if (p_ContactItemObj.ConfDefServerIndex >= 0)
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80570003"] = (int)p_ContactItemObj.ConfDefServerIndex;
                }
                catch (Exception exceptionObj)
                {

                }

                try
                {
                    // ConfServerNames is a single string written to a field whose suffix 101F
                    // marks a multi-valued Unicode string. Contacts below is handled the same way.
                    if (!string.IsNullOrEmpty(p_ContactItemObj.ConfServerNames))
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/8056101F"] = p_ContactItemObj.ConfServerNames;
                }
                catch (Exception exceptionObj)
                {

                }

                try
                {
                    // Writes Contacts to the same URL as earlier, this time inside a guard.
                    if (!string.IsNullOrEmpty(p_ContactItemObj.Contacts))
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/853A101F"] = p_ContactItemObj.Contacts;
                }
                catch (Exception exceptionObj)
                {

                }

                // True means every unguarded step finished. Guarded fields and individual
                // attachments may still have been skipped.
                return true;
            }
            catch (Exception exceptionObj)
            {

                // Any exception that escapes the guards ends up here. It is discarded without
                // logging, and rdoContObj keeps whatever was written before the failure.
                return false;
            }
        }
    }
}
