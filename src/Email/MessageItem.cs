using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace PrinoVex.Recovery.Email
{
    /// <summary>
    /// What a reader gathers while it reads one node: the decoded pages of its data block, the
    /// heap page maps, the property list (DataItems), the table context columns and rows, the
    /// data of its subnodes and the tables made from them.
    /// </summary>
    [Serializable]
    public class MessageItem
    {
        #region Nested types
        /// <summary>
        /// Data of one subnode (or one block of a data tree), keyed by its id.
        /// </summary>
        [Serializable]
        public class ListDNodeItem
        {
            public byte[] RawData;
        }

        /// <summary>
        /// Page map of a heap page (HNPAGEMAP): where each allocation of the page begins.
        /// </summary>
        [Serializable]
        public class PageData
        {
            public short IndexOffset;
            public short IndexCount;
            public ArrayList IndexArray;
        }

        /// <summary>
        /// BTH header (0xB5).
        /// </summary>
        [Serializable]
        public struct B5Header
        {
            public byte Type;
            public byte IdentifierSize;
            public byte ValueSize;
            public byte Level;
            public int RefValue;
        }

        /// <summary>
        /// Table context header (TCINFO, 0x7C).
        /// </summary>
        [Serializable]
        public class _7CHeader_Or_TCINFO
        {
            public byte Signature;
            public byte ColsCount;
            public Int16[] rgib;
            public int b5Offset_Or_HidRowIndex;
            public int Index2Offset_Or_HnidRows;
            public int unknown_Or_HidIndex;
        }

        /// <summary>
        /// Column of a table context (TCOLDESC): property type (RefType), property id (ItemType),
        /// offset in the row, size and cell-existence bit.
        /// </summary>
        [Serializable]
        public class _7CCol_Or_TCOLDESC
        {
            public Int16 RefType;
            public Int16 ItemType;
            public Int16 DataOffset;
            public byte Size;
            public byte CEB;
        }

        /// <summary>
        /// One cell of a table context row.
        /// </summary>
        [Serializable]
        public class _7CDataElement
        {
            public Int16 RefType;
            public Int16 ItemType;
            public byte[] Data;
        }

        /// <summary>
        /// One property of a property context: its id (ItemType), type (RefType), the value or
        /// reference (RefValue) and, once resolved, where its data lies.
        /// </summary>
        [Serializable]
        public struct listdata
        {
            public Int16 ItemNo;
            public Int16 ItemType;
            public Int16 RefType;
            public Int32 RefValue;
            public int ItemSize;
            public object Data;
            public Int16 PageNo;
            public int BeginOffset;
        }
        #endregion

        public LeafNodeDictionary<long, ListDNodeItem> ListDNodesItemsData;

        public ArrayList ByteArrPages;
        public ArrayList PDataPages;
        public ArrayList DescIDNodes;
        public ArrayList SLNodes;
        public ArrayList SINodes;
        public ArrayList DataItems;
        public ArrayList _7CColumns;
        public ArrayList _7CRows;

        public int Size;
        public int EnryptionType;
        public int Type;
        public int RefValue;
        public int IndexOffset;
        public long FileOffset;

        public int MapPageNo;
        public int MapRecordNo;

        public B5Header b5HeaderObj;
        public _7CHeader_Or_TCINFO _7CHeader;

        public DataTable recipientTable;
        public DataTable attachmentTable;
        public DataTable attachmentObjectTable;

        /// <summary>
        /// Subnodes of the message that hold embedded messages, keyed by subnode id.
        /// </summary>
        public Dictionary<long, BTreeDescLeafNode> m_dictEmbeddedMessagesNodes;

        public MessageItem()
        {
            ByteArrPages = new ArrayList();
            PDataPages = new ArrayList();
            DataItems = new ArrayList();
            _7CColumns = new ArrayList();
            _7CRows = new ArrayList();
            _7CHeader = new _7CHeader_Or_TCINFO();
            ListDNodesItemsData = new LeafNodeDictionary<long, ListDNodeItem>();
        }
    }
}
