/*
 * Holds the fields every recovered item shares, plus the helpers subclasses use to read values
 * from a property row keyed by hex property id or string name. The constructor reads the common
 * columns, decodes the HTML body with the item's code page, decompresses the RTF body, picks a
 * body format and builds the attachment list; each subclass runs it first and then reads its own
 * columns. Every get helper goes through hasValue, so a missing column or a DBNull value gives
 * null, 0, false or NoDate. Further helpers turn attachment and recipient tables, string-named
 * columns and one-off entry ids into lists, and turn compressed RTF into text.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Text;

namespace PrinoVex.Recovery.Email
{
    /// <summary>
    /// What every recovered item has, read from the row the reader made of its properties (the
    /// columns are the property ids in hex, named properties under their numeric name in hex or
    /// their string name; see PSTReaderManager.ReadDataRowFromMessageItem) and from its attachment
    /// table. A date that is not there is 1/1/4500, a text that is not there null.
    /// </summary>
    [Serializable]
    public abstract class OutlookItem
    {
        /// <summary>
        /// The date an item gets for a time it does not have.
        /// </summary>
        public static readonly DateTime NoDate = new DateTime(4500, 1, 1);

        public int _Reserved4 { get; set; }
        public bool AlternateRecipientAllowed { get; set; }
        public ArrayList Attachments { get; set; }
        public bool AutoForwarded { get; set; }
        public string BillingInformation { get; set; }
        public string Body { get; set; }
        public int BodyFormat { get; set; }
        public string Categories { get; set; }
        public string Companies { get; set; }
        public string Contacts { get; set; }
        public string ConversationTopic { get; set; }
        public DateTime DeferredDeliveryTime { get; set; }
        public bool DeleteAfterSubmit { get; set; }
        public bool DownloadPictures { get; set; }
        public int FlagIcon { get; set; }
        public string FlagRequest { get; set; }
        public int FlagStatus { get; set; }
        public bool HidePaperClip { get; set; }
        public string HTMLBody { get; set; }
        public int Importance { get; set; }
        public int InternetCodepage { get; set; }
        public string MessageClass { get; set; }
        public string Mileage { get; set; }
        public bool NoAging { get; set; }
        public bool OriginatorDeliveryReportRequested { get; set; }
        public bool ReadReceiptRequested { get; set; }
        public string ReceivedByName { get; set; }
        public string ReceivedOnBehalfOfName { get; set; }
        public DateTime ReceivedTime { get; set; }
        public bool RecipientReassignmentProhibited { get; set; }
        public bool ReminderOverrideDefault { get; set; }
        public bool ReminderPlaySound { get; set; }
        public bool ReminderSet { get; set; }
        public string ReminderSoundFile { get; set; }
        public DateTime ReminderTime { get; set; }
        public string RTFBody { get; set; }
        public string SenderEmailAddress { get; set; }
        public string SenderEmailType { get; set; }
        public string SenderEntryID { get; set; }
        public string SenderName { get; set; }
        public int Sensitivity { get; set; }
        public DateTime SentOn { get; set; }
        public string SentOnBehalfOfEmailAddress { get; set; }
        public string SentOnBehalfOfEmailType { get; set; }
        public string SentOnBehalfOfEntryID { get; set; }
        public string SentOnBehalfOfName { get; set; }
        public int Size { get; set; }
        public string Subject { get; set; }
        public string VotingOptions { get; set; }
        public string VotingResponse { get; set; }

        /// <summary>
        /// The raw bytes of the HTML body (PR_HTML), in the code page InternetCodepage.
        /// </summary>
        public byte[] ByteArrHtmlBody { get; set; }

        /// <summary>
        /// This runs before any subclass constructor body, so every common field, including
        /// RTFBody, is already set when a subclass reads its own columns.
        /// </summary>
        protected OutlookItem(long p_lngID, DataRow p_dataRowObj, DataTable p_dTblAttachments)
        {
            MessageClass = getText(p_dataRowObj, "1a");
            Subject = getText(p_dataRowObj, "37");
            ConversationTopic = getText(p_dataRowObj, "70");
            Importance = getNumber(p_dataRowObj, "17");
            Sensitivity = getNumber(p_dataRowObj, "36");
            Size = getNumber(p_dataRowObj, "e08");
            SenderName = getText(p_dataRowObj, "c1a");
            SenderEmailAddress = getText(p_dataRowObj, "c1f");
            SenderEmailType = getText(p_dataRowObj, "c1e");
            SenderEntryID = getText(p_dataRowObj, "c19");
            SentOnBehalfOfName = getText(p_dataRowObj, "42");
            SentOnBehalfOfEmailAddress = getText(p_dataRowObj, "65");
            SentOnBehalfOfEmailType = getText(p_dataRowObj, "64");
            SentOnBehalfOfEntryID = getText(p_dataRowObj, "41");
            ReceivedByName = getText(p_dataRowObj, "40");
            ReceivedOnBehalfOfName = getText(p_dataRowObj, "44");
            ReceivedTime = getTime(p_dataRowObj, "e06");
            SentOn = getTime(p_dataRowObj, "39");
            DeferredDeliveryTime = getTime(p_dataRowObj, "3fef");
            AlternateRecipientAllowed = getFlag(p_dataRowObj, "2");
            AutoForwarded = getFlag(p_dataRowObj, "5");
            OriginatorDeliveryReportRequested = getFlag(p_dataRowObj, "23");
            ReadReceiptRequested = getFlag(p_dataRowObj, "29");
            RecipientReassignmentProhibited = getFlag(p_dataRowObj, "2b");
            DeleteAfterSubmit = getFlag(p_dataRowObj, "e01");
            FlagStatus = getNumber(p_dataRowObj, "1090");
            FlagIcon = getNumber(p_dataRowObj, "1095");

            // Named properties of PSETID_Common and PS_PUBLIC_STRINGS
            Categories = getText(p_dataRowObj, "Keywords");
            ReminderTime = getTime(p_dataRowObj, "8502");
            ReminderSet = getFlag(p_dataRowObj, "8503");
            NoAging = getFlag(p_dataRowObj, "850e");
            ReminderOverrideDefault = getFlag(p_dataRowObj, "851c");
            ReminderPlaySound = getFlag(p_dataRowObj, "851e");
            ReminderSoundFile = getText(p_dataRowObj, "851f");
            VotingResponse = getText(p_dataRowObj, "8524");
            FlagRequest = getText(p_dataRowObj, "8530");
            Mileage = getText(p_dataRowObj, "8534");
            BillingInformation = getText(p_dataRowObj, "8535");
            Companies = getText(p_dataRowObj, "8539");
            Contacts = getText(p_dataRowObj, "853a");

            // The bodies: plain text, HTML (decoded with the item's code page) and RTF
            // (decompressed).
            Body = getText(p_dataRowObj, "1000");
            // InternetCodepage is 0 when the column is missing or not numeric, which makes the
            // decoding below use code page 65001.
            InternetCodepage = getNumber(p_dataRowObj, "3fde");
            ByteArrHtmlBody = getBytes(p_dataRowObj, "1013");
            // getBytes returns null both when the column is missing and when it holds something
            // other than a byte array, so the else branch reads a text-typed HTML column as it is.
            if (ByteArrHtmlBody != null)
            {
                try
                {
                    // For example, a code page of 1252 decodes with that page and 0 decodes with
                    // 65001. A code page Encoding.GetEncoding cannot supply throws, and the catch
                    // then decodes the same bytes as UTF-8 so HTMLBody is still filled.
                    HTMLBody = Encoding.GetEncoding(InternetCodepage > 0 ? InternetCodepage : 65001).GetString(ByteArrHtmlBody);
                }
                catch (Exception)
                {
                    HTMLBody = Encoding.UTF8.GetString(ByteArrHtmlBody);
                }
            }
            else
            {
                HTMLBody = getText(p_dataRowObj, "1013");
            }
            // RTFBody stays null when the column is missing, is not binary, or DecompressRTF
            // rejects its header.
            byte[] arrRtf = getBytes(p_dataRowObj, "1009");
            if (arrRtf != null)
            {
                RTFBody = DecompressRTF(arrRtf);
            }
            // HTML takes precedence: a non-empty HTMLBody gives 2. Otherwise a non-empty RTFBody
            // with an empty plain Body gives 3, and anything else gives 1, so RTF plus plain text
            // with no HTML gives 1.
            BodyFormat = !string.IsNullOrEmpty(HTMLBody) ? 2 : (!string.IsNullOrEmpty(RTFBody) && string.IsNullOrEmpty(Body) ? 3 : 1);

            Attachments = readAttachments(p_dTblAttachments);
        }

        #region Reading the row
        /// <summary>
        /// Returns false for a null row, a row with no table, a column the table lacks, or a DBNull
        /// value; the get helpers check this first, so a missing column gives a default instead of
        /// an exception.
        /// </summary>
        protected static bool hasValue(DataRow p_dataRowObj, string p_strColumn)
        {
            return p_dataRowObj != null && p_dataRowObj.Table != null && p_dataRowObj.Table.Columns.Contains(p_strColumn) &&
                   p_dataRowObj[p_strColumn] != DBNull.Value;
        }

        /// <summary> A text value, or null when the row has none. </summary>
        protected static string getText(DataRow p_dataRowObj, string p_strColumn)
        {
            if (!hasValue(p_dataRowObj, p_strColumn))
            {
                return null;
            }
            object objValue = p_dataRowObj[p_strColumn];
            // Binary values come back as uppercase hex without separators, so bytes 0x0A 0xFF give
            // "0AFF". Other values use ToString, which formats numbers and dates with the current
            // culture.
            return (objValue is byte[]) ? BitConverter.ToString((byte[])objValue).Replace("-", "") : objValue.ToString();
        }

        /// <summary> A binary value, or null. </summary>
        protected static byte[] getBytes(DataRow p_dataRowObj, string p_strColumn)
        {
            return hasValue(p_dataRowObj, p_strColumn) ? p_dataRowObj[p_strColumn] as byte[] : null;
        }

        /// <summary> An integer value, 0 when the row has none. </summary>
        protected static int getNumber(DataRow p_dataRowObj, string p_strColumn)
        {
            // Because this goes through getText, a binary value arrives as hex: bytes 0x01 0x23
            // give "0123" and parse as 123, while hex containing letters fails both parses. A null
            // text skips TryParse and returns the starting 0.
            string strValue = getText(p_dataRowObj, p_strColumn);
            int iValue = 0;
            double dValue = 0;
            if (strValue == null || int.TryParse(strValue, out iValue))
            {
                return iValue;
            }
            // Text that is not a whole number, such as "3.7", is tried as a double and truncated
            // toward zero, giving 3 (and -2 for "-2.9"); text such as "True" parses as neither and
            // gives 0.
            if (double.TryParse(strValue, out dValue))
            {
                return (int)dValue;
            }
            return 0;
        }

        /// <summary> A floating value, 0 when the row has none. </summary>
        protected static double getReal(DataRow p_dataRowObj, string p_strColumn)
        {
            double dValue = 0;
            string strValue = getText(p_dataRowObj, p_strColumn);
            if (strValue != null)
            {
                double.TryParse(strValue, out dValue);
            }
            return dValue;
        }

        /// <summary> A boolean ("1"/"0", or any non-zero number), false when the row has none. </summary>
        protected static bool getFlag(DataRow p_dataRowObj, string p_strColumn)
        {
            // Only numeric text counts: "1" or "-5" give true, "0" gives false, and text such as
            // "True" fails both parses in getNumber and gives false.
            return getNumber(p_dataRowObj, p_strColumn) != 0;
        }

        /// <summary> A time, NoDate when the row has none. </summary>
        protected static DateTime getTime(DataRow p_dataRowObj, string p_strColumn)
        {
            DateTime dtValue;
            string strValue = getText(p_dataRowObj, p_strColumn);
            // A DateTime stored in the row is turned into text by getText's ToString and read back
            // here by TryParse, both using the current culture.
            if (strValue != null && DateTime.TryParse(strValue, out dtValue))
            {
                return dtValue;
            }
            return NoDate;
        }

        /// <summary>
        /// The attachments of the item: one Attachment per row of the attachment table.
        /// </summary>
        protected static ArrayList readAttachments(DataTable p_dTblAttachments)
        {
            ArrayList arrAttachments = new ArrayList();
            if (p_dTblAttachments == null)
            {
                return arrAttachments;
            }
            foreach (DataRow dRowAttach in p_dTblAttachments.Rows)
            {
                Attachment objAttachment = new Attachment();
                // A row counts as embedded only when column "Embedded,bool" exists, is not DBNull
                // and holds a boolean true; the cast throws if that column holds another type.
                if (hasValue(dRowAttach, "Embedded,bool") && (bool)dRowAttach["Embedded,bool"])
                {
                    objAttachment.IsEmbedded = true;
                    // The embedded object is kept as it is. When it is an OutlookItem, its Subject
                    // becomes both display name and file name; otherwise both stay unset, and Type
                    // is set to 5 whatever column 3705 holds.
                    objAttachment.EmbeddedMessage = hasValue(dRowAttach, "EmbeddedMessageObj,object") ? dRowAttach["EmbeddedMessageObj,object"] : null;
                    objAttachment.Type = 5;
                    OutlookItem objMessage = objAttachment.EmbeddedMessage as OutlookItem;
                    if (objMessage != null)
                    {
                        objAttachment.DisplayName = objMessage.Subject;
                        objAttachment.FileName = objMessage.Subject;
                    }
                }
                else
                {
                    // Each name falls back to a second column when the first is missing: file name
                    // 3707 then 3704, display name 3001 then the file name, and path 3708 then
                    // 370d.
                    objAttachment.FileName = getText(dRowAttach, "3707") ?? getText(dRowAttach, "3704");
                    objAttachment.DisplayName = getText(dRowAttach, "3001") ?? objAttachment.FileName;
                    objAttachment.Extension = getText(dRowAttach, "3703");
                    objAttachment.PathName = getText(dRowAttach, "3708") ?? getText(dRowAttach, "370d");
                    objAttachment.ContentID = getText(dRowAttach, "3712");
                    objAttachment.ContentLocation = getText(dRowAttach, "3713");
                    // AsArray is null when 3701 is missing or not binary; Type, Position and
                    // AttachmentLinkID default to 0, and the two flags default to false.
                    objAttachment.AsArray = getBytes(dRowAttach, "3701");
                    objAttachment.Type = getNumber(dRowAttach, "3705");
                    objAttachment.Position = getNumber(dRowAttach, "370b");
                    objAttachment.Hidden = getFlag(dRowAttach, "7ffe");
                    objAttachment.AttachmentContactPhoto = getFlag(dRowAttach, "7fff");
                    objAttachment.AttachmentLinkID = getNumber(dRowAttach, "7ffa");
                }
                arrAttachments.Add(objAttachment);
            }
            return arrAttachments;
        }

        /// <summary>
        /// The recipients: one DistListEntry per row of the recipient table ("3001" name,
        /// "3003" address, "3002" address type, "fff" entry id, "5ffd" flags).
        /// </summary>
        protected static ArrayList readRecipients(DataTable p_dTblRecipients)
        {
            ArrayList arrRecipients = new ArrayList();
            if (p_dTblRecipients == null)
            {
                return arrRecipients;
            }
            foreach (DataRow dRowRecipient in p_dTblRecipients.Rows)
            {
                DistListEntry objEntry = new DistListEntry();
                objEntry.Name = getText(dRowRecipient, "3001");
                // The address comes from 3003 and falls back to 39fe when 3003 is missing.
                objEntry.EmailID = getText(dRowRecipient, "3003") ?? getText(dRowRecipient, "39fe");
                objEntry.Type = getText(dRowRecipient, "3002");
                objEntry.EntryID = getText(dRowRecipient, "fff");
                // flags is kept as the text of the number, and is "0" when the column is missing
                // or not numeric.
                objEntry.flags = getNumber(dRowRecipient, "5ffd").ToString();
                arrRecipients.Add(objEntry);
            }
            return arrRecipients;
        }

        /// <summary>
        /// The user properties of an item: its string-named properties other than the
        /// categories ("Keywords"), with their values as text.
        /// </summary>
        protected static ArrayList readUserProperties(DataRow p_dataRowObj)
        {
            ArrayList arrProperties = new ArrayList();
            // p_dataRowObj must belong to a table, because the loop reads its Table.Columns
            // directly.
            foreach (DataColumn objColumn in p_dataRowObj.Table.Columns)
            {
                int iTag;
                // Skips Keywords, every column whose name parses as a hex integer, and columns
                // without a value. A string name made only of hex digits, such as "cafe" or
                // "Beef", is therefore skipped too.
                if (objColumn.ColumnName == "Keywords" ||
                    int.TryParse(objColumn.ColumnName, NumberStyles.AllowHexSpecifier, null, out iTag) ||
                    !hasValue(p_dataRowObj, objColumn.ColumnName))
                {
                    continue;
                }
                UDefProp objProperty = new UDefProp();
                objProperty.name = objColumn.ColumnName;
                objProperty.value = getText(p_dataRowObj, objColumn.ColumnName);
                arrProperties.Add(objProperty);
            }
            return arrProperties;
        }

        /// <summary>
        /// The members of a distribution list from its one-off entry ids ([MS-OXCDATA] 2.2.5.1),
        /// given as hex joined with ",": display name, address type and address of each.
        /// </summary>
        protected static ArrayList readMembers(string p_strEntryIDs)
        {
            ArrayList arrMembers = new ArrayList();
            if (string.IsNullOrEmpty(p_strEntryIDs))
            {
                return arrMembers;
            }
            // Each comma-separated part is one entry id in hex; a part that fails the checks below
            // is skipped and the loop moves on.
            foreach (string strHex in p_strEntryIDs.Split(','))
            {
                // A part needs at least 48 hex digits (the 24 bytes read before the first string)
                // and an even count. The 32 hex digits at offset 8, which are bytes 4 to 19, must
                // also equal the fixed id, compared without regard to case.
                if (strHex.Length < 48 || strHex.Length % 2 != 0 ||
                    !strHex.Substring(8, 32).Equals("812B1FA4BEA310199D6E00DD010F5402", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                byte[] arrEntry = new byte[strHex.Length / 2];
                for (int iIndex = 0; iIndex < arrEntry.Length; iIndex++)
                {
                    arrEntry[iIndex] = byte.Parse(strHex.Substring(iIndex * 2, 2), NumberStyles.HexNumber);
                }
                // The 16-bit value at byte 22 selects the string form: with bit 0x8000 set, the
                // three strings are UTF-16 with two-byte terminators; otherwise they are code page
                // 1252 with one-byte terminators.
                bool bUnicode = (BitConverter.ToUInt16(arrEntry, 22) & 0x8000) != 0;
                // The strings start at byte 24 and follow one another in the order display name,
                // address type, address.
                int iPos = 24;
                string[] arrFields = new string[3];
                for (int iField = 0; iField < 3; iField++)
                {
                    int iStart = iPos;
                    if (bUnicode)
                    {
                        // Scans two bytes at a time for a 00 00 pair; if there is none, the field
                        // runs to the end of the entry. Stepping two past the terminator puts iPos
                        // on the next field.
                        while (iPos + 1 < arrEntry.Length && (arrEntry[iPos] != 0 || arrEntry[iPos + 1] != 0))
                        {
                            iPos += 2;
                        }
                        arrFields[iField] = Encoding.Unicode.GetString(arrEntry, iStart, iPos - iStart);
                        iPos += 2;
                    }
                    else
                    {
                        // Each string ends at its first 0 byte; for example, bytes 0x41 0x42 0x00
                        // give "AB" and leave iPos just past the 0.
                        while (iPos < arrEntry.Length && arrEntry[iPos] != 0)
                        {
                            iPos++;
                        }
                        arrFields[iField] = Encoding.GetEncoding(1252).GetString(arrEntry, iStart, iPos - iStart);
                        iPos++;
                    }
                }
                DistListEntry objEntry = new DistListEntry();
                objEntry.Name = arrFields[0];
                objEntry.Type = arrFields[1];
                objEntry.EmailID = arrFields[2];
                // EntryID keeps the whole hex part as it came in, and flags is "0" for every
                // member read this way.
                objEntry.EntryID = strHex;
                objEntry.flags = "0";
                arrMembers.Add(objEntry);
            }
            return arrMembers;
        }
        #endregion

        #region Compressed RTF
        /// <summary>
        /// The dictionary a compressed RTF starts with ([MS-OXRTFCP] 2.1.2.1).
        /// </summary>
        private const string RTF_PREBUF = "{\\rtf1\\ansi\\mac\\deff0\\deftab720{\\fonttbl;}{\\f0\\fnil \\froman \\fswiss \\fmodern " +
            "\\fscript \\fdecor MS Sans SerifSymbolArialTimes New RomanCourier{\\colortbl\\red0\\green0" +
            "\\blue0\r\n\\par \\pard\\plain\\f0\\fs20\\b\\i\\u\\tab\\tx";

        /// <summary>
        /// The RTF text of PR_RTF_COMPRESSED ([MS-OXRTFCP]): "LZFu" compressed or "MELA" stored.
        /// </summary>
        public static string DecompressRTF(byte[] p_arrCompressed)
        {
            // Needs at least the 16-byte header: compressed size at offset 0, raw size at 4 and
            // type at 8; the value at offset 12 is not read.
            if (p_arrCompressed == null || p_arrCompressed.Length < 16)
            {
                return null;
            }
            int iCompSize = BitConverter.ToInt32(p_arrCompressed, 0);
            int iRawSize = BitConverter.ToInt32(p_arrCompressed, 4);
            uint uiType = BitConverter.ToUInt32(p_arrCompressed, 8);
            // The compressed size counts the bytes after its own 4-byte field, so data ends at
            // iCompSize + 4, capped at the array length; a size of 100 in a 200-byte array gives
            // iEnd 104.
            int iEnd = Math.Min(p_arrCompressed.Length, iCompSize + 4);
            Encoding objLatin1 = Encoding.GetEncoding(28591);
            // This type value marks uncompressed text: up to iRawSize bytes after the header are
            // returned as Latin-1 without using the dictionary. Any type other than this one and
            // the compressed type returns null.
            if (uiType == 0x414C454D)
            {
                return objLatin1.GetString(p_arrCompressed, 16, Math.Min(iRawSize, p_arrCompressed.Length - 16));
            }
            if (uiType != 0x75465A4C)
            {
                return null;
            }

            // The 4096-byte ring dictionary is seeded with RTF_PREBUF converted through Latin-1,
            // and writing continues right after it, so the first references can point into that
            // prefix.
            byte[] arrDict = new byte[4096];
            byte[] arrPrebuf = objLatin1.GetBytes(RTF_PREBUF);
            Array.Copy(arrPrebuf, arrDict, arrPrebuf.Length);
            int iWrite = arrPrebuf.Length;
            StringBuilder sbOut = new StringBuilder(iRawSize);
            int iPos = 16;
            while (iPos < iEnd)
            {
                // Each control byte covers up to eight items, read from its lowest bit up: a clear
                // bit means one literal byte and a set bit means a two-byte reference.
                int iControl = p_arrCompressed[iPos++];
                for (int iBit = 0; iBit < 8 && iPos < iEnd; iBit++)
                {
                    if ((iControl & (1 << iBit)) == 0)
                    {
                        byte byteValue = p_arrCompressed[iPos++];
                        sbOut.Append((char)byteValue);
                        // Literal bytes and copied bytes are both written into the dictionary at
                        // iWrite, which wraps at 4096, so later references can reach them.
                        arrDict[iWrite] = byteValue;
                        iWrite = (iWrite + 1) % 4096;
                    }
                    else
                    {
                        // A reference cut off by the end of the data ends decoding and returns the
                        // text produced so far.
                        if (iPos + 1 >= iEnd)
                        {
                            return sbOut.ToString();
                        }
                        // The reference is big-endian: 12 bits of dictionary offset, then 4 bits
                        // of length minus 2. For example, bytes 0x12 0x34 give offset 0x123 (291)
                        // and length 4 + 2 = 6.
                        int iWord = (p_arrCompressed[iPos] << 8) | p_arrCompressed[iPos + 1];
                        iPos += 2;
                        int iOffset = iWord >> 4;
                        int iLength = (iWord & 0xF) + 2;
                        // A reference to the write position ends the data.
                        if (iOffset == iWrite)
                        {
                            return sbOut.ToString();
                        }
                        // Bytes are copied one at a time, and each is stored before the next is
                        // read, so a reference that reaches the write position repeats bytes it
                        // has just produced.
                        for (int iIndex = 0; iIndex < iLength; iIndex++)
                        {
                            byte byteValue = arrDict[(iOffset + iIndex) % 4096];
                            sbOut.Append((char)byteValue);
                            arrDict[iWrite] = byteValue;
                            iWrite = (iWrite + 1) % 4096;
                        }
                    }
                }
            }
            return sbOut.ToString();
        }

        /// <summary>
        /// The plain text of an RTF document (Redemption.ItemText.RtfToText, which the writers use too).
        /// </summary>
        public static string RTFToText(string p_strRtf)
        {
            return Redemption.ItemText.RtfToText(p_strRtf);
        }
        #endregion
    }
}
