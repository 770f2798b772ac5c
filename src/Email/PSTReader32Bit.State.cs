using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;

namespace PrinoVex.Recovery.Email
{
    /// <summary>
    /// The fields, events and per-reader helpers of PSTReader32Bit, declared as PSTReader64Bit.cs
    /// declares them for its class.
    /// </summary>
    public partial class PSTReader32Bit : PSTReaderManager
    {
        private AdvSettings m_AdvSettingsObj = null;

        bool m_bNameToIDSuccess = false;
        Folder[] m_FolderObj = null;

        // the number of threads to use
        private int m_iNoOfThreads = 0;
        private int m_iThreadProgressBar = 0;
        private long m_iThreadBytesRead = 0;

        /// <summary>
        /// ArrayList to map nodes with N-ID. In case of BtreePageMarkForReset, 
        /// in which case the data blocks map is lost.
        /// </summary>
        ArrayList m_arrAMapMarkLst = null;
        ArrayList m_arrPMapMarkLst = null;

        /// <summary>
        /// ArrayList to contain pointers to Node blocks, which has lost its descriptor mapping.
        /// related to BtreePageMarkForReset
        /// </summary>
        ArrayList m_arrBCTabNormalMarkLst = null;
        ArrayList m_arrBCTabCompMarkLst = null;
        ArrayList m_arrBCTabHighMarkLst = null;

        ArrayList m_arr7CTabNormalMarkLst = null;
        ArrayList m_arr7CTabCompMarkLst = null;
        ArrayList m_arr7CTabHighMarkLst = null;

        /// <summary>
        /// Lists to maintain all the Data and Node blocks details, which has lost theier desc mapping.
        /// </summary>
        ArrayList m_arrXBlockMarkLst = null;
        ArrayList m_arrXXBlockMarkLst = null;
        ArrayList m_arrSLBlockMarkLst = null;
        ArrayList m_arrSIBlockMarkLst = null;

        ArrayList m_allMessageList = null;

        /// <summary>
        /// Decoding table of the compressible encoding (MS-PST mpbbI), the third 256 bytes of
        /// m_mpbbCrypt.
        /// </summary>
        private static byte[] m_arrCompressibleEncryption = PSTReaderManager.m_mpbbCrypt.Skip(512).Take(256).ToArray();

        #region Events
        /// <summary>
        /// OnItemFound event is recalled from start to end of recovery
        /// o user interface knows about the recovery.
        /// </summary>
        private PSTReaderManager.OnItemFound at;

        public override event PSTReaderManager.OnItemFound ItemFound
        {
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            add
            {
                at += value;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            remove
            {
                at -= value;
            }
        }

        public override event PSTReaderManager.OnExportProgress ExportProgress
        {
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            add
            {
                au += value;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            remove
            {
                au -= value;
            }
        }
        #endregion

        /// <summary>
        /// Returns AdvSettingObj; Publicly available property; contains all flags
        /// setting for recovery
        /// </summary>
        public AdvSettings AdvSettingsObj
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_AdvSettingsObj; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_AdvSettingsObj = value; }
        }

        /// <summary>
        /// Splits a heap reference (HID) into its map page number (bits 16-31) and its record
        /// number (bits 5-15).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool readRefValue(int p_iRefValue, ref int p_iMapPageNo,
            ref int p_iMapRecordNo)
        {
            p_iMapPageNo = -1; p_iMapRecordNo = -1;
            try
            {
                int iTmp = (int)(p_iRefValue & 0xFFFF0000);
                iTmp = iTmp >> 16;
                p_iMapPageNo = iTmp;

                iTmp = p_iRefValue & 0xFFFF;
                iTmp = iTmp >> 5;
                p_iMapRecordNo = iTmp;
                return true;
            }
            catch (Exception exp)
            {
                PSTReaderManager.m_objLogFile.Fatal(exp.Message);
                PSTReaderManager.m_objLogFile.Fatal(exp.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Reads the table context of a node (its data block and subnodes) into p_dataTable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool readFolderTableContext(BTreeDescLeafNode p_TableNodeObj, ref DataTable p_dataTable)
        {
            BTreeIndexLeafNode objIndexNodeObj1 = null;
            BTreeIndexLeafNode objIndexNodeObj2 = null;
            MessageItem contItemObj = null;
            int iMailItemType = 0;
            int iEncryptionType = 0;

            if (p_dataTable == null)
                p_dataTable = new DataTable();
            try
            {
                contItemObj = new MessageItem();
                if (p_TableNodeObj.DescID > 0 && m_uniqueIndexDictList.TryGetValue(p_TableNodeObj.DescID, out objIndexNodeObj1)
                    && objIndexNodeObj1.Offset + objIndexNodeObj1.Size <= m_fileStream.Length)
                {
                    if (!readDescBlock(ref iMailItemType, ref iEncryptionType, ref objIndexNodeObj1, ref contItemObj))
                        return false;
                }

                if (p_TableNodeObj.ListID > 0 && m_uniqueIndexDictList.TryGetValue(p_TableNodeObj.ListID, out objIndexNodeObj2)
                    && objIndexNodeObj2.Offset + objIndexNodeObj2.Size <= m_fileStream.Length)
                {
                    contItemObj.ListDNodesItemsData = new LeafNodeDictionary<Int64, MessageItem.ListDNodeItem>();
                    if (!readListBlock(ref iEncryptionType, ref objIndexNodeObj2, ref contItemObj))
                        return false;
                }

                if (!read7CRows(ref contItemObj))
                    return false;
                Read7CRowsFromMessageItem(ref contItemObj, ref p_dataTable);
                contItemObj.ByteArrPages = null;
                return true;
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
                return false;
            }
        }

        #region Reading of a node's blocks (ANSI format)
        /// <summary>
        /// Reads the data block p_IndexNodeObj of a node into p_contItemObj: the heap pages, their
        /// page maps and the property list (DataItems). p_iEncryption gets the code
        /// getEncryptionType gives the block, p_iMailItemType the kind of item (from the message
        /// class).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool readDescBlock(ref int p_iMailItemType, ref int p_iEncryption,
            ref BTreeIndexLeafNode p_IndexNodeObj, ref MessageItem p_contItemObj)
        {
            bool bRet = false;
            try
            {
                if (p_IndexNodeObj == null || p_contItemObj == null)
                {
                    return false;
                }
                if (!getEncryptionType(ref p_iEncryption, ref p_IndexNodeObj))
                {
                    return false;
                }
                p_contItemObj.FileOffset = p_IndexNodeObj.Offset;

                switch (p_iEncryption)
                {
                    case 1:
                    case 9:
                        bRet = readCompressibleBCBlock(ref p_iMailItemType, ref p_IndexNodeObj, ref p_contItemObj);
                        break;
                    case 2:
                    case 10:
                        bRet = readStrongBCBlock(ref p_iMailItemType, ref p_IndexNodeObj, ref p_contItemObj);
                        break;
                    case 0:
                    case 8:
                        p_contItemObj.ByteArrPages = new ArrayList();
                        p_contItemObj.PDataPages = new ArrayList();
                        bRet = decryptNodePage(p_iEncryption, p_IndexNodeObj, ref p_contItemObj) &&
                               readPageMetaData(0, ref p_contItemObj) &&
                               readMappingRecord(ref p_iMailItemType, ref p_contItemObj);
                        break;
                    case 3:
                        // XBLOCK: the heap spans several data blocks, one page each.
                        bRet = readXBlockPages(ref p_iMailItemType, ref p_iEncryption, ref p_IndexNodeObj, ref p_contItemObj);
                        break;
                }
                if (bRet)
                {
                    p_contItemObj.EnryptionType = p_iEncryption;
                }
                return bRet;
            }
            catch (Exception e)
            {
                m_objLogFile.Fatal(e.Message);
                m_objLogFile.Fatal(e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Reads a heap held by an XBLOCK (btype, cLevel, cEnt, lcbTotal, then 4-byte BIDs): each
        /// data block becomes a page; p_iEncryption gets the code of the first one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool readXBlockPages(ref int p_iMailItemType, ref int p_iEncryption,
            ref BTreeIndexLeafNode p_IndexNodeObj, ref MessageItem p_contItemObj)
        {
            BTreeIndexLeafNode objDataNode = null;

            m_fileStream.Seek(p_IndexNodeObj.Offset, System.IO.SeekOrigin.Begin);
            /* btype, cLevel = */ m_BinaryReader.ReadInt16();
            int iCount = m_BinaryReader.ReadUInt16();
            /* lcbTotal = */ m_BinaryReader.ReadInt32();

            p_contItemObj.DescIDNodes = new ArrayList();
            for (int i = 0; i < iCount; i++)
            {
                if (!m_uniqueIndexDictList.TryGetValue((long)m_BinaryReader.ReadUInt32(), out objDataNode))
                {
                    return false;
                }
                p_contItemObj.DescIDNodes.Add(objDataNode);
            }
            if (p_contItemObj.DescIDNodes.Count == 0)
            {
                return false;
            }

            objDataNode = (BTreeIndexLeafNode)p_contItemObj.DescIDNodes[0];
            if (!getEncryptionType(ref p_iEncryption, ref objDataNode))
            {
                return false;
            }
            p_contItemObj.ByteArrPages = new ArrayList();
            p_contItemObj.PDataPages = new ArrayList();
            foreach (BTreeIndexLeafNode objNode in p_contItemObj.DescIDNodes)
            {
                if (!decryptNodePage(p_iEncryption, objNode, ref p_contItemObj))
                {
                    return false;
                }
            }
            for (int i = 0; i < p_contItemObj.ByteArrPages.Count; i++)
            {
                if (!readPageMetaData(i, ref p_contItemObj))
                {
                    return false;
                }
            }
            return readMappingRecord(ref p_iMailItemType, ref p_contItemObj);
        }

        /// <summary>
        /// Reads the subnode block of a node: its SLENTRYs into SLNodes and the data of each
        /// subnode (its block, or the blocks of its XBLOCK) into ListDNodesItemsData, keyed by
        /// subnode id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool readListBlock(ref int p_iEncryption, ref BTreeIndexLeafNode p_IndexNodeObj,
            ref MessageItem p_contItemObj)
        {
            BTreeIndexLeafNode objDataNode = null;
            try
            {
                p_contItemObj.SLNodes = new ArrayList();
                if (!readSubnodeBlock(p_IndexNodeObj, ref p_contItemObj))
                {
                    return false;
                }
                if (p_contItemObj.ListDNodesItemsData == null)
                {
                    p_contItemObj.ListDNodesItemsData = new LeafNodeDictionary<long, MessageItem.ListDNodeItem>();
                }

                // Codes 8, 9 and 10 are the table-context twins of 0, 1 and 2; the data blocks of
                // the subnodes carry the same encoding.
                int iEncryption = p_iEncryption & 0x3;
                foreach (SubnodeLeafEntry objEntry in p_contItemObj.SLNodes)
                {
                    byte[] arrData = null;
                    if (p_contItemObj.ListDNodesItemsData.ContainsKey(objEntry.Id) ||
                        !m_uniqueIndexDictList.TryGetValue(objEntry.DescID, out objDataNode))
                    {
                        continue;
                    }
                    // A BID with bit 0x2 set is an internal block: an XBLOCK over the data blocks.
                    bool bRead = (objDataNode.Id & 0x2) == 0x2 ?
                        readListArrayBlock(iEncryption, objDataNode, ref p_contItemObj, ref arrData) :
                        decryptNodePageSimple(iEncryption, objDataNode, ref arrData);
                    if (bRead && arrData != null)
                    {
                        MessageItem.ListDNodeItem objItem = new MessageItem.ListDNodeItem();
                        objItem.RawData = arrData;
                        p_contItemObj.ListDNodesItemsData.Add(objEntry.Id, objItem);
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
        /// Reads an SLBLOCK (btype 2, cLevel 0: SLENTRYs of nid, bidData and bidSub, 4 bytes each)
        /// into SLNodes, or an SIBLOCK (cLevel 1: nid and bid of an SLBLOCK) by reading the
        /// SLBLOCKs it names.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool readSubnodeBlock(BTreeIndexLeafNode p_IndexNodeObj, ref MessageItem p_contItemObj)
        {
            ArrayList arrChildBlocks = new ArrayList();
            BTreeIndexLeafNode objChildNode = null;

            m_fileStream.Seek(p_IndexNodeObj.Offset, System.IO.SeekOrigin.Begin);
            int iBlockType = m_BinaryReader.ReadByte();
            int iLevel = m_BinaryReader.ReadByte();
            int iCount = m_BinaryReader.ReadUInt16();
            if (iBlockType != 0x02)
            {
                return false;
            }
            for (int i = 0; i < iCount; i++)
            {
                if (iLevel == 0)
                {
                    SubnodeLeafEntry objEntry = new SubnodeLeafEntry();
                    objEntry.FileOffset = m_fileStream.Position;
                    objEntry.Id = m_BinaryReader.ReadUInt32();
                    objEntry.DescID = m_BinaryReader.ReadUInt32() & 0xFFFFFFFE;
                    objEntry.ListID = m_BinaryReader.ReadUInt32() & 0xFFFFFFFE;
                    p_contItemObj.SLNodes.Add(objEntry);
                }
                else
                {
                    /* nid = */ m_BinaryReader.ReadUInt32();
                    arrChildBlocks.Add((long)(m_BinaryReader.ReadUInt32() & 0xFFFFFFFE));
                }
            }
            foreach (long lngBid in arrChildBlocks)
            {
                if (m_uniqueIndexDictList.TryGetValue(lngBid, out objChildNode))
                {
                    readSubnodeBlock(objChildNode, ref p_contItemObj);
                }
            }
            return true;
        }
        #endregion
    }
}
