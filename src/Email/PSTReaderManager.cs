using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using log4net;

namespace PrinoVex.Recovery.Email
{
    /// <summary>
    /// Base of the two PST/OST readers: PSTReader32Bit reads the ANSI (97-2002) format and
    /// PSTReader64Bit the Unicode (2003 and later) one. It holds the state both readers share
    /// (static, so a reader made for one scan sees what the scan found), picks the reader for a
    /// file and declares the members each reader overrides.
    /// </summary>
    [Serializable]
    public abstract partial class PSTReaderManager
    {
        protected AdvSettings m_AdvSettingsObj = null;

        /// <summary>
        /// IEmailReader interface property definition;
        /// Returns AdvSettingObj; Publicly available 
        /// property; contains all flags 
        /// setting for recovery
        /// </summary>
        public AdvSettings AdvSettingsObj
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_AdvSettingsObj; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_AdvSettingsObj = value; }
        }

        #region Delegates and enums
        /// <summary>
        /// Progress of a scan: the percentage done and the bytes read.
        /// </summary>
        public delegate void OnItemFound(int Percentage, long BytesRead);

        /// <summary>
        /// Progress of an export: the percentage done and the number of items.
        /// </summary>
        public delegate void OnExportProgress(int Percentage, int ItemCount);

        /// <summary>
        /// Item kinds as the readers give them from the message class (getMailItemType).
        /// </summary>
        public enum MAPIItemType
        {
            ContactItem = 1,
            AppointmentItem = 2,
            DistListItem = 3,
            MailItem = 4,
            NoteItem = 5,
            TaskItem = 6,
            JournalItem = 13
        }
        #endregion

        #region Constants
        /// <summary>
        /// Node type of a normal folder, the low 5 bits of a node id ([MS-PST] 2.2.2.1).
        /// </summary>
        protected const int NID_TYPE_NORMAL_FOLDER = 0x02;

        /// <summary>
        /// Node id of the name-to-id map (node 97).
        /// </summary>
        protected const long NID_NAME_TO_ID_MAP = 0x61;
        #endregion

        #region Shared state
        public static ILog m_objLogFile = LogManager.GetLogger("EmailRecovery");

        public static FileStream m_fileStream = null;
        public static BinaryReader m_BinaryReader = null;
        public static long m_fileSize = 0;
        public static string m_StrFileName = "";

        public static bool m_StopFlag = false;
        public static string m_RecoveryError = "";
        public static string m_StrFileFormat = "";

        /// <summary>
        /// True while items are read for the preview; embedded messages are then read only
        /// from their property block.
        /// </summary>
        public static bool IsPreview = false;

        public static LeafNodeDictionary<long, BTreeIndexLeafNode> m_uniqueIndexDictList = new LeafNodeDictionary<long, BTreeIndexLeafNode>();
        public static LeafNodeDictionary<long, BTreeDescLeafNode> m_uniqueDescDictList = new LeafNodeDictionary<long, BTreeDescLeafNode>();
        public static LeafNodeDictionary<long, GenericItem> m_genericItemsDictList = new LeafNodeDictionary<long, GenericItem>();
        public static LeafNodeDictionary<long, GenericItem> m_genericConflictItemsDictList = new LeafNodeDictionary<long, GenericItem>();
        public static LeafNodeDictionary<int, NameToIDEntry> m_IDToNameDictList = new LeafNodeDictionary<int, NameToIDEntry>();
        public static LeafNodeDictionary<long, BTreeIndexLeafNode> m_FoldersSearchedDictList = new LeafNodeDictionary<long, BTreeIndexLeafNode>();

        public static ArrayList m_arrDescMarkLst = new ArrayList();
        public static ArrayList m_arrIndexMarkLst = new ArrayList();
        public static ArrayList m_arrPageTrailerMarkLst = new ArrayList();

        public static DataTable m_dTblEmail = new DataTable();
        public static DataTable m_dTblFolders = new DataTable();
        public static DataTable m_dTblHierarchy = new DataTable();
        public static DataTable m_dTblMailObj = new DataTable();

        public static bool m_bThoroughScan = false;
        public static bool m_bRecoverDeletedItems = false;

        /// <summary>
        /// mpbbCrypt of [MS-PST] 5.1: mpbbR (0-255), mpbbS (256-511) and mpbbI (512-767), the
        /// tables of the strong (cyclic) encoding; mpbbI alone decodes the compressible one.
        /// </summary>
        public static byte[] m_mpbbCrypt =
        {
            0x41, 0x36, 0x13, 0x62, 0xA8, 0x21, 0x6E, 0xBB,
            0xF4, 0x16, 0xCC, 0x04, 0x7F, 0x64, 0xE8, 0x5D,
            0x1E, 0xF2, 0xCB, 0x2A, 0x74, 0xC5, 0x5E, 0x35,
            0xD2, 0x95, 0x47, 0x9E, 0x96, 0x2D, 0x9A, 0x88,
            0x4C, 0x7D, 0x84, 0x3F, 0xDB, 0xAC, 0x31, 0xB6,
            0x48, 0x5F, 0xF6, 0xC4, 0xD8, 0x39, 0x8B, 0xE7,
            0x23, 0x3B, 0x38, 0x8E, 0xC8, 0xC1, 0xDF, 0x25,
            0xB1, 0x20, 0xA5, 0x46, 0x60, 0x4E, 0x9C, 0xFB,
            0xAA, 0xD3, 0x56, 0x51, 0x45, 0x7C, 0x55, 0x00,
            0x07, 0xC9, 0x2B, 0x9D, 0x85, 0x9B, 0x09, 0xA0,
            0x8F, 0xAD, 0xB3, 0x0F, 0x63, 0xAB, 0x89, 0x4B,
            0xD7, 0xA7, 0x15, 0x5A, 0x71, 0x66, 0x42, 0xBF,
            0x26, 0x4A, 0x6B, 0x98, 0xFA, 0xEA, 0x77, 0x53,
            0xB2, 0x70, 0x05, 0x2C, 0xFD, 0x59, 0x3A, 0x86,
            0x7E, 0xCE, 0x06, 0xEB, 0x82, 0x78, 0x57, 0xC7,
            0x8D, 0x43, 0xAF, 0xB4, 0x1C, 0xD4, 0x5B, 0xCD,
            0xE2, 0xE9, 0x27, 0x4F, 0xC3, 0x08, 0x72, 0x80,
            0xCF, 0xB0, 0xEF, 0xF5, 0x28, 0x6D, 0xBE, 0x30,
            0x4D, 0x34, 0x92, 0xD5, 0x0E, 0x3C, 0x22, 0x32,
            0xE5, 0xE4, 0xF9, 0x9F, 0xC2, 0xD1, 0x0A, 0x81,
            0x12, 0xE1, 0xEE, 0x91, 0x83, 0x76, 0xE3, 0x97,
            0xE6, 0x61, 0x8A, 0x17, 0x79, 0xA4, 0xB7, 0xDC,
            0x90, 0x7A, 0x5C, 0x8C, 0x02, 0xA6, 0xCA, 0x69,
            0xDE, 0x50, 0x1A, 0x11, 0x93, 0xB9, 0x52, 0x87,
            0x58, 0xFC, 0xED, 0x1D, 0x37, 0x49, 0x1B, 0x6A,
            0xE0, 0x29, 0x33, 0x99, 0xBD, 0x6C, 0xD9, 0x94,
            0xF3, 0x40, 0x54, 0x6F, 0xF0, 0xC6, 0x73, 0xB8,
            0xD6, 0x3E, 0x65, 0x18, 0x44, 0x1F, 0xDD, 0x67,
            0x10, 0xF1, 0x0C, 0x19, 0xEC, 0xAE, 0x03, 0xA1,
            0x14, 0x7B, 0xA9, 0x0B, 0xFF, 0xF8, 0xA3, 0xC0,
            0xA2, 0x01, 0xF7, 0x2E, 0xBC, 0x24, 0x68, 0x75,
            0x0D, 0xFE, 0xBA, 0x2F, 0xB5, 0xD0, 0xDA, 0x3D,
            0x14, 0x53, 0x0F, 0x56, 0xB3, 0xC8, 0x7A, 0x9C,
            0xEB, 0x65, 0x48, 0x17, 0x16, 0x15, 0x9F, 0x02,
            0xCC, 0x54, 0x7C, 0x83, 0x00, 0x0D, 0x0C, 0x0B,
            0xA2, 0x62, 0xA8, 0x76, 0xDB, 0xD9, 0xED, 0xC7,
            0xC5, 0xA4, 0xDC, 0xAC, 0x85, 0x74, 0xD6, 0xD0,
            0xA7, 0x9B, 0xAE, 0x9A, 0x96, 0x71, 0x66, 0xC3,
            0x63, 0x99, 0xB8, 0xDD, 0x73, 0x92, 0x8E, 0x84,
            0x7D, 0xA5, 0x5E, 0xD1, 0x5D, 0x93, 0xB1, 0x57,
            0x51, 0x50, 0x80, 0x89, 0x52, 0x94, 0x4F, 0x4E,
            0x0A, 0x6B, 0xBC, 0x8D, 0x7F, 0x6E, 0x47, 0x46,
            0x41, 0x40, 0x44, 0x01, 0x11, 0xCB, 0x03, 0x3F,
            0xF7, 0xF4, 0xE1, 0xA9, 0x8F, 0x3C, 0x3A, 0xF9,
            0xFB, 0xF0, 0x19, 0x30, 0x82, 0x09, 0x2E, 0xC9,
            0x9D, 0xA0, 0x86, 0x49, 0xEE, 0x6F, 0x4D, 0x6D,
            0xC4, 0x2D, 0x81, 0x34, 0x25, 0x87, 0x1B, 0x88,
            0xAA, 0xFC, 0x06, 0xA1, 0x12, 0x38, 0xFD, 0x4C,
            0x42, 0x72, 0x64, 0x13, 0x37, 0x24, 0x6A, 0x75,
            0x77, 0x43, 0xFF, 0xE6, 0xB4, 0x4B, 0x36, 0x5C,
            0xE4, 0xD8, 0x35, 0x3D, 0x45, 0xB9, 0x2C, 0xEC,
            0xB7, 0x31, 0x2B, 0x29, 0x07, 0x68, 0xA3, 0x0E,
            0x69, 0x7B, 0x18, 0x9E, 0x21, 0x39, 0xBE, 0x28,
            0x1A, 0x5B, 0x78, 0xF5, 0x23, 0xCA, 0x2A, 0xB0,
            0xAF, 0x3E, 0xFE, 0x04, 0x8C, 0xE7, 0xE5, 0x98,
            0x32, 0x95, 0xD3, 0xF6, 0x4A, 0xE8, 0xA6, 0xEA,
            0xE9, 0xF3, 0xD5, 0x2F, 0x70, 0x20, 0xF2, 0x1F,
            0x05, 0x67, 0xAD, 0x55, 0x10, 0xCE, 0xCD, 0xE3,
            0x27, 0x3B, 0xDA, 0xBA, 0xD7, 0xC2, 0x26, 0xD4,
            0x91, 0x1D, 0xD2, 0x1C, 0x22, 0x33, 0xF8, 0xFA,
            0xF1, 0x5A, 0xEF, 0xCF, 0x90, 0xB6, 0x8B, 0xB5,
            0xBD, 0xC0, 0xBF, 0x08, 0x97, 0x1E, 0x6C, 0xE2,
            0x61, 0xE0, 0xC6, 0xC1, 0x59, 0xAB, 0xBB, 0x58,
            0xDE, 0x5F, 0xDF, 0x60, 0x79, 0x7E, 0xB2, 0x8A,
            0x47, 0xF1, 0xB4, 0xE6, 0x0B, 0x6A, 0x72, 0x48,
            0x85, 0x4E, 0x9E, 0xEB, 0xE2, 0xF8, 0x94, 0x53,
            0xE0, 0xBB, 0xA0, 0x02, 0xE8, 0x5A, 0x09, 0xAB,
            0xDB, 0xE3, 0xBA, 0xC6, 0x7C, 0xC3, 0x10, 0xDD,
            0x39, 0x05, 0x96, 0x30, 0xF5, 0x37, 0x60, 0x82,
            0x8C, 0xC9, 0x13, 0x4A, 0x6B, 0x1D, 0xF3, 0xFB,
            0x8F, 0x26, 0x97, 0xCA, 0x91, 0x17, 0x01, 0xC4,
            0x32, 0x2D, 0x6E, 0x31, 0x95, 0xFF, 0xD9, 0x23,
            0xD1, 0x00, 0x5E, 0x79, 0xDC, 0x44, 0x3B, 0x1A,
            0x28, 0xC5, 0x61, 0x57, 0x20, 0x90, 0x3D, 0x83,
            0xB9, 0x43, 0xBE, 0x67, 0xD2, 0x46, 0x42, 0x76,
            0xC0, 0x6D, 0x5B, 0x7E, 0xB2, 0x0F, 0x16, 0x29,
            0x3C, 0xA9, 0x03, 0x54, 0x0D, 0xDA, 0x5D, 0xDF,
            0xF6, 0xB7, 0xC7, 0x62, 0xCD, 0x8D, 0x06, 0xD3,
            0x69, 0x5C, 0x86, 0xD6, 0x14, 0xF7, 0xA5, 0x66,
            0x75, 0xAC, 0xB1, 0xE9, 0x45, 0x21, 0x70, 0x0C,
            0x87, 0x9F, 0x74, 0xA4, 0x22, 0x4C, 0x6F, 0xBF,
            0x1F, 0x56, 0xAA, 0x2E, 0xB3, 0x78, 0x33, 0x50,
            0xB0, 0xA3, 0x92, 0xBC, 0xCF, 0x19, 0x1C, 0xA7,
            0x63, 0xCB, 0x1E, 0x4D, 0x3E, 0x4B, 0x1B, 0x9B,
            0x4F, 0xE7, 0xF0, 0xEE, 0xAD, 0x3A, 0xB5, 0x59,
            0x04, 0xEA, 0x40, 0x55, 0x25, 0x51, 0xE5, 0x7A,
            0x89, 0x38, 0x68, 0x52, 0x7B, 0xFC, 0x27, 0xAE,
            0xD7, 0xBD, 0xFA, 0x07, 0xF4, 0xCC, 0x8E, 0x5F,
            0xEF, 0x35, 0x9C, 0x84, 0x2B, 0x15, 0xD5, 0x77,
            0x34, 0x49, 0xB6, 0x12, 0x0A, 0x7F, 0x71, 0x88,
            0xFD, 0x9D, 0x18, 0x41, 0x7D, 0x93, 0xD8, 0x58,
            0x2C, 0xCE, 0xFE, 0x24, 0xAF, 0xDE, 0xB8, 0x36,
            0xC8, 0xA1, 0x80, 0xA6, 0x99, 0x98, 0xA8, 0x2F,
            0x0E, 0x81, 0x65, 0x73, 0xE4, 0xC2, 0xA2, 0x8A,
            0xD4, 0xE1, 0x11, 0xD0, 0x08, 0x8B, 0x2A, 0xF2,
            0xED, 0x9A, 0x64, 0x3F, 0xC1, 0x6C, 0xF9, 0xEC
        };

        public static long m_lngOffsetDiff = 0;
        public static int m_RecoveredFolderCount = 1;
        public static int m_OrphanFolderCount = 1;
        #endregion

        #region Members the readers override
        /// <summary>
        /// Raised while a scan runs, so the user interface can show its progress.
        /// </summary>
        public abstract event OnItemFound ItemFound;

        /// <summary>
        /// Raised while an export runs, so the user interface can show its progress.
        /// </summary>
        public abstract event OnExportProgress ExportProgress;

        /// <summary>
        /// Opens the file strFileName and scans it: nodes, folders and items (a thorough scan
        /// when bThoroughScan, deleted items too when bRecoverDeletedItems). False when the scan
        /// fails or is stopped.
        /// </summary>
        public abstract bool Open(string strFileName, bool bThoroughScan, bool bRecoverDeletedItems);

        /// <summary>
        /// Closes the file of the scan.
        /// </summary>
        public abstract bool Close();

        /// <summary>
        /// Gives the Folder whose folder id is p_strFolderID; false when the scan found none.
        /// </summary>
        public abstract bool GetFolderObject(out Folder p_FolderObj, string p_strFolderID);

        /// <summary>
        /// Reads one item of a folder into a row plus its attachment and recipient tables;
        /// p_iMailItemType receives its kind (MAPIItemType). Folder.GetItem calls it.
        /// </summary>
        internal abstract bool recoverItem(BTreeDescLeafNode p_contactObj,
            ref DataRow p_dataRowObj,
            out DataTable p_allAttachments, out DataTable p_allRecipient, ref int p_iMailItemType);

        /// <summary>
        /// Reads the node p_contactObj alone, without its embedded messages: its properties into
        /// p_dataRowObj, its attachment and recipient tables; p_contItemObj receives the item
        /// read and p_iMailItemType its kind (MAPIItemType).
        /// </summary>
        internal abstract bool recoverItemBase(BTreeDescLeafNode p_contactObj,
            ref DataRow p_dataRowObj, out DataTable p_allAttachments,
            out DataTable p_allRecipient, ref int p_iMailItemType, ref MessageItem p_contItemObj);
        #endregion

        #region Reading of nodes, shared by both readers
        /// <summary>
        /// Reads the data block p_IndexNodeObj of a node (a property or table context, [MS-PST]
        /// 2.3) into p_contItemObj: heap pages, page maps and property list. p_iEncryption gets
        /// the encoding of its blocks, p_iMailItemType the kind of item. Each reader reads the
        /// blocks of its own format.
        /// </summary>
        protected abstract bool readDescBlock(ref int p_iMailItemType, ref int p_iEncryption,
            ref BTreeIndexLeafNode p_IndexNodeObj, ref MessageItem p_contItemObj);

        /// <summary>
        /// Reads the subnode block p_IndexNodeObj of a node: the data of its subnodes into
        /// ListDNodesItemsData, its recipient and attachment tables. Each reader reads the blocks
        /// of its own format.
        /// </summary>
        protected abstract bool readListBlock(ref int p_iEncryption, ref BTreeIndexLeafNode p_IndexNodeObj,
            ref MessageItem p_contItemObj);

        /// <summary>
        /// Gives the value of the property p_data of p_contItemObj: text for every type but
        /// binary (byte[]), null for a type the reader leaves out. Each reader decodes the values
        /// of its own format.
        /// </summary>
        protected abstract void getItemValue(ref MessageItem p_contItemObj, ref MessageItem.listdata p_data, ref object p_Value);

        /// <summary>
        /// Works out where the value of the property p_data of p_contItemObj lives: the raw bytes
        /// of a subnode into Data, or PageNo, BeginOffset and ItemSize inside a heap page. Each
        /// reader reads the references of its own format.
        /// </summary>
        protected abstract void readRefValuefull(ref MessageItem p_contItemObj, ref MessageItem.listdata p_data);

        /// <summary>
        /// Splits a heap reference (HID) into its map page number (bits 16-31) and its record
        /// number (bits 5-15).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool readRefValue(int p_iRefValue, ref int p_iMapPageNo, 
            ref int p_iMapRecordNo)
        {
            // Both outputs are reset to -1 first, so a caller can tell a failed parse from page 0
            // or record 0.
            p_iMapPageNo = -1; p_iMapRecordNo = -1;
            try
            {
                // Bits 16-31 of the reference value give the map page number; for 0x00030040 the
                // page is 3. Masking first keeps the sign bit out of the shift, since the cast to
                // int of 0xFFFF0000 makes a negative value that an arithmetic shift would fill
                // with ones.
                int iTmp = (int)(p_iRefValue & 0xFFFF0000);
                iTmp = iTmp >> 16;
                p_iMapPageNo = iTmp;

                // The low 16 bits, shifted right by 5, give the record number; for 0x00030040 the
                // low word is 0x40, which gives record 2. The lowest 5 bits are dropped.
                iTmp = p_iRefValue & 0xFFFF;
                iTmp = iTmp >> 5;
                p_iMapRecordNo = iTmp;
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
        /// Files the attachment object p_objAttachItem (subnode p_lngAttachNid of an item) under
        /// p_contItemObj: an embedded message (PR_ATTACH_METHOD 5) by the subnode its
        /// PR_ATTACH_DATA_OBJ names, for recoverItem to read; any other attachment as a row of
        /// the attachment table.
        /// </summary>
        protected void addAttachmentObject(long p_lngAttachNid, ref MessageItem p_objAttachItem, ref MessageItem p_contItemObj)
        {
            long lngEmbeddedNid = 0;
            bool bEmbedded = false;
            foreach (MessageItem.listdata objData in p_objAttachItem.DataItems)
            {
                if (objData.ItemType == 0x3705 && objData.RefValue == 5)
                {
                    bEmbedded = true;
                }
                else if (objData.ItemType == 0x3701 && objData.RefType == 0x0D)
                {
                    // A subnode id, or a heap item holding the subnode id and the size.
                    MessageItem.listdata objObject = objData;
                    byte[] arrObject = new byte[0];
                    if ((objObject.RefValue & 0x1F) != 0)
                    {
                        lngEmbeddedNid = (uint)objObject.RefValue;
                    }
                    else
                    {
                        getBinaryValue(ref p_objAttachItem, ref objObject, ref arrObject);
                        if (arrObject.Length >= 4)
                        {
                            lngEmbeddedNid = BitConverter.ToUInt32(arrObject, 0);
                        }
                    }
                }
            }
            // recoverEmbeddedAttachments adds the rows of embedded messages to this table.
            if (p_contItemObj.attachmentObjectTable == null)
            {
                p_contItemObj.attachmentObjectTable = new DataTable();
            }
            if (bEmbedded && lngEmbeddedNid > 0)
            {
                foreach (SubnodeLeafEntry objSubEntry in p_objAttachItem.SLNodes ?? new ArrayList())
                {
                    if (objSubEntry.Id == lngEmbeddedNid)
                    {
                        BTreeDescLeafNode objEmbeddedNode = new BTreeDescLeafNode();
                        objEmbeddedNode.Id = objSubEntry.Id;
                        objEmbeddedNode.DescID = objSubEntry.DescID;
                        objEmbeddedNode.ListID = objSubEntry.ListID;
                        objEmbeddedNode.FileOffset = objSubEntry.FileOffset;
                        if (p_contItemObj.m_dictEmbeddedMessagesNodes == null)
                        {
                            p_contItemObj.m_dictEmbeddedMessagesNodes = new Dictionary<long, BTreeDescLeafNode>();
                        }
                        p_contItemObj.m_dictEmbeddedMessagesNodes[p_lngAttachNid] = objEmbeddedNode;
                        break;
                    }
                }
                return;
            }

            DataRow dRowAttach = p_contItemObj.attachmentObjectTable.NewRow();
            ReadDataRowFromMessageItem(ref p_objAttachItem, ref dRowAttach);
            p_contItemObj.attachmentObjectTable.Rows.Add(dRowAttach);
            p_objAttachItem.ByteArrPages = null;
        }

        /// <summary>
        /// Adds a row to p_allAttachments for each message embedded in f_contItemObj, as the
        /// item classes read them: "Embedded,bool" (true; the other rows false), the item object
        /// "EmbeddedMessageObj,object" (EmailItem, ContactItem, ...) and its kind
        /// "EmbeddedMessageType,int". In the preview only the message's own properties are read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected MessageItem recoverEmbeddedAttachments(ref DataTable p_allAttachments, 
            MessageItem f_contItemObj)
        {
            try
            {
                if (f_contItemObj.m_dictEmbeddedMessagesNodes != null 
                    && f_contItemObj.m_dictEmbeddedMessagesNodes.Count > 0)
                {
                    // Column names hold a name and a type after a comma. Existing attachment rows
                    // are marked false, and only rows added below for embedded messages are marked
                    // true.
                    string strValue = "Embedded,bool";
                    if (p_allAttachments != null && !(p_allAttachments.Columns.Contains(strValue)))
                    {
                        p_allAttachments.Columns.Add(strValue,
                                    typeof(bool));
                    }
                    if (p_allAttachments.Rows.Count > 0)
                    {
                        for (int iTmp = 0; iTmp < p_allAttachments.Rows.Count; iTmp++)
                        {
                            p_allAttachments.Rows[iTmp][strValue] = false;
                        }
                    }

                    string strValue2 = "EmbeddedMessageObj,object";
                    string strValue3 = "EmbeddedMessageType,int";
                    foreach (KeyValuePair<long, BTreeDescLeafNode> kvpObj 
                        in f_contItemObj.m_dictEmbeddedMessagesNodes)
                    {
                        BTreeDescLeafNode embeddedNodeId = kvpObj.Value;
                        MessageItem mailItemObj = null;
                        DataTable p_childAttachments = null;
                        DataTable p_childRecipients = null; 
                        DataTable p_tblTmp = null;
                        DataRow f_childdataRowObj = null;
                        int iItemType = (int)PSTReaderManager.MAPIItemType.MailItem;

                        p_tblTmp = new DataTable();
                        f_childdataRowObj = p_tblTmp.NewRow();
                        iItemType = (int)PSTReaderManager.MAPIItemType.MailItem;

                        // In preview mode, only the descriptor block of the embedded message is
                        // read, straight into a row. Recipients, attachments and nested messages
                        // are left out, and the child tables stay null.
                        if (!PSTReaderManager.IsPreview)
                        {
                            recoverItemBase(embeddedNodeId, ref f_childdataRowObj,
                                out p_childAttachments, out p_childRecipients,
                                ref iItemType, ref mailItemObj);
                        }
                        else
                        {
                            long iDataBlockId = embeddedNodeId.DescID & 0x7FFFFFFFFFFFFFFE;
                            int iOffset = 0;
                            BTreeIndexLeafNode iNode = null;
                            if (iDataBlockId > 0 && PSTReaderManager.m_uniqueIndexDictList.TryGetValue(iDataBlockId, out iNode))
                            {
                                if (iNode.Offset + iNode.Size <= PSTReaderManager.m_fileStream.Length)
                                {
                                    // Read into an item of its own, so the parent's pages are kept.
                                    MessageItem embeddedItemObj = new MessageItem();
                                    if (readDescBlock(ref iItemType, ref iOffset, ref iNode, ref embeddedItemObj))
                                    {
                                        ReadDataRowFromMessageItem(ref embeddedItemObj, ref f_childdataRowObj);
                                    }
                                }
                            }
                        }
                        // Each embedded message gets its own one-row table, because a DataRow has
                        // to belong to a table and the item classes below are built from the row.
                        p_tblTmp.Rows.Add(f_childdataRowObj);

                        if (mailItemObj != null && mailItemObj.m_dictEmbeddedMessagesNodes != null
                            && mailItemObj.m_dictEmbeddedMessagesNodes.Count > 0)
                        {
                            // Nested embedded messages are added to the child attachment table, so
                            // each item object carries its own embedded messages. One call adds them all.
                            mailItemObj = recoverEmbeddedAttachments(ref p_childAttachments, mailItemObj);
                        }

                        object Obj = null;
                        // When the item type matches no case, Obj stays null. A row is still
                        // added, with a null object and the raw item type.
                        Obj = MapObjectByItemType(embeddedNodeId, p_childAttachments, p_childRecipients, f_childdataRowObj, iItemType, ref Obj);

                        if (!p_allAttachments.Columns.Contains(strValue2))
                            p_allAttachments.Columns.Add(strValue2, typeof(System.Object));

                        if (!p_allAttachments.Columns.Contains(strValue3))
                            p_allAttachments.Columns.Add(strValue3, typeof(int));

                        DataRow newRow = p_allAttachments.NewRow();
                        newRow[strValue2] = Obj;
                        newRow[strValue3] = iItemType;
                        newRow[strValue] = true;
                        p_allAttachments.Rows.Add(newRow);
                    }
                }
            }
            catch (Exception exp)
            {
                PSTReaderManager.m_objLogFile.Fatal(exp.Message);
                PSTReaderManager.m_objLogFile.Fatal(exp.StackTrace);
            }
            return f_contItemObj;
        }

        /// <summary>
        /// Makes the item class of the kind iItemType (MAPIItemType) from an item's row and
        /// tables, with the node id as the item id; null for a kind it does not know.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object MapObjectByItemType(BTreeDescLeafNode embeddedNodeId, DataTable f_childAttachments, DataTable f_childRecipients, 
            DataRow f_childdataRowObj, int iItemType, ref object p_GenericObj)
        {
            // Each case wraps the row and child tables in the item class for that MAPI item type
            // and uses the node Id as the item id. Only mail and appointment items get the
            // recipients.
            switch ((PSTReaderManager.MAPIItemType)iItemType)
            {
                case PSTReaderManager.MAPIItemType.MailItem:
                    EmailItem eMailObj = null;
                        eMailObj = new EmailItem(embeddedNodeId.Id, f_childdataRowObj, f_childAttachments,
                            f_childRecipients);
                    System.Object eMailSysObj = eMailObj;
                    p_GenericObj = eMailSysObj;
                    break;

                case PSTReaderManager.MAPIItemType.ContactItem:
                    ContactItem COntactObj = null;
                        COntactObj = new ContactItem(embeddedNodeId.Id, f_childdataRowObj, f_childAttachments);
                    System.Object COntactSysObj = COntactObj;
                    p_GenericObj = COntactSysObj;
                    break;

                case PSTReaderManager.MAPIItemType.AppointmentItem:
                    AppointmentItem appnItemObj = null;
                        appnItemObj = new AppointmentItem(embeddedNodeId.Id, f_childdataRowObj, 
                            f_childAttachments, f_childRecipients);
                    System.Object appnObj = appnItemObj;
                    p_GenericObj = appnObj;
                    break;

                case PSTReaderManager.MAPIItemType.NoteItem:
                    NoteItem noteItemObj = null;
                        noteItemObj = new NoteItem(embeddedNodeId.Id, f_childdataRowObj, f_childAttachments);
                    System.Object noteObj = noteItemObj;
                    p_GenericObj = noteObj;
                    break;

                case PSTReaderManager.MAPIItemType.TaskItem:
                    TaskItem taskItemObj = null;
                        taskItemObj = new TaskItem(embeddedNodeId.Id, f_childdataRowObj, f_childAttachments);
                    System.Object taskObj = taskItemObj;
                    p_GenericObj = taskObj;
                    break;

                case PSTReaderManager.MAPIItemType.JournalItem:
                    JournalItem jrnlItemObj = null;
                        jrnlItemObj = new JournalItem(embeddedNodeId.Id, f_childdataRowObj, f_childAttachments);
                    System.Object jnrlObj = jrnlItemObj;
                    p_GenericObj = jnrlObj;
                    break;

                case PSTReaderManager.MAPIItemType.DistListItem:
                    DistListItem distListItemObj = null;
                        distListItemObj = new DistListItem(embeddedNodeId.Id, f_childdataRowObj, 
                            f_childAttachments);
                    System.Object distListObj = distListItemObj;
                    p_GenericObj = distListObj;
                    break;

                default:
                    break;
            }
            return p_GenericObj;
        }

        /// <summary>
        /// Fills p_dataRowObj (adding the columns its table lacks) with the properties of
        /// p_contItemObj. Columns: the property id in hex as ToString("x") gives it ("37",
        /// "e07", "1000"); a named property (0x8000 and above) under its numeric name (LID) in
        /// hex ("8205") or its string name ("Keywords") from the name-to-id map. Values as
        /// getItemValue gives them: text (times as DateTime text, booleans "1"/"0",
        /// multi-values joined with ","), binary as byte[].
        /// </summary>
        protected void ReadDataRowFromMessageItem(ref MessageItem p_contItemObj, ref DataRow p_dataRowObj)
        {
            if (p_contItemObj == null || p_dataRowObj == null || p_contItemObj.DataItems == null)
            {
                return;
            }
            DataTable dTblObj = p_dataRowObj.Table;
            foreach (MessageItem.listdata objData in p_contItemObj.DataItems)
            {
                try
                {
                    MessageItem.listdata objTemp = objData;
                    object objValue = null;
                    getItemValue(ref p_contItemObj, ref objTemp, ref objValue);
                    if (objValue == null)
                    {
                        continue;
                    }

                    int iPropID = objTemp.ItemType & 0xFFFF;
                    string strColName = iPropID.ToString("x");
                    NameToIDEntry objName;
                    if (iPropID >= 0x8000 && m_IDToNameDictList.TryGetValue(iPropID, out objName))
                    {
                        if (objName.iValue != -1)
                        {
                            strColName = objName.iValue.ToString("x");
                        }
                        else if (!string.IsNullOrEmpty(objName.data))
                        {
                            strColName = objName.data;
                        }
                    }

                    if (!dTblObj.Columns.Contains(strColName))
                    {
                        dTblObj.Columns.Add(strColName, objValue.GetType());
                    }
                    p_dataRowObj[strColName] = objValue;
                }
                catch (Exception ex)
                {
                    m_objLogFile.Error(ex.Message);
                }
            }
        }

        /// <summary>
        /// Reads the name-to-id map (node 0x61, [MS-PST] 2.4.7) into m_IDToNameDictList: for
        /// each named property id (0x8000 + index) its numeric name (iValue) or, for a string
        /// name, iValue -1 and the name (data).
        /// </summary>
        protected bool readNameToIDMapping(ref BTreeDescLeafNode p_DescNodeObj)
        {
            MessageItem objMsgItem = new MessageItem();
            BTreeIndexLeafNode objIndexNode = null;
            BTreeIndexLeafNode objListNode = null;
            int iItemType = 0;
            int iEncryption = 0;
            byte[] arrEntries = null;
            byte[] arrStrings = new byte[0];
            try
            {
                long lngDescID = p_DescNodeObj.DescID & 0x7FFFFFFFFFFFFFFE;
                long lngListID = p_DescNodeObj.ListID & 0x7FFFFFFFFFFFFFFE;
                if (!(lngDescID > 0 && m_uniqueIndexDictList.TryGetValue(lngDescID, out objIndexNode) &&
                    objIndexNode.Offset + objIndexNode.Size <= m_fileStream.Length))
                {
                    return false;
                }
                if (!readDescBlock(ref iItemType, ref iEncryption, ref objIndexNode, ref objMsgItem))
                {
                    return false;
                }
                if (lngListID > 0 && m_uniqueIndexDictList.TryGetValue(lngListID, out objListNode))
                {
                    objMsgItem.ListDNodesItemsData = new LeafNodeDictionary<long, MessageItem.ListDNodeItem>();
                    readListBlock(ref iEncryption, ref objListNode, ref objMsgItem);
                }

                foreach (MessageItem.listdata objData in objMsgItem.DataItems)
                {
                    MessageItem.listdata objTemp = objData;
                    byte[] arrValue = new byte[0];
                    // PidTagNameidStreamEntry (0x0003) and PidTagNameidStreamString (0x0004)
                    if (objTemp.ItemType == 0x0003 && objTemp.RefType == 0x102)
                    {
                        getBinaryValue(ref objMsgItem, ref objTemp, ref arrValue);
                        arrEntries = arrValue;
                    }
                    else if (objTemp.ItemType == 0x0004 && objTemp.RefType == 0x102)
                    {
                        getBinaryValue(ref objMsgItem, ref objTemp, ref arrValue);
                        arrStrings = arrValue;
                    }
                }
                if (arrEntries == null || arrEntries.Length < 8)
                {
                    return false;
                }

                // NAMEID: dwPropertyID (4), N bit and wGuid (2), wPropIdx (2).
                for (int iIndex = 0; iIndex + 8 <= arrEntries.Length; iIndex += 8)
                {
                    NameToIDEntry objEntry = new NameToIDEntry();
                    int iPropertyID = BitConverter.ToInt32(arrEntries, iIndex);
                    int iGuid = BitConverter.ToUInt16(arrEntries, iIndex + 4);
                    int iPropIndex = BitConverter.ToUInt16(arrEntries, iIndex + 6);
                    objEntry.data = string.Empty;
                    if ((iGuid & 0x1) == 0)
                    {
                        objEntry.iValue = iPropertyID;
                    }
                    else
                    {
                        // A string name: dwPropertyID is its offset in the string stream, where a
                        // 4-byte length precedes the UTF-16 name.
                        objEntry.iValue = -1;
                        if (iPropertyID >= 0 && iPropertyID + 4 <= arrStrings.Length)
                        {
                            int iLength = BitConverter.ToInt32(arrStrings, iPropertyID);
                            if (iLength > 0 && iPropertyID + 4 + iLength <= arrStrings.Length)
                            {
                                objEntry.data = Encoding.Unicode.GetString(arrStrings, iPropertyID + 4, iLength);
                            }
                        }
                    }
                    int iKey = 0x8000 + iPropIndex;
                    if (!m_IDToNameDictList.ContainsKey(iKey))
                    {
                        m_IDToNameDictList.Add(iKey, objEntry);
                    }
                }
                objMsgItem.ByteArrPages = null;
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
        /// Function to convert RawData to binary data
        /// </summary>
        /// <param name="p_contItemObj">MessageItem object corresponding to the mail item</param>
        /// <param name="p_data">List_Data object from where the ItemValue has to be read</param>
        /// <param name="arrBuffer">value extracted</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void getBinaryValue(ref MessageItem p_contItemObj,ref MessageItem.listdata p_data,ref byte[] arrBuffer)
        {
			arrBuffer = new byte[0];
			
			readRefValuefull(ref p_contItemObj,ref p_data);
			if(p_data.Data == null && p_data.PageNo >= 0 && p_data.PageNo < p_contItemObj.ByteArrPages.Count 
				&& p_data.BeginOffset >= 0 && p_data.ItemSize > 0 
				&& (p_data.BeginOffset+p_data.ItemSize) < ((byte[])p_contItemObj.ByteArrPages[p_data.PageNo]).Length)
			{
				arrBuffer = new byte[p_data.ItemSize];
				Array.Copy((byte[])p_contItemObj.ByteArrPages[p_data.PageNo],(int)p_data.BeginOffset,arrBuffer,0,p_data.ItemSize);
			}
			else if (p_data.Data != null)
			{
				// List-node data is returned as the same array, not a copy, so changing arrBuffer
				// also changes the cached node data.
				arrBuffer = (byte[])p_data.Data;
			}
		}

        /// <summary>
        /// Reads a multi-valued property ([MS-PST] 2.3.3.4): fixed-size values one after the
        /// other; variable-size ones after a count and a table of offsets. The values are joined
        /// with ",", each as its single-valued twin gives it (binary as hex).
        /// </summary>
        protected void getMultiValue(ref MessageItem p_contItemObj, ref MessageItem.listdata p_data, ref string p_strValue)
        {
            p_strValue = string.Empty;
            try
            {
                byte[] arrData = new byte[0];
                getBinaryValue(ref p_contItemObj, ref p_data, ref arrData);
                int iBaseType = p_data.RefType & 0x0FFF;
                List<string> lstValues = new List<string>();
                int iSize = 0;
                switch (iBaseType)
                {
                    case 0x02: iSize = 2; break;
                    case 0x03: case 0x04: iSize = 4; break;
                    case 0x05: case 0x06: case 0x07: case 0x14: case 0x40: iSize = 8; break;
                    case 0x48: iSize = 16; break;
                }
                if (iSize > 0)
                {
                    for (int iPos = 0; iPos + iSize <= arrData.Length; iPos += iSize)
                    {
                        switch (iBaseType)
                        {
                            case 0x02: lstValues.Add(BitConverter.ToInt16(arrData, iPos).ToString()); break;
                            case 0x03: lstValues.Add(BitConverter.ToInt32(arrData, iPos).ToString()); break;
                            case 0x04: lstValues.Add(BitConverter.ToSingle(arrData, iPos).ToString()); break;
                            case 0x05: lstValues.Add(BitConverter.ToDouble(arrData, iPos).ToString()); break;
                            case 0x06: lstValues.Add(BitConverter.ToInt64(arrData, iPos).ToString()); break;
                            case 0x14: lstValues.Add(BitConverter.ToUInt64(arrData, iPos).ToString()); break;
                            case 0x07: lstValues.Add(DateTime.FromOADate(BitConverter.ToDouble(arrData, iPos)).ToString()); break;
                            case 0x40: lstValues.Add(DateTime.FromFileTime(BitConverter.ToInt64(arrData, iPos)).ToString()); break;
                            case 0x48:
                                byte[] arrGuid = new byte[16];
                                Array.Copy(arrData, iPos, arrGuid, 0, 16);
                                lstValues.Add(new Guid(arrGuid).ToString());
                                break;
                        }
                    }
                }
                else if (arrData.Length >= 4 && (iBaseType == 0x1e || iBaseType == 0x1f || iBaseType == 0x102))
                {
                    int iCount = BitConverter.ToInt32(arrData, 0);
                    for (int iIndex = 0; iIndex < iCount && 4 + (iIndex + 1) * 4 <= arrData.Length; iIndex++)
                    {
                        int iBegin = BitConverter.ToInt32(arrData, 4 + iIndex * 4);
                        int iEnd = (iIndex + 1 < iCount && 4 + (iIndex + 2) * 4 <= arrData.Length) ?
                            BitConverter.ToInt32(arrData, 4 + (iIndex + 1) * 4) : arrData.Length;
                        if (iBegin < 0 || iEnd > arrData.Length || iEnd < iBegin)
                        {
                            break;
                        }
                        if (iBaseType == 0x1f)
                        {
                            lstValues.Add(Encoding.Unicode.GetString(arrData, iBegin, iEnd - iBegin));
                        }
                        else if (iBaseType == 0x1e)
                        {
                            lstValues.Add(Encoding.GetEncoding("iso-8859-1").GetString(arrData, iBegin, iEnd - iBegin));
                        }
                        else
                        {
                            lstValues.Add(BitConverter.ToString(arrData, iBegin, iEnd - iBegin).Replace("-", ""));
                        }
                    }
                }
                p_strValue = string.Join(",", lstValues.ToArray());
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
            }
        }

        /// <summary>
        /// Returns Hex value of page at a particular offset (start value)
        /// </summary>
        /// <param name="p_Page"></param>
        /// <param name="p_iStartPos"></param>
        /// <param name="p_iLen"></param>
        /// <param name="p_strBuilder"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool hexBytesToString(byte[] p_Page, 
            int p_iStartPos, int p_iLen, 
            out StringBuilder p_strBuilder)
        {
            p_strBuilder = new StringBuilder();
            try
            {
                // The loop stops at p_iLen as an absolute index, not a count from p_iStartPos, and
                // it never reads past the end of the page.
                for (int i = p_iStartPos; i < p_iLen && i < p_Page.Length; i++)
                {
                    p_strBuilder.Append(p_Page[i].ToString("X2"));
                }
            }
            catch(Exception exp)
            {
                PSTReaderManager.m_objLogFile.Fatal(exp.Message);
                PSTReaderManager.m_objLogFile.Fatal(exp.StackTrace);
            }
            // True is returned even when the conversion fails, so the caller can only see what was
            // built before the error.
            return true;
        }

        /// <summary>
        /// Puts the value of the table cell _7cDataElement into its column (its property id in
        /// hex) of objDataRow, as text: numbers and times as ToString gives them, booleans
        /// "1"/"0", strings, GUIDs, binary as hex. A cell of another type is left empty.
        /// </summary>
        protected void read7CCellValue(MessageItem._7CDataElement _7cDataElement, DataRow objDataRow)
        {
            string strValue = string.Empty;
            string strColName = _7cDataElement.ItemType.ToString("x");
            int dwValue = 0;

            if (_7cDataElement.RefType == 0x02)
            {
                dwValue = BitConverter.ToInt16(_7cDataElement.Data, 0);
                objDataRow[strColName] = dwValue.ToString(); ;
            }
            else if (_7cDataElement.RefType == 0x03)
            {
                dwValue = BitConverter.ToInt32(_7cDataElement.Data, 0);
                objDataRow[strColName] = dwValue.ToString();
            }
            else if (_7cDataElement.RefType == 0x04)
            {
                objDataRow[strColName] = BitConverter.ToSingle(_7cDataElement.Data, 0).ToString();
            }
            else if (_7cDataElement.RefType == 0x05)
            {
                objDataRow[strColName] = BitConverter.ToDouble(_7cDataElement.Data, 0).ToString();
            }
            else if (_7cDataElement.RefType == 0x06)
            {
                objDataRow[strColName] = BitConverter.ToInt64(_7cDataElement.Data, 0).ToString();
            }
            else if (_7cDataElement.RefType == 0x07)
            {
                DateTime objDateTime = DateTime.FromOADate(BitConverter.ToDouble(_7cDataElement.Data, 0));
                objDataRow[strColName] = objDateTime.ToString();
            }
            else if (_7cDataElement.RefType == 0x0a)
            {
                dwValue = BitConverter.ToInt32(_7cDataElement.Data, 0);
                objDataRow[strColName] = dwValue.ToString();
            }
            else if (_7cDataElement.RefType == 0x0b)
            {
                if (BitConverter.ToBoolean(_7cDataElement.Data, 0))
                    objDataRow[strColName] = "1";
                else
                    objDataRow[strColName] = "0";
            }
            else if (_7cDataElement.RefType == 0x14)
            {
                objDataRow[strColName] = BitConverter.ToUInt64(_7cDataElement.Data, 0).ToString();
            }
            else if (_7cDataElement.RefType == 0x40)
            {
                DateTime objDateTime = DateTime.FromFileTime(BitConverter.ToInt64(_7cDataElement.Data, 0));
                objDataRow[strColName] = objDateTime.ToString();
            }
            else if (_7cDataElement.RefType == 0x1e)
            {
                strValue = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.Convert(System.Text.Encoding.GetEncoding("iso-8859-1"),
                    System.Text.Encoding.UTF8, _7cDataElement.Data));
                objDataRow[strColName] = strValue;
            }

            else if (_7cDataElement.RefType == 0x1f)
            {
                strValue = System.Text.Encoding.Unicode.GetString(_7cDataElement.Data);
                objDataRow[strColName] = strValue;
            }
            else if (_7cDataElement.RefType == 0x48)
            {
                if (_7cDataElement.Data.Length != 16) return;
                Guid objGUID = new Guid(_7cDataElement.Data);
                objDataRow[strColName] = objGUID.ToString();
            }
            else if (_7cDataElement.RefType == 0x102)
            {
                System.Text.StringBuilder sb;
                hexBytesToString(_7cDataElement.Data, 0, _7cDataElement.Data.Length, out sb);
                objDataRow[strColName] = sb;
            }
        }

        /// <summary>
        /// Adds a row to p_dataTable for each row of p_arrRows (an ArrayList of the row's
        /// _7CDataElement cells), each cell as read7CCellValue puts it; a cell that fails is
        /// logged and left empty.
        /// </summary>
        protected void add7CRows(ArrayList p_arrRows, DataTable p_dataTable)
        {
            foreach (ArrayList values in p_arrRows)
            {
                DataRow objDataRow = p_dataTable.NewRow();
                foreach (MessageItem._7CDataElement _7cDataElement in values)
                {
                    try
                    {
                        read7CCellValue(_7cDataElement, objDataRow);
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.Error(ex.StackTrace);
                    }
                }
                p_dataTable.Rows.Add(objDataRow);

            }
        }

        /// <summary>
        /// Puts the rows read by read7CRows into p_dataTable: one column per table column, named
        /// by its property id in hex, the values as text (binary as hex).
        /// </summary>
        protected void Read7CRowsFromMessageItem(ref MessageItem p_contItemObj, ref DataTable p_dataTable)
        {
            try
            {
                if (p_dataTable == null)
                {
                    p_dataTable = new DataTable();
                }
                foreach (MessageItem._7CCol_Or_TCOLDESC objColumn in p_contItemObj._7CColumns)
                {
                    string strColName = objColumn.ItemType.ToString("x");
                    if (!p_dataTable.Columns.Contains(strColName))
                    {
                        p_dataTable.Columns.Add(strColName, typeof(string));
                    }
                }
                add7CRows(p_contItemObj._7CRows, p_dataTable);
            }
            catch (Exception e)
            {
                m_objLogFile.Fatal(e.Message);
                m_objLogFile.Fatal(e.StackTrace);
            }
        }
        #endregion

        #region Export mappers (items onto Redemption objects)
        // Both families override these four; EmailItemToRDOMail, DistListItemToRDODistLst and
        // MapToRDOEmbeddedAttachmentObject are in PSTReaderManager.Export.cs.
        /// <summary>
        /// Maps the contact p_ContactItemObj onto the Redemption contact rdoContObj.
        /// </summary>
        public abstract bool ContactItemToRDOCont(ContactItem p_ContactItemObj, ref Redemption.RDOContactItem rdoContObj);

        /// <summary>
        /// Maps the appointment apptItem onto the Redemption appointment rdoAppObj.
        /// </summary>
        public abstract bool AppointmentItemToRDOAppt(AppointmentItem apptItem, ref Redemption.RDOAppointmentItem rdoAppObj);

        /// <summary>
        /// Maps the task taskItem onto the Redemption task rdoTaskObj.
        /// </summary>
        public abstract bool TaskItemToRDOTask(TaskItem taskItem, ref Redemption.RDOTaskItem rdoTaskObj);

        /// <summary>
        /// Maps the journal entry JrnlItem onto the Redemption journal item rdoJrnlObj.
        /// </summary>
        public abstract bool JournalItemToRDOJrnl(JournalItem JrnlItem, ref Redemption.RDOJournalItem rdoJrnlObj);
        #endregion

        /// <summary>
        /// Asks a running scan to stop, or tells whether it was stopped.
        /// </summary>
        public bool Stop
        {
            get { return m_StopFlag; }
            set { m_StopFlag = value; }
        }

        /// <summary>
        /// The last error of the scan.
        /// </summary>
        public string RecoveryError
        {
            get { return m_RecoveryError; }
        }

        /// <summary>
        /// Reads the header of the file and makes the reader for its format: PSTReader32Bit for
        /// the ANSI format (wVer 14 or 15), PSTReader64Bit for the Unicode one (wVer 23).
        /// Returns false, with no reader, when the file is not a PST/OST or its format is unknown.
        /// m_StrFileFormat is set to the text of the format found.
        /// </summary>
        public static bool CheckFileFormat(string p_strFilePath, out PSTReaderManager p_objReader)
        {
            p_objReader = null;
            try
            {
                byte[] arrHeader = new byte[12];
                using (FileStream objStream = new FileStream(p_strFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    if (objStream.Read(arrHeader, 0, arrHeader.Length) < arrHeader.Length)
                    {
                        m_RecoveryError = "Invalid PST file format";
                        return false;
                    }
                }
                // dwMagic "!BDN", then dwCRCPartial, wMagicClient ("SM" for a PST, "SO" for an
                // OST) and wVer ([MS-PST] 2.2.2.6).
                if (arrHeader[0] != 0x21 || arrHeader[1] != 0x42 || arrHeader[2] != 0x44 || arrHeader[3] != 0x4E)
                {
                    m_RecoveryError = "Invalid PST file format";
                    return false;
                }
                int iVersion = BitConverter.ToUInt16(arrHeader, 10);
                if (iVersion == 14 || iVersion == 15)
                {
                    m_StrFileFormat = "Outlook 97-2000 File format detected";
                }
                else if (iVersion >= 23)
                {
                    m_StrFileFormat = "Outlook 2003/2007/2010 File format detected";
                }
                else
                {
                    m_RecoveryError = "Invalid PST file format";
                    return false;
                }
                setFileFormat(ref p_objReader);
                return p_objReader != null;
            }
            catch (Exception exObj)
            {
                m_RecoveryError = exObj.Message;
                m_objLogFile.Fatal(exObj.Message);
                m_objLogFile.Fatal(exObj.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Makes the reader for the format named in m_StrFileFormat.
        /// </summary>
        public static void setFileFormat(ref PSTReaderManager p_objReader)
        {
            p_objReader = null;
            if (m_StrFileFormat == "Outlook 97-2000 File format detected")
            {
                p_objReader = new PSTReader32Bit();
            }
            else if (m_StrFileFormat == "Outlook 2003/2007/2010 File format detected")
            {
                p_objReader = new PSTReader64Bit();
            }
        }
    }
}
