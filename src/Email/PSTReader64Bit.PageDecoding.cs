/*
 * Decodes raw blocks of a PST file into byte pages and checks the layout of those pages.
 * getEncryptionType reads a block's 8-byte header and classifies it by its signature word; if no
 * signature matches, it strongly decrypts the first four bytes and checks again.
 * decryptNodePageSimple seeks m_fileStream to a block and returns its bytes as stored, through
 * compressibleDecryption, or through strongDecryption's keyed table transform. decryptNodePage and
 * readListArrayBlock build on it: the first adds one page to a MessageItem, the second returns one
 * page joined from the blocks an array block lists. readPageMetaData then checks a stored page's
 * index of row offsets and, for 0xBCEC pages, follows its header reference into the item's map
 * page and record. All reads share m_fileStream and m_BinaryReader, so each step seeks before
 * reading, and printNodeDetails dumps the node dictionaries to CSV files when a debug folder
 * exists.
 */
using System;
using System.Collections.Generic;
using PrinoVex.Recovery.Email;
using System.IO;
using System.Windows.Forms;
using System.Collections;
using System.Runtime.CompilerServices;


namespace PrinoVex.Recovery.Email
{
    #region class PSTReader64Bit

    public partial class PSTReader64Bit : PSTReaderManager
    {
        #region methods

        #region private methods

        /// <summary>
        /// Checks page p_iPageIndex of p_contItemObj.ByteArrPages and, on success, appends its
        /// parsed index as a PageData to PDataPages; any rejection returns false and appends
        /// nothing for that page. The page opens with a ushort offset to its index, a ushort type
        /// word and an Int32 reference value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool readPageMetaData(
            int p_iPageIndex,
            ref MessageItem p_contItemObj)
        {
            // iRetCount and iRowOfRefValue hold index entries during the scan, and are later
            // reused as the page and row outputs of readRefValue.
            int iRetCount = 0; int iCurRowId = 0;
            int iRow = 0; int iType = 0; int iRefValue = 0;
            int iEncryptedType = 0; int iRowOfRefValue = 0;
            byte[] byteArrPaddingBytes = null;
            Stream l_fileIO = null;
            BinaryReader l_arrayBinReader = null;
            
            try
            {
                // An out-of-range index returns false here instead of throwing in the cast below
                // and going through the exception log.
                if (p_iPageIndex < 0 || p_iPageIndex >= p_contItemObj.ByteArrPages.Count)
                {
                    return false;
                }
                byteArrPaddingBytes = (byte[])p_contItemObj.ByteArrPages[p_iPageIndex];

                l_fileIO = new MemoryStream(byteArrPaddingBytes);
                l_arrayBinReader = new BinaryReader(l_fileIO);

                // The header read below takes 8 bytes, so shorter pages are rejected here,
                // including the empty arrays that decryptNodePageSimple produces on a size
                // mismatch.
                if ((byteArrPaddingBytes != null) && (byteArrPaddingBytes.Length < 8))
                {
                    return false;
                }
                
                MessageItem.PageData l_PDataStructObj = new MessageItem.PageData();

                l_fileIO.Seek(0, System.IO.SeekOrigin.Begin);
                iEncryptedType = l_arrayBinReader.ReadByte();
                iEncryptedType = l_arrayBinReader.ReadByte();
                l_fileIO.Seek(0, System.IO.SeekOrigin.Begin);

                // IndexOffset is a short, so a stored value of 0x8000 or more turns negative and
                // fails the range check below.
                l_PDataStructObj.IndexOffset = (short)(l_arrayBinReader.ReadUInt16() & 0xffff);
                iCurRowId = l_PDataStructObj.IndexOffset;
                iType = l_arrayBinReader.ReadUInt16() & 0xffff;
                iRefValue = l_arrayBinReader.ReadInt32();

                // The offset must leave room for the 2-byte count read there.
                if (l_PDataStructObj.IndexOffset >= 0 && l_PDataStructObj.IndexOffset < (byteArrPaddingBytes.Length - 1 - 2))
                {
                    l_fileIO.Seek(l_PDataStructObj.IndexOffset, System.IO.SeekOrigin.Begin);
                    l_PDataStructObj.IndexCount = (short)(l_arrayBinReader.ReadInt16() & 0xffff);
                }
                else
                {
                    return false;
                }
                l_PDataStructObj.IndexArray = new System.Collections.ArrayList();
                // Stored offsets begin 4 bytes past IndexOffset, after the count and 2 more bytes
                // that are not read. A leading 0 goes in first, so the stored offsets sit at
                // positions 1 onward.
                if ((l_PDataStructObj.IndexOffset + 4) < byteArrPaddingBytes.Length)
                {
                    l_fileIO.Seek((l_PDataStructObj.IndexOffset + 4), System.IO.SeekOrigin.Begin);
                    l_PDataStructObj.IndexArray.Add(0);
                }
                else
                {
                    return false;
                }
                // Reads up to IndexCount + 1 ushort offsets and stops early if the page ends. The
                // first one is always kept. A later one is kept only if it is above zero, no more
                // than IndexOffset and not below the last kept value, so any rejected entry leaves
                // the list short.
                for (iRow = 1; iRow < l_PDataStructObj.IndexCount + 2 && l_fileIO.Position + 2 <= l_fileIO.Length; iRow++)
                {
                    iRetCount = (l_arrayBinReader.ReadInt16() & 0xffff);
                    if (iRow == 1)
                    {
                        iRowOfRefValue = iRetCount;
                    }
                    if ((iRetCount > 0) && (iRetCount <= l_PDataStructObj.IndexOffset) && iRowOfRefValue <= iRetCount)
                    {
                        iRowOfRefValue = iRetCount;
                        l_PDataStructObj.IndexArray.Add(iRetCount);
                    }
                    else if(iRow == 1)
                    {
                        iRowOfRefValue = iRetCount;
                        l_PDataStructObj.IndexArray.Add(iRetCount);
                    }
                }
                //compare the values of ib and cIndex
                if (l_PDataStructObj.IndexArray.Count != l_PDataStructObj.IndexCount + 2)
                {
                    // The list must hold every offset plus the leading 0, which is IndexCount + 2
                    // entries, and the last offset must equal IndexOffset or IndexOffset - 1.
                    // Example: IndexOffset 64, IndexCount 2 and offsets 12, 30, 64 give [0, 12,
                    // 30, 64]. That is 4 entries and ends at 64, so the page passes; a final 63
                    // would also pass.
                    return false;
                }
                else if (l_PDataStructObj.IndexOffset != (int)l_PDataStructObj.IndexArray[l_PDataStructObj.IndexArray.Count - 1] && l_PDataStructObj.IndexOffset != ((int)l_PDataStructObj.IndexArray[l_PDataStructObj.IndexArray.Count - 1] + 1))
                {
                    return false;
                }
                // For a 0xBCEC page, readRefValue turns the header reference into a page number
                // and a row. Both are bounds-checked before the row's offset in this page's
                // IndexArray is used to read an 8-byte header.
                if (iType == 0xbcec)
                {
                    p_contItemObj.IndexOffset = iCurRowId;
                    p_contItemObj.Type = iType;
                    p_contItemObj.RefValue = iRefValue;
                    iRetCount = 0;
                    iRowOfRefValue = 0;
                    readRefValue(p_contItemObj.RefValue, ref iRetCount, ref iRowOfRefValue);
                    if (iRetCount >= 0 &&
                        iRetCount < p_contItemObj.ByteArrPages.Count &&
                        iRowOfRefValue >= 0 &&
                        iRowOfRefValue < l_PDataStructObj.IndexArray.Count)
                    {
                        //get the b5 header
                        l_fileIO.Position = (int)(l_PDataStructObj.IndexArray[iRowOfRefValue]);
                        //write (BYTE) 0xB5            (7-0) [1 byte]     bType Should be B5-> b5 header
                        p_contItemObj.b5HeaderObj.Type = l_arrayBinReader.ReadByte();
                        //write (BYTE) iCSParent       (7-0) [1 byte]   iIdentifierSize 
                        p_contItemObj.b5HeaderObj.IdentifierSize = l_arrayBinReader.ReadByte();
                        //write (BYTE) m_iValueSize    (7-0) [1 byte]   iValueSize 
                        p_contItemObj.b5HeaderObj.ValueSize = l_arrayBinReader.ReadByte();
                        //write (BYTE) m_iIndexLevel   (7-0) [1 byte]   iLevel
                        p_contItemObj.b5HeaderObj.Level = l_arrayBinReader.ReadByte();
                        //write (DWORD)dwIndexOffset   (7-0) [4 byte]   dwRefValue[4] or list_id.
                        p_contItemObj.b5HeaderObj.RefValue = l_arrayBinReader.ReadInt32();
                    }
                    // Without a 0xB5 type byte the page is rejected and not added to PDataPages.
                    // If the bounds check above failed, this tests whatever b5HeaderObj already
                    // held.
                    if (p_contItemObj.b5HeaderObj.Type != 0xb5)
                        return false;
                    // The header's own reference is resolved the same way, and its page and row
                    // become MapPageNo and MapRecordNo.
                    readRefValue(p_contItemObj.b5HeaderObj.RefValue, ref iRetCount, ref iRowOfRefValue); // reading ref value

                    p_contItemObj.MapPageNo = iRetCount;
                    p_contItemObj.MapRecordNo = iRowOfRefValue;
                    // will be used for further navigation.
                    
                
                }
                // A 0x7CEC page stores the same header fields on the item but sets no map page or
                // record.
                if (iType == 0x7cec)
                {
                    p_contItemObj.IndexOffset = iCurRowId;
                    p_contItemObj.Type = iType;
                    p_contItemObj.RefValue = iRefValue;
                    iRetCount = 0;
                    iRowOfRefValue = 0;
                    readRefValue(iRefValue, ref iRetCount, ref iRowOfRefValue);

                }
                // Reached by any type word that passed the index checks, including values other
                // than the two above.
                p_contItemObj.PDataPages.Add(l_PDataStructObj);

                return true;
            }
            catch (Exception e)
            {
                // Any exception, such as a read past the end of the page, is logged and reported
                // as false.
                m_objLogFile.Fatal(e.Message);
                m_objLogFile.Fatal(e.StackTrace);
                return false;
            }		
        }

        /// <summary>
        /// Decodes one block through decryptNodePageSimple and appends it to ByteArrPages, where
        /// readPageMetaData later finds it by index. A size mismatch still counts as success and
        /// appends an empty array.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool decryptNodePage(
            int p_iEncryption,
            BTreeIndexLeafNode p_IndexNodeObj,
            ref MessageItem p_contItemObj)
        {
            try
            {
                byte[] byteArrBuffer = null;
                if (!decryptNodePageSimple(
                            p_iEncryption,
                            p_IndexNodeObj,
                            ref byteArrBuffer
                        ))
                {
                    return false;
                }

                p_contItemObj.ByteArrPages.Add(byteArrBuffer);

                byteArrBuffer = null;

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
        /// Reads an array block at p_IndexNodeObj.Offset that lists the ids of other blocks, then
        /// decodes each listed block and returns them joined in p_page. Its 8-byte header is 2
        /// skipped bytes, a ushort element count and 4 more skipped bytes, and the ids follow as
        /// Int64 values.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool readListArrayBlock( 
            int p_iEncryption, 
            BTreeIndexLeafNode p_IndexNodeObj,
            ref MessageItem p_contItemObj,
            ref byte[] p_page)
        {
            BTreeIndexLeafNode l_IndexNodeObj;
            System.Collections.ArrayList l_TempIndexNodeArrayObj = null;
            int l_iElementCount = 0;
            long l_uiUniqueNode = 0;
            int iCounter = 0;

            try
            {
                m_fileStream.Seek(p_IndexNodeObj.Offset, System.IO.SeekOrigin.Begin);
                m_BinaryReader.ReadInt16();
                l_iElementCount = (m_BinaryReader.ReadInt16() & 0xffff);
                m_BinaryReader.ReadInt32();

                // DescIDNodes is replaced with an empty list on every call, before any check can
                // fail.
                p_contItemObj.DescIDNodes = new System.Collections.ArrayList();
                l_TempIndexNodeArrayObj = new System.Collections.ArrayList();

                // All ids are collected before any block is decoded, because decryptNodePageSimple
                // moves m_fileStream to each block's offset. Reading stops at the first id that is
                // zero, negative or not in m_uniqueIndexDictList, or when fewer than 9 bytes
                // remain.
                for (iCounter = 0; iCounter < l_iElementCount && (m_fileStream.Position + 8) < m_fileStream.Length; iCounter++)
                {
                    l_uiUniqueNode = 0;
                    l_IndexNodeObj = new BTreeIndexLeafNode();
                    l_uiUniqueNode = m_BinaryReader.ReadInt64();
                    if (!(l_uiUniqueNode > 0 &&
                        m_uniqueIndexDictList.TryGetValue(l_uiUniqueNode, out l_IndexNodeObj)
                        ))
                    {
                        break;
                    }
                    l_TempIndexNodeArrayObj.Add(l_IndexNodeObj);
                }

                // A short list fails the call, so no page is built from only part of the listed
                // blocks.
                if (l_TempIndexNodeArrayObj != null && (l_TempIndexNodeArrayObj.Count != l_iElementCount))
                {
                    return false;
                }
                // Only encryption values 0, 1 and 2 are accepted here, a narrower set than
                // decryptNodePageSimple takes.
                if (p_iEncryption != 1 && p_iEncryption != 2 && p_iEncryption != 0)
                {
                    return false;
                }                    

                if (l_iElementCount == l_TempIndexNodeArrayObj.Count)
                {
                    ArrayList arrListDecrypedContainerBytes = new ArrayList();
                    int iTotalBytes = 0;
                    byte[] byteArrTempBuffer = new byte[0];
                    foreach (BTreeIndexLeafNode l_TempIndexNodeObj in l_TempIndexNodeArrayObj)
                    {
                        // A block that fails to decode fails the whole list, as a joined page
                        // without it would put the later blocks at wrong offsets. A size mismatch
                        // adds an empty array and contributes 0 bytes.
                        if (decryptNodePageSimple(
                            p_iEncryption,
                            l_TempIndexNodeObj,
                            ref byteArrTempBuffer
                            ))
                        {
                            arrListDecrypedContainerBytes.Add(byteArrTempBuffer);
                            iTotalBytes += byteArrTempBuffer.Length;
                            // stuff is decrypted perfectly.
                        }
                        else
                        {
                            return false;
                        }
                    }
                    // Example: blocks of 8176, 8176 and 100 bytes give a 16452-byte page, copied
                    // in list order at offsets 0, 8176 and 16352.
                    p_page = new byte[iTotalBytes];
                    int iDestcopyCounter = 0;
                    for (iCounter = 0; iCounter < arrListDecrypedContainerBytes.Count; iCounter++)
                    {
                        Array.Copy((byte[])arrListDecrypedContainerBytes[iCounter], 0, p_page, iDestcopyCounter, ((byte[])arrListDecrypedContainerBytes[iCounter]).Length);
                        iDestcopyCounter += ((byte[])arrListDecrypedContainerBytes[iCounter]).Length;
                    }
                    return true;
                }
            }
            catch (Exception e)
            {
                m_objLogFile.Fatal(e.Message);
                m_objLogFile.Fatal(e.StackTrace);
                return false;
            }
            return false;
        }
        /// <summary>
        /// Reads the block at p_IndexNodeObj.Offset and decodes it into p_page according to the
        /// encryption type. Returns false for a value outside 0, 1, 2, 8, 9 and 10, or when a
        /// decoder fails. A result whose length differs from the block size is replaced by an empty
        /// array but still returns true, so callers must check the length.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool decryptNodePageSimple(
            int p_iEncryption,
            BTreeIndexLeafNode p_IndexNodeObj,
            ref byte[] p_page)
        {
            Stream l_fileIO = null;
            BinaryReader l_arrayBinReader = null;
            // p_page is cleared first, so a rejected type returns false with a null page.
            p_page = null;

            try
            {
                if (p_iEncryption != 0 &&
                    p_iEncryption != 1 &&
                    p_iEncryption != 2 &&
                    p_iEncryption != 8 &&
                    p_iEncryption != 9 &&
                    p_iEncryption != 10)// invalid page
                {
                    return false;
                }

                // Every branch reads from the shared stream at its current position, so the
                // position is set once here for all of them.
                m_fileStream.Position = p_IndexNodeObj.Offset;

                if (p_iEncryption == PSTEncryptionType.PST_NO_ENCRYPT || p_iEncryption == PSTEncryptionType.PST_NO_ENCRYPT_2)
                {
                    p_page = m_BinaryReader.ReadBytes((int)p_IndexNodeObj.Size);
                    if (p_page == null || p_page.Length != p_IndexNodeObj.Size)
                    {
                        p_page = new byte[0];
                    }
                }
                else if (p_iEncryption == PSTEncryptionType.PST_COMPRESSIBLE_ENCRYPT || p_iEncryption == PSTEncryptionType.PST_COMPRESSIBLE_ENCRYPT_2)
                {
                    // compressibleDecryption is given only the size, so it depends on the position
                    // set above. The stream and reader it returns are not used here.
                    if (!compressibleDecryption(p_IndexNodeObj.Size, out p_page, out l_fileIO, out l_arrayBinReader))
                    {
                        return false;
                    }
                    if (p_page == null || p_page.Length != p_IndexNodeObj.Size)
                    {
                        p_page = new byte[0];
                    }
                }
                else if (p_iEncryption == PSTEncryptionType.PST_STRONG_ENCRYPT || p_iEncryption == PSTEncryptionType.PST_STRONG_ENCRYPT_2)
                {
                    
                    // strongDecryption keys its transform by the node Id and also reads from the
                    // current position.
                    if (!strongDecryption(
                        p_IndexNodeObj,
                        out p_page,
                        out l_fileIO,
                        out l_arrayBinReader))
                    {
                        return false;
                    }
                    // Check p_page also if the size is proper or not.
                    if (p_page == null || p_page.Length != p_IndexNodeObj.Size)
                    {                        
                        p_page = new byte[0];
                    }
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
        /// Reads p_IndexNodeObj.Size bytes from the current position of m_BinaryReader and reverses
        /// a keyed byte substitution in place, so the caller must seek first. It returns the buffer
        /// plus a MemoryStream and BinaryReader over it. The key starts as the node Id converted to
        /// uint, with its upper 16 bits XORed into the lower ones, and grows by one for each byte.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool strongDecryption(
                BTreeIndexLeafNode p_IndexNodeObj,
                out byte[] p_byteBuffer,
                out Stream p_strm,
                out BinaryReader p_arrayBinReader
            )
        {
            byte l_bychar;
            int l_iCounter = 0;
            int l_iBytecount = p_IndexNodeObj.Size;
            try
            {
                uint l_iTemp = (uint)p_IndexNodeObj.Id;

                l_iTemp ^= (l_iTemp >> 16);

                // Sizes from 1 to 8192 are accepted; a size of zero, a negative size or a larger
                // one fails with all three outputs null.
                if (l_iBytecount > 0 && l_iBytecount <= 8192)
                {
                    p_byteBuffer = m_BinaryReader.ReadBytes(l_iBytecount);
                }
                else
                {
                    p_byteBuffer = null;
                    p_strm = null;
                    p_arrayBinReader = null;                    
                    return false;
                }

                // Each byte passes through three 256-entry sections of m_mpbbCrypt, at offsets 0,
                // 256 and 512. The key's low byte is added before the first lookup and subtracted
                // after the last, and its second byte is added and subtracted around the middle
                // one; byte casts keep every step within 0 to 255. Example: Id 0x12345 gives key
                // 0x12345 ^ 0x1 = 0x12344, so the first byte uses 0x44 and 0x23 and the next uses
                // 0x45 and 0x23.
                while (--l_iBytecount >= 0)
                {
                    l_bychar = p_byteBuffer[l_iCounter];
                    l_bychar = (byte)(l_bychar + (byte)l_iTemp);
                    l_bychar = m_mpbbCrypt[l_bychar];
                    l_bychar = (byte)(l_bychar + (byte)(l_iTemp >> 8));
                    l_bychar = m_mpbbCrypt[l_bychar + 256];
                    l_bychar = (byte)(l_bychar - (byte)(l_iTemp >> 8));
                    l_bychar = m_mpbbCrypt[l_bychar + 512];
                    l_bychar = (byte)(l_bychar - (byte)l_iTemp);
                    p_byteBuffer[l_iCounter++] = l_bychar;
                    l_iTemp++;
                }

                p_strm = new MemoryStream(p_byteBuffer);
                p_arrayBinReader = new BinaryReader(p_strm);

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
        /// Classifies the block at p_IndexNodeObj.Offset from its 8-byte header, which is a ushort
        /// first word, a ushort second word and an Int32 length. On a match it sets p_iEncryption
        /// and returns true; otherwise it leaves p_iEncryption unchanged and returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool getEncryptionType(
                ref int p_iEncryption,
                ref BTreeIndexLeafNode p_IndexNodeObj
            )
        {
            int l_iBytecount = 0; int l_iCRCValue = 0;
            int l_ILength = 0;
            bool l_bRet = false;
            BTreeIndexLeafNode l_IndexNodeObj;
            Stream l_fileIO = null;
            BinaryReader l_arrayBinReader = null;
            byte[] byteArray = null;


            try
            {
                m_fileStream.Seek(p_IndexNodeObj.Offset, System.IO.SeekOrigin.Begin);
                m_BinaryReader.ReadByte();
                l_iCRCValue = m_BinaryReader.ReadByte();

                m_fileStream.Seek(p_IndexNodeObj.Offset, System.IO.SeekOrigin.Begin);
                // Words are little-endian: bytes 0-1 form l_iBytecount, and bytes 2-3 form the
                // signature word that the plain checks below compare.
                l_iBytecount = (m_BinaryReader.ReadUInt16() & 0xffff);
                l_iCRCValue = (m_BinaryReader.ReadUInt16() & 0xffff);
                l_ILength = m_BinaryReader.ReadInt32();

                // A first word of 0x0201 with a length and second word inside these ranges is
                // reported as type 4. The 0x0101 branch below reports type 3 for a smaller length
                // range: an XBLOCK holds a value longer than the 8176 data bytes of one block, in
                // up to 1021 blocks. Both are tested before the plain signatures because they are
                // read from the same header words.
                if (l_iBytecount == 0x0201 &&
                    l_ILength > 8347696 &&
                    l_ILength <= 4292814920L &&
                    l_iCRCValue > 0 &&
                    l_iCRCValue <= 0x202)
                {
                    // The two length ranges meet at 8347696 without overlapping, so a header can
                    // match at most one of them. Neither 4 nor 3, nor 7 below, is among the values
                    // decryptNodePageSimple accepts, so it returns false for them.
                    p_iEncryption = 4;
                    l_bRet = true;
                }
                else if (l_iBytecount == 0x0101 &&
                        l_ILength > 8176 &&
                        l_ILength <= 8347696 &&
                        l_iCRCValue > 0 &&
                        l_iCRCValue <= 0x03FD)
                {
                    p_iEncryption = 3;
                    l_bRet = true;
                }
                else if (l_iCRCValue == 0xbcec)
                {
                    // The plain checks test only the second word. 0xBCEC and 0x7CEC are the same
                    // type words readPageMetaData looks for, and 0x93FF and 0x1CFF map to the
                    // compressible types.
                    p_iEncryption = PSTEncryptionType.PST_NO_ENCRYPT;
                    l_bRet = true;
                }
                else if (l_iCRCValue == 0x93ff)
                {
                    p_iEncryption = PSTEncryptionType.PST_COMPRESSIBLE_ENCRYPT;
                    l_bRet = true;
                }
                else if (l_iCRCValue == 0x7cec)
                {
                    p_iEncryption = PSTEncryptionType.PST_NO_ENCRYPT_2;
                    l_bRet = true;
                }
                else if (l_iCRCValue == 0x1cff)
                {
                    p_iEncryption = PSTEncryptionType.PST_COMPRESSIBLE_ENCRYPT_2;
                    l_bRet = true;
                }
                if (!l_bRet)
                {
                    // we need to give another clue.
                    l_IndexNodeObj = new BTreeIndexLeafNode();
                    // A copy limited to at most 4 bytes is decoded, so the probe covers only the
                    // header words and keeps the node's own Id as key. The stream is sought back
                    // to the block start because strongDecryption reads from the current position.
                    l_IndexNodeObj.Id = p_IndexNodeObj.Id;
                    l_IndexNodeObj.Offset = p_IndexNodeObj.Offset;
                    l_IndexNodeObj.Size = (p_IndexNodeObj.Size > 4) ? (short)4 : p_IndexNodeObj.Size;
                    m_fileStream.Seek(p_IndexNodeObj.Offset, System.IO.SeekOrigin.Begin);
                    
                    if (strongDecryption(
                            l_IndexNodeObj,
                            out byteArray,
                            out l_fileIO,
                            out l_arrayBinReader
                        ))
                    {
                        // Bytes 0xEC then 0xBC are the little-endian form of the 0xBCEC type word
                        // checked above, 0xEC then 0x7C that of 0x7CEC.
                        if (byteArray[2] == 0xec && byteArray[3] == 0xbc)
                        {
                            p_iEncryption = (int)PSTEncryptionType.PST_STRONG_ENCRYPT;
                            l_bRet = true;
                        }
                        else if (byteArray[2] == 0xec && byteArray[3] == 0x7c)
                        {
                            p_iEncryption = (int)PSTEncryptionType.PST_STRONG_ENCRYPT_2;
                            l_bRet = true;
                        }
                        else
                        {
                            // Any other result of a successful decode is reported as 7 and still
                            // returns true. A failed decode, as for a block size of zero or less,
                            // leaves the result false.
                            p_iEncryption = 7; 
                            l_bRet = true;
                        }
                    }                
                }
                return l_bRet;
            }
            catch (Exception e)
            {
                m_objLogFile.Fatal(e.Message);
                m_objLogFile.Fatal(e.StackTrace);
                return l_bRet;
            }
        }

        /// <summary>
        /// When a fixed debug folder exists, writes m_uniqueIndexDictList, m_uniqueDescDictList and
        /// m_genericItemsDictList to three CSV files in it, and CreateText overwrites any earlier
        /// copies. Each entry gets a line with its dictionary key alone, then a row of its fields,
        /// then one row per child node. Each file has its own try block, so an error in one file
        /// still lets the later ones be written.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void printNodeDetails()
        {
            if (Directory.Exists(@"c:\Prinovex-Debug-Point-AddressBook"))
            {
                FileInfo l_oNewFileInfo = null;
                StreamWriter l_WriteDataNew = null;
                try
                {
                    // write memory into a file for debugging perspective.
                    // unique Index        
                    l_oNewFileInfo = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Unique Index Nodes.csv");
                    l_WriteDataNew = l_oNewFileInfo.CreateText();
                    l_WriteDataNew.WriteLine("btree_Index_leaf_node");
                    l_WriteDataNew.WriteLine("Unique Node No,offset,size");
                    foreach (KeyValuePair<long, BTreeIndexLeafNode> l_BTreeObj in m_uniqueIndexDictList)
                    {
                        l_WriteDataNew.WriteLine("{0}", l_BTreeObj.Key);
                        l_WriteDataNew.WriteLine("{0},{1},{2}", l_BTreeObj.Key, l_BTreeObj.Value.Offset, l_BTreeObj.Value.Size);
                        if (l_BTreeObj.Value.ChildNodes != null)
                        {
                            foreach (BTreeIndexLeafNode l_ChildBTreeObj in l_BTreeObj.Value.ChildNodes)
                            {
                                // Child rows repeat the parent's key in the first column in place
                                // of an id of their own.
                                l_WriteDataNew.WriteLine("{0},{1},{2}", l_BTreeObj.Key, l_ChildBTreeObj.Offset, l_ChildBTreeObj.Size);
                            }
                        }
                    }
                    l_WriteDataNew.Close();
                    l_WriteDataNew = null;
                    l_oNewFileInfo = null;
                }
                catch (Exception e)
                {
                    m_objLogFile.Fatal(e.Message);
                    m_objLogFile.Fatal(e.StackTrace);
                }

                try
                {
                    // descriptor properties
                    l_oNewFileInfo = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Unique desc Nodes.csv");
                    l_WriteDataNew = l_oNewFileInfo.CreateText();
                    l_WriteDataNew.WriteLine("btree_desc_leaf_node");
                    l_WriteDataNew.WriteLine("Unique Node No,desc_id,list_id,parent_id");
                    foreach (KeyValuePair<long, BTreeDescLeafNode> l_BTreeObj in m_uniqueDescDictList)
                    {
                        l_WriteDataNew.WriteLine("{0}", l_BTreeObj.Key);
                        l_WriteDataNew.WriteLine("{0},{1},{2},{3}", l_BTreeObj.Key, l_BTreeObj.Value.DescID, l_BTreeObj.Value.ListID, l_BTreeObj.Value.ParentID);
                        if (l_BTreeObj.Value.ChildNodes != null)
                        {
                            foreach (BTreeDescLeafNode l_ChildBTreeObj in l_BTreeObj.Value.ChildNodes)
                            {
                                l_WriteDataNew.WriteLine("{0},{1},{2},{3}", l_BTreeObj.Key, l_ChildBTreeObj.DescID, l_ChildBTreeObj.ListID, l_ChildBTreeObj.ParentID);
                            }
                        }
                    }
                    l_WriteDataNew.Close();
                    l_WriteDataNew = null;
                    l_oNewFileInfo = null;
                }
                catch (Exception e)
                {
                    m_objLogFile.Fatal(e.Message);
                    m_objLogFile.Fatal(e.StackTrace);
                }

                try
                {
                    l_oNewFileInfo = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Generic Items list.csv");
                    l_WriteDataNew = l_oNewFileInfo.CreateText();
                    // Unlike the other two files, this one has no title line. Child rows carry
                    // their own Id and end with 0 in the child count column.
                    l_WriteDataNew.WriteLine("ID,file offset,ItemType,Size,No of Childs");
                    foreach (KeyValuePair<long, GenericItem> l_GenericObj in m_genericItemsDictList)
                    {
                        l_WriteDataNew.WriteLine("{0}", l_GenericObj.Key);
                        l_WriteDataNew.WriteLine("{0},{1},{2},{3},{4}", l_GenericObj.Value.Id, l_GenericObj.Value.FileOffset, l_GenericObj.Value.itemType, l_GenericObj.Value.size, (l_GenericObj.Value.ChildNodes != null ? l_GenericObj.Value.ChildNodes.Count : 0));
                        if (l_GenericObj.Value.ChildNodes != null)
                        {
                            foreach (GenericItem l_ChildBTreeObj in l_GenericObj.Value.ChildNodes)
                            {
                                l_WriteDataNew.WriteLine("{0},{1},{2},{3},0", l_ChildBTreeObj.Id, l_ChildBTreeObj.FileOffset,l_ChildBTreeObj.itemType,l_ChildBTreeObj.size);
                            }
                        }
                    }
                    l_WriteDataNew.Close();
                    l_WriteDataNew = null;
                    l_oNewFileInfo = null;
                }
                catch (Exception e)
                {
                    m_objLogFile.Fatal(e.Message);
                    m_objLogFile.Fatal(e.StackTrace);
                }
            }
        }
        #endregion // private methods
        #endregion //  methods

    }
    #endregion // class PSTReader64Bit
}
