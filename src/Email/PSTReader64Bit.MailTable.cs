/*
 * Reads a PST node's data block and subnode block into a MessageItem, then turns the item's
 * properties into rows of a shared DataTable. readDescBlock picks a block reader by the encoding
 * value found for the node and fills the item's pages and property list. readListBlock walks the
 * subnode entries: tables go to readTableContext, attachments go back through readDescBlock and
 * readListBlock recursively, and other entries go to readLTPDirectData. addRowToTable writes each
 * read item into m_dTblEmail under hex property ids, creating columns as new ids appear. The
 * reorder helpers and m_dictItemNames work on readable column names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;

namespace PrinoVex.Recovery.Email
{
    /// <summary>
    /// Reading of a node's data block (property or table context, [MS-PST] 2.3) and of its
    /// subnode block, the name-to-id map, and the turning of what was read into table rows.
    /// </summary>
    public partial class PSTReader64Bit : PSTReaderManager
    {
        /// <summary>
        /// Reads the data block p_IndexNodeObj of a node into p_contItemObj: the heap pages, their
        /// page maps and the property list (DataItems). p_iEncryption gets the encoding of the
        /// data blocks, p_iMailItemType the kind of item (from the message class).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool readDescBlock(ref int p_iMailItemType, ref int p_iEncryption,
            ref BTreeIndexLeafNode p_IndexNodeObj, ref MessageItem p_contItemObj)
        {
            // bRet stays false for any encoding value that no case handles, which makes the method
            // return false after the switch.
            bool bRet = false;
            try
            {
                if (p_IndexNodeObj == null || p_contItemObj == null)
                {
                    return false;
                }
                // getEncryptionType fills p_iEncryption from this node, and on false the method
                // stops before writing anything into p_contItemObj.
                if (!getEncryptionType(ref p_iEncryption, ref p_IndexNodeObj))
                {
                    return false;
                }
                // FileOffset is set before any block is read, so it stays on the item even when a
                // reader below fails and false is returned.
                p_contItemObj.FileOffset = p_IndexNodeObj.Offset;

                // The cases mix the literal values 3 and 4 with PSTEncryptionType constants, and a
                // value that matches none of them falls to default.
                switch (p_iEncryption)
                {
                    case 4:
                        // XXBLOCK: the heap spans the data blocks of several XBLOCKs.
                        bRet = readXXBlock(ref p_iMailItemType, ref p_IndexNodeObj, ref p_contItemObj);
                        break;
                    case 3:
                        // XBLOCK: the heap spans several data blocks.
                        bRet = readXBlock(ref p_iMailItemType, ref p_IndexNodeObj, ref p_contItemObj);
                        break;
                    case PSTEncryptionType.PST_COMPRESSIBLE_ENCRYPT:
                    case PSTEncryptionType.PST_COMPRESSIBLE_ENCRYPT_2:
                        bRet = readCompressibleBCBlock(ref p_iMailItemType, ref p_IndexNodeObj, ref p_contItemObj);
                        break;
                    case PSTEncryptionType.PST_STRONG_ENCRYPT:
                    case PSTEncryptionType.PST_STRONG_ENCRYPT_2:
                        bRet = readStrongBCBlock(ref p_iMailItemType, ref p_IndexNodeObj, ref p_contItemObj);
                        break;
                    case PSTEncryptionType.PST_NO_ENCRYPT:
                    case PSTEncryptionType.PST_NO_ENCRYPT_2:
                        // Only this case resets the page lists here, so any pages already on the
                        // item are dropped from these fields before the page is decoded.
                        p_contItemObj.ByteArrPages = new ArrayList();
                        p_contItemObj.PDataPages = new ArrayList();
                        // The && chain stops at the first step that returns false. So the page map
                        // is read only after the page is decoded, and the mapping record only
                        // after the page map.
                        bRet = decryptNodePage(p_iEncryption, p_IndexNodeObj, ref p_contItemObj) &&
                               readPageMetaData(0, ref p_contItemObj) &&
                               readMappingRecord(ref p_iMailItemType, ref p_contItemObj);
                        break;
                    default:
                        bRet = false;
                        break;
                }
                // After a failed read, EnryptionType is not updated, although the item may already
                // hold partly read data.
                if (!bRet)
                {
                    return false;
                }

                // For a multi-block heap the subnodes are decoded as its data blocks are.
                if ((p_iEncryption == 3 || p_iEncryption == 4) &&
                    p_contItemObj.DescIDNodes != null && p_contItemObj.DescIDNodes.Count > 0)
                {
                    // Only the first subnode is examined. The result of getEncryptionType is not
                    // checked, so whatever it leaves in p_iEncryption is stored below and also
                    // returned through the ref.
                    BTreeIndexLeafNode objFirstNode = (BTreeIndexLeafNode)p_contItemObj.DescIDNodes[0];
                    getEncryptionType(ref p_iEncryption, ref objFirstNode);
                }
                // This is the same value handed back in p_iEncryption. readListBlock passes that
                // value on when it reads an attachment's subnode block.
                p_contItemObj.EnryptionType = p_iEncryption;
                return true;
            }
            catch (Exception e)
            {
                // Any exception is logged and reported as false, and p_contItemObj keeps whatever
                // was read before the throw.
                m_objLogFile.Fatal(e.Message);
                m_objLogFile.Fatal(e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Reads the subnode block (SLBLOCK or SIBLOCK) of a node: the recipient and attachment
        /// tables, the attachment objects (a row each in attachmentObjectTable, embedded messages
        /// into m_dictEmbeddedMessagesNodes) and the data of every other subnode into
        /// ListDNodesItemsData, keyed by subnode id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool readListBlock(ref int p_iEncryption, ref BTreeIndexLeafNode p_IndexNodeObj,
            ref MessageItem p_contItemObj)
        {
            try
            {
                // The first two bytes at the node's offset are the block type and level. A null
                // node makes this line throw, and the catch then returns false.
                m_fileStream.Seek(p_IndexNodeObj.Offset, SeekOrigin.Begin);
                int iBlockType = m_BinaryReader.ReadByte();
                int iLevel = m_BinaryReader.ReadByte();
                // 0x02 is the block type of a subnode block in [MS-PST]. Any other byte means
                // nothing is read and false is returned.
                if (iBlockType != 0x02)
                {
                    return false;
                }
                // Level 0 is a leaf block that lists subnodes directly. A higher level is an
                // intermediate block whose entries point to leaf blocks.
                if (iLevel == 0)
                {
                    readSubnodeLeafBlock(ref p_IndexNodeObj, ref p_contItemObj);
                }
                else
                {
                    readSubnodeIntermediateBlock(ref p_IndexNodeObj, ref p_contItemObj);
                }
                // If SLNodes is still null after the reader runs, no subnode list exists to walk
                // and false is returned.
                if (p_contItemObj.SLNodes == null)
                {
                    return false;
                }
                // The dictionary is created only when missing, so a dictionary already on the item
                // is kept and used for this read.
                if (p_contItemObj.ListDNodesItemsData == null)
                {
                    p_contItemObj.ListDNodesItemsData = new LeafNodeDictionary<long, MessageItem.ListDNodeItem>();
                }

                // A table that fails to read leaves the earlier recipientTable or attachmentTable
                // value in place. An exception in any entry, though, ends the whole loop through
                // the catch.
                foreach (SubnodeLeafEntry objEntry in p_contItemObj.SLNodes)
                {
                    DataTable dTblObj = null;
                    // The low 5 bits of a subnode id give its type ([MS-PST] 2.2.2.1).
                    switch ((int)(objEntry.Id & 0x1F))
                    {
                        // Example: 0x692 & 0x1F gives 0x12, because the low five bits of 0x92 are
                        // 10010, and 0x671 & 0x1F gives 0x11 by the same step.
                        case 0x12:
                            // Recipient table (NID 0x692)
                            if (readTableContext(p_iEncryption, objEntry, out dTblObj))
                            {
                                p_contItemObj.recipientTable = dTblObj;
                            }
                            break;
                        case 0x11:
                            // Attachment table (NID 0x671)
                            if (readTableContext(p_iEncryption, objEntry, out dTblObj))
                            {
                                p_contItemObj.attachmentTable = dTblObj;
                            }
                            break;
                        case 0x05:
                            // Attachment object: a property context with subnodes of its own.
                            MessageItem objAttachItem = new MessageItem();
                            BTreeIndexLeafNode objAttachNode = null;
                            BTreeIndexLeafNode objAttachListNode = null;
                            int iAttachType = 0;
                            // The attachment keeps its own type and encoding variables, so reading
                            // it leaves p_iEncryption unchanged for the remaining entries.
                            int iAttachEncryption = 0;
                            // DescID must be positive, present in m_uniqueIndexDictList and
                            // readable. If any of these fails, the attachment is dropped and
                            // addAttachmentObject is never called for it.
                            if (!(objEntry.DescID > 0 && m_uniqueIndexDictList.TryGetValue(objEntry.DescID, out objAttachNode) &&
                                readDescBlock(ref iAttachType, ref iAttachEncryption, ref objAttachNode, ref objAttachItem)))
                            {
                                break;
                            }
                            // A missing or zero ListID does not drop the attachment. It only
                            // leaves the attachment without subnode data.
                            if (objEntry.ListID > 0 && m_uniqueIndexDictList.TryGetValue(objEntry.ListID, out objAttachListNode))
                            {
                                // A fresh dictionary keeps the attachment's subnode data apart
                                // from the parent's. The nested call recurses the same way for
                                // items inside the attachment, and its result is ignored.
                                objAttachItem.ListDNodesItemsData = new LeafNodeDictionary<long, MessageItem.ListDNodeItem>();
                                readListBlock(ref iAttachEncryption, ref objAttachListNode, ref objAttachItem);
                            }

                            // The subnode entry's own Id, not its DescID, is what is handed over
                            // with the attachment.
                            addAttachmentObject(objEntry.Id, ref objAttachItem, ref p_contItemObj);
                            break;
                        default:
                            // Data of a value too large for the heap, or the rows of a table.
                            readLTPDirectData(p_iEncryption, ref p_contItemObj, objEntry);
                            break;
                    }
                }
                // True means the list was walked, even when single entries could not be read or
                // were skipped.
                return true;
            }
            catch (Exception e)
            {
                m_objLogFile.Fatal(e.Message);
                m_objLogFile.Fatal(e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Makes m_dTblEmail a new, empty table for recoverMails and recoverContacts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool initMailTable()
        {
            try
            {
                // The field is replaced by a table with no columns, and addRowToTable adds columns
                // as properties appear. Rows from an earlier table are no longer reachable through
                // this field.
                m_dTblEmail = new DataTable();
                return true;
            }
            catch (Exception e)
            {
                m_objLogFile.Fatal(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Adds the properties of p_contItemObj as a row of m_dTblEmail, under their property ids
        /// in hex (getEmailTblActualName renames them later); p_tblAttachment gets the attachment
        /// rows the item holds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool addRowToTable(ref MessageItem p_contItemObj, int p_iMailItemType, DataTable p_tblAttachment)
        {
            try
            {
                if (p_contItemObj == null || p_contItemObj.DataItems == null)
                {
                    return false;
                }
                // Without a prior initMailTable, the table is created lazily here, and its columns
                // grow with each new property id.
                if (m_dTblEmail == null)
                {
                    m_dTblEmail = new DataTable();
                }
                DataRow dRowObj = m_dTblEmail.NewRow();
                foreach (MessageItem.listdata objData in p_contItemObj.DataItems)
                {
                    MessageItem.listdata objTemp = objData;
                    object objValue = null;
                    getItemValue(ref p_contItemObj, ref objTemp, ref objValue);
                    // A null value creates neither a cell nor a column for that property.
                    if (objValue == null)
                    {
                        continue;
                    }
                    // Only the low 16 bits are used, written as lowercase hex without padding. For
                    // example, 0x3A06 gives "3a06" and 0x0037 gives "37".
                    string strColName = (objTemp.ItemType & 0xFFFF).ToString("x");
                    if (!m_dTblEmail.Columns.Contains(strColName))
                    {
                        // Columns are typed object so values of different kinds can share a
                        // column. Rows added before a column existed hold DBNull in it.
                        m_dTblEmail.Columns.Add(strColName, typeof(object));
                    }
                    // If two entries share a property id, the later value overwrites the earlier
                    // one in this row.
                    dRowObj[strColName] = objValue;
                }
                // The row is added only after the loop. An exception inside the loop leaves no
                // row, but the columns added so far remain.
                m_dTblEmail.Rows.Add(dRowObj);
                if (p_tblAttachment != null && p_contItemObj.attachmentObjectTable != null)
                {
                    // Merge adds the attachment rows, and any columns p_tblAttachment lacks, to
                    // the caller's table.
                    p_tblAttachment.Merge(p_contItemObj.attachmentObjectTable);
                }
                return true;
            }
            catch (Exception e)
            {
                m_objLogFile.Fatal(e.Message);
                m_objLogFile.Fatal(e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Puts the main mail columns first, in this order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void reorderEmailTblColumn(DataTable p_dTblObj)
        {
            // These are values of m_dictItemNames, not the hex names that addRowToTable writes, so
            // they match only once the columns carry readable names.
            reorderColumns(p_dTblObj, new string[] { "Sender Structure Name", "Sender Address", "Email Subject",
                "Submit date", "Date", "Message Size", "Plain Text Email Body" });
        }

        /// <summary>
        /// Puts the main contact columns first, in this order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void reorderContactTblColumn(DataTable p_dTblObj)
        {
            // These are also readable names, so a table still holding hex column names is left in
            // its current order.
            reorderColumns(p_dTblObj, new string[] { "Full Name", "First Name", "Middle Name", "Surname",
                "Company Name", "Job Title", "Email Address 1 Address", "Business Telephone", "Home Telephone",
                "Mobile Phone" });
        }

        /// <summary>
        /// Moves each listed column that exists to the next free position from 0, and skips missing
        /// names without using a position. Example: if "Sender Structure Name" is absent, "Sender
        /// Address" goes to 0 and "Email Subject" goes to 1. Unlisted columns follow in their
        /// previous order.
        /// </summary>
        private static void reorderColumns(DataTable p_dTblObj, string[] p_arrColumns)
        {
            if (p_dTblObj == null)
            {
                return;
            }
            int iOrdinal = 0;
            foreach (string strColumn in p_arrColumns)
            {
                if (p_dTblObj.Columns.Contains(strColumn))
                {
                    // SetOrdinal shifts the other columns to make room, so columns already placed
                    // keep their positions ahead of the moved one.
                    p_dTblObj.Columns[strColumn].SetOrdinal(iOrdinal++);
                }
            }
        }

        /// <summary>
        /// Names of the properties as the table exports (fillEmailDetails, fillContactDetails)
        /// know them, by property id (named properties by their numeric name).
        /// </summary>
        private static readonly Dictionary<int, string> m_dictItemNames = new Dictionary<int, string>
        {
            { 0x0017, "Importance Level" }, { 0x001A, "IPM Class" }, { 0x0023, "Global Delivery Report" },
            { 0x0026, "Priority" }, { 0x0029, "Read Receipt" }, { 0x002B, "Reassignment Prohibited" },
            { 0x0036, "Sensitivity" }, { 0x0037, "Email Subject" }, { 0x0039, "Submit date" },
            { 0x0042, "Second Sender Structure Name" }, { 0x0063, "Response Requested" },
            { 0x0064, "Second Sender Access Method" }, { 0x0065, "Second Sender Address" },
            { 0x0070, "Conversation Topic" }, { 0x0071, "Conversation Index" },
            { 0x0C17, "Reply Requested" }, { 0x0C1A, "Sender Structure Name" },
            { 0x0C1E, "Sender Access Method" }, { 0x0C1F, "Sender Address" },
            { 0x0E01, "Delete After Submit" }, { 0x0E06, "Date" }, { 0x0E07, "Flags" }, { 0x0E08, "Message Size" },
            { 0x1000, "Plain Text Email Body" }, { 0x3001, "Full Name" }, { 0x3007, "Creation Date" },
            { 0x3008, "Modification Date" }, { 0x3FDE, "Internet Code Page" },
            { 0x3A00, "Contact Account Name" }, { 0x3A02, "Callback Telephone" }, { 0x3A05, "Suffix" },
            { 0x3A06, "First Name" }, { 0x3A07, "Government ID Number" }, { 0x3A08, "Business Telephone" },
            { 0x3A09, "Home Telephone" }, { 0x3A0A, "Initials" }, { 0x3A0C, "Language" },
            { 0x3A10, "Organizational ID" }, { 0x3A11, "Surname" }, { 0x3A15, "Postal Address" },
            { 0x3A16, "Company Name" }, { 0x3A17, "Job Title" }, { 0x3A18, "Department" },
            { 0x3A19, "Office Location" }, { 0x3A1A, "Primary Telephone" }, { 0x3A1B, "Business Phone2" },
            { 0x3A1C, "Mobile Phone" }, { 0x3A1D, "Radio Phone" }, { 0x3A1E, "Car Phone" },
            { 0x3A1F, "Other Phone" }, { 0x3A21, "Pager Phone" }, { 0x3A22, "User Certificate" },
            { 0x3A23, "Primary Fax" }, { 0x3A24, "Business Fax" }, { 0x3A25, "Home Fax" },
            { 0x3A26, "Work Country" }, { 0x3A27, "Work City" }, { 0x3A28, "Work State" },
            { 0x3A2A, "Work Postal Code" }, { 0x3A2B, "Work Post Office Box" }, { 0x3A2C, "Telex Number" },
            { 0x3A2D, "ISDN Number" }, { 0x3A2E, "Assistant Phone" }, { 0x3A2F, "Home Phone2" },
            { 0x3A30, "Assistant Name" }, { 0x3A41, "Anniversary" }, { 0x3A42, "Birthday" },
            { 0x3A43, "Hobbies" }, { 0x3A44, "Middle Name" }, { 0x3A45, "Title" }, { 0x3A46, "Profession" },
            { 0x3A47, "Preferred By Name" }, { 0x3A48, "Spouse Name" }, { 0x3A49, "Computer Network Name" },
            { 0x3A4A, "Customer ID" }, { 0x3A4B, "TTY/TDD Phone" }, { 0x3A4C, "Ftp Site" }, { 0x3A4D, "Gender" },
            { 0x3A4E, "Manager Name" }, { 0x3A4F, "Nickname" }, { 0x3A50, "Personal Home Page" },
            { 0x3A51, "Business Home Page" }, { 0x3A57, "Company Main Phone" }, { 0x3A58, "childrens Names" },
            { 0x3A59, "Home City" }, { 0x3A5A, "Home Country" }, { 0x3A5B, "Home Postal Code" },
            { 0x3A5C, "Home State" }, { 0x3A5D, "Home Street" }, { 0x3A5E, "Home Post Office Box" },
            { 0x3A5F, "Other City" }, { 0x3A60, "Other Country" }, { 0x3A61, "Other Postal Code" },
            { 0x3A62, "Other State" }, { 0x3A63, "Other Street" }, { 0x3A64, "Other Post Office Box" },
            { 0x801A, "Home Address" }, { 0x801B, "Business Address" }, { 0x801C, "Other Address" },
            { 0x802B, "Webpage" }, { 0x802C, "Yomi First Name" }, { 0x802D, "Yomi Last Name" },
            { 0x802E, "Yomi Company Name" }, { 0x8045, "Business Street" }, { 0x8046, "Business City" },
            { 0x8047, "Business State" }, { 0x8048, "Business Postal Code" }, { 0x8049, "Business Country" },
            { 0x804A, "Business PO Box" }, { 0x804F, "User Field 1" }, { 0x8050, "User Field 2" },
            { 0x8051, "User Field 3" }, { 0x8052, "User Field 4" }, { 0x8062, "IM Address" },
            { 0x8082, "Email Address 1 Transport" }, { 0x8083, "Email Address 1 Address" },
            { 0x8084, "Email Address 1 Description" }, { 0x8092, "Email Address 2 Transport" },
            { 0x8093, "Email Address 2 Address" }, { 0x8094, "Email Address 2 Description" },
            { 0x80A2, "Email Address 3 Transport" }, { 0x80A3, "Email Address 3 Address" },
            { 0x80A4, "Email Address 3 Description" }, { 0x80D8, "Internet Free" },
            { 0x8501, "Reminder Minutes Before Appointment Start" }, { 0x8503, "Reminder Alarm" },
            { 0x8530, "FollowUp" }, { 0x8534, "Mileage" }, { 0x8535, "Billing Information" }
        };

        /// <summary>
        /// The name a table column gets for the property p_iItemType (a property id, or the
        /// numeric name of a named property); false when the property has no known name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool getItemNameFrmItemType(int p_iItemType, ref string p_strName)
        {
            string strName;
            // The lookup is exact on the whole int, so only a bare id such as 0x3A06 (giving
            // "First Name") matches. The same number with extra high bits set does not match.
            if (m_dictItemNames.TryGetValue(p_iItemType, out strName))
            {
                p_strName = strName;
                return true;
            }
            // On false, p_strName keeps whatever value it held on entry.
            return false;
        }
    }
}
