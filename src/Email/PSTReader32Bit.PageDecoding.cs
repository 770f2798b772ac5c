/*
 * Turns index nodes of the 32-bit reader into decoded page bytes and parses the layout of those
 * pages. getEncryptionType reads the first eight bytes at a node's file offset and picks a numeric
 * code. decryptNodePageSimple and readListArrayBlock use that code to read a block plain, through
 * compressibleDecryption or through strongDecryption, and readListArrayBlock joins listed blocks
 * into one array. decryptNodePage appends the result to a MessageItem's ByteArrPages, where
 * readPageMetaData later parses one page's header, offset table and record reference into
 * PDataPages. All readers share m_fileStream and m_BinaryReader, so each one seeks before it
 * reads, and two helpers dump the shared tables and marker lists to CSV files when a fixed debug
 * folder exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using PrinoVex.Recovery.Email;
using log4net;
using System.Runtime.CompilerServices;

namespace PrinoVex.Recovery.Email
{
    /// <summary>
    /// 32 Bit reading logic is held in this class
    /// </summary>
    public partial class PSTReader32Bit : PSTReaderManager
    {
        #region private Methods

        /// <summary>
        /// This method is responsible for reading page metadata(Header + Trailer) given the page index 
        /// </summary>
        /// <param name="p_iPageIndex">Zero Based Position of page in contacts object pages container</param>
        /// <param name="p_contItemObj">MessageItem with the container</param>
        /// <returns>true if success, otherwise false</returns>        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool readPageMetaData(int p_iPageIndex, ref MessageItem p_contItemObj)
        {
            // Parses one page already held in ByteArrPages: a ushort table offset at byte 0, a
            // ushort signature at byte 2, a 32-bit reference at byte 4, then the offset table
            // itself. Only a page whose table checks out is appended to PDataPages. Any failure
            // returns false, but fields of p_contItemObj stored before a failed 0xB5 check keep
            // their new values.
            int shCurOffset = 0;
            int shLstOffset = 0;
            int shTrailerOffset = 0;            
            int wType = 0;
            int RefValue = 0;
            
            // Page and record numbers that readRefValue splits out of a 32-bit reference.
            int MapPageNo=0, MapRecordNo=0;

            byte[] page = null;
            Stream contact_stream = null; System.IO.BinaryReader contact_arrayBinReader = null;

            try
            {
                // A negative or too large index returns false before any bytes are touched.
                if (p_iPageIndex < 0 || p_iPageIndex >= p_contItemObj.ByteArrPages.Count)
                {
                    return false;
                }

                page = (byte[])p_contItemObj.ByteArrPages[p_iPageIndex];
                contact_stream = new MemoryStream(page);
                contact_arrayBinReader = new System.IO.BinaryReader(contact_stream);

                
                // Eight bytes are needed for the three header fields read below. An empty page,
                // which decryptNodePageSimple yields on a size mismatch, stops here.
                if(page != null && page.Length < 8)
                    return false;

                MessageItem.PageData PDataObj = new MessageItem.PageData();
                // The two single bytes are read and dropped, and the stream returns to 0, so every
                // header field below is read from the page start.
                contact_stream.Seek(0x00, System.IO.SeekOrigin.Begin);
                /* byte ptype = */ contact_arrayBinReader.ReadByte();
                /* byte ptypeRepeat = */ contact_arrayBinReader.ReadByte();
                contact_stream.Seek(0x00, System.IO.SeekOrigin.Begin);

                // IndexOffset is a short, so a stored value above 0x7FFF turns negative and fails
                // the range check below.
                PDataObj.IndexOffset = (short)(contact_arrayBinReader.ReadUInt16() & 0x0000FFFF);                                
                shTrailerOffset = PDataObj.IndexOffset;

                wType = contact_arrayBinReader.ReadUInt16() & 0x0000FFFF;   // qwNextPage
                RefValue = contact_arrayBinReader.ReadInt32();  //dw

                // The count at IndexOffset must fit inside the page; for an 8192-byte page
                // IndexOffset must be below 8189.
                if (PDataObj.IndexOffset >= 0 && PDataObj.IndexOffset < page.Length - 1 - 2)
                {
                    contact_stream.Seek(PDataObj.IndexOffset, System.IO.SeekOrigin.Begin);
                    PDataObj.IndexCount = (short)(contact_arrayBinReader.ReadInt16() & 0x0000FFFF);  //cEnt
                }
                else
                {
                    return false;
                }

                PDataObj.IndexArray = new ArrayList();

                // The offset entries start four bytes after IndexOffset, past the 2-byte count and
                // two more bytes that are skipped.
                if ((PDataObj.IndexOffset + 4) < page.Length)
                {
                    contact_stream.Seek((PDataObj.IndexOffset + 4), System.IO.SeekOrigin.Begin);    //start of IndexArray
                    // With this leading 0, a record number n from readRefValue is used directly as
                    // IndexArray[n].
                    PDataObj.IndexArray.Add(0);     //vital for drilling down to messages
                }
                else
                {
                    return false;
                }

                // Reads up to IndexCount + 1 offsets, one more than the count, and stops early
                // when fewer than two bytes remain in the page.
                for (int i = 1; i < PDataObj.IndexCount + 2/* for safty */    &&
                                contact_stream.Position + 2 <= contact_stream.Length; i++)
                {
                    shCurOffset = contact_arrayBinReader.ReadInt16() & 0x0000FFFF;

                    if (i == 1)
                        shLstOffset = shCurOffset;

                    // The first offset is always kept. Later ones are kept only if positive, not
                    // past IndexOffset and not smaller than the last kept one; a rejected offset
                    // does not end the loop, but it leaves the array short and fails the count
                    // check below.
                    if ((shCurOffset > 0 && shCurOffset <= PDataObj.IndexOffset && shLstOffset <= shCurOffset)||
                        i == 1)
                    {
                        shLstOffset = shCurOffset;
                        PDataObj.IndexArray.Add(shCurOffset);
                    }
                }

                // A valid table gives the leading 0 plus IndexCount + 1 offsets; e.g. IndexCount 3
                // needs Count 5.
                if(PDataObj.IndexArray.Count != PDataObj.IndexCount + 2)
                {
                    return false;
                }

                // The last kept offset must equal IndexOffset or be one less; with IndexOffset
                // 0x1F0, a last entry of 0x1F0 or 0x1EF passes and 0x1EE fails.
                if(PDataObj.IndexOffset != (int)PDataObj.IndexArray[PDataObj.IndexArray.Count - 1] &&
                   PDataObj.IndexOffset != (int)PDataObj.IndexArray[PDataObj.IndexArray.Count - 1] + 1)
                {
                    return false;
                }

                
                // 0xBCEC is the marker getEncryptionType maps to codes 0 and 2. Here the page's
                // reference at byte 4 names a record that must start with the byte 0xB5.
                if (wType == (int)0xBCEC)
                {
                    p_contItemObj.IndexOffset = shTrailerOffset;
                    p_contItemObj.Type = wType;
                    p_contItemObj.RefValue = RefValue;

                    // The record is looked up in this page's IndexArray, while MapPageNo is only
                    // range-checked against ByteArrPages. If either number is out of range,
                    // nothing is read and b5HeaderObj keeps whatever it held before.
                    readRefValue(p_contItemObj.RefValue, ref MapPageNo, ref MapRecordNo);
                    if ((MapPageNo >= 0 && MapPageNo < p_contItemObj.ByteArrPages.Count) &&
                        (MapRecordNo >= 0 && MapRecordNo < PDataObj.IndexArray.Count))
                    {
                        contact_stream.Position = (int)PDataObj.IndexArray[MapRecordNo];

                        // The record header is four single bytes followed by a 32-bit reference.
                        p_contItemObj.b5HeaderObj.Type = contact_arrayBinReader.ReadByte();
                        p_contItemObj.b5HeaderObj.IdentifierSize = contact_arrayBinReader.ReadByte();
                        p_contItemObj.b5HeaderObj.ValueSize = contact_arrayBinReader.ReadByte();
                        p_contItemObj.b5HeaderObj.Level = contact_arrayBinReader.ReadByte();
                        p_contItemObj.b5HeaderObj.RefValue = contact_arrayBinReader.ReadInt32();
                    }

                    // Returning here leaves PDataPages without this page, but IndexOffset, Type
                    // and RefValue stay stored on the item.
                    if (p_contItemObj.b5HeaderObj.Type != (byte)181)   //0xB5
                    {
                        return false;
                    }

                    // The 0xB5 record's own reference is split again, and these are the numbers
                    // the item keeps as MapPageNo and MapRecordNo.
                    readRefValue(p_contItemObj.b5HeaderObj.RefValue, ref MapPageNo, ref MapRecordNo);
                    p_contItemObj.MapPageNo = MapPageNo;
                    p_contItemObj.MapRecordNo = MapRecordNo;
                }
                // 0x7CEC pages store the same three header fields on the item, with no 0xB5 record
                // check.
                if (wType == (int)0x7CEC)
                {
                    p_contItemObj.IndexOffset = shTrailerOffset;
                    p_contItemObj.Type = wType;
                    p_contItemObj.RefValue = RefValue;

                    MapPageNo = 0;
                    MapRecordNo = 0;
                    readRefValue(RefValue, ref MapPageNo, ref MapRecordNo);
                }

                // Each successful call appends one PageData, so calling twice for the same page
                // index adds it twice.
                p_contItemObj.PDataPages.Add(PDataObj);

                return true;
            }
            catch (Exception ex)
            {
                // Exceptions, such as a read past the end of a short page, are logged with the
                // page index and the item's FileOffset and become false.
                PSTReaderManager.m_objLogFile.Fatal("readPageMetaData : Exception reading page Metadata(PageIndex,Contact'sFileOffset)=(" +
                    p_iPageIndex.ToString() + "," + p_contItemObj.FileOffset.ToString() + "); Exception : " + ex.Message);
                return false;
            }
        }


        /// <summary>
        /// This method is responsible for decrypting the raw data given the encryption type.This calls the methods
        /// which find the encryption type and separately call for some pages which use combined page held in nearly
        /// 8190 block.So, the whole task of reading and combining data and decrypting is done in this method.
        /// </summary>
        /// <param name="p_iEncryption">Encryption Type, which has decrypt routine associated with it</param>
        /// <param name="p_IndexNodeObj">Node(in case of combined page hold in nearly 8190, this is the index leaf
        /// node of the first desired page), represnting the index to page in PST file</param>
        /// <param name="p_contItemObj">To hold the pages of message for PDF conversion</param>
        /// <returns>true if success, otherwise false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool decryptNodePage(int p_iEncryption, BTreeIndexLeafNode p_IndexNodeObj, ref MessageItem p_contItemObj)
        {
            byte[] page = null;

            try
            {
                
                // On a size mismatch decryptNodePageSimple still returns true with an empty array,
                // and that empty page is added too; readPageMetaData later rejects it for being
                // under 8 bytes.
                if (!decryptNodePageSimple(p_iEncryption, p_IndexNodeObj, ref page))
                    return false;
                    
                // Pages are appended in call order, and readPageMetaData addresses them by that
                // position.
                p_contItemObj.ByteArrPages.Add(page);

                return true;
            }
            catch (Exception e)
            {
                // Any exception is logged with the node's file offset and turned into false, with
                // nothing added.
                m_objLogFile.Fatal("decryptNodePage : Exception reading page and decrypting it(offset)=" + p_IndexNodeObj.Offset.ToString()
                    + "; Exception : " + e.Message);
                return false;
            }
        }


        /// <summary>
        /// Reads a list block at p_IndexNodeObj.Offset whose entries are ids of other blocks,
        /// resolves each id through m_uniqueIndexDictList and returns in p_page the decoded blocks
        /// joined in list order. Level 2 entries are lists themselves and are handled by recursion;
        /// other levels are decoded directly. A missing id, an unsupported code or a failed child
        /// gives false, and p_page is assigned only on success.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool readListArrayBlock(int p_iEncryption, BTreeIndexLeafNode p_IndexNodeObj, ref MessageItem p_contItemObj, ref byte[] p_page)
        {
            BTreeIndexLeafNode BTLeafNodeObj;
            ArrayList arrFoundIndexNodes = null;
            int dwRecordCount;
            long llIndexBID;

            int iCtr;

            try
            {
                m_fileStream.Seek(p_IndexNodeObj.Offset, System.IO.SeekOrigin.Begin);
                // A little-endian Int16 puts byte 0 in the low half and byte 1 in the high half,
                // so shifting by 8 keeps the level byte.
                int iLevel = (m_BinaryReader.ReadInt16() >> 8) & 0xFF;
                // List block header: the type byte and the level byte, a ushort entry count, then
                // 4 more bytes skipped. After that come the entry count's 4-byte ids.
                dwRecordCount = m_BinaryReader.ReadInt16() & 0xFFFF;                
                /* int shListId = */ m_BinaryReader.ReadInt32();

                // DescIDNodes on the item is replaced by an empty list on every call, recursive
                // ones included.
                p_contItemObj.DescIDNodes = new ArrayList();
                arrFoundIndexNodes = new ArrayList();
                                
                // The loop also stops once four bytes no longer remain before the end of the file.
                for (iCtr = 0; iCtr < dwRecordCount && m_fileStream.Position + 4 < m_fileStream.Length; iCtr++)
                {
                    llIndexBID = 0x00;
                    BTLeafNodeObj = new BTreeIndexLeafNode();
                    // Ids are read as 32-bit values and widened to long to match the dictionary's
                    // keys.
                    llIndexBID = m_BinaryReader.ReadInt32();  //LID                    

                    //search for the node which has the given BID
                    if (llIndexBID <= 0x00 || !m_uniqueIndexDictList.TryGetValue(llIndexBID, out BTLeafNodeObj))
                    {
                        // The first zero, negative or unknown id ends the search, leaving fewer
                        // nodes than the count, which fails the check below.
                        break;
                    }
                    else
                    {
                        arrFoundIndexNodes.Add(BTLeafNodeObj);
                    }
                }

                //return false, if the found nodes are less than the expected
                if (arrFoundIndexNodes != null && arrFoundIndexNodes.Count != dwRecordCount)
                    return false;

                // Lists accept only codes 0, 1 and 2, so the 8, 9 and 10 variants that
                // decryptNodePageSimple handles are refused here.
                if (p_iEncryption != 1 && p_iEncryption != 2 && p_iEncryption != 0)
                {
                    return false;
                }

                // A count of 0 also gets here and yields an empty p_page with true.
                if (dwRecordCount == arrFoundIndexNodes.Count)
                {
                    //decrypt all nodes into save
                    ArrayList saveArr = new ArrayList();
                    int saveArrLength = 0;
                    // byteArr is passed by ref to each child call, which sets it to that child's
                    // output before it is added to saveArr.
                    byte[] byteArr = new byte[0];

                    foreach (BTreeIndexLeafNode tNode in arrFoundIndexNodes)
                    {
                        // A block that fails to decode fails the whole list, as a joined page
                        // without it would put the later blocks at wrong offsets. An empty page
                        // from a size mismatch adds nothing.
                        // An XXBLOCK (level 2) lists XBLOCKs, each joined from its own blocks.
                        if (iLevel == 2 ? readListArrayBlock(p_iEncryption, tNode, ref p_contItemObj, ref byteArr) :
                            decryptNodePageSimple(p_iEncryption, tNode, ref byteArr))
                        {
                            saveArr.Add(byteArr);
                            saveArrLength += byteArr.Length;
                        }
                        else
                        {
                            return false;
                        }
                    }

                    //copy saveArr into p_page.
                    p_page = new byte[saveArrLength];
                    // Blocks are copied back to back; e.g. decoded sizes 8176 and 100 give an
                    // 8276-byte page with the second block starting at offset 8176.
                    int iOff = 0x00;
                    for (int ictr = 0; ictr < saveArr.Count; ictr++)
                    {
                        Array.Copy((byte[])saveArr[ictr], 0, p_page, iOff, ((byte[])saveArr[ictr]).Length);
                        iOff += ((byte[])saveArr[ictr]).Length;
                    }

                    return true;
                }
            }
            catch (Exception e)
            {
                // Errors are logged with their stack trace and give false.
                m_objLogFile.Fatal(e.Message);
                m_objLogFile.Fatal(e.StackTrace);
                return false;
            }

            return false;
        }

        /// <summary>
        /// Reads the single block at p_IndexNodeObj.Offset with p_IndexNodeObj.Size bytes and
        /// decodes it by code: 0 and 8 plain, 1 and 9 through compressibleDecryption, 2 and 10
        /// through strongDecryption. Each pair takes the same branch. Any other code, including 3,
        /// 4 and 7 from getEncryptionType, returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool decryptNodePageSimple(int p_iEncryption, BTreeIndexLeafNode p_IndexNodeObj, ref byte[] p_page)
        {
            Stream contact_stream = null; System.IO.BinaryReader contact_arrayBinReader = null;
            
            // p_page starts as null, so a refused code leaves it null along with the false result.
            p_page = null;
            
            try
            {
                if (p_iEncryption != 0 &&
                    p_iEncryption != 1 &&
                    p_iEncryption != 2 &&
                    p_iEncryption != 8 &&
                    p_iEncryption != 9 &&
                    p_iEncryption != 10)
                {
                    return false;
                }
                                
                // strongDecryption reads from the shared m_BinaryReader at its current position,
                // so the stream is placed at the block before any branch runs.
                m_fileStream.Position = p_IndexNodeObj.Offset;


                if (p_iEncryption == 0 ||
                    p_iEncryption == 8)
                {
                    // ReadBytes returns fewer bytes near the end of the file; the length check
                    // then swaps in an empty array while the method still returns true.
                    p_page = m_BinaryReader.ReadBytes((int)p_IndexNodeObj.Size);
                    
                    if (p_page == null || p_page.Length != p_IndexNodeObj.Size)
                    {
                        p_page = new byte[0];
                    }
                }
                else if (p_iEncryption == 1 ||
                    p_iEncryption == 9)
                {
                    // compressibleDecryption is given only the size, not the offset, and the
                    // stream position was set above.
                    if (!compressibleDecryption(p_IndexNodeObj.Size, out p_page, out contact_stream, out contact_arrayBinReader))
                        return false;

                    if (p_page == null || p_page.Length != p_IndexNodeObj.Size)
                    {
                        p_page = new byte[0];
                    }                    
                }
                else if (p_iEncryption == 2 ||
                    p_iEncryption == 10)
                {
                    // strongDecryption fails for sizes outside 1 to 8192.
                    if (!strongDecryption(p_IndexNodeObj, out p_page, out contact_stream,out contact_arrayBinReader))
                    {
                        return false;
                    }

                    if (p_page == null || p_page.Length != p_IndexNodeObj.Size)
                    {
                        p_page = new byte[0];
                    }                    
                }

                // True means only that the code was known and no exception occurred; the page may
                // still be empty.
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
        /// This method is responsible for reading the data given the buffer size, and if the decryption is required then also do the
        /// decryption of the page(data). This is based upon the p_iEncryption value
        /// </summary>
        /// <param name="p_IndexNodeObj">Node, representing the index to page in PST file</param>
        /// <param name="p_byteBuffer">Out parameter, to get the page's content(data)</param>
        /// <param name="p_strm">Out parameter Stream object</param>
        /// <param name="p_arrayBinReader">Out parameter BinaryReader</param>
        /// <returns>true if in page type of strong decryption and decryption success, otherwise false or true(if decryption is
        /// required) to read data </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool strongDecryption(BTreeIndexLeafNode p_IndexNodeObj, out byte[] p_byteBuffer, out System.IO.Stream p_strm, out System.IO.BinaryReader p_arrayBinReader)
        {
            uint uiCryptCounter;
            int iCurIndex = 0; 
            byte bCode;
            int iPageReadableSize = p_IndexNodeObj.Size;

            try
            {
                // The starting key mixes the block id's low 32 bits with their own upper half;
                // e.g. id 0x00012345 gives 0x00012345 ^ 0x00000001 = 0x00012344.
                uiCryptCounter = (uint)p_IndexNodeObj.Id;
                uiCryptCounter ^= uiCryptCounter >> 16;

                // A block with no size or more than 8192 bytes is rejected with all three outputs
                // set to null. If the file ends early, ReadBytes returns a shorter array, the loop
                // indexes past it, and the catch returns false.
                if(iPageReadableSize > 0 && iPageReadableSize <= 8192)
                    p_byteBuffer = m_BinaryReader.ReadBytes(iPageReadableSize);
                else
                {
                    p_byteBuffer = null;
                    p_strm = null;
                    p_arrayBinReader = null;
                    return false;
                }

                // Decrementing before the test runs the body exactly once per byte of the original
                // size.
                while ((iPageReadableSize = iPageReadableSize - 1) >= 0)
                {
                    // Each byte goes through three lookups in m_mpbbCrypt, indexed as three
                    // 256-entry tables at offsets 0, 0x100 and 0x200. Around them the key's low
                    // byte and its second byte are added and subtracted.
                    bCode = p_byteBuffer[iCurIndex];

                    bCode = (byte)(bCode + (byte)uiCryptCounter);
                    bCode = PSTReaderManager.m_mpbbCrypt[bCode];

                    // uiCryptCounter >> 8 still carries the higher bits, but the byte cast keeps
                    // only bits 8 to 15 of the key.
                    bCode = (byte)(bCode + (uiCryptCounter >> 8));
                    bCode = PSTReaderManager.m_mpbbCrypt[bCode + 0x100];// 256
                    bCode = (byte)(bCode - (uiCryptCounter >> 8));
                    
                    bCode = PSTReaderManager.m_mpbbCrypt[bCode + 0x200];// 512
                    bCode = (byte)(bCode - (byte)uiCryptCounter);

                    p_byteBuffer[iCurIndex++] = bCode;
                    // The key grows by one per byte, so byte n uses the starting key plus n; with
                    // key 0x00012344, byte 0 uses 0x44 and 0x23 and byte 1 uses 0x45 and 0x23.
                    ++uiCryptCounter;
                }

                // The caller gets a reader over the decoded bytes, and the shared file reader now
                // sits Size bytes past where it started.
                p_strm = new MemoryStream(p_byteBuffer);
                p_arrayBinReader = new System.IO.BinaryReader(p_strm); 

                return true;
            }
            catch (Exception e)
            {
                m_objLogFile.Fatal(e.Message);
                m_objLogFile.Fatal(e.StackTrace);
                p_byteBuffer = null;
                p_strm = null;
                p_arrayBinReader = null;
                return false;
            }
        }

        /// <summary>
        /// This method is responsible for finding the type of encryption based upon the determined pigeon hole principle so far,
        /// which is fixed to read two bytes at starting of page and result of such reads map to the types of encryptions
        /// </summary>
        /// <param name="p_iEncryption">Out parameter, for encryption type to get it filled with proper value</param>
        /// <param name="p_IndexNodeObj">Node, representing the index to page in PST file</param>
        /// <returns>true for success, otherwise false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool getEncryptionType(ref int p_iEncryption, ref BTreeIndexLeafNode p_IndexNodeObj)
        {
            int wPageType = 0;
            int Rep_wPageType = 0;
            int dwIndexOffset = 0;

            bool bFoundType = false;
            BTreeIndexLeafNode tempNodeObj;
            Stream contact_stream = null; System.IO.BinaryReader contact_arrayBinReader = null;
            byte[] byteArr = null;

            try
            {
                // Reads the block's first eight bytes at the node's offset: a ushort at 0, a
                // ushort at 2 and an int32 at 4.
                m_fileStream.Seek(p_IndexNodeObj.Offset, System.IO.SeekOrigin.Begin);
                /* byte ptype = */ m_BinaryReader.ReadByte();
                /* byte ptyperepeat = */ m_BinaryReader.ReadByte();
                // The two single-byte reads are dropped and the stream returns to the block start,
                // so all three fields below come from offset 0.
                m_fileStream.Seek(p_IndexNodeObj.Offset, System.IO.SeekOrigin.Begin);

                wPageType = m_BinaryReader.ReadUInt16() & 0x0000FFFF;
                Rep_wPageType = m_BinaryReader.ReadUInt16() & 0x0000FFFF;
                dwIndexOffset = m_BinaryReader.ReadInt32();

                // The 0x0201 and 0x0101 checks run before the marker checks. A block that matches
                // one of them is given code 4 or 3 even if its second ushort also equals a marker
                // value. An XBLOCK (0x0101) holds any value longer than the 8180 data bytes of one
                // block.
                if (wPageType == (int)0x0201 &&
                    dwIndexOffset > 8351780 &&
                    dwIndexOffset <= 4292814920L &&
                    Rep_wPageType > 0 && Rep_wPageType <= 514)
                {
                    // For code 4 the total in dwIndexOffset must exceed what one level-1 list can
                    // hold, 8351780 = 1021 × 8180, up to 514 × 8351780 = 4292814920, with 1 to 514
                    // entries in the second ushort.
                    p_iEncryption = 4;
                    bFoundType = true;
                }
                else if (wPageType == (int)0x0101 &&
                         dwIndexOffset > 8180 &&
                         dwIndexOffset <= 8351780 &&
                         Rep_wPageType > 0 && Rep_wPageType <= 1021)
                {
                    // For code 3 the total must exceed one block's 8180 bytes and stay within 1021
                    // × 8180, with 1 to 1021 entries; e.g. a total of 20000 with 3 entries passes.
                    p_iEncryption = 3;
                    bFoundType = true;
                }
                else if (Rep_wPageType == (int)0xBCEC)
                {
                    // Plain blocks with 0xBCEC or 0x7CEC in the second ushort get codes 0 or 8,
                    // and decryptNodePageSimple reads both unchanged.
                    p_iEncryption = 0;
                    bFoundType = true;
                }
                else if (Rep_wPageType == (int)0x93FF)
                {
                    // 0x93FF and 0x1CFF give codes 1 and 9, which decryptNodePageSimple sends
                    // through compressibleDecryption.
                    p_iEncryption = 1;
                    bFoundType = true;
                }
                else if (Rep_wPageType == (int)0x7CEC)
                {
                    p_iEncryption = 8;
                    bFoundType = true;
                }
                else if (Rep_wPageType == (int)0x1CFF)
                {
                    p_iEncryption = 9;
                    bFoundType = true;
                }

                // No plain marker matched, so the first bytes are decoded with strongDecryption to
                // look for the same markers.
                if (!bFoundType)
                {
                    tempNodeObj = new BTreeIndexLeafNode();
                    tempNodeObj.Id = p_IndexNodeObj.Id;
                    tempNodeObj.Offset = p_IndexNodeObj.Offset;
                    // At most four bytes are decoded. The key depends only on the id and the byte
                    // position, so they match the first four bytes of a full decode.
                    tempNodeObj.Size = p_IndexNodeObj.Size > 4 ? (short)4 : p_IndexNodeObj.Size;

                    // The header reads above moved the shared reader eight bytes on, so it goes
                    // back to the block start before strongDecryption reads.
                    m_fileStream.Seek(p_IndexNodeObj.Offset, System.IO.SeekOrigin.Begin);

                    // A size of 1 to 3 gives a buffer too short for byteArr[2] or byteArr[3]; the
                    // exception is caught and the method returns false. A size of 0 or less fails
                    // inside strongDecryption.
                    if (strongDecryption(tempNodeObj, out byteArr, out contact_stream, out contact_arrayBinReader))
                    {
                        // After decoding, bytes 2 and 3 are compared with the 0xBCEC and 0x7CEC
                        // values, stored low byte first, that the plain checks above read as a ushort.
                        if (byteArr[2] == 0xEC && byteArr[3] == 0xBC)
                        {
                            p_iEncryption = 2;
                            bFoundType = true;
                        }
                        else if (byteArr[2] == 0xEC && byteArr[3] == 0x7C)
                        {
                            p_iEncryption = 10;
                            bFoundType = true;
                        }
                        else
                        {
                            // Any other decoded block gets code 7 with true, so true does not mean
                            // a known type; decryptNodePageSimple refuses code 7.
                            p_iEncryption = 7;
                            bFoundType = true;
                        }
                    }
                }

                // On false, p_iEncryption keeps the value it came in with.
                return bFoundType;
            }
            catch (Exception e)
            {
                m_objLogFile.Fatal(e.Message);
                m_objLogFile.Fatal(e.StackTrace);
                return bFoundType;
            }
        }
        
        /// <summary>
        /// This method is responsible for reporting to the debug directory, debug files if they are present
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void printNodeDetails()
        {
            // Nothing is written unless this folder already exists; the CSV files inside it are
            // created or overwritten.
            string Debug_Path = "c:\\Prinovex-Debug-Point-AddressBook";
            if (System.IO.Directory.Exists(Debug_Path))
            {
                // Each file has its own try block, so a failure on one still lets the others be
                // written; errors are dropped without logging.
                try
			    {
    			    System.IO.FileInfo fileObj = new System.IO.FileInfo(Debug_Path + "\\Unique Index Nodes.csv");
                    System.IO.StreamWriter output = fileObj.CreateText();
                    output.WriteLine("btree_Index_leaf_node");
                    output.WriteLine("Unique Node No,offset,size");
                    
                    // For each entry, a line with the key alone comes before its data row, and
                    // each child node gets a row under the parent's key.
                    foreach(KeyValuePair<long,BTreeIndexLeafNode> TemPair in m_uniqueIndexDictList)
                    {
                        output.WriteLine("{0}", TemPair.Key);
                        output.WriteLine("{0},{1},{2}", TemPair.Key, TemPair.Value.Offset,TemPair.Value.Size);

                        if(TemPair.Value.ChildNodes != null)
                        {
                            foreach(BTreeIndexLeafNode tempIndNdObj in TemPair.Value.ChildNodes)
                            {
                                output.WriteLine("{0},{1},{2}", TemPair.Key, tempIndNdObj.Offset, tempIndNdObj.Size);
                            }
                        }
                    }

    			    output.Close();
    			    output = null; fileObj = null;
			    }
			    catch(Exception e)
			    {				
			    }

                try
                {
                    System.IO.FileInfo fileObj = new System.IO.FileInfo(Debug_Path + "\\Unique desc Nodes.csv");
                    System.IO.StreamWriter output = fileObj.CreateText();
                    output.WriteLine("btree_desc_leaf_node");
                    output.WriteLine("Unique Node No,desc_id,list_id,parent_id");
                    
                    // Description nodes follow the same layout, with DescID, ListID and ParentID
                    // as columns.
                    foreach (KeyValuePair<long, BTreeDescLeafNode> TemPair in m_uniqueDescDictList)
                    {
                        output.WriteLine("{0}", TemPair.Key);
                        output.WriteLine("{0},{1},{2},{3}", TemPair.Key, TemPair.Value.DescID, TemPair.Value.ListID, TemPair.Value.ParentID);

                        if (TemPair.Value.ChildNodes != null)
                        {
                            foreach (BTreeDescLeafNode tempDescNdObj in TemPair.Value.ChildNodes)
                            {
                                output.WriteLine("{0},{1},{2},{3}", TemPair.Key, tempDescNdObj.DescID, tempDescNdObj.ListID, tempDescNdObj.ParentID);
                            }
                        }
                    }

                    output.Close();
                    output = null; fileObj = null;
                }
                catch (Exception e)
                {
                }

                try
                {
                    System.IO.FileInfo fileObj = new System.IO.FileInfo(Debug_Path + "\\Generic Items list.csv");
                    System.IO.StreamWriter output = fileObj.CreateText();
                    output.WriteLine("ID,file offset,ItemType,Size,No of Childs");

                    foreach (KeyValuePair<long, GenericItem> TemPair in m_genericItemsDictList)
                    {
                        output.WriteLine("{0}", TemPair.Key);
                        // The child count column is 0 when ChildNodes is null, and child rows
                        // always write 0 there.
                        output.WriteLine("{0},{1},{2},{3},{4}", TemPair.Value.Id, TemPair.Value.FileOffset, TemPair.Value.itemType, TemPair.Value.size,TemPair.Value.ChildNodes != null ? TemPair.Value.ChildNodes.Count : 0);

                        if (TemPair.Value.ChildNodes != null)
                        {
                            foreach (GenericItem tempDescNdObj in TemPair.Value.ChildNodes)
                            {
                                output.WriteLine("{0},{1},{2},{3},{4}", tempDescNdObj.Id, tempDescNdObj.FileOffset, tempDescNdObj.itemType, tempDescNdObj.size, 0);
                            }
                        }
                    }

                    output.Close();
                    output = null; fileObj = null;
                }
                catch (Exception e)
                {
                }
            }
        }

        /// <summary>
        /// Writes each marker offset list to its own one-column CSV file in the Markers subfolder
        /// of the debug folder, and only when that subfolder exists. As in printNodeDetails, each
        /// file has a separate try block and errors are dropped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void printVerifiedMarkerDetails()
        {
            string Debug_Path_Sub = "c:\\Prinovex-Debug-Point-AddressBook\\Markers";
            if (System.IO.Directory.Exists(Debug_Path_Sub))
            {
                try
			    {
    			    System.IO.FileInfo fileObj = new System.IO.FileInfo(Debug_Path_Sub+ "\\Verified_m_arrIndexMarkLst.csv");
                    System.IO.StreamWriter output = fileObj.CreateText();
                    output.WriteLine("offset");
                    // One offset per line follows the header, in list order.
                    foreach (long readMark in m_arrIndexMarkLst)
                    {
                        output.WriteLine("{0}", readMark);
                    }
                    
    			    output.Close();
    			    output = null; fileObj = null;
			    }
			    catch(Exception e)
			    {				
			    }

                try
                {
                    System.IO.FileInfo fileObj = new System.IO.FileInfo(Debug_Path_Sub + "\\Verified_m_arrDescMarkLst.csv");
                    System.IO.StreamWriter output = fileObj.CreateText();
                    output.WriteLine("offset");
                    foreach (long readMark in m_arrDescMarkLst)
                    {
                        output.WriteLine("{0}", readMark);
                    }

                    output.Close();
                    output = null; fileObj = null;
                }
                catch (Exception e)
                {
                }

                try
                {
                    System.IO.FileInfo fileObj = new System.IO.FileInfo(Debug_Path_Sub + "\\Verified_m_arrAMapMarkLst.csv");
                    System.IO.StreamWriter output = fileObj.CreateText();
                    output.WriteLine("offset");
                    foreach (long readMark in m_arrAMapMarkLst)
                    {
                        output.WriteLine("{0}", readMark);
                    }

                    output.Close();
                    output = null; fileObj = null;
                }
                catch (Exception e)
                {
                }

                try
                {
                    System.IO.FileInfo fileObj = new System.IO.FileInfo(Debug_Path_Sub + "\\Verified_m_arrPMapMarkLst.csv");
                    System.IO.StreamWriter output = fileObj.CreateText();
                    output.WriteLine("offset");
                    foreach (long readMark in m_arrPMapMarkLst)
                    {
                        output.WriteLine("{0}", readMark);
                    }

                    output.Close();
                    output = null; fileObj = null;
                }
                catch (Exception e)
                {
                }

                try
                {
                    System.IO.FileInfo fileObj = new System.IO.FileInfo(Debug_Path_Sub + "\\Verified_m_arrBCTabNormalMarkLst.csv");
                    System.IO.StreamWriter output = fileObj.CreateText();
                    output.WriteLine("offset");
                    foreach (long readMark in m_arrBCTabNormalMarkLst)
                    {
                        output.WriteLine("{0}", readMark);
                    }

                    output.Close();
                    output = null; fileObj = null;
                }
                catch (Exception e)
                {
                }

                try
                {
                    System.IO.FileInfo fileObj = new System.IO.FileInfo(Debug_Path_Sub + "\\Verified_m_arrBCTabCompMarkLst.csv");
                    System.IO.StreamWriter output = fileObj.CreateText();
                    output.WriteLine("offset");
                    foreach (long readMark in m_arrBCTabCompMarkLst)
                    {
                        output.WriteLine("{0}", readMark);
                    }

                    output.Close();
                    output = null; fileObj = null;
                }
                catch (Exception e)
                {
                }

                try
                {
                    System.IO.FileInfo fileObj = new System.IO.FileInfo(Debug_Path_Sub + "\\Verified_m_arrBCTabHighMarkLst.csv");
                    System.IO.StreamWriter output = fileObj.CreateText();
                    output.WriteLine("offset");
                    foreach (long readMark in m_arrBCTabHighMarkLst)
                    {
                        output.WriteLine("{0}", readMark);
                    }

                    output.Close();
                    output = null; fileObj = null;
                }
                catch (Exception e)
                {
                }

                try
                {
                    System.IO.FileInfo fileObj = new System.IO.FileInfo(Debug_Path_Sub + "\\Verified_m_arr7CTabNormalMarkLst.csv");
                    System.IO.StreamWriter output = fileObj.CreateText();
                    output.WriteLine("offset");
                    foreach (long readMark in m_arr7CTabNormalMarkLst)
                    {
                        output.WriteLine("{0}", readMark);
                    }

                    output.Close();
                    output = null; fileObj = null;
                }
                catch (Exception e)
                {
                }

                try
                {
                    System.IO.FileInfo fileObj = new System.IO.FileInfo(Debug_Path_Sub + "\\Verified_m_arr7CTabCompMarkLst.csv");
                    System.IO.StreamWriter output = fileObj.CreateText();
                    output.WriteLine("offset");
                    foreach (long readMark in m_arr7CTabCompMarkLst)
                    {
                        output.WriteLine("{0}", readMark);
                    }

                    output.Close();
                    output = null; fileObj = null;
                }
                catch (Exception e)
                {
                }

                try
                {
                    System.IO.FileInfo fileObj = new System.IO.FileInfo(Debug_Path_Sub + "\\Verified_m_arr7CTabHighMarkLst.csv");
                    System.IO.StreamWriter output = fileObj.CreateText();
                    output.WriteLine("offset");
                    foreach (long readMark in m_arr7CTabHighMarkLst)
                    {
                        output.WriteLine("{0}", readMark);
                    }

                    output.Close();
                    output = null; fileObj = null;
                }
                catch (Exception e)
                {
                }

                try
                {
                    // The XBlock and XXBlock lists use the same one-column layout as the table
                    // marker lists above.
                    System.IO.FileInfo fileObj = new System.IO.FileInfo(Debug_Path_Sub + "\\Verified_m_arrXBlockMarkLst.csv");
                    System.IO.StreamWriter output = fileObj.CreateText();
                    output.WriteLine("offset");
                    foreach (long readMark in m_arrXBlockMarkLst)
                    {
                        output.WriteLine("{0}", readMark);
                    }

                    output.Close();
                    output = null; fileObj = null;
                }
                catch (Exception e)
                {
                }

                try
                {
                    System.IO.FileInfo fileObj = new System.IO.FileInfo(Debug_Path_Sub + "\\Verified_m_arrXXBlockMarkLst.csv");
                    System.IO.StreamWriter output = fileObj.CreateText();
                    output.WriteLine("offset");
                    foreach (long readMark in m_arrXXBlockMarkLst)
                    {
                        output.WriteLine("{0}", readMark);
                    }

                    output.Close();
                    output = null; fileObj = null;
                }
                catch (Exception e)
                {
                }

                try
                {
                    System.IO.FileInfo fileObj = new System.IO.FileInfo(Debug_Path_Sub + "\\Verified_m_arrSLBlockMarkLst.csv");
                    System.IO.StreamWriter output = fileObj.CreateText();
                    output.WriteLine("offset");
                    foreach (long readMark in m_arrSLBlockMarkLst)
                    {
                        output.WriteLine("{0}", readMark);
                    }

                    output.Close();
                    output = null; fileObj = null;
                }
                catch (Exception e)
                {
                }

                try
                {
                    // The last list is written the same way; a failure here affects only this
                    // file.
                    System.IO.FileInfo fileObj = new System.IO.FileInfo(Debug_Path_Sub + "\\Verified_m_arrSIBlockMarkLst.csv");
                    System.IO.StreamWriter output = fileObj.CreateText();
                    output.WriteLine("offset");
                    foreach (long readMark in m_arrSIBlockMarkLst)
                    {
                        output.WriteLine("{0}", readMark);
                    }

                    output.Close();
                    output = null; fileObj = null;
                }
                catch (Exception e)
                {
                }
            }
        }
       #endregion
    }
}
