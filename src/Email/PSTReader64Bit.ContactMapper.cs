/*
 * Copies one contact read from the source store into a Redemption RDOContactItem, field by field,
 * and returns a bool that says whether the copy ran to its end. ContactItemToRDOCont first moves
 * the attachments, sending each one down a contact-picture path, an embedded-message path or a
 * plain attachment path. The picture path uses GetAttachmentTempPath to choose the temporary file
 * handed to AddPicture. The method then copies the typed contact fields, skipping values that are
 * blank, false, out of range or carry the date sentinel, so the target keeps its own defaults for
 * them. Last, it writes a set of MAPI fields by property tag or named-property string, each in its
 * own try so that one failure is only logged. An exception outside those guarded blocks ends the
 * copy early, logs it through m_objLogFile and returns false, and whatever was already written
 * stays on the target.
 */
using System;
using Redemption;
using System.Runtime.InteropServices;
using System.IO;

namespace PrinoVex.Recovery.Email
{
    public partial class PSTReader64Bit : PSTReaderManager
    {
        /// <summary>
        /// Builds a path in the temp folder under the attachment's own file name. Only the last
        /// path component is kept: for "C:\pics\me.jpg" the result is the temp folder plus
        /// "me.jpg". A null or empty name, a name ending in a separator, "." or "..", or a name
        /// that Path.GetFileName rejects falls back to Path.GetTempFileName. That call creates a
        /// new zero-byte file with a unique name, so the caller's CreateNew then meets an existing
        /// file and takes its delete-and-retry path.
        /// </summary>
        private static String GetAttachmentTempPath(String sFileName)
        {
            // Stays null when GetFileName throws, which sends the method to the GetTempFileName
            // fallback below.
            String sName = null;
            try
            {
                // Path.GetFileName can throw ArgumentException on characters that are invalid in a
                // path. That case is swallowed and treated like a missing name.
                sName = System.IO.Path.GetFileName(sFileName);
            }
            catch (ArgumentException)
            {
            }
            // Rejects names that would make the result point at the temp folder itself or at its
            // parent rather than at a file inside it.
            if (string.IsNullOrEmpty(sName) || sName == "." || sName == "..")
                return System.IO.Path.GetTempFileName();
            // GetTempPath ends with a directory separator, so plain concatenation gives a full
            // file path. Whether a file already exists at that path is not checked here; the
            // caller's CreateNew handles that case.
            return System.IO.Path.GetTempPath() + sName;
        }
        /// <summary>
        /// NoInlining stops the JIT from inlining this method, so it keeps its own frame, including
        /// in the stack traces that the catch blocks below log.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Boolean ContactItemToRDOCont(ContactItem p_ContactItemObj, ref Redemption.RDOContactItem rdoContObj)
        {
            // A null source or target gives false before anything is touched. rdoContObj is passed
            // by ref but never reassigned: all the work changes the object it refers to, and this
            // method does not call Save on the contact itself.
            if (p_ContactItemObj == null || rdoContObj == null) return false;
            // Everything up to the return sits in one try. An exception from any step without its
            // own guard jumps to the final catch, so every later field is skipped, while the
            // fields and attachments already written stay on rdoContObj.
            try
            {
                // Copied only when positive; zero or a negative value leaves the target as it is.
                if (p_ContactItemObj._Reserved4 > 0)
                    rdoContObj._Reserved4 = p_ContactItemObj._Reserved4;
                // Boolean fields here are copied only when true, so a false in the source never
                // overwrites the target. ReminderSet, further down, is the only boolean written in
                // both cases.
                if (p_ContactItemObj.AlternateRecipientAllowed == true)
                    rdoContObj.AlternateRecipientAllowed = p_ContactItemObj.AlternateRecipientAllowed;
                // Convert.ToDateTime("1/1/4500 12:00:00 AM") is the value that marks a date as
                // unset. Any date equal to it is skipped, so the target keeps its own default. The
                // same comparison guards every date field below. The string is parsed with the
                // invariant culture.
                if (p_ContactItemObj.Anniversary != Convert.ToDateTime("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
                    rdoContObj.Anniversary = p_ContactItemObj.Anniversary;
                // String fields are copied only when they are neither null nor empty, so a blank
                // source value leaves the target untouched rather than clearing it.
                if (!string.IsNullOrEmpty(p_ContactItemObj.AssistantName))
                    rdoContObj.AssistantName = p_ContactItemObj.AssistantName;
                if (!string.IsNullOrEmpty(p_ContactItemObj.AssistantTelephoneNumber))
                    rdoContObj.AssistantTelephoneNumber = p_ContactItemObj.AssistantTelephoneNumber;
                // The attachment block runs only for a non-empty list. Because Count is then at
                // least one, the all-referenced check after the loop can never pass with zero
                // counted attachments.
                if (p_ContactItemObj.Attachments != null && p_ContactItemObj.Attachments.Count > 0)
                {
                    // Shared across iterations. Each branch that creates or receives an attachment
                    // stores it here, and the per-attachment finally releases it and clears it.
                    Redemption.RDOAttachment eAttObj = null;

                    #region Adding Attachemnts
                    // ContentidAdded marks whether the current plain attachment has a Content ID
                    // that the HTML body references, or the body is null. ContAddedCount totals
                    // those matches across the whole loop.
                    bool ContentidAdded = false;
                    int ContAddedCount = 0;
                    // Each attachment is handled in its own try, so one failure is logged and the
                    // loop moves on to the next attachment.
                    foreach (Attachment Att in p_ContactItemObj.Attachments)
                    {
                        try
                        {
                            // A non-embedded attachment with no byte data is skipped outright. The
                            // finally still runs, and releases nothing because eAttObj is null at
                            // this point.
                            if (Att.IsEmbedded == false && Att.AsArray == null) continue;
                            // Picture path: the bytes are written to a temp file, and that file's
                            // path is passed to AddPicture instead of going through
                            // Attachments.Add.
                            if (Att.AttachmentContactPhoto == true)
                            {
                                // THIS IS VERYIMPORTANT THING FOR CONTACTS AS THEY SHOULD
                                // CONTAIN THE PROFILE PICTURE(LARGE) ON TOP OF THEIR VIEW !!!!
                                String sFName = GetAttachmentTempPath(Att.FileName);
                                // The stream and the writer start as null. The checks and the
                                // finally below rely on that to know what was opened and what must
                                // be closed.
                                System.IO.FileStream fs = null, fsWrite = null;
                                BinaryWriter binWriter = null;
                                try
                                {
                                    // CreateNew throws if the file already exists, for example
                                    // when GetAttachmentTempPath returned a file from
                                    // GetTempFileName, or when a file of the same name is already
                                    // in the temp folder.
                                    fs = new System.IO.FileStream(sFName, FileMode.CreateNew, FileAccess.Write);
                                }
                                catch (Exception expFileStreamCont)
                                {
                                    try
                                    {
                                        if (fs == null)
                                        {
                                            // Second attempt: deletes whatever file holds the name
                                            // and creates it again. If either call throws, the
                                            // inner catch switches to a fresh temp file.
                                            System.IO.File.Delete(sFName);
                                            fs = new System.IO.FileStream(sFName, FileMode.CreateNew, FileAccess.Write);
                                        }
                                    }
                                    catch (Exception expFileStream)
                                    {
                                        //If Problem occures while creating file stream because of any invalid 
                                        //character like : a temp file could be used to store that NIGNTMARE
                                        sFName = System.IO.Path.GetTempFileName();

                                        // Last resort: a unique file from GetTempFileName, whose
                                        // name bears no relation to the attachment. If this also
                                        // throws, the exception leaves through the per-attachment
                                        // catch and the picture is not added.
                                        fs = new System.IO.FileStream(sFName, FileMode.Append, FileAccess.Write);
                                        fs.Seek(0, SeekOrigin.Begin);
                                    }
                                }
                                // A writer is wrapped around the stream only when a stream was
                                // opened.
                                if (fs != null)
                                    binWriter = new BinaryWriter((Stream)fs);
                                // Write, close, AddPicture and delete run in that order. The file
                                // must be complete and closed before AddPicture reads it by path,
                                // and it is deleted only after AddPicture returns.
                                if (fs != null && binWriter != null)
                                {
                                    try
                                    {
                                        // BinaryWriter.Write(byte[]) writes the raw bytes with no
                                        // length prefix, so the file holds exactly the picture
                                        // data.
                                        binWriter.Write(Att.AsArray);
                                        // Both are closed before AddPicture so the data is flushed
                                        // to disk and this process no longer holds the file open
                                        // when it is read from its path.
                                        binWriter.Close();
                                        fs.Close();
                                        ((RDOContactItem)rdoContObj).AddPicture(sFName);
                                        //file should be deleted now
                                        System.IO.File.Delete(sFName);
                                        // Clearing both references marks success, so the finally
                                        // below does not close them a second time.
                                        binWriter = null;
                                        fs = null;
                                    }
                                    catch (IOException expIOFile)
                                    {
                                    }
                                    finally
                                    {
                                        // Runs on success and on failure. After a swallowed
                                        // IOException the references are still set, so the writer
                                        // and the stream are closed here and the picture is
                                        // skipped without a log entry.
                                        if (binWriter != null)
                                        {
                                            binWriter.Close();
                                        }
                                        if (fs != null)
                                        {
                                            fs.Close();
                                        }
                                    }// try catch runs
                                }
                                else
                                {
                                    // Reached only when no stream or writer exists. The picture is
                                    // then stored as an ordinary attachment built from the raw
                                    // bytes, and its flag and link id are written as fields on it.
                                    // Unlike the plain path below, this branch does not call Save
                                    // on the attachment.
                                    eAttObj = rdoContObj.Attachments.Add(Att.AsArray, Att.Type, Att.Position, Att.DisplayName);
                                    if (!string.IsNullOrEmpty(Att.DisplayName))
                                        eAttObj.DisplayName = Att.DisplayName;
                                    if (!string.IsNullOrEmpty(Att.FileName))
                                        eAttObj.FileName = Att.FileName;
                                    if (Att.Hidden == true)
                                        eAttObj.Hidden = Att.Hidden;
                                    if (!string.IsNullOrEmpty(Att.PathName))
                                        eAttObj.PathName = Att.PathName;
                                    if (Att.Position > 0)
                                        eAttObj.Position = Att.Position;
                                    // The Content ID is written by numeric property tag; Fields
                                    // accepts numeric tags as well as named-property strings.
                                    if (!string.IsNullOrEmpty(Att.ContentID))
                                        eAttObj.Fields[0x3712001E] = Att.ContentID;
                                    if (Att.AttachmentContactPhoto == true)
                                        eAttObj.Fields[0x7FFF000B] = Att.AttachmentContactPhoto;
                                    // The link id is written only when it is zero or greater, so a
                                    // negative source value is dropped.
                                    if (Att.AttachmentContactPhoto == true && Att.AttachmentLinkID >= 0)
                                        eAttObj.Fields[0x7FFA0003] = Att.AttachmentLinkID;
                                }
                            }
                            else if (Att.IsEmbedded == true && Att.EmbeddedMessage != null)
                            {
                                // The embedded message is handed to
                                // MapToRDOEmbeddedAttachmentObject with the contact boxed as an
                                // object parent and iParent set to 1. eAttObj goes by ref, so
                                // whatever attachment the callee leaves in it is released by the
                                // finally below.
                                int iParent = 1;
                                Object oParent = rdoContObj;
                                MapToRDOEmbeddedAttachmentObject(iParent, ref oParent, ref eAttObj, Att);
                                // A continue inside a try still runs the finally, so the release
                                // happens before the next iteration starts.
                                continue;
                            }
                            else
                            {
                                // Plain path for all remaining attachments: the byte array, type,
                                // position and display name go to Attachments.Add, and the other
                                // properties are then set on the result.
                                eAttObj = rdoContObj.Attachments.Add(Att.AsArray, Att.Type, Att.Position, Att.DisplayName);
                                // Reset for each attachment so that a match on an earlier
                                // attachment cannot mark this one.
                                ContentidAdded = false;
                                if (!string.IsNullOrEmpty(Att.DisplayName))
                                    eAttObj.DisplayName = Att.DisplayName;
                                if (!string.IsNullOrEmpty(Att.FileName))
                                    eAttObj.FileName = Att.FileName;
                                if (!string.IsNullOrEmpty(Att.PathName))
                                    eAttObj.PathName = Att.PathName;
                                if (Att.Position > 0)
                                    eAttObj.Position = Att.Position;
                                if (!string.IsNullOrEmpty(Att.ContentID))
                                {
                                    eAttObj.Fields[0x3712001E] = Att.ContentID;
                                    // The HTML body is searched for the Content ID as a substring,
                                    // so an ID found anywhere in the markup counts. When the body
                                    // is null, every attachment that has an ID counts. Example: a
                                    // body containing cid:img1 and an attachment whose ID is img1
                                    // set ContentidAdded and add one to ContAddedCount.
                                    if (p_ContactItemObj.HTMLBody == null || (p_ContactItemObj.HTMLBody != null && p_ContactItemObj.HTMLBody.IndexOf(Att.ContentID) != -1))
                                    {
                                        ContentidAdded = true;
                                        ContAddedCount++;
                                    }
                                }
                                // Hidden is carried over only for an attachment whose Content ID
                                // was matched above. A hidden attachment without a matched ID
                                // stays visible on the target.
                                if (ContentidAdded && Att.Hidden == true)
                                {
                                    eAttObj.Hidden = Att.Hidden;
                                }
                                if (Att.AttachmentContactPhoto == true)
                                    eAttObj.Fields[0x7FFF000B] = Att.AttachmentContactPhoto;
                                // Save so that the ATTACHMENT_CONTACTPHOTO key is stored
                                eAttObj.Save();
                            }
                        } // try runs
                        catch (Exception ex)
                        {
                            // A failure for one attachment is logged as message and stack trace,
                            // and the loop continues with the next attachment.
                            m_objLogFile.Fatal(ex.Message);
                            m_objLogFile.Fatal(ex.StackTrace);
                        } //Exception Ops Ends
                        finally
                        {
                            // Releases the COM wrapper for this attachment at once instead of
                            // waiting for garbage collection. The IsComObject check keeps
                            // ReleaseComObject from being called on a reference that is not a COM
                            // object.
                            if (eAttObj != null && Marshal.IsComObject(eAttObj))
                            {
                                Marshal.ReleaseComObject(eAttObj);
                            }
                            // Cleared so the next iteration, and its finally, start from null and
                            // never release the same wrapper twice.
                            eAttObj = null;
                        }
                    }
                    #endregion Adding Attachemnts
                    // A failure to set the flag below is swallowed without logging.
                    try
                    {
                        //as Attachemnts were reset without HTML/CID Count so
                        //checking here
                        if (ContAddedCount == p_ContactItemObj.Attachments.Count)
                        {
                            // Set only when every source attachment went through the plain path
                            // with a referenced Content ID. Picture, embedded and skipped
                            // attachments never add to the count. Example: three attachments, two
                            // referenced in the HTML and one picture, give 2 against 3, so the
                            // field stays unset.
                            rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/8514000B"] = true;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                if (p_ContactItemObj.AutoForwarded == true)
                    rdoContObj.AutoForwarded = p_ContactItemObj.AutoForwarded;
                if (!string.IsNullOrEmpty(p_ContactItemObj.BCC))
                    rdoContObj.BCC = p_ContactItemObj.BCC;
                if (!string.IsNullOrEmpty(p_ContactItemObj.BillingInformation))
                    rdoContObj.BillingInformation = p_ContactItemObj.BillingInformation;
                if (p_ContactItemObj.Birthday != Convert.ToDateTime("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
                    rdoContObj.Birthday = p_ContactItemObj.Birthday;
                if (!string.IsNullOrEmpty(p_ContactItemObj.Body))
                    rdoContObj.Body = p_ContactItemObj.Body;
                // Only the values 1 to 3 are copied; 0 and anything above 3 leave the target's
                // format unchanged.
                if (p_ContactItemObj.BodyFormat > 0 && p_ContactItemObj.BodyFormat < 4)
                    rdoContObj.BodyFormat = p_ContactItemObj.BodyFormat;
                if (!string.IsNullOrEmpty(p_ContactItemObj.Business2TelephoneNumber))
                    rdoContObj.Business2TelephoneNumber = p_ContactItemObj.Business2TelephoneNumber;
                // Each address part and the combined address string are copied independently, so a
                // target can receive a city without a street, or the reverse.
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
                // Contacts is written to a named property by string, not to a typed RDOContactItem
                // member. The same field is written once more, in its own guarded block, near the
                // end.
                if (!string.IsNullOrEmpty(p_ContactItemObj.Contacts))
                    rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/853A101F"] = p_ContactItemObj.Contacts;
                if (!string.IsNullOrEmpty(p_ContactItemObj.ContactAccount))
                    rdoContObj.ContactAccount = p_ContactItemObj.ContactAccount;
                if (!string.IsNullOrEmpty(p_ContactItemObj.ConversationTopic))
                    rdoContObj.ConversationTopic = p_ContactItemObj.ConversationTopic;
                if (!string.IsNullOrEmpty(p_ContactItemObj.CustomerID))
                    rdoContObj.CustomerID = p_ContactItemObj.CustomerID;
                // The comma-separated list becomes an object array of longs for a multi-valued
                // named property. Example: "12,34" gives {12L, 34L}.
                if (!string.IsNullOrEmpty(p_ContactItemObj.ContactItemData))
                {
                    // String.Split returns at least one element for any non-null string, so
                    // sValues is never empty. An empty piece, such as the middle of "1,,2",
                    // reaches Convert.ToInt64 as "".
                    string[] sValues = p_ContactItemObj.ContactItemData.Split(',');
                    if (sValues.Length > 0)
                    {
                        object[] objValues = new object[sValues.Length];
                        int iCount = 0;
                        foreach (string sValue in sValues)
                        {
                            // Convert.ToInt64 accepts surrounding whitespace and a sign, but
                            // throws on an empty, non-numeric or out-of-range piece. That
                            // exception is not caught here, so it ends the whole copy through the
                            // outer catch and the method returns false.
                            objValues[iCount++] = Convert.ToInt64(sValue);
                        }
                        // The array is assigned as a whole, so the target holds one value per
                        // comma-separated piece, in the source order.
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80071003"] = objValues;
                    }
                }
                if (p_ContactItemObj.DeferredDeliveryTime != Convert.ToDateTime("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
                    rdoContObj.DeferredDeliveryTime = p_ContactItemObj.DeferredDeliveryTime;
                if (p_ContactItemObj.DeleteAfterSubmit == true)
                    rdoContObj.DeleteAfterSubmit = p_ContactItemObj.DeleteAfterSubmit;
                if (!string.IsNullOrEmpty(p_ContactItemObj.Department))
                    rdoContObj.Department = p_ContactItemObj.Department;
                if (p_ContactItemObj.DownloadPictures == true)
                    rdoContObj.DownloadPictures = p_ContactItemObj.DownloadPictures;
                // The three e-mail slots are copied piece by piece. A slot's address, type,
                // display name and entry id are each skipped on their own when blank, so a target
                // slot can end up partly filled.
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
                if (p_ContactItemObj.ExpiryTime != Convert.ToDateTime("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
                    rdoContObj.ExpiryTime = p_ContactItemObj.ExpiryTime;
                if (!string.IsNullOrEmpty(p_ContactItemObj.FileAs))
                    rdoContObj.FileAs = p_ContactItemObj.FileAs;
                if (!string.IsNullOrEmpty(p_ContactItemObj.FirstName))
                    rdoContObj.FirstName = p_ContactItemObj.FirstName;
                if (p_ContactItemObj.FlagDueBy != Convert.ToDateTime("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
                    rdoContObj.FlagDueBy = p_ContactItemObj.FlagDueBy;
                // Only the values 1 to 6 are copied.
                if (p_ContactItemObj.FlagIcon > 0 && p_ContactItemObj.FlagIcon <= 6)
                    rdoContObj.FlagIcon = p_ContactItemObj.FlagIcon;
                if (!string.IsNullOrEmpty(p_ContactItemObj.FlagRequest))
                    rdoContObj.FlagRequest = p_ContactItemObj.FlagRequest;
                // FlagStatus has only a lower bound: any positive value is copied.
                if (p_ContactItemObj.FlagStatus > 0)
                    rdoContObj.FlagStatus = p_ContactItemObj.FlagStatus;
                if (!string.IsNullOrEmpty(p_ContactItemObj.FTPSite))
                    rdoContObj.FTPSite = p_ContactItemObj.FTPSite;
                if (!string.IsNullOrEmpty(p_ContactItemObj.FullName))
                    rdoContObj.FullName = p_ContactItemObj.FullName;
                // Only 1 and 2 pass, and the value is cast to rdoGender. Zero and every other
                // value leave the target's gender unchanged.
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
                // Body, HTMLBody and RTFBody are each copied when present, in that order, and each
                // one independently of the others.
                if (!string.IsNullOrEmpty(p_ContactItemObj.HTMLBody))
                    rdoContObj.HTMLBody = p_ContactItemObj.HTMLBody;
                if (!string.IsNullOrEmpty(p_ContactItemObj.IMAddress))
                    rdoContObj.IMAddress = p_ContactItemObj.IMAddress;
                // Importance 1 and 2 pass; 0 is dropped along with out-of-range values.
                if (p_ContactItemObj.Importance > 0 && p_ContactItemObj.Importance <= 2)
                    rdoContObj.Importance = p_ContactItemObj.Importance;
                if (!string.IsNullOrEmpty(p_ContactItemObj.Initials))
                    rdoContObj.Initials = p_ContactItemObj.Initials;
                // Any positive code page is copied without being checked against a list.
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
                // MessageClass always ends up as "IPM.Contact". The source value is copied only
                // when it already equals that string, and every other value, empty or not, is
                // replaced by it.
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
                if (p_ContactItemObj.ReceivedTime != Convert.ToDateTime("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
                    rdoContObj.ReceivedTime = p_ContactItemObj.ReceivedTime;
                if (p_ContactItemObj.RecipientReassignmentProhibited == true)
                    rdoContObj.RecipientReassignmentProhibited = p_ContactItemObj.RecipientReassignmentProhibited;
                if (!string.IsNullOrEmpty(p_ContactItemObj.ReferredBy))
                    rdoContObj.ReferredBy = p_ContactItemObj.ReferredBy;
                if (p_ContactItemObj.ReminderOverrideDefault == true)
                    rdoContObj.ReminderOverrideDefault = p_ContactItemObj.ReminderOverrideDefault;
                if (p_ContactItemObj.ReminderPlaySound == true)
                    rdoContObj.ReminderPlaySound = p_ContactItemObj.ReminderPlaySound;
                // Written in both branches, so the target always mirrors the source instead of
                // keeping its own default.
                if (p_ContactItemObj.ReminderSet == true)
                    rdoContObj.ReminderSet = true;
                else
                    rdoContObj.ReminderSet = false;
                if (!string.IsNullOrEmpty(p_ContactItemObj.ReminderSoundFile))
                    rdoContObj.ReminderSoundFile = p_ContactItemObj.ReminderSoundFile;
                if (p_ContactItemObj.ReminderTime != Convert.ToDateTime("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
                    rdoContObj.ReminderTime = p_ContactItemObj.ReminderTime;
                if (!string.IsNullOrEmpty(p_ContactItemObj.RTFBody))
                    rdoContObj.RTFBody = p_ContactItemObj.RTFBody;
                // Only 1 to 3 pass, and the value is cast to rdoMailingAddress.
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
                // Unlike the other ranged fields here, 0 is accepted: the values 0 to 3 are
                // copied.
                if (p_ContactItemObj.Sensitivity >= 0 && p_ContactItemObj.Sensitivity < 4)
                    rdoContObj.Sensitivity = p_ContactItemObj.Sensitivity;
                if (p_ContactItemObj.SentOn != Convert.ToDateTime("1/1/4500 12:00:00 AM", System.Globalization.CultureInfo.InvariantCulture))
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
                // For a bool, != false copies only true, the same rule as the other flags.
                if (p_ContactItemObj.UnRead != false)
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
                // Every user property is added as text under its source name, whatever its
                // original type, and its value is assigned afterwards. A null collection skips the
                // step. An exception here has no local catch and ends the copy through the outer
                // catch.
                if (p_ContactItemObj.UserProperties != null)
                    foreach (UDefProp uDP in p_ContactItemObj.UserProperties)
                    {
                        Redemption.RDOUserProperty rdoUDP = rdoContObj.UserProperties.Add(uDP.name, rdoUserPropertyType.olText, null, rdoUserPropertyType.olText);
                        rdoUDP.Value = uDP.value;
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
                // Flags is written unconditionally by numeric property tag, widened to long. This
                // line has no local try, so a failure here ends the copy and returns false.
                rdoContObj.Fields[0x0E070003] = (long)p_ContactItemObj.Flags;
                // From here on, each field sits in its own try: a failure is logged as message and
                // stack trace, and the next field is still attempted.
                try
                {
                    if (p_ContactItemObj.ReplyRequested == true)
                    {
                        // Here and in the next block the tag is given as a hex string rather than
                        // an integer, and only a true value is ever written.
                        rdoContObj.Fields["0x0C17000B"] = p_ContactItemObj.ReplyRequested;
                    }
                }
                catch (Exception exRRR)
                {
                    m_objLogFile.Fatal(exRRR.Message);
                    m_objLogFile.Fatal(exRRR.StackTrace);
                }
                try
                {
                    if (p_ContactItemObj.ResponseRequested == true)
                    {
                        rdoContObj.Fields["0x0063000B"] = p_ContactItemObj.ResponseRequested;
                    }
                }
                catch (Exception exRRR)
                {
                    m_objLogFile.Fatal(exRRR.Message);
                    m_objLogFile.Fatal(exRRR.StackTrace);
                }
                try
                {
                    // Only positive minute counts are written, cast to int; zero leaves the field
                    // unset.
                    if (p_ContactItemObj.ReminderMinutesBeforeStart > 0)
                    {
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/85010003"] = (int)p_ContactItemObj.ReminderMinutesBeforeStart;
                    }
                }
                catch (Exception expPrReminderMinutesBeforeStart)
                {
                    m_objLogFile.Fatal(expPrReminderMinutesBeforeStart.Message);
                    m_objLogFile.Fatal(expPrReminderMinutesBeforeStart.StackTrace);
                }
                try
                {
                    // Only a positive mode is written, cast to int.
                    if (p_ContactItemObj.TaskMode > 0)
                    {
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/85180003"] = (int)p_ContactItemObj.TaskMode;
                    }
                }
                catch (Exception expPR_TASK_MODE_HIDDEN)
                {
                    m_objLogFile.Fatal(expPR_TASK_MODE_HIDDEN.Message);
                    m_objLogFile.Fatal(expPR_TASK_MODE_HIDDEN.StackTrace);
                }
                try
                {
                    // The fax address, address type and display-name fields that follow all write
                    // to named properties by string and skip null or empty source values.
                    if (!string.IsNullOrEmpty(p_ContactItemObj.Fax2EmailAddress))
                    {
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80C3001F"] = p_ContactItemObj.Fax2EmailAddress;
                    }
                }
                catch (Exception expPR_FAX2_EMAIL_ADDR_Cont)
                {
                    m_objLogFile.Fatal(expPR_FAX2_EMAIL_ADDR_Cont.Message);
                    m_objLogFile.Fatal(expPR_FAX2_EMAIL_ADDR_Cont.StackTrace);
                }
                try
                {
                    if (!string.IsNullOrEmpty(p_ContactItemObj.Fax3EmailAddress))
                    {
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80D3001F"] = p_ContactItemObj.Fax3EmailAddress;
                    }
                }
                catch (Exception expPR_FAX3_EMAIL_ADDR_Cont)
                {
                    m_objLogFile.Fatal(expPR_FAX3_EMAIL_ADDR_Cont.Message);
                    m_objLogFile.Fatal(expPR_FAX3_EMAIL_ADDR_Cont.StackTrace);
                }
                try
                {
                    if (!string.IsNullOrEmpty(p_ContactItemObj.Fax1EmailAddress))
                    {
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80B3001F"] = p_ContactItemObj.Fax1EmailAddress;
                    }
                }
                catch (Exception expPR_FAX1_EMAIL_ADDR_Cont)
                {
                    m_objLogFile.Fatal(expPR_FAX1_EMAIL_ADDR_Cont.Message);
                    m_objLogFile.Fatal(expPR_FAX1_EMAIL_ADDR_Cont.StackTrace);
                }
                try
                {
                    // Address types are written separately from the fax addresses above, so an
                    // address can be stored without its type and a type without its address.
                    if (!string.IsNullOrEmpty(p_ContactItemObj.Fax2AddrType))
                    {
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80C2001F"] = p_ContactItemObj.Fax2AddrType;
                    }
                }
                catch (Exception expPR_FAX2_ADDR_TYPE_Cont)
                {
                    m_objLogFile.Fatal(expPR_FAX2_ADDR_TYPE_Cont.Message);
                    m_objLogFile.Fatal(expPR_FAX2_ADDR_TYPE_Cont.StackTrace);
                }
                try
                {
                    if (!string.IsNullOrEmpty(p_ContactItemObj.Fax3AddrType))
                    {
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80D2001F"] = p_ContactItemObj.Fax3AddrType;
                    }
                }
                catch (Exception expPR_FAX3_ADDR_TYPE_Cont)
                {
                    m_objLogFile.Fatal(expPR_FAX3_ADDR_TYPE_Cont.Message);
                    m_objLogFile.Fatal(expPR_FAX3_ADDR_TYPE_Cont.StackTrace);
                }
                try
                {
                    if (!string.IsNullOrEmpty(p_ContactItemObj.Fax1AddrType))
                    {
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80B2001F"] = p_ContactItemObj.Fax1AddrType;
                    }
                }
                catch (Exception expPR_FAX1_ADDR_TYPE_Cont)
                {
                    m_objLogFile.Fatal(expPR_FAX1_ADDR_TYPE_Cont.Message);
                    m_objLogFile.Fatal(expPR_FAX1_ADDR_TYPE_Cont.StackTrace);
                }
                try
                {
                    // The display names for the three fax slots follow the same skip-when-blank
                    // rule, each in its own guarded block.
                    if (!string.IsNullOrEmpty(p_ContactItemObj.Fax2OriginalDisplayName))
                    {
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80C4001F"] = p_ContactItemObj.Fax2OriginalDisplayName;
                    }
                }
                catch (Exception expPR_CONT_FAX2_ORIG_DISPLAY_NAME)
                {
                    m_objLogFile.Fatal(expPR_CONT_FAX2_ORIG_DISPLAY_NAME.Message);
                    m_objLogFile.Fatal(expPR_CONT_FAX2_ORIG_DISPLAY_NAME.StackTrace);
                }
                try
                {
                    if (!string.IsNullOrEmpty(p_ContactItemObj.Fax3OriginalDisplayName))
                    {
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80D4001F"] = p_ContactItemObj.Fax3OriginalDisplayName;
                    }
                }
                catch (Exception expPR_CONT_FAX3_ORIG_DISPLAY_NAME)
                {
                    m_objLogFile.Fatal(expPR_CONT_FAX3_ORIG_DISPLAY_NAME.Message);
                    m_objLogFile.Fatal(expPR_CONT_FAX3_ORIG_DISPLAY_NAME.StackTrace);
                }
                try
                {
                    if (!string.IsNullOrEmpty(p_ContactItemObj.Fax1OriginalDisplayName))
                    {
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80B4001F"] = p_ContactItemObj.Fax1OriginalDisplayName;
                    }
                }
                catch (Exception expPR_CONT_FAX1_ORIG_DISPLAY_NAME)
                {
                    m_objLogFile.Fatal(expPR_CONT_FAX1_ORIG_DISPLAY_NAME.Message);
                    m_objLogFile.Fatal(expPR_CONT_FAX1_ORIG_DISPLAY_NAME.StackTrace);
                }
                try
                {
                    // Copied to its own named property, separately from the typed ReferredBy field
                    // set earlier.
                    if (!string.IsNullOrEmpty(p_ContactItemObj.ReferredBy2))
                    {
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/800E001F"] = p_ContactItemObj.ReferredBy2;
                    }
                }
                catch (Exception expPR_REFERRED_BY_2_NAME)
                {
                    m_objLogFile.Fatal(expPR_REFERRED_BY_2_NAME.Message);
                    m_objLogFile.Fatal(expPR_REFERRED_BY_2_NAME.StackTrace);
                }
                try
                {
                    // The four country-code fields each go to their own named property, and none
                    // of their values is validated.
                    if (!string.IsNullOrEmpty(p_ContactItemObj.WorkAddressCountryCode))
                    {
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80DB001F"] = p_ContactItemObj.WorkAddressCountryCode;
                    }
                }
                catch (Exception expPR_OFFICE_LOCATION_2_WA_CODE)
                {
                    m_objLogFile.Fatal(expPR_OFFICE_LOCATION_2_WA_CODE.Message);
                    m_objLogFile.Fatal(expPR_OFFICE_LOCATION_2_WA_CODE.StackTrace);
                }
                try
                {
                    if (!string.IsNullOrEmpty(p_ContactItemObj.HomeAddressCountryCode))
                    {
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80DA001F"] = p_ContactItemObj.HomeAddressCountryCode;
                    }
                }
                catch (Exception expPR_OFFICE_LOCATION_2_HA_CODE)
                {
                    m_objLogFile.Fatal(expPR_OFFICE_LOCATION_2_HA_CODE.Message);
                    m_objLogFile.Fatal(expPR_OFFICE_LOCATION_2_HA_CODE.StackTrace);
                }
                try
                {
                    if (!string.IsNullOrEmpty(p_ContactItemObj.OtherAddressCountryCode))
                    {
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80DC001F"] = p_ContactItemObj.OtherAddressCountryCode;
                    }
                }
                catch (Exception expPR_OFFICE_LOCATION_2_OA_CODE)
                {
                    m_objLogFile.Fatal(expPR_OFFICE_LOCATION_2_OA_CODE.Message);
                    m_objLogFile.Fatal(expPR_OFFICE_LOCATION_2_OA_CODE.StackTrace);
                }
                try
                {
                    if (!string.IsNullOrEmpty(p_ContactItemObj.AddressCountryCode))
                    {
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80DD001F"] = p_ContactItemObj.AddressCountryCode;
                    }
                }
                catch (Exception expPR_OFFICE_LOCATION_2_B_CODE)
                {
                    m_objLogFile.Fatal(expPR_OFFICE_LOCATION_2_B_CODE.Message);
                    m_objLogFile.Fatal(expPR_OFFICE_LOCATION_2_B_CODE.StackTrace);
                }
                try
                {
                    if (!string.IsNullOrEmpty(p_ContactItemObj.Location))
                    {
                        // Location is written by a hex tag string, like the reply flags above.
                        rdoContObj.Fields["0x3A0D001F"] = p_ContactItemObj.Location;
                    }
                }
                catch (Exception expPR_LOCATION)
                {
                    m_objLogFile.Fatal(expPR_LOCATION.Message);
                    m_objLogFile.Fatal(expPR_LOCATION.StackTrace);
                }
                try
                {
                    // Only a positive character set value is written, cast to int.
                    if (p_ContactItemObj.ContactCharSet > 0)
                    {
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80230003"] = (int)p_ContactItemObj.ContactCharSet;
                    }
                }
                catch (Exception expPR_CONTACT_CHAR_SET)
                {
                    m_objLogFile.Fatal(expPR_CONTACT_CHAR_SET.Message);
                    m_objLogFile.Fatal(expPR_CONTACT_CHAR_SET.StackTrace);
                }
                try
                {
                    // Unlike the other numeric fields, zero passes this check, so only a negative
                    // index is dropped.
                    if (p_ContactItemObj.ConfDefServerIndex >= 0)
                    {
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80570003"] = (int)p_ContactItemObj.ConfDefServerIndex;
                    }
                }
                catch (Exception expPR_CONF_SERVER_INDEX)
                {
                    m_objLogFile.Fatal(expPR_CONF_SERVER_INDEX.Message);
                    m_objLogFile.Fatal(expPR_CONF_SERVER_INDEX.StackTrace);
                }
                try
                {
                    // Written as a single string with no splitting, unlike ContactItemData above.
                    if (!string.IsNullOrEmpty(p_ContactItemObj.ConfServerNames))
                    {
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/8056101F"] = p_ContactItemObj.ConfServerNames;
                    }
                }
                catch (Exception expPR_CONF_SERVERS)
                {
                    m_objLogFile.Fatal(expPR_CONF_SERVERS.Message);
                    m_objLogFile.Fatal(expPR_CONF_SERVERS.StackTrace);
                }
                try
                {
                    // Writes the same Contacts field as the earlier unguarded assignment. Here a
                    // failure is only logged.
                    if (!string.IsNullOrEmpty(p_ContactItemObj.Contacts))
                    {
                        rdoContObj.Fields["http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/853A101F"] = p_ContactItemObj.Contacts;
                    }
                }
                catch (Exception expPR_CONTACTS)
                {
                    m_objLogFile.Fatal(expPR_CONTACTS.Message);
                    m_objLogFile.Fatal(expPR_CONTACTS.StackTrace);
                }
                // True means the copy reached its end. Failures inside the per-attachment and
                // per-field guards are logged but do not change this result.
                return true;
            }
            catch (Exception objCoExc)
            {
                // The outer catch logs message and stack trace. False tells the caller the copy
                // stopped partway, with rdoContObj already holding whatever was written before the
                // failure.
                m_objLogFile.Fatal(objCoExc.Message);
                m_objLogFile.Fatal(objCoExc.StackTrace);
                return false;
            }
        }
    }
}
