/*
 * Scans candidate B-tree node positions gathered earlier in m_arrDescMarkLst and
 * m_arrIndexMarkLst. For each position it checks the bytes around it against fixed header values,
 * removes positions that fail, and hands each surviving 512-byte block to a leaf reader that fills
 * m_uniqueDescDictList or m_uniqueIndexDictList. The descriptor validators then rebuild
 * m_allFolderIDList and m_allMessageList from the low five bits of each collected key, and add
 * plausible parent ids as extra folders. The thread variants take a threadParam with their own
 * FileStream, report progress through m_objItemFound and set doneEvent on exit, while
 * validateDescNode uses the shared m_fileStream and returns a bool. For the 32-bit index layout,
 * getCorrectOffset32Bit first sets m_lngOffsetDiff, which readIndexLeafNode32Bit then adds to
 * every entry offset it reads.
 */
using System;
using System.IO;
using log4net;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;

namespace PrinoVex.Recovery.Email
{
    public partial class PSTReader32Bit : PSTReaderManager
    {
        #region Validate Desc Thread 32Bit

        /// <summary>
        /// Thread body for the 32-bit descriptor layout. param must be a threadParam, and its
        /// fstream is read through a new BinaryReader. Each mark is treated as the position 500
        /// bytes into a 512-byte block. Marks whose header fails are removed from m_arrDescMarkLst,
        /// and the rest are parsed into m_uniqueDescDictList. After the loop, the folder and
        /// message id lists are rebuilt from that dictionary and two final progress steps are
        /// reported.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void validateDescNodeThread32Bit(object param)
        {
            Byte bytNextlevel = 0;
            Byte bytItemCount = 0;
            Byte byteLevel = 0;
            int intNodeCRC = 0;
            int intTempCount = 0;
            int intInitialCnt = 0;

            // iProgressbar2 holds the last step already reported (0 to 8), so only the increase
            // since then is added to the shared m_iThreadProgressBar.
            int iProgressbar1 = 0;
            int iProgressbar2 = 0;

            threadParam tParam = (threadParam)param;
            FileStream fs = tParam.fstream;
            BinaryReader br = new BinaryReader(fs);

            try
            {
                // Count before any removals, kept only for the summary log line after the loop.
                intTempCount = m_arrDescMarkLst.Count;

                // Walking backwards lets RemoveAt drop the current mark without shifting the marks
                // that are still to be visited.
                for (int intDesc = m_arrDescMarkLst.Count - 1; intDesc >= 0; intDesc--)
                {
                    // A stop request is checked between marks; doneEvent is still set so whatever
                    // waits on it is released, and the list stays partly pruned.
                    if (m_StopFlag == true)
                    {
                        tParam.doneEvent.Set();
                        return;
                    }

                    try
                    {
                        // Keeps a mark only if the whole 512-byte block lies inside the file: the
                        // block starts 500 bytes before the mark and ends 12 bytes after it. A
                        // mark at 1000 needs 1000 - 500 >= 0 and a file length of at least 1012.
                        if ((((long)m_arrDescMarkLst[intDesc]) - 500) < 0 || ((long)m_arrDescMarkLst[intDesc] + 12) > fs.Length)
                        {
                            m_arrDescMarkLst.RemoveAt(intDesc);
                            continue;
                        }

                        bytItemCount = 0;
                        bytNextlevel = 0;
                        Byte byPadding2 = 0;
                        byteLevel = 255;

                        intNodeCRC = 0;

                        // The header bytes sit at offsets 496 to 499 of the block (mark - 4 to
                        // mark - 1) and are read in sequence: item count first, then three bytes
                        // that must each hold one fixed value.
                        fs.Position = (long)m_arrDescMarkLst[intDesc] - 4;
                        bytItemCount = br.ReadByte();
                        // Only item counts from 0 to 31 pass in this layout.
                        if (bytItemCount < 0 || bytItemCount > 31)
                        {
                            m_arrDescMarkLst.RemoveAt(intDesc);
                            continue;
                        }

                        bytNextlevel = br.ReadByte();
                        // The second header byte must be 0x1F.
                        if (bytNextlevel != 0x1F)
                        {
                            m_arrDescMarkLst.RemoveAt(intDesc);
                            continue;
                        }

                        byPadding2 = br.ReadByte();
                        // The third header byte must be 0x10.
                        if (byPadding2 != 0x10)
                        {
                            m_arrDescMarkLst.RemoveAt(intDesc);
                            continue;
                        }

                        byteLevel = br.ReadByte();
                        // Only level 0 passes, so only blocks whose level byte is zero reach the
                        // leaf reader.
                        if (byteLevel != 0x00)
                        {
                            m_arrDescMarkLst.RemoveAt(intDesc);
                            continue;
                        }

                        // The CRC is read from offset 508 of the block (mark + 8), skipping the
                        // four bytes after the level byte.
                        fs.Position = (long)m_arrDescMarkLst[intDesc] + 8;
                        intNodeCRC = br.ReadInt32();

                        BtreeDescNode desc = new BtreeDescNode();

                        // Block start, recorded as FileOffset; the full 512 bytes from here are
                        // copied into Data.
                        fs.Position = (long)m_arrDescMarkLst[intDesc] - 500;
                        desc.FileOffset = fs.Position;
                        desc.Level = byteLevel;
                        desc.ItemCount = bytItemCount;
                        desc.NodeCRC = intNodeCRC;
                        desc.Childs = new ArrayList();

                        desc.Data = br.ReadBytes(512);

                        // ReadBytes moved the stream 512 bytes past the block start.
                        // readDescLeafNode32bit reads from the current position, so the stream is
                        // set back to the block's first byte before the call.
                        fs.Position = (long)m_arrDescMarkLst[intDesc] - 500;
                        // The lock is held while this block's entries are merged into the shared
                        // m_uniqueDescDictList.
                        lock (this)
                        {
                            this.readDescLeafNode32bit(m_uniqueDescDictList, desc, br, fs);
                        }
                    }
                    catch (Exception)
                    {
                        // Any read or parse failure for this mark counts as a rejection, and the
                        // loop continues with the next mark.
                        m_arrDescMarkLst.RemoveAt(intDesc);
                        continue;
                    }

                    // Maps loop progress onto 0 to 8. With 100 marks and intDesc at 50, (100 - 50)
                    // * 8 / 100 = 4, and on the last mark intDesc is 0, which gives 8. Rejected
                    // marks skip this step through continue and also shrink Count, so the step is
                    // approximate.
                    iProgressbar1 = (((m_arrDescMarkLst.Count - intDesc) * 8) / m_arrDescMarkLst.Count);
                    if (iProgressbar1 > iProgressbar2)
                    {
                        lock (this)
                        {
                            m_iThreadProgressBar += (iProgressbar1 - iProgressbar2);
                            if (m_objItemFound != null)
                                m_objItemFound(m_iThreadProgressBar, 0);
                        }
                        iProgressbar2 = iProgressbar1;
                    }
                }

                // Count after removals; the difference from intTempCount is logged as the number
                // of rejected nodes.
                intInitialCnt = m_arrDescMarkLst.Count;
                m_objLogFile.Info("validateDescNode : Desc nodes validated successfully; Initial Count = "
                                            + intTempCount.ToString() + " Final Count = "
                                            + intInitialCnt.ToString() + " Rejected Node = "
                                            + (intTempCount - intInitialCnt).ToString());

                // Both id lists are replaced rather than appended to, so they reflect
                // m_uniqueDescDictList exactly as it stands after this pass.
                m_allFolderIDList = new ArrayList();
                m_allMessageList = new ArrayList();

                int intNID = 0;
                // These local dictionaries serve as sets for duplicate checks; each key is stored
                // with itself as the value.
                LeafNodeDictionary<Int64, Int64> foldersDict = new LeafNodeDictionary<Int64, Int64>();
                LeafNodeDictionary<Int64, Int64> messagesDict = new LeafNodeDictionary<Int64, Int64>();
                LeafNodeDictionary<Int64, Int64> parentsDict = new LeafNodeDictionary<Int64, Int64>();

                foreach (KeyValuePair<Int64, BTreeDescLeafNode> pair in m_uniqueDescDictList)
                {
                    // The low five bits of the key select the list. For example, 290 (0x122) &
                    // 0x1F = 2 goes to folders, and 0x124 & 0x1F = 4 goes to messages; any other
                    // value is ignored.
                    intNID = (int)(pair.Key & 0x1F);

                    switch (intNID)
                    {
                        case 0x02:
                            if (foldersDict.ContainsKey(pair.Key) == false)
                            {
                                m_allFolderIDList.Add(pair.Key);
                                foldersDict.Add(pair.Key, pair.Key);

                                // Only parent ids from 290 to 2097187 become extra folder
                                // candidates. A parent already seen as a folder key at this point
                                // is not queued.
                                if (pair.Value.ParentID >= 290 && pair.Value.ParentID < 2097188)
                                {
                                    if (parentsDict.ContainsKey(pair.Value.ParentID) == false
                                            && foldersDict.ContainsKey(pair.Value.ParentID) == false)
                                        parentsDict.Add(pair.Value.ParentID, pair.Value.ParentID);
                                }
                            }
                            break;
                        case 0x04:
                            if (messagesDict.ContainsKey(pair.Key) == false)
                            {
                                m_allMessageList.Add(pair.Key);
                                messagesDict.Add(pair.Key, pair.Key);

                                // Message parents are checked only against parentsDict here; the
                                // pass below drops any that turned out to be folder keys.
                                if (pair.Value.ParentID >= 290 && pair.Value.ParentID < 2097188)
                                {
                                    if (parentsDict.ContainsKey(pair.Value.ParentID) == false)
                                        parentsDict.Add(pair.Value.ParentID, pair.Value.ParentID);
                                }
                            }
                            break;
                    }
                }

                // Appends each queued parent id that never appeared as a folder key, after the
                // real folders. A folder referred to only as a parent still gets an entry in
                // m_allFolderIDList this way.
                foreach (KeyValuePair<Int64, long> parentPair in parentsDict)
                {
                    if (foldersDict.ContainsKey(parentPair.Key) == false)
                    {
                        foldersDict.Add(parentPair.Key, parentPair.Key);
                        m_allFolderIDList.Add(parentPair.Key);
                    }
                }

                // These two steps follow the loop's 8, bringing this thread's share of progress to
                // 10.
                lock (this)
                {
                    m_iThreadProgressBar += 2;
                    m_objItemFound(m_iThreadProgressBar, 0);
                }

                foldersDict.Clear();
                messagesDict.Clear();
                parentsDict.Clear();
            }
            catch (Exception exc)
            {

                // A failure outside the per-mark handler is logged and ends the thread; the id
                // lists may be left partly built.
                m_objLogFile.Fatal("validateDescNode : Exception validating  index ode object; Exception : " + exc.Message);
                tParam.doneEvent.Set();
                return;
            }
            // The normal exit also sets doneEvent.
            tParam.doneEvent.Set();
        }

        #endregion

        #region Validate Desc Thread

        /// <summary>
        /// Thread body for the other descriptor layout. The flow matches
        /// validateDescNodeThread32Bit, with these differences: the block starts 496 bytes before
        /// the mark, the header occupies offsets 488 to 495, the CRC is at offset 500, and
        /// readDescLeafNode is called without taking the lock.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void validateDescNodeThread(object param)
        {
            Byte bytNextlevel = 0;
            Byte bytItemCount = 0;
            Byte byteLevel = 0;
            int intNodeCRC = 0;
            int intInitialCnt = 0;
            int intFinalCnt = 0;
            
            // iProgressbar2 holds the last reported step (0 to 8), so only the increase is added
            // to the shared counter.
            int iProgressbar1 = 0;
            int iProgressbar2 = 0;

            threadParam tParam = (threadParam)param;
            FileStream fs = tParam.fstream;
            BinaryReader br = new BinaryReader(fs);

            try
            {
                // Count before removals, used for the log line.
                intInitialCnt = m_arrDescMarkLst.Count;

                // Iterating from the end keeps RemoveAt from shifting the marks not yet visited.
                for (int intDesc = m_arrDescMarkLst.Count - 1; intDesc >= 0; intDesc--)
                {
                    // doneEvent is set on a stop as well, so a waiter is released.
                    if (m_StopFlag == true)
                    {
                        tParam.doneEvent.Set();
                        return;
                    }
                    try
                    {
                        // The 512-byte block runs from mark - 496 to mark + 16. A mark at 1000
                        // needs 1000 - 496 >= 0 and a file length of at least 1016.
                        if ((((long)m_arrDescMarkLst[intDesc]) - 496) < 0 || ((long)m_arrDescMarkLst[intDesc] + 16) > fs.Length)
                        {
                            m_arrDescMarkLst.RemoveAt(intDesc);
                            continue;
                        }

                        bytItemCount = 0;
                        bytNextlevel = 0;
                        Byte byPadding2 = 0;
                        byteLevel = 255;
                        
                        intNodeCRC = 0;
                        int intPadding = 0;

                        // The header starts at offset 488 (mark - 8), in this order: item count (0
                        // to 15), a byte equal to 0x0F, a byte equal to 0x20, and the level byte,
                        // which must be 0.
                        fs.Position = (long)m_arrDescMarkLst[intDesc] - 8;
                        bytItemCount = br.ReadByte();
                        if (bytItemCount < 0 || bytItemCount > 15)
                        {
                            m_arrDescMarkLst.RemoveAt(intDesc);
                            continue;
                        }

                        bytNextlevel = br.ReadByte();
                        if (bytNextlevel != 0x0F)
                        {
                            m_arrDescMarkLst.RemoveAt(intDesc);
                            continue;
                        }

                        byPadding2 = br.ReadByte();
                        if (byPadding2 != 0x20)
                        {
                            m_arrDescMarkLst.RemoveAt(intDesc);
                            continue;
                        }

                        byteLevel = br.ReadByte();
                        if (byteLevel != 0x00)
                        {
                            m_arrDescMarkLst.RemoveAt(intDesc);
                            continue;
                        }

                        // The next four bytes (offsets 492 to 495) must read as a zero Int32, or
                        // the mark is rejected.
                        intPadding = br.ReadInt32();
                        if (intPadding != 0x00)
                        {
                            m_arrDescMarkLst.RemoveAt(intDesc);
                            continue;
                        }

                        // The CRC is read from offset 500 of the block (mark + 4).
                        fs.Position = (long)m_arrDescMarkLst[intDesc] + 4;
                        intNodeCRC = br.ReadInt32();

                        BtreeDescNode desc = new BtreeDescNode();

                        fs.Position = (long)m_arrDescMarkLst[intDesc] - 496;
                        desc.FileOffset = fs.Position;
                        desc.Level = byteLevel;
                        desc.ItemCount = bytItemCount;
                        desc.NodeCRC = intNodeCRC;
                        desc.Childs = new ArrayList();

                        // Copying the block into Data moves the stream past it, which is why the
                        // position is reset just below.
                        desc.Data = br.ReadBytes(512);

                        // readDescLeafNode starts reading at the current position, which must be
                        // the block start.
                        fs.Position = (long)m_arrDescMarkLst[intDesc] - 496;
                        readDescLeafNode(m_uniqueDescDictList, desc, br, fs);
                    }
                    catch (Exception)
                    {
                        // A failure while reading or parsing this mark rejects only that mark.
                        m_arrDescMarkLst.RemoveAt(intDesc);
                        continue;
                    }

                    // Same 0 to 8 scale as the 32-bit thread. For example, 20 marks with intDesc
                    // at 15 gives (20 - 15) * 8 / 20 = 2.
                    iProgressbar1 = (((m_arrDescMarkLst.Count - intDesc) * 8) / m_arrDescMarkLst.Count);
                    if (iProgressbar1 > iProgressbar2)
                    {
                        lock (this)
                        {
                            m_iThreadProgressBar += (iProgressbar1 - iProgressbar2);
                            if (m_objItemFound != null)
                                m_objItemFound(m_iThreadProgressBar, 0);
                        }
                        iProgressbar2 = iProgressbar1;
                    }
                }

                // Count after removals, logged along with the number rejected.
                intFinalCnt = m_arrDescMarkLst.Count;
                m_objLogFile.Info("validateDescNode : Desc nodes validated successfully; Initial Count = "
                                            + intInitialCnt.ToString() + " Final Count = "
                                            + intFinalCnt.ToString() + " Rejected Node = "
                                            + (intInitialCnt - intFinalCnt).ToString());

                // The folder and message lists are rebuilt from scratch out of
                // m_uniqueDescDictList.
                m_allFolderIDList = new ArrayList();
                m_allMessageList = new ArrayList();

                int intNID = 0;
                LeafNodeDictionary<Int64, Int64> foldersDict = new LeafNodeDictionary<Int64, Int64>();
                LeafNodeDictionary<Int64, Int64> messagesDict = new LeafNodeDictionary<Int64, Int64>();
                LeafNodeDictionary<Int64, Int64> parentsDict = new LeafNodeDictionary<Int64, Int64>();

                foreach (KeyValuePair<Int64, BTreeDescLeafNode> pair in m_uniqueDescDictList)
                {
                    // Key & 0x1F picks the kind: 2 is a folder, 4 is a message, and other values
                    // are skipped.
                    intNID = (int)(pair.Key & 0x1F);

                    switch (intNID)
                    {
                        case 0x02:
                            if (foldersDict.ContainsKey(pair.Key) == false)
                            {
                                m_allFolderIDList.Add(pair.Key);
                                foldersDict.Add(pair.Key, pair.Key);

                                // Parent ids from 290 to 2097187 are queued unless they are
                                // already queued or already known as a folder.
                                if (pair.Value.ParentID >= 290 && pair.Value.ParentID < 2097188)
                                {
                                    if (parentsDict.ContainsKey(pair.Value.ParentID) == false 
                                            && foldersDict.ContainsKey(pair.Value.ParentID) == false)
                                        parentsDict.Add(pair.Value.ParentID, pair.Value.ParentID);
                                }
                            }
                            break;
                        case 0x04:
                            if (messagesDict.ContainsKey(pair.Key) == false)
                            {
                                m_allMessageList.Add(pair.Key);
                                messagesDict.Add(pair.Key, pair.Key);

                                if (pair.Value.ParentID >= 290 && pair.Value.ParentID < 2097188)
                                {
                                    // For messages only parentsDict is checked; folder keys are
                                    // filtered out in the pass below.
                                    if (parentsDict.ContainsKey(pair.Value.ParentID) == false)
                                        parentsDict.Add(pair.Value.ParentID, pair.Value.ParentID);
                                }
                            }
                            break;
                    }
                }

                // Adds each queued parent that is not a folder key to the end of
                // m_allFolderIDList.
                foreach (KeyValuePair<Int64, long> parentPair in parentsDict)
                {
                    if (foldersDict.ContainsKey(parentPair.Key) == false)
                    {
                        foldersDict.Add(parentPair.Key, parentPair.Key);
                        m_allFolderIDList.Add(parentPair.Key);
                    }
                }

                // The final 2 steps bring the total for this thread to 10.
                lock (this)
                {
                    m_iThreadProgressBar += 2;
                    m_objItemFound(m_iThreadProgressBar, 0);
                }

                foldersDict.Clear();
                messagesDict.Clear();
                parentsDict.Clear();
            }
            catch (Exception exc)
            {

                // The error is logged, and doneEvent is set before returning.
                m_objLogFile.Fatal("validateDescNode : Exception validating  index ode object; Exception : " + exc.Message);
                tParam.doneEvent.Set();
                return;
            }
            tParam.doneEvent.Set();
        }

        #endregion

        #region Validate Desc Node

        /// <summary>
        /// Runs the same checks and folder/message classification as validateDescNodeThread,
        /// synchronously on the shared m_fileStream and m_BinaryReader, and reports no progress.
        /// Returns false on a stop request or an outer exception, and true otherwise. m_fileStream
        /// is left wherever the last read ended.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool validateDescNode()
        {
            Byte bytNextlevel = 0;
            Byte bytItemCount = 0;
            Byte byteLevel = 0;
            int intNodeCRC = 0;
            int intInitialCnt = 0;
            int intFinalCnt = 0;
            try
            {
                // Count before removals, used for the log line.
                intInitialCnt = m_arrDescMarkLst.Count;

                // Backward iteration keeps RemoveAt from disturbing the marks not yet visited.
                for (int intDesc = m_arrDescMarkLst.Count - 1; intDesc >= 0; intDesc--)
                {
                    // On a stop, the method returns false without logging, and the list stays
                    // partly pruned.
                    if (m_StopFlag == true)
                        return false;

                    try
                    {
                        // The block from mark - 496 to mark + 16 must fit inside m_fileStream.
                        if ((((long)m_arrDescMarkLst[intDesc]) - 496) < 0 || ((long)m_arrDescMarkLst[intDesc] + 16) > m_fileStream.Length)
                        {
                            m_arrDescMarkLst.RemoveAt(intDesc);
                            continue;
                        }

                        bytItemCount = 0;
                        bytNextlevel = 0;
                        Byte byPadding2 = 0;
                        byteLevel = 255;

                        intNodeCRC = 0;
                        int intPadding = 0;

                        // The header at offset 488 holds the item count (0 to 15), then 0x0F, 0x20
                        // and level 0, followed by four zero bytes.
                        m_fileStream.Position = (long)m_arrDescMarkLst[intDesc] - 8;
                        bytItemCount = m_BinaryReader.ReadByte();
                        if (bytItemCount < 0 || bytItemCount > 15)
                        {
                            m_arrDescMarkLst.RemoveAt(intDesc);
                            continue;
                        }

                        bytNextlevel = m_BinaryReader.ReadByte();
                        if (bytNextlevel != 0x0F)
                        {
                            m_arrDescMarkLst.RemoveAt(intDesc);
                            continue;
                        }

                        byPadding2 = m_BinaryReader.ReadByte();
                        if (byPadding2 != 0x20)
                        {
                            m_arrDescMarkLst.RemoveAt(intDesc);
                            continue;
                        }

                        byteLevel = m_BinaryReader.ReadByte();
                        if (byteLevel != 0x00)
                        {
                            m_arrDescMarkLst.RemoveAt(intDesc);
                            continue;
                        }

                        intPadding = m_BinaryReader.ReadInt32();
                        if (intPadding != 0x00)
                        {
                            m_arrDescMarkLst.RemoveAt(intDesc);
                            continue;
                        }

                        // The CRC comes from offset 500 of the block.
                        m_fileStream.Position = (long)m_arrDescMarkLst[intDesc] + 4;
                        intNodeCRC = m_BinaryReader.ReadInt32();

                        BtreeDescNode desc = new BtreeDescNode();

                        m_fileStream.Position = (long)m_arrDescMarkLst[intDesc] - 496;
                        desc.FileOffset = m_fileStream.Position;
                        desc.Level = byteLevel;
                        desc.ItemCount = bytItemCount;
                        desc.NodeCRC = intNodeCRC;
                        desc.Childs = new ArrayList();

                        // Reading the 512 bytes advances the shared stream; the next line moves it
                        // back.
                        desc.Data = m_BinaryReader.ReadBytes(512);

                        m_fileStream.Position = (long)m_arrDescMarkLst[intDesc] - 496;
                        // readDescLeafNode starts from m_fileStream's current position, the block
                        // start.
                        readDescLeafNode(m_uniqueDescDictList, desc, m_BinaryReader, m_fileStream);
                    }
                    catch (Exception)
                    {
                        // A failure on one mark only removes that mark.
                        m_arrDescMarkLst.RemoveAt(intDesc);
                        continue;
                    }
                }

                // Count after removals, logged with the rejected total.
                intFinalCnt = m_arrDescMarkLst.Count;
                m_objLogFile.Info("validateDescNode : Desc nodes validated successfully; Initial Count = "
                                            + intInitialCnt.ToString() + " Final Count = "
                                            + intFinalCnt.ToString() + " Rejected Node = "
                                            + (intInitialCnt - intFinalCnt).ToString());

                // The id lists are rebuilt from m_uniqueDescDictList.
                m_allFolderIDList = new ArrayList();
                m_allMessageList = new ArrayList();

                int intNID = 0;
                LeafNodeDictionary<Int64, Int64> foldersDict = new LeafNodeDictionary<Int64, Int64>();
                LeafNodeDictionary<Int64, Int64> messagesDict = new LeafNodeDictionary<Int64, Int64>();
                LeafNodeDictionary<Int64, Int64> parentsDict = new LeafNodeDictionary<Int64, Int64>();

                foreach (KeyValuePair<Int64, BTreeDescLeafNode> pair in m_uniqueDescDictList)
                {
                    // The low five bits choose the kind: 2 is a folder, 4 is a message.
                    intNID = (int)(pair.Key & 0x1F);

                    switch (intNID)
                    {
                        case 0x02:
                            if (foldersDict.ContainsKey(pair.Key) == false)
                            {
                                m_allFolderIDList.Add(pair.Key);
                                foldersDict.Add(pair.Key, pair.Key);

                                // Parent ids from 290 to 2097187 are queued for the folder pass
                                // below.
                                if (pair.Value.ParentID >= 290 && pair.Value.ParentID < 2097188)
                                {
                                    if (parentsDict.ContainsKey(pair.Value.ParentID) == false 
                                            && foldersDict.ContainsKey(pair.Value.ParentID) == false)
                                        parentsDict.Add(pair.Value.ParentID, pair.Value.ParentID);
                                }
                            }
                            break;
                        case 0x04:
                            if (messagesDict.ContainsKey(pair.Key) == false)
                            {
                                m_allMessageList.Add(pair.Key);
                                messagesDict.Add(pair.Key, pair.Key);

                                if (pair.Value.ParentID >= 290 && pair.Value.ParentID < 2097188)
                                {
                                    if (parentsDict.ContainsKey(pair.Value.ParentID) == false)
                                        parentsDict.Add(pair.Value.ParentID, pair.Value.ParentID);
                                }
                            }
                            break;
                    }
                }

                // Queued parents not already folder keys are appended to m_allFolderIDList.
                foreach (KeyValuePair<Int64, long> parentPair in parentsDict)
                {
                    if (foldersDict.ContainsKey(parentPair.Key) == false)
                    {
                        foldersDict.Add(parentPair.Key, parentPair.Key);
                        m_allFolderIDList.Add(parentPair.Key);
                    }
                }

                foldersDict.Clear();
                messagesDict.Clear();
                parentsDict.Clear();
            }
            catch (Exception exc)
            {

                m_objLogFile.Fatal("validateDescNode : Exception validating  index ode object; Exception : " + exc.Message);
                // An outer exception is logged and reported as false.
                return false;
            }
            return true;
        }

        #endregion

        #region Get Correct Offset 32Bit

        /// <summary>
        /// Finds how far the 32-bit file's content is shifted from where its stored page offsets
        /// point. It reads up to the first 256000 bytes into memory and looks for the UInt16 0x8474
        /// at 0x45F4. If the value is found there, it returns true and leaves m_lngOffsetDiff
        /// unchanged. Otherwise it scans every byte position for a match followed by the required
        /// UInt32 and stores the difference between the two positions.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool getCorrectOffset32Bit()
        {
            byte[] bytFileData;
            long lngPrefetchOffset = 0x45F4; // 17908;

            UInt16 ui16Ptype;
            UInt32 ui32NextPageOffset;

            Stream filestrm = null;
            BinaryReader br = null;

            try
            {
                m_BinaryReader.BaseStream.Position = 0;
                // This moves m_BinaryReader's stream to byte 256000, or to the end of a shorter
                // file; code that relies on that reader's position afterwards must set it again.
                bytFileData = m_BinaryReader.ReadBytes(256000);
                filestrm = new MemoryStream(bytFileData);
                br = new BinaryReader(filestrm);

                filestrm.Seek(lngPrefetchOffset, SeekOrigin.Begin);
                ui16Ptype = br.ReadUInt16();
                if (ui16Ptype == 0x8474)
                {
                    return true;
                }

                // Tries every byte position, stopping 8 bytes short of the end to leave room for
                // the 2-byte value, 2 skipped bytes and a 4-byte value.
                for (int ijk = 0; ijk < filestrm.Length - 8; ijk++)
                {
                    filestrm.Seek(ijk, SeekOrigin.Begin);
                    ui16Ptype = br.ReadUInt16();
                    if (ui16Ptype == 0x8474)
                    {
                        // Skips the two bytes after the match, so the UInt32 is read from match +
                        // 4.
                        filestrm.Seek(2, SeekOrigin.Current);
                        ui32NextPageOffset = br.ReadUInt32();

                        // A match counts only when that UInt32 equals 0x4400. The shift is the
                        // found position minus 0x45F4: a match at 0x47F4 gives +0x200 (512), and
                        // one at 0x43F4 gives -0x200. A position equal to 0x45F4 never gets here,
                        // because the check above already returned.
                        if (ijk < lngPrefetchOffset && ui32NextPageOffset == 0x4400)
                        {
                            m_lngOffsetDiff = (ijk - lngPrefetchOffset);
                            break;
                        }
                        else if (ijk > lngPrefetchOffset && ui32NextPageOffset == 0x4400)
                        {
                            m_lngOffsetDiff = (ijk - lngPrefetchOffset);
                            break;
                        }
                    }
                }

                // After a break, ui16Ptype still holds 0x8474, so a shift was recorded and true is
                // returned.
                if (ui16Ptype == 0x8474)
                {
                    return true;
                }
            }
            catch (Exception exc)
            {
                // Both the message and the stack trace are logged before returning false.
                m_objLogFile.Fatal(exc.Message);
                m_objLogFile.Fatal(exc.StackTrace);
                return false;
            }

            // Reached when no accepted match was found; m_lngOffsetDiff keeps the value it had
            // before the call.
            return false;
        }

        #endregion

        #region Read Index Child Nodes 64 bit

        /// <summary>
        /// Reads up to ItemCount 24-byte entries from the stream's current position: an 8-byte Id,
        /// 8-byte Offset, 2-byte Size, 2 bytes kept as Unknown and a 4-byte AllocTableOffset.
        /// Matching entries are merged into p_DictionaryList by Id. The method returns false for a
        /// null argument, an ItemCount above 20 or a read failure, and entries merged before a
        /// failure stay in the dictionary.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool readIndexLeafNode(LeafNodeDictionary<Int64, BTreeIndexLeafNode> p_DictionaryList,
            BTreeIndexNode p_INode, BinaryReader p_binReader, FileStream p_fileStrm)
        {
            if (p_DictionaryList == null || p_binReader == null || p_fileStrm == null
                || p_INode.ItemCount < 0 || p_INode.ItemCount > 20)
            {
                m_objLogFile.Fatal("readIndexLeafNode : Some objects are uninitialized");
                return false;
            }

            BTreeIndexLeafNode inode;
            BTreeIndexLeafNode existingNode;
            bool blnNodefound;
            bool bReturn;
            try
            {
                // At most 20 entries are read; 20 * 24 = 480 bytes from the start position.
                for (int intItemCnt = 0; ((intItemCnt < 20) && (intItemCnt < p_INode.ItemCount)); intItemCnt++)
                {
                    inode = new BTreeIndexLeafNode();

                    // The position is taken before the fields are read, so FileOffset points at
                    // the entry's first byte.
                    inode.FileOffset = p_fileStrm.Position;

                    inode.Id = p_binReader.ReadInt64();
                    inode.Offset = p_binReader.ReadInt64();
                    inode.Size = p_binReader.ReadInt16();
                    inode.Unknown = p_binReader.ReadInt16();
                    inode.AllocTableOffset = p_binReader.ReadInt32();
                    inode.ChildNodes = null;

                    // An entry is kept only if its offset is from 18432 up to m_fileSize, its Id
                    // is at least 4 and its size is from 4 to 8192. Rejected entries are still
                    // consumed from the stream, so the next entry stays aligned.
                    if (inode.Offset < m_fileSize && inode.Id >= 0x04 &&
                        inode.Offset >= 18432 && inode.Size >= 4 && inode.Size <= 8192)
                    {

                        // For a repeated Id, the first entry stays as the dictionary value. A
                        // later entry with a different offset or size is added to that entry's
                        // ChildNodes, while an exact offset and size match with the entry or any
                        // of its children is dropped.
                        if (p_DictionaryList.TryGetValue(inode.Id, out existingNode) == true)
                        {
                            blnNodefound = false;

                            if (existingNode.Offset == inode.Offset && existingNode.Size == inode.Size)
                            {
                                blnNodefound = true;
                            }

                            if (blnNodefound == false && existingNode.ChildNodes != null)
                            {
                                foreach (BTreeIndexLeafNode chidItem in existingNode.ChildNodes)
                                {
                                    if (chidItem.Offset == inode.Offset && chidItem.Size == inode.Size)
                                    {
                                        blnNodefound = true;
                                        break;
                                    }
                                }
                            }

                            if (blnNodefound == false)
                            {
                                // ChildNodes is created on the first extra entry, so it stays null
                                // for Ids seen only once.
                                if (existingNode.ChildNodes == null)
                                {
                                    existingNode.ChildNodes = new ArrayList();
                                }

                                existingNode.ChildNodes.Add(inode);
                            }
                        }
                        else
                        {
                            p_DictionaryList.Add(inode.Id, inode);
                        }
                    }
                }
                bReturn = true;
            }
            catch (Exception exc)
            {
                m_objLogFile.Fatal("readIndexLeafNode : Exception reading index leaf nodes childs; Exception : " + exc.Message);
                bReturn = false;
            }
            return bReturn;
        }

        #endregion

        #region Read Index Child Nodes 32 bit

        /// <summary>
        /// The 32-bit counterpart reads up to 41 entries of 12 bytes each: a 4-byte Id, 4-byte
        /// Offset, 2-byte Size and 2-byte AllocTableOffset. Each offset is shifted by
        /// m_lngOffsetDiff, and an entry is stored only when validatePageTrailer32Bit accepts it. A
        /// null argument or an ItemCount above 41 returns false before anything is read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool readIndexLeafNode32Bit(LeafNodeDictionary<Int64, BTreeIndexLeafNode> p_DictionaryList,
            BTreeIndexNode p_INode, BinaryReader p_binReader, FileStream p_fileStrm)
        {
            if (p_DictionaryList == null || p_binReader == null || p_fileStrm == null
                || p_INode.ItemCount < 0 || p_INode.ItemCount > 41)
            {
                m_objLogFile.Fatal("readIndexLeafNode : Some objects are uninitialized");
                return false;
            }

            BTreeIndexLeafNode inode;
            BTreeIndexLeafNode existingNode;
            bool blnNodefound;
            bool bReturn;
            try
            {
                // At most 41 entries are read; 41 * 12 = 492 bytes from the start position.
                for (int intItemCnt = 0; ((intItemCnt < 41) && (intItemCnt < p_INode.ItemCount)); intItemCnt++)
                {
                    inode = new BTreeIndexLeafNode();

                    inode.FileOffset = p_fileStrm.Position;

                    inode.Id = p_binReader.ReadInt32();
                    // The offset is stored with the shift already applied. A stored value of
                    // 0x5000 with a diff of 0x200 becomes 0x5200, and the range and duplicate
                    // checks below use the shifted value.
                    inode.Offset = p_binReader.ReadInt32() + (int)m_lngOffsetDiff;
                    inode.Size = p_binReader.ReadInt16();
                    inode.AllocTableOffset = p_binReader.ReadInt16();
                    inode.ChildNodes = null;

                    if (inode.Offset < m_fileSize && inode.Id >= 0x04 &&
                        inode.Offset >= 18432 && inode.Size >= 4 && inode.Size <= 8192)
                    {
                        // The duplicate handling matches readIndexLeafNode: same Id with the same
                        // offset and size is dropped, and a different offset or size becomes a
                        // child.
                        if (p_DictionaryList.TryGetValue(inode.Id, out existingNode) == true)
                        {
                            blnNodefound = false;

                            if (existingNode.Offset == inode.Offset && existingNode.Size == inode.Size)
                            {
                                blnNodefound = true;
                            }

                            if (blnNodefound == false && existingNode.ChildNodes != null)
                            {
                                foreach (BTreeIndexLeafNode chidItem in existingNode.ChildNodes)
                                {
                                    if (chidItem.Offset == inode.Offset && chidItem.Size == inode.Size)
                                    {
                                        blnNodefound = true;
                                        break;
                                    }
                                }
                            }

                            if (blnNodefound == false)
                            {
                                if (existingNode.ChildNodes == null)
                                {
                                    existingNode.ChildNodes = new ArrayList();
                                }

                                // The trailer check runs only for an entry that would actually be
                                // stored, either as a child here or as a new key below; exact
                                // duplicates skip it.
                                if (validatePageTrailer32Bit(inode) == true)
                                {
                                    existingNode.ChildNodes.Add(inode);
                                }
                            }
                        }
                        else
                        {
                            // A new Id enters the dictionary only if its page trailer validates.
                            if (validatePageTrailer32Bit(inode) == true)
                            {
                                p_DictionaryList.Add(inode.Id, inode);
                            }
                        }
                    }
                }
                bReturn = true;
            }
            catch (Exception exc)
            {
                m_objLogFile.Fatal("readIndexLeafNode : Exception reading index leaf nodes childs; Exception : " + exc.Message);
                bReturn = false;
            }
            return bReturn;
        }

        #endregion

        #region Validate Index Thread 32Bit

        /// <summary>
        /// Thread body that validates marks for 32-bit index nodes. It first sets m_lngOffsetDiff,
        /// then checks the header of each mark's 512-byte block (starting at mark - 500) and
        /// removes failing marks from m_arrIndexMarkLst. Entries from the remaining blocks are
        /// merged into m_uniqueIndexDictList under a lock. Progress runs from 0 to 10, and
        /// doneEvent is set on every exit path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void validateIndexNodeThread32Bit(object param)
        {
            int lngNextPageOffset = 0;
            Byte bytItemCount = 0;
            Byte bytNextlevel = 0;
            Byte byPadding2 = 0;
            Byte byteLevel = 0;
            int intInitialCnt = 0;
            int intFinalCnt = 0;

            int iProgressbar1 = 0;
            int iProgressbar2 = 0;

            threadParam tParam = (threadParam)param;
            FileStream fs = tParam.fstream;
            BinaryReader br = new BinaryReader(fs);
            try
            {
                intInitialCnt = m_arrIndexMarkLst.Count;

                // The shift must be known before any entry is read, because readIndexLeafNode32Bit
                // adds it to each offset. If the search fails, the shift is forced to 0 and
                // offsets are used as stored.
                m_lngOffsetDiff = 0;
                if (getCorrectOffset32Bit() == false)
                {
                    m_lngOffsetDiff = 0;
                }

                // Backward iteration keeps RemoveAt from shifting the marks not yet visited.
                for (int intIndex = m_arrIndexMarkLst.Count - 1; intIndex >= 0; intIndex--)
                {
                    // On a stop, doneEvent is set before returning, so a waiter is released.
                    if (m_StopFlag == true)
                    {
                        tParam.doneEvent.Set();
                        return;
                    }

                    try
                    {
                        // The block from mark - 500 to mark + 12 must lie inside the file.
                        if ((((long)m_arrIndexMarkLst[intIndex]) - 500) < 0 || ((long)m_arrIndexMarkLst[intIndex] + 12) > fs.Length)
                        {
                            m_arrIndexMarkLst.RemoveAt(intIndex);
                            continue;
                        }

                        bytItemCount = 0;
                        bytNextlevel = 0;
                        byPadding2 = 0;
                        byteLevel = 255;

                        lngNextPageOffset = 0;
                        // The header starts at offset 492 (mark - 8), in this order: an Int32 that
                        // must be 0, the item count (1 to 41), a byte equal to 0x29, a byte equal
                        // to 0x0C, and level 0.
                        fs.Position = (long)m_arrIndexMarkLst[intIndex] - 8;
                        lngNextPageOffset = br.ReadInt32();
                        if (lngNextPageOffset != 0)
                        {
                            m_arrIndexMarkLst.RemoveAt(intIndex);
                            continue;
                        }

                        bytItemCount = br.ReadByte();
                        // A count of 0 is rejected here, so every kept block contains at least one
                        // entry.
                        if (bytItemCount <= 0 || bytItemCount > 41)
                        {
                            m_arrIndexMarkLst.RemoveAt(intIndex);
                            continue;
                        }

                        bytNextlevel = br.ReadByte();
                        if (bytNextlevel != 0x29)
                        {
                            m_arrIndexMarkLst.RemoveAt(intIndex);
                            continue;
                        }

                        byPadding2 = br.ReadByte();
                        if (byPadding2 != 0x0C)
                        {
                            m_arrIndexMarkLst.RemoveAt(intIndex);
                            continue;
                        }

                        byteLevel = br.ReadByte();
                        if (byteLevel != 0x00)
                        {
                            m_arrIndexMarkLst.RemoveAt(intIndex);
                            continue;
                        }

                        BTreeIndexNode inode = new BTreeIndexNode();
                        // Block start; FileOffset is recorded and the 512 bytes are copied into
                        // Data.
                        fs.Position = (long)m_arrIndexMarkLst[intIndex] - 500;
                        inode.FileOffset = fs.Position;
                        inode.Level = byteLevel;
                        inode.ItemCount = bytItemCount;
                        inode.Childs = new ArrayList();

                        inode.Data = br.ReadBytes(512);

                        // The stream is reset to the block start, because the leaf reader reads
                        // entries from the current position.
                        fs.Position = (long)m_arrIndexMarkLst[intIndex] - 500;
                        // The lock is held while this block's entries are merged into the shared
                        // m_uniqueIndexDictList.
                        lock (this)
                        {
                            this.readIndexLeafNode32Bit(m_uniqueIndexDictList, inode, br, fs);
                        }
                    }
                    catch (Exception)
                    {
                        // Any failure on this mark rejects only that mark.
                        m_arrIndexMarkLst.RemoveAt(intIndex);
                        continue;
                    }

                    // Progress here runs from 0 to 10 with no final step. For example, 40 marks
                    // with intIndex at 20 gives (40 - 20) * 10 / 40 = 5.
                    iProgressbar1 = (((m_arrIndexMarkLst.Count - intIndex) * 10) / m_arrIndexMarkLst.Count);
                    if (iProgressbar1 > iProgressbar2)
                    {
                        lock (this)
                        {
                            m_iThreadProgressBar += (iProgressbar1 - iProgressbar2);
                            if (m_objItemFound != null)
                                m_objItemFound(m_iThreadProgressBar, 0);
                        }
                        iProgressbar2 = iProgressbar1;
                    }
                }

                // Count after removals, logged with the number of rejected marks.
                intFinalCnt = m_arrIndexMarkLst.Count;
                m_objLogFile.Info("validateIndexNode : Index nodes validated successfully; Initial Count = "
                                            + intInitialCnt.ToString() + " Final Count = "
                                            + intFinalCnt.ToString() + " Rejected Node = "
                                            + (intInitialCnt - intFinalCnt).ToString());
            }
            catch (Exception exc)
            {
                // An outer failure is logged, and doneEvent is set before returning.
                m_objLogFile.Fatal("validateIndexNode : Exception validating  index ode object; Exception : " + exc.Message);
                tParam.doneEvent.Set();
                return;
            }
            // The normal exit also sets doneEvent.
            tParam.doneEvent.Set();
        }

        #endregion
    }
}
