/*
 * Prunes lists of candidate file positions and turns the blocks that pass into lookup tables. Each
 * validator walks its marker list from the end and re-reads the bytes around each position. It
 * checks fixed header fields and removes any marker that fails a check or throws. Surviving desc
 * and index blocks go to readDescLeafNode or readIndexLeafNode, which fill shared dictionaries
 * keyed by Id and hang same-Id entries under ChildNodes. getCorrectOffset64Bit must run before
 * index leaves are read, because its m_lngOffsetDiff is added to every leaf offset. The thread
 * forms add progress to m_iThreadProgressBar under lock(this) and set doneEvent when stopped,
 * after a logged failure and at the end.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using log4net;
using System.Runtime.CompilerServices;

namespace PrinoVex.Recovery.Email
{
    public partial class PSTReader64Bit : PSTReaderManager
    {
        /// <summary>
        /// Treats each candidate in m_arrBCTabNormalMarkLst as a block that starts two bytes before
        /// the marker. It removes the marker on any failed check or exception. Each block that
        /// passes is recorded as a BCNorType GenericItem in m_genericItemsDictList, keyed by an
        /// Int64 read near the block's map. Returns false only when the stop flag is raised or an
        /// exception escapes the per-marker handler, and the list may then be partly pruned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool validateNormalBC()
        {
            int iOffset = 0;
            int iItemCount = 0;
            int iItemSize = 0;
            int iMapSize = 0;
            int iMapCount = 0;
            int iItemInd = 0;
            int iMapInd = 0;
            int flag = 0;
            long lngDescId = 0;
            long lngMapOffset = 0;
            long lngBaseOffset = 0;
            long lngMapSerachOffset = 0;
            int iInitialCount = 0;
            int iFinalCount = 0;
            long lngProcessSize = 0;
            bool isInvalid = false;
            byte[] readBuf = null;
            MemoryStream ms = null;
            BinaryReader mbr = null;

            try
            {
                // iInitialCount is used only in the log line that compares counts before and after
                // pruning.
                iInitialCount = m_arrBCTabNormalMarkLst.Count;
                // Iterating from the last index down means RemoveAt(iMapInd) only shifts entries
                // already visited, so no candidate is skipped or checked twice.
                for (iMapInd = m_arrBCTabNormalMarkLst.Count - 1; iMapInd >= 0; iMapInd--)
                {
                    // A raised stop flag ends the pass at once with false, and markers not yet
                    // visited stay in the list unchecked.
                    if (PSTReaderManager.m_StopFlag) return false;

                    try
                    {
                        readBuf = null;
                        ms = null;
                        mbr = null;
						iOffset = 0;
                        iItemCount = 0;
                        iItemSize = 0;
                        iMapSize = 0;
                        iMapCount = 0;
			            flag = 0;
			            lngMapOffset = 0;
			            lngBaseOffset = 0;
			            lngMapSerachOffset = 0;

                        // A marker below 2 would put the block start before the beginning of the
                        // file, so the marker is dropped.
                        if (((long)m_arrBCTabNormalMarkLst[iMapInd] - 2) < 0)
                        {
                            m_arrBCTabNormalMarkLst.RemoveAt(iMapInd);
                            continue;
                        }
						// The shared m_fileStream is positioned at marker - 2, and m_BinaryReader
						// reads the block from there.
						m_fileStream.Position = (long)m_arrBCTabNormalMarkLst[iMapInd] - 2;
			            // Reads up to 8192 bytes; near the end of the file the size becomes the
			            // distance from the marker to the end. Example: a marker at 1000 in a
			            // 5000-byte file gives 1000 + 8192 = 9192, which is not below 5000, so
			            // 5000 - 1000 = 4000 bytes are read from position 998.
			            lngProcessSize = ((((long)m_arrBCTabNormalMarkLst[iMapInd] + 8192) < m_fileStream.Length) ? 8192 : (m_fileStream.Length - ((long)m_arrBCTabNormalMarkLst[iMapInd])));
                        readBuf = m_BinaryReader.ReadBytes((int)lngProcessSize);
			            // ReadBytes returns fewer bytes when the stream ends early, and such a
			            // short read discards the marker.
			            if(readBuf.Length !=lngProcessSize)
			            {
				            m_arrBCTabNormalMarkLst.RemoveAt(iMapInd);
				            continue;
			            }
			            ms = new MemoryStream(readBuf);
			            if(ms == null)
			            {
				            m_arrBCTabNormalMarkLst.RemoveAt(iMapInd);
				            continue;
			            }
			            mbr = new BinaryReader(ms);
			            if(mbr == null)
			            {
				            m_arrBCTabNormalMarkLst.RemoveAt(iMapInd);
				            continue;
			            }
			            // From here every offset is relative to the buffer start, which is file
			            // position marker - 2. The first Int16 is iMapSize, which must lie between
			            // 0 and lngProcessSize - 8.
			            ms.Position = 0;
						iMapSize = mbr.ReadInt16();
			            if(iMapSize<0 || iMapSize>lngProcessSize-2-6)
			            {
				            m_arrBCTabNormalMarkLst.RemoveAt(iMapInd);
				            continue;
			            }
			            ms.Position = iMapSize;

			            // The Int16 at iMapSize is the stored entry count. It must be at least 1
			            // and must fit, at two bytes per entry, in the bytes from the map start to
			            // the end of the buffer.
			            iItemCount = mbr.ReadInt16();
			            if(iItemCount < 1 || iItemCount > (lngProcessSize - iMapSize)/2 )
			            {
				            m_arrBCTabNormalMarkLst.RemoveAt(iMapInd);
				            continue;
			            }

						// Two slots beyond the stored count are included, and each slot is two
						// bytes. Example: iMapSize 0x100 with a stored count of 3 gives iItemCount
						// 5, iItemSize 10 and iOffset 0x10A.
						iItemCount += 2;
			            iItemSize = iItemCount*2;

						iOffset = iMapSize + iItemSize;
						if(iOffset <0 || iOffset>lngProcessSize)
						{
							m_arrBCTabNormalMarkLst.RemoveAt(iMapInd);
							continue;
						}
						ms.Position = iOffset;

						// The Int16 at iOffset must equal iMapSize or iMapSize - 1; in the example
						// above that is 0x100 or 0xFF.
						flag = mbr.ReadInt16();
						if(flag != (iMapSize - 1) && flag != (iMapSize))
						{
							m_arrBCTabNormalMarkLst.RemoveAt(iMapInd);
							continue;
						}

						// lngDescId is the position just past that Int16. lngMapOffset is
						// lngDescId + 16 rounded up to a multiple of 64, less 16. Example:
						// lngDescId 0x10C (268) gives 284 / 64 = 4 with remainder 28, so
						// lngBaseOffset is 5 and lngMapOffset is 5 * 64 - 16 = 304. When lngDescId
						// + 16 is already a multiple of 64, as with 48, lngMapOffset equals
						// lngDescId.
						lngDescId = iOffset + 2;
						lngBaseOffset = (lngDescId + 16)/64 + ( ((lngDescId + 16)%64 == 0) ? 0 : 1 );
						lngMapOffset = lngBaseOffset*64 - 16;

						// The Int16 at lngMapOffset must repeat lngDescId, so from this check on
						// flag holds lngDescId. A read past the buffer end throws, and the
						// per-marker catch then drops the marker.
						ms.Position = lngMapOffset;
			            flag = mbr.ReadInt16();
			            if(flag != lngDescId)
			            {
				            m_arrBCTabNormalMarkLst.RemoveAt(iMapInd);
				            continue;
			            }

						ms.Position = lngMapOffset + 8;
						// The Int64 eight bytes past lngMapOffset becomes the item's Id and its
						// dictionary key.
						lngMapSerachOffset = mbr.ReadInt64();

						// Rewinds to the first slot after the count and requires every one of the
						// iItemCount slots to lie in 0..iMapSize. The last slot read is the same
						// Int16 at iOffset that was checked above.
						ms.Position = iMapSize + 2;

						isInvalid = false;
						for(iItemInd=0; iItemInd < iItemCount ; iItemInd++)
						{
							iOffset = mbr.ReadInt16();
							if(iOffset<0 || iOffset>iMapSize)
							{
								isInvalid = true;
								break;
							}
						}
						if(isInvalid)
						{
							m_arrBCTabNormalMarkLst.RemoveAt(iMapInd);
							continue;
						}

                        // FileOffset is the block start two bytes before the marker, matching
                        // where the buffer was read from. size takes flag, which at this point is
                        // lngDescId, so in the example it is 268.
                        GenericItem itm = new GenericItem();
                        itm.FileOffset = (long)m_arrBCTabNormalMarkLst[iMapInd] - 2;
                        itm.Id = lngMapSerachOffset;
                        itm.itemType = BlockType.BCNorType;
                        itm.size = flag;
                        GenericItem foundItem;
                        // An Id already present in m_genericItemsDictList keeps its first item as
                        // the dictionary entry. Later items with that Id are appended to that
                        // entry's ChildNodes list, which is created on first use.
                        if (PSTReaderManager.m_genericItemsDictList.TryGetValue(lngMapSerachOffset, out foundItem))
                        {
                            bool doesExist = false;
                            if (itm.ChildNodes != null)
                            {
                                foreach (GenericItem child in itm.ChildNodes)
                                {
                                    if (child.FileOffset == itm.FileOffset && child.size == itm.size)
                                    {
                                        doesExist = true;
                                        break;
                                    }
                                }
                            }
                            if (doesExist)
                            {
                                continue;
                            }
                            if (foundItem.ChildNodes == null)
                            {
                                foundItem.ChildNodes = new System.Collections.ArrayList();
                            }
                            foundItem.ChildNodes.Add(itm);
                        }
                        else
                        {
                            PSTReaderManager.m_genericItemsDictList.Add(itm.Id, itm);
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception while checking, such as a read past the buffer, drops this
                        // marker, and the loop continues with the next lower index.
                        m_arrBCTabNormalMarkLst.RemoveAt(iMapInd);
                    }
                }
                iFinalCount = m_arrBCTabNormalMarkLst.Count;
				PSTReaderManager.m_objLogFile.Info("validateNormalBC : Normal BC markers verified successfully; Initial Count = " + iInitialCount.ToString() + " Final Count = " + iFinalCount + " Rejected Node = " + (iInitialCount - iFinalCount).ToString());

                return true;
            }
            catch (Exception ex)
            {
				// Exceptions outside the per-marker handler are logged with their stack trace and
				// reported as false.
				PSTReaderManager.m_objLogFile.Fatal(ex.Message);
                PSTReaderManager.m_objLogFile.Fatal(ex.StackTrace);
				return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool validatePMapNode()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool validateAMapNode()
        {
            return true;
        }

        /// <summary>
        /// Parses up to min(ItemCount, 20) desc entries of 32 bytes each, starting at the stream's
        /// current position, which the caller must set to the first entry. Each entry advances the
        /// stream. Entries that pass the range checks go into p_DictionaryList by Id, and an Id
        /// already present collects further distinct entries under ChildNodes. Returns false on
        /// null arguments, an out-of-range count or an exception; entries added before an exception
        /// stay in place.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool readDescLeafNode(LeafNodeDictionary<long, BTreeDescLeafNode> p_DictionaryList,
            BtreeDescNode p_DNode,
            BinaryReader p_binReader,
            FileStream p_fileStrm)
        {
            // desLeaf is scratch space that holds the incoming values while they are swapped into
            // an existing entry.
            BTreeDescLeafNode desLeaf = new BTreeDescLeafNode();

            // The callers shown here already reject counts above 0xF, so the cap of 20 does not
            // limit them.
            if (p_DictionaryList == null || p_binReader == null || p_fileStrm == null ||
                p_DNode.ItemCount <0 || p_DNode.ItemCount > 20)
            {
				PSTReaderManager.m_objLogFile.Fatal("readDescLeafNode : Some objects are uninitialized");
                return false;
            }

            try
            {
                // Each pass reads exactly 32 bytes: three Int64 values and two Int32 values.
                for (int i = 0; (i < 20) && (i < p_DNode.ItemCount); i++)
                {
                    BTreeDescLeafNode child = new BTreeDescLeafNode();
                    child.FileOffset = p_fileStrm.Position;
                    child.Id = p_binReader.ReadInt64();	//is like a handle
                    // The mask clears the sign bit and the lowest bit, so DescID and ListID come
                    // out non-negative and even; for example a stored 0x45 becomes 0x44.
                    child.DescID = p_binReader.ReadInt64() & 0x7FFFFFFFFFFFFFFE;	//is handle to bid of another item
                    child.ListID = p_binReader.ReadInt64() & 0x7FFFFFFFFFFFFFFE;  //Handle to another in the nbd or ndb
                    child.ParentID = p_binReader.ReadInt32();
                    child.Unknown2 = p_binReader.ReadInt32();
                    child.ChildNodes = null;

                    // An entry is kept only when Id is at least 0x21, DescID is at least 4 and
                    // ParentID is non-negative. The ListID test always holds after the mask.
                    if( (child.Id >=0x21) &&
                        (child.DescID >=0x04) &&
                        (child.ListID >= 0) &&
                        (child.ParentID >= 0) )
                    {
                        
                        BTreeDescLeafNode foundItem;
                        if (p_DictionaryList.TryGetValue(child.Id, out foundItem))
                        {
                            bool doesExist = false;
                            bool needChange = false;
							
                            // Matching DescID, ListID and ParentID, on the dictionary entry or on
                            // any of its ChildNodes, marks the entry as already known, and it is
                            // skipped.
                            if ((foundItem.DescID == child.DescID) && (foundItem.ListID == child.ListID) && (foundItem.ParentID == child.ParentID))
                            {
                                doesExist = true;
                            }
                            // When the incoming DescID is larger, the values are swapped so that
                            // the dictionary entry takes the higher DescID and the older values
                            // move into the new child. Example: an entry with DescID 0x40 and an
                            // incoming 0x80 leaves the entry at 0x80 and adds a child holding 0x40
                            // with its ListID, ParentID, FileOffset and Unknown2.
                            if (foundItem.DescID < child.DescID)
                            {
                                desLeaf = new BTreeDescLeafNode();
                                desLeaf.DescID = child.DescID;
                                desLeaf.ListID = child.ListID;
                                desLeaf.ParentID = child.ParentID;
                                desLeaf.FileOffset = child.FileOffset;
                                desLeaf.Unknown2 = child.Unknown2;
                                needChange = true;
                            }
                            if (!doesExist)
                            {
                                if (foundItem.ChildNodes != null)
                                {
                                    foreach (BTreeDescLeafNode dLeaf in foundItem.ChildNodes)
                                    {
                                        if ((dLeaf.DescID == child.DescID) && (dLeaf.ListID == child.ListID) && (dLeaf.ParentID == child.ParentID))
                                        {
                                            doesExist = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (!doesExist)
                            {
                                // The child first receives the entry's old values and the entry
                                // then takes the saved ones. This order matters, because desLeaf
                                // keeps the only copy of the incoming values.
                                if (needChange && desLeaf != null)
                                {
                                    child.DescID = foundItem.DescID;
                                    child.ListID = foundItem.ListID;
                                    child.ParentID = foundItem.ParentID;
                                    child.FileOffset = foundItem.FileOffset;
                                    child.Unknown2 = foundItem.Unknown2;
                                    foundItem.DescID = desLeaf.DescID;
                                    foundItem.ListID = desLeaf.ListID;
                                    foundItem.ParentID = desLeaf.ParentID;
                                    foundItem.FileOffset = desLeaf.FileOffset;
                                    foundItem.Unknown2 = desLeaf.Unknown2;

                                }
                                
                                // ChildNodes is created only when the first distinct same-Id entry
                                // arrives.
                                if (foundItem.ChildNodes == null)
                                {
                                    foundItem.ChildNodes = new System.Collections.ArrayList();
                                }
                                foundItem.ChildNodes.Add(child);
                            }
                        }
                        else
                        {
                            // The first sighting of an Id becomes the dictionary entry itself,
                            // with ChildNodes null.
                            p_DictionaryList.Add(child.Id, child);
                        }
                    }
                }
                // Returns true even when no entry passed the checks.
                return true;
            }
            catch (Exception ex)
            {
                PSTReaderManager.m_objLogFile.Fatal(ex.Message);
                PSTReaderManager.m_objLogFile.Fatal(ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Thread body for the desc pass. It applies the same checks and parsing as
        /// validateDescNode, but reads through the FileStream passed in threadParam and reports
        /// progress. Only parents whose low five bits are 0x0D are added as folders. Results go to
        /// m_arrDescMarkLst, m_uniqueDescDictList, m_allFolderIDList and m_allMessageList.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void validateDescNodeThread(object param)
		{
            int iItemCount = 0;
            int iLevel = 0;
            int iItemSize = 0;
            int iInd = 0;
            int iChildInd = 0;
            int iChildBid = 0;
            int iChildId = 0;
            int iInitialCount = 0;
            int iFinalCount = 0;
            int iMarkLimit = 0;
            int iOldMarkLimit = 0;

            threadParam tParam = (threadParam)param;
            FileStream fs = tParam.fstream;
            // Every read in this pass goes through br over tParam.fstream.
            BinaryReader br = new BinaryReader(fs);
            try
            {

                iInitialCount = PSTReaderManager.m_arrDescMarkLst.Count;
                for (int i = PSTReaderManager.m_arrDescMarkLst.Count - 1; i >= 0; i--)
                {
                    if (PSTReaderManager.m_StopFlag)
					{
						// doneEvent is set before returning on a stop, so whatever waits on it is
						// released.
						tParam.doneEvent.Set();
						return;;
					}

                    try
                    {
                        // The block is taken as the 512 bytes from marker - 496 up to marker + 16.
                        // A marker whose block would start before 0 or end past the file is
                        // dropped. Example: a marker at 0x1000 uses bytes 0xE10 up to 0x1010.
                        if (((long)PSTReaderManager.m_arrDescMarkLst[i] - 512 + 16) < 0 || ((long)PSTReaderManager.m_arrDescMarkLst[i] + 16 > fs.Length))
                        {
                            PSTReaderManager.m_arrDescMarkLst.RemoveAt(i);
                            continue;
                        }

                        iItemCount = 0;
                        iLevel = 0;
                        iItemSize = 0;
                        iLevel = -1;
                        iInd = 0;
                        iChildBid = 0;

                        // The header sits eight bytes before the marker. It holds a count byte of
                        // 0 to 0xF, a size byte of 0xF, a byte of 0x20, a level byte of 0 and an
                        // Int32 of 0, and the first mismatch drops the marker.
                        fs.Position = (long)PSTReaderManager.m_arrDescMarkLst[i] - 8;
                        iItemCount = br.ReadByte();
                        if (iItemCount < 0 || iItemCount > 0xF)
                        {
                            PSTReaderManager.m_arrDescMarkLst.RemoveAt(i);
                            continue;
                        }

                        iItemSize = br.ReadByte();
                        if (iItemSize != 0xF)
                        {
                            PSTReaderManager.m_arrDescMarkLst.RemoveAt(i);
                            continue;
                        }

                        iInd = br.ReadByte();
                        if (iInd != 0x20)
                        {
                            PSTReaderManager.m_arrDescMarkLst.RemoveAt(i);
                            continue;
                        }

                        iLevel = br.ReadByte();
                        if (iLevel != 0)
                        {
                            PSTReaderManager.m_arrDescMarkLst.RemoveAt(i);
                            continue;
                        }

						iInd = br.ReadInt32();
						if(iInd!=0)
						{
							PSTReaderManager.m_arrDescMarkLst.RemoveAt(i);
							continue;
						}

                        fs.Position = (long)PSTReaderManager.m_arrDescMarkLst[i] + 4;
                        // The Int32 four bytes past the marker is stored as NodeCRC and is not
                        // compared against anything in this pass.
                        iChildBid = br.ReadInt32();

                        BtreeDescNode stIndex = new BtreeDescNode();
                        fs.Position = (long)PSTReaderManager.m_arrDescMarkLst[i] - 512 + 16;
                        stIndex.FileOffset = fs.Position;
                        stIndex.Level = iLevel;
                        stIndex.ItemCount = iItemCount;
                        stIndex.NodeCRC = iChildBid;
                        stIndex.Childs = new System.Collections.ArrayList();

                        // Data keeps a raw copy of the whole 512-byte block. The stream is then
                        // rewound to the block start, because readDescLeafNode parses entries from
                        // its current position.
                        stIndex.Data = br.ReadBytes(512);

                        fs.Position = (long)PSTReaderManager.m_arrDescMarkLst[i] - 512 + 16;
                        // A false result from readDescLeafNode leaves the marker in the list.
                        readDescLeafNode(PSTReaderManager.m_uniqueDescDictList, stIndex, br, fs);
                    }
                    catch (Exception)
                    {
                        PSTReaderManager.m_arrDescMarkLst.RemoveAt(i);
                        continue;
                    }
					
					// Progress for this loop is split into 8 steps, and only the increase since
					// the last report is added. Example: with 100 markers left and i at 50, (100 -
					// 50) * 8 / 100 = 4, so 4 - iOldMarkLimit steps are added. This point is
					// reached only after a marker is kept, so Count is at least 1 here.
					iMarkLimit = (PSTReaderManager.m_arrDescMarkLst.Count - i)*8/PSTReaderManager.m_arrDescMarkLst.Count;
					if(iMarkLimit > iOldMarkLimit)
					{
						// m_iThreadProgressBar is also advanced by validateIndexNodeThread, by up
						// to 10 steps, so the update and the callback happen under lock(this).
						lock(this)
						{
							m_iThreadProgressBar = m_iThreadProgressBar + (iMarkLimit - iOldMarkLimit);
							if(m_objItemFound!=null)
							{
								m_objItemFound(m_iThreadProgressBar,0);
							}
						}
						iOldMarkLimit = iMarkLimit;
					}
                }

                iFinalCount = PSTReaderManager.m_arrDescMarkLst.Count;
                PSTReaderManager.m_objLogFile.Info("validateDescNode : Desc nodes validated successfully; Initial Count = " + iInitialCount.ToString() + " Final Count = " + iFinalCount + " Rejected Node = " + (iInitialCount - iFinalCount).ToString());

                // Traverse Dict list
                m_allFolderIDList = new ArrayList();
                m_allMessageList = new ArrayList();
                // The ArrayLists keep keys in the order found, and the local dictionaries give
                // keyed duplicate checks next to them.
                int pType = 0;
                LeafNodeDictionary<long, long> allFolderIDList = new LeafNodeDictionary<long, long>();
                LeafNodeDictionary<long, long> allMessageIDList = new LeafNodeDictionary<long, long>();
                LeafNodeDictionary<long, long> allParentIDList = new LeafNodeDictionary<long, long>();
                // The low five bits of each key pick its kind, 0x02 for folders and 0x04 for
                // messages, and other kinds are ignored. Example: key 0x8022 has low bits 0x02 and
                // is listed as a folder.
                foreach (KeyValuePair<long, BTreeDescLeafNode> desLeafPair in PSTReaderManager.m_uniqueDescDictList)
                {
                    pType = (int)(desLeafPair.Key & 0x1F);
                    switch (pType)
                    {
                        case 0x02: // folder
                            if (!allFolderIDList.ContainsKey(desLeafPair.Key))
                            {
                                m_allFolderIDList.Add(desLeafPair.Key);
                                allFolderIDList.Add(desLeafPair.Key, desLeafPair.Key);

                                // A folder's ParentID from 0x122 up to, but not including,
                                // 0x200024 is noted once as a possible parent, unless it is
                                // already a listed folder key.
                                if (desLeafPair.Value.ParentID >= 0x122
                                    && desLeafPair.Value.ParentID < 0x200024
                                    && !allParentIDList.ContainsKey(desLeafPair.Value.ParentID)
                                    && !allFolderIDList.ContainsKey(desLeafPair.Value.ParentID))
                                {
                                    allParentIDList.Add(desLeafPair.Value.ParentID, desLeafPair.Value.ParentID);
                                }
                            }
                            break;
                        case 0x04: // message
                            if (!allMessageIDList.ContainsKey(desLeafPair.Key))
                            {
                                m_allMessageList.Add(desLeafPair.Key);
                                allMessageIDList.Add(desLeafPair.Key, desLeafPair.Key);
                                // Message parents use the same range but are noted even when
                                // already listed as folders; the loop below skips those.
                                if (desLeafPair.Value.ParentID >= 0x122
                                    && desLeafPair.Value.ParentID < 0x200024
                                    && !allParentIDList.ContainsKey(desLeafPair.Value.ParentID))
                                {
                                    allParentIDList.Add(desLeafPair.Value.ParentID, desLeafPair.Value.ParentID);
                                }
                            }
                            break;
                    }
                }

                // A noted parent is appended to both folder lists only when its low five bits are
                // 0x0D and it is not already a folder key. Such parents come after all keyed
                // folders.
                foreach (KeyValuePair<long, long> parentPair in allParentIDList)
                {
                    pType = (int)(parentPair.Key & 0x1F);
                    if ((pType == 0x0D) && !allFolderIDList.ContainsKey(parentPair.Key))
                    {
                        allFolderIDList.Add(parentPair.Key, parentPair.Key);
                        m_allFolderIDList.Add(parentPair.Key);
                    }
                }

                lock (this)
                {
                    // Adds the last 2 steps for this pass after the 8 from the scan loop; m_objItemFound is
                    // called without the null check used above.
                    m_iThreadProgressBar = m_iThreadProgressBar + 2;
                    m_objItemFound(m_iThreadProgressBar, 0);
                }

                allFolderIDList.Clear();
                allMessageIDList.Clear();
                allParentIDList.Clear();

            }
            catch (Exception ex1)
            {
                PSTReaderManager.m_objLogFile.Fatal(ex1.Message);
                PSTReaderManager.m_objLogFile.Fatal(ex1.StackTrace);
				// After a logged failure doneEvent is still set, so the waiter is not left
				// blocked.
				tParam.doneEvent.Set();
                return;
            }
			tParam.doneEvent.Set();
        }

        /// <summary>
        /// Single-threaded form of the desc pass that uses the shared m_fileStream and
        /// m_BinaryReader. It prunes m_arrDescMarkLst, fills m_uniqueDescDictList, then rebuilds
        /// m_allFolderIDList and m_allMessageList. It reports no progress and returns false when
        /// stopped or when an exception escapes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private bool validateDescNode()
		{
            int iItemCount = 0;
            int iLevel = 0;
            int iItemSize = 0;
            int iInd = 0;
            int iChildInd = 0;
            int iChildBid = 0;
            int iChildId = 0;
            int iInitialCount = 0;
            int iFinalCount = 0;

            try
            {
                iInitialCount = PSTReaderManager.m_arrDescMarkLst.Count;
                for (int i = PSTReaderManager.m_arrDescMarkLst.Count - 1; i >= 0; i--)
                {
                    if(PSTReaderManager.m_StopFlag)
						return false;

                    try
                    {
                        // Same 512-byte block bounds as the thread form, from marker - 496 through
                        // marker + 16.
                        if(((long)PSTReaderManager.m_arrDescMarkLst[i] - 512 +16 ) < 0 || ((long)PSTReaderManager.m_arrDescMarkLst[i]+16 > PSTReaderManager.m_fileStream.Length))

                        {
                            PSTReaderManager.m_arrDescMarkLst.RemoveAt(i);
                            continue;
                        }

                        iItemCount = 0;
                        iLevel = 0;
                        iItemSize = 0;
                        iLevel = -1;
                        iInd = 0;
                        iChildBid = 0;

                        // Same header layout as the thread form: count 0 to 0xF, size 0xF, a byte
                        // of 0x20, level 0 and a zero Int32, starting eight bytes before the
                        // marker.
                        PSTReaderManager.m_fileStream.Position = (long)PSTReaderManager.m_arrDescMarkLst[i] - 8;
                        iItemCount = PSTReaderManager.m_BinaryReader.ReadByte();
                        if (iItemCount < 0 || iItemCount > 0xF)
                        {
                            PSTReaderManager.m_arrDescMarkLst.RemoveAt(i);
                            continue;
                        }

                        iItemSize = PSTReaderManager.m_BinaryReader.ReadByte();
                        if (iItemSize != 0xF)
                        {
                            PSTReaderManager.m_arrDescMarkLst.RemoveAt(i);
                            continue;
                        }

                        iInd = PSTReaderManager.m_BinaryReader.ReadByte();
                        if (iInd != 0x20)
                        {
                            PSTReaderManager.m_arrDescMarkLst.RemoveAt(i);
                            continue;
                        }

                        iLevel = PSTReaderManager.m_BinaryReader.ReadByte();
                        if (iLevel != 0)
                        {
                            PSTReaderManager.m_arrDescMarkLst.RemoveAt(i);
                            continue;
                        }

						iInd = PSTReaderManager.m_BinaryReader.ReadInt32();
						if(iInd!=0)
						{
							PSTReaderManager.m_arrDescMarkLst.RemoveAt(i);
							continue;
						}

                        PSTReaderManager.m_fileStream.Position = (long)PSTReaderManager.m_arrDescMarkLst[i] + 4;
                        iChildBid = PSTReaderManager.m_BinaryReader.ReadInt32();

                        BtreeDescNode stIndex = new BtreeDescNode();
                        PSTReaderManager.m_fileStream.Position = (long)PSTReaderManager.m_arrDescMarkLst[i] - 512 + 16;
                        stIndex.FileOffset = PSTReaderManager.m_fileStream.Position;
                        stIndex.Level = iLevel;
                        stIndex.ItemCount = iItemCount;
                        stIndex.NodeCRC = iChildBid;
                        stIndex.Childs = new System.Collections.ArrayList();

                        stIndex.Data = PSTReaderManager.m_BinaryReader.ReadBytes(512);

                        // Rewinds to the block start so that readDescLeafNode reads the entries
                        // after the 512-byte copy.
                        PSTReaderManager.m_fileStream.Position = (long)PSTReaderManager.m_arrDescMarkLst[i] - 512 + 16;
                        readDescLeafNode(PSTReaderManager.m_uniqueDescDictList, stIndex, PSTReaderManager.m_BinaryReader, PSTReaderManager.m_fileStream);
                    }
                    catch (Exception)
                    {
                        // This catch has no continue, but it is the last statement in the loop
                        // body, so the next lower index follows as usual.
                        PSTReaderManager.m_arrDescMarkLst.RemoveAt(i);
                    }
                }

                iFinalCount = PSTReaderManager.m_arrDescMarkLst.Count;
                PSTReaderManager.m_objLogFile.Info("validateDescNode : Desc nodes validated successfully; Initial Count = " + iInitialCount.ToString() + " Final Count = " + iFinalCount + " Rejected Node = " + (iInitialCount - iFinalCount).ToString());

                // Traverse Dict list
                m_allFolderIDList = new ArrayList();
                m_allMessageList = new ArrayList();
                int pType = 0;
                LeafNodeDictionary<long, long> allFolderIDList = new LeafNodeDictionary<long, long>();
                LeafNodeDictionary<long, long> allMessageIDList = new LeafNodeDictionary<long, long>();
                LeafNodeDictionary<long, long> allParentIDList = new LeafNodeDictionary<long, long>();
                foreach (KeyValuePair<long, BTreeDescLeafNode> desLeafPair in PSTReaderManager.m_uniqueDescDictList)
                {
                    pType = (int)(desLeafPair.Key & 0x1F);
                    switch (pType)
                    {
                        case 0x02: // folder
                            if (!allFolderIDList.ContainsKey(desLeafPair.Key))
                            {
                                m_allFolderIDList.Add(desLeafPair.Key);
                                allFolderIDList.Add(desLeafPair.Key, desLeafPair.Key);

                                if (desLeafPair.Value.ParentID >= 0x122
                                    && desLeafPair.Value.ParentID < 0x200024
                                    && !allParentIDList.ContainsKey(desLeafPair.Value.ParentID)
                                    && !allFolderIDList.ContainsKey(desLeafPair.Value.ParentID))
                                {
                                    allParentIDList.Add(desLeafPair.Value.ParentID, desLeafPair.Value.ParentID);
                                }
                            }
                            break;
                        case 0x04: // message
                            if (!allMessageIDList.ContainsKey(desLeafPair.Key))
                            {
                                m_allMessageList.Add(desLeafPair.Key);
                                allMessageIDList.Add(desLeafPair.Key, desLeafPair.Key);
                                if (desLeafPair.Value.ParentID >= 0x122
                                    && desLeafPair.Value.ParentID < 0x200024
                                    && !allParentIDList.ContainsKey(desLeafPair.Value.ParentID))
                                {
                                    allParentIDList.Add(desLeafPair.Value.ParentID, desLeafPair.Value.ParentID);
                                }
                            }
                            break;
                    }
                }

                // Every noted parent that is not already a folder key is appended as a folder,
                // with no check on its low bits.
                foreach (KeyValuePair<long, long> parentPair in allParentIDList)
                {
                    if (!allFolderIDList.ContainsKey(parentPair.Key))
                    {
                        allFolderIDList.Add(parentPair.Key, parentPair.Key);
                        m_allFolderIDList.Add(parentPair.Key);
                    }
                }

                allFolderIDList.Clear();
                allMessageIDList.Clear();
                allParentIDList.Clear();
			}
            catch (Exception ex1)
            {
                PSTReaderManager.m_objLogFile.Fatal(ex1.Message);
                PSTReaderManager.m_objLogFile.Fatal(ex1.StackTrace);
				return false; ;
            }
			return true;
		}

        /// <summary>
        /// Finds the shift of a UInt32 value 0x8484 relative to position 0x45F0 and stores it in
        /// m_lngOffsetDiff. If the value is already at 0x45F0, it returns true at once and leaves
        /// the shift as the caller set it. Otherwise it scans the buffer for 0x8484 followed, eight
        /// bytes after its start, by the UInt64 0x4400.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool getCorrectOffset64Bit()
        {
            byte[] arrByte;
            long lngAllocTableOffset = 0x45F0;
            uint dType;
            ulong lngDataType;

            Stream p_Stream = null;
            BinaryReader p_BReader = null;
            try
            {
				PSTReaderManager.m_BinaryReader.BaseStream.Position = 0;
                // Only the first 256,000 bytes are searched, or the whole file if it is shorter. A
                // file shorter than 0x45F4 bytes makes the first ReadUInt32 throw, which is logged
                // and returns false.
                arrByte = PSTReaderManager.m_BinaryReader.ReadBytes(256 * 1000);
                p_Stream = new MemoryStream(arrByte);
                p_BReader = new BinaryReader(p_Stream);
                p_Stream.Seek(lngAllocTableOffset, SeekOrigin.Begin);
                dType = p_BReader.ReadUInt32();
                if (dType == 0x00008484)
                {
                    return true;
                }

                // Stopping before Length - 16 keeps the four-byte value, the four skipped bytes
                // and the eight-byte value inside the buffer.
                for (int i = 0; i < (p_Stream.Length - 16); i++)
                {
                    p_Stream.Seek(i, SeekOrigin.Begin);
                    dType = p_BReader.ReadUInt32();
                    if (dType == 0x00008484)
                    {
                        p_Stream.Seek(4, SeekOrigin.Current);
                        lngDataType = p_BReader.ReadUInt64();
                        // Both branches accept a match at any position other than 0x45F0 and store
                        // i - 0x45F0. Example: a match at 0x47F0 gives m_lngOffsetDiff 0x200, and
                        // one at 0x43F0 gives -0x200.
                        if (i < lngAllocTableOffset)
                        {
                            if (lngDataType == 0x4400)
                            {
                                PSTReaderManager.m_lngOffsetDiff = i - lngAllocTableOffset;
                                break;
                            }
                        }
                        else if (i > lngAllocTableOffset)
                        {
                            if (lngDataType == 0x4400)
                            {
                                PSTReaderManager.m_lngOffsetDiff = i - lngAllocTableOffset;
                                break;
                            }
                        }
                    }
                }

                // Check again
                if (dType == 0x00008484)
                {
                    // dType still holds the last value read, so after a break it is the matched
                    // 0x8484 and success is reported. With no matching pair, success depends only
                    // on whether the final position read held 0x8484. Otherwise the method returns
                    // false and m_lngOffsetDiff is left unchanged.
                    return true;
                }
            }
            catch (Exception ex)
            {
                PSTReaderManager.m_objLogFile.Fatal(ex.Message);
                PSTReaderManager.m_objLogFile.Fatal(ex.StackTrace);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Parses up to min(ItemCount, 20) index entries of 24 bytes each from the stream's current
        /// position, which the caller sets to the block start. Each Offset is shifted by
        /// m_lngOffsetDiff, so getCorrectOffset64Bit must run first. Entries that pass the range
        /// checks and validatePageTrailer go into p_DictionaryList by Id. Returns false on null
        /// arguments, an out-of-range count or an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool readIndexLeafNode(LeafNodeDictionary<long, BTreeIndexLeafNode> p_DictionaryList,
            BTreeIndexNode p_INode,
            BinaryReader p_binReader,
            FileStream p_fileStrm)
        {
            if (p_DictionaryList == null || p_binReader == null || p_fileStrm == null ||
                p_INode.ItemCount < 0 || p_INode.ItemCount > 20)
            {
                PSTReaderManager.m_objLogFile.Fatal("readIndexLeafNode : Some objects are uninitialized");

                return false;
            }
            try
            {
                for (int i = 0; (i < 20) && (i < p_INode.ItemCount); i++)
                {
                    BTreeIndexLeafNode child = new BTreeIndexLeafNode();
                    child.FileOffset = p_fileStrm.Position;
                    child.Id = p_binReader.ReadInt64();	//is like a handle
                    child.Offset = p_binReader.ReadInt64() + PSTReaderManager.m_lngOffsetDiff;	//absolute file offset
                    child.Size = p_binReader.ReadInt16();
                    child.Unknown = p_binReader.ReadInt16();
                    child.AllocTableOffset = p_binReader.ReadInt32();
                    child.ChildNodes = null;

                    // An entry is kept only when the shifted Offset is at least 0x4800 and below
                    // m_fileSize, Id is at least 4, and Size is between 4 and 0x2000 inclusive.
                    if (child.Offset < PSTReaderManager.m_fileSize && 
                        (child.Id >= 0x04) && (child.Offset >= 0x4800) && 
                        (child.Size >= 0x04) && (child.Size <= 0x2000))
                    {

                        BTreeIndexLeafNode foundItem;
                        if (p_DictionaryList.TryGetValue(child.Id, out foundItem))
                        {
                            bool doesExist = false;
                            // Duplicates are judged by Offset and Size only, since the Id already
                            // matches.
                            if ((foundItem.Offset == child.Offset) && (foundItem.Size == child.Size))
                            {
                                doesExist = true;
                            }
                            if (!doesExist)
                            {
                                if (foundItem.ChildNodes != null)
                                {
                                    foreach (BTreeIndexLeafNode iLeaf in foundItem.ChildNodes)
                                    {
                                        if ((iLeaf.Offset == child.Offset) && (iLeaf.Size == child.Size))
                                        {
                                            doesExist = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (!doesExist)
                            {
                                if (foundItem.ChildNodes == null)
                                {
                                    foundItem.ChildNodes = new System.Collections.ArrayList();
                                }
                                // A new same-Id entry is attached only if validatePageTrailer
                                // accepts it, and ChildNodes is created before that call either
                                // way.
                                if (validatePageTrailer(child))
                                {
                                    foundItem.ChildNodes.Add(child);
                                }
                            }
                        }
                        else if (validatePageTrailer(child))
                        {
                            p_DictionaryList.Add(child.Id, child);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                PSTReaderManager.m_objLogFile.Fatal(ex.Message);
                PSTReaderManager.m_objLogFile.Fatal(ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Thread body for the index pass. It computes m_lngOffsetDiff, then prunes
        /// m_arrIndexMarkLst with header checks shaped like the desc pass but using index values.
        /// Surviving blocks are parsed through tParam.fstream into m_uniqueIndexDictList, and
        /// progress adds up to 10 steps to m_iThreadProgressBar.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void validateIndexNodeThread(object param)
		{
            int iItemCount =0;
            int iLevel=0;
            int iItemSize=0;
            int iInd = 0;
            int iChildInd = 0;
            int iChildBid = 0;
            int iChildId = 0;
            int iInitialCount = 0;
            int iFinalCount = 0;
            int iMarkLimit = 0;
            int iOldMarkLimit = 0;

			threadParam tParam = (threadParam)param;
			FileStream fs = tParam.fstream;
			BinaryReader br = new BinaryReader(fs);
			try
			{
                iInitialCount = PSTReaderManager.m_arrIndexMarkLst.Count;
                // The shift is reset before the search so that an earlier value is not reused. On
                // failure it is forced back to 0, so stored offsets are used unchanged.
                // getCorrectOffset64Bit reads through m_BinaryReader, not br.
                PSTReaderManager.m_lngOffsetDiff = 0;
                if (!getCorrectOffset64Bit())
                {
                    PSTReaderManager.m_lngOffsetDiff = 0;
                }

                for (int i = PSTReaderManager.m_arrIndexMarkLst.Count - 1; i >= 0; i--)
                {
                    if(PSTReaderManager.m_StopFlag)
					{
						tParam.doneEvent.Set();
						return;
					}

					try
					{
                        // Same 512-byte block bounds as the desc pass, from marker - 496 through
                        // marker + 16.
                        if (((long)PSTReaderManager.m_arrIndexMarkLst[i] - 512 + 16) < 0 || ((long)PSTReaderManager.m_arrIndexMarkLst[i] + 16 > fs.Length))
                        {
                            PSTReaderManager.m_arrIndexMarkLst.RemoveAt(i);
                            continue;
                        }

                        iItemCount = 0;
                        iLevel = 0;
                        iItemSize = 0;
                        iLevel = -1;
                        iInd = 0;
                        iChildBid = 0;

                        // The header sits eight bytes before the marker: count 1 to 0x14, size
                        // byte 0x14, a byte of 0x18, level 0 and an Int32 of 0. Unlike the desc
                        // pass, a count of 0 is rejected, and the 0x14 limit equals the 20-entry
                        // cap in readIndexLeafNode.
                        fs.Position = (long)PSTReaderManager.m_arrIndexMarkLst[i] - 8; ;
                        iItemCount = br.ReadByte();
                        if (iItemCount <= 0 || iItemCount > 0x14)
                        {
                            PSTReaderManager.m_arrIndexMarkLst.RemoveAt(i);
                            continue;
                        }
                        iItemSize = br.ReadByte();
                        if (iItemSize != 0x14)	// 0x14
                        {
                            PSTReaderManager.m_arrIndexMarkLst.RemoveAt(i);
                            continue;
                        }

                        iInd = br.ReadByte();
                        if (iInd != 0x18)
                        {
                            PSTReaderManager.m_arrIndexMarkLst.RemoveAt(i);
                            continue;
                        }

                        iLevel = br.ReadByte();
                        if (iLevel != 0)
                        {
                            PSTReaderManager.m_arrIndexMarkLst.RemoveAt(i);
                            continue;
                        }
						
                        iInd = br.ReadInt32();
						if(iInd!=0)
						{
							PSTReaderManager.m_arrIndexMarkLst.RemoveAt(i);
							continue;
						}

                        fs.Position = (long)PSTReaderManager.m_arrIndexMarkLst[i] + 4;
                        // The Int32 four bytes past the marker is stored as NodeCRC without being
                        // checked.
                        iChildBid = br.ReadInt32();

                        BTreeIndexNode stIndex = new BTreeIndexNode();
                        fs.Position = (long)PSTReaderManager.m_arrIndexMarkLst[i] - 512 + 16;
                        stIndex.FileOffset = fs.Position;
                        stIndex.Level = iLevel;
                        stIndex.ItemCount = iItemCount;
                        stIndex.NodeCRC = iChildBid;
                        stIndex.Childs = new System.Collections.ArrayList();

                        stIndex.Data = br.ReadBytes(512);

                        // Rewinds to the block start after copying Data, because readIndexLeafNode
                        // reads entries from the current position.
                        fs.Position = (long)PSTReaderManager.m_arrIndexMarkLst[i] - 512 + 16;
                        readIndexLeafNode(PSTReaderManager.m_uniqueIndexDictList, stIndex, br, fs);
                    }
                    catch (Exception)
                    {
                        PSTReaderManager.m_arrIndexMarkLst.RemoveAt(i);
						continue;
                    }

					// Uses the same stepped progress as the desc thread but in 10 steps. Example:
					// 40 markers left with i at 30 gives (40 - 30) * 10 / 40 = 2.
					iMarkLimit = (PSTReaderManager.m_arrIndexMarkLst.Count - i)*10/PSTReaderManager.m_arrIndexMarkLst.Count;
					if(iMarkLimit > iOldMarkLimit)
					{
						lock(this)
						{
							m_iThreadProgressBar = m_iThreadProgressBar + (iMarkLimit - iOldMarkLimit);
							if(m_objItemFound!=null)
							{
								m_objItemFound(m_iThreadProgressBar,0);
							}
						}
						iOldMarkLimit = iMarkLimit;
					}
                }

                iFinalCount = PSTReaderManager.m_arrIndexMarkLst.Count;
				PSTReaderManager.m_objLogFile.Info("validateIndexNode : Index nodes validated successfully; Initial Count = " + iInitialCount.ToString() + " Final Count = " + iFinalCount + " Rejected Node = " + (iInitialCount - iFinalCount).ToString());

			}
            catch (Exception ex1)
            {
                PSTReaderManager.m_objLogFile.Fatal(ex1.Message);
                PSTReaderManager.m_objLogFile.Fatal(ex1.StackTrace);
				// doneEvent is set after a logged failure as well as at the normal end.
				tParam.doneEvent.Set();
                return;
            }
			tParam.doneEvent.Set();
		}
    }
}
