// Stand-in for the Redemption COM library's SaveAs (see RDOSession.cs for why): an item is written from
// its own properties, recipients and attachments, as .msg through MsgKit, as .eml (RFC 822) through
// MimeKit, and a contact as a vCard (RFC 2426) written here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using MimeKit;

namespace Redemption
{
    /// <summary>
    /// What the writers take from an item: its bodies, its attachments' content, and the plain text of
    /// an RTF body (RtfToText, which the Email items' RTFToText hands on to as well).
    /// </summary>
    public static class ItemText
    {
        // Dates the library treats as "none" (4501-01-01) or never set.
        internal static bool IsSet(DateTime p_dtValue)
        {
            return p_dtValue != DateTime.MinValue && p_dtValue.Year < 4500;
        }

        // The HTML body: HTMLBody, else PR_HTML's bytes read with the item's code page.
        internal static string HtmlOf(RDOMail p_objItem)
        {
            if (!string.IsNullOrEmpty(p_objItem.HTMLBody))
            {
                return p_objItem.HTMLBody;
            }
            byte[] arrHtml = p_objItem.Fields[RDOFields.PR_HTML] as byte[];
            if (arrHtml == null || arrHtml.Length == 0)
            {
                return null;
            }
            Encoding objEncoding = Encoding.UTF8;
            if (p_objItem.InternetCodepage > 0)
            {
                try
                {
                    objEncoding = Encoding.GetEncoding(p_objItem.InternetCodepage);
                }
                catch (Exception)
                {
                    objEncoding = Encoding.UTF8;
                }
            }
            return objEncoding.GetString(arrHtml);
        }

        // The plain text body: Body, else the text of RTFBody when there is no HTML body either.
        internal static string TextOf(RDOMail p_objItem, string p_strHtml)
        {
            if (!string.IsNullOrEmpty(p_objItem.Body))
            {
                return p_objItem.Body;
            }
            if (p_strHtml == null && !string.IsNullOrEmpty(p_objItem.RTFBody))
            {
                return RtfToText(p_objItem.RTFBody);
            }
            return null;
        }

        /// <summary>
        /// The plain text of an RTF document: groups that are destinations (font and colour tables,
        /// \*...) are left out, \par and \line become line breaks, \'hh and \uN become their characters.
        /// Null or empty RTF is given back as it is.
        /// </summary>
        public static string RtfToText(string p_strRtf)
        {
            if (string.IsNullOrEmpty(p_strRtf))
            {
                return p_strRtf;
            }
            StringBuilder pTextObj = new StringBuilder();
            Stack<bool> stkSkip = new Stack<bool>();
            bool bSkip = false;
            int iUnicodeSkip = 0;
            Encoding objAnsi = Encoding.GetEncoding(1252);
            int i = 0;
            while (i < p_strRtf.Length)
            {
                char c = p_strRtf[i];
                if (c == '{')
                {
                    stkSkip.Push(bSkip);
                    i++;
                }
                else if (c == '}')
                {
                    bSkip = stkSkip.Count > 0 ? stkSkip.Pop() : false;
                    i++;
                }
                else if (c == '\\' && i + 1 < p_strRtf.Length)
                {
                    char cNext = p_strRtf[i + 1];
                    if (cNext == '\'' && i + 3 < p_strRtf.Length)
                    {
                        byte bValue = byte.Parse(p_strRtf.Substring(i + 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                        if (iUnicodeSkip > 0)
                        {
                            iUnicodeSkip--;
                        }
                        else if (!bSkip)
                        {
                            pTextObj.Append(objAnsi.GetString(new byte[] { bValue }));
                        }
                        i += 4;
                    }
                    else if (cNext == '*')
                    {
                        bSkip = true;
                        i += 2;
                    }
                    else if (!char.IsLetter(cNext))
                    {
                        if (!bSkip && (cNext == '\\' || cNext == '{' || cNext == '}'))
                        {
                            pTextObj.Append(cNext);
                        }
                        else if (!bSkip && cNext == '~')
                        {
                            pTextObj.Append('\u00A0');
                        }
                        i += 2;
                    }
                    else
                    {
                        int iStart = i + 1;
                        i = iStart;
                        while (i < p_strRtf.Length && char.IsLetter(p_strRtf[i]))
                        {
                            i++;
                        }
                        string strWord = p_strRtf.Substring(iStart, i - iStart);
                        int iParamStart = i;
                        if (i < p_strRtf.Length && p_strRtf[i] == '-')
                        {
                            i++;
                        }
                        while (i < p_strRtf.Length && char.IsDigit(p_strRtf[i]))
                        {
                            i++;
                        }
                        string strParam = p_strRtf.Substring(iParamStart, i - iParamStart);
                        if (i < p_strRtf.Length && p_strRtf[i] == ' ')
                        {
                            i++;
                        }
                        switch (strWord)
                        {
                            case "fonttbl":
                            case "colortbl":
                            case "stylesheet":
                            case "info":
                            case "pict":
                            case "object":
                            case "header":
                            case "footer":
                                bSkip = true;
                                break;
                            case "par":
                            case "line":
                                if (!bSkip)
                                {
                                    pTextObj.Append("\r\n");
                                }
                                break;
                            case "tab":
                                if (!bSkip)
                                {
                                    pTextObj.Append('\t');
                                }
                                break;
                            case "u":
                                if (!bSkip && strParam.Length > 0)
                                {
                                    pTextObj.Append((char)(short)int.Parse(strParam, CultureInfo.InvariantCulture));
                                    iUnicodeSkip = 1;
                                }
                                break;
                        }
                    }
                }
                else if (c == '\r' || c == '\n')
                {
                    i++;
                }
                else
                {
                    if (!bSkip)
                    {
                        if (iUnicodeSkip > 0)
                        {
                            iUnicodeSkip--;
                        }
                        else
                        {
                            pTextObj.Append(c);
                        }
                    }
                    i++;
                }
            }
            return pTextObj.ToString();
        }

        internal static bool IsInline(RDOAttachment p_objAttach, string p_strHtml)
        {
            string strContentID = p_objAttach.ContentID;
            return !string.IsNullOrEmpty(strContentID) && p_strHtml != null && p_strHtml.IndexOf(strContentID, StringComparison.OrdinalIgnoreCase) != -1;
        }

        // The attachment's content: its bytes, else the file it refers to.
        internal static byte[] DataOf(RDOAttachment p_objAttach)
        {
            if (p_objAttach.Data != null)
            {
                return p_objAttach.Data;
            }
            if (!string.IsNullOrEmpty(p_objAttach.PathName) && File.Exists(p_objAttach.PathName))
            {
                return File.ReadAllBytes(p_objAttach.PathName);
            }
            return null;
        }
    }

    internal static class EmlWriter
    {
        internal static void Write(RDOMail p_objItem, string p_strPath)
        {
            MimeMessage pMessageObj = ToMimeMessage(p_objItem);
            // RFC 5322 lines end in CRLF on every platform (MimeKit's default is the platform's).
            FormatOptions pOptionsObj = FormatOptions.Default.Clone();
            pOptionsObj.NewLineFormat = NewLineFormat.Dos;
            using (FileStream pStreamObj = File.Create(p_strPath))
            {
                pMessageObj.WriteTo(pOptionsObj, pStreamObj);
            }
        }

        internal static MimeMessage ToMimeMessage(RDOMail p_objItem)
        {
            MimeMessage pMessageObj = new MimeMessage();
            InternetAddress pSenderObj = Mailbox(p_objItem.SenderName, p_objItem.SenderEmailAddress);
            InternetAddress pRepresentingObj = Mailbox(p_objItem.SentOnBehalfOfName, p_objItem.SentOnBehalfOfEmailAddress);
            if (pRepresentingObj != null)
            {
                pMessageObj.From.Add(pRepresentingObj);
                if (pSenderObj is MailboxAddress && !pSenderObj.Equals(pRepresentingObj))
                {
                    pMessageObj.Sender = (MailboxAddress)pSenderObj;
                }
            }
            else if (pSenderObj != null)
            {
                pMessageObj.From.Add(pSenderObj);
            }

            foreach (RDORecipient pRecipObj in p_objItem.Recipients)
            {
                InternetAddress pAddressObj = Mailbox(pRecipObj.Name, pRecipObj.Address);
                if (pAddressObj == null)
                {
                    continue;
                }
                if (pRecipObj.Type == RDOMail.MAPI_CC)
                {
                    pMessageObj.Cc.Add(pAddressObj);
                }
                else if (pRecipObj.Type == RDOMail.MAPI_BCC)
                {
                    pMessageObj.Bcc.Add(pAddressObj);
                }
                else
                {
                    pMessageObj.To.Add(pAddressObj);
                }
            }

            pMessageObj.Subject = p_objItem.Subject ?? string.Empty;
            if (ItemText.IsSet(p_objItem.SentOn))
            {
                pMessageObj.Date = new DateTimeOffset(p_objItem.SentOn);
            }
            else if (ItemText.IsSet(p_objItem.ReceivedTime))
            {
                pMessageObj.Date = new DateTimeOffset(p_objItem.ReceivedTime);
            }
            if (p_objItem.Importance == 0)
            {
                pMessageObj.Importance = MessageImportance.Low;
            }
            else if (p_objItem.Importance == 2)
            {
                pMessageObj.Importance = MessageImportance.High;
            }
            string strMessageID = p_objItem.Fields[RDOFields.PR_INTERNET_MESSAGE_ID] as string;
            if (!string.IsNullOrEmpty(strMessageID))
            {
                pMessageObj.MessageId = strMessageID.Trim().Trim('<', '>');
            }
            string strMailer = p_objItem.Fields[RDOFields.PS_INTERNET_HEADERS_XMAILER] as string;
            if (!string.IsNullOrEmpty(strMailer))
            {
                pMessageObj.Headers.Add("X-Mailer", strMailer);
            }

            BodyBuilder pBuilderObj = new BodyBuilder();
            string strHtml = ItemText.HtmlOf(p_objItem);
            pBuilderObj.TextBody = ItemText.TextOf(p_objItem, strHtml);
            pBuilderObj.HtmlBody = strHtml;
            int iIndex = 0;
            foreach (RDOAttachment pAttachObj in p_objItem.Attachments)
            {
                iIndex++;
                if (pAttachObj.EmbeddedMsg != null)
                {
                    MessagePart pPartObj = new MessagePart();
                    pPartObj.Message = ToMimeMessage(pAttachObj.EmbeddedMsg);
                    pPartObj.ContentDisposition = new ContentDisposition(ContentDisposition.Attachment);
                    pBuilderObj.Attachments.Add(pPartObj);
                    continue;
                }
                byte[] arrData = ItemText.DataOf(pAttachObj);
                if (arrData == null)
                {
                    continue;
                }
                string strFileName = pAttachObj.BestFileName(iIndex);
                MimeEntity pEntityObj;
                if (ItemText.IsInline(pAttachObj, strHtml))
                {
                    pEntityObj = pBuilderObj.LinkedResources.Add(strFileName, arrData);
                }
                else
                {
                    pEntityObj = pBuilderObj.Attachments.Add(strFileName, arrData);
                }
                if (!string.IsNullOrEmpty(pAttachObj.ContentID))
                {
                    pEntityObj.ContentId = pAttachObj.ContentID.Trim().Trim('<', '>');
                }
                if (!string.IsNullOrEmpty(pAttachObj.ContentLocation))
                {
                    Uri objLocation;
                    if (Uri.TryCreate(pAttachObj.ContentLocation, UriKind.RelativeOrAbsolute, out objLocation))
                    {
                        pEntityObj.ContentLocation = objLocation;
                    }
                }
            }
            pMessageObj.Body = pBuilderObj.ToMessageBody();
            return pMessageObj;
        }

        // A mailbox from a display name and an address; a name that is itself an address stands for
        // both. An address that is not an Internet one (an Exchange DN) is left out, and a name without
        // an address is written as an empty group ("Bob Example: ;"), which RFC 5322 allows.
        private static InternetAddress Mailbox(string p_strName, string p_strAddress)
        {
            string strAddress = (p_strAddress ?? string.Empty).Trim();
            string strName = (p_strName ?? string.Empty).Trim();
            if (strAddress.Length == 0 && strName.Contains("@") && !strName.Contains(" "))
            {
                strAddress = strName;
            }
            if (strAddress.Length > 0 && !strAddress.Contains("@"))
            {
                strAddress = string.Empty;
            }
            if (strAddress.Length == 0 && strName.Length == 0)
            {
                return null;
            }
            MailboxAddress pAddressObj;
            if (strAddress.Length > 0 && MailboxAddress.TryParse(strAddress, out pAddressObj))
            {
                pAddressObj.Name = (strName.Length > 0 && strName != strAddress) ? strName : null;
                return pAddressObj;
            }
            return strName.Length > 0 ? new GroupAddress(strName) : null;
        }
    }

    internal static class MsgWriter
    {
        internal static void Write(RDOMail p_objItem, string p_strPath)
        {
            // This stub writes only the properties that ToMsg hands to MsgKit, plus the message
            // class and list members that ToMsgBytes adds afterwards, so any other property of the
            // item is not saved. Redemption, by contrast, saves the item's own MAPI properties to
            // the .msg.
            File.WriteAllBytes(p_strPath, ToMsgBytes(p_objItem));
        }

        private static byte[] ToMsgBytes(RDOMail p_objItem)
        {
            byte[] arrMsg;
            using (MsgKit.Email pMsgObj = ToMsg(p_objItem))
            using (MemoryStream pStreamObj = new MemoryStream())
            {
                // MsgKit's Save is not virtual: each kind of item has to be saved through its own class.
                if (pMsgObj is MsgKit.Contact)
                {
                    ((MsgKit.Contact)pMsgObj).Save(pStreamObj);
                }
                else if (pMsgObj is MsgKit.Appointment)
                {
                    ((MsgKit.Appointment)pMsgObj).Save(pStreamObj);
                }
                else if (pMsgObj is MsgKit.Task)
                {
                    ((MsgKit.Task)pMsgObj).Save(pStreamObj);
                }
                else
                {
                    pMsgObj.Save(pStreamObj);
                }
                arrMsg = pStreamObj.ToArray();
            }
            // MsgKit writes only the note, appointment, task and contact classes; any other class
            // (journal entry, distribution list, sticky note) is put in place of the note class.
            bool bOtherClass = !(p_objItem is RDOContactItem) && !(p_objItem is RDOAppointmentItem) && !(p_objItem is RDOTaskItem)
                && !string.IsNullOrEmpty(p_objItem.MessageClass)
                && !p_objItem.MessageClass.Equals("IPM.Note", StringComparison.OrdinalIgnoreCase);
            RDODistListItem pDistListObj = p_objItem as RDODistListItem;
            bool bMembers = pDistListObj != null && pDistListObj.m_lstMembers.Count > 0;
            if (!bOtherClass && !bMembers)
            {
                return arrMsg;
            }
            using (MemoryStream pFileObj = new MemoryStream())
            {
                pFileObj.Write(arrMsg, 0, arrMsg.Length);
                pFileObj.Position = 0;
                using (OpenMcdf.RootStorage pRootObj = OpenMcdf.RootStorage.Open(pFileObj, OpenMcdf.StorageModeFlags.LeaveOpen))
                {
                    if (bOtherClass)
                    {
                        setMessageClass(pRootObj, p_objItem.MessageClass);
                    }
                    if (bMembers)
                    {
                        addDistListMembers(pRootObj, pDistListObj.m_lstMembers);
                    }
                    pRootObj.Flush();
                }
                return pFileObj.ToArray();
            }
        }

        // Outlook keeps a list's members in the named properties PidLidDistributionListMembers (0x8055)
        // and PidLidDistributionListOneOffMembers (0x8054) of PSETID_Address ([MS-OXOCNTC]), here both
        // as one-off entry ids. MsgKit writes no multiple binary values, so they are added to the .msg
        // here ([MS-OXMSG]): the named property mapping (GUID, entry and hash bucket streams), a length
        // stream and a stream per value for each, and their entries in the property stream.
        private static void addDistListMembers(OpenMcdf.RootStorage p_objRoot, List<string[]> p_lstMembers)
        {
            Guid objAddressGuid = new Guid("00062004-0000-0000-C000-000000000046");
            uint[] arrIds = { 0x8055, 0x8054 };
            OpenMcdf.Storage pNameIdObj = p_objRoot.OpenStorage("__nameid_version1.0");
            byte[] arrGuids = readStream(pNameIdObj, "__substg1.0_00020102");
            byte[] arrEntries = readStream(pNameIdObj, "__substg1.0_00030102");
            ushort iGuidIndex = (ushort)(3 + arrGuids.Length / 16);
            writeStream(pNameIdObj, "__substg1.0_00020102", arrGuids, objAddressGuid.ToByteArray());

            List<byte> lstProps = new List<byte>(readStream(p_objRoot, "__properties_version1.0"));
            foreach (uint iId in arrIds)
            {
                ushort iPropIndex = (ushort)(arrEntries.Length / 8);
                byte[] arrEntry = new byte[8];
                BitConverter.GetBytes(iId).CopyTo(arrEntry, 0);
                BitConverter.GetBytes((ushort)(iGuidIndex << 1)).CopyTo(arrEntry, 4);
                BitConverter.GetBytes(iPropIndex).CopyTo(arrEntry, 6);
                arrEntries = concat(arrEntries, arrEntry);
                string strBucket = string.Format("__substg1.0_{0:X4}0102", 0x1000 + (iId ^ (uint)(iGuidIndex << 1)) % 0x1F);
                writeStream(pNameIdObj, strBucket, pNameIdObj.ContainsEntry(strBucket) ? readStream(pNameIdObj, strBucket) : new byte[0], arrEntry);

                string strTag = string.Format("__substg1.0_{0:X4}1102", 0x8000 + iPropIndex);
                byte[] arrLengths = new byte[0];
                for (int iIndex = 0; iIndex < p_lstMembers.Count; iIndex++)
                {
                    byte[] arrValue = oneOffEntryId(p_lstMembers[iIndex]);
                    writeStream(p_objRoot, strTag + "-" + iIndex.ToString("X8"), new byte[0], arrValue);
                    arrLengths = concat(arrLengths, BitConverter.GetBytes((long)arrValue.Length));
                }
                writeStream(p_objRoot, strTag, new byte[0], arrLengths);
                // Property stream entry: tag, flags (readable, writable), size of the length stream, reserved.
                lstProps.AddRange(BitConverter.GetBytes((uint)(0x8000 + iPropIndex) << 16 | 0x1102));
                lstProps.AddRange(BitConverter.GetBytes(6));
                lstProps.AddRange(BitConverter.GetBytes((long)arrLengths.Length));
            }
            writeStream(pNameIdObj, "__substg1.0_00030102", arrEntries, new byte[0]);
            writeStream(p_objRoot, "__properties_version1.0", lstProps.ToArray(), new byte[0]);
        }

        // A one-off entry id ([MS-OXCDATA] 2.2.5.1) of a member kept as name, address and address type:
        // flags 0, MAPI_ONE_OFF_UID, version 0, the flags MAPI_ONE_OFF_UNICODE and
        // MAPI_ONE_OFF_NO_RICH_INFO, then name, address type and address as null-terminated Unicode strings.
        private static byte[] oneOffEntryId(string[] p_arrMember)
        {
            byte[] arrEntry = { 0, 0, 0, 0, 0x81, 0x2B, 0x1F, 0xA4, 0xBE, 0xA3, 0x10, 0x19, 0x9D, 0x6E, 0x00, 0xDD,
                                0x01, 0x0F, 0x54, 0x02, 0x00, 0x00, 0x01, 0x80 };
            foreach (string strValue in new string[] { p_arrMember[0], p_arrMember[2], p_arrMember[1] })
            {
                arrEntry = concat(arrEntry, Encoding.Unicode.GetBytes((strValue ?? string.Empty) + "\0"));
            }
            return arrEntry;
        }

        private static byte[] concat(byte[] p_arrFirst, byte[] p_arrSecond)
        {
            byte[] arrResult = new byte[p_arrFirst.Length + p_arrSecond.Length];
            p_arrFirst.CopyTo(arrResult, 0);
            p_arrSecond.CopyTo(arrResult, p_arrFirst.Length);
            return arrResult;
        }

        private static byte[] readStream(OpenMcdf.Storage p_objStorage, string p_strName)
        {
            using (OpenMcdf.CfbStream pStreamObj = p_objStorage.OpenStream(p_strName))
            {
                byte[] arrData = new byte[pStreamObj.Length];
                pStreamObj.Read(arrData, 0, arrData.Length);
                return arrData;
            }
        }

        // Writes p_arrData followed by p_arrMore into the stream p_strName, made if it is not there.
        private static void writeStream(OpenMcdf.Storage p_objStorage, string p_strName, byte[] p_arrData, byte[] p_arrMore)
        {
            using (OpenMcdf.CfbStream pStreamObj = p_objStorage.ContainsEntry(p_strName) ? p_objStorage.OpenStream(p_strName) : p_objStorage.CreateStream(p_strName))
            {
                pStreamObj.SetLength(0);
                pStreamObj.Write(p_arrData, 0, p_arrData.Length);
                pStreamObj.Write(p_arrMore, 0, p_arrMore.Length);
            }
        }

        // Rewrites PR_MESSAGE_CLASS_W of a .msg file: its string stream and, in the top-level
        // property stream (32-byte header, then 16-byte entries: tag, flags, size), its size, which
        // counts the terminating null that the stream leaves out.
        private static void setMessageClass(OpenMcdf.RootStorage p_objRoot, string p_strClass)
        {
            byte[] arrValue = Encoding.Unicode.GetBytes(p_strClass);
            writeStream(p_objRoot, "__substg1.0_001A001F", arrValue, new byte[0]);
            byte[] arrProps = readStream(p_objRoot, "__properties_version1.0");
            for (int iOffset = 32; iOffset + 16 <= arrProps.Length; iOffset += 16)
            {
                if (BitConverter.ToUInt32(arrProps, iOffset) == 0x001A001F)
                {
                    BitConverter.GetBytes(arrValue.Length + 2).CopyTo(arrProps, iOffset + 8);
                    writeStream(p_objRoot, "__properties_version1.0", arrProps, new byte[0]);
                    break;
                }
            }
        }

        private static MsgKit.Email ToMsg(RDOMail p_objItem)
        {
            MsgKit.Sender pSenderObj = new MsgKit.Sender(p_objItem.SenderEmailAddress ?? string.Empty,
                                                         p_objItem.SenderName ?? string.Empty,
                                                         AddressTypeOf(p_objItem.SenderEmailType));
            MsgKit.Representing pRepresentingObj = null;
            if (!string.IsNullOrEmpty(p_objItem.SentOnBehalfOfEmailAddress) || !string.IsNullOrEmpty(p_objItem.SentOnBehalfOfName))
            {
                pRepresentingObj = new MsgKit.Representing(p_objItem.SentOnBehalfOfEmailAddress ?? string.Empty,
                                                           p_objItem.SentOnBehalfOfName ?? string.Empty,
                                                           AddressTypeOf(p_objItem.SentOnBehalfOfEmailType));
            }
            string strSubject = p_objItem.Subject ?? string.Empty;
            bool bDraft = !p_objItem.Sent;
            string strHtml = ItemText.HtmlOf(p_objItem);

            MsgKit.Email pMsgObj;
            RDOContactItem pContactObj = p_objItem as RDOContactItem;
            RDOAppointmentItem pApptObj = p_objItem as RDOAppointmentItem;
            RDOTaskItem pTaskObj = p_objItem as RDOTaskItem;
            if (pContactObj != null)
            {
                MsgKit.Contact pMsgContactObj = new MsgKit.Contact(pSenderObj, pRepresentingObj, strSubject, bDraft);
                FillContact(pMsgContactObj, pContactObj);
                pMsgObj = pMsgContactObj;
            }
            else if (pApptObj != null)
            {
                MsgKit.Appointment pMsgApptObj = new MsgKit.Appointment(pSenderObj, pRepresentingObj, strSubject, bDraft);
                pMsgApptObj.Location = pApptObj.Location;
                pMsgApptObj.AllDay = pApptObj.AllDayEvent;
                if (ItemText.IsSet(pApptObj.Start))
                {
                    pMsgApptObj.MeetingStart = pApptObj.Start;
                }
                if (ItemText.IsSet(pApptObj.End))
                {
                    pMsgApptObj.MeetingEnd = pApptObj.End;
                }
                pMsgObj = pMsgApptObj;
            }
            else if (pTaskObj != null)
            {
                MsgKit.Task pMsgTaskObj = new MsgKit.Task(pSenderObj, pRepresentingObj, strSubject, bDraft);
                pMsgTaskObj.Status = (MsgKit.Enums.TaskStatus)(int)pTaskObj.Status;
                pMsgTaskObj.PercentageComplete = pTaskObj.PercentComplete / 100.0;
                pMsgTaskObj.Complete = pTaskObj.Complete;
                pMsgTaskObj.Owner = pTaskObj.Owner;
                pMsgTaskObj.TeamTask = pTaskObj.TeamTask;
                if (ItemText.IsSet(pTaskObj.StartDate))
                {
                    pMsgTaskObj.StartDate = pTaskObj.StartDate;
                }
                if (ItemText.IsSet(pTaskObj.DueDate))
                {
                    pMsgTaskObj.DueDate = pTaskObj.DueDate;
                }
                pMsgObj = pMsgTaskObj;
            }
            else
            {
                pMsgObj = new MsgKit.Email(pSenderObj, pRepresentingObj, strSubject, bDraft, p_objItem.ReadReceiptRequested);
            }

            foreach (RDORecipient pRecipObj in p_objItem.Recipients)
            {
                string strAddress = pRecipObj.Address ?? string.Empty;
                string strName = pRecipObj.Name ?? strAddress;
                MsgKit.Enums.AddressType eType = AddressTypeOf(pRecipObj.Fields[0x3002001F] as string);
                if (pRecipObj.Type == RDOMail.MAPI_CC)
                {
                    pMsgObj.Recipients.AddCc(strAddress, strName, eType);
                }
                else if (pRecipObj.Type == RDOMail.MAPI_BCC)
                {
                    pMsgObj.Recipients.AddBcc(strAddress, strName, eType);
                }
                else
                {
                    pMsgObj.Recipients.AddTo(strAddress, strName, eType);
                }
            }

            pMsgObj.BodyText = ItemText.TextOf(p_objItem, strHtml);
            pMsgObj.BodyHtml = strHtml;
            if (!string.IsNullOrEmpty(p_objItem.RTFBody))
            {
                pMsgObj.BodyRtf = p_objItem.RTFBody;
            }
            pMsgObj.Importance = (MsgKit.Enums.MessageImportance)Math.Max(0, Math.Min(2, p_objItem.Importance));
            if (ItemText.IsSet(p_objItem.SentOn))
            {
                pMsgObj.SentOn = p_objItem.SentOn.ToUniversalTime();
            }
            if (ItemText.IsSet(p_objItem.ReceivedTime))
            {
                pMsgObj.ReceivedOn = p_objItem.ReceivedTime.ToUniversalTime();
            }
            string strMessageID = p_objItem.Fields[RDOFields.PR_INTERNET_MESSAGE_ID] as string;
            if (!string.IsNullOrEmpty(strMessageID))
            {
                pMsgObj.InternetMessageId = strMessageID;
            }
            string strHeaders = p_objItem.Fields[RDOFields.PR_TRANSPORT_MESSAGE_HEADERS] as string;
            if (!string.IsNullOrEmpty(strHeaders))
            {
                pMsgObj.TransportMessageHeadersText = strHeaders;
            }

            int iIndex = 0;
            foreach (RDOAttachment pAttachObj in p_objItem.Attachments)
            {
                iIndex++;
                byte[] arrData;
                string strFileName = pAttachObj.BestFileName(iIndex);
                if (pAttachObj.EmbeddedMsg != null)
                {
                    // MsgKit writes no embedded-message attachments: the item goes in as a .msg file.
                    arrData = ToMsgBytes(pAttachObj.EmbeddedMsg);
                    if (!strFileName.EndsWith(".msg", StringComparison.OrdinalIgnoreCase))
                    {
                        strFileName += ".msg";
                    }
                }
                else
                {
                    arrData = ItemText.DataOf(pAttachObj);
                }
                if (arrData == null)
                {
                    continue;
                }
                if (pContactObj != null && pAttachObj.IsContactPhoto)
                {
                    ((MsgKit.Contact)pMsgObj).ContactPicture = arrData;
                    continue;
                }
                bool bInline = ItemText.IsInline(pAttachObj, strHtml);
                pMsgObj.Attachments.Add(new MemoryStream(arrData), strFileName, pAttachObj.Position, bInline,
                                        pAttachObj.ContentID ?? string.Empty);
            }

            return pMsgObj;
        }

        private static void FillContact(MsgKit.Contact p_objMsgContact, RDOContactItem p_objContact)
        {
            if (!string.IsNullOrEmpty(p_objContact.FullName))
            {
                p_objMsgContact.AddProperty(MsgKit.PropertyTags.PR_DISPLAY_NAME_W, p_objContact.FullName);
            }
            MsgKit.ContactCompanyMain pCompanyObj = new MsgKit.ContactCompanyMain();
            pCompanyObj.Name = p_objContact.CompanyName;
            pCompanyObj.TelephoneNumber = p_objContact.CompanyMainTelephoneNumber;
            p_objMsgContact.CompanyMain = pCompanyObj;
            MsgKit.ContactAssistant pAssistantObj = new MsgKit.ContactAssistant();
            pAssistantObj.Name = p_objContact.AssistantName;
            pAssistantObj.TelephoneNumber = p_objContact.AssistantTelephoneNumber;
            p_objMsgContact.Assistant = pAssistantObj;
            p_objMsgContact.GivenName = p_objContact.FirstName;
            p_objMsgContact.MiddleName = p_objContact.MiddleName;
            p_objMsgContact.SurName = p_objContact.LastName;
            p_objMsgContact.Generation = p_objContact.Suffix;
            p_objMsgContact.Initials = p_objContact.Initials;
            p_objMsgContact.NickName = p_objContact.NickName;
            p_objMsgContact.FileUnder = p_objContact.FileAs;
            p_objMsgContact.Title = p_objContact.JobTitle;
            p_objMsgContact.DepartmentName = p_objContact.Department;
            p_objMsgContact.OfficeLocation = p_objContact.OfficeLocation;
            p_objMsgContact.ManagerName = p_objContact.ManagerName;
            p_objMsgContact.Profession = p_objContact.Profession;
            p_objMsgContact.SpouseName = p_objContact.Spouse;
            p_objMsgContact.Language = p_objContact.Language;
            p_objMsgContact.InstantMessagingAddress = p_objContact.IMAddress;
            p_objMsgContact.PersonalHomePage = p_objContact.PersonalHomePage;
            p_objMsgContact.PrimaryTelephoneNumber = p_objContact.PrimaryTelephoneNumber;
            p_objMsgContact.OfficeTelephoneNumber = p_objContact.BusinessTelephoneNumber;
            p_objMsgContact.MobileTelephoneNumber = p_objContact.MobileTelephoneNumber;
            p_objMsgContact.PagerTelephoneNumber = p_objContact.PagerNumber;
            p_objMsgContact.CarTelePhoneNumber = p_objContact.CarTelephoneNumber;
            p_objMsgContact.CallBackTelePhoneNumber = p_objContact.CallbackTelephoneNumber;
            p_objMsgContact.RadioTelephoneNumber = p_objContact.RadioTelephoneNumber;
            p_objMsgContact.ISDNNumber = p_objContact.ISDNNumber;
            p_objMsgContact.TelexNumber = p_objContact.TelexNumber;
            p_objMsgContact.TTYTDDPhoneNumber = p_objContact.TTYTDDTelephoneNumber;
            p_objMsgContact.PrimaryFaxNumber = p_objContact.OtherFaxNumber;
            if (ItemText.IsSet(p_objContact.Birthday))
            {
                p_objMsgContact.BirthDay = p_objContact.Birthday;
            }
            if (ItemText.IsSet(p_objContact.Anniversary))
            {
                p_objMsgContact.WeddingAnniversary = p_objContact.Anniversary;
            }
            if (!string.IsNullOrEmpty(p_objContact.Email1Address))
            {
                p_objMsgContact.Email1 = new MsgKit.Address(p_objContact.Email1Address, p_objContact.Email1DisplayName ?? p_objContact.Email1Address, AddressTypeOf(p_objContact.Email1AddressType));
            }
            if (!string.IsNullOrEmpty(p_objContact.Email2Address))
            {
                p_objMsgContact.Email2 = new MsgKit.Address(p_objContact.Email2Address, p_objContact.Email2DisplayName ?? p_objContact.Email2Address, AddressTypeOf(p_objContact.Email2AddressType));
            }
            if (!string.IsNullOrEmpty(p_objContact.Email3Address))
            {
                p_objMsgContact.Email3 = new MsgKit.Address(p_objContact.Email3Address, p_objContact.Email3DisplayName ?? p_objContact.Email3Address, AddressTypeOf(p_objContact.Email3AddressType));
            }
            MsgKit.ContactBusiness pBusinessObj = new MsgKit.ContactBusiness();
            pBusinessObj.Address = p_objContact.BusinessAddress;
            pBusinessObj.Street = p_objContact.BusinessAddressStreet;
            pBusinessObj.City = p_objContact.BusinessAddressCity;
            pBusinessObj.State = p_objContact.BusinessAddressState;
            pBusinessObj.PostalCode = p_objContact.BusinessAddressPostalCode;
            pBusinessObj.Country = p_objContact.BusinessAddressCountry;
            pBusinessObj.TelephoneNumber = p_objContact.BusinessTelephoneNumber;
            pBusinessObj.FaxNumber = p_objContact.BusinessFaxNumber;
            pBusinessObj.HomePage = p_objContact.BusinessHomePage;
            p_objMsgContact.Business = pBusinessObj;
            MsgKit.ContactHome pHomeObj = new MsgKit.ContactHome();
            pHomeObj.Address = p_objContact.HomeAddress;
            pHomeObj.Street = p_objContact.HomeAddressStreet;
            pHomeObj.City = p_objContact.HomeAddressCity;
            pHomeObj.State = p_objContact.HomeAddressState;
            pHomeObj.PostalCode = p_objContact.HomeAddressPostalCode;
            pHomeObj.Country = p_objContact.HomeAddressCountry;
            pHomeObj.TelephoneNumber = p_objContact.HomeTelephoneNumber;
            pHomeObj.TelephoneNumber2 = p_objContact.Home2TelephoneNumber;
            pHomeObj.FaxNumber = p_objContact.HomeFaxNumber;
            p_objMsgContact.Home = pHomeObj;
            MsgKit.ContactOther pOtherObj = new MsgKit.ContactOther();
            pOtherObj.Address = p_objContact.OtherAddress;
            pOtherObj.Street = p_objContact.OtherAddressStreet;
            pOtherObj.City = p_objContact.OtherAddressCity;
            pOtherObj.State = p_objContact.OtherAddressState;
            pOtherObj.PostalCode = p_objContact.OtherAddressPostalCode;
            pOtherObj.Country = p_objContact.OtherAddressCountry;
            pOtherObj.TelephoneNumber = p_objContact.OtherTelephoneNumber;
            p_objMsgContact.Other = pOtherObj;
            MsgKit.ContactYomi pYomiObj = new MsgKit.ContactYomi();
            pYomiObj.FirstName = p_objContact.YomiFirstName;
            pYomiObj.LastName = p_objContact.YomiLastName;
            pYomiObj.CompanyName = p_objContact.YomiCompanyName;
            p_objMsgContact.Yomi = pYomiObj;
            switch (p_objContact.SelectedMailingAddress)
            {
                case rdoMailingAddress.olHome:
                    p_objMsgContact.PostalAddressId = MsgKit.Enums.PostalAddressId.HOME_ADDRESS;
                    break;
                case rdoMailingAddress.olBusiness:
                    p_objMsgContact.PostalAddressId = MsgKit.Enums.PostalAddressId.WORK_ADDRESS;
                    break;
                case rdoMailingAddress.olOther:
                    p_objMsgContact.PostalAddressId = MsgKit.Enums.PostalAddressId.OTHER_ADDRESS;
                    break;
            }
        }

        // "EX" is an Exchange address, "SMTP" (or nothing) an Internet one.
        private static MsgKit.Enums.AddressType AddressTypeOf(string p_strType)
        {
            if (string.Equals(p_strType, "EX", StringComparison.OrdinalIgnoreCase))
            {
                return MsgKit.Enums.AddressType.Ex;
            }
            if (string.Equals(p_strType, "FAX", StringComparison.OrdinalIgnoreCase))
            {
                return MsgKit.Enums.AddressType.Fax;
            }
            return MsgKit.Enums.AddressType.Smtp;
        }
    }

    internal static class VCardWriter
    {
        internal static void Write(RDOContactItem p_objContact, string p_strPath)
        {
            StringBuilder pCardObj = new StringBuilder();
            pCardObj.Append("BEGIN:VCARD\r\n");
            pCardObj.Append("VERSION:3.0\r\n");
            string strFullName = FirstNonEmpty(p_objContact.FullName,
                                               (p_objContact.FirstName + " " + p_objContact.LastName).Trim(),
                                               p_objContact.FileAs, p_objContact.Subject, p_objContact.Email1Address);
            Line(pCardObj, "N", Escape(p_objContact.LastName) + ";" + Escape(p_objContact.FirstName) + ";" + Escape(p_objContact.MiddleName)
                               + ";" + Escape(p_objContact.Title) + ";" + Escape(p_objContact.Suffix), true);
            Line(pCardObj, "FN", Escape(strFullName), true);
            Line(pCardObj, "NICKNAME", Escape(p_objContact.NickName), false);
            if (!string.IsNullOrEmpty(p_objContact.CompanyName) || !string.IsNullOrEmpty(p_objContact.Department))
            {
                Line(pCardObj, "ORG", Escape(p_objContact.CompanyName) + ";" + Escape(p_objContact.Department), true);
            }
            Line(pCardObj, "TITLE", Escape(p_objContact.JobTitle), false);
            Line(pCardObj, "ROLE", Escape(p_objContact.Profession), false);
            Line(pCardObj, "TEL;TYPE=WORK,VOICE", Escape(p_objContact.BusinessTelephoneNumber), false);
            Line(pCardObj, "TEL;TYPE=WORK,VOICE", Escape(p_objContact.Business2TelephoneNumber), false);
            Line(pCardObj, "TEL;TYPE=HOME,VOICE", Escape(p_objContact.HomeTelephoneNumber), false);
            Line(pCardObj, "TEL;TYPE=HOME,VOICE", Escape(p_objContact.Home2TelephoneNumber), false);
            Line(pCardObj, "TEL;TYPE=CELL,VOICE", Escape(p_objContact.MobileTelephoneNumber), false);
            Line(pCardObj, "TEL;TYPE=CAR,VOICE", Escape(p_objContact.CarTelephoneNumber), false);
            Line(pCardObj, "TEL;TYPE=PAGER", Escape(p_objContact.PagerNumber), false);
            Line(pCardObj, "TEL;TYPE=ISDN", Escape(p_objContact.ISDNNumber), false);
            Line(pCardObj, "TEL;TYPE=PREF,VOICE", Escape(p_objContact.PrimaryTelephoneNumber), false);
            Line(pCardObj, "TEL;TYPE=VOICE", Escape(p_objContact.OtherTelephoneNumber), false);
            Line(pCardObj, "TEL;TYPE=WORK,FAX", Escape(p_objContact.BusinessFaxNumber), false);
            Line(pCardObj, "TEL;TYPE=HOME,FAX", Escape(p_objContact.HomeFaxNumber), false);
            Line(pCardObj, "TEL;TYPE=FAX", Escape(p_objContact.OtherFaxNumber), false);
            Address(pCardObj, "WORK", p_objContact.SelectedMailingAddress == rdoMailingAddress.olBusiness, p_objContact.BusinessAddressPostOfficeBox,
                    p_objContact.BusinessAddressStreet, p_objContact.BusinessAddressCity, p_objContact.BusinessAddressState,
                    p_objContact.BusinessAddressPostalCode, p_objContact.BusinessAddressCountry);
            Address(pCardObj, "HOME", p_objContact.SelectedMailingAddress == rdoMailingAddress.olHome, p_objContact.HomeAddressPostOfficeBox,
                    p_objContact.HomeAddressStreet, p_objContact.HomeAddressCity, p_objContact.HomeAddressState,
                    p_objContact.HomeAddressPostalCode, p_objContact.HomeAddressCountry);
            Address(pCardObj, "POSTAL", p_objContact.SelectedMailingAddress == rdoMailingAddress.olOther, p_objContact.OtherAddressPostOfficeBox,
                    p_objContact.OtherAddressStreet, p_objContact.OtherAddressCity, p_objContact.OtherAddressState,
                    p_objContact.OtherAddressPostalCode, p_objContact.OtherAddressCountry);
            Line(pCardObj, "EMAIL;TYPE=INTERNET,PREF", Escape(p_objContact.Email1Address), false);
            Line(pCardObj, "EMAIL;TYPE=INTERNET", Escape(p_objContact.Email2Address), false);
            Line(pCardObj, "EMAIL;TYPE=INTERNET", Escape(p_objContact.Email3Address), false);
            Line(pCardObj, "URL;TYPE=WORK", Escape(p_objContact.BusinessHomePage), false);
            Line(pCardObj, "URL;TYPE=HOME", Escape(p_objContact.PersonalHomePage), false);
            Line(pCardObj, "X-MS-IMADDRESS", Escape(p_objContact.IMAddress), false);
            if (ItemText.IsSet(p_objContact.Birthday))
            {
                Line(pCardObj, "BDAY", p_objContact.Birthday.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), false);
            }
            if (ItemText.IsSet(p_objContact.Anniversary))
            {
                Line(pCardObj, "X-ANNIVERSARY", p_objContact.Anniversary.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), false);
            }
            if (p_objContact.Gender == rdoGender.olFemale)
            {
                Line(pCardObj, "X-GENDER", "Female", false);
            }
            else if (p_objContact.Gender == rdoGender.olMale)
            {
                Line(pCardObj, "X-GENDER", "Male", false);
            }
            Line(pCardObj, "CATEGORIES", Escape(p_objContact.Categories), false);
            Line(pCardObj, "NOTE", Escape(p_objContact.Body), false);
            foreach (RDOAttachment pAttachObj in p_objContact.Attachments)
            {
                if (pAttachObj.IsContactPhoto && pAttachObj.Data != null)
                {
                    Line(pCardObj, "PHOTO;ENCODING=b;TYPE=JPEG", Convert.ToBase64String(pAttachObj.Data), false);
                    break;
                }
            }
            pCardObj.Append("END:VCARD\r\n");
            File.WriteAllText(p_strPath, pCardObj.ToString(), new UTF8Encoding(false));
        }

        private static void Address(StringBuilder p_objCard, string p_strType, bool p_bPreferred, string p_strPOBox, string p_strStreet,
                                    string p_strCity, string p_strState, string p_strPostalCode, string p_strCountry)
        {
            if (string.IsNullOrEmpty(p_strPOBox) && string.IsNullOrEmpty(p_strStreet) && string.IsNullOrEmpty(p_strCity)
                && string.IsNullOrEmpty(p_strState) && string.IsNullOrEmpty(p_strPostalCode) && string.IsNullOrEmpty(p_strCountry))
            {
                return;
            }
            Line(p_objCard, "ADR;TYPE=" + p_strType + (p_bPreferred ? ",PREF" : string.Empty),
                 Escape(p_strPOBox) + ";;" + Escape(p_strStreet) + ";" + Escape(p_strCity) + ";" + Escape(p_strState) + ";"
                 + Escape(p_strPostalCode) + ";" + Escape(p_strCountry), true);
        }

        // Writes "NAME:value" folded at 75 octets as RFC 2425 asks; an empty value is left out unless required.
        private static void Line(StringBuilder p_objCard, string p_strName, string p_strValue, bool p_bRequired)
        {
            if (string.IsNullOrEmpty(p_strValue) && !p_bRequired)
            {
                return;
            }
            string strLine = p_strName + ":" + p_strValue;
            int iLineLength = 0;
            foreach (char c in strLine)
            {
                int iCharLength = Encoding.UTF8.GetByteCount(c.ToString());
                if (iLineLength + iCharLength > 75)
                {
                    p_objCard.Append("\r\n ");
                    iLineLength = 1;
                }
                p_objCard.Append(c);
                iLineLength += iCharLength;
            }
            p_objCard.Append("\r\n");
        }

        private static string Escape(string p_strValue)
        {
            if (string.IsNullOrEmpty(p_strValue))
            {
                return string.Empty;
            }
            return p_strValue.Replace("\\", "\\\\").Replace(";", "\\;").Replace(",", "\\,")
                             .Replace("\r\n", "\\n").Replace("\n", "\\n").Replace("\r", "\\n");
        }

        private static string FirstNonEmpty(params string[] p_arrValues)
        {
            foreach (string strValue in p_arrValues)
            {
                if (!string.IsNullOrEmpty(strValue))
                {
                    return strValue;
                }
            }
            return string.Empty;
        }
    }
}
