/*
 * Reads the table and block-tree structures of a mail store file into MessageItem objects and
 * DataTables. Block ids read from the file are masked and looked up in m_uniqueIndexDictList,
 * which gives an index node with each block's offset and size. All raw reads share m_fileStream
 * and m_BinaryReader, so every method seeks before it reads. readXBlock and readXXBlock gather the
 * data blocks of a one- or two-level block tree, decrypt them into ByteArrPages, then build page
 * metadata and the mapping record; readSubnodeIntermediateBlock feeds readSubnodeLeafBlock to fill
 * SINodes and SLNodes. readLTPDirectData joins a subnode's blocks into one raw buffer,
 * readTableContext parses a single-block table into a DataTable, and readFolderTableContext chains
 * the descriptor, list and row readers for a folder table.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Data;
using System.Data.OleDb;
using System.Collections;
using System.Runtime.InteropServices;
using log4net;
using log4net.Config;
using System.Runtime.CompilerServices;

namespace PrinoVex.Recovery.Email
{
    public partial class PSTReader64Bit : PSTReaderManager
    {
        /// <summary>
        /// Joins the data blocks behind one subnode into a single byte array and stores it in
        /// p_contTblObj.ListDNodesItemsData under childNode.Id. The type from getEncryptionType
        /// picks the start: 4 reads two levels of block lists, 3 reads one level, and 7 treats the
        /// node itself as the only data block. Each stage creates the list the next stage needs, so
        /// a type-4 node goes through all three stages.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool readLTPDirectData(int p_iEncryption, ref MessageItem p_contTblObj, SubnodeLeafEntry childNode)
        {
            BTreeIndexLeafNode objIndexNodeObj1 = null;
            BTreeIndexLeafNode indexNodeObj2 = null;
            System.Collections.ArrayList arrayList_DescIDNodes = null;
            System.Collections.ArrayList descIDNodes = null;
            int numOfEntries1 = 0;
            int numOfEntries2 = 0;
            uint uintSize1 = 0;
            uint num2 = 0;
            long num3 = 0;
            int num6 = 0;

            // A zero or negative DescID, or one missing from the index, skips all work and still
            // returns true, with nothing added.
            if (childNode.DescID > 0)
            {
                if (m_uniqueIndexDictList.TryGetValue(childNode.DescID, out objIndexNodeObj1))
                {
                    try
                    {
                        int iEncryptionType = 0;
                        // Only a failure to get the type returns false here; any type other than
                        // 3, 4 or 7 falls through and returns true with nothing stored.
                        if (!getEncryptionType(ref iEncryptionType, ref objIndexNodeObj1))
                            return false;

                        // Two-level case: the header holds a signature (int16), an entry count
                        // (uint16) and a total byte size (uint32), followed by 8-byte block ids.
                        if (iEncryptionType == 4)
                        {
                            m_fileStream.Seek(objIndexNodeObj1.Offset, SeekOrigin.Begin);
                            int xblock_signature = m_BinaryReader.ReadInt16();
                            // ReadInt16 sign-extends, so the mask restores the unsigned count; a
                            // stored 0xFFFF reads as -1 and becomes 65535.
                            numOfEntries1 = m_BinaryReader.ReadInt16() & 0xffff;
                            uintSize1 = m_BinaryReader.ReadUInt32();

                            p_contTblObj.Size = (int)uintSize1;

                            descIDNodes = new System.Collections.ArrayList();

                            // Skips the 8 header bytes to reach the first block id.
                            m_fileStream.Seek(objIndexNodeObj1.Offset + 8, SeekOrigin.Begin);
                            // The loop also stops when no more than 8 bytes remain before the end
                            // of the file, so a truncated block ends the list early.
                            for (num6 = 0; (num6 < numOfEntries1) && (((m_fileStream.Position) + 8) < m_fileStream.Length); num6++)
                            {
                                num3 = 0;
                                indexNodeObj2 = new BTreeIndexLeafNode();
                                num3 = m_BinaryReader.ReadInt64();
                                // The mask clears the top bit and the lowest bit, so a raw id of
                                // 0x8000000000000025 is looked up as 0x24.
                                num3 = (num3 & 0x7FFFFFFFFFFFFFFE);
                                if ((num3 > 0) && m_uniqueIndexDictList.TryGetValue(num3, out indexNodeObj2))
                                    descIDNodes.Add(indexNodeObj2);
                                else
                                    break;
                            }
                            // Every listed id must resolve; one break in the loop above leaves
                            // fewer nodes than numOfEntries1, and the method gives up.
                            if (descIDNodes != null && descIDNodes.Count != numOfEntries1)
                                return false;
                        }

                        // Reached for a type-3 node, or for the second level of a type-4 node,
                        // whose resolved blocks each list data blocks.
                        if (iEncryptionType == 3 || descIDNodes != null)
                        {

                            // For a type-3 node the node itself is the only block list to walk.
                            if (descIDNodes == null)//means its single block
                            {
                                descIDNodes = new System.Collections.ArrayList();
                                descIDNodes.Add(objIndexNodeObj1);
                            }

                            arrayList_DescIDNodes = new System.Collections.ArrayList();

                            numOfEntries2 = 0;
                            num2 = 0;
                            foreach (BTreeIndexLeafNode indexNodeObj in descIDNodes)
                            {
                                m_fileStream.Seek(indexNodeObj.Offset, SeekOrigin.Begin);
                                int xblock_signature = m_BinaryReader.ReadInt16();
                                numOfEntries1 = m_BinaryReader.ReadInt16() & 0xffff;
                                uintSize1 = m_BinaryReader.ReadUInt32();

                                // Counts from every block list are summed, so the final check
                                // compares all data blocks found against all promised.
                                numOfEntries2 += numOfEntries1;
                                num2 += uintSize1;

                                m_fileStream.Seek(indexNodeObj.Offset + 8, SeekOrigin.Begin);
                                for (num6 = 0; (num6 < numOfEntries1) && (((m_fileStream.Position) + 8) < m_fileStream.Length); num6++)
                                {
                                    num3 = 0;
                                    indexNodeObj2 = new BTreeIndexLeafNode();
                                    num3 = m_BinaryReader.ReadInt64();
                                    num3 = (num3 & 0x7FFFFFFFFFFFFFFE);
                                    if (num3 > 0 && m_uniqueIndexDictList.TryGetValue(num3, out indexNodeObj2))
                                        arrayList_DescIDNodes.Add(indexNodeObj2);
                                    else
                                    {
                                        // A missing id ends this list only; the shortfall is
                                        // caught by the count check after the loop.
                                        m_objLogFile.Error("Direct data  not found ");
                                        break;
                                    }
                                }
                            }
                            // Example: two lists promising 3 and 4 entries need exactly 7 resolved
                            // data blocks, else false is returned.
                            if (arrayList_DescIDNodes != null && arrayList_DescIDNodes.Count != numOfEntries2)
                                return false;

                        }


                        // Reached for a type-7 node or after the list stages above; here the
                        // blocks are read as data.
                        if (iEncryptionType == 7 || arrayList_DescIDNodes != null)
                        {
                            // The item's own EnryptionType is used only when it is 0, 1, 2, 8, 9
                            // or 10; any other value is replaced by 1 before decrypting.
                            if (p_contTblObj.EnryptionType != 0
                                && p_contTblObj.EnryptionType != 1
                                && p_contTblObj.EnryptionType != 2
                                && p_contTblObj.EnryptionType != 8
                                && p_contTblObj.EnryptionType != 9
                                && p_contTblObj.EnryptionType != 10)
                                iEncryptionType = 1;
                            else
                                iEncryptionType = p_contTblObj.EnryptionType;

                            // Type-7 case: the node itself is the single data block.
                            if (arrayList_DescIDNodes == null)//means its single block
                            {
                                arrayList_DescIDNodes = new System.Collections.ArrayList();
                                arrayList_DescIDNodes.Add(objIndexNodeObj1);
                            }

                            // The buffer is sized from the index sizes; blocks of 8176, 8176 and
                            // 100 bytes give a 16452-byte array.
                            int iTotalDataSize = 0;
                            foreach (BTreeIndexLeafNode indexNodeObj in arrayList_DescIDNodes)
                            {
                                iTotalDataSize += indexNodeObj.Size;
                            }

                            int numOfBytes = 0;
                            byte[] totalData = new byte[iTotalDataSize];
                            byte[] enableData = new byte[0];
                            foreach (BTreeIndexLeafNode indexNodeObj in arrayList_DescIDNodes)
                            {
                                enableData = new byte[indexNodeObj.Size];
                                // On the first decryption failure the loop stops, and the bytes
                                // after it stay zero, but the buffer is still stored below.
                                if (!decryptNodePageSimple(iEncryptionType, indexNodeObj, ref enableData))
                                    break;
                                // Copies enableData.Length bytes, so it relies on
                                // decryptNodePageSimple leaving the array no longer than the index
                                // size used to build totalData.
                                Array.Copy(enableData, 0, totalData, numOfBytes, enableData.Length);
                                numOfBytes += enableData.Length;
                            }
                            MessageItem.ListDNodeItem listDNodeItem = new MessageItem.ListDNodeItem();
                            listDNodeItem.RawData = totalData;
                            // ListDNodesItemsData must already exist; readFolderTableContext
                            // creates it before reading the list block.
                            p_contTblObj.ListDNodesItemsData.Add(childNode.Id, listDNodeItem);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logs how far the lists got before the exception; the method then still
                        // returns true.
                        if (arrayList_DescIDNodes != null)
                            m_objLogFile.Fatal("Index Nodes Count =  " + arrayList_DescIDNodes.Count.ToString());
                        if (descIDNodes != null)
                            m_objLogFile.Fatal("XBlock Nodes Count = " + descIDNodes.Count.ToString());
                        m_objLogFile.Fatal(ex.Message);
                        m_objLogFile.Fatal(ex.StackTrace);

                    }
                }
            }
            // true here covers success, a skipped node and a caught exception alike.
            return true;
        }

        /// <summary>
        /// Reads a folder table node: the descriptor block first, then its list block, then the row
        /// data, and appends the rows to p_dataTable. contItemObj carries state between the steps,
        /// and iEncryptionType found by readDescBlock is passed on to readListBlock. Returns false
        /// when any step fails or throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool readFolderTableContext(BTreeDescLeafNode p_TableNodeObj, ref DataTable p_dataTable)
        {
            BTreeIndexLeafNode objIndexNodeObj1 = null;
            BTreeIndexLeafNode objIndexNodeObj2 = null;

            MessageItem contItemObj = null;

            int iMailItemType = 0;
            int iEncryptionType = 0;
            
            long longDescID = 0;
            long longListID = 0;
            string strFileGuid = string.Empty;
            // A null table is replaced, so the caller can pass null and get a filled table back
            // through the ref.
            if (p_dataTable == null)
                p_dataTable = new DataTable();
            try
            {
                iMailItemType = 0;
                longDescID = p_TableNodeObj.DescID;
                longListID = p_TableNodeObj.ListID;

                contItemObj = new MessageItem();
                // A block is used only if it lies inside the file; offset 1000 and size 512 need a
                // file of at least 1512 bytes.
                if (longDescID > 0 && m_uniqueIndexDictList.TryGetValue(longDescID, out objIndexNodeObj1)
                    && objIndexNodeObj1.Offset + objIndexNodeObj1.Size <= m_fileStream.Length)
                {
                    // Fills contItemObj and sets iMailItemType and iEncryptionType; if the
                    // descriptor is missing or out of range this step is skipped and the row steps
                    // run on an empty item.
                    if (readDescBlock(ref iMailItemType, ref iEncryptionType,
                        ref objIndexNodeObj1, ref contItemObj) == false)
                    {

                        return false;
                    }
                }


                if (longListID > 0 && m_uniqueIndexDictList.TryGetValue(longListID, out objIndexNodeObj2)
                    && objIndexNodeObj2.Offset + objIndexNodeObj2.Size <= m_fileStream.Length)
                {
                    // A new dictionary is created each time so readListBlock and the subnode
                    // readers it calls have somewhere to add joined subnode data.
                    contItemObj.ListDNodesItemsData = new LeafNodeDictionary<Int64, MessageItem.ListDNodeItem>();
                    if (readListBlock(ref iEncryptionType, ref objIndexNodeObj2,
                        ref contItemObj) == false)
                    {
                        return false;
                    }
                }

                // read7CRows parses the rows from the collected pages; Read7CRowsFromMessageItem
                // then copies them into the DataTable.
                if (read7CRows(ref contItemObj) == false)
                {
                    return false;
                }
                Read7CRowsFromMessageItem(ref contItemObj, ref p_dataTable);
                // Drops the page byte arrays once the rows are copied, so the item no longer holds
                // the raw block data.
                contItemObj.ByteArrPages = null;
                return true;
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
                // Any exception from the readers is logged and turned into a false result.
                return false;
            }
        }


        /// <summary>
        /// Parses one table that fits in a single decrypted block into a DataTable with one column
        /// per kept column descriptor. The block starts with a page-map offset, a signature and a
        /// reference to the table header; heap items are found through the page map as ranges
        /// between neighbouring offsets.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool readTableContext(int p_iEncryption, SubnodeLeafEntry childNode, out System.Data.DataTable p_dataTable)
        {
            BTreeIndexLeafNode indexNodeObj = null;
            System.IO.Stream stream = null;
            System.IO.BinaryReader binaryReader = null;

            byte[] ltpDataPages = null;
            int ibClientSignature = 0;
            int isSignature = 0;
            int dwRefValue = 0;
            // The out table is set first, so callers get an empty table rather than null on every
            // early return.
            p_dataTable = new DataTable();
            if (childNode.DescID > 0 && m_uniqueIndexDictList.TryGetValue(childNode.DescID, out indexNodeObj))
            {
                ltpDataPages = null;
                stream = null;
                binaryReader = null;
                // Decrypts the whole block into ltpDataPages; all later offsets are relative to
                // this array.
                if (!decryptNodePageSimple(p_iEncryption, indexNodeObj, ref ltpDataPages)) return false;

                stream = new System.IO.MemoryStream(ltpDataPages);
                binaryReader = new System.IO.BinaryReader(stream);
                // The header needs 8 bytes: a page-map offset (uint16), a signature (uint16) and a
                // 32-bit header reference.
                if (ltpDataPages.Length < 8) return false;
                stream.Seek(0, SeekOrigin.Begin);
                ibClientSignature = binaryReader.ReadUInt16() & 0xffff;
                isSignature = binaryReader.ReadUInt16() & 0xffff;
                dwRefValue = binaryReader.ReadInt32();

                int chk_blk = 0;
                // The map offset must be between 1 and 8191 and the signature 0x7CEC; otherwise
                // the method returns true with an empty table.
                if ((ibClientSignature > 0 && ibClientSignature < 8192) && isSignature == 0x7CEC)
                {
                    if (ibClientSignature + 2 > ltpDataPages.Length)
                        return false;
                    stream.Seek(ibClientSignature, System.IO.SeekOrigin.Begin);

                    int cEnt = binaryReader.ReadInt16();
                    // Example: a map at offset 100 with cEnt 3 needs 100 + 2 + 5 * 2 = 112 bytes,
                    // for the count and five int16 values.
                    if (cEnt < 0 || ibClientSignature + 2 + (cEnt + 2) * 2 > ltpDataPages.Length)//for getting last element in HID array(rgibWidth[cEnt+1])
                        return false;
                    int rgibWidth = 0;
                    System.Collections.ArrayList alist_value = new System.Collections.ArrayList();//stores values of all HID blocks rgibWidth from from
                    // Reads cEnt + 2 values after the count; heap item n spans from alist_value[n]
                    // to alist_value[n + 1].
                    for (chk_blk = 0; chk_blk < cEnt + 2; chk_blk++)
                    {
                        rgibWidth = binaryReader.ReadInt16();
                        alist_value.Add(rgibWidth);
                    }
                    int HID_Type = 0;
                    int HID_Index = 0;
                    // readRefValue splits the reference into a type and an index into alist_value.
                    readRefValue(dwRefValue, ref HID_Type, ref HID_Index);
                    int curr_posn = 0, next_posn = 0;
                    int len = 0;
                    // When the reference is not type 0 or its index is out of range, curr_posn
                    // stays 0 and the header is read from the start of the block.
                    if (HID_Type == 0 && HID_Index >= 0 && HID_Index + 1 < alist_value.Count)
                    {
                        curr_posn = (int)alist_value[HID_Index];
                        next_posn = (int)alist_value[HID_Index + 1];
                    }
                    MessageItem._7CHeader_Or_TCINFO hdr7C = new MessageItem._7CHeader_Or_TCINFO();
                    stream.Seek(curr_posn, System.IO.SeekOrigin.Begin);

                    // Header layout: signature byte, column count byte, four int16 offsets, then
                    // three int32 references.
                    hdr7C.Signature = binaryReader.ReadByte();
                    hdr7C.ColsCount = binaryReader.ReadByte();

                    hdr7C.rgib = new Int16[4];
                    hdr7C.rgib[0] = binaryReader.ReadInt16();
                    hdr7C.rgib[1] = binaryReader.ReadInt16();
                    hdr7C.rgib[2] = binaryReader.ReadInt16();
                    hdr7C.rgib[3] = binaryReader.ReadInt16();

                    hdr7C.b5Offset_Or_HidRowIndex = binaryReader.ReadInt32();
                    hdr7C.Index2Offset_Or_HnidRows = binaryReader.ReadInt32();
                    hdr7C.unknown_Or_HidIndex = binaryReader.ReadInt32();

                    System.Collections.ArrayList altlist_7CCols = new System.Collections.ArrayList();
                    // Each column descriptor is 8 bytes: RefType, ItemType and DataOffset as
                    // int16, then Size and CEB as bytes.
                    for (int iCount = 0; iCount < hdr7C.ColsCount; iCount++)
                    {
                        MessageItem._7CCol_Or_TCOLDESC tcoldec1 = new MessageItem._7CCol_Or_TCOLDESC();

                        tcoldec1.RefType = binaryReader.ReadInt16();
                        tcoldec1.ItemType = binaryReader.ReadInt16();
                        tcoldec1.DataOffset = binaryReader.ReadInt16();
                        tcoldec1.Size = binaryReader.ReadByte();
                        tcoldec1.CEB = binaryReader.ReadByte();

                        // Columns whose data offset lies beyond rgib[2] are dropped and get no
                        // DataTable column.
                        if (tcoldec1.DataOffset <= hdr7C.rgib[2])
                            altlist_7CCols.Add(tcoldec1);

                    }

                    int nType = 0;
                    int nIndex = 0;
                    // The header's row reference points to the heap item that holds all
                    // fixed-width rows.
                    readRefValue(hdr7C.Index2Offset_Or_HnidRows, ref nType, ref nIndex);
                    curr_posn = 0; next_posn = 0; len = 0;
                    if (nIndex >= 0 && nIndex + 1 < alist_value.Count)
                    {
                        curr_posn = (int)alist_value[nIndex];
                        next_posn = (int)alist_value[nIndex + 1];
                        len = next_posn - curr_posn;
                    }

                    byte[] _7cValues = null;
                    stream.Seek(curr_posn, System.IO.SeekOrigin.Begin);

                    // A negative length means the map offsets are out of order, and the table is
                    // rejected.
                    if (len < 0)
                        return false;
                    _7cValues = binaryReader.ReadBytes(len);

                    // A short read means the item runs past the block end; the table is rejected.
                    if ((_7cValues.Length != len) && len > 0)
                        return false;

                    System.IO.Stream _7CItemBuffer = null;
                    System.IO.BinaryReader binaryVariableLengthReader = null;


                    _7CItemBuffer = new System.IO.MemoryStream(_7cValues);
                    binaryVariableLengthReader = new System.IO.BinaryReader(_7CItemBuffer);

                    // rgib[3] is the row width: 240 bytes of rows at 24 bytes each give 10 rows,
                    // and 250 bytes also give 10, ignoring the last 10. A zero or negative width
                    // gives no rows.
                    int rowCount = hdr7C.rgib[3] > 0 ? len / hdr7C.rgib[3] : 0;
                    dwRefValue = 0;

                    System.Collections.ArrayList alist_rows = new System.Collections.ArrayList();

                    for (int iRowCount = 0; iRowCount < rowCount; iRowCount++)
                    {

                        System.Collections.ArrayList altlist_rowValues = new System.Collections.ArrayList();

                        foreach (MessageItem._7CCol_Or_TCOLDESC _7cDesc in altlist_7CCols)
                        {

                            // Column data sits at its DataOffset inside each row; column offset 8
                            // in row 2 of 24-byte rows is byte 56 of the row buffer.
                            _7CItemBuffer.Seek(_7cDesc.DataOffset + (iRowCount * hdr7C.rgib[3]), System.IO.SeekOrigin.Begin);
                            MessageItem._7CDataElement _7cDataElement = new MessageItem._7CDataElement();
                            _7cDataElement.RefType = _7cDesc.RefType;
                            _7cDataElement.ItemType = _7cDesc.ItemType;
                            _7cDataElement.Data = new byte[0];
                            // Columns of size 0 add no element, so a row's list can hold fewer
                            // values than there are columns.
                            if (_7cDesc.Size > 0)
                            {
                                // For these RefType codes the cell holds a reference; it must hold
                                // at least four bytes for BitConverter.ToInt32, and this loop has
                                // no try of its own.
                                if (_7cDataElement.RefType == 0x0d || _7cDataElement.RefType == 0x1e || _7cDataElement.RefType == 0x1f || _7cDataElement.RefType == 0x48 || _7cDataElement.RefType == 0x102 || _7cDataElement.RefType == 0x1003 || _7cDataElement.RefType == 0x1006 || _7cDataElement.RefType == 0x101e || _7cDataElement.RefType == 0x1102)
                                {
                                    nType = 0;
                                    nIndex = 0;
                                    _7cDataElement.Data = binaryVariableLengthReader.ReadBytes(_7cDesc.Size);
                                    dwRefValue = BitConverter.ToInt32(_7cDataElement.Data, 0);
                                    readRefValue(dwRefValue, ref nType, ref nIndex);
                                    // Index 0 is not followed, so the inline bytes stay as the
                                    // value.
                                    if (nType == 0 && nIndex > 0 && nIndex + 1 < alist_value.Count)//because the first element is zero
                                    {
                                        curr_posn = (int)alist_value[nIndex];
                                        next_posn = (int)alist_value[nIndex + 1];
                                        len = next_posn - curr_posn;
                                        // Reads the heap item from the whole-block stream; the row
                                        // buffer is not moved, and each column seeks before
                                        // reading.
                                        stream.Seek(curr_posn, System.IO.SeekOrigin.Begin);
                                        _7cDataElement.Data = len > 0 ? binaryReader.ReadBytes(len) : new byte[0];
                                    }
                                }
                                else if (_7cDataElement.RefType == 0x02 || _7cDataElement.RefType == 0x03 || _7cDataElement.RefType == 0x04 || _7cDataElement.RefType == 0x05 || _7cDataElement.RefType == 0x06 || _7cDataElement.RefType == 0x07 || _7cDataElement.RefType == 0x0a || _7cDataElement.RefType == 0x0b || _7cDataElement.RefType == 0x14 || _7cDataElement.RefType == 0x40)
                                {
                                    // For these RefType codes the cell bytes are the value; only
                                    // cells wider than 8 bytes are followed as a heap reference.
                                    _7cDataElement.Data = binaryVariableLengthReader.ReadBytes(_7cDesc.Size);
                                    if (_7cDesc.Size > 8)
                                    {
                                        nType = 0;
                                        nIndex = 0;
                                        dwRefValue = BitConverter.ToInt32(_7cDataElement.Data, 0);
                                        readRefValue(dwRefValue, ref nType, ref nIndex);
                                        if (nType == 0 && nIndex > 0 && nIndex + 1 < alist_value.Count)
                                        {
                                            curr_posn = (int)alist_value[nIndex];
                                            next_posn = (int)alist_value[nIndex + 1];
                                            len = next_posn - curr_posn;
                                            stream.Seek(curr_posn, System.IO.SeekOrigin.Begin);
                                            _7cDataElement.Data = len > 0 ? binaryReader.ReadBytes(len) : new byte[0];
                                        }
                                    }
                                }
                                // Cells of any other RefType are added with empty Data.
                                altlist_rowValues.Add(_7cDataElement);
                            }
                        }
                        alist_rows.Add(altlist_rowValues);
                    }

                    try
                    {
                        // Columns are named by ItemType in lower-case hex, so 0x3001 becomes
                        // "3001", in the same order as the row values.
                        p_dataTable = new DataTable();
                        foreach (MessageItem._7CCol_Or_TCOLDESC _7cDesc in altlist_7CCols)
                        {
                            p_dataTable.Columns.Add(_7cDesc.ItemType.ToString("x"));
                        }
                        // add7CRows fills the table from alist_rows.
                        add7CRows(alist_rows, p_dataTable);
                    }
                    catch (Exception ex)
                    {
                        // A failure while building the table is logged and the method still
                        // returns true with whatever the table holds.
                        m_objLogFile.Fatal(ex.Message);
                        m_objLogFile.Fatal(ex.StackTrace);
                    }
                }
            }
            return true;
        }
        //////////////////////////////////////////////////
        ///////////////Code for readSubnodeLeafBlock//////
        ////////////////////////////////////////////////////
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void readSubnodeLeafBlock(ref BTreeIndexLeafNode p_LIDNode, ref MessageItem p_contTblObj)
        {
            // Reads the entries of one subnode leaf block and appends the usable ones to
            // p_contTblObj.SLNodes. The header reads come before the try, so an exception there
            // goes to the caller.
            m_fileStream.Seek(p_LIDNode.Offset, SeekOrigin.Begin);
            int SIBlockSignature = m_BinaryReader.ReadInt16();
            // The mask turns the sign-extended int16 back into an unsigned count from 0 to 65535.
            int numOfEntries = m_BinaryReader.ReadInt16() & 0xffff;
            int reserved = m_BinaryReader.ReadInt32();
            int iCount = 0;
            BTreeIndexLeafNode objIndexNode1 = new BTreeIndexLeafNode();
            BTreeIndexLeafNode objIndexNode2 = new BTreeIndexLeafNode();
            // The list is only created when missing, so repeated calls for several leaf blocks add
            // to the same list.
            if (p_contTblObj.SLNodes == null)
                p_contTblObj.SLNodes = new System.Collections.ArrayList();
            System.Collections.ArrayList slNodeObjs = p_contTblObj.SLNodes;
            bool isValidDescID = false;
            bool isValidListID = false;
            try
            {
                long currLength = (p_LIDNode.Offset + 8);
                // Entries are 24 bytes from offset + 8; the loop stops at the count or when fewer
                // than 25 bytes remain in the file.
                for (iCount = 0; iCount < numOfEntries && currLength + 24 < m_fileStream.Length; iCount++)
                {
                    m_fileStream.Seek(currLength, System.IO.SeekOrigin.Begin);
                    SubnodeLeafEntry LeafNodeObj;
                    LeafNodeObj = new SubnodeLeafEntry();
                    LeafNodeObj.FileOffset = m_fileStream.Position;
                    // int & uint widens to long, so the 32-bit id is kept unsigned: a raw -1
                    // becomes 4294967295.
                    LeafNodeObj.Id = m_BinaryReader.ReadInt32() & 0xffffffff;
                    int padding = m_BinaryReader.ReadInt32();//padding
                    LeafNodeObj.DescID = m_BinaryReader.ReadInt64();
                    LeafNodeObj.ListID = m_BinaryReader.ReadInt64();

                    // Both ids get the same mask as other block ids, clearing the top and lowest
                    // bits before lookup.
                    LeafNodeObj.DescID = (LeafNodeObj.DescID & 0x7FFFFFFFFFFFFFFE);
                    LeafNodeObj.ListID = (LeafNodeObj.ListID & 0x7FFFFFFFFFFFFFFE);

                    currLength += 24;

                    // An entry is kept only when its DescID is positive and indexed, and its
                    // ListID is either 0 or indexed.
                    isValidDescID = LeafNodeObj.DescID > 0 ? m_uniqueIndexDictList.TryGetValue(LeafNodeObj.DescID, out objIndexNode1) : false;
                    isValidListID = LeafNodeObj.ListID != 0 ? m_uniqueIndexDictList.TryGetValue(LeafNodeObj.ListID, out objIndexNode2) : true;

                    if (isValidDescID == true)
                    {
                        if (isValidListID == true)
                            slNodeObjs.Add(LeafNodeObj);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception keeps the entries already added and ends the loop.
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void readSubnodeIntermediateBlock(ref BTreeIndexLeafNode p_LIDNode, ref MessageItem p_contTblObj)
        {
            // Reads one subnode intermediate block: each valid entry is added to
            // p_contTblObj.SINodes, and the leaf block it points to is read at once, so SLNodes
            // fills in entry order.
            m_fileStream.Seek(p_LIDNode.Offset, SeekOrigin.Begin);
            int SIBlockSignature = m_BinaryReader.ReadInt16();
            int numOfEntries = m_BinaryReader.ReadInt16() & 0xffff;
            int reserved = m_BinaryReader.ReadInt32();
            int iCount = 0;
            BTreeIndexLeafNode objIndexNode1 = new BTreeIndexLeafNode();
            BTreeIndexLeafNode objIndexNode2 = new BTreeIndexLeafNode();
            // Although named slNodeObjs below, this list is SINodes; it is created only when
            // missing and grows across calls.
            if (p_contTblObj.SINodes == null)
                p_contTblObj.SINodes = new System.Collections.ArrayList();
            System.Collections.ArrayList slNodeObjs = p_contTblObj.SINodes;
            bool isValidDescID = false;
            try
            {
                long currLength = (p_LIDNode.Offset + 8);
                // Entries are 16 bytes: a 64-bit Id and a 64-bit DescID; the loop stops when fewer
                // than 17 bytes remain.
                for (iCount = 0; iCount < numOfEntries && currLength + 16 < m_fileStream.Length; iCount++)
                {
                    m_fileStream.Seek(currLength, System.IO.SeekOrigin.Begin);
                    SubnodeIntermediateEntry LeafNodeObj;
                    LeafNodeObj = new SubnodeIntermediateEntry();
                    LeafNodeObj.FileOffset = m_fileStream.Position;
                    LeafNodeObj.Id = m_BinaryReader.ReadInt64();
                    LeafNodeObj.DescID = m_BinaryReader.ReadInt64();
                    LeafNodeObj.DescID = (LeafNodeObj.DescID & 0x7FFFFFFFFFFFFFFE);
                    currLength += 16;

                    // Only positive, indexed DescIDs are kept; the rest are skipped without a log
                    // entry.
                    isValidDescID = LeafNodeObj.DescID > 0 ? m_uniqueIndexDictList.TryGetValue(LeafNodeObj.DescID, out objIndexNode1) : false;

                    if (isValidDescID == true)
                    {
                        slNodeObjs.Add(LeafNodeObj);
                        // readSubnodeLeafBlock moves m_fileStream, which is why each pass of this
                        // loop seeks to currLength first.
                        readSubnodeLeafBlock(ref objIndexNode1, ref p_contTblObj);
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
            }
        }

        //////////////////////////////////////////////////
        ///////////////Code for readXXBlock//////
        ////////////////////////////////////////////////////
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool readXXBlock(ref int p_iMailItemType, ref BTreeIndexLeafNode p_IndexNodeObj,
            ref MessageItem p_contItemObj)
        {
            // Reads a two-level block tree: the top block lists id blocks, and each id block lists
            // data blocks. The data blocks are decrypted into ByteArrPages, then readPageMetaData
            // and readMappingRecord run on them. Returns true only when every promised block is
            // found, decrypted and mapped.
            BTreeIndexLeafNode objIndexNodeObj1 = null;
            BTreeIndexLeafNode objIndexNodeObj2 = null;

            System.Collections.ArrayList arrayList_DescIDNodes = null;
            System.Collections.ArrayList descIDNodes = null;

            int numOfEntries1 = 0;
            int numOfEntries2 = 0;

            uint uintSize1 = 0;
            uint uintSize2 = 0;

            long num3 = 0;
            int num6 = 0;

            int iEncryptionType = 0;
            try
            {

                // Top header: signature (int16), entry count (uint16), total byte size (uint32).
                m_fileStream.Seek(p_IndexNodeObj.Offset, SeekOrigin.Begin);
                int xblock_signature = m_BinaryReader.ReadInt16();
                numOfEntries1 = m_BinaryReader.ReadInt16() & 0xffff;
                uintSize1 = m_BinaryReader.ReadUInt32();

                // The item size comes from the top header's total, not from the sum of the block
                // sizes.
                p_contItemObj.Size = (int)uintSize1;

                descIDNodes = new System.Collections.ArrayList();

                m_fileStream.Seek(p_IndexNodeObj.Offset + 8, SeekOrigin.Begin);
                for (num6 = 0; (num6 < numOfEntries1) && (((m_fileStream.Position) + 8) < m_fileStream.Length); num6++)
                {
                    num3 = 0;
                    objIndexNodeObj1 = new BTreeIndexLeafNode();
                    num3 = m_BinaryReader.ReadInt64();
                    num3 = (num3 & 0x7FFFFFFFFFFFFFFE);
                    if ((num3 > 0) && m_uniqueIndexDictList.TryGetValue(num3, out objIndexNodeObj1))
                        descIDNodes.Add(objIndexNodeObj1);
                    else
                        break;
                }
                // Every second-level id must resolve, or the tree is rejected.
                if (descIDNodes != null && descIDNodes.Count != numOfEntries1)
                    return false;

                // DescIDNodes is replaced, so data nodes from an earlier read are dropped.
                p_contItemObj.DescIDNodes = new System.Collections.ArrayList();
                arrayList_DescIDNodes = p_contItemObj.DescIDNodes;

                numOfEntries2 = 0;
                uintSize2 = 0;
                foreach (BTreeIndexLeafNode indexNodeObj in descIDNodes)
                {
                    m_fileStream.Seek(indexNodeObj.Offset, SeekOrigin.Begin);
                    xblock_signature = m_BinaryReader.ReadInt16();
                    numOfEntries1 = m_BinaryReader.ReadInt16() & 0xffff;
                    uintSize1 = m_BinaryReader.ReadUInt32();
                    // Counts are summed over all id blocks; two blocks promising 5 and 3 entries
                    // need 8 data nodes.
                    numOfEntries2 += numOfEntries1;
                    uintSize2 += uintSize1;

                    objIndexNodeObj1 = indexNodeObj;
                    // Only blocks whose type is 3 are read for ids; others add to numOfEntries2
                    // without adding nodes, so the check below then fails.
                    if (getEncryptionType(ref iEncryptionType, ref objIndexNodeObj1) && iEncryptionType == 3)
                    {
                        m_fileStream.Seek(indexNodeObj.Offset + 8, SeekOrigin.Begin);
                        for (num6 = 0; (num6 < numOfEntries1) && (((m_fileStream.Position) + 8) < m_fileStream.Length); num6++)
                        {
                            num3 = 0;
                            objIndexNodeObj1 = new BTreeIndexLeafNode();
                            num3 = m_BinaryReader.ReadInt64();
                            num3 = (num3 & 0x7FFFFFFFFFFFFFFE);
                            if (num3 > 0 && m_uniqueIndexDictList.TryGetValue(num3, out objIndexNodeObj1))
                                arrayList_DescIDNodes.Add(objIndexNodeObj1);
                            else
                                break;
                        }
                    }
                }

                // Any missing data block, from a break above or a skipped id block, returns false.
                if (arrayList_DescIDNodes != null && arrayList_DescIDNodes.Count != numOfEntries2)
                    return false;
                if (arrayList_DescIDNodes != null && arrayList_DescIDNodes.Count >= 1)
                {
                    objIndexNodeObj2 = (BTreeIndexLeafNode)arrayList_DescIDNodes[0];
                    // The type of the first data block sets how every page is decrypted.
                    getEncryptionType(ref iEncryptionType, ref objIndexNodeObj2);
                }
                else
                    return false;

                // Only types 0, 1, 2, 8, 9 and 10 are accepted; any other value stops the read.
                if (iEncryptionType != 1 && iEncryptionType != 2 &&
                    iEncryptionType != 0 &&
                    iEncryptionType != 9 &&
                    iEncryptionType != 10 &&
                    iEncryptionType != 8)
                    return false;

                if (p_contItemObj.ByteArrPages == null)
                    p_contItemObj.ByteArrPages = new System.Collections.ArrayList();

                if (numOfEntries2 == arrayList_DescIDNodes.Count)
                {
                    foreach (BTreeIndexLeafNode indexNodeObj in arrayList_DescIDNodes)
                    {
                        // Decryption stops at the first failing block; the page count check below
                        // then decides the result.
                        if (!decryptNodePage(iEncryptionType, indexNodeObj, ref p_contItemObj))
                            break;
                    }
                }

                // The page list must hold exactly numOfEntries2 entries, so pages left over from
                // an earlier read also lead to false.
                if (p_contItemObj.ByteArrPages.Count == numOfEntries2)
                {
                    //Create a page meta data array where
                    //each page meta data will contain
                    //starting offset and size
                    p_contItemObj.PDataPages = new System.Collections.ArrayList();
                    for (int iCount = 0; iCount < p_contItemObj.ByteArrPages.Count; iCount++)
                    {
                        // Each page gets its metadata entry by index; a failure on any page
                        // rejects the whole item.
                        if (!readPageMetaData(iCount, ref p_contItemObj))
                            return false;
                    }

                    // readMappingRecord uses the pages and metadata just built and may set
                    // p_iMailItemType.
                    if (!readMappingRecord(ref p_iMailItemType, ref p_contItemObj))
                        return false;
                    return true;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
                return false;
            }
            // Reached when the page count did not match.
            return false;
        }
        //////////////////////////////////////////////////
        ////////////////Code for readXBlock/////////////
        ////////////////////////////////////////////////////
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool readXBlock(ref int p_iMailItemType, ref BTreeIndexLeafNode p_IndexNodeObj,
            ref MessageItem p_contItemObj)
        {
            // Reads a one-level block tree: the block lists data blocks directly. They are added
            // to DescIDNodes, decrypted into ByteArrPages, then readPageMetaData and
            // readMappingRecord run as in readXXBlock.
            BTreeIndexLeafNode objIndexNodeObj1 = null;
            BTreeIndexLeafNode objIndexNodeObj2 = null;

            System.Collections.ArrayList arrayList_DescIDNodes = null;

            int numOfEntries1 = 0;
            long uintSize1 = 0;

            long num3 = 0;
            int num6 = 0;

            int iEncryptionType = 0;

            try
            {
                // After these 8 header bytes the stream is already at the first id, so the loop
                // needs no seek.
                m_fileStream.Seek(p_IndexNodeObj.Offset, SeekOrigin.Begin);
                int xblock_signature = m_BinaryReader.ReadInt16();
                numOfEntries1 = m_BinaryReader.ReadInt16() & 0xffff;
                uintSize1 = m_BinaryReader.ReadUInt32();
                // The uint32 total is cast to int; totals above int.MaxValue become negative.
                p_contItemObj.Size = (int)uintSize1;

                // DescIDNodes is reused when present, and the count check below covers the whole
                // list, so nodes already in it make the check fail.
                if (p_contItemObj.DescIDNodes == null)
                    p_contItemObj.DescIDNodes = new System.Collections.ArrayList();

                arrayList_DescIDNodes = p_contItemObj.DescIDNodes;

                for (num6 = 0; (num6 < numOfEntries1) && (((m_fileStream.Position) + 8) < m_fileStream.Length); num6++)
                {
                    num3 = 0;
                    objIndexNodeObj1 = new BTreeIndexLeafNode();
                    num3 = m_BinaryReader.ReadInt64();
                    // Same mask as for other block ids: top and lowest bits cleared.
                    num3 = (num3 & 0x7FFFFFFFFFFFFFFE);
                    if (num3 > 0 && m_uniqueIndexDictList.TryGetValue(num3, out objIndexNodeObj1))
                        arrayList_DescIDNodes.Add(objIndexNodeObj1);
                    else
                        break;
                }
                // Every listed id must resolve, or false is returned.
                if (arrayList_DescIDNodes != null && arrayList_DescIDNodes.Count != numOfEntries1)
                    return false;

                if (arrayList_DescIDNodes != null && arrayList_DescIDNodes.Count >= 1)
                {
                    objIndexNodeObj2 = (BTreeIndexLeafNode)arrayList_DescIDNodes[0];
                    // The first data block's type sets decryption for all pages.
                    getEncryptionType(ref iEncryptionType, ref objIndexNodeObj2);
                }
                else
                    return false;

                // Only types 0, 1, 2, 8, 9 and 10 are accepted.
                if (iEncryptionType != 1 && iEncryptionType != 2 &&
                    iEncryptionType != 0 &&
                    iEncryptionType != 9 &&
                    iEncryptionType != 10 &&
                    iEncryptionType != 8)
                    return false;

                if (p_contItemObj.ByteArrPages == null)
                    p_contItemObj.ByteArrPages = new System.Collections.ArrayList();

                if (numOfEntries1 == arrayList_DescIDNodes.Count)
                {
                    foreach (BTreeIndexLeafNode indexNodeObj in arrayList_DescIDNodes)
                    {
                        // Unlike readXXBlock, one failed page returns false at once.
                        if (!decryptNodePage(iEncryptionType, indexNodeObj, ref p_contItemObj))
                            return false;
                    }
                }

                // PDataPages is reused when present, so metadata entries add to any already there.
                if (arrayList_DescIDNodes.Count == numOfEntries1)
                {
                    //Create a page meta data array where
                    //each page meta data will contain
                    //starting offset and size
                    if (p_contItemObj.PDataPages == null)
                        p_contItemObj.PDataPages = new System.Collections.ArrayList();
                    // Metadata is read for every page in ByteArrPages, including pages from
                    // earlier reads.
                    for (int iCount = 0; iCount < p_contItemObj.ByteArrPages.Count; iCount++)
                    {
                        if (!readPageMetaData(iCount, ref p_contItemObj))
                            return false;
                    }

                    // readMappingRecord runs last, once all page metadata is in place.
                    if (!readMappingRecord(ref p_iMailItemType, ref p_contItemObj))
                        return false;
                    return true;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
                return false;
            }
            return false;
        }
    }
}
