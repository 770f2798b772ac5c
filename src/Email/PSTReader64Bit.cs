/*
 * Recovers mail items and contacts from a 64-bit store file into the shared email table, and
 * recovers single items into a DataRow. The bulk methods walk every descriptor in
 * PSTReaderManager.m_uniqueDescDictList, look up each descriptor's data block and list block in
 * m_uniqueIndexDictList, parse them into a MessageItem with readDescBlock and readListBlock, and
 * add one row per item. The single-item path, recoverItem over recoverItemBase, retries failed
 * blocks through their child nodes and records what parsed in m_TempLastValidObj for a last retry.
 * After a bulk pass, hex property-tag column names are replaced with readable names and the
 * columns are reordered.
 */
using System;
using System.Text;
using System.Collections;
using System.Data;
using log4net;
using System.Collections.Generic;
using PrinoVex;
using System.Runtime.CompilerServices;
using System.IO.Compression;
using PrinoVex.Recovery.Email;

namespace PrinoVex.Recovery.Email
{
    [Serializable]
    public partial class PSTReader64Bit : PSTReaderManager
    {
        private System.Collections.ArrayList m_arrListmissingFolderIds = null;

        bool m_bNameToIDSuccess = false;
        Folder[] m_FolderObj = null;
        
        // the number of threads to use
        private int m_iNoOfThreads = 0;
        private int m_iThreadProgressBar = 0;
        private long m_iThreadBytesRead = 0;

        /// <summary>
        /// Returns last correct BTreeDescLeafNode, if last Normal block is modified
        /// </summary>
        BTreeDescLeafNode m_TempLastValidObj = null;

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

        ArrayList m_allFolderIDList = null;
        ArrayList m_allMessageList = null;

        //The encrytion table
        private static byte[] m_arrHighEncryption1;

        //the second encrytion table
	    private static byte[] m_arrHighEncryption2;

        #region Events
        /// <summary>
        /// OnItemFound event is recalled from start to end of recovery
        /// o user interface knows about the recovery.
        /// </summary>
         [NonSerialized]
         private PSTReaderManager.OnItemFound m_objItemFound;
        /// <summary>
        /// OnExportProgress event is recalled while exporting.
        /// o user interface knows about the state of export.
        /// </summary>
         [NonSerialized]
         private PSTReaderManager.OnExportProgress m_objExportProgress;

         /// <summary>
         /// Add and remove are marked Synchronized, so they lock on this instance and subscribing
         /// from another thread cannot lose a handler. Handlers get the percentage as the first
         /// argument and 0 as the second.
         /// </summary>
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

         /// <summary>
         /// Uses the same instance lock as ItemFound, so changes to either event's subscriptions
         /// are serialized against each other.
         /// </summary>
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
        /// Recover Mail Items from specified PST/OST file.
        /// Method recovers all email, calendar, task, and notes 
        /// like item types, and exports atminto specified location, 
        /// saves .msg at same moment.
        /// </summary>
        /// <returns>true/false -- based on success of operation </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool recoverMails()
        {
            // i counts processed items and only advances while an ItemFound handler is attached,
            // because it is used only for the percentage.
            int iPercent = 0; int i = 0;
            BTreeDescLeafNode val_objNode = null;
            BTreeIndexLeafNode valNode = null, valListNode = null;
            MessageItem mailItemObj = null;
            int iOffset = 0;

            long iDataBlockOffset = 0;
            long iDataListBlockOffset = 0;

            // encryptionType is declared outside the loop and is not reset, so each item's
            // readDescBlock starts from the value the previous item left.
            int encryptionType = 0;

            try
            {

                // The mail table must initialise first; on failure nothing is read and false is
                // returned.
                if (!initMailTable())
                {
                    return false;
                }

                // Descriptor key 0x61, when present, goes to readNameToIDMapping once, before any
                // item is read. When the key is absent, the loop runs without that step.
                if (PSTReaderManager.m_uniqueDescDictList.TryGetValue(0x61,out val_objNode))
                {
                    readNameToIDMapping(ref val_objNode);
                }

                if (m_objItemFound != null)
                {
                    // The first 35 percent is reported before the loop; the loop fills 35 to 100.
                    m_objItemFound.Invoke(35, 0);
                }

                foreach (KeyValuePair<long, BTreeDescLeafNode> kvp in PSTReaderManager.m_uniqueDescDictList)
                {
                    val_objNode = kvp.Value;
                    try
                    {
                        iOffset = 0;
                        // DescID and ListID are used as keys into the index dictionary as they
                        // stand. A zero key or a key missing from the dictionary skips that block,
                        // and the item still gets a row.
                        iDataBlockOffset = val_objNode.DescID;
                        iDataListBlockOffset = val_objNode.ListID;
                        mailItemObj = new MessageItem();

                        if (iDataBlockOffset > 0 && PSTReaderManager.m_uniqueIndexDictList.TryGetValue(iDataBlockOffset, out valNode))
                        {
                            // The block must end within the file. For example, Offset 4096 and
                            // Size 512 need a stream of at least 4608 bytes, otherwise the block
                            // is not read.
                            if (valNode.Offset + valNode.Size <= PSTReaderManager.m_fileStream.Length)
                            {
                                // The return value is ignored here, so an item whose block fails
                                // to parse still gets a row. iOffset goes in by ref, and whatever
                                // it holds afterward is what addRowToTable receives.
                                readDescBlock(ref iOffset, ref encryptionType, 
                                    ref valNode, ref mailItemObj);
                            }
                        }

                        if (iDataListBlockOffset > 0 && PSTReaderManager.m_uniqueIndexDictList.TryGetValue(iDataListBlockOffset, out valListNode))
                        {
                            if (valListNode.Offset + valListNode.Size <= PSTReaderManager.m_fileStream.Length)
                            {
                                // A fresh dictionary per item, made before readListBlock fills it,
                                // so list nodes of one item never carry over to the next.
                                mailItemObj.ListDNodesItemsData = new LeafNodeDictionary<long, MessageItem.ListDNodeItem>();

                                readListBlock(ref encryptionType, ref valListNode, ref mailItemObj);
                                
                            }
                        }

                        DataTable p_tblAttachment = new DataTable();
                        addRowToTable(ref mailItemObj, iOffset, p_tblAttachment);

                        // Drops the reference to the raw page bytes once the row is built, so they
                        // are not kept alive while the next item is read.
                        mailItemObj.ByteArrPages = null;

                        if (m_objItemFound != null)
                        {
                            i++;
                            // Multiplying before dividing keeps integer precision. With 200
                            // descriptors, after 50 items: 35 + 3250/200 = 35 + 16 = 51. After the
                            // last item i equals Count, so the value is 100.
                            iPercent = 35 + i * 65 / PSTReaderManager.m_uniqueDescDictList.Count;
                            m_objItemFound.Invoke(iPercent, 0);
                        }
                    }
                    catch(Exception exp)
                    {
                        PSTReaderManager.m_objLogFile.Fatal(exp.Message);
                        PSTReaderManager.m_objLogFile.Fatal(exp.StackTrace);
                        return false;
                    }
                }

                if (m_objItemFound != null)
                {
                    iPercent = 100;
                    m_objItemFound.Invoke(iPercent, 0);
                }

                // Renaming runs only after every row is added, so columns created for any item are
                // included; reordering follows the renaming.
                getEmailTblActualName();

                reorderEmailTblColumn(PSTReaderManager.m_dTblEmail);

                PSTReaderManager.m_objLogFile.Info("recoverMails : contact recovered successfully; Emails found = " + 0);
                return true;
            }
            catch(Exception exp)
            {
                PSTReaderManager.m_objLogFile.Fatal(exp.Message);
                PSTReaderManager.m_objLogFile.Fatal(exp.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Steps to recover the contacts
        /// a. get all the descriptor block from 
        ///    Normal descriptor Btree.
        /// b. all pointer to data block and its childs 
        ///    are retrieved from index Btree
        /// c. Create ContactItem and fill it as per its property
        /// d. A new row adds to datatable, for every new contact
        /// 
        /// Please get details for field extraction from 
        /// method readDescBlock, and its respective class
        /// 
        /// Unique Id : contactFieldMapping; 
        /// getItemNameFrmItemType, populaterowToPSTReaderTbl
        /// </summary>
        /// <returns>true/false -- based on success of operation</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool recoverContacts()
        {
            // Same pass as recoverMails, with two differences: an item whose data block fails to
            // parse is skipped entirely, and renaming uses getContTblActualName before 100 percent
            // is reported.
            int iRecPercent = 0, iCntContacts = 0;

            BTreeDescLeafNode valObj = null;
            BTreeIndexLeafNode valNode = null, valListNode = null;
            MessageItem mailItemObj = null;
            int iOffset = 0;

            long iDataBlockOffset = 0;
            long iDataListBlockOffset = 0;

            int iEncrypType = 0;

            try
            {

                if (!initMailTable())
                {
                    return false;
                }

                if (PSTReaderManager.m_uniqueDescDictList.TryGetValue(0x61, out valObj))
                {
                    readNameToIDMapping(ref valObj);
                }

                if (m_objItemFound != null)
                {
                    m_objItemFound.Invoke(35, 0);
                }

                foreach (KeyValuePair<long, BTreeDescLeafNode> kvp in PSTReaderManager.m_uniqueDescDictList)
                {
                    valObj = kvp.Value;
                    try
                    {
                        // Repeats the assignment just above; both give the current descriptor.
                        valObj = kvp.Value;
                        iOffset = 0;
                        iDataBlockOffset = valObj.DescID;
                        iDataListBlockOffset = valObj.ListID;
                        mailItemObj = new MessageItem();

                        if (iDataBlockOffset > 0 && PSTReaderManager.m_uniqueIndexDictList.TryGetValue(iDataBlockOffset, out valNode))
                        {
                            if (valNode.Offset + valNode.Size <= PSTReaderManager.m_fileStream.Length)
                            {
                                if (!readDescBlock(ref iOffset, ref iEncrypType, ref valNode, ref mailItemObj))
                                {
                                    // Skipping here adds no row and does not advance iCntContacts,
                                    // so progress can stay below 100 until the final report.
                                    continue;
                                }
                            }
                        }

                        if (iDataListBlockOffset > 0 && PSTReaderManager.m_uniqueIndexDictList.TryGetValue(iDataListBlockOffset, out valListNode))
                        {
                            if (valListNode.Offset + valListNode.Size <= PSTReaderManager.m_fileStream.Length)
                            {
                                mailItemObj.ListDNodesItemsData = new LeafNodeDictionary<long, MessageItem.ListDNodeItem>();
                                readListBlock(ref iEncrypType, ref valListNode, ref mailItemObj);
                            }
                        }

                        DataTable p_tblAttachment = new DataTable();
                        addRowToTable(ref mailItemObj, iOffset, p_tblAttachment);

                        mailItemObj.ByteArrPages = null;

                        if (m_objItemFound != null)
                        {
                            iCntContacts++;
                            iRecPercent = 35 + iCntContacts * 65 / PSTReaderManager.m_uniqueDescDictList.Count;
                            m_objItemFound.Invoke(iRecPercent, 0);
                        }
                    }
                    catch (Exception p_expTmp)
                    {
                        PSTReaderManager.m_objLogFile.Fatal(p_expTmp.Message);
                        PSTReaderManager.m_objLogFile.Fatal(p_expTmp.StackTrace);
                        return false;
                    }
                }

                // Contacts are written to the same shared m_dTblEmail table that mail recovery
                // uses.
                getContTblActualName(PSTReaderManager.m_dTblEmail);

                reorderContactTblColumn(PSTReaderManager.m_dTblEmail);

                if (m_objItemFound != null)
                {
                    iRecPercent = 100;
                    m_objItemFound.Invoke(iRecPercent, 0);
                }
                PSTReaderManager.m_objLogFile.Info("recoverContacts : contact recovered successfully; Contacts found = " + 0);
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
        /// Steps to recover the Item (ContactItem, EmailItem,....)
        /// a. Based on p_columnName, getclsMapItemObj; from m_FieldSelectedList 
        ///    and is particular to each item type (Look into the structure details
        ///    for more indept)
        /// b. .....
        /// 
        /// Please get details for field extraction from 
        /// method readDescBlock, and its respective class
        /// 
        /// Unique Id : contactFieldMapping; 
        /// getItemNameFrmItemType, populaterowToPSTReaderTbl
        /// </summary>
        /// <returns>true/false -- based on success of operation</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override bool recoverItem(BTreeDescLeafNode p_contactObj,
            ref DataRow p_dataRowObj,
            out DataTable p_allAttachments, out DataTable p_allRecipient, ref int p_iMailItemType)
        {
            // Makes up to three kinds of attempt, stopping at the first success: the node itself,
            // then each child node from last to first, then m_TempLastValidObj.
            bool bRetVal = false;
            MessageItem contItemObj = null;

            p_allAttachments = null;
            p_allRecipient = null;

            try
            {
                if(recoverItemBase(p_contactObj,ref p_dataRowObj,
                    out p_allAttachments, out p_allRecipient,
                    ref p_iMailItemType, ref contItemObj))
                {
                    bRetVal = true;
                }
                else
                {
                    // Each child is copied field by field into a new node, so recoverItemBase
                    // reads the child's ids without changing the child. contItemObj is reset
                    // before every attempt.
                    int iIndex = ((p_contactObj.ChildNodes != null) ? p_contactObj.ChildNodes.Count : 0);
                    while (!bRetVal && iIndex > 0)
                    {
                        BTreeDescLeafNode objTmpNd = new BTreeDescLeafNode();
                        objTmpNd.Id = ((BTreeDescLeafNode)p_contactObj.ChildNodes[iIndex - 1]).Id;
                        objTmpNd.DescID = ((BTreeDescLeafNode)p_contactObj.ChildNodes[iIndex - 1]).DescID;
                        objTmpNd.ListID = ((BTreeDescLeafNode)p_contactObj.ChildNodes[iIndex - 1]).ListID;
                        objTmpNd.ParentID = ((BTreeDescLeafNode)p_contactObj.ChildNodes[iIndex - 1]).ParentID;
                        objTmpNd.FileOffset = ((BTreeDescLeafNode)p_contactObj.ChildNodes[iIndex - 1]).FileOffset;
                        objTmpNd.Unknown2 = ((BTreeDescLeafNode)p_contactObj.ChildNodes[iIndex - 1]).Unknown2;
                        iIndex--;
                        contItemObj = null;

                        if (recoverItemBase(objTmpNd, ref p_dataRowObj,
                            out p_allAttachments, out p_allRecipient,
                            ref p_iMailItemType, ref contItemObj))
                            bRetVal = true;
                    }
                }

                // recoverItemBase replaces m_TempLastValidObj at the start of each call, so this
                // checks only the last attempt. Id 100 means that attempt found an in-range data
                // block. DescID is set only once the data block parsed, and ListID only once a
                // list block parsed. The retry therefore reads just the blocks that worked, even
                // though the attempt failed later. That retry replaces m_TempLastValidObj again.
                if (!bRetVal && 100 == m_TempLastValidObj.Id && m_TempLastValidObj.DescID > 0)
                {
                    contItemObj = null;
                    if (recoverItemBase(m_TempLastValidObj, ref p_dataRowObj,
                        out p_allAttachments, out p_allRecipient,
                        ref p_iMailItemType, ref contItemObj))
                        bRetVal = true;
                }

                // Embedded messages found during parsing become extra attachments.
                // recoverEmbeddedAttachments adds them to p_allAttachments and returns the item to
                // keep.
                if (contItemObj.m_dictEmbeddedMessagesNodes != null 
                    && contItemObj.m_dictEmbeddedMessagesNodes.Count > 0)
                {
                    contItemObj = recoverEmbeddedAttachments(ref p_allAttachments,contItemObj);
                }

            }
            catch (Exception exp)
            {
                // Exceptions are only logged. bRetVal is returned as it stands, so a successful
                // attempt before the exception still reports true.
                PSTReaderManager.m_objLogFile.Fatal(exp.Message);
                PSTReaderManager.m_objLogFile.Fatal(exp.StackTrace);
            }
            return bRetVal;
        }

        /// <summary>
        /// used by second version of readdescblock method
        /// </summary>
        /// <param name="p_contactObj"></param>
        /// <param name="p_dataRowObj"></param>
        /// <param name="p_allAttachments"></param>
        /// <param name="p_allRecipient"></param>
        /// <param name="p_iMailItemType"></param>
        /// <param name="p_contItemObj"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override bool recoverItemBase(BTreeDescLeafNode p_contactObj,
            ref DataRow p_dataRowObj, out DataTable p_allAttachments,
            out DataTable p_allRecipient, ref int p_iMailItemType, ref MessageItem p_contItemObj)
        {

            BTreeIndexLeafNode valNode = null, valListNode = null;
            long iDataBlockOffset = 0;
            long iDataListBlockOffset = 0;
            int iEncrypType = 0;

            bool bRetVal = false;

            p_allAttachments = null;
            p_allRecipient = null;

            // A new tracker each call. Its Id, DescID and ListID show how far this call got, and
            // recoverItem reads them afterward.
            m_TempLastValidObj = new BTreeDescLeafNode();

            try
            {

                // Item type starts at 0 and readDescBlock fills it through ref. If no data block
                // is found it stays 0.
                p_iMailItemType = 0;

                // The mask clears the sign bit and the lowest bit before lookup. For example, 0x25
                // becomes 0x24, and 0x8000000000000041 becomes 0x40. A value of 1 becomes 0 and is
                // skipped.
                iDataBlockOffset = p_contactObj.DescID & 0x7FFFFFFFFFFFFFFE;
                iDataListBlockOffset = p_contactObj.ListID & 0x7FFFFFFFFFFFFFFE;

                p_contItemObj = new MessageItem();
                if (iDataBlockOffset > 0 && PSTReaderManager.m_uniqueIndexDictList.TryGetValue(iDataBlockOffset, out valNode))
                {
                    if (valNode.Offset + valNode.Size <= PSTReaderManager.m_fileStream.Length)
                    {
                        // Marked before parsing, so recoverItem can tell that an in-range data
                        // block existed even when parsing failed.
                        m_TempLastValidObj.Id = 100;

                        if (readDescBlock(ref p_iMailItemType, ref iEncrypType, ref valNode, ref p_contItemObj))
                        {

                        }
                        else
                        {
                            bRetVal = false;
                            // Children are tried from last to first, each with a new MessageItem
                            // and with the item type and encryption type set to -1. The loop stops
                            // at the first child that parses.
                            int iIndex = ((valNode.ChildNodes != null) ? valNode.ChildNodes.Count : 0);
                            while (!bRetVal && iIndex > 0)
                            {
                                BTreeIndexLeafNode valNode3 = new BTreeIndexLeafNode();
                                valNode3.FileOffset = ((BTreeIndexLeafNode)valNode.ChildNodes[iIndex - 1]).FileOffset;
                                valNode3.Id = ((BTreeIndexLeafNode)valNode.ChildNodes[iIndex - 1]).Id;
                                valNode3.Unknown = ((BTreeIndexLeafNode)valNode.ChildNodes[iIndex - 1]).Unknown;
                                valNode3.Offset = ((BTreeIndexLeafNode)valNode.ChildNodes[iIndex - 1]).Offset;
                                valNode3.Size = ((BTreeIndexLeafNode)valNode.ChildNodes[iIndex - 1]).Size;
                                valNode3.AllocTableOffset = ((BTreeIndexLeafNode)valNode.ChildNodes[iIndex - 1]).AllocTableOffset;
                                iIndex--;
                                p_iMailItemType = -1; iEncrypType = -1;
                                p_contItemObj = new MessageItem();
                                if (readDescBlock(ref p_iMailItemType, ref iEncrypType, ref valNode3, ref p_contItemObj))
                                {
                                    // On a child's success, the parent index node's Id is
                                    // recorded, not the child's.
                                    m_TempLastValidObj.DescID = valNode.Id;
                                    bRetVal = true;
                                }
                            }
                            // When no child parses, the call fails with DescID not yet set on the
                            // tracker, so recoverItem's final retry is not used for this data
                            // block.
                            if (!bRetVal)
                            {
                                return false;
                            }

                        }
                        m_TempLastValidObj.DescID = valNode.Id;
                        // The encryption type found while reading the data block is stored on the
                        // item and also passed into readListBlock below, so the data block must be
                        // read first.
                        p_contItemObj.EnryptionType = iEncrypType;
                    }
                }

                // The list block is read even when no data block was found; it then fills a fresh
                // item with type 0.
                if (iDataListBlockOffset > 0 && PSTReaderManager.m_uniqueIndexDictList.TryGetValue(iDataListBlockOffset, out valListNode))
                {
                    if (valListNode.Offset + valListNode.Size <= PSTReaderManager.m_fileStream.Length)
                    {
                        // The tables and sub-node lists are cleared before each read, and again
                        // before each child retry, so a failed attempt leaves nothing behind for
                        // the next.
                        p_contItemObj.ListDNodesItemsData = new LeafNodeDictionary<long, MessageItem.ListDNodeItem>();
                        p_contItemObj.recipientTable = null;
                        p_contItemObj.attachmentTable = null;
                        p_contItemObj.SLNodes = null;
                        p_contItemObj.SINodes = null;
                        if (readListBlock(ref iEncrypType, ref valListNode, ref p_contItemObj))
                        {

                        }
                        else
                        {
                            bRetVal = false;
                            int iIndex = ((valListNode.ChildNodes != null) ? valListNode.ChildNodes.Count : 0);
                            while (!bRetVal && iIndex > 0)
                            {
                                BTreeIndexLeafNode valNode3 = new BTreeIndexLeafNode();
                                valNode3.FileOffset = ((BTreeIndexLeafNode)valListNode.ChildNodes[iIndex - 1]).FileOffset;
                                valNode3.Id = ((BTreeIndexLeafNode)valListNode.ChildNodes[iIndex - 1]).Id;
                                valNode3.Unknown = ((BTreeIndexLeafNode)valListNode.ChildNodes[iIndex - 1]).Unknown;
                                valNode3.Offset = ((BTreeIndexLeafNode)valListNode.ChildNodes[iIndex - 1]).Offset;
                                valNode3.Size = ((BTreeIndexLeafNode)valListNode.ChildNodes[iIndex - 1]).Size;
                                valNode3.AllocTableOffset = ((BTreeIndexLeafNode)valListNode.ChildNodes[iIndex - 1]).AllocTableOffset;
                                iIndex--;
                                p_contItemObj.ListDNodesItemsData = new LeafNodeDictionary<long, MessageItem.ListDNodeItem>();
                                p_contItemObj.recipientTable = null;
                                p_contItemObj.attachmentTable = null;
                                p_contItemObj.SLNodes = null;
                                p_contItemObj.SINodes = null;
                                // On a child's success, the parent list node's Id is recorded, not
                                // the child's. The loop stops at the first child that parses.
                                if (readListBlock(ref iEncrypType, ref valNode3, ref p_contItemObj))
                                {
                                    m_TempLastValidObj.ListID = valListNode.Id;
                                    bRetVal = true;
                                }
                            }
                            if (!bRetVal)
                            {
                                return false;
                            }

                        }
                        // Recorded here as well as in the loop, so a direct success and a child
                        // success both leave ListID set.
                        m_TempLastValidObj.ListID = valListNode.Id;
                    }
                }

                // The row is filled only after both blocks, so it holds the data block's fields
                // and the list block's fields together.
                ReadDataRowFromMessageItem(ref p_contItemObj, ref p_dataRowObj);

                if (p_contItemObj.attachmentObjectTable != null)
                {
                    // The out tables stay null when the item has none. Callers get
                    // attachmentObjectTable, not attachmentTable.
                    p_allAttachments = p_contItemObj.attachmentObjectTable;
                }

                if (p_contItemObj.recipientTable != null)
                {
                    p_allRecipient = p_contItemObj.recipientTable;
                }
                p_contItemObj.ByteArrPages = null;
            }
            catch (Exception exp)
            {
                PSTReaderManager.m_objLogFile.Fatal(exp.Message);
                PSTReaderManager.m_objLogFile.Fatal(exp.StackTrace);
                // m_TempLastValidObj keeps whatever was set before the exception, and recoverItem
                // may still use it.
                return false;
            }
            // Also reached when neither id led to a block; the row is then filled from an empty
            // MessageItem and the call counts as a success.
            return true;
        }

        /// <summary>
        /// Renames the columns of the email table, using the
        /// Name-to-ID map, or the item name of the property;
        /// unknown properties get a generated name.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool getEmailTblActualName()
        {
            // Counts generated names so each one is distinct.
            int iMissingName = 0;

            try
            {
                if (PSTReaderManager.m_dTblEmail != null)
                {
                    for (int iIndex = 0; iIndex < PSTReaderManager.m_dTblEmail.Columns.Count; iIndex++)
                    {
                        DataColumn dCol = PSTReaderManager.m_dTblEmail.Columns[iIndex];
                        int iColName = 0;
                        try{
                            // Column names are read as hex property tags, with no 0x prefix. For
                            // example, "3A06" gives 0x3A06, which is 14854. A name that fails to
                            // parse, such as one renamed earlier, is looked up as 0.
                            iColName = int.Parse(dCol.ColumnName, System.Globalization.NumberStyles.AllowHexSpecifier);
                        }catch (Exception)
                        {
                            iColName = 0;
                        }

                        NameToIDEntry objTmp;
                        string strVal = string.Empty;
                        // When the ID-to-name map holds the tag, either a numeric iValue replaces
                        // the tag for the name lookup below, or, when iValue is -1, the entry's
                        // data string becomes the name directly.
                        if (PSTReaderManager.m_IDToNameDictList.TryGetValue(iColName,out objTmp))
                        {
                            if (objTmp.iValue != -1)
                            {
                                iColName = objTmp.iValue;
                            }
                            else
                            {
                                strVal = objTmp.data;
                            }
                        }

                        if (strVal == string.Empty)
                        {
                            if (!getItemNameFrmItemType(iColName, ref strVal))
                            {
                                iMissingName++;
                                // The generated name keeps a running counter and the tag in hex,
                                // for example "#PrinoVex_Recovered_Field_#2-8005", so that two
                                // unknown columns never share a name.
                                strVal = "#PrinoVex_Recovered_Field_#" + iMissingName + "-" + iColName.ToString("x");
                            }
                        }

                        // A column is renamed only when no column already has that name; otherwise
                        // it keeps its hex name, so two columns never share a name.
                        if (PSTReaderManager.m_dTblEmail.Columns.IndexOf(strVal) == -1)
                        {
                            dCol.ColumnName = strVal;
                        }
                    }
                    // Returns true even when some columns kept their hex names; false only for a
                    // null table or an exception.
                    return true;
                }
                return false;

            }
            catch (Exception exp)
            {
                PSTReaderManager.m_objLogFile.Fatal(exp.Message);
                PSTReaderManager.m_objLogFile.Fatal(exp.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Renames the columns of the given table, using the
        /// Name-to-ID map, or the item name of the property;
        /// unknown properties get a generated name.
        /// </summary>
        /// <param name="p_dTblObj">DataTable recovered</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool getContTblActualName(DataTable p_dTblObj)
        {
            // Same renaming as getEmailTblActualName, except that names which do not parse are
            // left alone and a name clash is settled by removing the other column.
            int iMissingName = 0;

            try
            {
                if (p_dTblObj != null)
                {
                    for (int iIndex = 0; iIndex < p_dTblObj.Columns.Count; iIndex++)
                    {
                        DataColumn dCol = p_dTblObj.Columns[iIndex];
                        int iColName = 0;
                        try
                        {
                            iColName = int.Parse(dCol.ColumnName, System.Globalization.NumberStyles.AllowHexSpecifier);
                        }
                        catch (Exception)
                        {
                            // -1 marks a name that is not a hex tag. A name such as "FFFFFFFF"
                            // also parses to -1 and is treated the same way.
                            iColName = -1;
                        }

                        NameToIDEntry objTmp;
                        string strVal = string.Empty;
                        if (PSTReaderManager.m_IDToNameDictList.TryGetValue(iColName, out objTmp))
                        {
                            if (objTmp.iValue != -1)
                            {
                                iColName = objTmp.iValue;
                            }
                            else
                            {
                                strVal = objTmp.data;
                            }
                        }

                        if (strVal == string.Empty)
                        {
                            if (!getItemNameFrmItemType(iColName, ref strVal))
                            {
                                iMissingName++;
                                strVal = "#PrinoVex_Recovered_Field_#" + iMissingName + "-" + 
                                    iColName.ToString("x");
                            }
                        }
                        // Only columns whose names parsed as tags are renamed.
                        if (-1 != iColName)
                        {
                            if (p_dTblObj.Columns.IndexOf(strVal) != -1)
                            {
                                // The column that already has the target name is removed along
                                // with its data, and this column takes the name. Later columns
                                // then shift down one index in the collection.
                                p_dTblObj.Columns.Remove(strVal);
                            }
                                dCol.ColumnName = strVal;
                        }
                    }
                    // True once all columns were visited, whatever names they ended up with.
                    return true;
                }
                return false;

            }
            catch (Exception exp)
            {
                PSTReaderManager.m_objLogFile.Fatal(exp.Message);
                PSTReaderManager.m_objLogFile.Fatal(exp.StackTrace);
            }
            return false;
        }

    }
}
