/*
 * Checks candidate offsets held in marker lists against the byte layout expected at each offset,
 * and removes the offsets that don't fit. validateObjectMarker runs the checks in a fixed order on
 * the shared m_fileStream and m_BinaryReader, and reports progress through m_objItemFound after
 * each one. The index check builds a BTreeIndexNode from the 512 bytes around each surviving
 * marker and passes it to readIndexLeafNode. The XBlock, XXBlock, SLBlock and SIBlock checks turn
 * each survivor into a GenericItem and merge it into m_genericItemsDictList under the identifier
 * read from its trailer. Every list is walked from the end so RemoveAt leaves unvisited entries in
 * place, and m_StopFlag ends a walk with false; usingThreadValidateObjectMarker instead runs index
 * and descriptor work on two pool threads, each with its own file stream.
 */
using System;
using System.Collections;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
namespace PrinoVex.Recovery.Email
{
    public partial class PSTReader64Bit : PSTReaderManager
    {
        /// <summary>
        /// Keeps a marker from m_arrIndexMarkLst only when the bytes just before it match a fixed
        /// header: at marker-8 an item count from 1 to 20, then the bytes 0x14, 0x18 and 0, then a
        /// zero 32-bit value. Each survivor becomes a BTreeIndexNode holding the 512 bytes that
        /// start at marker-496, which is handed to readIndexLeafNode with m_uniqueIndexDictList.
        /// Returns false when m_StopFlag is set or an exception escapes the loop; otherwise it logs
        /// the initial, final and rejected counts and returns true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool validateIndexNode()
        {
            int i_BlockCount = 0;
            int i_ReservedOne = 0;
            int i_Level = 0;

            int i_Reserved = 0;
            int i_ReservedThree = 0;
            ulong i_FileOffset = 0;
            int i_IndexMetRed = 0;

            int i_FinalCount = 0;
            try
            {
                BTreeIndexNode objBTreeIndexNode;

                // Count before pruning, used only for the log line at the end.
                i_IndexMetRed = m_arrIndexMarkLst.Count;
                {
                    // Walking backwards means RemoveAt(i) shifts only entries already visited, so
                    // no marker is skipped after a removal.
                    for (int i = m_arrIndexMarkLst.Count - 1; i >= 0; i--)
                    {
                        // When a stop is requested the method returns at once; markers below i
                        // stay unchecked and the list keeps whatever pruning was already done.
                        if (m_StopFlag)
                        {
                            return false;
                        }
                        try
                        {
                            // The node spans marker-496 to marker+16, so both ends must lie inside
                            // the file. Example: a marker at 1000 needs bytes 504 through 1015,
                            // which takes a file of at least 1016 bytes.
                            if ((long)m_arrIndexMarkLst[i] - 496 < 0 || ((long)m_arrIndexMarkLst[i] + 16) > m_fileStream.Length)
                            {
                                m_arrIndexMarkLst.RemoveAt(i);
                                continue;
                            }
                            i_BlockCount = 0;
                            i_ReservedOne = 0;
                            i_Level = 0;
                            i_Reserved = -1;
                            i_ReservedThree = 0;
                            // The eight header bytes before the marker are read in order: count,
                            // two fixed bytes, a zero byte and a zero 32-bit value. The first
                            // mismatch removes the marker.
                            m_fileStream.Position = (long)m_arrIndexMarkLst[i] - 8;
                            i_BlockCount = m_BinaryReader.ReadByte();
                            // ReadByte yields 0 to 255 here, so only counts 1 through 20 pass.
                            if (i_BlockCount <= 0 || i_BlockCount > 20)
                            {
                                m_arrIndexMarkLst.RemoveAt(i);
                                continue;
                            }
                            i_ReservedOne = m_BinaryReader.ReadByte();
                            if (i_ReservedOne != 0x14)
                            {
                                m_arrIndexMarkLst.RemoveAt(i);
                                continue;
                            }
                            i_Level = m_BinaryReader.ReadByte();
                            if (i_Level != 0x18)
                            {
                                m_arrIndexMarkLst.RemoveAt(i);
                                continue;
                            }
                            i_Reserved = m_BinaryReader.ReadByte();
                            if (i_Reserved != 0)
                            {
                                m_arrIndexMarkLst.RemoveAt(i);
                                continue;
                            }
                            // These four bytes sit at marker-4 through marker-1, directly before
                            // the marker.
                            i_FileOffset = m_BinaryReader.ReadUInt32();
                            if (i_FileOffset != 0)
                            {
                                m_arrIndexMarkLst.RemoveAt(i);
                                continue;
                            }

                            // Skips the four bytes at the marker and reads the 32-bit value at
                            // marker+4, which is stored below as NodeCRC without being checked.
                            m_fileStream.Position = (long)m_arrIndexMarkLst[i] + 4;
                            i_ReservedThree = m_BinaryReader.ReadInt32();



                            objBTreeIndexNode = new BTreeIndexNode();
                            // FileOffset is taken from Position before the 512-byte read advances
                            // it. For a marker at 1000 this is 504, and Data covers bytes 504
                            // through 1015.
                            m_fileStream.Position = (long)m_arrIndexMarkLst[i] - 496;
                            objBTreeIndexNode.FileOffset = m_fileStream.Position;
                            // i_Reserved has already passed the zero check above, so Level is
                            // always 0 here.
                            objBTreeIndexNode.Level = i_Reserved;
                            objBTreeIndexNode.ItemCount = i_BlockCount;
                            objBTreeIndexNode.NodeCRC = i_ReservedThree;
                            objBTreeIndexNode.Childs = new ArrayList();
                            objBTreeIndexNode.Data = m_BinaryReader.ReadBytes(512);

                            // Rewinds because ReadBytes left the position at marker+16;
                            // readIndexLeafNode receives the shared reader and stream positioned
                            // at the node start.
                            m_fileStream.Position = (long)m_arrIndexMarkLst[i] - 496;


                            readIndexLeafNode(m_uniqueIndexDictList, objBTreeIndexNode, m_BinaryReader, m_fileStream);

                        }
                        catch (Exception )
                        {
                            // Any exception while reading or parsing this marker drops it, and the
                            // loop goes on with the next lower index.
                            m_arrIndexMarkLst.RemoveAt(i);
                        }
                    }
                }
                i_FinalCount = m_arrIndexMarkLst.Count;
                m_objLogFile.Info("validateIndexNode : Index nodes validated successfully; Initial Count = " + i_IndexMetRed + " Final Count = " + i_FinalCount + " Rejected Node = " + (i_IndexMetRed - i_FinalCount));
            }
            catch (Exception e)
            {
                // Reached only for exceptions outside the per-marker try, so the list may already
                // be partly pruned.
                m_objLogFile.Fatal(e.Message);
                m_objLogFile.Fatal(e.StackTrace);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs validateIndexNodeThread and validateDescNodeThread at the same time on the thread
        /// pool. Each gets its own read-only FileStream over m_StrFileName and the range 0 to
        /// m_fileSize, so neither moves the position of the other or of m_fileStream. It blocks
        /// until both ManualResetEvents are set, closes the streams and returns true; an exception
        /// outside the inner handlers is logged and gives false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool usingThreadValidateObjectMarker()
        {
            try
            {
                // The stream and event arrays are sized from this value, so it must stay at least
                // 2 for the two slots filled below.
                m_iNoOfThreads = 2;
                FileStream[] objFileStream = new FileStream[m_iNoOfThreads];
                System.Threading.ManualResetEvent[] doneEvents = new System.Threading.ManualResetEvent[m_iNoOfThreads];
                // SetMaxThreads applies to the whole process thread pool, not only to these two
                // work items.
                System.Threading.ThreadPool.SetMaxThreads(m_iNoOfThreads, m_iNoOfThreads);

                try
                {
                    threadParam objThreadParameter = new threadParam();
                    // FileShare.Read lets this stream be open alongside other readers of the same
                    // file, including the second stream opened below.
                    objFileStream[0] = new FileStream(m_StrFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                    doneEvents[0] = new System.Threading.ManualResetEvent(false);

                    objThreadParameter.fstream = objFileStream[0];
                    objThreadParameter.doneEvent = doneEvents[0];
                    objThreadParameter.startPos = 0;
                    objThreadParameter.endPos = m_fileSize;

                    // Nothing in this method sets doneEvents[0] on success, so WaitAll below
                    // depends on validateIndexNodeThread setting it through the doneEvent
                    // parameter.
                    System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(this.validateIndexNodeThread), objThreadParameter);
                }
                catch (Exception ex)
                {
                    // Setting the event when setup fails keeps WaitAll from waiting on work that
                    // was never queued.
                    doneEvents[0].Set();
                }
                try
                {
                    threadParam objThreadParameter = new threadParam();
                    objFileStream[1] = new FileStream(m_StrFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                    doneEvents[1] = new System.Threading.ManualResetEvent(false);

                    objThreadParameter.fstream = objFileStream[1];
                    objThreadParameter.doneEvent = doneEvents[1];
                    objThreadParameter.startPos = 0;
                    objThreadParameter.endPos = m_fileSize;
                    // As with the first slot, validateDescNodeThread must set doneEvents[1]
                    // through its parameter for WaitAll to return.
                    System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(this.validateDescNodeThread), objThreadParameter);
                }
                catch (Exception e)
                {
                    doneEvents[1].Set();
                }

                // Returns only after both events have been set, so the streams are not closed
                // while a worker may still be reading.
                System.Threading.WaitHandle.WaitAll(doneEvents);

                for (int i = 0; i < m_iNoOfThreads; i++)
                {
                    try
                    {
                        // A slot stays null when its FileStream constructor threw, so only the
                        // opened streams are closed; any error from Close is ignored.
                        if (objFileStream[i] != null)
                        {
                            objFileStream[i].Close();
                        }
                    }
                    catch (Exception e)
                    {
                    }
                }

                m_objLogFile.Info("validateObjectMarker: Maker Object validated successfully");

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
        /// This Function Read The All File And Validate The Markers For Index , Desc ,
        /// XBlock, XXBlock, SLBlock, SIBlock
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool validateObjectMarker()
        {
            // Runs each marker check in a fixed order. Once one check fails, the later checks are
            // skipped through the bRet short-circuit, but every progress step is still reported
            // through m_objItemFound so that the progress display reaches its end either way.
            bool bRet = true;
            try
            {

                // The index check runs first, and its result decides whether any of the later
                // checks run.
                if (!validateIndexNode())
                {
                    bRet = false;
                }
                // m_objItemFound may be null. When it is set, it receives rising step values after each check.
                if (m_objItemFound != null)
                {
                    m_objItemFound.Invoke(21, 0);
                }


                if (bRet && !validateDescNode())
                {
                    bRet = false;
                }

                if (m_objItemFound != null)
                {
                    m_objItemFound.Invoke(22, 0);
                }


                if (bRet && !validateNormalBC())
                {
                    bRet = false;
                }

                if (m_objItemFound != null)
                {
                    m_objItemFound.Invoke(25, 0);
                }

                if (bRet && !validateCompressibleBC())
                {
                    bRet = false;
                }

                if (m_objItemFound != null)
                {
                    m_objItemFound.Invoke(26, 0);
                }

                if (bRet && !validateNormal7C())
                {
                    bRet = false;
                }

                if (m_objItemFound != null)
                {
                    m_objItemFound.Invoke(28, 0);
                }

                if (bRet && !validateCompressible7C())
                {
                    bRet = false;
                }

                if (m_objItemFound != null)
                {
                    m_objItemFound.Invoke(29, 0);
                }


                if (bRet && !validateXBlock())
                {
                    bRet = false;
                }

                if (m_objItemFound != null)
                {
                    m_objItemFound.Invoke(31, 0);
                }


                if (bRet && !validateXXBlock())
                {
                    bRet = false;
                }

                if (m_objItemFound != null)
                {
                    m_objItemFound.Invoke(32, 0);
                }


                if (bRet && !validateSLBlock())
                {
                    bRet = false;
                }

                if (m_objItemFound != null)
                {
                    m_objItemFound.Invoke(33, 0);
                }


                if (bRet && !validateSIBlock())
                {
                    bRet = false;
                }

                if (m_objItemFound != null)
                {
                    m_objItemFound.Invoke(34, 0);
                }

                // The last two progress steps are reported one after the other, whatever the
                // outcome.
                if (m_objItemFound != null)
                {
                    m_objItemFound.Invoke(35, 0);
                }
                // Only the log text depends on the outcome; bRet is returned unchanged.
                if (bRet)
                {
                    m_objLogFile.Info("validateObjectMarker: Maker Object validated successfully");
                }
                else
                {
                    m_objLogFile.Info("validateObjectMarker: Maker Object validated failed");
                }
            }
            catch (Exception e)
            {
                // The exception is only logged, and bRet keeps the value it had when the exception
                // was thrown, which is then returned.
                m_objLogFile.Fatal(e.Message);
                m_objLogFile.Fatal(e.StackTrace);
            }

            return bRet;
        }

        /// <summary>
        /// Checks each offset in m_arrSIBlockMarkLst against a layout read from a buffer of up to 8
        /// KiB that starts at the offset. The layout is a 16-bit entry count at byte 2, a zero
        /// 32-bit value at byte 4, 16-byte entries from byte 8, and a trailer 16 bytes before the
        /// next 64-byte boundary that holds the block size and, eight bytes further on, a 64-bit
        /// identifier. Survivors become SIBlockType GenericItems in m_genericItemsDictList, and
        /// rejected offsets are removed from the list.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool validateSIBlock()
        {
            int i_BlockType = 0;
            long i_CRC = 0;

            int i_DataSize = 0;
            int i_EntryOffSet = 0;
            long i_Padding = 0;
            int i_BlockSize = 0;
            long i_BID = 0;
            long i_RefBID = 0;
            int i_MarkerCount = 0;
            int i_FinalCount = 0;


            long i_nRead = 0;
            byte[] ub = null;
            Stream stream = null;
            BinaryReader binaryReader = null;
            GenericItem item, gitem;
            bool bIsAssigned;
            try
            {
                i_MarkerCount = m_arrSIBlockMarkLst.Count;
                // Walking backwards means RemoveAt(i) shifts only entries already checked.
                for (int i = m_arrSIBlockMarkLst.Count - 1; i >= 0; i--)
                {
                    if (m_StopFlag)
                    {
                        return false;
                    }
                    try
                    {
                        ub = null;
                        stream = null;
                        binaryReader = null;
                        i_BlockType = 0;
                        i_CRC = 0;
                        i_Padding = 0;
                        i_EntryOffSet = 0;
                        i_BlockSize = 0;
                        i_RefBID = 0;
                        i_DataSize = 0;
                        i_BID = 0;
                        // A negative offset cannot be used as a stream position, so it is dropped
                        // before any read.
                        if ((long)m_arrSIBlockMarkLst[i] < 0)
                        {
                            m_arrSIBlockMarkLst.RemoveAt(i);
                            continue;
                        }
                        m_fileStream.Position = (long)m_arrSIBlockMarkLst[i];
                        // Reads 8 KiB, or only the bytes that remain when the offset is within 8
                        // KiB of the end. Example: offset 10,000 in a 12,000-byte file gives 2,000
                        // bytes.
                        i_nRead = ((long)m_arrSIBlockMarkLst[i] + (8 * 1024)) < m_fileStream.Length ? (8 * 1024) : m_fileStream.Length - (long)m_arrSIBlockMarkLst[i];
                        ub = m_BinaryReader.ReadBytes((int)i_nRead);
                        // A short read means the stream ended sooner than Length suggested, so the
                        // offset is dropped.
                        if (ub.Length != i_nRead)
                        {
                            m_arrSIBlockMarkLst.RemoveAt(i);
                            continue;
                        }
                        // Parsing an in-memory copy lets the code below seek freely without moving
                        // the shared m_fileStream.
                        stream = new MemoryStream(ub);
                        if (stream == null)
                        {
                            m_arrSIBlockMarkLst.RemoveAt(i);
                            continue;
                        }
                        binaryReader = new BinaryReader(stream);
                        if (binaryReader == null)
                        {
                            m_arrSIBlockMarkLst.RemoveAt(i);
                            continue;
                        }
                        // Bytes 0 and 1 are not inspected. The count is read as a signed 16-bit
                        // value, so a value with the top bit set is negative and fails the
                        // minimum.
                        stream.Position = 2;
                        i_DataSize = binaryReader.ReadInt16();
                        i_CRC = binaryReader.ReadUInt32();
                        // The count must be 2 to 510 and must leave room for 16-byte entries plus
                        // 24 header and trailer bytes in the buffer. For a full 8,192-byte read
                        // the buffer limit works out to (8192-24)/16 = 510 as well.
                        if ((i_DataSize < 2) || (i_DataSize > (i_nRead - 8 - 16) / 16) || (i_DataSize > 510) || i_CRC != 0)
                        {
                            m_arrSIBlockMarkLst.RemoveAt(i);
                            continue;
                        }
                        // The entries end here: 8 header bytes plus 16 per entry. Example: 2
                        // entries end at byte 40.
                        i_EntryOffSet = 8 + (i_DataSize * 16);
                        if (i_EntryOffSet < 0 || i_EntryOffSet > i_nRead)
                        {
                            m_arrSIBlockMarkLst.RemoveAt(i);
                            continue;
                        }

                        i_BlockSize = i_EntryOffSet;
                        // Rounds size+16 up to whole 64-byte units. Example: 40+16 = 56 gives 1
                        // unit; 510 entries give 8168+16 = 8184, which gives 128 units.
                        i_Padding = (long)((i_BlockSize + 16) / (64) + ((i_BlockSize + 16) % (64) == 0 ? 0 : 1));
                        // The trailer starts 16 bytes before that boundary: at 48 for 2 entries,
                        // and at 8176 for 510 entries, where it ends on the last byte of a full 8
                        // KiB buffer.
                        i_BID = i_Padding * (64) - 16;
                        stream.Position = i_BID;
                        // The size stored in the trailer must equal the computed end of the
                        // entries. If the trailer lies past the end of a short buffer, the read
                        // throws and the catch drops the offset.
                        i_BlockSize = binaryReader.ReadInt16();
                        if (i_BlockSize != i_EntryOffSet)
                        {
                            m_arrSIBlockMarkLst.RemoveAt(i);
                            continue;
                        }
                        stream.Position = i_BID + 8;
                        // The 64-bit value at trailer+8 becomes the item identifier and the
                        // dictionary key.
                        i_RefBID = binaryReader.ReadInt64();


                        item = new GenericItem(); ;
                        item.FileOffset = (long)m_arrSIBlockMarkLst[i];
                        item.Id = i_RefBID;
                        item.itemType = BlockType.SIBlockType;
                        item.size = i_BlockSize;
                        // Items that share an identifier are merged: the first one becomes the
                        // dictionary entry and later ones become its ChildNodes, skipping any
                        // child with the same FileOffset and size. Only ChildNodes are compared,
                        // not the stored item itself. The XBlock, XXBlock and SLBlock checks fill
                        // the same dictionary, so one key can hold items of different block types.
                        if (m_genericItemsDictList.TryGetValue(i_RefBID, out gitem))
                        {
                            bIsAssigned = false;
                            if (gitem.ChildNodes != null)
                            {
                                foreach (GenericItem citem in gitem.ChildNodes)
                                {
                                    if (citem.FileOffset == item.FileOffset && citem.size == item.size)
                                    {
                                        bIsAssigned = true;
                                        break;
                                    }
                                }
                            }
                            if (!bIsAssigned)
                            {
                                if (gitem.ChildNodes == null)
                                {
                                    gitem.ChildNodes = new ArrayList();
                                }
                                gitem.ChildNodes.Add(item);
                            }
                        }
                        else
                        {
                            m_genericItemsDictList.Add(item.Id, item);
                        }
                    }
                    catch (Exception e)
                    {
                        // Any read or parse exception for this offset drops it, and the loop
                        // continues.
                        m_arrSIBlockMarkLst.RemoveAt(i);
                    }
                }
                i_FinalCount = m_arrSIBlockMarkLst.Count;
                m_objLogFile.Info("validateSIBlock : SIBlock markers verified successfully; Initial Count = " + i_MarkerCount + " Final Count = " + i_FinalCount + " Rejected Node = " + (i_MarkerCount - i_FinalCount));
            }
            catch (Exception e)
            {
                m_objLogFile.Fatal(e.Message);
                m_objLogFile.Fatal(e.StackTrace);
                return false;
            }
            return true;
        }


        /// <summary>
        /// Uses the same layout check as validateSIBlock, but with 24-byte entries, a count from 1
        /// to 340 and SLBlockType items.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool validateSLBlock()
        {
            int i_BlockType = 0;
            long i_CRC = 0;

            int i_DataSize = 0;
            int i_EntryOffSet = 0;
            long i_Padding = 0;
            int i_BlockSize = 0;
            long i_BID = 0;
            long i_RefBID = 0;
            int i_MarkerCount = 0;
            int i_FinalCount = 0;


            long i_nRead = 0;
            byte[] ub = null;
            Stream stream = null;
            BinaryReader binaryReader = null;
            GenericItem item, gitem;
            bool bIsAssigned;
            try
            {
                i_MarkerCount = m_arrSLBlockMarkLst.Count;
                for (int i = m_arrSLBlockMarkLst.Count - 1; i >= 0; i--)
                {
                    if (m_StopFlag)
                    {
                        return false;
                    }
                    try
                    {
                        ub = null;
                        stream = null;
                        binaryReader = null;
                        i_BlockType = 0;
                        i_CRC = 0;
                        i_Padding = 0;
                        i_EntryOffSet = 0;
                        i_BlockSize = 0;
                        i_RefBID = 0;
                        i_DataSize = 0;
                        i_BID = 0;

                        if ((long)m_arrSLBlockMarkLst[i] < 0)
                        {
                            m_arrSLBlockMarkLst.RemoveAt(i);
                            continue;
                        }
                        m_fileStream.Position = (long)m_arrSLBlockMarkLst[i];
                        i_nRead = ((long)m_arrSLBlockMarkLst[i] + (8 * 1024)) < m_fileStream.Length ? (8 * 1024) : m_fileStream.Length - (long)m_arrSLBlockMarkLst[i];

                        // Compares offset plus read length with the file length before reading.
                        if (((long)m_arrSLBlockMarkLst[i] + i_nRead) > m_fileStream.Length)
                        {
                            m_arrSLBlockMarkLst.RemoveAt(i);
                            continue;
                        }

                        ub = m_BinaryReader.ReadBytes((int)i_nRead);
                        if (ub.Length != i_nRead)
                        {
                            m_arrSLBlockMarkLst.RemoveAt(i);
                            continue;
                        }
                        stream = new MemoryStream(ub);
                        if (stream == null)
                        {
                            m_arrSLBlockMarkLst.RemoveAt(i);
                            continue;
                        }
                        binaryReader = new BinaryReader(stream);
                        if (binaryReader == null)
                        {
                            m_arrSLBlockMarkLst.RemoveAt(i);
                            continue;
                        }
                        stream.Position = 2;
                        i_DataSize = binaryReader.ReadInt16();
                        i_CRC = binaryReader.ReadUInt32();
                        // With 24-byte entries a full buffer allows (8192-24)/24 = 340 entries,
                        // which is the same as the fixed cap; a single entry is accepted here.
                        if ((i_DataSize < 1) || (i_DataSize > (i_nRead - 8 - 16) / 24) || (i_DataSize > 340) || i_CRC != 0)
                        {
                            m_arrSLBlockMarkLst.RemoveAt(i);
                            continue;
                        }
                        // Example: 1 entry gives 8+24 = 32; 32+16 = 48 rounds up to 64, so the
                        // trailer is at 48 and the identifier at 56. For 340 entries the end is
                        // 8168 and the trailer lands at 8176.
                        i_EntryOffSet = 8 + (i_DataSize * 24);
                        if (i_EntryOffSet < 0 || i_EntryOffSet > i_nRead)
                        {
                            m_arrSLBlockMarkLst.RemoveAt(i);
                            continue;
                        }
                        i_BlockSize = i_EntryOffSet;
                        i_Padding = (long)((i_BlockSize + 16) / (64) + ((i_BlockSize + 16) % (64) == 0 ? 0 : 1));
                        i_BID = i_Padding * (64) - 16;
                        stream.Position = i_BID;
                        i_BlockSize = binaryReader.ReadInt16();
                        if (i_BlockSize != i_EntryOffSet)
                        {
                            m_arrSLBlockMarkLst.RemoveAt(i);
                            continue;
                        }
                        stream.Position = i_BID + 8;
                        i_RefBID = binaryReader.ReadInt64();

                        item = new GenericItem(); ;
                        item.FileOffset = (long)m_arrSLBlockMarkLst[i];
                        item.Id = i_RefBID;
                        item.itemType = BlockType.SLBlockType;
                        item.size = i_BlockSize;
                        // Merged into m_genericItemsDictList by identifier, with the same
                        // duplicate rule as the SIBlock check.
                        if (m_genericItemsDictList.TryGetValue(i_RefBID, out gitem))
                        {
                            bIsAssigned = false;
                            if (gitem.ChildNodes != null)
                            {
                                foreach (GenericItem citem in gitem.ChildNodes)
                                {
                                    if (citem.FileOffset == item.FileOffset && citem.size == item.size)
                                    {
                                        bIsAssigned = true;
                                        break;
                                    }
                                }
                            }
                            if (!bIsAssigned)
                            {
                                if (gitem.ChildNodes == null)
                                {
                                    gitem.ChildNodes = new ArrayList();
                                }
                                gitem.ChildNodes.Add(item);
                            }
                        }
                        else
                        {
                            m_genericItemsDictList.Add(item.Id, item);
                        }
                    }
                    catch (Exception e)
                    {
                        m_arrSLBlockMarkLst.RemoveAt(i);
                    }
                }
                i_FinalCount = m_arrSLBlockMarkLst.Count;
                m_objLogFile.Info("validateSLBlock : SLBlock markers verified successfully; Initial Count = " + i_MarkerCount + " Final Count = " + i_FinalCount + " Rejected Node = " + (i_MarkerCount - i_FinalCount));
            }
            catch (Exception e)
            {
                m_objLogFile.Fatal(e.Message);
                m_objLogFile.Fatal(e.StackTrace);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks m_arrXXBlockMarkLst with 8-byte entries and a count from 2 to 514. Instead of
        /// being zero, the 32-bit value at byte 4 must lie from 8351781 to 835178000. Survivors
        /// become XXBlockType items in the shared dictionary.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool validateXXBlock()
        {
            int i_BlockType = 0;
            long i_CRC = 0;

            int i_DataSize = 0;
            int i_EntryOffSet = 0;
            long i_Padding = 0;
            int i_BlockSize = 0;
            long i_BID = 0;
            long i_RefBID = 0;
            int i_MarkerCount = 0;
            int i_FinalCount = 0;


            long i_nRead = 0;
            byte[] ub = null;
            Stream stream = null;
            BinaryReader binaryReader = null;
            GenericItem item, gitem;
            bool bIsAssigned;
            try
            {
                i_MarkerCount = m_arrXXBlockMarkLst.Count;
                for (int i = m_arrXXBlockMarkLst.Count - 1; i >= 0; i--)
                {
                    if (m_StopFlag)
                    {
                        return false;
                    }
                    try
                    {
                        ub = null;
                        stream = null;
                        binaryReader = null;
                        i_BlockType = 0;
                        i_CRC = 0;
                        i_Padding = 0;
                        i_EntryOffSet = 0;
                        i_BlockSize = 0;
                        i_RefBID = 0;
                        i_DataSize = 0;
                        i_BID = 0;

                        if ((long)m_arrXXBlockMarkLst[i] < 0)
                        {
                            m_arrXXBlockMarkLst.RemoveAt(i);
                            continue;
                        }
                        m_fileStream.Position = (long)m_arrXXBlockMarkLst[i];
                        i_nRead = ((long)m_arrXXBlockMarkLst[i] + (8 * 1024)) < m_fileStream.Length ? (8 * 1024) : m_fileStream.Length - (long)m_arrXXBlockMarkLst[i];
                        ub = m_BinaryReader.ReadBytes((int)i_nRead);
                        if (ub.Length != i_nRead)
                        {
                            m_arrXXBlockMarkLst.RemoveAt(i);
                            continue;
                        }
                        stream = new MemoryStream(ub);
                        if (stream == null)
                        {
                            m_arrXXBlockMarkLst.RemoveAt(i);
                            continue;
                        }
                        binaryReader = new BinaryReader(stream);
                        if (binaryReader == null)
                        {
                            m_arrXXBlockMarkLst.RemoveAt(i);
                            continue;
                        }
                        stream.Position = 2;
                        i_DataSize = binaryReader.ReadInt16();
                        i_CRC = binaryReader.ReadUInt32();
                        // The +1 lets the count go one above the number of whole 8-byte entries
                        // that fit after 24 header and trailer bytes; the later trailer read still
                        // has to succeed. The lower bound on the byte-4 value is one above the
                        // XBlock upper bound, so the two ranges don't overlap.
                        if ((i_DataSize < 2) || (i_DataSize > (i_nRead - 8 - 16) / 8 + 1) || (i_DataSize > 514) || (i_CRC < 8351781) || (i_CRC > 835178000))
                        {
                            m_arrXXBlockMarkLst.RemoveAt(i);
                            continue;
                        }
                        // Example: 514 entries give 8+4112 = 4120; 4136 rounds up to 4160, so the
                        // trailer is at 4144 and the identifier at 4152.
                        i_EntryOffSet = 8 + (i_DataSize * 8);
                        if (i_EntryOffSet < 0 || i_EntryOffSet > i_nRead)
                        {
                            m_arrXXBlockMarkLst.RemoveAt(i);
                            continue;
                        }
                        i_BlockSize = i_EntryOffSet;
                        i_Padding = (long)((i_BlockSize + 16) / (64) + ((i_BlockSize + 16) % (64) == 0 ? 0 : 1));
                        i_BID = i_Padding * (64) - 16;
                        stream.Position = i_BID;
                        i_BlockSize = binaryReader.ReadInt16();
                        if (i_BlockSize != i_EntryOffSet)
                        {
                            m_arrXXBlockMarkLst.RemoveAt(i);
                            continue;
                        }
                        stream.Position = i_BID + 8;
                        i_RefBID = binaryReader.ReadInt64();


                        item = new GenericItem(); ;
                        item.FileOffset = (long)m_arrXXBlockMarkLst[i];
                        item.Id = i_RefBID;
                        item.itemType = BlockType.XXBlockType;
                        item.size = i_BlockSize;
                        // Items are merged by identifier, with the same duplicate rule as the
                        // other block checks.
                        if (m_genericItemsDictList.TryGetValue(i_RefBID, out gitem))
                        {
                            bIsAssigned = false;
                            if (gitem.ChildNodes != null)
                            {
                                foreach (GenericItem citem in gitem.ChildNodes)
                                {
                                    if (citem.FileOffset == item.FileOffset && citem.size == item.size)
                                    {
                                        bIsAssigned = true;
                                        break;
                                    }
                                }
                            }
                            if (!bIsAssigned)
                            {
                                if (gitem.ChildNodes == null)
                                {
                                    gitem.ChildNodes = new ArrayList();
                                }
                                gitem.ChildNodes.Add(item);
                            }
                        }
                        else
                        {
                            m_genericItemsDictList.Add(item.Id, item);
                        }
                    }
                    catch (Exception e)
                    {
                        m_arrXXBlockMarkLst.RemoveAt(i);
                    }
                }
                i_FinalCount = m_arrXXBlockMarkLst.Count;
                m_objLogFile.Info("validateXXBlock : XXBlock markers verified successfully; Initial Count = " + i_MarkerCount + " Final Count = " + i_FinalCount + " Rejected Node = " + (i_MarkerCount - i_FinalCount));
            }
            catch (Exception e)
            {
                m_objLogFile.Fatal(e.Message);
                m_objLogFile.Fatal(e.StackTrace);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks m_arrXBlockMarkLst with 8-byte entries and a count from 2 to 1021. The signed
        /// 32-bit value at byte 4 must lie from 0x2001 to 8351780. Survivors become XBlockType
        /// items in the shared dictionary.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool validateXBlock()
        {
            int i_BlockType = 0;
            int i_CRC = 0;

            int i_DataSize = 0;
            int i_EntryOffSet = 0;
            long i_Padding = 0;
            int i_BlockSize = 0;
            long i_BID = 0;
            long i_RefBID = 0;
            int i_MarkerCount = 0;
            int i_FinalCount = 0;


            long i_nRead = 0;
            byte[] ub = null;
            Stream stream = null;
            BinaryReader binaryReader = null;
            GenericItem item, gitem;
            bool bIsAssigned;
            try
            {
                i_MarkerCount = m_arrXBlockMarkLst.Count;
                for (int i = m_arrXBlockMarkLst.Count - 1; i >= 0; i--)
                {
                    if (m_StopFlag)
                    {
                        return false;
                    }
                    try
                    {
                        ub = null;
                        stream = null;
                        binaryReader = null;
                        i_BlockType = 0;
                        i_CRC = 0;
                        i_Padding = 0;
                        i_EntryOffSet = 0;
                        i_BlockSize = 0;
                        i_RefBID = 0;
                        i_DataSize = 0;
                        i_BID = 0;

                        if ((long)m_arrXBlockMarkLst[i] < 0)
                        {
                            m_arrXBlockMarkLst.RemoveAt(i);
                            continue;
                        }
                        m_fileStream.Position = (long)m_arrXBlockMarkLst[i];
                        // This is the same 8 KiB window as the other block checks, shortened near
                        // the end of the file.
                        i_nRead = ((long)m_arrXBlockMarkLst[i] + (8 * 1024)) < m_fileStream.Length ? (8 * 1024) : m_fileStream.Length - (long)m_arrXBlockMarkLst[i];
                        ub = m_BinaryReader.ReadBytes((int)i_nRead);

                        if (ub.Length != i_nRead)
                        {
                            m_arrXBlockMarkLst.RemoveAt(i);
                            continue;
                        }

                        stream = new MemoryStream(ub);
                        if (stream == null)
                        {
                            m_arrXBlockMarkLst.RemoveAt(i);
                            continue;
                        }
                        binaryReader = new BinaryReader(stream);
                        if (binaryReader == null)
                        {
                            m_arrXBlockMarkLst.RemoveAt(i);
                            continue;
                        }
                        stream.Position = 2;
                        i_DataSize = binaryReader.ReadInt16();
                        // The value is read as signed, so anything at or above 2^31 becomes
                        // negative and fails the lower bound.
                        i_CRC = binaryReader.ReadInt32();
                        // For a full 8,192-byte buffer, (8192-24)/8+1 = 1022, so the fixed cap of
                        // 1021 is the tighter limit.
                        if ((i_DataSize < 2) || (i_DataSize > (i_nRead - 8 - 16) / 8 + 1) || (i_DataSize > 1021) || (i_CRC < 0x2001) || (i_CRC > 8351780))
                        {
                            m_arrXBlockMarkLst.RemoveAt(i);
                            continue;
                        }
                        // Example: 1021 entries give 8+8168 = 8176. 8176+16 = 8192 is already a
                        // multiple of 64, so the trailer sits at 8176 and the identifier fills the
                        // last 8 bytes of a full buffer.
                        i_EntryOffSet = 8 + (i_DataSize * 8);
                        if (i_EntryOffSet < 0 || i_EntryOffSet > i_nRead)
                        {
                            m_arrXBlockMarkLst.RemoveAt(i);
                            continue;
                        }
                        i_BlockSize = i_EntryOffSet;
                        i_Padding = (long)((i_BlockSize + 16) / (64) + ((i_BlockSize + 16) % (64) == 0 ? 0 : 1));
                        i_BID = i_Padding * (64) - 16;
                        stream.Position = i_BID;
                        i_BlockSize = binaryReader.ReadInt16();
                        if (i_BlockSize != i_EntryOffSet)
                        {
                            m_arrXBlockMarkLst.RemoveAt(i);
                            continue;
                        }
                        stream.Position = i_BID + 8;
                        i_RefBID = binaryReader.ReadInt64();


                        item = new GenericItem(); ;
                        item.FileOffset = (long)m_arrXBlockMarkLst[i];
                        item.Id = i_RefBID;
                        item.itemType = BlockType.XBlockType;
                        item.size = i_BlockSize;
                        // Items are merged by identifier, with the same duplicate rule as the
                        // other block checks.
                        if (m_genericItemsDictList.TryGetValue(i_RefBID, out gitem))
                        {
                            bIsAssigned = false;
                            if (gitem.ChildNodes != null)
                            {
                                foreach (GenericItem citem in gitem.ChildNodes)
                                {
                                    if (citem.FileOffset == item.FileOffset && citem.size == item.size)
                                    {
                                        bIsAssigned = true;
                                        break;
                                    }
                                }
                            }
                            if (!bIsAssigned)
                            {
                                if (gitem.ChildNodes == null)
                                {
                                    gitem.ChildNodes = new ArrayList();
                                }
                                gitem.ChildNodes.Add(item);
                            }
                        }
                        else
                        {
                            m_genericItemsDictList.Add(item.Id, item);
                        }
                    }
                    catch (Exception e)
                    {
                        m_arrXBlockMarkLst.RemoveAt(i);
                    }
                }
                i_FinalCount = m_arrXBlockMarkLst.Count;
                m_objLogFile.Info("validateXBlock : XBlock markers verified successfully; Initial Count = " + i_MarkerCount + " Final Count = " + i_FinalCount + " Rejected Node = " + (i_MarkerCount - i_FinalCount));
            }
            catch (Exception e)
            {
                m_objLogFile.Fatal(e.Message);
                m_objLogFile.Fatal(e.StackTrace);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads nothing and always returns true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool validateStrong7C()
        {
            return true;
        }

    }
}
