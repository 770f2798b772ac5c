#region NameSpaces
using System;
using System.IO;
using System.Drawing;
using System.Data;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Diagnostics;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

#endregion

///*****************************EXPORT*******************************///
///<summary>
/// EXPORT
///</summary>
///*****************************EXPORT*******************************//
namespace PrinoVex.Recovery.Email
    {
    /// <summary>
    /// Class for Extracting Emails from PST
    /// </summary>
            public partial class PSTReader64Bit : PSTReaderManager
        {
        #region MailConvertor code

        /// <summary>
        /// This Function Checks all the Data Blocks in the free blocks in
        /// the PST for finding any missing Data Blocks for the corrupted Folder BT
        /// </summary>
        /// <param name="p_lBlkStartOffset">Start Offset of the Free Block</param>
        /// <param name="p_lBlkEndOffset">End Offset of the Free Block</param>
        /// <param name="p_arrMissingFldDataBlkIds">Missing Folder Data Block Id</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SearchPageTrailerInFreeBlock(long p_lBlkStartOffset, long p_lBlkEndOffset, ref ArrayList p_arrMissingFldDataBlkIds)
            {
            bool m_bMatchFound = true;
            // Save the caller's stream position. It is restored at the end even if an exception is
            // swallowed, so callers that share m_fileStream can carry on from where they were.
            long TempStoreOffset = m_fileStream.Position;

            long lPageTrailerSize = 16;

            try
                {
                //Setting the position to the starting of the free block
                m_fileStream.Position = p_lBlkStartOffset;

                //Jump until the end of the free block
                while ((m_fileStream.Position + lPageTrailerSize) < p_lBlkEndOffset)
                    {
                        m_bMatchFound = true;

                        long lCurrentOffset = m_fileStream.Position;

                        byte[] val = new byte[2];
                        Stream strDec = null;
                        BinaryReader brReader = null;

                        // Read two bytes through compressibleDecryption rather than
                        // m_BinaryReader, so the candidate node size is decoded before it is
                        // range-checked. The page type that follows is read raw.
                        compressibleDecryption(2, out val, out strDec, out brReader);

                        // The mask keeps the value in 0..65535. Only sizes strictly between 8 and
                        // 8180 are taken as a possible node; anything else goes straight to the
                        // next byte.
                        int iSize = BitConverter.ToUInt16(val, 0) & 0xffff;

                        //Size of the Bt node
                        if (iSize > 8 && iSize < 8180)
                        {
                                //Checking PageType
                                int iPageType = m_BinaryReader.ReadUInt16() & 0xffff;

                                if (0x93FF == iPageType)//BBTs
                                {
                                    //Moving to Cref Value
                                    m_fileStream.Position += iSize - 2;


                                    byte[] iCrefCount = new byte[2];
                                    strDec = null;
                                    brReader = null;
                                    compressibleDecryption(2, out iCrefCount, out strDec, out brReader);

                                    int iCountToRead = BitConverter.ToUInt16(iCrefCount, 0) & 0xffff;
                                    // The count is doubled to get a byte length, since each entry
                                    // is two bytes.
                                    int iCountToSkip = iCountToRead * 2;

                                    //Validating the Page Trailer by checking the BID and IB offset values

                                    strDec = null;
                                    brReader = null;
                                    byte[] idArray;

                                    compressibleDecryption(iCountToSkip, out idArray, out strDec, out brReader);

                                    int iArrayValue = 0;
                                    int iIBArrayValue = 0;

                                    if (null != idArray)
                                    {
                                        int k = 0;

                                    // Walk the id array in 2-byte steps, comparing each value with
                                    // the one two bytes further on. If any earlier value is
                                    // greater than the later one, the candidate is rejected,
                                    // because the ids are expected in non-decreasing order.
                                    while (k < iCountToSkip)
                                        {
                                        if (k + 2 != iCountToSkip-1)
                                            {
                                            iArrayValue = BitConverter.ToUInt16(idArray, k) & 0xffff;
                                            k = k + 2;
                                            }
                                        if (k + 2 < iCountToSkip-1)
                                            {
                                            iIBArrayValue = BitConverter.ToInt16(idArray, k+2) & 0xffff;
                                            k = k + 2;
                                            }
                                        else
                                            {
                                            k = k + 2;
                                            }
                                        if (iArrayValue > iIBArrayValue)
                                            {
                                            m_bMatchFound = false;
                                            break;
                                            }

                                    }
                                    //jump to page trailer
                                    if (m_bMatchFound == true)
                                    {
                                        // iBidSize is the number of bytes read since the candidate
                                        // start: the two-byte size, the page type, the skipped
                                        // body, the count and the id array. Casting to short
                                        // assumes this fits in 16 bits, which holds while iSize
                                        // stays below 8180 and the count stays small.
                                        short iBidSize = (short)(m_fileStream.Position - lCurrentOffset);
                                        long lPageSize = getAllocationSize(iBidSize);

                                        // Rewind to the candidate start, then jump to the last 16
                                        // bytes of the allocated page. For example, iBidSize 40
                                        // gives 56 bytes, rounded up to a 64-byte page, so the
                                        // trailer is read at start + 48.
                                        m_fileStream.Position -= iBidSize;
                                        m_fileStream.Position += lPageSize - lPageTrailerSize;

                                        // The trailer layout read here is a 2-byte size, 6 skipped
                                        // bytes, then the 8-byte block id, matching
                                        // validatePageTrailer.
                                        m_BinaryReader.ReadInt16();
                                        m_fileStream.Position += 6;

                                        long lBID = m_BinaryReader.ReadInt64();

                                        // Only ids that are multiples of 4 are considered. Any
                                        // other value is taken as a misread trailer.
                                        if (0 == lBID % 4)
                                            {
                                            //Find the index node of folder data blocks
                                            if (p_arrMissingFldDataBlkIds.Contains(lBID))
                                                {
                                                    BTreeIndexLeafNode indexNode = new BTreeIndexLeafNode();
                                                    indexNode.Id = lBID;
                                                    indexNode.Size = iBidSize;
                                                    // After the 8-byte id has been read, the position is
                                                    // exactly lPageSize past the block start, so
                                                    // subtracting it gives the start offset.
                                                    long lBlockOffset = m_fileStream.Position - lPageSize;
                                                    if (lBlockOffset > 0 && lBlockOffset < m_fileSize)
                                                        {
                                                        indexNode.Offset = lBlockOffset;

                                                        // The first hit for an id becomes the recorded node.
                                                        // Later hits for the same id are kept as ChildNodes,
                                                        // so duplicates are preserved instead of overwriting
                                                        // the first.
                                                        if (!m_FoldersSearchedDictList.ContainsKey(indexNode.Id))
                                                            {
                                                            m_FoldersSearchedDictList.Add(indexNode.Id, indexNode);
                                                            }
                                                        else
                                                        {
                                                            if (null == m_FoldersSearchedDictList[indexNode.Id].ChildNodes)
                                                                m_FoldersSearchedDictList[indexNode.Id].ChildNodes = new ArrayList();

                                                            m_FoldersSearchedDictList[indexNode.Id].ChildNodes.Add(indexNode);
                                                        }
                                                    }
                                                }
                                            }
                                    }
                                        }
                                }
                            }
                            // Advance a single byte from where this candidate began, whatever its
                            // size and whether it matched or not. The scan is byte-by-byte, so a
                            // trailer at any alignment inside the free block can be found.
                            m_fileStream.Position = lCurrentOffset + 1;

                    }
                }
            catch (Exception)
                {
                }

            //return to last Offset
            m_fileStream.Position = TempStoreOffset;
            }

        /// <summary>
        /// This function searches complete free block in the PST for missing folder data blocks
        /// to find the brtoken folders.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SearchFolderBlocks()
            {
            //Start Search Folder data block

            //Get the missing Data Block Ids
            ArrayList marrMissingFldDataBlkIds = new ArrayList();
            DataTable dtTable = new DataTable();

            try
            {

                // Collect the ids that folder descriptors point at but that have no index entry.
                // Only these are searched for in the gaps.
                GetMissingFldDataBlkIds(ref marrMissingFldDataBlkIds);

                //Declare Data Columns

                string columnNodeId = "NodeId";
                string columnOffset = "Offset";
                string columnSize = "Size";
                dtTable.Columns.Add(columnNodeId, typeof(long));
                dtTable.Columns.Add(columnOffset, typeof(long));
                dtTable.Columns.Add(columnSize, typeof(short));

                //Fill up the Data Table
                foreach (KeyValuePair<long, BTreeIndexLeafNode> indexNode in m_uniqueIndexDictList)
                    {
                    object[] values = new Object[] { indexNode.Value.Id, indexNode.Value.Offset, indexNode.Value.Size };
                    dtTable.Rows.Add(values);
                    }
                if (dtTable.Rows.Count <= 0)
                    return;

                // Sorting by offset means each row's next row marks where its allocation must end.
                // Any space in between is a gap that may hold a lost block.
                DataView random = dtTable.DefaultView;
                random.Sort = columnOffset;
                dtTable = random.ToTable();

                //Minimum Size of free Block that corresponds to Page Size allocation
                long minFreeBlkSize = 64;
                int counter = 0;
                foreach (DataRow row in dtTable.Rows)
                    {
                    long lCurrentOffset = (long)row[columnOffset];
                    long lNextOffset = 0;
                    // The last block is measured against the end of the file, so the trailing
                    // region is searched too.
                    if ((counter + 1) == dtTable.Rows.Count)
                        {
                        lNextOffset = m_fileSize;
                        }
                    else
                        {
                        lNextOffset = (long)dtTable.Rows[counter + 1][columnOffset];
                        }

                    short lCurrentSize = (short)row[columnSize];

                    // logic for odd bid & and odd size
                    long lCurrentAllocSize = getAllocationSize(lCurrentSize);

                    // The end of the current block's allocated page. Anything before the next
                    // known block's offset is unaccounted space.
                    long currentPosition = lCurrentOffset + lCurrentAllocSize;

                    //Free blcok comparison
                    if (currentPosition <lNextOffset)
                        {
                        long freeBlockSize = lNextOffset - currentPosition;
                        //Hence take possible free block size
                        if (freeBlockSize >= minFreeBlkSize)
                            {
                            //Search Page Trailer in free block
                            SearchPageTrailerInFreeBlock(currentPosition, lNextOffset, ref marrMissingFldDataBlkIds);
                            }
                        }
                    counter++;
                    }

                foreach (long lID in marrMissingFldDataBlkIds)
                    {
                        BTreeIndexLeafNode idxNode = null;

                        if (m_FoldersSearchedDictList.TryGetValue(lID, out idxNode))
                            {
                                // Recovered nodes are merged into the main index. Add throws if
                                // the id is already present; any such exception is caught and
                                // logged below, ending the merge.
                                m_uniqueIndexDictList.Add(idxNode.Id, idxNode);
                            }
                    }
            }
            catch (Exception e)
            {
                m_objLogFile.Fatal(e.Message);
                m_objLogFile.Fatal(e.StackTrace);
            }
        }

        /// <summary>
        /// To get the number of bytes occupied by any object in a Unicode 64-bit PST file
        /// </summary>
        /// <param name="f_i16Size">The size of the object in bytes</param>
        /// <returns>The no of bytes required to actually allocate the space for the object in a Unicode 64-bit PST file.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static long getAllocationSize(Int16 f_i16Size)
        {
            const long cnstPageSize = 64;
            const long PAGE_TRAILER_SIZE = 16;
            
            // Returns the size plus the 16-byte trailer, rounded to a multiple of 64 with a
            // minimum of 64. For example, 40 gives 64 and 100 gives 116, which becomes 128. An
            // exact multiple is kept as it is, so 112 gives 128, as in validatePageTrailer.
            long lRet = f_i16Size + PAGE_TRAILER_SIZE;

            if (lRet <= cnstPageSize)
            {
                lRet = cnstPageSize;
            }
            else
            {
                long mod = lRet % cnstPageSize;
                if (0 != mod)
                    lRet = (lRet - mod) + cnstPageSize;
            }

            return lRet;
        }

        /// <summary>
        /// This function finds out the missing folder data block
        /// </summary>
        /// <param name="f_arrMissingFldDataBlkIDs">Arraylist of missing folder data block ids</param> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetMissingFldDataBlkIds(ref ArrayList f_arrMissingFldDataBlkIDs)
        {
            //Loop through list of all the folder IDs
            BTreeDescLeafNode temp_descNode;
            BTreeIndexLeafNode temp_idxNode;
            long lFldDataBlkId;

            foreach (long FolderId in m_allFolderIDList)
                {
                    temp_descNode = null;
                    temp_idxNode = null;

                    //Get the Folder DataBlock id corresponding to folder id
                    if (m_uniqueDescDictList.TryGetValue(FolderId, out temp_descNode))
                        {
                            lFldDataBlkId = temp_descNode.DescID;
                            //Get the node from IDNode List
                            if (false == m_uniqueIndexDictList.TryGetValue(lFldDataBlkId, out temp_idxNode))
                                {
                                    f_arrMissingFldDataBlkIDs.Add(lFldDataBlkId);
                                }
                        }
                }

        }

        /// <summary>
        /// Read a scanned PST using Fast Scan
        /// </summary>
        /// <returns>True if success else false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool fastScan()
        {
            // m_allMessageList is copied here, but the loop below passes the original list to
            // GetEmailList.
            ArrayList alMessageNode = (ArrayList)m_allMessageList.Clone();
            int iMissedFolders = 0;
            // The recovered and orphan counters start at 1, not 0.
            m_RecoveredFolderCount = 1;
            m_OrphanFolderCount = 1;

            int iNIDTypeTemp = 0;
            int iCountAllFolder = 0;

            //Checking for valid Folder ID List
            if(m_allFolderIDList == null)
            {
                return false;
            }

            //for a folder that is not found in the subfolder list
            addMissingRootFolder();

            foreach (long id in m_allFolderIDList)
            {
                if (m_StopFlag)
                    return false;

                try
                {
                    // The low 5 bits of a node id give its type. Only normal-folder nodes are read
                    // here.
                    iNIDTypeTemp = (int)(id & 0x1F);
                    if (NID_TYPE_NORMAL_FOLDER == iNIDTypeTemp)
                    {
                        if (false == readNormalFolderBlock(id, ref m_dTblFolders))
                            {
                                iMissedFolders++;
                            }

                    }
                    iCountAllFolder++;
                }
                catch (Exception)
                {
                }
            }

            // m_objItemFound is the progress callback, given a percentage. Fast scan reports 75 to 95,
            // following the 70 reported by Open after validation.
            if(m_objItemFound != null)
                m_objItemFound(75, 0);

            //Restore Folder Path
            setFolderPath();

            if (m_objItemFound != null)
                m_objItemFound(80, 0);

            //Creating Folder Object
            if (null != m_dTblFolders)
            {
                // The index in m_FolderObj matches the row index in m_dTblFolders. GetFolderObject
                // and GetFolderByFolderPath rely on this to map a found row to its Folder.
                m_FolderObj = new Folder[m_dTblFolders.Rows.Count];

                for (int iCount = 0; iCount < m_dTblFolders.Rows.Count; iCount++)
                {
                    if(m_StopFlag)
                    {
                        return false;
                    }
                    m_FolderObj[iCount]=new Folder(m_dTblFolders.Rows[iCount],this);
                    m_FolderObj[iCount].GetSubFoldersList(ref m_dTblFolders);

                    m_FolderObj[iCount].GetEmailList(ref m_uniqueDescDictList, m_allMessageList);
                }

                if (m_objItemFound != null)
                    m_objItemFound(85, 0);

                // Links are resolved in a second pass, after every Folder object exists, so
                // references to folders later in the table can be filled in.
                for (int iCount = 0; iCount < m_dTblFolders.Rows.Count; iCount++)
                {
                    m_FolderObj[iCount].GetObjectLinks(ref m_FolderObj);
                }
            }

            if (m_objItemFound != null)
                m_objItemFound(90, 0);

            
            if (m_StopFlag)
                return false;

            // Read node 97
            m_bNameToIDSuccess = false;
            BTreeDescLeafNode temp_descNode;
            if (m_uniqueDescDictList.TryGetValue(NID_NAME_TO_ID_MAP, out temp_descNode))
            {
                if (readNameToIDMapping(ref temp_descNode))
                {
                    m_bNameToIDSuccess = true;
                }
                else
                {
                    // If the name-to-id node itself cannot be read, try its child nodes from the
                    // last to the first and stop at the first one that reads.
                    int iChildCount = (temp_descNode.ChildNodes != null) ? temp_descNode.ChildNodes.Count : 0;
                    //Name to ID maping is important, if not able to read parent node read child nodes

                    while (false == m_bNameToIDSuccess && iChildCount > 0)
                    {
                        BTreeDescLeafNode tempchildNode = new BTreeDescLeafNode();

                        tempchildNode.Id = ((BTreeDescLeafNode)temp_descNode.ChildNodes[iChildCount - 1]).Id;
                        tempchildNode.DescID = ((BTreeDescLeafNode)temp_descNode.ChildNodes[iChildCount - 1]).DescID;
                        tempchildNode.ListID = ((BTreeDescLeafNode)temp_descNode.ChildNodes[iChildCount - 1]).ListID;
                        tempchildNode.ParentID = ((BTreeDescLeafNode)temp_descNode.ChildNodes[iChildCount - 1]).ParentID;
                        tempchildNode.FileOffset = ((BTreeDescLeafNode)temp_descNode.ChildNodes[iChildCount - 1]).FileOffset;
                        tempchildNode.Unknown2 = ((BTreeDescLeafNode)temp_descNode.ChildNodes[iChildCount - 1]).Unknown2;
                        iChildCount--;
                        if (readNameToIDMapping(ref tempchildNode))
                        {
                            m_bNameToIDSuccess = true;
                        }
                    }
                }
            }

            // A failed name-to-id read does not fail the scan. It only records a warning in
            // m_RecoveryError.
            if (!m_bNameToIDSuccess)
                m_RecoveryError = "Critical data corruption encountered, recovery may not be 100%.";

#region -- Debug printing --
            PrintFolderNEmailDetails();

#endregion

            if (m_objItemFound != null)
                m_objItemFound(95, 0);

            return true;
        }

        /// <summary>
        /// Opens a PST file
        /// </summary>
        /// <param name="strFileName">complete path of PST file to be opened.</param>
        /// <returns>true if PST file opened successfully, false otherwise</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool openFile(String strFileName)
        {
            try
            {
                if (null == strFileName || 0 == strFileName.Length)
                {
                    m_objLogFile.Fatal("Error Open file : " + strFileName);
                    return false;
                }

                //Close Any PST opened earlier
                if (!Close())
                {
                    m_objLogFile.Fatal("Error Closing file : " + strFileName);
                    return false;
                }


                m_StrFileName = strFileName;

                //File stram to open for Scanning
                m_fileStream = new FileStream(strFileName, FileMode.Open, FileAccess.Read, FileShare.Read);

                // Reading Opened file for entire PST file
                m_BinaryReader = new BinaryReader(m_fileStream);

                //Getting the File Size..used in the Find Object Marker Function
                m_fileSize = m_fileStream.Length;
                m_objLogFile.Info("Open: File " + strFileName + " opened successfully");
                return true;
            }
            catch (System.IO.FileNotFoundException e)
            {
                m_RecoveryError = e.Message;
                m_objLogFile.Fatal("Open: Exception Opening file : " + strFileName + "Exception : " + e.Message);
                m_StrFileName = string.Empty;
                m_fileStream = null;
                m_BinaryReader = null;
                m_fileSize = 0;
                return false;
            }
            catch (System.FieldAccessException e)
            {
                m_RecoveryError = e.Message;
                m_objLogFile.Fatal("Open: Exception Opening file : " + strFileName + "Exception : " + e.Message);
                m_StrFileName = string.Empty;
                m_fileStream = null;
                m_BinaryReader = null;
                m_fileSize = 0;
                return false;
            }
            catch (System.IO.FileLoadException e)
            {
                m_RecoveryError = e.Message;
                m_objLogFile.Fatal("Open: Exception Opening file : " + strFileName + "Exception : " + e.Message);
                m_StrFileName = string.Empty;
                m_fileStream = null;
                m_BinaryReader = null;
                m_fileSize = 0;
                return false;
            }
            catch (Exception e)
            {
                m_RecoveryError = e.Message;
                m_objLogFile.Fatal("Open: Exception Opening file : " + strFileName + "Exception : " + e.Message);
                m_StrFileName = string.Empty;
                m_fileStream = null;
                m_BinaryReader = null;
                m_fileSize = 0;
                return false;
            }
        }


        #endregion

        #region Basic Methods

        ///<summary>
        /// Constructor
        ///</summary>

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PSTReader64Bit()
            {
             Kernel64.Kernel64.KernelClass.initKernelInstance();   

            log4net.Config.XmlConfigurator.Configure();            
            // Close is called here to initialise all collections to empty instances, with no file
            // open.
            Close();
            m_fileSize = 0;
            m_StrFileName = "";
            m_fileStream = null;
            m_BinaryReader = null;
            m_AdvSettingsObj = new AdvSettings();
            m_FolderObj = null;
            m_StopFlag = false;
            }

        /// <summary>
        /// Opens the encrypted Email database pst and extracts the entries to memory
        /// </summary>
        /// <param name="strFileName">The name of pst file to extract emails from</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PSTReader64Bit(String strFileName)
            {
            Kernel64.Kernel64.KernelClass.initKernelInstance();
            log4net.Config.XmlConfigurator.Configure();            
            Close();            
            Open(strFileName,false,false);
            }

        /// <summary>
        /// Closes the open pst
        /// </summary>
        /// <returns>Returns true if successfull else false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Close()
            {
            try
                {
                if (null != m_BinaryReader)
                    {
                    m_BinaryReader.Close();
                    }
                if (null != m_fileStream)
                    {
                    m_fileStream.Close();
                    }
                m_BinaryReader = null;
                m_fileStream = null;
                m_fileSize = 0;
                m_StrFileName = "";

                // Every list and table is replaced with a fresh, empty instance, so later code can
                // use them without checking for null.
                m_AdvSettingsObj = new AdvSettings();
                m_FolderObj = null;
                m_StopFlag = false;

                m_arrDescMarkLst = new ArrayList();
                m_arrIndexMarkLst = new ArrayList();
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

                m_allFolderIDList = new ArrayList();
                m_allMessageList = new ArrayList();

                m_dTblEmail = new DataTable();
                m_dTblFolders = new DataTable();
                m_dTblHierarchy = new DataTable();

                m_bThoroughScan = false;
                m_bRecoverDeletedItems = false;

                m_uniqueIndexDictList = new LeafNodeDictionary<long, BTreeIndexLeafNode>();
                m_uniqueDescDictList = new LeafNodeDictionary<long, BTreeDescLeafNode>();
                m_genericItemsDictList = new LeafNodeDictionary<long, GenericItem>();
                m_genericConflictItemsDictList = new LeafNodeDictionary<long, GenericItem>();

                m_IDToNameDictList = new LeafNodeDictionary<int, NameToIDEntry>();

                m_dTblMailObj = new DataTable();

                m_objLogFile.Info("Close: File " + m_StrFileName + " closed successfully");
                // m_StrFileName was already cleared above, so the log line always shows an empty
                // file name.
                m_StrFileName = string.Empty;
                return true;
                }
            catch (Exception e)
                {
                m_BinaryReader = null;
                m_fileStream = null;
                m_StrFileName = string.Empty;
                m_objLogFile.Fatal(e.Message);
                m_objLogFile.Fatal(e.StackTrace);
                return false;
                }
            }

        /// <summary>
        /// This function checks if the file offset is a page trailer of a valid Block node
        /// </summary>
        /// <param name="nodeToValidate">Node of the validaion candidate</param>
        /// <returns>true or false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool validatePageTrailer(BTreeIndexLeafNode nodeToValidate)
        {
            //Declaration
            bool bIsValid = false;
            const long iPageTrailerSize = 16;
            const long iPageSize = 64;

            try
            {
                //Getting the allocation size of the node
                //Allocation Size is dependent on the size of the data block with a minimum size of 64 bytes

                long allocationSize = nodeToValidate.Size + iPageTrailerSize;
                long lPageSize = 0;
                if (allocationSize <= iPageSize)
                {
                    lPageSize = iPageSize;
                }
                else
                {
                    long tempMod = allocationSize % iPageSize;
                    if (0 == tempMod)
                    {
                        lPageSize = allocationSize;
                    }
                    else
                    {
                        lPageSize = (allocationSize - tempMod) + iPageSize;
                    }
                }
                // If the page would run past the end of the file, the node is invalid and nothing
                // is read.
                if (nodeToValidate.Offset + lPageSize > m_fileSize)
                {
                    bIsValid = false;
                }
                else
                {
                    //Save the current position
                    //Search for the page trailer by seek down by the allocation size
                    long lTmpCurPos = m_fileStream.Position;
                    m_fileStream.Position = nodeToValidate.Offset + lPageSize - iPageTrailerSize;

                    //Get the size of the datablock from the page trailer
                    short tmpSize = m_BinaryReader.ReadInt16();

                    //Now get the 8 byte page trailer Id
                    //Move the position 6 bytes to get the Data Block ID
                    m_fileStream.Position += 6;
                    long lPageTrailerDataBlokcId = m_BinaryReader.ReadInt64();

                    //Come back to the current position
                    m_fileStream.Position = lTmpCurPos;

                    // The node is valid only when both the size and the block id in the trailer
                    // match the node.
                    if (tmpSize != nodeToValidate.Size || lPageTrailerDataBlokcId != nodeToValidate.Id)
                    {
                        bIsValid = false;
                    }
                    else if (tmpSize == nodeToValidate.Size && lPageTrailerDataBlokcId == nodeToValidate.Id)
                    {
                        bIsValid = true;
                    }
                }
            }
            catch (Exception e)
            {
                m_objLogFile.Fatal(e.Message);
                m_objLogFile.Fatal(e.StackTrace);
                return false;
            }

            return bIsValid;

        }

        /// <summary>
        /// Opens the PST file
        /// </summary>
        /// <param name="strFileName">Complete path of the PST File.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Open(String strFileName, bool bThoroughScan, bool bRecoverDeletedItems)
        {
            bool bRet = true;

            try
            {
                if (false == openFile(strFileName))
                {
                    bRet = false;
                }

                // Search for the Desc Block and Node Block markers
                if (true == bRet)
                {
                    if (false == usingThreadsFindObjectMarker())
                    {
                        bRet = false;
                    }
                }

                // The stop flag is checked between phases, so a cancel takes effect without
                // waiting for the whole scan.
                if (m_StopFlag)
                {
                    return false;
                }

                //Verify the Markers and generate Unique List of Desc Leaf Blocks and Node Blocks
                printBeforeMarkerDetails();

                if (true == bRet)
                {
                    if (false == usingThreadValidateObjectMarker())
                    {
                        bRet = false;
                    }
                }
                if (m_objItemFound != null)
                    m_objItemFound(70, 0);

                if (m_StopFlag)
                {
                    return false;
                }

                #region -- debuging --
                printVerifiedMarkerDetails();

                printNodeDetails();
                #endregion debuging


                // The scan options are stored only after marker validation. Close resets them, and
                // openFile calls Close.
                m_bThoroughScan = bThoroughScan;
                m_bRecoverDeletedItems = bRecoverDeletedItems;


                //Check if Folder and Email list could be retreived
                //Call Email and Folder Reading
                if (true == bRet)
                {
                    if (false == checkDataPresent())
                    {
                        bRet = false;
                    }
                }
                // Thorough and fast scans are mutually exclusive. Either one runs only if every
                // earlier step succeeded.
                if (bThoroughScan)
                {
                    if (true == bRet)
                    {
                        if (false == thoroughScan())
                        {
                            bRet = false;
                        }
                    }
                }
                else if (false == bThoroughScan)
                {
                    //Basically Fast Scan
                    if (true == bRet)
                    {
                        if (false == fastScan())
                        {
                            bRet = false;
                        }
                    }
                }

                if (true == bRet && null != m_objItemFound)
                    m_objItemFound(100, 0);

                m_objLogFile.Info("Read : file " + strFileName + "read successfully");
                return bRet;
            }
            catch (Exception e)
            {
                m_objLogFile.Fatal(e.Message);
                m_objLogFile.Fatal(e.StackTrace);
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool checkDataPresent()
        {
            bool bRet = true;
            // Recovery needs at least one folder id, one descriptor node and one index node.
            // Without any one of these there is nothing to rebuild.
            if (m_allFolderIDList == null || m_allFolderIDList.Count == 0 ||
                m_uniqueDescDictList == null || m_uniqueDescDictList.Count == 0 ||
                        m_uniqueIndexDictList == null || m_uniqueIndexDictList.Count == 0)
                {
                    bRet = false;
                    m_RecoveryError = "File is highly corrupted, Please contact online customer support for assistance.";
                }
            return bRet;
        }

        /// <summary>
        /// Find Marker of Description and Node Leaf Blocks of the PST by using multiple threads
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool usingThreadsFindObjectMarker()
            {
            try
                {
                // Reinitialise the list
                m_arrDescMarkLst = new ArrayList();
                m_arrIndexMarkLst = new ArrayList();
                m_arrPageTrailerMarkLst = new ArrayList();
                m_iThreadProgressBar = 0;

                m_iThreadBytesRead = 0;

                // The file is split into 3 ranges, one per worker thread, each with its own
                // FileStream so the threads do not share a stream position.
                m_iNoOfThreads = 3;

                FileStream[] fstreams = new FileStream[m_iNoOfThreads];
                ManualResetEvent[] doneEvents = new ManualResetEvent[m_iNoOfThreads];
                ManualResetEvent[] progressEvents = new ManualResetEvent[m_iNoOfThreads];

                ThreadPool.SetMaxThreads(m_iNoOfThreads, m_iNoOfThreads);

                //k for search is 512 to speed up the search.
                long m_k = m_fileSize / 512;

                long k_div_threads = m_k / m_iNoOfThreads;
                long eachThreadReadAmount = k_div_threads * 512;

                for (int i = 0; i < m_iNoOfThreads; i++)
                    {
                        try
                            {
                                threadParam myParams = new threadParam();

                            // Create the Filestream
                            fstreams[i] = new FileStream(m_StrFileName, FileMode.Open, FileAccess.Read, FileShare.Read);

                            //Open a progress Event
                            doneEvents[i] = new ManualResetEvent(false);
                            progressEvents[i] = new ManualResetEvent(false);

                            myParams.fstream = fstreams[i];
                            myParams.doneEvent = doneEvents[i];
                            myParams.progressEvent = progressEvents[i];

                            //Start Pos and end pos for the seraching by the threads
                            if (i == m_iNoOfThreads - 1)
                            {
                                myParams.startPos = i * eachThreadReadAmount;
                                myParams.endPos = m_fileSize;
                            }
                            else
                            {
                                myParams.startPos = i * eachThreadReadAmount;
                                myParams.endPos = (i + 1) * eachThreadReadAmount;
                            }

                            //Queue the Threads
                            ThreadPool.QueueUserWorkItem(findObjectsMarkerThread, myParams);
                        }
                    catch (Exception e1)
                        {
                            // If setting up a worker fails, its done event is set, so WaitAll
                            // below does not block forever on it. If the failure happens before
                            // that event was created, the Set call itself throws.
                            doneEvents[i].Set();
                        }
                    }

                // Wait till all the threads are complete
                WaitHandle.WaitAll(doneEvents);
                lock (this)
                    {
                    if (null != m_objItemFound)
                        m_objItemFound(50, 0);
                    }

                // Close all resources and dispose them
                for (int i = 0; i < m_iNoOfThreads; i++)
                    {
                        try
                            {
                            if (null != fstreams[i])
                                {
                                fstreams[i].Close();
                                }
                            }
                        catch (Exception e1)
                            {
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
        /// Gets all the folders of the opened PST file.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Folder[] GetAllFolders()
        {
            Folder[] f_FolderObj = null;
            if (null != m_FolderObj)
            {
                f_FolderObj = m_FolderObj;
            }
            return f_FolderObj;
        }

        /// <summary>
        /// Gets a specific folder object given its ID.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Boolean GetFolderObject(out Folder p_FolderObj, String p_strFolderID)
        {
            p_FolderObj = null;
            try
            {
                if ((null != m_dTblFolders) && (0 < m_dTblFolders.Rows.Count))
                {
                    for (Int32 iCount = 0; iCount < m_dTblFolders.Rows.Count; iCount++)
                    {
                        // Folder ID cells may hold DBNull, so they are checked before the cast.
                        if ((DBNull.Value != m_dTblFolders.Rows[iCount]["Folder ID"])
                            && ((string)m_dTblFolders.Rows[iCount]["Folder ID"] == p_strFolderID))
                        {
                            p_FolderObj = m_FolderObj[iCount];
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                m_objLogFile.Fatal(e.Message);
                m_objLogFile.Fatal(e.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Gets a folder by folder path
        /// </summary>
        /// <param name="p_FolderObj">The Output as the 'Folder' object</param>
        /// <param name="p_strFolderPath">The Output as the Folder path in the Tree view</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Boolean GetFolderByFolderPath(out Folder p_FolderObj, string p_strFolderPath)
        {
            p_FolderObj = null;
            try
            {
                if (null != m_dTblFolders && 0 < m_dTblFolders.Rows.Count)
                {
                    for (Int32 iCount = 0; iCount < m_dTblFolders.Rows.Count; iCount++)
                    {
                        if ((DBNull.Value != m_dTblFolders.Rows[iCount]["Absolute Path"])
                            && ((String)m_dTblFolders.Rows[iCount]["Absolute Path"] == p_strFolderPath))
                        {
                            p_FolderObj = m_FolderObj[iCount];
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                m_objLogFile.Fatal(e.Message);
                m_objLogFile.Fatal(e.StackTrace);

            }
            return false;
        }

        /// <summary>
        /// Exports the contents of a PST file to a destination PST file
        /// </summary>
        /// <param name="iChoice">The value '1' denotes export as PST
        /// the value '2' denotes export as CSV
        /// the value '3' denotes export as vCard</param>
        /// <param name="strDestPath">the destination path where the PST file will be created.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Export(int iChoice, string strDestPath)
            {
            bool bRet;
            try
                {
                switch (iChoice)
                    {
                    case 1:
                        {
                            bRet = exportAsPST(strDestPath);
                            break;
                        }
                    case 2:
                        {
                            bRet = exportAsCSV(strDestPath);
                            break;
                        }
                    case 3:
                        {
                            // The vCard export is given a new, empty table.
                            bRet = exportAsVCard(strDestPath, new DataTable());
                            break;
                        }
                    default:
                        return false;
                    }
                // Any choice other than 1 is logged as CSV, including a vCard export.
                m_objLogFile.Info("export : file " + strDestPath + "export successfully as " + ((iChoice == 1) ? "PST" : "CSV"));
                return bRet;
                }
            catch (Exception e)
                {
                m_objLogFile.Fatal(e.Message);
                m_objLogFile.Fatal(e.StackTrace);
                return false;
                }
            }
        #endregion Basic Methods
        };
    }
