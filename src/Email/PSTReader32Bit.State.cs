using System;
using System.Collections;
using System.Collections.Generic;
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
        [NonSerialized]
        private PSTReaderManager.OnItemFound m_objItemFound;

        public override event PSTReaderManager.OnItemFound ItemFound
        {
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            add
            {
                m_objItemFound += value;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            remove
            {
                m_objItemFound -= value;
            }
        }

        public override event PSTReaderManager.OnExportProgress ExportProgress
        {
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            add
            {
                m_objExportProgress += value;
            }
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            remove
            {
                m_objExportProgress -= value;
            }
        }
        #endregion

        /// <summary>
        /// Reads the table context of a node (its data block and subnodes) into p_dataTable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool readFolderTableContext(BTreeDescLeafNode p_TableNodeObj, ref DataTable p_dataTable)
        {
            return readTableContext(p_TableNodeObj.DescID, p_TableNodeObj.ListID, ref p_dataTable);
        }

        /// <summary>
        /// Reads the table context held by the data block p_lngDescID and the subnode block
        /// p_lngListID (a folder table, or the recipient or attachment table of an item) into
        /// p_dataTable: a column per table column, named by its property id in hex.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool readTableContext(long p_lngDescID, long p_lngListID, ref DataTable p_dataTable)
        {
            MessageItem contItemObj = new MessageItem();
            int iMailItemType = 0;

            if (p_dataTable == null)
                p_dataTable = new DataTable();
            try
            {
                if (!readNodeBlocks(p_lngDescID, p_lngListID, ref iMailItemType, ref contItemObj))
                    return false;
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

        #region Reading of an item
        /// <summary>
        /// Reads one item of a folder (Folder.GetItem): the item itself (recoverItemBase), then
        /// a row in its attachment table for each message embedded in it
        /// (recoverEmbeddedAttachments); p_iMailItemType gets its kind (MAPIItemType).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override bool recoverItem(BTreeDescLeafNode p_contactObj,
            ref DataRow p_dataRowObj,
            out DataTable p_allAttachments, out DataTable p_allRecipient, ref int p_iMailItemType)
        {
            MessageItem contItemObj = null;

            if (!recoverItemBase(p_contactObj, ref p_dataRowObj, out p_allAttachments, out p_allRecipient,
                ref p_iMailItemType, ref contItemObj))
            {
                return false;
            }
            // Embedded messages come after the item itself, a row each in its attachment table.
            if (contItemObj.m_dictEmbeddedMessagesNodes != null)
            {
                recoverEmbeddedAttachments(ref p_allAttachments, contItemObj);
            }
            return true;
        }

        /// <summary>
        /// Reads the node p_contactObj alone: its properties into p_dataRowObj
        /// (ReadDataRowFromMessageItem), its attachment objects into p_allAttachments and its
        /// recipient table into p_allRecipient (both from readListBlock); p_iMailItemType gets
        /// its kind (MAPIItemType) and p_contItemObj, on success, the item read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override bool recoverItemBase(BTreeDescLeafNode p_contactObj,
            ref DataRow p_dataRowObj, out DataTable p_allAttachments,
            out DataTable p_allRecipient, ref int p_iMailItemType, ref MessageItem p_contItemObj)
        {
            MessageItem contItemObj = new MessageItem();

            p_allAttachments = null;
            p_allRecipient = null;
            try
            {
                if (!readNodeBlocks(p_contactObj.DescID & 0xFFFFFFFE, p_contactObj.ListID & 0xFFFFFFFE,
                    ref p_iMailItemType, ref contItemObj))
                {
                    return false;
                }
                ReadDataRowFromMessageItem(ref contItemObj, ref p_dataRowObj);
                p_allAttachments = contItemObj.attachmentObjectTable;
                p_allRecipient = contItemObj.recipientTable;
                contItemObj.ByteArrPages = null;
                p_contItemObj = contItemObj;
                return true;
            }
            catch (Exception exp)
            {
                m_objLogFile.Fatal(exp.Message);
                m_objLogFile.Fatal(exp.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Reads the attachment object p_objEntry (a property context with subnodes of its own)
        /// into a row of attachmentObjectTable. An embedded message (PR_ATTACH_METHOD 5) gets no
        /// row: the subnode PR_ATTACH_DATA_OBJ names goes to m_dictEmbeddedMessagesNodes, which
        /// recoverItem reads.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void readAttachmentObject(SubnodeLeafEntry p_objEntry, ref MessageItem p_contItemObj)
        {
            MessageItem objAttachItem = new MessageItem();
            int iAttachType = 0;

            if (!readNodeBlocks(p_objEntry.DescID, p_objEntry.ListID, ref iAttachType, ref objAttachItem))
            {
                return;
            }
            addAttachmentObject(p_objEntry.Id, ref objAttachItem, ref p_contItemObj);
        }
        #endregion

        #region Reading of a node's blocks (ANSI format)
        /// <summary>
        /// Reads a node into p_contItemObj: its data block p_lngDescID (readDescBlock) and, when
        /// it has one, its subnode block p_lngListID (readListBlock).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool readNodeBlocks(long p_lngDescID, long p_lngListID, ref int p_iMailItemType,
            ref MessageItem p_contItemObj)
        {
            BTreeIndexLeafNode objDescNode = null;
            BTreeIndexLeafNode objListNode = null;
            int iEncryption = 0;

            if (!(p_lngDescID > 0 && m_uniqueIndexDictList.TryGetValue(p_lngDescID, out objDescNode) &&
                objDescNode.Offset + objDescNode.Size <= m_fileStream.Length &&
                readDescBlock(ref p_iMailItemType, ref iEncryption, ref objDescNode, ref p_contItemObj)))
            {
                return false;
            }
            if (p_lngListID > 0 && m_uniqueIndexDictList.TryGetValue(p_lngListID, out objListNode))
            {
                p_contItemObj.ListDNodesItemsData = new LeafNodeDictionary<long, MessageItem.ListDNodeItem>();
                return readListBlock(ref iEncryption, ref objListNode, ref p_contItemObj);
            }
            return true;
        }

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
        /// Reads the subnode block of a node: its SLENTRYs into SLNodes, the data of each
        /// subnode (its block, or the blocks of its XBLOCK) into ListDNodesItemsData, keyed by
        /// subnode id, the recipient and attachment tables and the attachment objects.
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

                // The low 5 bits of a subnode id give its type ([MS-PST] 2.2.2.1).
                foreach (SubnodeLeafEntry objEntry in p_contItemObj.SLNodes)
                {
                    switch ((int)(objEntry.Id & 0x1F))
                    {
                        case 0x12:
                            // Recipient table (NID 0x692)
                            readTableContext(objEntry.DescID, objEntry.ListID, ref p_contItemObj.recipientTable);
                            break;
                        case 0x11:
                            // Attachment table (NID 0x671)
                            readTableContext(objEntry.DescID, objEntry.ListID, ref p_contItemObj.attachmentTable);
                            break;
                        case 0x05:
                            readAttachmentObject(objEntry, ref p_contItemObj);
                            break;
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
