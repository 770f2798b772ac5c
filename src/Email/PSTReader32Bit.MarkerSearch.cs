/*
 * Finds candidate structure offsets in the PST file and filters them, and also writes a DataTable
 * out as CSV. findObjectsMarker and findObjectsMarkerThread read a 16-bit value at every byte
 * offset and append the offset of each 0x8080 or 0x8181 hit to the index or descriptor marker
 * list. findObjectsMarker first replaces every marker list with a new empty one, including the
 * lists the validators read. The validate methods walk the XBlock, compressible 7C and normal 7C
 * lists from the end and check each offset's bytes against layout rules inside an 8 KB window.
 * Offsets that fail are removed; those that pass are registered in the shared
 * m_genericItemsDictList, keyed by a 64-bit value read from the block. The single-threaded scan
 * and the validators all move the shared PSTReaderManager stream, so they depend on running one at
 * a time, while each scanning thread uses its own stream and locks this object when appending.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using System.Data;
using System.Linq.Expressions;
using System.Net.Mail;
using PrinoVex.Recovery;

namespace PrinoVex.Recovery.Email
{
    public partial class PSTReader32Bit : PSTReaderManager
    {
        /// <summary>
        /// This will validate XBlock Items
        /// If parent object is invalid, associated child elements discarded
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool validateXBlock()
        {

            //Variables for XBlock verification
            int iNumEntries = 0;
            int iArrayOffset = 0;
            long iCounter = 0;
            long lStartPos = 0;
            int iItemSize = 0;
            long lSize = 0;
            // lbid ends up as the window offset of a 16-byte structure that closes on a 64-byte
            // boundary; ldelta is the number of 64-byte units up to that boundary.
            long lbid = 0;
            long ldelta = 0;
            int iOldInitialCount = 0;
            int iNewFinalCount = 0;
            // lRemainingLen is the size of the window read at each marker: 8192 bytes, or whatever
            // remains of the file when the marker is nearer the end than that; every bound check
            // below is measured against it.
            long lRemainingLen = 0;
            Stream strmNodeBlk = null;
            BinaryReader brXblock = null;
            byte[] byArrXBlk = null;


            GenericItem objgenitem, objgenitemtemp;

            try
            {
                // Captured before pruning so the closing log line can report how many markers were
                // rejected.
                iOldInitialCount = m_arrXBlockMarkLst.Count;

                //Start verification
                //Start verification from lower to higher in list to avoid losing offset 
                //while removing found marker
                for (int idx = m_arrXBlockMarkLst.Count - 1; idx >= 0; idx--)
                {
                    // A stop request returns false at once, leaving the list partly pruned and any
                    // items already registered in m_genericItemsDictList in place.
                    if (PSTReaderManager.m_StopFlag)
                        return false;

                    try
                    {

                        // Buffers and counters are reset for each candidate so nothing from the
                        // previous marker carries into this one's checks.
                        byArrXBlk = null;
                        strmNodeBlk = null;
                        brXblock = null;

                        //Initialize verification buffers
                        iNumEntries = 0;
                        iArrayOffset = 0;
                        lStartPos = 0;
                        iCounter = 0;
                        iItemSize = 0;
                        lSize = 0;
                        lbid = 0;

                        ldelta = 0;
                        lRemainingLen = 0;

                        // Negative offsets cannot be seeked to and are dropped before any read.
                        if ((long)m_arrXBlockMarkLst[idx] < 0)
                        {
                            m_arrXBlockMarkLst.RemoveAt(idx);
                            continue;
                        }
                        PSTReaderManager.m_fileStream.Position = (long)m_arrXBlockMarkLst[idx];

                        // Example: in a 10000-byte file a marker at 1000 gets 8192 bytes because
                        // 9192 < 10000, while a marker at 5000 gets only the 5000 bytes up to end
                        // of file.
                        lRemainingLen = ((long)m_arrXBlockMarkLst[idx] + 8192) < PSTReaderManager.m_fileStream.Length ?
                                                8192 : PSTReaderManager.m_fileStream.Length - (long)m_arrXBlockMarkLst[idx];

                        // The read starts exactly at the marker offset; ReadBytes returns a
                        // shorter array when the stream ends early, and the length test below
                        // drops such markers.
                        byArrXBlk = PSTReaderManager.m_BinaryReader.ReadBytes((int)lRemainingLen); //FileOffset = StartIndex of array subtracted from loop counter(i)
                        if (byArrXBlk.Length != lRemainingLen)
                        {
                            m_arrXBlockMarkLst.RemoveAt(idx);
                            continue;
                        }
                        strmNodeBlk = new MemoryStream(byArrXBlk);
                        if (strmNodeBlk == null)
                        {
                            m_arrXBlockMarkLst.RemoveAt(idx);
                            continue;
                        }

                        brXblock = new BinaryReader(strmNodeBlk);
                        if (brXblock == null)
                        {
                            m_arrXBlockMarkLst.RemoveAt(idx);
                            continue;
                        }
                        // Bytes 0-1 are skipped; the 16-bit entry count sits at offset 2 and a
                        // 32-bit value at offset 4.
                        strmNodeBlk.Position = 2;
                        iNumEntries = brXblock.ReadInt16();
                        // A marker is kept only when the count is 2..1021 and also within
                        // (lRemainingLen - 20) / 4 + 1, which is 2044 for a full 8192-byte window
                        // so 1021 is the tighter limit there, and when the 32-bit value lies in
                        // 8193..8351780.
                        iCounter = brXblock.ReadInt32();

                        //For large blocks prod io_bcnt = cEntries * 8 + 8
                        //For medium blocks prod io_bcnt = cEntries * 4 + 8

                        if (iNumEntries < 2 || iNumEntries > (lRemainingLen - 8 - 12) / 4 + 1 || iNumEntries > 1021 ||
                            iCounter < 8193 || iCounter > 8351780)
                        {
                            m_arrXBlockMarkLst.RemoveAt(idx);
                            continue;
                        }


                        //Calculate start & end positions
                        iArrayOffset = 8 + iNumEntries * 8; //NumEntries = (cEntriesA+cEntriesNk);
                        // Entries start after an 8-byte header at 8 bytes each, so 3 entries give
                        // an array offset of 32; an offset beyond the window drops the marker.
                        if (iArrayOffset < 0 || iArrayOffset > lRemainingLen)
                        {
                            m_arrXBlockMarkLst.RemoveAt(idx);
                            continue;
                        }
                        lStartPos = iArrayOffset;		// relative offset in blk where Entries[] array starts
                        // Rounds lStartPos + 16 up to whole 64-byte units: for lStartPos 32, 48
                        // gives ldelta 1; for lStartPos 88, 104 gives ldelta 2.
                        ldelta = (lStartPos + 16) / 64 + ((lStartPos + 16) % 64 == 0 ? 0 : 1);

                        // Continuing those examples, lbid is 48 for an array offset of 32 and 112
                        // for 88, the last 16 bytes of that 64-byte unit.
                        lbid = ldelta * 64 - 16;		// relative offset in blk where BTCHEND structure starts

                        strmNodeBlk.Position = lbid;
                        // The 16-bit value at lbid must repeat the array offset; this ties the
                        // header's entry count to the position of the closing structure, and a
                        // mismatch drops the marker.
                        iItemSize = brXblock.ReadInt16();
                        if (iItemSize != lStartPos)
                        {
                            m_arrXBlockMarkLst.RemoveAt(idx);
                            continue;
                        }

                        strmNodeBlk.Position = lbid + 8;
                        // The 64-bit value eight bytes past lbid becomes the item Id, the key used
                        // in m_genericItemsDictList.
                        lSize = brXblock.ReadInt64();

                        //Add valid offset in to temporary array
                        //Insert this offset in generic item tree 
                        //in place of duplicate propset RandID if it already exists
                        objgenitem = new GenericItem();
                        // The item stores the marker offset itself as its file position and the
                        // 16-bit value at lbid as its size.
                        objgenitem.FileOffset = (long)m_arrXBlockMarkLst[idx];
                        objgenitem.Id = lSize;
                        objgenitem.itemType = BlockType.XBlockType;
                        objgenitem.size = iItemSize;

                        // An Id already in the dictionary keeps its existing item and the new one
                        // is attached under that item's ChildNodes, so each Id has one top-level
                        // entry and Dictionary.Add is never reached with a duplicate key.
                        if (PSTReaderManager.m_genericItemsDictList.TryGetValue(lSize, out objgenitemtemp))
                        {
                            bool isAlreadyExist = false;
                            if (objgenitem.ChildNodes != null)
                            {
                                foreach (GenericItem tempItem in objgenitem.ChildNodes)
                                {
                                    if (tempItem.FileOffset == objgenitem.FileOffset && tempItem.size == objgenitem.size)
                                    {
                                        isAlreadyExist = true;
                                        break;
                                    }
                                }
                            }
                            if (!isAlreadyExist)
                            {
                                // ChildNodes is created on the first extra item that shares this
                                // Id.
                                if (objgenitemtemp.ChildNodes == null)
                                    objgenitemtemp.ChildNodes = new ArrayList();
                                objgenitemtemp.ChildNodes.Add(objgenitem);
                            }
                        }
                        else
                        {
                            // The first item seen with this Id becomes the dictionary entry.
                            PSTReaderManager.m_genericItemsDictList.Add(objgenitem.Id, objgenitem);
                        }
                    }
                    catch (Exception)
                    {
                        //invalid marker data is discarded
                        m_arrXBlockMarkLst.RemoveAt(idx);
                        // A read past the end of the window or any other exception removes just
                        // this marker and moves on to the next lower index.
                        continue;
                    }
                }

                // Survivors are whatever remains in m_arrXBlockMarkLst; the count difference goes
                // to the log.
                iNewFinalCount = m_arrXBlockMarkLst.Count;
                PSTReaderManager.m_objLogFile.Info("validateXBlock : XBlock markers verified successfully; Initial Count = " + iOldInitialCount + " Final Count = " + iNewFinalCount +
                   " Rejected Node = " + (iOldInitialCount - iNewFinalCount));

                return true;
            }
            catch (Exception exp)
            {
                // Only failures outside the per-marker try land here, and the method then reports
                // false.
                PSTReaderManager.m_objLogFile.Fatal("validateXBlock : Exception validating XBlock marker object; Exception : " +
                    exp.Message);

                return false;
            }
        }

        /// <summary>
        /// This will validate Strongly encrypted 7C Items
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool validateStrong7C()
        {
            // Performs no checks: it always reports success and leaves every marker list and
            // m_genericItemsDictList untouched.
            return true;
        }

        /// <summary>
        /// This will validate Compressible 7C encrypted Items
        /// If parent object is invalid, associated child elements discarded
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool validateCompressible7C()
        {

            //Variables for Normal & Compressible tables verification
            int iNumEntries = 0;
            int i_CEStart = 0;
            int iStartArrayOffset = 0;
            int iArrayEntry = 0;
            int iIndex = 0;
            long lStartPos = 0;
            int iArrayEnd = 0;
            int iRetVal = 0;
            int iItemSize = 0;
            long lSize = 0;
            long ldelta = 0;
            long lbid = 0;
            int iOldInitialCount = 0;
            int iNewFinalCount = 0;
            bool guardForInvalidEntry = false;
            // lRemainingLen is sized from the stored marker offset while reading starts two bytes
            // earlier, so the window covers marker - 2 up to marker - 2 + lRemainingLen.
            long lRemainingLen = 0;

            byte[] byArrCompTab = null;
            Stream strmCompTab = null;
            BinaryReader brCompTab = null;
            byte[] byArrTCInfo = null;
            Stream strmTCInfo = null;
            BinaryReader brTCInfo = null;
            GenericItem objgenitem, objgenitemtemp;

            try
            {
                // Kept for the rejected count in the closing log line.
                iOldInitialCount = m_arr7CTabCompMarkLst.Count;

                //Start verification
                //Start verification from lower to higher in list to avoid losing offset 
                //while removing found marker
                for (int idx = m_arr7CTabCompMarkLst.Count - 1; idx >= 0; idx--)
                {
                    // A stop request returns false, leaving the list partly pruned.
                    if (PSTReaderManager.m_StopFlag)
                        return false;

                    // Each candidate's structure is read from two bytes before the stored offset,
                    // so offsets below 2 are dropped before seeking.
                    try
                    {
                        //Verify False postive combination 0x7ccf
                        if ((long)m_arr7CTabCompMarkLst[idx] - 2 < 0)
                        {
                            m_arr7CTabCompMarkLst.RemoveAt(idx);
                            continue;
                        }

                        byArrCompTab = null;
                        strmCompTab = null;
                        brCompTab = null;
                        byArrTCInfo = null;
                        strmTCInfo = null;
                        brTCInfo = null;


                        // The shared file stream is positioned here, just before
                        // compressibleDecryption, which is handed only the length.
                        PSTReaderManager.m_fileStream.Position = (long)m_arr7CTabCompMarkLst[idx] - 2;

                        // Example: in a 10000-byte file a marker at 1000 gives 8192, and a marker
                        // at 5000 gives 5000.
                        lRemainingLen = ((long)m_arr7CTabCompMarkLst[idx] + 8192) < PSTReaderManager.m_fileStream.Length ?
                                                8192 : PSTReaderManager.m_fileStream.Length - (long)m_arr7CTabCompMarkLst[idx];


                        //Decrypt block with start offset of table info structure unknown & 
                        //block length or total length remaining from start offset
                        if (compressibleDecryption((int)lRemainingLen,
                                                   out byArrCompTab, out strmCompTab, out brCompTab) == false)
                        {
                            // A false result from compressibleDecryption drops the marker;
                            // otherwise the buffer, stream and reader it hands back are what every
                            // check below reads.
                            m_arr7CTabCompMarkLst.RemoveAt(idx);
                            continue;
                        }
                        //Initialize verification buffers
                        i_CEStart = 0;
                        iNumEntries = 0;
                        iStartArrayOffset = 0;
                        iArrayEntry = 0;
                        iIndex = 0;
                        lStartPos = 0;
                        iArrayEnd = 0;
                        iRetVal = 0;
                        iItemSize = 0;
                        ldelta = 0;
                        lSize = 0;
                        lbid = 0;


                        strmCompTab.Position = 0;                   //set to read packet from which Offsets array length will be derived
                        // The first 16-bit value in the decoded buffer is taken as the offset of
                        // the entry count; it must leave room for the count and six more bytes, so
                        // it must lie in 0..lRemainingLen - 8.
                        i_CEStart = brCompTab.ReadInt16();          //rgbOffset[0]=packet+8 i.e. rgbOffset[0] = rgb+4

                        if (i_CEStart < 0 || i_CEStart > lRemainingLen - 2 - 6)
                        {
                            m_arr7CTabCompMarkLst.RemoveAt(idx);
                            continue;
                        }
                        strmCompTab.Position = i_CEStart;               //Packet Starts at this offset
                        // The count must be at least 1 and no more than the number of 16-bit slots
                        // left in the window after i_CEStart.
                        iNumEntries = brCompTab.ReadInt16();

                        if (iNumEntries < 1 || iNumEntries > (lRemainingLen - i_CEStart) / 2)
                        {
                            m_arr7CTabCompMarkLst.RemoveAt(idx);
                            continue;
                        }
                        // Two is added to the stored count before sizing the offset array, so a
                        // stored 3 means 5 two-byte entries, ending at i_CEStart + 10.
                        iNumEntries += 2;
                        iStartArrayOffset = iNumEntries * 2;
                        iArrayEnd = i_CEStart + iStartArrayOffset; //Last offset in array

                        // An array end beyond the window drops the marker before anything is read
                        // there.
                        if (iArrayEnd < 0 || iArrayEnd > lRemainingLen)
                        {
                            m_arr7CTabCompMarkLst.RemoveAt(idx);
                            continue;
                        }
                        // The last entry of the offset array must equal i_CEStart or i_CEStart -
                        // 1; with i_CEStart 100 and a stored count of 3, the value at 110 must be
                        // 100 or 99.
                        strmCompTab.Position = iArrayEnd;           //Read Last offset from offset array to find 
                        //packet offset in decrypted buffer
                        iRetVal = brCompTab.ReadInt16();

                        //SomTimes offset may have data portion+1 bytes as per odm
                        if ((iRetVal != (i_CEStart - 1)) && iRetVal != (i_CEStart))
                        {
                            m_arr7CTabCompMarkLst.RemoveAt(idx);
                            continue;
                        }
                        // Continuing that example, lStartPos is 112; 112 + 16 = 128 is exactly two
                        // 64-byte units, so ldelta is 2 and lbid is 112.
                        lStartPos = iArrayEnd + 2; //Packet header start Offset
                        ldelta = (lStartPos + 16) / 64 + ((lStartPos + 16) % 64 == 0 ? 0 : 1);
                        lbid = ldelta * 64 - 16;//Encoded data block start offset

                        //Read encoded data block
                        PSTReaderManager.m_fileStream.Position = (long)m_arr7CTabCompMarkLst[idx] - 2;
                        // These lbid + 16 bytes are read again from marker - 2 straight from the
                        // file, so the 16-bit size and 64-bit Id below come from raw bytes, not
                        // from the decoded buffer.
                        byArrTCInfo = PSTReaderManager.m_BinaryReader.ReadBytes((int)lbid + 16);
                        // A short read near end of file drops the marker.
                        if (byArrTCInfo.Length != lbid + 16)
                        {
                            m_arr7CTabCompMarkLst.RemoveAt(idx);
                            continue;
                        }
                        strmTCInfo = new MemoryStream(byArrTCInfo);
                        if (strmTCInfo == null)
                        {
                            m_arr7CTabCompMarkLst.RemoveAt(idx);
                            continue;
                        }
                        brTCInfo = new BinaryReader(strmTCInfo);
                        if (brTCInfo == null)
                        {
                            m_arr7CTabCompMarkLst.RemoveAt(idx);
                            continue;
                        }
                        // The 16-bit size at lbid and the 64-bit Id at lbid + 8 are both taken
                        // from the raw buffer.
                        strmTCInfo.Position = lbid;
                        iItemSize = brTCInfo.ReadInt16();

                        strmTCInfo.Position = lbid + 8;
                        lSize = brTCInfo.ReadInt64();

                        //Verify all entries in the array after array start offset 'x(16 bytes)' relative to offset in decrypted buffer
                        //and also verify all entries should be less than data start index
                        strmCompTab.Position = i_CEStart + 2;
                        // Every offset entry, from i_CEStart + 2 through the array end, must lie
                        // in 0..i_CEStart; one out-of-range entry sets the flag and drops the
                        // marker.
                        guardForInvalidEntry = false;

                        for (iIndex = 0; iIndex < iNumEntries; iIndex++)
                        {
                            iArrayEntry = brCompTab.ReadInt16();
                            if (iArrayEntry < 0 || iArrayEntry > i_CEStart)
                            {
                                guardForInvalidEntry = true;
                                break;
                            }
                        }
                        if (guardForInvalidEntry == true)
                        {
                            m_arr7CTabCompMarkLst.RemoveAt(idx);
                            continue;
                        }

                        //Add valid offset in to temporary array
                        //Insert this offset in generic item tree 
                        //in place of duplicate propset RandID if it already exists
                        objgenitem = new GenericItem();
                        // The item's file position is marker - 2, where the read began, not the
                        // stored marker offset.
                        objgenitem.FileOffset = (long)m_arr7CTabCompMarkLst[idx] - 2;
                        objgenitem.Id = lSize;
                        objgenitem.itemType = BlockType._7CCompType;
                        objgenitem.size = iItemSize;

                        // Registered the same way as in validateXBlock: a new Id becomes a
                        // dictionary entry, and an existing Id gets this item appended to its
                        // ChildNodes.
                        if (PSTReaderManager.m_genericItemsDictList.TryGetValue(lSize, out objgenitemtemp))
                        {
                            bool isAlreadyExist = false;
                            if (objgenitem.ChildNodes != null)
                            {
                                foreach (GenericItem tempItem in objgenitem.ChildNodes)
                                {
                                    if (tempItem.FileOffset == objgenitem.FileOffset && tempItem.size == objgenitem.size)
                                    {
                                        isAlreadyExist = true;
                                        break;
                                    }
                                }
                            }
                            if (!isAlreadyExist)
                            {
                                if (objgenitemtemp.ChildNodes == null)
                                    objgenitemtemp.ChildNodes = new ArrayList();
                                objgenitemtemp.ChildNodes.Add(objgenitem);
                            }
                        }
                        else
                        {
                            PSTReaderManager.m_genericItemsDictList.Add(objgenitem.Id, objgenitem);
                        }
                    }
                    catch (Exception)
                    {
                        //invalid marker data is discarded
                        m_arr7CTabCompMarkLst.RemoveAt(idx);
                        // Exceptions, including reads past the end of the decoded buffer, drop
                        // only this marker.
                        continue;
                    }
                }

                // The rejected count is the initial count minus what remains in
                // m_arr7CTabCompMarkLst.
                iNewFinalCount = m_arr7CTabCompMarkLst.Count;
                PSTReaderManager.m_objLogFile.Info("validateCompressible7C : Compressible 7C markers verified successfully; Initial Count = " + iOldInitialCount + " Final Count = " + iNewFinalCount +
                   " Rejected Node = " + (iOldInitialCount - iNewFinalCount));

                return true;
            }
            catch (Exception exp)
            {
                // Reached only for failures outside the per-marker try; the method returns false.
                PSTReaderManager.m_objLogFile.Fatal("validateCompressible7C : Exception validating compressible 7C marker object; Exception : " +
                    exp.Message);

                return false;
            }
        }

        /// <summary>
        /// This will validate unencrypted 7C table Items
        /// If parent object is invalid, associated child elements discarded
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool validateNormal7C()
        {

            //Variables for Normal & Compressible tables verification
            int iNumEntries = 0;
            int iDataStartIdx = 0;
            int iArrayBlockStartIdx = 0;
            int iArrayEntry = 0;
            int iArrayBlockEndIdx = 0;
            int iArrayIdx = 0;
            long lStartPos = 0;
            int iRetVal = 0;
            long lSize = 0;
            long ldelta = 0;
            long lbid = 0;
            int iItemSize = 0;
            int iOldInitialCount = 0;
            int iNewFinalCount = 0;
            bool guardForInvalidEntry = false;
            // As in the compressible case, the window length is measured from the stored offset
            // while reading begins at offset - 2.
            long lRemainingLen = 0;


            byte[] byArrNormTab = null;
            Stream strmNormTab = null;
            BinaryReader brNormTab = null;
            GenericItem objgenitem, objgenitemtemp;


            try
            {
                // Captured for the rejected count in the final log line.
                iOldInitialCount = m_arr7CTabNormalMarkLst.Count;

                //Start verification
                //Start verification from lower to higher in list to avoid losing offset 
                //while removing found marker
                for (int idx = m_arr7CTabNormalMarkLst.Count - 1; idx >= 0; idx--)
                {
                    // A stop request returns false with the list partly pruned.
                    if (PSTReaderManager.m_StopFlag)
                        return false;

                    try
                    {
                        // Buffers and counters are reset for each candidate so an earlier marker
                        // leaves nothing behind.
                        byArrNormTab = null;
                        strmNormTab = null;
                        brNormTab = null;


                        //Initialize verification buffers
                        iDataStartIdx = 0;
                        iNumEntries = 0;
                        iArrayBlockStartIdx = 0;
                        iArrayEntry = 0;
                        iArrayIdx = 0;
                        lStartPos = 0;
                        iArrayBlockEndIdx = 0;
                        ldelta = 0;
                        lSize = 0;
                        lbid = 0;
                        iRetVal = 0;
                        lRemainingLen = 0;

                        //Verify False postive combination 0x7cno
                        PSTReaderManager.m_fileStream.Position = (long)m_arr7CTabNormalMarkLst[idx] - 2;
                        // Offsets below 2 are dropped; only offsets of 2 or more lead to a read.
                        if ((long)m_arr7CTabNormalMarkLst[idx] - 2 < 0)
                        {
                            m_arr7CTabNormalMarkLst.RemoveAt(idx);
                            continue;
                        }

                        //Read from marker start offset till end of 8k block
                        lRemainingLen = ((long)m_arr7CTabNormalMarkLst[idx] + 8192) < PSTReaderManager.m_fileStream.Length ?
                                                8192 : PSTReaderManager.m_fileStream.Length - (long)m_arr7CTabNormalMarkLst[idx];

                        // Unlike validateCompressible7C, the bytes are checked as they lie in the
                        // file, with no decoding step.
                        byArrNormTab = PSTReaderManager.m_BinaryReader.ReadBytes((int)lRemainingLen);
                        if (byArrNormTab.Length != lRemainingLen)
                        {
                            m_arr7CTabNormalMarkLst.RemoveAt(idx);
                            continue;
                        }
                        strmNormTab = new MemoryStream(byArrNormTab);
                        if (strmNormTab == null)
                        {
                            m_arr7CTabNormalMarkLst.RemoveAt(idx);
                            continue;
                        }
                        brNormTab = new BinaryReader(strmNormTab);
                        if (brNormTab == null)
                        {

                            m_arr7CTabNormalMarkLst.RemoveAt(idx);
                            continue;
                        }

                        strmNormTab.Position = 0;
                        // The first 16-bit value gives the offset of the entry count and must lie
                        // within 0..lRemainingLen - 8.
                        iDataStartIdx = brNormTab.ReadInt16();        //i_Offset = offset of 2 bytes after 7c marker

                        if (iDataStartIdx < 0 || iDataStartIdx > lRemainingLen - 2 - 6)
                        {
                            m_arr7CTabNormalMarkLst.RemoveAt(idx);
                            continue;
                        }
                        strmNormTab.Position = iDataStartIdx;
                        iNumEntries = brNormTab.ReadInt16();

                        // A stored count of zero passes here, while the compressible check
                        // requires at least 1; the upper bound is the number of 16-bit slots after
                        // iDataStartIdx.
                        if (iNumEntries < 0 || iNumEntries > (lRemainingLen - iDataStartIdx) / 2)
                        {
                            m_arr7CTabNormalMarkLst.RemoveAt(idx);
                            continue;
                        }
                        // The stored count plus two gives the number of two-byte offsets, so a
                        // stored 1 means 3 entries, ending at iDataStartIdx + 6.
                        iNumEntries += 2;
                        iArrayBlockStartIdx = iNumEntries * 2;
                        iArrayBlockEndIdx = iDataStartIdx + iArrayBlockStartIdx; //Last offset in array


                        // An array end beyond the window drops the marker.
                        if (iArrayBlockEndIdx < 0 || iArrayBlockEndIdx > lRemainingLen)
                        {
                            m_arr7CTabNormalMarkLst.RemoveAt(idx);
                            continue;
                        }

                        // The last offset must be iDataStartIdx or one less; with iDataStartIdx
                        // 200 and a stored count of 1, the value at 206 must be 200 or 199.
                        strmNormTab.Position = iArrayBlockEndIdx;  //Read Last offset from offset array to find 
                        //packet offset in decrypted buffer
                        iRetVal = brNormTab.ReadInt16();

                        //SomTimes offset may have data portion+1 bytes as per odm
                        if ((iRetVal != (iDataStartIdx - 1)) && iRetVal != (iDataStartIdx))
                        {
                            m_arr7CTabNormalMarkLst.RemoveAt(idx);
                            continue;
                        }
                        lStartPos = iArrayBlockEndIdx + 2; //Packet header start Offset
                        // For that example lStartPos is 208; 208 + 16 = 224 rounds up to four
                        // 64-byte units, so lbid is 4 * 64 - 16 = 240.
                        ldelta = (lStartPos + 16) / 64 + ((lStartPos + 16) % 64 == 0 ? 0 : 1);

                        lbid = ldelta * 64 - 16;


                        strmNormTab.Position = lbid;
                        // The 16-bit value at lbid must equal lStartPos, 208 in the example;
                        // otherwise the marker is dropped.
                        iItemSize = brNormTab.ReadInt16();
                        if (iItemSize != lStartPos)
                        {
                            m_arr7CTabNormalMarkLst.RemoveAt(idx);
                            continue;
                        }

                        strmNormTab.Position = lbid + 8;
                        // The 64-bit value at lbid + 8 becomes the Id used as the dictionary key.
                        lSize = brNormTab.ReadInt64();

                        //Verify all entries in the array after array start offset 'x(16 bytes)' relative to offset 
                        // in decrypted buffer  
                        //and also verify all entries should be less than data start index
                        strmNormTab.Position = iDataStartIdx + 2;
                        // All offset entries must lie in 0..iDataStartIdx; the first bad one ends
                        // the loop and drops the marker.
                        guardForInvalidEntry = false;

                        for (iArrayIdx = 0; iArrayIdx < iNumEntries; iArrayIdx++)
                        {
                            iArrayEntry = brNormTab.ReadInt16();
                            if (iArrayEntry < 0 || iArrayEntry > iDataStartIdx)
                            {
                                guardForInvalidEntry = true;
                                break;
                            }
                        }
                        if (guardForInvalidEntry == true)
                        {
                            m_arr7CTabNormalMarkLst.RemoveAt(idx);
                            continue;
                        }


                        //Add valid offset in to temporary array
                        //Insert this offset in generic item tree 
                        //in place of duplicate propset RandID if it already exists
                        objgenitem = new GenericItem();
                        // The stored position is marker - 2, matching where the buffer began.
                        objgenitem.FileOffset = (long)m_arr7CTabNormalMarkLst[idx] - 2;
                        objgenitem.Id = lSize;
                        objgenitem.itemType = BlockType._7CNorType;
                        objgenitem.size = iItemSize;

                        // Same registration as the other validators: a new Id is added, and an
                        // existing Id receives this item in its ChildNodes.
                        if (PSTReaderManager.m_genericItemsDictList.TryGetValue(lSize, out objgenitemtemp))
                        {
                            bool isAlreadyExist = false;
                            if (objgenitem.ChildNodes != null)
                            {
                                foreach (GenericItem tempItem in objgenitem.ChildNodes)
                                {
                                    if (tempItem.FileOffset == objgenitem.FileOffset && tempItem.size == objgenitem.size)
                                    {
                                        isAlreadyExist = true;
                                        break;
                                    }
                                }
                            }
                            if (!isAlreadyExist)
                            {
                                if (objgenitemtemp.ChildNodes == null)
                                    objgenitemtemp.ChildNodes = new ArrayList();
                                objgenitemtemp.ChildNodes.Add(objgenitem);
                            }
                        }
                        else
                        {
                            PSTReaderManager.m_genericItemsDictList.Add(objgenitem.Id, objgenitem);
                        }
                    }
                    catch (Exception)
                    {
                        //invalid marker data is discarded
                        m_arr7CTabNormalMarkLst.RemoveAt(idx);
                        // Any exception, such as a read past the window, removes only this marker.
                        continue;
                    }
                }

                // The rejected count is the initial count minus what remains in
                // m_arr7CTabNormalMarkLst.
                iNewFinalCount = m_arr7CTabNormalMarkLst.Count;
                PSTReaderManager.m_objLogFile.Info("validateNormal7C : Normal 7C markers verified successfully; Initial Count = " + iOldInitialCount + " Final Count = " + iNewFinalCount +
                   " Rejected Node = " + (iOldInitialCount - iNewFinalCount));

                return true;
            }
            catch (Exception exp)
            {
                // Reached only for failures outside the per-marker try; the method returns false.
                PSTReaderManager.m_objLogFile.Fatal("validateNormal7C : Exception validating Normal 7C marker object; Exception : " +
                    exp.Message);

                return false;
            }
        }

        /// <summary>
        /// this will scan the input file for page markers specified by the PST format
        /// Marker 0x8080 : offset is added to the index marker list
        /// Marker 0x8181 : offset is added to the descriptor marker list
        /// All other marker lists are reset
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool findObjectsMarker()
        {
            //Create and clear LeafNodeDictionary
            LeafNodeDictionary<long, long> AMPgOffsets = new LeafNodeDictionary<long, long>();
            LeafNodeDictionary<long, long> PMPgOffsets = new LeafNodeDictionary<long, long>();
            LeafNodeDictionary<long, long> BCTabNormOffsets = new LeafNodeDictionary<long, long>();
            LeafNodeDictionary<long, long> BCTabCompOffsets = new LeafNodeDictionary<long, long>();
            LeafNodeDictionary<long, long> BCTabHighOffsets = new LeafNodeDictionary<long, long>();
            LeafNodeDictionary<long, long> BTabNormOffsets = new LeafNodeDictionary<long, long>();
            LeafNodeDictionary<long, long> BTabCompOffsets = new LeafNodeDictionary<long, long>();
            LeafNodeDictionary<long, long> BTabHighOffsets = new LeafNodeDictionary<long, long>();
            LeafNodeDictionary<long, long> _7CTabNormOffsets = new LeafNodeDictionary<long, long>();
            LeafNodeDictionary<long, long> _7CTabCompOffsets = new LeafNodeDictionary<long, long>();
            LeafNodeDictionary<long, long> XBlockOffsets = new LeafNodeDictionary<long, long>();
            LeafNodeDictionary<long, long> XXBlockOffsets = new LeafNodeDictionary<long, long>();
            LeafNodeDictionary<long, long> SLBlockOffsets = new LeafNodeDictionary<long, long>();
            LeafNodeDictionary<long, long> SIBlockOffsets = new LeafNodeDictionary<long, long>();


            // Each pass reads up to 102400 bytes from the shared stream.
            int iBuffSize = 102400;
            ushort val = 0;
            byte[] bufferArray = null;
            Stream objStream = null;
            BinaryReader objBinReader = null;
            int percentCompleted = 0;
            int prevPercentComp = 0;

            //Reset & Initialize markers lists
            PSTReaderManager.m_arrDescMarkLst = new ArrayList();
            // Every marker list, including those the validators read, is replaced by a new empty
            // ArrayList; this method stores hits only in the index and descriptor lists, so the
            // others stay empty here.
            PSTReaderManager.m_arrIndexMarkLst = new ArrayList();
            m_arrAMapMarkLst = new ArrayList();
            m_arrPMapMarkLst = new ArrayList();
            m_arrBCTabNormalMarkLst = new ArrayList();
            m_arrBCTabCompMarkLst = new ArrayList();
            m_arrBCTabHighMarkLst = new ArrayList();
            m_arr7CTabNormalMarkLst = new ArrayList();
            m_arr7CTabCompMarkLst = new ArrayList();
            m_arr7CTabHighMarkLst = new ArrayList();
            m_arrXBlockMarkLst = new ArrayList();
            m_arrXXBlockMarkLst = new ArrayList();
            m_arrSLBlockMarkLst = new ArrayList();
            m_arrSIBlockMarkLst = new ArrayList();

            try
            {
                // The scan always starts at file offset 0 of the shared stream.
                PSTReaderManager.m_fileStream.Position = 0;
                long pos = 0;
                int i;
                // The loop ends when the position passes m_fileSize or ReadBytes returns nothing.
                while (PSTReaderManager.m_fileStream.Position <= PSTReaderManager.m_fileSize && (bufferArray =
                    PSTReaderManager.m_BinaryReader.ReadBytes(iBuffSize)).Length > 0)
                {
                    // A stop request is the only path that returns false.
                    if (PSTReaderManager.m_StopFlag)
                        return false;

                    try
                    {
                        objStream = new MemoryStream(bufferArray);
                        objBinReader = new BinaryReader(objStream);

                        // i stops one short of the end because each step reads two bytes; every
                        // byte offset, odd ones included, is tested.
                        for (i = 0; i < bufferArray.Length - 1; i++)
                        {
                            objStream.Position = i;
                            // ReadUInt16 is little-endian, but both marker values have two equal
                            // bytes, so byte order does not affect the match.
                            val = objBinReader.ReadUInt16();

                            switch (val)
                            {

                                // The position minus the buffer length is the file offset of
                                // bufferArray[0]; the recorded offset is 16 bytes before the
                                // marker, or the marker's own offset when it lies in the buffer's
                                // first 16 bytes. Example: with a buffer starting at file offset
                                // 0, a hit at i = 40 records 24 and a hit at i = 10 records 10.
                                case 0x8080:
                                    //File offset will be decremented by buffer length as it was already increased 
                                    //after writing start position of stream is at index 0
                                    pos = PSTReaderManager.m_fileStream.Position - bufferArray.Length + (i >= 16 ? i - 16 : i);
                                    PSTReaderManager.m_arrIndexMarkLst.Add(pos);
                                    break;
                                // Same offset computation as above, stored in the descriptor list.
                                case 0x8181:
                                    //File offset will be decremented by buffer length as it was already increased 
                                    //after writing start position of stream is at index 0
                                    pos = PSTReaderManager.m_fileStream.Position - bufferArray.Length + (i >= 16 ? i - 16 : i);
                                    PSTReaderManager.m_arrDescMarkLst.Add(pos);
                                    break;
                            }
                        }
                        // This scan covers 0-50 percent of progress: 30 MB into a 60 MB file it
                        // reports 25, and the callback fires only when the value grows.
                        percentCompleted = (int)(PSTReaderManager.m_fileStream.Position * 50 / PSTReaderManager.m_fileSize);
                        if (m_objItemFound != null && percentCompleted > prevPercentComp)
                        {
                            m_objItemFound(percentCompleted, 0);
                            prevPercentComp = percentCompleted;
                        }

                        //buffers read overlap
                        if (PSTReaderManager.m_fileSize - PSTReaderManager.m_fileStream.Position > 511)
                        {
                            // Steps back 511 bytes before the next read when more than 511 remain,
                            // so a marker split across two buffers is found in the next one.
                            PSTReaderManager.m_fileStream.Position = PSTReaderManager.m_fileStream.Position - 511;
                        }
                    }
                    catch (Exception exp)
                    {
                        // After an exception the loop continues only if the position is already
                        // past m_fileSize, where the while test then ends it; otherwise scanning
                        // stops.
                        PSTReaderManager.m_objLogFile.Fatal("findObjectsMarker: Exception at file offset : " +
                            PSTReaderManager.m_fileStream.Position + "file size : " + PSTReaderManager.m_fileSize + "; Exception 1: " + exp.Message);

                        //goto end of input file in case of end of file reached 
                        //while parsing last 8k byte array containing less number of bytes
                        if (PSTReaderManager.m_fileSize < PSTReaderManager.m_fileStream.Position)
                            continue;
                        else
                            break;
                    }
                }
                PSTReaderManager.m_objLogFile.Info("findObjectsMarker: File scanned successfully");


            }
            catch (Exception exp)
            {
                // Outer failures are logged, and the method still goes on to return true.
                PSTReaderManager.m_objLogFile.Fatal("findObjectsMarker: Exception scanning file; Exception 2: " + exp.Message);
            }
            AMPgOffsets.Clear();
            PMPgOffsets.Clear();
            BCTabNormOffsets.Clear();
            BCTabCompOffsets.Clear();
            BCTabHighOffsets.Clear();
            BTabNormOffsets.Clear();
            BTabCompOffsets.Clear();
            BTabHighOffsets.Clear();
            _7CTabNormOffsets.Clear();
            _7CTabCompOffsets.Clear();
            XBlockOffsets.Clear();
            XXBlockOffsets.Clear();
            SLBlockOffsets.Clear();
            SIBlockOffsets.Clear();
            // Returns true whenever no stop request was seen, even after a logged failure.
            return true;
        }

        /// <summary>
        /// this will scan the portion of the input file assigned to this thread for page markers
        /// Marker 0x8080 : offset is added to the index marker list
        /// Marker 0x8181 : offset is added to the descriptor marker list
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void findObjectsMarkerThread(object param)
        {
            ushort lMarkCode = 0;
            int iPercentCompleted = 0;
            int prevPercentComp = 0;
            byte[] bufferArray = null;
            Stream objStream = null;
            BinaryReader objBinReader = null;
            // param must be a threadParam that supplies this thread's own stream, its start and
            // end offsets, and the doneEvent signalled when the thread finishes.
            threadParam tp = (threadParam)param;

            //Create file stream object to use unique locator of thread
            //loacated at file offset where this thread will read
            FileStream fstream = tp.fstream;
            // The reader wraps the thread's own stream, so threads do not move each other's
            // positions or the shared PSTReaderManager stream.
            BinaryReader objReader = new BinaryReader((Stream)fstream);

            try
            {
                fstream.Position = tp.startPos;

                int i;
                long pos = 0;

                // Reads 256 KB at a time while the stream position has not passed endPos.
                while (fstream.Position <= tp.endPos && (bufferArray =
                    objReader.ReadBytes(262144)).Length > 0)
                {
                    // On a stop request doneEvent is signalled before returning, as on the other
                    // exits from the try.
                    if (PSTReaderManager.m_StopFlag)
                    {
                        tp.doneEvent.Set();
                        return;
                    }
                    try
                    {
                        objStream = new MemoryStream(bufferArray);
                        objBinReader = new BinaryReader(objStream);

                        // The loop also stops once the file offset of i reaches endPos - 2; with
                        // endPos 1000 the last tested offset is 997.
                        for (i = 0; i < bufferArray.Length - 1 && fstream.Position - bufferArray.Length + i <
                            (tp.endPos - 2); i++)
                        {
                            objStream.Position = i;
                            lMarkCode = objBinReader.ReadUInt16();

                            switch (lMarkCode)
                            {

                                case 0x8080:
                                    // lock (this) serializes appends from all threads of this
                                    // reader to the shared lists.
                                    lock (this)
                                    {
                                        //File offset will be decremented by buffer length as it was already increased 
                                        //after writing start position of stream is at index 0
                                        pos = fstream.Position - bufferArray.Length + i;
                                        // Unlike findObjectsMarker, the recorded offset is the
                                        // marker's own position, with no 16-byte adjustment.
                                        PSTReaderManager.m_arrIndexMarkLst.Add(pos);
                                    }
                                    break;
                                case 0x8181:
                                    lock (this)
                                    {
                                        //File offset will be decremented by buffer length as it was already increased 
                                        //after writing start position of stream is at index 0
                                        pos = fstream.Position - bufferArray.Length + i;
                                        PSTReaderManager.m_arrDescMarkLst.Add(pos);
                                    }
                                    break;
                            }
                        }
                        // 50 / m_iNoOfThreads is integer division, so with 3 threads each portion
                        // contributes up to 16; a thread three quarters through its range reports
                        // 12.
                        iPercentCompleted = (int)(((fstream.Position - tp.startPos) * (50 / m_iNoOfThreads) / (tp.endPos - tp.startPos)));
                        if (iPercentCompleted > prevPercentComp)
                        {
                            // Only the increase since this thread's last report is added to
                            // m_iThreadProgressBar, under the lock, so the shared total is the sum
                            // of all threads' progress.
                            lock (this)
                            {
                                //Each thread adds the progress of its own allocated portion
                                m_iThreadProgressBar += iPercentCompleted - prevPercentComp;
                                if (m_objItemFound != null)
                                {
                                    m_objItemFound(m_iThreadProgressBar, 0);
                                }
                            }
                            prevPercentComp = iPercentCompleted;
                        }
                        //buffers read overlap
                        if (tp.endPos - (fstream.Position - 1) > 2)
                        {
                            // Steps back one byte so a marker straddling two reads is still seen,
                            // but only while more than two bytes of the range remain.
                            fstream.Position = fstream.Position - 1;
                        }

                    }
                    catch (Exception exp)
                    {
                        // pos holds the last marker offset this thread recorded, or 0 if none;
                        // while the stream is still inside the range, it is moved back there and
                        // reading resumes.
                        PSTReaderManager.m_objLogFile.Fatal("findObjectsMarker: Exception at file offset : " +
                            fstream.Position + "file size : " + PSTReaderManager.m_fileSize + "; Exception 1: " + exp.Message);

                        //goto end of input file in case of end of file reached 
                        //while parsing last 8k byte array containing less number of bytes
                        if (fstream.Position < tp.endPos)
                        {
                            fstream.Position = pos; /*Reposition to last found index*/
                            continue;
                        }
                        else
                            break;
                    }
                }
                // Signalled once the loop ends normally or breaks.
                tp.doneEvent.Set();
                PSTReaderManager.m_objLogFile.Info("findObjectsMarker: File scanned successfully from " + tp.startPos + " to " + tp.endPos);

            }
            catch (Exception exp)
            {
                // Outer failures are logged and doneEvent is still signalled.
                PSTReaderManager.m_objLogFile.Fatal("findObjectsMarker: Exception scanning file; Exception 2: " + exp.Message);
                tp.doneEvent.Set();
            }
        }  //findObjectsMarkerThread


        /// <summary>
        /// Rewrites a field value so it cannot break the comma-separated layout: line breaks become
        /// ';' (a lone '\r' becomes a space), both quote marks become '`', and commas become ';'.
        /// Example on Windows: a\r\nb,"c" becomes a;b;`c`.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void removeInvalidCharacters(ref string f_strTempValue)
        {
            // A null argument makes Contains throw; the empty catch swallows it and the reference
            // stays null.
            try
            {
                // Environment.NewLine is replaced first so a \r\n pair on Windows yields one ';'
                // rather than a space followed by ';'.
                if (f_strTempValue.Contains(Environment.NewLine))
                {
                    f_strTempValue = f_strTempValue.Replace(Environment.NewLine, ";");
                }
                if (f_strTempValue.Contains("\n"))
                {
                    f_strTempValue = f_strTempValue.Replace("\n", ";");
                }
                // Any '\r' left after the newline replacements is not part of a pair and becomes a
                // space.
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
                // Commas are replaced last; the values written by exportDataTableToCSV are not
                // quoted, so an embedded comma would otherwise split the field.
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
        /// Writes the table to p_strDestPath as comma-separated text, header first, skips columns
        /// named in p_arrStrIgnoreColNames, and reports row progress through m_objExportProgress;
        /// returns false on a null table, an empty path or a failure outside row writing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool exportDataTableToCSV(DataTable p_dataTableObj, string p_strDestPath, string[] p_arrStrIgnoreColNames)
        {
            int iCount = 0;
            int iPercentCompleted = 0;
            int iColCount = 0;
            int iIndex = -1;
            bool[] bIgnoreIndex = null;
            string strTemp = "";
            StreamWriter sw = null;
            // A null table or empty path returns false before any file is touched; a null path
            // gets past this test and fails in the StreamWriter constructor, landing in the catch.
            if (p_dataTableObj == null || p_strDestPath == string.Empty)
            {
                return false;
            }
            try
            {
                // The StreamWriter constructor creates the target file or overwrites an existing
                // one.
                sw = new StreamWriter(p_strDestPath);
                if (sw == null)
                {
                    return false;
                }
                // A table with no columns returns true without writing a header or any rows.
                iColCount = p_dataTableObj.Columns.Count;
                if (iColCount <= 0)
                {
                    return true;
                }
                // bIgnoreIndex marks the columns to skip; names that Columns.IndexOf cannot find
                // are ignored.
                bIgnoreIndex = new bool[iColCount];
                if (p_arrStrIgnoreColNames != null)
                {
                    foreach (string item in p_arrStrIgnoreColNames)
                    {
                        iIndex = -1;
                        if ((iIndex = p_dataTableObj.Columns.IndexOf(item)) != -1)
                        {
                            bIgnoreIndex[iIndex] = true;
                        }
                    }
                }
                //For Headers
                for (int j = 0; j < iColCount; j++)
                {
                    if (!bIgnoreIndex[j])
                    {
                        // Header cells are the columns written through their ToString.
                        sw.Write(p_dataTableObj.Columns[j]);
                        if (j < iColCount - 1)
                        {
                            sw.Write(",");
                        }
                    }
                }
                // sw.NewLine ends the header line.
                sw.Write(sw.NewLine);

                foreach (DataRow itemRow in p_dataTableObj.Rows)
                {
                    try
                    {
                        //Foreach value in every row
                        for (int j = 0; j < iColCount; j++)
                        {
                            if (!bIgnoreIndex[j])
                            {
                                // A DBNull value leaves an empty field; other values are converted
                                // with ToString and passed through removeInvalidCharacters so
                                // embedded commas, quotes and line breaks cannot split the field.
                                strTemp = "";
                                //If Value is not DBNULL
                                if (!(Convert.IsDBNull(itemRow[j])))
                                {
                                    strTemp = itemRow[j].ToString();
                                    removeInvalidCharacters(ref strTemp);
                                    sw.Write(strTemp);
                                }
                                if (j < iColCount - 1)
                                {
                                    sw.Write(",");
                                }                            
                            }
                        }
                        sw.Write(sw.NewLine);
                    }
                    catch (Exception exp)
                    {
                        // A failing row is logged with its index; the rest of that row, including
                        // its line break, is not written, and later rows continue.
                        PSTReaderManager.m_objLogFile.Fatal("exportDataTableToCSV: Exception exporting contacts no:" + iCount +
                           "; Exception 1: " + exp.Message);
                    }
                    iCount++;
                    // Progress is rows done over total in whole percent, so row 3 of 8 reports 37;
                    // Rows.Count is at least 1 inside this loop, so there is no division by zero.
                    iPercentCompleted = iCount * 100 / p_dataTableObj.Rows.Count;
                    if (m_objExportProgress != null)
                    {
                         m_objExportProgress.Invoke(iPercentCompleted, 0);
                    }
                }
                if (sw != null)
                {
                    // Closing flushes the buffered text to the file.
                    sw.Close();
                }
                // A final 100 is reported even when some rows failed.
                iPercentCompleted = 100;
                if (m_objExportProgress != null)
                {
                    m_objExportProgress.Invoke(iPercentCompleted, 0);
                }
                return true;
            }
            catch (Exception exp)
            {
                // On failure the writer is closed so the file handle is released, and false is
                // returned.
                if (sw != null)
                {
                    sw.Close();
                }
                PSTReaderManager.m_objLogFile.Fatal("exportDataTableToCSV: Exception exporting contacts no:" + iCount +
                           "; Exception 2: " + exp.Message);
                return false;
            }
        }
    }
}
