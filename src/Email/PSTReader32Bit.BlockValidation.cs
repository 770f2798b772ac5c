/*
 * Screens lists of candidate file offsets, gathered before this runs, by re-reading the bytes
 * around each offset and keeping only those whose header and trailer fields hold the expected
 * values; rejects are removed from the lists in place, so each list is both the input and the
 * result. Accepted index nodes are handed to readIndexLeafNode together with
 * m_uniqueIndexDictList, and accepted XXBlock, SLBlock and SIBlock markers become GenericItem
 * records in m_genericItemsDictList, keyed by an Int64 id read from the block.
 * validateObjectMarker runs the stages one after another on the shared m_fileStream and
 * m_BinaryReader, starting each later stage only while the earlier ones succeeded. The threaded
 * entry points instead open one read-only FileStream per worker, queue two workers on the thread
 * pool and block on their ManualResetEvents until both finish. Each validator here walks its list
 * from the last index down, checks m_StopFlag before each entry and logs start, final and rejected
 * counts.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using System.Threading;

namespace PrinoVex.Recovery.Email
{
    /// <summary>
    /// This class is meant to maintain autherity over the .PST files. This class can read any 32 bit .PST file (UNICODE/ANSI).
    /// This class is capable of fetching list of all the mail folders and their respective subfolders (if any subfolders present).
    /// Aslo class is capable of fetching the no. of e-mail items present in all the folders.
    /// Provides the functionality to read the e-mail items present in any folder. 
    /// It also supports to perform a deep scan of the files. (if the file content are damaged) 
    /// </summary>
    public partial class PSTReader32Bit : PSTReaderManager
    {
        #region Thread methods start 

        /// <summary>
        /// Thread-pool worker queued by usingThreadValidateObjectMarker. It reads through the
        /// FileStream passed in threadParam, so its seeks never move the shared m_fileStream or the
        /// other worker's stream. doneEvent is set on every way out (stop request, outer exception,
        /// normal end) because the caller's WaitAll blocks until it is signalled; any new return
        /// path must set it too.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void validateIndexNodeThread(object param)
        {
            Int32 iItemCount = 0;
            Int32 iSignature = 0;
            Int32 iRESMask = 0;
            Int32 iLevelIndicator = 0;
            Int32 iRESVal = 0;
            Int32 iTol = 0;
            Int32 iCounter = 0;
            Int32 iStartCounter = 0;
            Int32 iPrevPerent = 0;
            Int32 iPerent = 0;
            threadParam tpParam = (threadParam)param;
            FileStream fsStream = tpParam.fstream;
            // The reader is not disposed here; its stream is closed by the caller after WaitAll
            // returns.
            BinaryReader brBinReader = new BinaryReader(fsStream);
            try
            {
                // Kept only for the final log line, which reports how many markers were rejected.
                iStartCounter = m_arrIndexMarkLst.Count;
                iCounter = m_arrIndexMarkLst.Count - 1;
                // Walking from the end keeps RemoveAt harmless: removing index iCounter shifts
                // only entries above it, which were already visited, so no unvisited marker is
                // skipped.
                for (; iCounter >= 0; iCounter--)
                {
                    // Checked once per marker; the event is set before returning so the waiting
                    // caller is released.
                    if (m_StopFlag)
                    {
                        tpParam.doneEvent.Set();
                        return;
                    }
                    try
                    {
                        // The node is taken as the 512 bytes from mark-496 to mark+16, so the mark
                        // must be at least 496 and mark+16 must not pass the end of the file.
                        // Example: a mark of 1000 uses bytes 504 to 1015 and needs a file of at
                        // least 1016 bytes.
                        if ((Int64)((Int64)m_arrIndexMarkLst[iCounter] - 512 + 16) < 0 || ((Int64)(Int64)m_arrIndexMarkLst[iCounter] + 16) > fsStream.Length)
                        {
                            m_arrIndexMarkLst.RemoveAt(iCounter);
                            continue;
                        }
                        iItemCount = 0;
                        iSignature = 0;
                        iRESMask = 0;
                        iLevelIndicator = -1;
                        iRESVal = 0;
                        iTol = 0;
                        // The eight bytes just before the mark are read in order: an entry count
                        // byte, two bytes that must hold 0x14 and 0x18, a level byte and an Int32
                        // that must be zero; the first mismatch drops the marker.
                        fsStream.Position = (Int64)m_arrIndexMarkLst[iCounter] - 8;
                        iItemCount = brBinReader.ReadByte();
                        // Counts outside 1 to 20 are rejected.
                        if (iItemCount <= 0 || iItemCount > 20)
                        {
                            m_arrIndexMarkLst.RemoveAt(iCounter);
                            continue;
                        }
                        iSignature = brBinReader.ReadByte();
                        if (iSignature != 0x14)
                        {
                            m_arrIndexMarkLst.RemoveAt(iCounter);
                            continue;
                        }
                        iRESMask = brBinReader.ReadByte();
                        if (iRESMask != 0x18)
                        {
                            m_arrIndexMarkLst.RemoveAt(iCounter);
                            continue;
                        }
                        iLevelIndicator = brBinReader.ReadByte();
                        // Only level 0 passes, and these nodes are then parsed as leaf nodes by
                        // readIndexLeafNode.
                        if (iLevelIndicator != 0)
                        {
                            m_arrIndexMarkLst.RemoveAt(iCounter);
                            continue;
                        }
                        iRESVal = brBinReader.ReadInt32();
                        if (iRESVal != 0)
                        {
                            m_arrIndexMarkLst.RemoveAt(iCounter);
                            continue;
                        }

                        // The Int32 four bytes past the mark is stored as NodeCRC; it is not
                        // compared with the node data here.
                        fsStream.Position = (Int64)m_arrIndexMarkLst[iCounter] + 4;
                        iTol = brBinReader.ReadInt32();

                        BTreeIndexNode IndexNode = new BTreeIndexNode();
                        // Start of the 512-byte node; this position also becomes FileOffset.
                        fsStream.Position = (Int64)m_arrIndexMarkLst[iCounter] - 496;

                        IndexNode.FileOffset = fsStream.Position;
                        IndexNode.Level = iLevelIndicator;
                        IndexNode.ItemCount = iItemCount;
                        IndexNode.NodeCRC = iTol;
                        IndexNode.Childs = new ArrayList();
                        IndexNode.Data = brBinReader.ReadBytes(512);

                        // ReadBytes moved the position 512 bytes forward, so it is put back at the
                        // node start before readIndexLeafNode reads through the same reader and
                        // stream.
                        fsStream.Position = (Int64)m_arrIndexMarkLst[iCounter] - 496;
                        // Entries parsed from the node go into the static m_uniqueIndexDictList,
                        // which is shared with the rest of the reader.
                        this.readIndexLeafNode(PSTReaderManager.m_uniqueIndexDictList, IndexNode, brBinReader, fsStream);
                    }
                    catch (Exception)
                    {
                        // Any failure while reading or parsing, such as a read past the end of the
                        // stream, drops the marker exactly like a failed field check.
                        m_arrIndexMarkLst.RemoveAt(iCounter);
                        continue;
                    }

                    // Progress in tenths of the list, computed from the list's current size; it is
                    // reached only after a successful marker, so Count is at least 1. Example:
                    // Count 100 and iCounter 49 give (51*10)/100 = 5. It reaches 10 when iCounter
                    // is 0.
                    iPerent = (((m_arrIndexMarkLst.Count - iCounter) * 10) / m_arrIndexMarkLst.Count);
                    if (iPerent > iPrevPerent)
                    {
                        // Locks on this because the other worker updates the same progress total
                        // and raises the same callback.
                        Monitor.Enter(this);
                        try
                        {
                            // Only the increase since the last report is added, so this worker
                            // contributes at most 10 to m_iThreadProgressBar over the whole loop.
                            m_iThreadProgressBar = m_iThreadProgressBar + (iPerent - iPrevPerent);
                            if (m_objItemFound != null)
                            {
                                m_objItemFound(m_iThreadProgressBar, 0);
                            }
                        }
                        finally
                        {
                            Monitor.Exit(this);
                        }
                        iPrevPerent = iPerent;
                    }
                }
                // iTol is reused to hold the surviving marker count for the log.
                iTol = m_arrIndexMarkLst.Count;
                PSTReaderManager.m_objLogFile.Info("validateIndexNode : Index nodes validated successfully; " +
                    "Initial Count = " + iStartCounter.ToString() +
                    " Final Count = " + iTol.ToString() +
                    " Rejected Node = " + (iStartCounter - iTol).ToString());
            }
            catch (Exception ex)
            {
                // A failure outside the per-marker handler ends the loop; markers at lower indices
                // that were not yet visited stay in the list unchecked.
                PSTReaderManager.m_objLogFile.Fatal("validateIndexNode : Exception validating  index ode object; Exception : " + ex.Message);
                tpParam.doneEvent.Set();
                return;
            }
            tpParam.doneEvent.Set();
        }
        
        /// <summary>
        /// Single-threaded form of validateIndexNodeThread with the same checks and offsets,
        /// reading through the shared m_fileStream and m_BinaryReader, so nothing else may move
        /// that stream while it runs. It reports no progress. Returns false when m_StopFlag is set
        /// or an exception escapes the loop, and true otherwise, even when every marker was
        /// rejected.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean validateIndexNode()
        {
            Int32 iItemCount = 0;
            Int32 iSignature = 0;
            Int32 iRESMask = 0;
            Int32 iLevelIndicator = 0;
            Int32 iRESVal = 0;
            Int32 iTol = 0;
            Int32 iCounter = 0;
            Int32 iStartCounter = 0;
            try
            {
                iStartCounter = m_arrIndexMarkLst.Count;
                iCounter = m_arrIndexMarkLst.Count - 1;
                // Backward walk for the same reason as in the threaded version: RemoveAt never
                // shifts an unvisited entry.
                for (; iCounter >= 0; iCounter--)
                {
                    if (PSTReaderManager.m_StopFlag)
                    {
                        return false;
                    }
                    try
                    {
                        // Same 512-byte window check: the mark must be at least 496 and mark+16
                        // must lie within the file.
                        if ((Int64)((Int64)m_arrIndexMarkLst[iCounter] - 512 + 16) < 0 || (Int64)((Int64)m_arrIndexMarkLst[iCounter] + 16) > PSTReaderManager.m_fileStream.Length)
                        {
                            m_arrIndexMarkLst.RemoveAt(iCounter);
                            continue;
                        }
                        iItemCount = 0;
                        iSignature = 0;
                        iRESMask = 0;
                        iLevelIndicator = -1;
                        iRESVal = 0;
                        iTol = 0;
                        // Fields at mark-8 are checked in the same order and against the same
                        // values as in the threaded version.
                        PSTReaderManager.m_fileStream.Position = (Int64)m_arrIndexMarkLst[iCounter] - 8;
                        iItemCount = PSTReaderManager.m_BinaryReader.ReadByte();
                        if (iItemCount <= 0 || iItemCount > 20)
                        {
                            m_arrIndexMarkLst.RemoveAt(iCounter);
                            continue;
                        }
                        iSignature = PSTReaderManager.m_BinaryReader.ReadByte();
                        if (iSignature != 0x14)
                        {
                            m_arrIndexMarkLst.RemoveAt(iCounter);
                            continue;
                        }
                        iRESMask = PSTReaderManager.m_BinaryReader.ReadByte();
                        if (iRESMask != 0x18)
                        {
                            m_arrIndexMarkLst.RemoveAt(iCounter);
                            continue;
                        }
                        iLevelIndicator = PSTReaderManager.m_BinaryReader.ReadByte();
                        if (iLevelIndicator != 0)
                        {
                            m_arrIndexMarkLst.RemoveAt(iCounter);
                            continue;
                        }
                        iRESVal = PSTReaderManager.m_BinaryReader.ReadInt32();
                        if (iRESVal != 0)
                        {
                            m_arrIndexMarkLst.RemoveAt(iCounter);
                            continue;
                        }

                        PSTReaderManager.m_fileStream.Position = (Int64)m_arrIndexMarkLst[iCounter] + 4;
                        iTol = PSTReaderManager.m_BinaryReader.ReadInt32();

                        BTreeIndexNode IndexNode = new BTreeIndexNode();
                        PSTReaderManager.m_fileStream.Position = (Int64)m_arrIndexMarkLst[iCounter] - 496;

                        IndexNode.FileOffset = PSTReaderManager.m_fileStream.Position;
                        IndexNode.Level = iLevelIndicator;
                        IndexNode.ItemCount = iItemCount;
                        IndexNode.NodeCRC = iTol;
                        IndexNode.Childs = new ArrayList();
                        IndexNode.Data = PSTReaderManager.m_BinaryReader.ReadBytes(512);

                        // Rewind after the 512-byte read so readIndexLeafNode starts reading at
                        // the node start.
                        PSTReaderManager.m_fileStream.Position = (Int64)m_arrIndexMarkLst[iCounter] - 496;
                        this.readIndexLeafNode(PSTReaderManager.m_uniqueIndexDictList, IndexNode, PSTReaderManager.m_BinaryReader, PSTReaderManager.m_fileStream);
                    }
                    catch (Exception)
                    {
                        // No continue is needed because this is the last statement of the loop
                        // body.
                        m_arrIndexMarkLst.RemoveAt(iCounter);
                    }
                }
                iTol = m_arrIndexMarkLst.Count;
                PSTReaderManager.m_objLogFile.Info("validateIndexNode : Index nodes validated successfully; " +
                    "Initial Count = " + iStartCounter.ToString() +
                    " Final Count = " + iTol.ToString() +
                    " Rejected Node = " + (iStartCounter - iTol).ToString());
            }
            catch (Exception ex)
            {
                // Returning false makes validateObjectMarker skip every later stage.
                PSTReaderManager.m_objLogFile.Fatal("validateIndexNode : Exception validating  index ode object; Exception : " + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs index-node and descriptor-node validation in parallel, each worker with its own
        /// read-only FileStream so their seeks are independent. Returns true once both events are
        /// set, whatever the workers accepted or rejected; the workers report their outcome only
        /// through the log.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean usingThreadValidateObjectMarker()
        {
            try
            {
                m_iNoOfThreads = 2;
                FileStream[] cfstream = new FileStream[m_iNoOfThreads];
                ManualResetEvent[] doneEvents = new ManualResetEvent[m_iNoOfThreads];
                // Thread-pool limits are process-wide, so this cap also applies to any other pool
                // work in the process; the runtime ignores the call and returns false if the value
                // is below the processor count.
                ThreadPool.SetMaxThreads(m_iNoOfThreads, m_iNoOfThreads);

                try
                {
                    threadParam tpInfo = new threadParam();
                    // FileShare.Read lets the shared m_fileStream and the other worker's stream
                    // stay open on the same file at the same time.
                    cfstream[0] = new FileStream(m_StrFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                    doneEvents[0] = new ManualResetEvent(false);
                    tpInfo.fstream = cfstream[0];
                    tpInfo.doneEvent = doneEvents[0];
                    // startPos and endPos span the whole file.
                    tpInfo.startPos = 0;
                    tpInfo.endPos = m_fileSize;
                    ThreadPool.QueueUserWorkItem(new WaitCallback(this.validateIndexNodeThread), tpInfo);
                }
                catch (Exception)
                {
                    // Setting the event when creating or queuing the worker fails keeps WaitAll
                    // from waiting forever on a worker that never started.
                    doneEvents[0].Set();
                }
                try
                {
                    threadParam tpInfo = new threadParam();
                    cfstream[1] = new FileStream(m_StrFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                    doneEvents[1] = new ManualResetEvent(false);
                    tpInfo.fstream = cfstream[1];
                    tpInfo.doneEvent = doneEvents[1];
                    tpInfo.startPos = 0;
                    tpInfo.endPos = m_fileSize;
                    // The second worker validates descriptor nodes on its own stream.
                    ThreadPool.QueueUserWorkItem(new WaitCallback(this.validateDescNodeThread), tpInfo);
                }
                catch (Exception)
                {
                    doneEvents[1].Set();
                }
                // Blocks the calling thread until both events are set.
                WaitHandle.WaitAll(doneEvents);
                // Streams are closed only after both events are set, so no worker loses its stream
                // mid-read; close errors are ignored so one failure does not stop the other stream
                // from being closed.
                for (Int32 iCtr = 0; iCtr < m_iNoOfThreads; iCtr++)
                {
                    try
                    {
                        if (cfstream[iCtr] != null)
                        {
                            cfstream[iCtr].Close();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                // Logged once both events are set, independent of what the workers accepted or
                // rejected.
                PSTReaderManager.m_objLogFile.Info("validateObjectMarker: Maker Object validated successfully");
                return true;
            }
            catch (Exception ex)
            {
                PSTReaderManager.m_objLogFile.Fatal("validateObjectMarker: Exception validating file objects; Exception : " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Same two-worker scheme as usingThreadValidateObjectMarker, but it queues
        /// validateIndexNodeThread32Bit and validateDescNodeThread32Bit instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean usingThreadValidateObjectMarker32Bit()
        {
            try
            {
                m_iNoOfThreads = 2;
                FileStream[] cfstream = new FileStream[m_iNoOfThreads];
                ManualResetEvent[] doneEvents = new ManualResetEvent[m_iNoOfThreads];
                ThreadPool.SetMaxThreads(m_iNoOfThreads, m_iNoOfThreads);

                try
                {
                    threadParam tpInfo = new threadParam();
                    cfstream[0] = new FileStream(m_StrFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                    doneEvents[0] = new ManualResetEvent(false);
                    tpInfo.fstream = cfstream[0];
                    tpInfo.doneEvent = doneEvents[0];
                    tpInfo.startPos = 0;
                    tpInfo.endPos = m_fileSize;
                    ThreadPool.QueueUserWorkItem(new WaitCallback(this.validateIndexNodeThread32Bit), tpInfo);
                }
                catch (Exception)
                {
                    doneEvents[0].Set();
                }
                try
                {
                    threadParam tpInfo = new threadParam();
                    cfstream[1] = new FileStream(m_StrFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                    doneEvents[1] = new ManualResetEvent(false);
                    tpInfo.fstream = cfstream[1];
                    tpInfo.doneEvent = doneEvents[1];
                    tpInfo.startPos = 0;
                    tpInfo.endPos = m_fileSize;
                    ThreadPool.QueueUserWorkItem(new WaitCallback(this.validateDescNodeThread32Bit), tpInfo);
                }
                catch (Exception)
                {
                    doneEvents[1].Set();
                }
                WaitHandle.WaitAll(doneEvents);
                for (Int32 iCtr = 0; iCtr < m_iNoOfThreads; iCtr++)
                {
                    try
                    {
                        if (cfstream[iCtr] != null)
                        {
                            cfstream[iCtr].Close();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                PSTReaderManager.m_objLogFile.Info("validateObjectMarker: Maker Object validated successfully");
                return true;
            }
            catch (Exception ex)
            {
                PSTReaderManager.m_objLogFile.Fatal("validateObjectMarker: Exception validating file objects; Exception : " + ex.Message);
                return false;
            }
        }
        
        #endregion  Thread methods end

        #region Consistency checker

        /// <summary>
        /// This methos is used to check the consistency of the input .PST file
        /// </summary>
        /// <returns>True if cousistency success fully checked else returns false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean validateObjectMarker()
        {

            // Starts true and can only become false; once false, every later stage is skipped by
            // its result && test, but its progress callback is still raised.
            Boolean result = true;
            try
            {

                #region Index  objects

                // The index stage runs unconditionally and fills m_uniqueIndexDictList through
                // readIndexLeafNode before any other stage runs.
                if (!validateIndexNode())
                {
                    result = false;
                }
                // Each stage is followed by a callback with a fixed, increasing first argument (21
                // up to 35), raised whether the stage ran, passed or was skipped.
                if (m_objItemFound != null)
                {
                    m_objItemFound(21, 0);
                }

                #endregion Index  objects

                #region Desc objects

                // Short-circuit: validateDescNode is called only when the index stage succeeded;
                // the same pattern guards every stage below.
                if (result && !validateDescNode())
                {
                    result = false;
                }
                if (m_objItemFound != null)
                {
                    m_objItemFound(22, 0);
                }

                #endregion Desc objects

                #region NormalBC objects

                if (result && !validateNormalBC())
                {
                    result = false;
                }
                if (m_objItemFound != null)
                {
                    m_objItemFound(25, 0);
                }
                
                #endregion NormalBC objects

                #region Compressible objects

                if (result && !validateCompressibleBC())
                {
                    result = false;
                }
                if (m_objItemFound != null)
                {
                    m_objItemFound(26, 0);
                }
                #endregion Compressible objects

                #region Normal7C objects

                if (result && !validateNormal7C())
                {
                    result = false;
                }
                if (m_objItemFound != null)
                {
                    m_objItemFound(28, 0);
                }
                #endregion Normal7C objects

                #region Compressible7C objects

                if (result && !validateCompressible7C())
                {
                    result = false;
                }
                if (m_objItemFound != null)
                {
                    m_objItemFound(29, 0);
                }
                #endregion Compressible7C objects

                #region XBlocks

                if (result && !validateXBlock())
                {
                    result = false;
                }
                if (m_objItemFound != null)
                {
                    m_objItemFound(31, 0);
                }
                #endregion XBlocks

                #region XXBlocks objects

                // The XXBlock, SLBlock and SIBlock validators add their accepted markers to
                // m_genericItemsDictList keyed by the id read from each block.
                if (result && !validateXXBlock())
                {
                    result = false;
                }
                if (m_objItemFound != null)
                {
                    m_objItemFound(32, 0);
                }
                
                #endregion XXBlocks objects

                #region SLBlocks objects

                if (result && !validateSLBlock())
                {
                    result = false;
                }
                if (m_objItemFound != null)
                {
                    m_objItemFound(33, 0);
                }
                
                #endregion SLBlocks objects

                #region SIBlocks objects

                if (result && !validateSIBlock())
                {
                    result = false;
                }
                if (m_objItemFound != null)
                {
                    m_objItemFound(34, 0);
                }
                
                #endregion SIBlocks objects

                // Final callback after all stages, raised whatever the result.
                if (m_objItemFound != null)
                {
                    m_objItemFound(35, 0);
                }
                if (result)
                {
                    m_objLogFile.Info("validateObjectMarker: Maker Object validated successfully");
                }
                else
                {
                    m_objLogFile.Info("validateObjectMarker: Maker Object validated failed");
                }
                
            }
            catch (Exception ex)
            {
                // The exception is logged and result is returned as it stood when the exception
                // was thrown.
                PSTReaderManager.m_objLogFile.Fatal("validateObjectMarker: Exception validating file objects; Exception : " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// This method is used to check the consistency of SIBlock objects. 
        /// </summary>
        /// <returns>Returns true if seccess fully validated else returns false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean validateSIBlock()
        {
            // Checks each SIBlock candidate offset by reading a window of up to 8192 bytes into
            // memory and testing header and trailer fields there, then records passing blocks in
            // m_genericItemsDictList. It moves the position of the shared m_fileStream. Returns
            // false on a stop request or on an exception outside the loop, true otherwise.
            Int32 iItemSize = 0;
            Int32 iItemAddrArraySize = 0;
            Int32 iCounter = 0;
            Int32 iStartCounter = 0;
            Int32 iItemWriteOffset = 0;
            Int64 iItemOffsetIndex = 0;
            Int64 iItemOffsetIndexAsInt64 = 0;
            Int64 iItemIndex = 0;
            Int64 iItemWriteOffsetCalcAsInt64 = 0;
            Int32 iByteToRead = 0;
            Byte[] arrByteData = null;
            Stream strByteStream = null;
            BinaryReader brReader = null;
            try
            {
                iStartCounter = m_arrSIBlockMarkLst.Count;
                iCounter = m_arrSIBlockMarkLst.Count - 1;
                // Backward walk so RemoveAt never shifts an unvisited entry.
                for (; iCounter >= 0; iCounter--)
                {
                    if (PSTReaderManager.m_StopFlag)
                    {
                        return false;
                    }
                    try
                    {
                        // Per-marker state is reset so nothing from the previous marker carries
                        // over into this one.
                        arrByteData = null;
                        strByteStream = null;
                        brReader = null;
                        iItemSize = 0;
                        iItemAddrArraySize = 0;
                        iItemIndex = 0;
                        iItemOffsetIndex = 0;
                        iItemOffsetIndexAsInt64 = 0;
                        iItemWriteOffset = 0;
                        iItemWriteOffsetCalcAsInt64 = 0;
                        iByteToRead = 0;

                        // Negative offsets cannot be positioned in the file and are dropped.
                        if ((Int64)m_arrSIBlockMarkLst[iCounter] < 0)
                        {
                            m_arrSIBlockMarkLst.RemoveAt(iCounter);
                            continue;
                        }
                        PSTReaderManager.m_fileStream.Position = (Int64)m_arrSIBlockMarkLst[iCounter];
                        // Reads 8192 bytes when that many remain, otherwise the rest of the file.
                        // Example: an offset 100 bytes before the end gives 100. An offset past
                        // the end gives a negative count, which makes ReadBytes throw, and the
                        // catch then drops the marker.
                        iByteToRead = (Int64)m_arrSIBlockMarkLst[iCounter] + 8192 < PSTReaderManager.m_fileStream.Length ? 8192 : (Int32)(PSTReaderManager.m_fileStream.Length - (Int64)m_arrSIBlockMarkLst[iCounter]);
                        arrByteData = PSTReaderManager.m_BinaryReader.ReadBytes(iByteToRead);
                        // A short read means the file ended before the requested count.
                        if (arrByteData.Length != iByteToRead)
                        {
                            m_arrSIBlockMarkLst.RemoveAt(iCounter);
                            continue;
                        }
                        strByteStream = new MemoryStream(arrByteData);
                        if (strByteStream == null)
                        {
                            m_arrSIBlockMarkLst.RemoveAt(iCounter);
                            continue;
                        }
                        brReader = new BinaryReader(strByteStream);
                        if (brReader == null)
                        {
                            m_arrSIBlockMarkLst.RemoveAt(iCounter);
                            continue;
                        }
                        // Header: an Int16 entry count at offset 2 and a UInt32 at offset 4 that
                        // must be zero for this block type.
                        strByteStream.Position = 2;
                        iItemSize = brReader.ReadInt16();
                        iItemAddrArraySize = (Int32)brReader.ReadUInt32();
                        // The count must be 2 to 510 and must fit the window at 16 bytes per entry
                        // after 24 bytes of header and trailer room. For a full 8192-byte window
                        // (8192-8-16)/16 = 510, so both limits agree; shorter windows lower the
                        // limit.
                        if (iItemSize < 2 ||
                            iItemSize > ((iByteToRead - 8 - 16) / 16) ||
                            iItemSize > 510 ||
                            iItemAddrArraySize != 0)
                        {
                            m_arrSIBlockMarkLst.RemoveAt(iCounter);
                            continue;
                        }
                        // End of the entry array: 8 header bytes plus 16 per entry. Example: 10
                        // entries end at 168.
                        iItemWriteOffset = 8 + (iItemSize * 16);
                        if (iItemWriteOffset < 0 || iItemWriteOffset > iByteToRead)
                        {
                            m_arrSIBlockMarkLst.RemoveAt(iCounter);
                            continue;
                        }
                        iItemWriteOffsetCalcAsInt64 = iItemWriteOffset;
                        // Rounds the array end plus 16 up to a multiple of 64, then steps back 16,
                        // giving the trailer position. Example: 168+16 = 184, 184/64 = 2 remainder
                        // 56, so index 3 and trailer offset 3*64-16 = 176. An end that is already
                        // aligned, such as 112 (112+16 = 128), gives 2*64-16 = 112.
                        iItemIndex = ((iItemWriteOffsetCalcAsInt64 + 16) / 64) + (((iItemWriteOffsetCalcAsInt64 + 16) % 64) == 0 ? 0 : 1);
                        iItemOffsetIndex = (iItemIndex * 64) - 16;
                        // If the trailer lies past the end of the window, the read below throws
                        // and the marker is dropped.
                        strByteStream.Position = iItemOffsetIndex;
                        iItemSize = (Int32)brReader.ReadInt16();
                        // The Int16 at the trailer must repeat the array end offset, 168 in the
                        // example.
                        if (iItemSize != iItemWriteOffsetCalcAsInt64)
                        {
                            m_arrSIBlockMarkLst.RemoveAt(iCounter);
                            continue;
                        }

                        // The Int64 8 bytes into the trailer (offset 184 in the example) becomes
                        // the item Id and dictionary key.
                        strByteStream.Position = iItemOffsetIndex + 8;
                        iItemOffsetIndexAsInt64 = brReader.ReadInt64();
                        GenericItem siItem = new GenericItem();
                        siItem.FileOffset = (Int64)m_arrSIBlockMarkLst[iCounter];
                        siItem.Id = iItemOffsetIndexAsInt64;
                        siItem.itemType = BlockType.SIBlockType;
                        // size holds the trailer value, which equals the array end offset, not the
                        // entry count.
                        siItem.size = iItemSize;
                        GenericItem tempItem;
                        // If the Id is already known, the new item is attached to the existing
                        // entry's ChildNodes, created on first use, unless the check below finds
                        // one with the same FileOffset and size; otherwise the item becomes the
                        // dictionary entry for that Id.
                        if (PSTReaderManager.m_genericItemsDictList.TryGetValue(iItemOffsetIndexAsInt64, out tempItem))
                        {
                            Boolean blResult = false;
                            if (siItem.ChildNodes != null)
                            {
                                foreach (GenericItem ChildItemCounter in siItem.ChildNodes)
                                {
                                    if (ChildItemCounter.FileOffset == siItem.FileOffset && ChildItemCounter.size == siItem.size)
                                    {
                                        blResult = true;
                                        break;
                                    }
                                }
                            }
                            if (!blResult)
                            {
                                if (tempItem.ChildNodes == null)
                                {
                                    tempItem.ChildNodes = new ArrayList();
                                }
                                tempItem.ChildNodes.Add(siItem);
                            }

                        }
                        else
                        {
                            // Add cannot meet a duplicate key here because TryGetValue just found
                            // no entry for this Id.
                            PSTReaderManager.m_genericItemsDictList.Add(siItem.Id, siItem);
                        }

                    }
                    catch (Exception)
                    {
                        // Any read or parse failure, including a read past the in-memory window,
                        // drops the marker.
                        m_arrSIBlockMarkLst.RemoveAt(iCounter);
                    }
                }
                // iItemSize is reused for the surviving count in the log line.
                iItemSize = m_arrSIBlockMarkLst.Count;
                PSTReaderManager.m_objLogFile.Info("validateSIBlock : SIBlock markers verified successfully; " +
                    "Initial Count = " + iStartCounter.ToString() +
                    " Final Count = " + iItemSize.ToString() +
                    " Rejected Node = " + (iStartCounter - iItemSize).ToString());
            }
            catch (Exception ex)
            {
                PSTReaderManager.m_objLogFile.Fatal("validateSIBlock : Exception validating SIBlock marker object; Exception : " + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// This method is used to check the consistency of SLBlock objects. 
        /// </summary>
        /// <returns>Returns true if seccess fully validated else returns false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean validateSLBlock()
        {
            // Same procedure as validateSIBlock for SLBlock candidates, with 24-byte entries,
            // counts from 1 to 340 and items typed SLBlockType; it also moves the shared
            // m_fileStream.
            Int32 iItemSize = 0;
            Int32 iItemAddrArraySize = 0;
            Int32 iCounter = 0;
            Int32 iStartCounter = 0;
            Int32 iItemWriteOffset = 0;
            Int64 iItemOffsetIndex = 0;
            Int64 iItemOffsetIndexAsInt64 = 0;
            Int64 iItemIndex = 0;
            Int64 iItemWriteOffsetCalcAsInt64 = 0;
            Int32 iByteToRead = 0;
            Byte[] arrByteData = null;
            Stream strByteStream = null;
            BinaryReader brReader = null;
            try
            {
                iStartCounter = m_arrSLBlockMarkLst.Count;
                iCounter = m_arrSLBlockMarkLst.Count - 1;
                for (; iCounter >= 0; iCounter--)
                {
                    if (PSTReaderManager.m_StopFlag)
                    {
                        return false;
                    }
                    try
                    {
                        arrByteData = null;
                        strByteStream = null;
                        brReader = null;
                        iItemSize = 0;
                        iItemAddrArraySize = 0;
                        iItemIndex = 0;
                        iItemOffsetIndex = 0;
                        iItemOffsetIndexAsInt64 = 0;
                        iItemWriteOffset = 0;
                        iItemWriteOffsetCalcAsInt64 = 0;
                        iByteToRead = 0;

                        if ((Int64)m_arrSLBlockMarkLst[iCounter] < 0)
                        {
                            m_arrSLBlockMarkLst.RemoveAt(iCounter);
                            continue;
                        }
                        PSTReaderManager.m_fileStream.Position = (Int64)m_arrSLBlockMarkLst[iCounter];
                        // Window of up to 8192 bytes, computed as in validateSIBlock; an offset
                        // past the end yields a negative count, so ReadBytes throws and the marker
                        // is dropped.
                        iByteToRead = (Int64)m_arrSLBlockMarkLst[iCounter] + 8192 < PSTReaderManager.m_fileStream.Length ? 8192 : (Int32)(PSTReaderManager.m_fileStream.Length - (Int64)m_arrSLBlockMarkLst[iCounter]);
                        if ((Int64)m_arrSLBlockMarkLst[iCounter] + iByteToRead > PSTReaderManager.m_fileStream.Length)
                        {
                            m_arrSLBlockMarkLst.RemoveAt(iCounter);
                            continue;
                        }
                        arrByteData = PSTReaderManager.m_BinaryReader.ReadBytes(iByteToRead);
                        if (arrByteData.Length != iByteToRead)
                        {
                            m_arrSLBlockMarkLst.RemoveAt(iCounter);
                            continue;
                        }
                        strByteStream = new MemoryStream(arrByteData);
                        if (strByteStream == null)
                        {
                            m_arrSLBlockMarkLst.RemoveAt(iCounter);
                            continue;
                        }
                        brReader = new BinaryReader(strByteStream);
                        if (brReader == null)
                        {
                            m_arrSLBlockMarkLst.RemoveAt(iCounter);
                            continue;
                        }
                        strByteStream.Position = 2;
                        iItemSize = brReader.ReadInt16();
                        iItemAddrArraySize = (Int32)brReader.ReadUInt32();
                        // The count must be 1 to 340 and fit at 24 bytes per entry; a full window
                        // allows (8192-24)/24 = 340, so both limits agree. The UInt32 at offset 4
                        // must be zero.
                        if (iItemSize < 1 ||
                            iItemSize > ((iByteToRead - 8 - 16) / 24) ||
                            iItemSize > 340 ||
                            iItemAddrArraySize != 0)
                        {
                            m_arrSLBlockMarkLst.RemoveAt(iCounter);
                            continue;
                        }
                        // Array end: 8 header bytes plus 24 per entry. Example: 10 entries end at
                        // 248.
                        iItemWriteOffset = 8 + (iItemSize * 24);
                        if (iItemWriteOffset < 0 || iItemWriteOffset > iByteToRead)
                        {
                            m_arrSLBlockMarkLst.RemoveAt(iCounter);
                            continue;
                        }
                        iItemWriteOffsetCalcAsInt64 = iItemWriteOffset;
                        // Trailer position as in validateSIBlock. Example: 248+16 = 264, 264/64 =
                        // 4 remainder 8, so index 5 and trailer 5*64-16 = 304. With 340 entries
                        // the end is 8168 and the trailer is at 8176, the last 16 bytes of a full
                        // window.
                        iItemIndex = ((iItemWriteOffsetCalcAsInt64 + 16) / 64) + (((iItemWriteOffsetCalcAsInt64 + 16) % 64) == 0 ? 0 : 1);
                        iItemOffsetIndex = (iItemIndex * 64) - 16;
                        strByteStream.Position = iItemOffsetIndex;
                        iItemSize = (Int32)brReader.ReadInt16();
                        // The trailer Int16 must equal the array end, 248 in the example.
                        if (iItemSize != iItemWriteOffsetCalcAsInt64)
                        {
                            m_arrSLBlockMarkLst.RemoveAt(iCounter);
                            continue;
                        }
                        // The Id is the Int64 at trailer+8, offset 312 in the example.
                        strByteStream.Position = iItemOffsetIndex + 8;
                        iItemOffsetIndexAsInt64 = brReader.ReadInt64();

                        GenericItem saItem = new GenericItem();
                        saItem.FileOffset = (Int64)m_arrSLBlockMarkLst[iCounter];
                        saItem.Id = iItemOffsetIndexAsInt64;
                        saItem.itemType = BlockType.SLBlockType;
                        saItem.size = iItemSize;
                        GenericItem tempItem;
                        // Same Id merge as in validateSIBlock: attach as a child of an existing
                        // entry or add as a new entry.
                        if (PSTReaderManager.m_genericItemsDictList.TryGetValue(iItemOffsetIndexAsInt64, out tempItem))
                        {
                            Boolean blResult = false;
                            if (saItem.ChildNodes != null)
                            {
                                foreach (GenericItem ChildItemCounter in saItem.ChildNodes)
                                {
                                    if (ChildItemCounter.FileOffset == saItem.FileOffset && ChildItemCounter.size == saItem.size)
                                    {
                                        blResult = true;
                                        break;
                                    }
                                }
                            }
                            if (!blResult)
                            {
                                if (tempItem.ChildNodes == null)
                                {
                                    tempItem.ChildNodes = new ArrayList();
                                }
                                tempItem.ChildNodes.Add(saItem);
                            }

                        }
                        else
                        {
                            PSTReaderManager.m_genericItemsDictList.Add(saItem.Id, saItem);
                        }

                    }
                    catch (Exception)
                    {
                        // Any read or parse failure drops the marker.
                        m_arrSLBlockMarkLst.RemoveAt(iCounter);
                    }
                }
                iItemSize = m_arrSLBlockMarkLst.Count;
                PSTReaderManager.m_objLogFile.Info("validateSLBlock : SLBlock markers verified successfully; " +
                    "Initial Count = " + iStartCounter.ToString() +
                    " Final Count = " + iItemSize.ToString() +
                    " Rejected Node = " + (iStartCounter - iItemSize).ToString());
            }
            catch (Exception ex)
            {
                PSTReaderManager.m_objLogFile.Fatal("validateSLBlock : Exception validating SLBlock marker object; Exception : " + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// This method is used to check the consistency of XXBlock objects. 
        /// </summary>
        /// <returns>Returns true if seccess fully validated else returns false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean validateXXBlock()
        {
            // Same procedure for XXBlock candidates: 8-byte entries, 2 to 514 of them, and a
            // UInt32 at offset 4 that must lie in a fixed range instead of being zero.
            Int32 iItemSize = 0;
            Int32 iItemAddrArraySize = 0;
            Int32 iCounter = 0;
            Int32 iStartCounter = 0;
            Int32 iItemWriteOffset = 0;
            Int64 iItemOffsetIndex = 0;
            Int64 iItemOffsetIndexAsInt64 = 0;
            Int64 iItemIndex = 0;
            Int64 iItemWriteOffsetCalcAsInt64 = 0;
            Int32 iByteToRead = 0;
            Byte[] arrByteData = null;
            Stream strByteStream = null;
            BinaryReader brReader = null;
            try
            {
                iStartCounter = m_arrXXBlockMarkLst.Count;
                iCounter = m_arrXXBlockMarkLst.Count - 1;
                for (; iCounter >= 0; iCounter--)
                {
                    if (PSTReaderManager.m_StopFlag)
                    {
                        return false;
                    }
                    try
                    {
                        arrByteData = null;
                        strByteStream = null;
                        brReader = null;
                        iItemSize = 0;
                        iItemAddrArraySize = 0;
                        iItemIndex = 0;
                        iItemOffsetIndex = 0;
                        iItemOffsetIndexAsInt64 = 0;
                        iItemWriteOffset = 0;
                        iItemWriteOffsetCalcAsInt64 = 0;
                        iByteToRead = 0;

                        if ((Int64)m_arrXXBlockMarkLst[iCounter] < 0)
                        {
                            m_arrXXBlockMarkLst.RemoveAt(iCounter);
                            continue;
                        }
                        PSTReaderManager.m_fileStream.Position = (Int64)m_arrXXBlockMarkLst[iCounter];
                        iByteToRead = (Int64)m_arrXXBlockMarkLst[iCounter] + 8192 < PSTReaderManager.m_fileStream.Length ? 8192 : (Int32)(PSTReaderManager.m_fileStream.Length - (Int64)m_arrXXBlockMarkLst[iCounter]);
                        arrByteData = PSTReaderManager.m_BinaryReader.ReadBytes(iByteToRead);
                        if (arrByteData.Length != iByteToRead)
                        {
                            m_arrXXBlockMarkLst.RemoveAt(iCounter);
                            continue;
                        }
                        strByteStream = new MemoryStream(arrByteData);
                        if (strByteStream == null)
                        {
                            m_arrXXBlockMarkLst.RemoveAt(iCounter);
                            continue;
                        }
                        brReader = new BinaryReader(strByteStream);
                        if (brReader == null)
                        {
                            m_arrXXBlockMarkLst.RemoveAt(iCounter);
                            continue;
                        }
                        strByteStream.Position = 2;
                        iItemSize = brReader.ReadInt16();
                        iItemAddrArraySize = (Int32)brReader.ReadUInt32();
                        // For a full 8192-byte window the fit limit is (8192-24)/8+1 = 1022, so
                        // the 514 cap decides; the UInt32 at offset 4 must be between 8351781 and
                        // 835178000 inclusive.
                        if (iItemSize < 2 ||
                            iItemSize > ((((Int64)iByteToRead - 8 - 16) / 8) + 1) ||
                            iItemSize > 514 ||
                            iItemAddrArraySize < 8351781 ||
                            iItemAddrArraySize > 835178000)
                        {
                            m_arrXXBlockMarkLst.RemoveAt(iCounter);
                            continue;
                        }
                        // Array end: 8 header bytes plus 8 per entry. Example: 4 entries end at
                        // 40; 514 entries end at 4120.
                        iItemWriteOffset = 8 + (iItemSize * 8);
                        if (iItemWriteOffset < 0 || iItemWriteOffset > iByteToRead)
                        {
                            m_arrXXBlockMarkLst.RemoveAt(iCounter);
                            continue;
                        }
                        iItemWriteOffsetCalcAsInt64 = iItemWriteOffset;
                        // Trailer position as in the other block checks. Example: 40+16 = 56 gives
                        // index 1 and trailer 48; 4120+16 = 4136 gives index 65 and trailer 4144.
                        iItemIndex = ((iItemWriteOffsetCalcAsInt64 + 16) / 64) + (((iItemWriteOffsetCalcAsInt64 + 16) % 64) == 0 ? 0 : 1);
                        iItemOffsetIndex = (iItemIndex * 64) - 16;
                        strByteStream.Position = iItemOffsetIndex;
                        iItemSize = (Int32)brReader.ReadInt16();
                        // The trailer Int16 must equal the array end, 40 in the example.
                        if (iItemSize != iItemWriteOffsetCalcAsInt64)
                        {
                            m_arrXXBlockMarkLst.RemoveAt(iCounter);
                            continue;
                        }

                        // The Id comes from trailer+8, offset 56 in the example.
                        strByteStream.Position = iItemOffsetIndex + 8;
                        iItemOffsetIndexAsInt64 = brReader.ReadInt64();
                        GenericItem xxItem = new GenericItem();
                        xxItem.FileOffset = (Int64)m_arrXXBlockMarkLst[iCounter];
                        xxItem.Id = iItemOffsetIndexAsInt64;
                        xxItem.itemType = BlockType.XXBlockType;
                        xxItem.size = iItemSize;
                        GenericItem tempItem;
                        // Existing Id: the item is attached as a child unless the check finds one
                        // with the same FileOffset and size; new Id: the item becomes the
                        // dictionary entry.
                        if (PSTReaderManager.m_genericItemsDictList.TryGetValue(iItemOffsetIndexAsInt64, out tempItem))
                        {
                            Boolean blResult = false;
                            if (xxItem.ChildNodes != null)
                            {
                                foreach (GenericItem ChildItemCounter in xxItem.ChildNodes)
                                {
                                    if (ChildItemCounter.FileOffset == xxItem.FileOffset && ChildItemCounter.size == xxItem.size)
                                    {
                                        blResult = true;
                                        break;
                                    }
                                }
                            }
                            if (!blResult)
                            {
                                if (tempItem.ChildNodes == null)
                                {
                                    tempItem.ChildNodes = new ArrayList();
                                }
                                tempItem.ChildNodes.Add(xxItem);
                            }

                        }
                        else
                        {
                            PSTReaderManager.m_genericItemsDictList.Add(xxItem.Id, xxItem);
                        }

                    }
                    catch (Exception)
                    {
                        // Any read or parse failure drops the marker.
                        m_arrXXBlockMarkLst.RemoveAt(iCounter);
                    }
                }
                // iItemSize is reused for the surviving count in the log line.
                iItemSize = m_arrXXBlockMarkLst.Count;
                PSTReaderManager.m_objLogFile.Info("validateXXBlock : XXBlock markers verified successfully; " +
                    "Initial Count = " + iStartCounter.ToString() +
                    " Final Count = " + iItemSize.ToString() +
                    " Rejected Node = " + (iStartCounter - iItemSize).ToString());
            }
            catch (Exception ex)
            {
                PSTReaderManager.m_objLogFile.Fatal("validateXXBlock : Exception validating XXBlock marker object; Exception : " + ex.Message);
                return false;
            }
            return true;
        }

        #endregion Consistency checker
    }
}
