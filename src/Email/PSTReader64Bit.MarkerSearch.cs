/*
 * Checks candidate 7C table-block offsets in a PST file and records the accepted ones, scans the
 * file for two marker values, and provides the CSV and vCard export helpers. findObjectsMarker
 * replaces all fourteen marker lists with empty ones, so anything filled earlier is lost;
 * findObjectsMarkerThread adds to the existing lists instead. validateNormal7C and
 * validateCompressible7C each trim their own 7C list in place and add a GenericItem to
 * m_genericItemsDictList for every block they accept. The scanners and validators all poll
 * m_StopFlag, and scan progress goes to m_objItemFound. The export methods report progress through
 * m_objExportProgress.
 */
using System;
using System.IO;
using System.Collections;
using log4net;
using System.Runtime.CompilerServices;


namespace PrinoVex.Recovery.Email
{
    public partial class PSTReader64Bit : PSTReaderManager
    {

        #region Perform Validation

        /// <summary>
        /// Walks m_arr7CTabCompMarkLst from the last entry to the first, so RemoveAt(iCount) never
        /// shifts an entry that has not been visited yet. Each stored offset names a block that
        /// starts two bytes earlier. The ID-list checks run on the buffer that
        /// compressibleDecryption returns, but the node type and ID are read from raw file bytes.
        /// Rejected offsets are removed, and accepted ones are registered by ID. Returns false on a
        /// stop request or an outer exception, and true otherwise.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool validateCompressible7C()
        {
            int iIDLstOffset    = 0;
            int iIDLstCount     = 0;
            int iDataOffset     = 0;
            int iD1Offset       = 0;
            int iSizeValue      = 0;
            int iNodeType       = 0;

            long lID2           = 0;
            long lSplitCount    = 0;
            long lInnerOffset   = 0;

            int iInitialCount   = 0;
            int iFinalCount     = 0;

            // Size of the window examined per candidate: 8192 bytes, or fewer near the end of the
            // file.
            long lNoOfBytes7C   = 0;

            bool bBreakFlag     = false;

            byte[] buffer       = null;

            Stream stMem7C      = null;
            Stream stMem7CData  = null;

            BinaryReader br     = null;
            BinaryReader brData = null;

            try
            {
                // Kept only so the final log line can report how many candidates were rejected.
                iInitialCount = m_arr7CTabCompMarkLst.Count;
                // Iterate through each block
                for (int iCount = m_arr7CTabCompMarkLst.Count - 1; iCount >= 0; iCount--)
                {
                    // if user requested stop the operation
                    if (m_StopFlag == true)
                    {
                        // Offsets removed before the stop request stay removed, so the list is
                        // left partly validated.
                        return false;
                    }

                    try
                    {
                        // If offset is invalid
                        if ((Int64)m_arr7CTabCompMarkLst[iCount] - 2 < 0)
                        {
                            // The block is read from two bytes before the stored offset, so an
                            // offset below 2 cannot be read and is dropped.
                            m_arr7CTabCompMarkLst.RemoveAt(iCount);
                            continue;
                        }

                        // Cleared so that a failed step cannot leave a previous candidate's buffer
                        // or reader in use.
                        buffer = null;
                        stMem7C = null;
                        br = null;
                        stMem7CData = null;
                        brData = null;

                        // Go to the given offset
                        m_fileStream.Position = (Int64)m_arr7CTabCompMarkLst[iCount] - 2;

                        // Read block into memory
                        lNoOfBytes7C = ((Int64)m_arr7CTabCompMarkLst[iCount] + 8192) < m_fileStream.Length ? 8192 : (m_fileStream.Length - (long)m_arr7CTabCompMarkLst[iCount]);
                        // Example of the window: with a file length of 10000 and a stored offset
                        // of 5000, the sum 13192 is not below the length, so 5000 bytes are used
                        // instead of 8192. compressibleDecryption must produce the buffer, stream
                        // and reader for that count, and a false return rejects the offset.
                        if (compressibleDecryption((int)lNoOfBytes7C, out buffer, out stMem7C, out br) == false)
                        {
                            m_arr7CTabCompMarkLst.RemoveAt(iCount);
                            continue;
                        }

                        // Initialize all variables
                        iIDLstOffset    = 0;
                        iIDLstCount     = 0;
                        iDataOffset     = 0;
                        lSplitCount     = 0;
                        iD1Offset       = 0;
                        lInnerOffset    = 0;
                        iSizeValue      = 0;
                        iNodeType       = 0;
                        lInnerOffset    = 0;
                        lID2            = 0;

                        // Go to Stream Begining
                        stMem7C.Position = 0;

                        // GetID Lst Offset
                        iIDLstOffset = br.ReadInt16();
                        // The first Int16 is the ID-list offset. It must leave at least eight
                        // bytes before the end of the window, so with a full window of 8192 the
                        // largest accepted value is 8184.
                        if (iIDLstOffset < 0 || iIDLstOffset > (lNoOfBytes7C - 2 - 6))
                        {
                            m_arr7CTabCompMarkLst.RemoveAt(iCount);
                            continue;
                        }

                        // Go to ItemID list offset
                        stMem7C.Position = iIDLstOffset;

                        // Read Item ID list count
                        iIDLstCount = br.ReadInt16();
                        // Each list entry is two bytes, so the count cannot exceed half of the
                        // bytes that remain after the list. For example, a list at 100 in an
                        // 8192-byte window allows at most 4046 entries. A count of zero is
                        // rejected on this path.
                        if (iIDLstCount < 1 || iIDLstCount > ((lNoOfBytes7C - iIDLstOffset) / 2))
                        {
                            m_arr7CTabCompMarkLst.RemoveAt(iCount);
                            continue;
                        }
                        // Two extra entries are added to the stored count. For example, a stored
                        // count of 3 becomes 5, and iDataOffset becomes 10 bytes.
                        iIDLstCount = iIDLstCount + 2;

                        // Byte length of the extended list. Added to the list offset, it gives the
                        // position of the size field.
                        iDataOffset = iIDLstCount * 2;

                        // Calculate IDat Offset
                        iD1Offset = iIDLstOffset + iDataOffset;
                        // The size field must start inside the window. A position past the end
                        // would make the read below throw, which the catch also handles as a
                        // rejection.
                        if (iD1Offset < 0 || iD1Offset > lNoOfBytes7C)
                        {
                            m_arr7CTabCompMarkLst.RemoveAt(iCount);
                            continue;
                        }

                        // Go to the offset of Data Info {0x7CEC}
                        stMem7C.Position = iD1Offset;

                        // Read the Size
                        iSizeValue = br.ReadInt16();
                        // The size value must equal the list offset or the list offset minus one.
                        // With a list offset of 200, only 199 or 200 is accepted.
                        if (iSizeValue != iIDLstOffset - 1 && iSizeValue != iIDLstOffset)
                        {
                            m_arr7CTabCompMarkLst.RemoveAt(iCount);
                            continue;
                        }

                        // Go to the index data offset
                        lSplitCount = iD1Offset + 2;

                        // Perform 64 byte rounding
                        lInnerOffset = ((lSplitCount + 16) / 64) + (((lSplitCount + 16) % 64) == 0 ? 0 : 1);

                        // Calculate the start position of internal block
                        lInnerOffset = (lInnerOffset * 64) - 16;

                        // Read the fuul block
                        m_fileStream.Position = (Int64)m_arr7CTabCompMarkLst[iCount] - 2;
                        // lInnerOffset is the smallest value at or after lSplitCount for which
                        // lInnerOffset + 16 is a multiple of 64. For example, iD1Offset 210 gives
                        // lSplitCount 212, then 228 / 64 = 3 with a remainder, so 4 × 64 − 16 =
                        // 240, and 256 bytes are read here. When lSplitCount is 48, the sum 64 is
                        // exact and lInnerOffset stays 48.
                        buffer = m_BinaryReader.ReadBytes((int)(lInnerOffset) + 16);
                        // A short read near the end of the file cannot hold the inner header, so
                        // the candidate is rejected.
                        if (buffer.Length != (lInnerOffset + 16))
                        {
                            m_arr7CTabCompMarkLst.RemoveAt(iCount);
                            continue;
                        }

                        // Wraps the raw file bytes so the node type and ID can be read at
                        // lInnerOffset, separately from the ID-list buffer.
                        stMem7CData = new MemoryStream(buffer);
                        if (stMem7CData == null)
                        {
                            m_arr7CTabCompMarkLst.RemoveAt(iCount);
                            continue;
                        }

                        brData = new BinaryReader(stMem7CData);
                        if (brData == null)
                        {
                            m_arr7CTabCompMarkLst.RemoveAt(iCount);
                            continue;
                        }

                        // Go to Inner offset                        
                        stMem7CData.Position = lInnerOffset;

                        // Read Node Type
                        iNodeType = brData.ReadInt16();

                        // Go to internalData offset
                        stMem7CData.Position = lInnerOffset + 8;

                        // Read local ID
                        lID2 = brData.ReadInt64();

                        // Go to the ID list offset
                        stMem7C.Position = (iIDLstOffset + 2);

                        // Check for the validity of data
                        bBreakFlag = false;
                        // Reads the list entries again from just after the count field. Every
                        // value must lie between 0 and iIDLstOffset. iD1Offset is reused here
                        // because lInnerOffset has already been derived from it. For example, with
                        // a list at 100 and a stored count of 3, positions 102 to 110 are read,
                        // and the last of them is the size field that was checked earlier.
                        for (int iLocalCount1 = 0; iLocalCount1 < iIDLstCount; iLocalCount1++)
                        {
                            // Read source offset
                            iD1Offset = br.ReadInt16();
                            if (iD1Offset < 0 || iD1Offset > iIDLstOffset)
                            {
                                bBreakFlag = true;
                                break;
                            }
                        }
                        // A single out-of-range entry rejects the whole block.
                        if (bBreakFlag == true)
                        {
                            m_arr7CTabCompMarkLst.RemoveAt(iCount);
                            continue;
                        }

                        // Store the record to id/item dictionary
                        {
                            // FileOffset is the block start, that is, the stored offset minus 2.
                            // The node type is stored in the size field.
                            GenericItem genericItemObj = new GenericItem();
                            genericItemObj.FileOffset = (Int64)m_arr7CTabCompMarkLst[iCount] - 2;
                            genericItemObj.Id = lID2;
                            genericItemObj.itemType = BlockType._7CCompType;
                            genericItemObj.size = iNodeType;

                            GenericItem parentItem ;
                            // If a record with this ID already exists, the new block is attached
                            // to it as a child instead of replacing it. The first block seen for
                            // an ID becomes the top-level entry.
                            if (m_genericItemsDictList.TryGetValue(lID2, out parentItem) == true)
                            {
                                bool bySizeFound = false;
                                if (genericItemObj.ChildNodes != null)
                                {
                                    foreach (GenericItem mychildItems in genericItemObj.ChildNodes)
                                    {
                                        if (mychildItems.FileOffset == genericItemObj.FileOffset && mychildItems.size == genericItemObj.size)
                                        {
                                            bySizeFound = true;
                                            break;
                                        }
                                    }
                                }

                                // A child is added only when no entry with the same offset and
                                // size was found. The parent's child list is created on first use.
                                if (!bySizeFound)
                                {
                                    if (parentItem.ChildNodes == null)
                                    {
                                        parentItem.ChildNodes = new ArrayList();
                                    }

                                    parentItem.ChildNodes.Add(genericItemObj);
                                }
                            }
                            else
                            {
                                // Add cannot hit a duplicate key here, because TryGetValue has
                                // just reported that the ID is absent.
                                m_genericItemsDictList.Add(genericItemObj.Id, genericItemObj);
                            }                            
                        }
                    }
                    catch (Exception)
                    {
                        // Some error occured remove the node
                        m_arr7CTabCompMarkLst.RemoveAt(iCount);
                        // Any exception, such as a read past the end of the window or a list entry
                        // that is not an Int64, rejects only this candidate, and the loop goes on.
                        continue;
                    }
                }

                iFinalCount = m_arr7CTabCompMarkLst.Count;
                // Reports the starting count, the count that remains, and their difference.
                m_objLogFile.Info("validateCompressible7C : Compressible 7C markers verified successfully; Initial Count = " + iInitialCount.ToString() + " Final Count = " + iFinalCount.ToString() + " Rejected Node = " + (iInitialCount - iFinalCount).ToString()); 
                }
            catch (Exception ex)
            {
                // An exception outside the per-candidate handler ends validation, and entries not
                // yet visited stay in the list unchecked.
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Performs the same structural checks as the compressible path, with these differences:
        /// the 8192-byte window is read straight from the file with no decryption step, and a
        /// stored count of zero is allowed. It also requires the node type to equal lSplitCount,
        /// and it reads the node type and ID from the same window. Accepted blocks are tagged
        /// BlockType._7CNorType. The list is walked backward, with in-place removal as before.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool validateNormal7C()
        {
            int iIDLstOffset    = 0;
            int iIDLstCount     = 0;
            int iDataOffset     = 0;
            int iD1Offset       = 0;
            int iD2Offset       = 0;
            int iIndexOffset    = 0;

            int iSizeValue      = 0;
            int iNodeType       = 0;

            long lID2           = 0;
            long lSplitCount    = 0;
            long lInnerOffset   = 0;

            int iInitialCount   = 0;
            int iFinalCount     = 0;

            long lNoOfBytes7C   = 0;
            bool bBreakFlag     = false;


            byte[] buffer       = null;

            Stream stMem7C      = null;
            BinaryReader br     = null;
            
            try
            {
                iInitialCount = m_arr7CTabNormalMarkLst.Count;
                
                // Iterate through each block
                for (int iCount = m_arr7CTabNormalMarkLst.Count - 1; iCount >= 0; iCount--)
                {
                    // if user requested stop the operation
                    if (m_StopFlag == true)
                    {
                        return false;
                    }

                    try
                    {
                        // Reset before the offset check, so a rejected candidate never leaves
                        // state behind for the next one.
                        buffer              = null;
                        stMem7C             = null;
                        br                  = null;

                        iIDLstOffset        = 0;
                        iIDLstCount         = 0;
                        iDataOffset         = 0;
                        iIndexOffset        = 0;
                        lSplitCount         = 0;
                        iD1Offset           = 0;
                        iD2Offset           = 0;
                        lInnerOffset        = 0;
                        iSizeValue          = 0;
                        iNodeType           = 0;
                        lInnerOffset        = 0;
                        lID2                = 0;

                        // If offset is invalid
                        if ((Int64)m_arr7CTabNormalMarkLst[iCount] - 2 < 0)
                        {
                            m_arr7CTabNormalMarkLst.RemoveAt(iCount);
                            continue;
                        }

                        // Go to the given offset
                        m_fileStream.Position = (Int64)m_arr7CTabNormalMarkLst[iCount] - 2;

                        // Read block into memory
                        lNoOfBytes7C = ((Int64)m_arr7CTabNormalMarkLst[iCount] + 8192) < m_fileStream.Length ? 8192 : (m_fileStream.Length - (long)m_arr7CTabNormalMarkLst[iCount]);
                        // The bytes are read raw, starting two bytes before the stored offset. A
                        // short read rejects the candidate.
                        buffer = m_BinaryReader.ReadBytes((int)lNoOfBytes7C);
                        if (buffer.Length != lNoOfBytes7C)
                        {
                            m_arr7CTabNormalMarkLst.RemoveAt(iCount);
                            continue;
                        }
                       
                        stMem7C = new MemoryStream(buffer);
                        if (stMem7C == null)
                        {
                            m_arr7CTabNormalMarkLst.RemoveAt(iCount);
                            continue;
                        }

                        br = new BinaryReader(stMem7C);
                        if (br == null)
                        {
                            m_arr7CTabNormalMarkLst.RemoveAt(iCount);
                            continue;
                        }

                        // Go to Stream Begining
                        stMem7C.Position = 0;

                        // GetID Lst Offset
                        iIDLstOffset = br.ReadInt16();
                        if (iIDLstOffset < 0 || iIDLstOffset > (lNoOfBytes7C - 2 - 6))
                        {
                            m_arr7CTabNormalMarkLst.RemoveAt(iCount);
                            continue;
                        }

                        // Go to ItemID list offset
                        stMem7C.Position = iIDLstOffset;

                        // Read Item ID list count
                        iIDLstCount = br.ReadInt16();
                        // Unlike the compressible path, a count of zero is accepted here. It still
                        // becomes 2 after the adjustment below.
                        if (iIDLstCount < 0 || iIDLstCount > ((lNoOfBytes7C - iIDLstOffset) / 2))
                        {
                            m_arr7CTabNormalMarkLst.RemoveAt(iCount);
                            continue;
                        }
                        iIDLstCount = iIDLstCount + 2;
                        iDataOffset = iIDLstCount * 2;


                        // Calculate IDat Offset
                        iD1Offset = iIDLstOffset + iDataOffset;
                        if (iD1Offset < 0 || iD1Offset > lNoOfBytes7C)
                        {
                            m_arr7CTabNormalMarkLst.RemoveAt(iCount);
                            continue;
                        }

                        // Go to the offset of Data Info {0x7CEC}
                        stMem7C.Position = iD1Offset;

                        // Read the Size
                        iSizeValue = br.ReadInt16();
                        if (iSizeValue != iIDLstOffset - 1 && iSizeValue != iIDLstOffset)
                        {
                            m_arr7CTabNormalMarkLst.RemoveAt(iCount);
                            continue;
                        }

                        // Go to the index data offset
                        lSplitCount = iD1Offset + 2;

                        // Perform 64 byte rounding
                        lInnerOffset = ((lSplitCount + 16) / 64) + (((lSplitCount + 16) % 64) == 0 ? 0 : 1);

                        // Calculate the start position of internal block
                        lInnerOffset = (lInnerOffset * 64) - 16;
                        // The inner header is read from the same 8192-byte window. If lInnerOffset
                        // + 16 falls past the window, the reads throw and the catch rejects the
                        // candidate.
                        stMem7C.Position = lInnerOffset;

                        // Read Node Type
                        iNodeType = br.ReadInt16();
                        // The node type must equal lSplitCount. For example, iD1Offset 210 gives
                        // 212, and the Int16 at 240 must be 212.
                        if (iNodeType != lSplitCount)
                        {
                            m_arr7CTabNormalMarkLst.RemoveAt(iCount);
                            continue;
                        }

                        // Go to internalData offset
                        stMem7C.Position = lInnerOffset + 8;

                        // Read local ID
                        lID2 = br.ReadInt64();

                        // Go to the ID list offset
                        stMem7C.Position = (iIDLstOffset + 2);

                        // Check for the validity of data
                        bBreakFlag = false;
                        // Checks the same list range as the compressible path: every Int16 from
                        // iIDLstOffset + 2 up to the size field must be within 0 to iIDLstOffset.
                        for (int iLocalCount1 = 0; iLocalCount1 < iIDLstCount; iLocalCount1++)
                        {
                            // Read source offset
                            iD1Offset = br.ReadInt16();
                            if (iD1Offset < 0 || iD1Offset > iIDLstOffset)
                            {
                                bBreakFlag = true;
                                break;
                            }
                        }
                        if (bBreakFlag == true)
                        {
                            m_arr7CTabNormalMarkLst.RemoveAt(iCount);
                            continue;
                        }

                        // Store the record to id/item dictionary
                        {
                            // The record layout matches the compressible path except for the item
                            // type.
                            GenericItem genericItemObj = new GenericItem();
                            genericItemObj.FileOffset = (Int64)m_arr7CTabNormalMarkLst[iCount] - 2;
                            genericItemObj.Id = lID2;
                            genericItemObj.itemType = BlockType._7CNorType;
                            genericItemObj.size = iNodeType;

                            GenericItem parentItem;
                            // An ID that is already registered gets this block as a child, and a
                            // new ID is added as a top-level entry.
                            if (m_genericItemsDictList.TryGetValue(lID2, out parentItem) == true)
                            {
                                bool bySizeFound = false;
                                if (genericItemObj.ChildNodes != null)
                                {
                                    foreach (GenericItem mychildItems in genericItemObj.ChildNodes)
                                    {
                                        if (mychildItems.FileOffset == genericItemObj.FileOffset && mychildItems.size == genericItemObj.size)
                                        {
                                            bySizeFound = true;
                                            break;
                                        }
                                    }
                                }

                                if (!bySizeFound)
                                {
                                    if (parentItem.ChildNodes == null)
                                    {
                                        parentItem.ChildNodes = new ArrayList();
                                    }

                                    parentItem.ChildNodes.Add(genericItemObj);
                                }
                            }
                            else
                            {
                                m_genericItemsDictList.Add(genericItemObj.Id, genericItemObj);
                            }                            
                        }
                    }
                    catch (Exception)
                    {
                        // Some error occured remove the node
                        m_arr7CTabNormalMarkLst.RemoveAt(iCount);
                        // Only the failing candidate is dropped, and the scan moves on to the next
                        // lower index.
                        continue;
                    }
                }

                iFinalCount = m_arr7CTabNormalMarkLst.Count;
                // Reports the starting count, the remaining count and their difference for the
                // normal 7C list.
                m_objLogFile.Info("validateNormal7C : Normal 7C markers verified successfully; Initial Count = " + iInitialCount.ToString() + " Final Count = " + iFinalCount.ToString() + " Rejected Node = " + (iInitialCount - iFinalCount).ToString());
            }
            catch (Exception ex)
            {
                // Logs the message and stack, then returns false. Unvisited candidates remain in
                // the list.
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
                return false;
            }
            return true;
        }

        #endregion

        #region Search NBT and BBT markers

        /// <summary>
        /// Scans the whole file in 100 KB chunks and tests the little-endian UInt16 at every byte
        /// position. It records offsets for two marker values in m_arrIndexMarkLst and
        /// m_arrDescMarkLst. Before scanning it replaces all fourteen marker lists with new empty
        /// lists. Progress is reported on a 0 to 50 scale. It returns false only on a stop request,
        /// and returns true even when the scan ended early because of an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool findObjectsMarker()
        {
            // local index
            LeafNodeDictionary<Int64, Int64> dictPMap = new LeafNodeDictionary<Int64, Int64>();
            LeafNodeDictionary<Int64, Int64> dictAMap = new LeafNodeDictionary<Int64, Int64>();
            LeafNodeDictionary<Int64, Int64> dictAMapX = new LeafNodeDictionary<Int64, Int64>();

            LeafNodeDictionary<Int64, Int64> dictBT0 = new LeafNodeDictionary<Int64, Int64>();
            LeafNodeDictionary<Int64, Int64> dictBT1 = new LeafNodeDictionary<Int64, Int64>();
            LeafNodeDictionary<Int64, Int64> dictBT2 = new LeafNodeDictionary<Int64, Int64>();

            LeafNodeDictionary<Int64, Int64> dict7C0 = new LeafNodeDictionary<Int64, Int64>();
            LeafNodeDictionary<Int64, Int64> dict7C1 = new LeafNodeDictionary<Int64, Int64>();
            LeafNodeDictionary<Int64, Int64> dict7C2 = new LeafNodeDictionary<Int64, Int64>();

            LeafNodeDictionary<Int64, Int64> dictXBlock = new LeafNodeDictionary<Int64, Int64>();
            LeafNodeDictionary<Int64, Int64> dictXXBlock = new LeafNodeDictionary<Int64, Int64>();
            LeafNodeDictionary<Int64, Int64> dictSLBlock = new LeafNodeDictionary<Int64, Int64>();
            LeafNodeDictionary<Int64, Int64> dictSIBlock = new LeafNodeDictionary<Int64, Int64>();

            ushort uShortValue = 0; // Used to store 2bytes from the file
            int iOldProgress   = 0; // Used to store intermediate progress
            int iProgress      = 0; // Used to calculate progress

            byte[] buffer   = null;
            Stream stMem    = null;
            BinaryReader br = null;

            // Because every list is replaced here, this method must run before any step that adds
            // offsets to these lists.
            m_arrDescMarkLst        = new ArrayList();
            m_arrIndexMarkLst       = new ArrayList();
            m_arrAMapMarkLst        = new ArrayList();
            m_arrPMapMarkLst        = new ArrayList();
            m_arrBCTabNormalMarkLst = new ArrayList();
            m_arrBCTabCompMarkLst   = new ArrayList();
            m_arrBCTabHighMarkLst   = new ArrayList();
            m_arr7CTabNormalMarkLst = new ArrayList();
            m_arr7CTabCompMarkLst   = new ArrayList();
            m_arr7CTabHighMarkLst   = new ArrayList();
            m_arrXBlockMarkLst      = new ArrayList();
            m_arrXXBlockMarkLst     = new ArrayList();
            m_arrSLBlockMarkLst     = new ArrayList();
            m_arrSIBlockMarkLst     = new ArrayList();

            try
            {


                // Go to the begining of the file
                m_fileStream.Position = 0;

                // ReadBytes returns an empty array at end of stream, and that ends the loop below.
                int iDataCount = 0;
                Int64 lValue = 0;
                // Iterate through entire file to find the node markers
                while (m_fileStream.Position <= m_fileSize && (buffer = m_BinaryReader.ReadBytes(100 * 1024)).Length > 0)
                {
                    // if the user has requested to stop the operation
                    if (m_StopFlag == true)
                    {
                        return false;
                    }

                    try
                    {
                        // Initialize memory streams
                        stMem = new MemoryStream(buffer);
                        br = new BinaryReader(stMem);

                        // Iterate through the given data
                        iDataCount = 0;
                        // Stops one byte before the end of the buffer so that ReadUInt16 always
                        // has two bytes to read.
                        for (; iDataCount < buffer.Length - 1; iDataCount++)
                        {
                            // Go the particular offset
                            stMem.Position = iDataCount;

                            // Read next 2bytes
                            uShortValue = br.ReadUInt16();

                            // Check if the 2bytes are a known marker
                            switch (uShortValue)
                            {
                                // Used to store Index Block Offset
                                case 32896:
                                    // Add Index block Offset to a list
                                    lValue = m_fileStream.Position - buffer.Length + (iDataCount >= 16 ? iDataCount - 16 : iDataCount);
                                    // After ReadBytes the stream sits at the end of the chunk, so
                                    // Position − Length is the chunk's file offset. The recorded
                                    // value is 16 bytes before the marker when the marker is at
                                    // least 16 bytes into the chunk. For example, a chunk starting
                                    // at 204800 with the marker at index 40 records 204824. At
                                    // index 10, 204810 is recorded with no step back.
                                    m_arrIndexMarkLst.Add(lValue);
                                    break;
                                // Used to store Descriptor BTree block offsets
                                case 33153:
                                    // Add the offset to the list
                                    lValue = m_fileStream.Position - buffer.Length + (iDataCount >= 16 ? iDataCount - 16 : iDataCount);
                                    // Uses the same offset rule as the index markers, including
                                    // the 16-byte step back.
                                    m_arrDescMarkLst.Add(lValue);
                                    break;
                                default:
                                    break;
                            }
                        }

                        // Calculate progress
                        iProgress = (int)((m_fileStream.Position * (int)50) / m_fileSize);

                        // If progress too high notify the change in progress
                        if ((m_objItemFound != null) && (iProgress > iOldProgress))
                        {
                            // The position is mapped to 0 to 50. For example, 30 MB into a 120 MB
                            // file gives 12. The callback fires only when this whole number rises.
                            m_objItemFound(iProgress, 0);
                            iOldProgress = iProgress;
                        }

                        // If the reamining file content is more than 511 bytes lement backward by 511 bytes else no need
                        if ((m_fileSize - m_fileStream.Position) > 511)
                        {
                            // The next read starts 511 bytes before the end of this chunk, so a
                            // marker that straddles the chunk boundary is still found. For
                            // example, a first chunk of 0 to 102400 is followed by a read at
                            // 101889.
                            m_fileStream.Position = m_fileStream.Position - 511;
                        }
                    }
                    catch (Exception ex)
                    {
                        // When the stream is already past m_fileSize, continue re-tests the loop
                        // condition, which then ends the loop. Otherwise break ends the scan. In
                        // both cases the method goes on to return true.
                        m_objLogFile.Fatal("findObjectsMarker: Exception at file offset : " + m_fileStream.Position.ToString() + "file size : " + m_fileSize.ToString() + "; Exception 1: " + ex.Message);

                        // Chek if the offset has given file size
                        if (m_fileSize < m_fileStream.Position)
                        {
                            continue;
                        }
                        break;
                    }
                }
                m_objLogFile.Info("findObjectsMarker: File scanned successfully");
            }
            catch (Exception ex)
            {
                // The failure is only logged, and execution falls through to the cleanup and the
                // true return.
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
            }

            dictPMap.Clear();
            dictAMap.Clear();
            dictAMapX.Clear();

            dictBT0.Clear();
            dictBT1.Clear();
            dictBT2.Clear();

            dict7C0.Clear();
            dict7C1.Clear();
            dict7C2.Clear();

            dictXBlock.Clear();
            dictXXBlock.Clear();
            dictSLBlock.Clear();
            dictSIBlock.Clear();

            // A true result does not mean the whole file was scanned, because an exception can end
            // the scan early.
            return true;
        }

        /// <summary>
        /// Scans one byte range of the file on a worker thread, using the FileStream supplied in
        /// the threadParam. It reads in 256 KB chunks and steps back 2 bytes between chunks.
        /// Matching offsets are added to the shared index and descriptor lists under a lock on each
        /// list. Unlike findObjectsMarker, it does not reset the lists and records the marker's own
        /// offset. doneEvent is set on every exit path inside the try.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void findObjectsMarkerThread(object param)
        {

            ushort uShortValue = 0;
            int iOldProgress = 0;
            int iProgress = 0;
            byte[] buffer = null;
            Stream stMem = null;
            BinaryReader br = null;

            threadParam tParam = (threadParam)param;
            FileStream fileStreamObj = tParam.fstream;
            // A reader over the caller's stream. This method does not dispose the stream or the
            // reader.
            BinaryReader m_BinaryReaderObj = new BinaryReader(fileStreamObj);

            try
            {

                // Go to the start position of the given range
                fileStreamObj.Position = tParam.startPos;

                int iDataCount = 0;
                Int64 lValue = 0;
                // Iterate through the given range to find the node markers
                while (((fileStreamObj.Position) <= tParam.endPos) && (buffer = m_BinaryReaderObj.ReadBytes(256 * 1024)).Length > 0)
                {
                    // if the user has requested to stop the operation
                    if (m_StopFlag == true)
                    {
                        tParam.doneEvent.Set();
                        return;
                    }

                    try
                    {
                        // Initialize memory streams
                        stMem = new MemoryStream(buffer);
                        br = new BinaryReader(stMem);

                        // Iterate through the given data
                        iDataCount = 0;
                        // Also stops once the file offset reaches endPos − 2. For example, with
                        // endPos 1000 and a chunk starting at 900, offsets 900 to 997 are tested.
                        for (; iDataCount < buffer.Length - 1 && fileStreamObj.Position - buffer.Length + iDataCount < tParam.endPos - 2; iDataCount++)
                        {
                            // Go the particular offset
                            stMem.Position = iDataCount;

                            // Read next 2bytes
                            uShortValue = br.ReadUInt16();

                            // Check if the 2bytes are a known marker
                            switch (uShortValue)
                            {
                                // Used to store Index Block Offset
                                case 32896:
                                    // Several workers add to the same ArrayList, and ArrayList
                                    // does not synchronize writes by itself, so each addition is
                                    // locked.
                                    lock (m_arrIndexMarkLst)
                                    {
                                        // Add Index block Offset to a list
                                        lValue = fileStreamObj.Position - buffer.Length + iDataCount;
                                        // Records the file offset where the two marker bytes
                                        // begin, with no 16-byte adjustment.
                                        m_arrIndexMarkLst.Add(lValue);
                                    }
                                    break;
                                // Used to store Descriptor BTree block offsets
                                case 33153:
                                    lock (m_arrDescMarkLst)
                                    {
                                        // Add the offset to the list
                                        lValue = fileStreamObj.Position - buffer.Length + iDataCount;
                                        m_arrDescMarkLst.Add(lValue);
                                    }
                                    break;

                            }
                        }

                        // Calculate progress
                        iProgress = (int)(((fileStreamObj.Position - tParam.startPos) * (50/m_iNoOfThreads)) / (tParam.endPos - tParam.startPos));

                        // If progress too high notify the change in progress
                        if (iProgress > iOldProgress)
                        {
                            // Each worker contributes at most 50 / m_iNoOfThreads (integer
                            // division), for example 10 each with 5 threads. Only the increase
                            // since its last report is added to the shared total. The lock keeps
                            // the addition and the callback together across workers.
                            lock (this)
                            {
                                m_iThreadProgressBar += (iProgress - iOldProgress);
                                if ((m_objItemFound != null))
                                {
                                    m_objItemFound(m_iThreadProgressBar, 0);
                                }
                            }
                            iOldProgress = iProgress;
                        }

                        // If the reamining range content is more than 2 bytes step backward by 2 bytes else no need
                        if (((tParam.endPos - (fileStreamObj.Position - 2))) > 2)
                        {
                            // The next chunk starts 2 bytes earlier, so the byte at the end of
                            // this chunk can begin a marker pair in the next pass. This step is
                            // skipped when the range is almost finished.
                            fileStreamObj.Position = fileStreamObj.Position - 2;
                        }
                    }
                    catch (Exception ex)
                    {
                        // While the stream is still before endPos, it is moved to lValue, the last
                        // marker offset this worker recorded (0 before the first one), and
                        // scanning resumes. Otherwise the loop ends.
                        m_objLogFile.Fatal("findObjectsMarker: Exception at file offset : " + fileStreamObj.Position.ToString() + "file size : " + m_fileSize.ToString() + "; Exception 1: " + ex.Message);

                        // Chek if the offset has given file size
                        if (fileStreamObj.Position < tParam.endPos)
                        {
                            fileStreamObj.Position = lValue;
                            continue;
                        }
                        break;
                    }
                }
                // The done event is set when the loop ends normally, on stop, or in the outer
                // exception handler below.
                tParam.doneEvent.Set();
                m_objLogFile.Info("findObjectsMarker: File scanned successfully from " + tParam.startPos + " to " + tParam.endPos);
            }
            catch (Exception ex)
            {
                // Even on an unexpected failure the event is set, so a caller waiting on doneEvent
                // is released.
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
                tParam.doneEvent.Set();
            }
        }

        #endregion

        #region Utility Functions for Exports

        /// <summary>
        /// Makes a value fit for one CSV cell. Newlines become ';', a lone carriage return becomes
        /// a space, double and single quotes become a backquote, and commas become ';'.
        /// Environment.NewLine is replaced first, so on Windows "a,b\r\nc" becomes "a;b;c" rather
        /// than containing " ;". A null argument makes Contains throw, and the empty catch leaves
        /// the value null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void removeInvalidCharacters(ref string f_strTempValue)
        {
            try
            {
                if (f_strTempValue.Contains(Environment.NewLine))
                {
                    f_strTempValue = f_strTempValue.Replace(Environment.NewLine, ";");
                }

                if (f_strTempValue.Contains("\n"))
                {
                    f_strTempValue = f_strTempValue.Replace("\n", ";");
                }

                if (f_strTempValue.Contains("\r"))
                {
                    f_strTempValue = f_strTempValue.Replace("\r", " ");
                }

                if (f_strTempValue.Contains("\""))
                {
                    f_strTempValue = f_strTempValue.Replace("\"", "`");
                }

                if (f_strTempValue.Contains("'"))
                {
                    f_strTempValue = f_strTempValue.Replace("'", "`");
                }

                if (f_strTempValue.Contains(","))
                {
                    f_strTempValue = f_strTempValue.Replace(",", ";");
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Writes a header line of column names and then one line per row, leaving out columns
        /// whose names appear in p_arrStrIgnoreColNames. Each row's progress goes to
        /// m_objExportProgress as a percentage, followed by a final 100. It returns false for a
        /// null table, an empty path or any outer exception, and returns true for a table with no
        /// columns before anything is written.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool exportDataTableToCSV(System.Data.DataTable p_dataTableObj, string p_strDestPath, string[] p_arrStrIgnoreColNames)
        {
            int iCount = 0;
            int iProgress = 0;
            int iColIndex = -1;
            bool[] arrbIgnoreColID = null;

            string strDataCell = "";
            System.IO.StreamWriter swObj = null;
            if ((p_dataTableObj == null) || (p_strDestPath == string.Empty))
            {
                return false;
            }

            try
            {
                swObj = new System.IO.StreamWriter(p_strDestPath);

                if (swObj == null)
                {
                    return false;
                }

                int iColCount = p_dataTableObj.Columns.Count;
                if (iColCount <= 0)
                {
                    return true;
                }

                // One flag per column. Names in the ignore list that are not found in the table
                // are skipped.
                arrbIgnoreColID = new bool[iColCount];

                // Find Coloumn Index
                if (p_arrStrIgnoreColNames != null)
                {
                    foreach (string strColName in p_arrStrIgnoreColNames)
                    {
                        iColIndex = -1;
                        if ((iColIndex = (p_dataTableObj.Columns.IndexOf(strColName))) != -1)
                        {
                            arrbIgnoreColID[iColIndex] = true;
                        }
                    }
                }

                // Write column
                for (int iLocalInc = 0; iLocalInc < iColCount; iLocalInc++)
                {
                    // An ignored column writes neither a value nor a separator.
                    if (!arrbIgnoreColID[iLocalInc])
                    {
                        swObj.Write(p_dataTableObj.Columns[iLocalInc]);

                        if (iLocalInc < iColCount - 1)
                        {
                            swObj.Write(",");
                        }
                    }
                }

                swObj.Write(swObj.NewLine);

                foreach (System.Data.DataRow rowObj in p_dataTableObj.Rows)
                {
                    try
                    {
                        for (int iLocalICount = 0; iLocalICount < (iColCount); iLocalICount++)
                        {
                            if (!arrbIgnoreColID[iLocalICount])
                            {
                                strDataCell = "";
                                // A DBNull cell writes nothing, which leaves an empty field
                                // between the commas.
                                if (!Convert.IsDBNull(rowObj[iLocalICount]))
                                {
                                    strDataCell = rowObj[iLocalICount].ToString();
                                    // Cleaning keeps embedded commas, quotes and line breaks from
                                    // splitting the cell or the row.
                                    removeInvalidCharacters(ref strDataCell);
                                    swObj.Write(strDataCell);
                                }

                                if (iLocalICount < iColCount - 1)
                                {
                                    swObj.Write(",");
                                }
                            }
                        }

                        swObj.Write(swObj.NewLine);
                    }
                    catch (Exception ex)
                    {
                        // A failing row is logged with its zero-based number, and export continues
                        // with the next row.
                        m_objLogFile.Fatal("exportDataTableToCSV: Exception exporting contacts no:" + iCount + "; Exception 1: " + ex.Message);
                    }

                    iCount++;
                    // Whole-number percentage of rows processed. For example, row 3 of 8 gives 37.
                    // Rows.Count cannot be zero here, because the loop is running.
                    iProgress = (iCount * 100) / p_dataTableObj.Rows.Count;

                    if (m_objExportProgress != null)
                    {
                        m_objExportProgress(iProgress, 0);
                    }
                }

                if (swObj != null)
                {
                    swObj.Close();
                }

                // The final 100 is sent after the file is closed.
                iProgress = 100;

                if (m_objExportProgress != null)
                {
                    m_objExportProgress(iProgress, 0);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Closes whatever was written so far before logging and returning false.
                if (swObj != null)
                {
                    swObj.Close();
                }

                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Creates a temporary PST in the user's temp folder through a Redemption RDO session. It
        /// finds the top-level folder named exactly "Contacts" under the IPM root and passes each
        /// row, with its 1-based number, to contactToVCard together with that folder and
        /// p_strDestPath. It returns false for a null table, a missing Contacts folder or a failure
        /// in the second phase. Progress calls also pass the total row count.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool exportAsVCard(string p_strDestPath, System.Data.DataTable m_dTblObj)
        {
            // Declare local variables
            Redemption.RDOSession oRDOSession               = null;
            Redemption.RDOPstStore oPstStore                = null;
            Redemption.RDOFolder oFolderObj                 = null;
            int iCount                                      = 0;
            int iProgress                                   = 0;
            
            if (m_dTblObj == null)
            {
                return false;
            }

            // Get PST file Name
            string strUserTemp      = System.IO.Path.GetTempPath();
            // The current date string has its backslashes, colons, slashes and spaces replaced
            // with underscores so it can be used in a file name. Calls on the same day therefore
            // use the same PST path.
            string strDate          = System.DateTime.Today.ToString();
            strDate                 = strDate.Replace("\\", "_").Replace(":", "_").Replace("/", "_").Replace(" ", "_");
            string strPstFile       = strUserTemp + "PrinoVex Temp File " + strDate + ".pst";
            
            try
            {
                // Intialize Redemption Objects

                
                oRDOSession             = new Redemption.RDOSessionClass();
                if (oRDOSession == null)
                {
                    return false;
                }

                // The PST is created or opened at strPstFile. ValidateIPMTree is called on it
                // before the folder lookup below.
                oPstStore               = oRDOSession.LogonPstStore(strPstFile, 1, "PrinoVex AddressBook Recovery", null, null);
                if (oPstStore == null)
                {
                    return false;
                }

                oPstStore.ValidateIPMTree();
                m_objLogFile.Info("exportAsVCard: PST file created successfully");
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal("exportAsVCard: Exception creating " + p_strDestPath + " PST file ; Exception 1: " + ex.Message);
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);

                // The temp PST is deleted after a failure. Execution still continues into the
                // second block, where a missing store makes the folder walk throw, and that
                // block's catch returns false.
                System.IO.FileInfo myFileInfo = new System.IO.FileInfo(strPstFile);
                if (myFileInfo != null)
                {
                    myFileInfo.Delete();
                }
            }
            
            try
            {

                // The match is exact and case-sensitive, and only the first folder with that name
                // is used.
                foreach (Redemption.RDOFolder folderObjInner in oPstStore.IPMRootFolder.Folders)
                {
                    if (folderObjInner.Name == "Contacts")
                    {
                        oFolderObj = folderObjInner;
                        break;
                    }
                }

                if (oFolderObj == null)
                {
                    return false;
                }

                iCount      = 0;
                iProgress   = 0;

                foreach (System.Data.DataRow row in m_dTblObj.Rows)
                {
                    try
                    {
                        iCount++;
                        // iCount is incremented before the call, so contacts are numbered from 1.
                        // A failing contact is logged, and the loop moves on.
                        contactToVCard(oFolderObj, row, p_strDestPath, iCount);
                        iProgress = iCount * 100 / m_dTblObj.Rows.Count;

                        if (m_objExportProgress != null)
                        {
                            // The second argument is the total row count, unlike the CSV export,
                            // which passes 0.
                            m_objExportProgress(iProgress, m_dTblObj.Rows.Count);
                        }
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.Fatal("exportAsVCard: Exception adding contact No:" + iCount + "; Exception 2: " + ex.Message);
                        m_objLogFile.Fatal(ex.StackTrace);
                    }
                }
                // Release the pst store
                oPstStore               = null;

                // The final 100 is sent after every row has been attempted, whether or not each
                // one succeeded.
                iProgress = 100;
                if (m_objExportProgress != null)
                {
                    m_objExportProgress(iProgress, m_dTblObj.Rows.Count);
                }

                m_objLogFile.Info("exportAsVCard: contacts eported as VCard successfully");
                return true;

            }
            catch (Exception ex)
            {
                // Errors from the folder lookup or the loop are logged with the last contact
                // number reached, and the method returns false.
                m_objLogFile.Fatal("exportAsPST: Exception adding contact No:" + iCount + "; Exception 3: " + ex.Message);
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
                return false;
            }
        }
        #endregion
    }
}
