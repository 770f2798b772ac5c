/*
 * Decodes property data of a message item that is held in memory pages. ByteArrPages holds each
 * page's raw bytes, and PDataPages holds the matching offset index, in which a record runs from
 * its index entry to the next one. read7CRows parses a table header, its column descriptors and a
 * row-index header, then slices the row block into fixed-width rows and resolves each cell,
 * following references into other page records. readMappingRecord splits one mapping record into
 * 8-byte entries in DataItems, and getMailItemType decodes the entry with item type 0x1a into an
 * item-kind code. getItemValue dispatches on an entry's reference type to typed readers, and each
 * reader first calls readRefValuefull to locate its bytes, then turns them into a string.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace PrinoVex.Recovery.Email
{
    public partial class PSTReader64Bit : PSTReaderManager
    {
        /// <summary>
        /// Builds p_contItemObj._7CHeader, _7CColumns and _7CRows from the item's pages and returns
        /// true on success. It returns false when a signature check fails, a referenced record or
        /// list node is missing, the row block is empty, or an exception is thrown and logged. When
        /// the row reference is zero it returns true after the header is read but leaves _7CRows
        /// unset. Each row becomes an ArrayList of _7CDataElement entries, one per column of
        /// nonzero size, in column order.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool read7CRows(ref MessageItem p_contItemObj)
        {
            // iitr, iNext and iBegin measure the row block's length. lNo, lOffset, lBegin and lEnd
            // locate a referenced cell, and stmArrArr and brArrArr are rebuilt for each such cell.
            Int32 iitr = 0;
            Int32 iNext = 0;
            Int32 iBegin = 0;
            Int32 iPageNo = 0;
            Int32 iRecNo = 0;
            Int32 lNo = 0;
            Int32 lOffset = 0;
            Int32 lSize = 0;
            Int32 lRows = 0;
            Int32 iColArrInd = 0;
            Int32 iColRecInd = 0;
            Int32 lBegin = 0;
            Int32 lEnd = 0;
            byte[] byteAr = null;
            Stream stmArr = null;
            BinaryReader brArr = null;

            Stream stmArrArr = null;
            BinaryReader brArrArr = null;
            try
            {
                // Only items of this type have their table header parsed here. For any other type
                // byteAr stays null, the MemoryStream built from it below throws, and the catch
                // returns false.
                if (p_contItemObj.Type == 31980)
                {
                    iColArrInd = 0;
                    iColRecInd = 0;
                    // readRefValue splits RefValue into a page index (iColArrInd) and a record
                    // index within that page (iColRecInd). Both are bounds-checked against
                    // ByteArrPages and PDataPages before any read.
                    readRefValue(p_contItemObj.RefValue, ref iColArrInd, ref iColRecInd);
                    iitr = 0;
                    iNext = 0;
                    iBegin = 0;
                    if (iColArrInd >= 0 && (iColArrInd < p_contItemObj.ByteArrPages.Count && iColArrInd < p_contItemObj.PDataPages.Count) && (iColRecInd >= 0 && iColRecInd < ((MessageItem.PageData)p_contItemObj.PDataPages[iColArrInd]).IndexArray.Count))
                    {
                        // All reads below go through BinaryReader, which reads multi-byte values
                        // in little-endian order.
                        byteAr = (byte[])p_contItemObj.ByteArrPages[iColArrInd];
                        stmArr = new MemoryStream(byteAr);
                        brArr = new BinaryReader(stmArr);
                        p_contItemObj._7CHeader = new MessageItem._7CHeader_Or_TCINFO();
                        MessageItem._7CHeader_Or_TCINFO _h = p_contItemObj._7CHeader;
                        // The header starts at the byte offset stored in the page's index entry
                        // for the record. Its fields are read in order: two bytes, four Int16
                        // offsets, then three Int32 references, 22 bytes in all.
                        stmArr.Position = (Int32)(((MessageItem.PageData)p_contItemObj.PDataPages[iColArrInd])).IndexArray[iColRecInd];
                        _h.Signature = brArr.ReadByte();
                        _h.ColsCount = brArr.ReadByte();
                        _h.rgib = new Int16[4];
                        _h.rgib[0] = brArr.ReadInt16();
                        _h.rgib[1] = brArr.ReadInt16();
                        _h.rgib[2] = brArr.ReadInt16();
                        _h.rgib[3] = brArr.ReadInt16();
                        _h.b5Offset_Or_HidRowIndex = brArr.ReadInt32();
                        _h.Index2Offset_Or_HnidRows = brArr.ReadInt32();
                        _h.unknown_Or_HidIndex = brArr.ReadInt32();
                        // The signature byte must equal 124. Anything else returns false before
                        // any column is read.
                        if (_h.Signature != 124)
                        {
                            return false;
                        }

                        p_contItemObj._7CColumns = new ArrayList();
                        ArrayList iAr = p_contItemObj._7CColumns;
                        // Each column descriptor is 8 bytes: Int16 reference type, Int16 item
                        // type, Int16 data offset, a size byte and a CEB byte. The descriptors
                        // follow the header directly, so ColsCount of them are read back to back.
                        for (Int32 iCol = 0; iCol < _h.ColsCount; iCol++)
                        {
                            MessageItem._7CCol_Or_TCOLDESC _c = new MessageItem._7CCol_Or_TCOLDESC();
                            _c.RefType = brArr.ReadInt16();
                            _c.ItemType = brArr.ReadInt16();
                            _c.DataOffset = brArr.ReadInt16();
                            _c.Size = brArr.ReadByte();
                            _c.CEB = brArr.ReadByte();
                            // A column whose data offset lies beyond rgib[2] is still read from
                            // the stream, so the next descriptor stays aligned, but it is not kept
                            // and never produces cells. Example: with rgib[2] = 16, a column at
                            // offset 16 is kept and one at offset 20 is dropped.
                            if (_c.DataOffset <= _h.rgib[2])
                            {
                                iAr.Add(_c);
                            }
                        }


                        // The first Int32 reference locates a second header in the same page
                        // store. It is read only if its page and record indexes are in range;
                        // otherwise b5HeaderObj keeps whatever values it already held.
                        readRefValue(_h.b5Offset_Or_HidRowIndex, ref iPageNo, ref iRecNo);
                        if (iPageNo >= 0 && (iPageNo < p_contItemObj.ByteArrPages.Count) && (iRecNo >= 0 && iRecNo < ((MessageItem.PageData)p_contItemObj.PDataPages[iPageNo]).IndexArray.Count))
                        {
                            // The second header is 8 bytes: four single bytes followed by an Int32
                            // reference.
                            byteAr = (byte[])p_contItemObj.ByteArrPages[iPageNo];
                            stmArr = new MemoryStream(byteAr);
                            brArr = new BinaryReader(stmArr);
                            stmArr.Position = (Int32)(((MessageItem.PageData)p_contItemObj.PDataPages[iPageNo])).IndexArray[iRecNo];
                            p_contItemObj.b5HeaderObj.Type = brArr.ReadByte();
                            p_contItemObj.b5HeaderObj.IdentifierSize = brArr.ReadByte();
                            p_contItemObj.b5HeaderObj.ValueSize = brArr.ReadByte();
                            p_contItemObj.b5HeaderObj.Level = brArr.ReadByte();
                            p_contItemObj.b5HeaderObj.RefValue = brArr.ReadInt32();
                        }
                        // The second header's type byte must be 181, or the table is rejected.
                        if (p_contItemObj.b5HeaderObj.Type != 181)
                        {
                            return false;
                        }
                        iitr = 0;
                        iNext = 0;
                        byteAr = null;
                        stmArr = null;
                        brArr = null;
                        // A zero row reference means there is no row block. The method returns
                        // true with the columns set but _7CRows not rebuilt.
                        if (p_contItemObj._7CHeader.Index2Offset_Or_HnidRows == 0)
                        {
                            return true;
                        }
                        // The row reference is decoded into MapPageNo and MapRecordNo on the item
                        // itself, and these are the same fields readMappingRecord reads.
                        readRefValue(p_contItemObj._7CHeader.Index2Offset_Or_HnidRows, ref p_contItemObj.MapPageNo, ref p_contItemObj.MapRecordNo);
                        // When the low five bits of the reference are all set, the rows come from
                        // a list-node entry keyed by the whole reference instead of from a page
                        // record. A missing entry returns false.
                        if ((p_contItemObj._7CHeader.Index2Offset_Or_HnidRows & 31) == 31)
                        {
                            MessageItem.ListDNodeItem oLisDataObj;
                            if (p_contItemObj.ListDNodesItemsData.TryGetValue(p_contItemObj._7CHeader.Index2Offset_Or_HnidRows, out oLisDataObj))
                            {
                                byteAr = oLisDataObj.RawData;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else if ((p_contItemObj._7CHeader.Index2Offset_Or_HnidRows & 31) != 31 && (p_contItemObj.MapPageNo >= 0 && p_contItemObj.MapPageNo < p_contItemObj.ByteArrPages.Count) && p_contItemObj.MapPageNo < p_contItemObj.PDataPages.Count)
                        {
                            // The row block's length is the gap between this record's index entry
                            // and the next one. Example: entries 200 and 360 give iitr = 160 bytes
                            // starting at offset 200. For the last record of a page iNext stays 0,
                            // iitr is negative, and the method returns false.
                            if (p_contItemObj.MapRecordNo >= 0 && p_contItemObj.MapRecordNo < ((MessageItem.PageData)p_contItemObj.PDataPages[p_contItemObj.MapPageNo]).IndexArray.Count)
                            {
                                iitr = 0;
                                iNext = 0;
                                iBegin = 0;
                                iBegin = (Int32)(((MessageItem.PageData)p_contItemObj.PDataPages[p_contItemObj.MapPageNo]).IndexArray[p_contItemObj.MapRecordNo]);
                                if (p_contItemObj.MapRecordNo + 1 < ((MessageItem.PageData)p_contItemObj.PDataPages[p_contItemObj.MapPageNo]).IndexArray.Count)
                                {
                                    iNext = (Int32)(((MessageItem.PageData)p_contItemObj.PDataPages[p_contItemObj.MapPageNo]).IndexArray[p_contItemObj.MapRecordNo + 1]);
                                }
                                iitr = iNext - iBegin;
                                // The block must fit inside the page: iBegin + iitr may equal the
                                // page length but not exceed it.
                                if (iitr > 0 && (iBegin + iitr) <= ((byte[])(p_contItemObj.ByteArrPages[p_contItemObj.MapPageNo])).Length)
                                {
                                    byteAr = new byte[iitr];
                                    // The block is copied out so that the row offsets used in the
                                    // loop below start at 0.
                                    Array.Copy((Array)((byte[])p_contItemObj.ByteArrPages[p_contItemObj.MapPageNo]), iBegin, byteAr, 0, iitr);
                                }
                                else
                                {
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }

                }

                // An empty row block returns false.
                if ((byteAr != null) && byteAr.Length <= 0)
                {
                    return false;
                }
                // From here on byteAr holds the row block, taken from either the list node or the
                // page record.
                stmArr = new MemoryStream(byteAr);
                brArr = new BinaryReader(stmArr);



                // The row count is the block length divided by the row width in rgib[3], and any
                // remainder is ignored. Example: 100 bytes with a width of 24 give 4 rows and 4
                // leftover bytes. A width of zero throws DivideByZeroException, which the catch
                // turns into false.
                lRows = byteAr.Length / p_contItemObj._7CHeader.rgib[3];
                p_contItemObj._7CRows = new ArrayList();
                ArrayList iAr1 = p_contItemObj._7CRows;

                for (Int32 lrc = 0; lrc < lRows; lrc++)
                {
                    // Each row is its own ArrayList, appended to _7CRows in row order.
                    ArrayList iArr = new ArrayList();
                    foreach (MessageItem._7CCol_Or_TCOLDESC _c in (ArrayList)p_contItemObj._7CColumns)
                    {
                        // The cell starts at the column's data offset inside its row. Example:
                        // offset 8, width 24 and row 2 give byte 56 of the block.
                        stmArr.Seek(_c.DataOffset + lrc * p_contItemObj._7CHeader.rgib[3], SeekOrigin.Begin);
                        MessageItem._7CDataElement _r = new MessageItem._7CDataElement();
                        _r.RefType = _c.RefType;
                        _r.ItemType = _c.ItemType;
                        // Columns of size zero skip the block below and add nothing to the row, so
                        // a row can hold fewer elements than there are columns.
                        _r.Data = new byte[0];
                        if (_c.Size > 0)
                        {
                            // For these types the cell holds a 4-byte reference rather than the
                            // value. The raw cell bytes are read first and then replaced by the
                            // referenced record's bytes when the page and record indexes are in
                            // range; otherwise the raw bytes remain. The list includes the types
                            // that getItemValue reads as strings, GUIDs, binary and multi-values.
                            if (_r.RefType == 0x0d || _r.RefType == 0x1e || _r.RefType == 0x1f || (_r.RefType == 0x048 || _r.RefType == 0x102) || (_r.RefType == 0x1003 || _r.RefType == 0x1006 || _r.RefType == 0x101e || _r.RefType == 0x1102))
                            {
                                lNo = 0;
                                lOffset = 0;
                                _r.Data = brArr.ReadBytes((Int32)_c.Size);
                                // BitConverter reads the first four cell bytes. A cell shorter
                                // than four bytes throws, which ends the whole table read with
                                // false.
                                lSize = BitConverter.ToInt32(_r.Data, 0);
                                readRefValue(lSize, ref lNo, ref lOffset);
                                if ((lNo >= 0 && lNo < p_contItemObj.ByteArrPages.Count) && lNo < p_contItemObj.PDataPages.Count)
                                {
                                    // A fresh stream is opened over the referenced page for each
                                    // cell. The row stream brArr is not moved, and the next column
                                    // seeks explicitly anyway.
                                    stmArrArr = new MemoryStream(((byte[])p_contItemObj.ByteArrPages[lNo]));
                                    brArrArr = new BinaryReader(stmArrArr);
                                    if (lOffset >= 0 && lOffset < ((MessageItem.PageData)p_contItemObj.PDataPages[lNo]).IndexArray.Count)
                                    {
                                        lBegin = (Int32)(((MessageItem.PageData)p_contItemObj.PDataPages[lNo]).IndexArray[lOffset]);
                                        // The cell's length is taken from the distance to the next
                                        // index entry. The last entry of a page has no successor,
                                        // so its cell comes out empty.
                                        lEnd = lBegin;
                                        if (lOffset + 1 < ((MessageItem.PageData)p_contItemObj.PDataPages[lNo]).IndexArray.Count)
                                        {
                                            lEnd = (Int32)(((MessageItem.PageData)p_contItemObj.PDataPages[lNo]).IndexArray[lOffset + 1]);
                                        }
                                        lSize = lEnd - lBegin;
                                        stmArrArr.Seek((long)lBegin, SeekOrigin.Begin);
                                        // ReadBytes returns fewer bytes if the page ends early,
                                        // and an lSize of zero gives an empty array.
                                        _r.Data = brArrArr.ReadBytes(lSize);
                                    }
                                }
                            }
                            else if (_r.RefType == 2 || _r.RefType == 3 || _r.RefType == 4 || _r.RefType == 5 || _r.RefType == 6 || _r.RefType == 7 || _r.RefType == 0x0a || _r.RefType == 0x0b || _r.RefType == 0x14 || _r.RefType == 0x40)
                            {
                                // Fixed-size types keep their raw cell bytes as the value. Only
                                // when the cell is wider than 8 bytes is its first Int32 treated
                                // as a reference and replaced by the referenced record's bytes, as
                                // in the branch above.
                                _r.Data = brArr.ReadBytes((Int32)_c.Size);
                                if (_c.Size > 8)
                                {
                                    lNo = 0;
                                    lOffset = 0;
                                    lSize = BitConverter.ToInt32(_r.Data, 0);
                                    readRefValue(lSize, ref lNo, ref lOffset);
                                    if ((lNo >= 0 && lNo < p_contItemObj.ByteArrPages.Count) && lNo < p_contItemObj.PDataPages.Count)
                                    {
                                        stmArrArr = new MemoryStream(((byte[])p_contItemObj.ByteArrPages[lNo]));
                                        brArrArr = new BinaryReader(stmArrArr);
                                        if (lOffset >= 0 && lOffset < ((MessageItem.PageData)p_contItemObj.PDataPages[lNo]).IndexArray.Count)
                                        {
                                            lBegin = (Int32)(((MessageItem.PageData)p_contItemObj.PDataPages[lNo]).IndexArray[lOffset]);
                                            // As above, the last entry of a page has no successor.
                                            lEnd = lBegin;
                                            if (lOffset + 1 < ((MessageItem.PageData)p_contItemObj.PDataPages[lNo]).IndexArray.Count)
                                            {
                                                lEnd = (Int32)(((MessageItem.PageData)p_contItemObj.PDataPages[lNo]).IndexArray[lOffset + 1]);
                                            }
                                            lSize = lEnd - lBegin;
                                            stmArrArr.Seek((long)lBegin, SeekOrigin.Begin);
                                            _r.Data = brArrArr.ReadBytes(lSize);
                                        }
                                    }
                                }
                            }
                            // Only cells of nonzero size reach this point. Cells of any reference
                            // type not listed above are still added, with empty Data.
                            iArr.Add(_r);
                        }
                    }
                    iAr1.Add(iArr);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions are logged with message and stack trace and reported as false, so
                // callers see a failed parse rather than an exception.
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Reads the item's mapping record, located by MapPageNo and MapRecordNo, as a list of
        /// property entries in DataItems, and sets p_iMailItemType from any entry with item type
        /// 0x1a. It returns false only when the page index is out of range or an exception is
        /// logged. A record index that is not above zero or is past the page's index list returns
        /// true without touching DataItems.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool readMappingRecord(ref Int32 p_iMailItemType, ref MessageItem p_contItemObj)
        {
            Int32 lNo = 0;
            Int32 lOffset = 0;
            Int32 lBegin = 0;
            Int32 lSize = 0;
            byte[] byteAr = null;
            Stream stmArr = null;
            BinaryReader brArr = null;
            try
            {
                // MapPageNo and MapRecordNo must already be set, as read7CRows does from a table's
                // row reference.
                if (p_contItemObj.MapPageNo >= 0 && p_contItemObj.MapPageNo < p_contItemObj.ByteArrPages.Count && p_contItemObj.MapPageNo < p_contItemObj.PDataPages.Count)
                {
                    if (p_contItemObj.MapRecordNo > 0 && p_contItemObj.MapRecordNo < ((MessageItem.PageData)p_contItemObj.PDataPages[p_contItemObj.MapPageNo]).IndexArray.Count)
                    {
                        byteAr = (byte[])p_contItemObj.ByteArrPages[p_contItemObj.MapPageNo];
                        stmArr = new MemoryStream(byteAr);
                        brArr = new BinaryReader(stmArr);
                        lNo = 0;
                        lOffset = 0;
                        lBegin = 0;
                        // Position and lOffset both start at the record's offset. lBegin is reused
                        // to hold the next entry's offset, so the difference between them is the
                        // record length.
                        stmArr.Position = (Int32)(((MessageItem.PageData)p_contItemObj.PDataPages[p_contItemObj.MapPageNo]).IndexArray[p_contItemObj.MapRecordNo]);
                        lOffset = (Int32)(((MessageItem.PageData)p_contItemObj.PDataPages[p_contItemObj.MapPageNo])).IndexArray[p_contItemObj.MapRecordNo];
                        if (p_contItemObj.MapRecordNo + 1 < ((MessageItem.PageData)p_contItemObj.PDataPages[p_contItemObj.MapPageNo]).IndexArray.Count)
                        {
                            lBegin = (Int32)(((MessageItem.PageData)p_contItemObj.PDataPages[p_contItemObj.MapPageNo]).IndexArray[p_contItemObj.MapRecordNo + 1]);
                        }
                        // Each entry is 8 bytes. Example: offsets 100 and 180 give 10 entries. For
                        // the last record of a page lBegin stays 0, the count comes out zero or
                        // negative, and no entries are read, so DataItems stays empty.
                        lNo = (lBegin - lOffset) / 8;
                        p_contItemObj.DataItems = new ArrayList();
                        StreamWriter sw = null;
                        // When a fixed debug directory exists on drive C, each entry is also
                        // written as a CSV line. The file is named from the item's file offset,
                        // index offset and size in hex. A failure to create the file is swallowed,
                        // and the dump is skipped.
                        if (System.IO.Directory.Exists(@"c:\Prinovex-Debug-Point-AddressBook"))
                        {
                            try
                            {
                                string sFName = @"C:\Prinovex-Debug-Point-AddressBook\temp_MapRecord" + p_contItemObj.FileOffset.ToString("x") + p_contItemObj.IndexOffset.ToString("x") + p_contItemObj.Size.ToString("x") + ".csv";
                                FileInfo filInfoObj = new FileInfo(sFName);
                                sw = filInfoObj.CreateText();
                            }
                            catch (Exception)
                            {
                            }
                            if (sw != null)
                            {
                                sw.WriteLine("index,itemType, refType, itemSize");
                            }
                        }
                        // Reset so that an item with no 0x1a entry reports 0. If several such
                        // entries exist, the last one decides.
                        p_iMailItemType = 0;
                        for (Int32 itr = 0; itr < lNo; itr++)
                        {
                            lOffset = 0;
                            lBegin = 0;
                            MessageItem.listdata _l = new MessageItem.listdata();
                            // ItemNo is the zero-based position of the entry, truncated to 16
                            // bits, while the CSV lines number from 1.
                            _l.ItemNo = (Int16)(itr & 0xffff);
                            // Entry layout: Int16 item type, Int16 reference type, then an Int32
                            // value. The value is either the data itself or a reference that
                            // readRefValuefull resolves later.
                            _l.ItemType = (Int16)((Int16)(brArr.ReadInt16() & 0xffff));
                            _l.RefType = (Int16)((Int16)(brArr.ReadInt16() & 0xffff));
                            // Masking with 0xffffffff widens to long and the cast narrows back, so
                            // the Int32 keeps its bit pattern.
                            lSize = (Int32)(brArr.ReadInt32() & 0xffffffff);
                            _l.RefValue = (Int32)lSize;
                            p_contItemObj.DataItems.Add(_l);
                            if (sw != null)
                            {
                                sw.WriteLine("{0},{1},{2},{3}", itr + 1, _l.ItemType.ToString("x"), _l.RefType.ToString("x"), lSize.ToString("x"));
                            }
                            if (_l.ItemType == 0x1a)
                            {
                                // The entry is decoded through getItemValue, which may follow its
                                // reference into the item's pages, so those pages must already be
                                // loaded.
                                getMailItemType(ref p_iMailItemType, ref p_contItemObj, ref _l);
                            }
                        }
                        if (sw != null)
                        {
                            sw.Close();
                        }
                    }
                }
                else
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Maps an entry's message class string to a numeric item kind. Example: "IPM.Task" gives
        /// 6, and "IPM.Note" falls to the default 4. Matching is exact and case-sensitive, so
        /// "IPM.Contact.Custom" also gives 4. A null value from getItemValue takes the default too,
        /// giving 4. A byte-array value makes the cast throw; the exception is swallowed and the
        /// kind stays 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void getMailItemType(ref Int32 p_iMailItemType, ref MessageItem p_contItemObj, ref MessageItem.listdata data)
        {
            string sVal = string.Empty;
            object objValue = new object();
            p_iMailItemType = 0;
            try
            {
                getItemValue(ref p_contItemObj, ref data, ref objValue);
                sVal = (string)(objValue);
                switch (sVal)
                {
                    case "IPM.Contact":
                        p_iMailItemType = 1;
                        break;
                    case "IPM.Appointment":
                        p_iMailItemType = 2;
                        break;
                    case "IPM.Activity":
                        p_iMailItemType = 13;
                        break;
                    case "IPM.DistList":
                        p_iMailItemType = 3;
                        break;
                    case "IPM.StickyNote":
                        p_iMailItemType = 5;
                        break;
                    case "IPM.Task":
                        p_iMailItemType = 6;
                        break;
                    default:
                        p_iMailItemType = 4;
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Converts one property entry to a value according to its reference type. Most types
        /// become a string, 258 gives a byte array, and an unmatched type leaves null. Types 2, 3
        /// and 0x0a print the 32-bit RefValue itself, while wider and variable-length types go
        /// through helpers that locate their bytes. Any exception is logged and yields an empty
        /// string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void getItemValue(ref MessageItem p_contItemObj, ref MessageItem.listdata p_data, ref object p_Value)
        {
            string sVal = string.Empty;
            p_Value = null;
            try
            {
                if (p_data.RefType == 0x02)
                {
                    p_Value = p_data.RefValue.ToString();
                }
                else if (p_data.RefType == 0x03)
                {
                    p_Value = p_data.RefValue.ToString();
                }
                else if (p_data.RefType == 0x04)
                {
                    getFloatSingleValue(ref p_contItemObj, ref p_data, ref sVal);
                    p_Value = sVal;
                }
                else if (p_data.RefType == 0x05)
                {
                    getFloatDoubleValue(ref p_contItemObj, ref p_data, ref sVal);
                    p_Value = sVal;
                }
                else if (p_data.RefType == 0x06)
                {
                    getInt64Value(ref p_contItemObj, ref p_data, ref sVal);
                    p_Value = sVal;
                }
                else if (p_data.RefType == 0x07)
                {
                    getTimeAppValue(ref p_contItemObj, ref p_data, ref sVal);
                    p_Value = sVal;
                }
                else if (p_data.RefType == 0x0a)
                {
                    p_Value = p_data.RefValue.ToString();
                }
                else if (p_data.RefType == 0x0b)
                {
                    // For 0x0b only the lowest bit of RefValue counts: 3 gives "1" and 2 gives
                    // "0".
                    if ((p_data.RefValue & 0x1) == 1)
                    {
                        sVal = "1";
                    }
                    else
                    {
                        sVal = "0";
                    }
                    p_Value = sVal;
                }
                else if (p_data.RefType == 0x14)
                {
                    getUInt64Value(ref p_contItemObj, ref p_data, ref sVal);
                    p_Value = sVal;
                }
                else if (p_data.RefType == 30)
                {

                    getStringValue(ref p_contItemObj, ref p_data, ref sVal);
                    p_Value = sVal;

                }
                else if (p_data.RefType == 31)
                {
                    getUnicodeStringValue(ref p_contItemObj, ref p_data, ref sVal);
                    p_Value = sVal;
                }
                else if (p_data.RefType == 0x40)
                {
                    getSystemTimeValue(ref p_contItemObj, ref p_data, ref sVal);
                    p_Value = sVal;
                }
                else if (p_data.RefType == 72)
                {
                    getGUIDValue(ref p_contItemObj, ref p_data, ref sVal);
                    p_Value = sVal;
                }
                else if (p_data.RefType == 258)
                {
                    // Binary values come back as a byte array rather than a string, so callers
                    // must check the type of p_Value.
                    byte[] arrByte = new byte[0];
                    getBinaryValue(ref p_contItemObj, ref p_data, ref arrByte);
                    p_Value = arrByte;
                }
                else if ((p_data.RefType & 0x1000) == 0x1000)
                {
                    getMultiValue(ref p_contItemObj, ref p_data, ref sVal);
                    p_Value = sVal;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
                p_Value = string.Empty;
            }
        }

        #region ReadDataType

        /// <summary>
        /// Locates the bytes behind p_data.RefValue and records them on p_data for the typed
        /// readers, in three cases. A reference whose low four bits are all set is looked up in
        /// ListDNodesItemsData, and a found entry with data sets Data and ItemSize. Any other
        /// nonzero reference is split into page and record and sets PageNo, BeginOffset and
        /// ItemSize without copying bytes. Zero sets Data to null. Errors are logged and swallowed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void readRefValuefull(ref MessageItem p_contItemObj, ref MessageItem.listdata p_data)
        {
            try
            {
                if ((p_data.RefValue & 0xf) == 0xf)
                {
                    MessageItem.ListDNodeItem oData1 = new MessageItem.ListDNodeItem();
                    // A null dictionary or a missing key leaves p_data unchanged, so Data keeps
                    // any earlier value.
                    if (p_contItemObj.ListDNodesItemsData != null && p_contItemObj.ListDNodesItemsData.TryGetValue(p_data.RefValue, out oData1))
                    {
                        p_data.ItemSize = 0;
                        if (oData1.RawData != null)
                        {
                            p_data.ItemSize = oData1.RawData.Length;
                            p_data.Data = oData1.RawData;
                        }
                    }
                }
                else if (p_data.RefValue != 0)
                {
                    Int32 iValue1 = -1;
                    Int32 iValue2 = -1;
                    Int32 iBegin = 0;
                    Int32 iNext = 0;

                    // Example: if the record's index entry is 40 and the next one is 56,
                    // BeginOffset becomes 40 and ItemSize 16. A page's last record gives ItemSize
                    // 0.
                    readRefValue(p_data.RefValue, ref iValue1, ref iValue2);
                    if (iValue1 >= 0 && iValue1 < p_contItemObj.PDataPages.Count)
                    {
                        if (iValue2 >= 0 && iValue2 < ((MessageItem.PageData)p_contItemObj.PDataPages[iValue1]).IndexArray.Count)
                        {
                            iBegin = (Int32)(((MessageItem.PageData)p_contItemObj.PDataPages[iValue1]).IndexArray[iValue2]);
                            iNext = iBegin;
                            if (iValue2 + 1 < ((MessageItem.PageData)p_contItemObj.PDataPages[iValue1]).IndexArray.Count)
                            {
                                iNext = (Int32)(((MessageItem.PageData)p_contItemObj.PDataPages[iValue1]).IndexArray[iValue2 + 1]);
                            }
                        }
                        // PageNo is set only when the page index is in range. BeginOffset and
                        // ItemSize are set either way, both 0 when the record was not found.
                        p_data.PageNo = (Int16)iValue1;
                    }
                    p_data.BeginOffset = iBegin;
                    if (iNext > iBegin)
                    {
                        p_data.ItemSize = iNext - iBegin;
                    }
                    else
                    {
                        p_data.ItemSize = 0;
                    }
                }
                else
                {
                    p_data.Data = null;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
            }
        }

        /// <summary>
        /// Decodes a 4-byte float at BeginOffset in the located page when readRefValuefull left
        /// Data null. When Data is set, or the bytes are out of bounds, the text of 0 is returned.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void getFloatSingleValue(ref MessageItem p_contItemObj, ref MessageItem.listdata p_data, ref string p_strValue)
        {
            try
            {
                Single _Value = 0;
                p_strValue = string.Empty;
                readRefValuefull(ref p_contItemObj, ref p_data);
                if (p_data.Data == null)
                {
                    if (p_data.PageNo >= 0 && p_data.PageNo < p_contItemObj.ByteArrPages.Count)
                    {
                        if (p_data.BeginOffset >= 0 && (p_data.BeginOffset + 4) < ((byte[])p_contItemObj.ByteArrPages[p_data.PageNo]).Length)
                        {
                            _Value = BitConverter.ToSingle((byte[])p_contItemObj.ByteArrPages[p_data.PageNo], (Int32)p_data.BeginOffset);

                        }
                    }
                }
                // ToString uses the current culture's number format.
                p_strValue = _Value.ToString();
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
            }
        }

        /// <summary>
        /// Follows the same steps as getFloatSingleValue, reading an 8-byte double.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void getFloatDoubleValue(ref MessageItem p_contItemObj, ref MessageItem.listdata p_data, ref string p_strValue)
        {
            try
            {
                Double _Value = 0.0;
                p_strValue = string.Empty;
                readRefValuefull(ref p_contItemObj, ref p_data);
                if (p_data.Data == null)
                {
                    if (p_data.PageNo >= 0 && p_data.PageNo < p_contItemObj.ByteArrPages.Count)
                    {
                        if (p_data.BeginOffset >= 0 && (p_data.BeginOffset + 8) < ((byte[])p_contItemObj.ByteArrPages[p_data.PageNo]).Length)
                        {
                            _Value = BitConverter.ToDouble((byte[])p_contItemObj.ByteArrPages[p_data.PageNo], (Int32)p_data.BeginOffset);

                        }
                    }
                }
                p_strValue = _Value.ToString();
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
            }
        }

        /// <summary>
        /// Reads a signed 64-bit integer the same way. p_strValue is not cleared first, so after an
        /// exception it keeps what the caller passed in.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void getInt64Value(ref MessageItem p_contItemObj, ref MessageItem.listdata p_data, ref string p_strValue)
        {
            try
            {
                long _Value = 0;
                readRefValuefull(ref p_contItemObj, ref p_data);
                if (p_data.Data == null)
                {
                    if (p_data.PageNo >= 0 && p_data.PageNo < p_contItemObj.ByteArrPages.Count)
                    {
                        if (p_data.BeginOffset >= 0 && (p_data.BeginOffset + 8) < ((byte[])p_contItemObj.ByteArrPages[p_data.PageNo]).Length)
                        {
                            _Value = BitConverter.ToInt64((byte[])p_contItemObj.ByteArrPages[p_data.PageNo], (Int32)p_data.BeginOffset);

                        }
                    }
                }
                p_strValue = _Value.ToString();
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
            }
        }

        /// <summary>
        /// Reads an 8-byte double from the page as for getFloatDoubleValue, then converts it as a
        /// date. FromOADate throws for out-of-range values; that is logged and p_strValue is left
        /// unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void getTimeAppValue(ref MessageItem p_contItemObj, ref MessageItem.listdata p_data, ref string p_strValue)
        {
            try
            {
                double _Value = 0;
                readRefValuefull(ref p_contItemObj, ref p_data);
                if (p_data.Data == null)
                {

                    if (p_data.PageNo >= 0 && p_data.PageNo < p_contItemObj.ByteArrPages.Count)
                    {
                        if (p_data.BeginOffset >= 0 && (p_data.BeginOffset + 8) < ((byte[])p_contItemObj.ByteArrPages[p_data.PageNo]).Length)
                        {
                            _Value = BitConverter.ToDouble((byte[])p_contItemObj.ByteArrPages[p_data.PageNo], (Int32)p_data.BeginOffset);

                        }
                    }
                }
                // The eight bytes are an OLE automation date. A value that was never read stays 0,
                // which gives 30 December 1899 rather than an empty string.
                DateTime dt = DateTime.FromOADate(_Value);
                // The text uses the current culture's date and time format.
                p_strValue = dt.ToString();
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
            }
        }

        /// <summary>
        /// Unsigned counterpart of getInt64Value, printing the full 0 to UInt64.MaxValue range.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void getUInt64Value(ref MessageItem p_contItemObj, ref MessageItem.listdata p_data, ref string p_strValue)
        {
            try
            {
                UInt64 _Value = 0;
                readRefValuefull(ref p_contItemObj, ref p_data);
                if (p_data.Data == null)
                {

                    if (p_data.PageNo >= 0 && p_data.PageNo < p_contItemObj.ByteArrPages.Count)
                    {
                        if (p_data.BeginOffset >= 0 && (p_data.BeginOffset + 8) < ((byte[])p_contItemObj.ByteArrPages[p_data.PageNo]).Length)
                        {
                            _Value = BitConverter.ToUInt64((byte[])p_contItemObj.ByteArrPages[p_data.PageNo], (Int32)p_data.BeginOffset);
                        }
                    }
                }
                p_strValue = _Value.ToString();
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
            }
        }

        /// <summary>
        /// Reads an 8-bit string. The bytes come from list-node Data when present; otherwise
        /// ItemSize bytes are copied from the page at BeginOffset. An unresolved value gives an
        /// empty array and so "".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void getStringValue(ref MessageItem p_contItemObj, ref MessageItem.listdata p_data, ref string p_strValue)
        {
            try
            {
                p_strValue = "";
                byte[] _arrByte = new byte[0];
                readRefValuefull(ref p_contItemObj, ref p_data);
                if (p_data.Data == null)
                {
                    if (p_data.PageNo >= 0 && p_data.PageNo < p_contItemObj.ByteArrPages.Count)
                    {
                        if (p_data.BeginOffset >= 0 && p_data.ItemSize > 0 && (p_data.BeginOffset + p_data.ItemSize) < ((byte[])p_contItemObj.ByteArrPages[p_data.PageNo]).Length)
                        {
                            _arrByte = new byte[p_data.ItemSize];
                            // The copy requires the whole value to end before the last byte of the
                            // page.
                            Array.Copy((Array)((byte[])p_contItemObj.ByteArrPages[p_data.PageNo]), (Int32)p_data.BeginOffset, _arrByte, 0, p_data.ItemSize);
                        }
                    }
                }
                else if (p_data.Data != null)
                {
                    _arrByte = (byte[])p_data.Data;
                }
                // The bytes are treated as ISO-8859-1 and re-encoded to UTF-8 before decoding, so
                // each byte becomes the character with the same code point: byte 0xE9 becomes "é".
                _arrByte = Encoding.Convert(Encoding.GetEncoding("iso-8859-1"), Encoding.UTF8, _arrByte);
                p_strValue = Encoding.UTF8.GetString(_arrByte);
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
            }
        }

        /// <summary>
        /// Reads a UTF-16 little-endian string, either from the page at BeginOffset for ItemSize
        /// bytes or from Data. Example: 10 bytes give 5 characters. Any trailing null characters in
        /// the bytes stay in the string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void getUnicodeStringValue(ref MessageItem p_contItemObj, ref MessageItem.listdata p_data, ref string p_strValue)
        {
            try
            {
                p_strValue = "";
                readRefValuefull(ref p_contItemObj, ref p_data);
                if (p_data.Data == null)
                {
                    if (p_data.PageNo >= 0 && p_data.PageNo < p_contItemObj.ByteArrPages.Count)
                    {
                        if (p_data.BeginOffset >= 0 && p_data.ItemSize > 0 && (p_data.BeginOffset + p_data.ItemSize) < ((byte[])p_contItemObj.ByteArrPages[p_data.PageNo]).Length)
                        {
                            p_strValue = Encoding.Unicode.GetString((byte[])p_contItemObj.ByteArrPages[p_data.PageNo], (Int32)p_data.BeginOffset, p_data.ItemSize);
                        }
                    }
                }
                else if (p_data.Data != null)
                {
                    // ItemSize was set together with Data in readRefValuefull, so the whole node
                    // buffer is decoded.
                    p_strValue = Encoding.Unicode.GetString((byte[])p_data.Data, 0, p_data.ItemSize);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
            }
        }

        /// <summary>
        /// Reads a 64-bit FILETIME, counted in 100-nanosecond ticks, and formats it with
        /// DateTime.FromFileTime, which converts to local time. An unread value stays 0 and gives
        /// the FILETIME epoch in local time. A negative value throws, and the exception is logged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void getSystemTimeValue(ref MessageItem p_contItemObj, ref MessageItem.listdata p_data, ref string p_strValue)
        {
            try
            {
                Int64 _Value = 0;
                readRefValuefull(ref p_contItemObj, ref p_data);
                if (p_data.Data == null)
                {

                    if (p_data.PageNo >= 0 && p_data.PageNo < p_contItemObj.ByteArrPages.Count)
                    {
                        if (p_data.BeginOffset >= 0 && (p_data.BeginOffset + 8) < ((byte[])p_contItemObj.ByteArrPages[p_data.PageNo]).Length)
                        {
                            _Value = BitConverter.ToInt64((byte[])p_contItemObj.ByteArrPages[p_data.PageNo], (Int32)p_data.BeginOffset);

                        }
                    }
                }
                DateTime dt = DateTime.FromFileTime(_Value);
                p_strValue = dt.ToString();
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
            }
        }

        /// <summary>
        /// Copies 16 bytes at BeginOffset and formats them as a GUID in the default hyphenated
        /// form. Only page-resident values are read; when Data was set by a list-node lookup the
        /// result stays "".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void getGUIDValue(ref MessageItem p_contItemObj, ref MessageItem.listdata p_data, ref string p_strValue)
        {
            try
            {
                Guid _Value;
                byte[] arrByte = new byte[16];
                p_strValue = "";
                readRefValuefull(ref p_contItemObj, ref p_data);
                if (p_data.Data == null && p_data.PageNo >= 0)
                {
                    if (p_data.PageNo < p_contItemObj.ByteArrPages.Count)
                    {
                        if (p_data.BeginOffset >= 0 && (p_data.BeginOffset + 16) < ((byte[])p_contItemObj.ByteArrPages[p_data.PageNo]).Length)
                        {
                            Array.Copy((Array)((byte[])p_contItemObj.ByteArrPages[p_data.PageNo]), (Int32)p_data.BeginOffset, arrByte, 0, 16);
                            // Guid's byte-array constructor reads the first three fields
                            // little-endian and the last eight bytes in order.
                            _Value = new Guid(arrByte);
                            p_strValue = _Value.ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
            }
        }
        #endregion
    }
}
