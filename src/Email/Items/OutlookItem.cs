using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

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

        public long ID { get; set; }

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

        protected OutlookItem(long p_lngID, DataRow p_dataRowObj, DataTable p_dTblAttachments)
        {
            DataRow r = p_dataRowObj;
            ID = p_lngID;

            MessageClass = Text(r, "1a");
            Subject = Text(r, "37");
            ConversationTopic = Text(r, "70");
            Importance = Number(r, "17");
            Sensitivity = Number(r, "36");
            Size = Number(r, "e08");
            SenderName = Text(r, "c1a");
            SenderEmailAddress = Text(r, "c1f");
            SenderEmailType = Text(r, "c1e");
            SenderEntryID = Hex(r, "c19");
            SentOnBehalfOfName = Text(r, "42");
            SentOnBehalfOfEmailAddress = Text(r, "65");
            SentOnBehalfOfEmailType = Text(r, "64");
            SentOnBehalfOfEntryID = Hex(r, "41");
            ReceivedByName = Text(r, "40");
            ReceivedOnBehalfOfName = Text(r, "44");
            ReceivedTime = Time(r, "e06");
            SentOn = Time(r, "39");
            DeferredDeliveryTime = Time(r, "3fef");
            AlternateRecipientAllowed = Flag(r, "2");
            AutoForwarded = Flag(r, "5");
            OriginatorDeliveryReportRequested = Flag(r, "23");
            ReadReceiptRequested = Flag(r, "29");
            RecipientReassignmentProhibited = Flag(r, "2b");
            DeleteAfterSubmit = Flag(r, "e01");
            FlagStatus = Number(r, "1090");
            FlagIcon = Number(r, "1095");

            // Named properties of PSETID_Common and PS_PUBLIC_STRINGS
            Categories = Text(r, "Keywords");
            ReminderTime = Time(r, "8502");
            ReminderSet = Flag(r, "8503");
            NoAging = Flag(r, "850e");
            ReminderOverrideDefault = Flag(r, "851c");
            ReminderPlaySound = Flag(r, "851e");
            ReminderSoundFile = Text(r, "851f");
            VotingResponse = Text(r, "8524");
            FlagRequest = Text(r, "8530");
            Mileage = Text(r, "8534");
            BillingInformation = Text(r, "8535");
            Companies = Text(r, "8539");
            Contacts = Text(r, "853a");

            // The bodies: plain text, HTML (decoded with the item's code page) and RTF
            // (decompressed).
            Body = Text(r, "1000");
            InternetCodepage = Number(r, "3fde");
            ByteArrHtmlBody = Bytes(r, "1013");
            if (ByteArrHtmlBody != null)
            {
                try
                {
                    HTMLBody = Encoding.GetEncoding(InternetCodepage > 0 ? InternetCodepage : 65001).GetString(ByteArrHtmlBody);
                }
                catch (Exception)
                {
                    HTMLBody = Encoding.UTF8.GetString(ByteArrHtmlBody);
                }
            }
            else
            {
                HTMLBody = Text(r, "1013");
            }
            byte[] arrRtf = Bytes(r, "1009");
            if (arrRtf != null)
            {
                RTFBody = DecompressRTF(arrRtf);
            }
            BodyFormat = !string.IsNullOrEmpty(HTMLBody) ? 2 : (!string.IsNullOrEmpty(RTFBody) && string.IsNullOrEmpty(Body) ? 3 : 1);

            Attachments = ReadAttachments(p_dTblAttachments);
        }

        #region Reading the row
        protected static bool Has(DataRow p_dataRowObj, string p_strColumn)
        {
            return p_dataRowObj != null && p_dataRowObj.Table != null && p_dataRowObj.Table.Columns.Contains(p_strColumn) &&
                   p_dataRowObj[p_strColumn] != DBNull.Value;
        }

        /// <summary> A text value, or null when the row has none. </summary>
        protected static string Text(DataRow p_dataRowObj, string p_strColumn)
        {
            if (!Has(p_dataRowObj, p_strColumn))
            {
                return null;
            }
            object objValue = p_dataRowObj[p_strColumn];
            return (objValue is byte[]) ? BitConverter.ToString((byte[])objValue).Replace("-", "") : objValue.ToString();
        }

        /// <summary> A binary value as hex text (entry ids), or null. </summary>
        protected static string Hex(DataRow p_dataRowObj, string p_strColumn)
        {
            return Text(p_dataRowObj, p_strColumn);
        }

        /// <summary> A binary value, or null. </summary>
        protected static byte[] Bytes(DataRow p_dataRowObj, string p_strColumn)
        {
            return Has(p_dataRowObj, p_strColumn) ? p_dataRowObj[p_strColumn] as byte[] : null;
        }

        /// <summary> An integer value, 0 when the row has none. </summary>
        protected static int Number(DataRow p_dataRowObj, string p_strColumn)
        {
            string strValue = Text(p_dataRowObj, p_strColumn);
            int iValue = 0;
            double dValue = 0;
            if (strValue == null || int.TryParse(strValue, out iValue))
            {
                return iValue;
            }
            if (double.TryParse(strValue, out dValue))
            {
                return (int)dValue;
            }
            return 0;
        }

        /// <summary> A floating value, 0 when the row has none. </summary>
        protected static double Real(DataRow p_dataRowObj, string p_strColumn)
        {
            double dValue = 0;
            string strValue = Text(p_dataRowObj, p_strColumn);
            if (strValue != null)
            {
                double.TryParse(strValue, out dValue);
            }
            return dValue;
        }

        /// <summary> A boolean ("1"/"0", or any non-zero number), false when the row has none. </summary>
        protected static bool Flag(DataRow p_dataRowObj, string p_strColumn)
        {
            return Number(p_dataRowObj, p_strColumn) != 0;
        }

        /// <summary> A time, NoDate when the row has none. </summary>
        protected static DateTime Time(DataRow p_dataRowObj, string p_strColumn)
        {
            DateTime dtValue;
            string strValue = Text(p_dataRowObj, p_strColumn);
            if (strValue != null && DateTime.TryParse(strValue, out dtValue))
            {
                return dtValue;
            }
            return NoDate;
        }

        /// <summary>
        /// The attachments of the item: one Attachment per row of the attachment table.
        /// </summary>
        protected static ArrayList ReadAttachments(DataTable p_dTblAttachments)
        {
            ArrayList arrAttachments = new ArrayList();
            if (p_dTblAttachments == null)
            {
                return arrAttachments;
            }
            foreach (DataRow r in p_dTblAttachments.Rows)
            {
                Attachment objAttachment = new Attachment();
                if (Has(r, "Embedded,bool") && (bool)r["Embedded,bool"])
                {
                    objAttachment.IsEmbedded = true;
                    objAttachment.EmbeddedMessage = Has(r, "EmbeddedMessageObj,object") ? r["EmbeddedMessageObj,object"] : null;
                    objAttachment.EmbeddedMessageType = Has(r, "EmbeddedMessageType,int") ? (int)r["EmbeddedMessageType,int"] : 0;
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
                    objAttachment.FileName = Text(r, "3707") ?? Text(r, "3704");
                    objAttachment.DisplayName = Text(r, "3001") ?? objAttachment.FileName;
                    objAttachment.Extension = Text(r, "3703");
                    objAttachment.PathName = Text(r, "3708") ?? Text(r, "370d");
                    objAttachment.ContentID = Text(r, "3712");
                    objAttachment.ContentLocation = Text(r, "3713");
                    objAttachment.AsArray = Bytes(r, "3701");
                    objAttachment.Type = Number(r, "3705");
                    objAttachment.Position = Number(r, "370b");
                    objAttachment.Hidden = Flag(r, "7ffe");
                    objAttachment.AttachmentContactPhoto = Flag(r, "7fff");
                    objAttachment.AttachmentLinkID = Number(r, "7ffa");
                }
                arrAttachments.Add(objAttachment);
            }
            return arrAttachments;
        }

        /// <summary>
        /// The recipients: one DistListEntry per row of the recipient table ("c15" type, "3001"
        /// name, "3003" address, "3002" address type, "fff" entry id, "5ffd" flags).
        /// </summary>
        protected static ArrayList ReadRecipients(DataTable p_dTblRecipients, int p_iRecipientType)
        {
            ArrayList arrRecipients = new ArrayList();
            if (p_dTblRecipients == null)
            {
                return arrRecipients;
            }
            foreach (DataRow r in p_dTblRecipients.Rows)
            {
                if (p_iRecipientType != 0 && Number(r, "c15") != p_iRecipientType)
                {
                    continue;
                }
                DistListEntry objEntry = new DistListEntry();
                objEntry.Name = Text(r, "3001");
                objEntry.EmailID = Text(r, "3003") ?? Text(r, "39fe");
                objEntry.Type = Text(r, "3002");
                objEntry.EntryID = Text(r, "fff");
                objEntry.flags = Number(r, "5ffd").ToString();
                arrRecipients.Add(objEntry);
            }
            return arrRecipients;
        }

        /// <summary>
        /// The user properties of an item: its string-named properties other than the
        /// categories ("Keywords"), with their values as text.
        /// </summary>
        protected static ArrayList ReadUserProperties(DataRow p_dataRowObj)
        {
            ArrayList arrProperties = new ArrayList();
            foreach (DataColumn objColumn in p_dataRowObj.Table.Columns)
            {
                int iTag;
                if (objColumn.ColumnName == "Keywords" ||
                    int.TryParse(objColumn.ColumnName, NumberStyles.AllowHexSpecifier, null, out iTag) ||
                    !Has(p_dataRowObj, objColumn.ColumnName))
                {
                    continue;
                }
                UDefProp objProperty = new UDefProp();
                objProperty.name = objColumn.ColumnName;
                objProperty.value = Text(p_dataRowObj, objColumn.ColumnName);
                arrProperties.Add(objProperty);
            }
            return arrProperties;
        }

        /// <summary>
        /// The members of a distribution list from its one-off entry ids ([MS-OXCDATA] 2.2.5.1),
        /// given as hex joined with ",": display name, address type and address of each.
        /// </summary>
        protected static ArrayList ReadMembers(string p_strEntryIDs)
        {
            ArrayList arrMembers = new ArrayList();
            if (string.IsNullOrEmpty(p_strEntryIDs))
            {
                return arrMembers;
            }
            foreach (string strHex in p_strEntryIDs.Split(','))
            {
                if (strHex.Length < 48 || strHex.Length % 2 != 0 ||
                    !strHex.Substring(8, 32).Equals("812B1FA4BEA310199D6E00DD010F5402", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                byte[] arrEntry = new byte[strHex.Length / 2];
                for (int i = 0; i < arrEntry.Length; i++)
                {
                    arrEntry[i] = byte.Parse(strHex.Substring(i * 2, 2), NumberStyles.HexNumber);
                }
                bool bUnicode = (BitConverter.ToUInt16(arrEntry, 22) & 0x8000) != 0;
                int iPos = 24;
                string[] arrFields = new string[3];
                for (int iField = 0; iField < 3; iField++)
                {
                    int iStart = iPos;
                    if (bUnicode)
                    {
                        while (iPos + 1 < arrEntry.Length && (arrEntry[iPos] != 0 || arrEntry[iPos + 1] != 0))
                        {
                            iPos += 2;
                        }
                        arrFields[iField] = Encoding.Unicode.GetString(arrEntry, iStart, iPos - iStart);
                        iPos += 2;
                    }
                    else
                    {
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
            if (p_arrCompressed == null || p_arrCompressed.Length < 16)
            {
                return null;
            }
            int iCompSize = BitConverter.ToInt32(p_arrCompressed, 0);
            int iRawSize = BitConverter.ToInt32(p_arrCompressed, 4);
            uint uiType = BitConverter.ToUInt32(p_arrCompressed, 8);
            int iEnd = Math.Min(p_arrCompressed.Length, iCompSize + 4);
            Encoding objLatin1 = Encoding.GetEncoding(28591);
            if (uiType == 0x414C454D)
            {
                return objLatin1.GetString(p_arrCompressed, 16, Math.Min(iRawSize, p_arrCompressed.Length - 16));
            }
            if (uiType != 0x75465A4C)
            {
                return null;
            }

            byte[] arrDict = new byte[4096];
            byte[] arrPrebuf = objLatin1.GetBytes(RTF_PREBUF);
            Array.Copy(arrPrebuf, arrDict, arrPrebuf.Length);
            int iWrite = arrPrebuf.Length;
            StringBuilder sbOut = new StringBuilder(iRawSize);
            int iPos = 16;
            while (iPos < iEnd)
            {
                int iControl = p_arrCompressed[iPos++];
                for (int iBit = 0; iBit < 8 && iPos < iEnd; iBit++)
                {
                    if ((iControl & (1 << iBit)) == 0)
                    {
                        byte b = p_arrCompressed[iPos++];
                        sbOut.Append((char)b);
                        arrDict[iWrite] = b;
                        iWrite = (iWrite + 1) % 4096;
                    }
                    else
                    {
                        if (iPos + 1 >= iEnd)
                        {
                            return sbOut.ToString();
                        }
                        int iWord = (p_arrCompressed[iPos] << 8) | p_arrCompressed[iPos + 1];
                        iPos += 2;
                        int iOffset = iWord >> 4;
                        int iLength = (iWord & 0xF) + 2;
                        // A reference to the write position ends the data.
                        if (iOffset == iWrite)
                        {
                            return sbOut.ToString();
                        }
                        for (int i = 0; i < iLength; i++)
                        {
                            byte b = arrDict[(iOffset + i) % 4096];
                            sbOut.Append((char)b);
                            arrDict[iWrite] = b;
                            iWrite = (iWrite + 1) % 4096;
                        }
                    }
                }
            }
            return sbOut.ToString();
        }

        /// <summary>
        /// The plain text of an RTF document: control words and the font, colour and style
        /// tables left out, \par and \line as line breaks, \'hh as that character.
        /// </summary>
        public static string RTFToText(string p_strRtf)
        {
            if (string.IsNullOrEmpty(p_strRtf))
            {
                return p_strRtf;
            }
            StringBuilder sbText = new StringBuilder();
            int iSkipDepth = -1;
            int iDepth = 0;
            for (int i = 0; i < p_strRtf.Length; i++)
            {
                char c = p_strRtf[i];
                if (c == '{')
                {
                    iDepth++;
                    Match objDest = Regex.Match(p_strRtf.Substring(i + 1, Math.Min(20, p_strRtf.Length - i - 1)), @"^\\(\*|fonttbl|colortbl|stylesheet|info|pict)");
                    if (iSkipDepth < 0 && objDest.Success)
                    {
                        iSkipDepth = iDepth;
                    }
                }
                else if (c == '}')
                {
                    if (iDepth == iSkipDepth)
                    {
                        iSkipDepth = -1;
                    }
                    iDepth--;
                }
                else if (c == '\\')
                {
                    Match objWord = Regex.Match(p_strRtf.Substring(i), @"^\\([a-z]+)(-?\d+)? ?|^\\'([0-9a-fA-F]{2})|^\\(.)");
                    i += objWord.Length - 1;
                    if (iSkipDepth >= 0)
                    {
                        continue;
                    }
                    if (objWord.Groups[1].Value == "par" || objWord.Groups[1].Value == "line")
                    {
                        sbText.Append("\r\n");
                    }
                    else if (objWord.Groups[1].Value == "tab")
                    {
                        sbText.Append('\t');
                    }
                    else if (objWord.Groups[3].Success)
                    {
                        sbText.Append((char)int.Parse(objWord.Groups[3].Value, NumberStyles.HexNumber));
                    }
                    else if (objWord.Groups[4].Success && "\\{}".IndexOf(objWord.Groups[4].Value) >= 0)
                    {
                        sbText.Append(objWord.Groups[4].Value);
                    }
                }
                else if (iSkipDepth < 0 && c != '\r' && c != '\n')
                {
                    sbText.Append(c);
                }
            }
            return sbText.ToString();
        }
        #endregion
    }
}
