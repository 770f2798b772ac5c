using System;
using System.Collections;
using System.Data;

namespace PrinoVex.Recovery.Email
{
    /// <summary>
    /// A folder found by a scan, made from its row of the reader's folder table ("Folder ID",
    /// "Parent ID", "Absolute Path" and the folder's properties under their hex ids, e.g. "3001"
    /// for the name and "3613" for the container class). It knows its subfolders and the
    /// message nodes whose parent it is; GetItem reads one of them through the reader.
    /// </summary>
    [Serializable]
    public class Folder
    {
        [NonSerialized]
        private DataRow m_dRowFolder = null;
        private PSTReaderManager m_objReader = null;

        private string m_strName = string.Empty;
        private long m_lngFolderID = 0;
        private long m_lngParentID = 0;
        private string m_strAbsolutePath = string.Empty;
        private string m_strDefaultFolderType = string.Empty;

        /// <summary>
        /// Ids of the subfolders, then (after GetObjectLinks) the subfolders themselves.
        /// </summary>
        private ArrayList m_arrSubFolderIDs = new ArrayList();
        private ArrayList m_arrSubFolders = new ArrayList();

        /// <summary>
        /// Node entries (BTreeDescLeafNode) of the messages of this folder.
        /// </summary>
        private ArrayList m_arrEmailNodes = new ArrayList();

        public Folder(DataRow p_dRowFolder, PSTReaderManager p_objReader)
        {
            m_dRowFolder = p_dRowFolder;
            m_objReader = p_objReader;

            m_lngFolderID = getLong("Folder ID");
            m_strName = getString("3001");
            m_strAbsolutePath = getString("Absolute Path");
            m_strDefaultFolderType = getString("3613");

            BTreeDescLeafNode objDescNode = null;
            if (m_dRowFolder.Table.Columns.Contains("Parent ID") && m_dRowFolder["Parent ID"] != DBNull.Value)
            {
                m_lngParentID = getLong("Parent ID");
            }
            else if (PSTReaderManager.m_uniqueDescDictList.TryGetValue(m_lngFolderID, out objDescNode))
            {
                m_lngParentID = objDescNode.ParentID;
            }
        }

        public string Name
        {
            get { return m_strName; }
            set { m_strName = value; }
        }

        public long FolderID
        {
            get { return m_lngFolderID; }
        }

        public long ParentID
        {
            get { return m_lngParentID; }
        }

        /// <summary>
        /// Path of the folder from the root, e.g. "IPMRoot\Top of Personal Folders\Inbox".
        /// </summary>
        public string AbsolutePath
        {
            get { return m_strAbsolutePath; }
        }

        /// <summary>
        /// Container class of the folder, e.g. "IPF.Note" or "IPF.Contact".
        /// </summary>
        public string DefaultFolderType
        {
            get { return m_strDefaultFolderType; }
        }

        public int TotalRecoverableEmails
        {
            get { return m_arrEmailNodes.Count; }
        }

        public int TotalRecoverableSubfolders
        {
            get { return m_arrSubFolders.Count; }
        }

        /// <summary>
        /// Collects the ids of the folders of the table whose parent is this folder.
        /// </summary>
        public bool GetSubFoldersList(ref DataTable p_dTblFolders)
        {
            m_arrSubFolderIDs = new ArrayList();
            if (p_dTblFolders == null || !p_dTblFolders.Columns.Contains("Parent ID"))
            {
                return false;
            }
            foreach (DataRow dRow in p_dTblFolders.Rows)
            {
                long lngID = 0;
                long lngParentID = 0;
                if (dRow["Folder ID"] == DBNull.Value || dRow["Parent ID"] == DBNull.Value ||
                    !long.TryParse(dRow["Folder ID"].ToString(), out lngID) ||
                    !long.TryParse(dRow["Parent ID"].ToString(), out lngParentID))
                {
                    continue;
                }
                // The root is its own parent.
                if (lngParentID == m_lngFolderID && lngID != m_lngFolderID && !m_arrSubFolderIDs.Contains(lngID))
                {
                    m_arrSubFolderIDs.Add(lngID);
                }
            }
            return true;
        }

        /// <summary>
        /// Collects the message nodes of p_arrMessageIDs whose parent is this folder.
        /// </summary>
        public bool GetEmailList(ref LeafNodeDictionary<long, BTreeDescLeafNode> p_dictDescNodes, ArrayList p_arrMessageIDs)
        {
            m_arrEmailNodes = new ArrayList();
            if (p_dictDescNodes == null || p_arrMessageIDs == null)
            {
                return false;
            }
            foreach (object objID in p_arrMessageIDs)
            {
                BTreeDescLeafNode objDescNode = null;
                if (p_dictDescNodes.TryGetValue((long)objID, out objDescNode) && objDescNode.ParentID == m_lngFolderID)
                {
                    m_arrEmailNodes.Add(objDescNode);
                }
            }
            return true;
        }

        /// <summary>
        /// Turns the subfolder ids into the Folder objects of p_arrFolders.
        /// </summary>
        public bool GetObjectLinks(ref Folder[] p_arrFolders)
        {
            m_arrSubFolders = new ArrayList();
            if (p_arrFolders == null)
            {
                return false;
            }
            foreach (long lngID in m_arrSubFolderIDs)
            {
                foreach (Folder objFolder in p_arrFolders)
                {
                    if (objFolder != null && objFolder.FolderID == lngID)
                    {
                        m_arrSubFolders.Add(objFolder);
                        break;
                    }
                }
            }
            return true;
        }

        public bool GetFolder(int p_iIndex, out Folder p_FolderObj)
        {
            p_FolderObj = null;
            if (p_iIndex < 0 || p_iIndex >= m_arrSubFolders.Count)
            {
                return false;
            }
            p_FolderObj = (Folder)m_arrSubFolders[p_iIndex];
            return true;
        }

        /// <summary>
        /// Reads the item at p_iIndex through the reader and returns it as the item class of its
        /// kind (EmailItem, ContactItem, ...); p_iItemType gets the kind (RecoverableItemsTypes).
        /// </summary>
        public bool GetItem(int p_iIndex, out object p_objItem, ref int p_iItemType)
        {
            p_objItem = null;
            if (p_iIndex < 0 || p_iIndex >= m_arrEmailNodes.Count || m_objReader == null)
            {
                return false;
            }
            try
            {
                BTreeDescLeafNode objDescNode = (BTreeDescLeafNode)m_arrEmailNodes[p_iIndex];
                DataTable dTblItem = new DataTable();
                DataRow dRowItem = dTblItem.NewRow();
                DataTable dTblAttachments = null;
                DataTable dTblRecipients = null;
                int iItemType = 0;
                if (!m_objReader.recoverItem(objDescNode, ref dRowItem, out dTblAttachments, out dTblRecipients, ref iItemType))
                {
                    return false;
                }
                dTblItem.Rows.Add(dRowItem);

                p_objItem = PSTReaderManager.MapObjectByItemType(objDescNode, dTblAttachments, dTblRecipients,
                    dRowItem, iItemType, ref p_objItem);
                if (p_objItem == null)
                {
                    return false;
                }
                p_iItemType = iItemType;
                return true;
            }
            catch (Exception exObj)
            {
                PSTReaderManager.m_objLogFile.Fatal(exObj.Message);
                PSTReaderManager.m_objLogFile.Fatal(exObj.StackTrace);
            }
            return false;
        }

        private string getString(string p_strColumn)
        {
            if (m_dRowFolder == null || !m_dRowFolder.Table.Columns.Contains(p_strColumn) ||
                m_dRowFolder[p_strColumn] == DBNull.Value)
            {
                return string.Empty;
            }
            return m_dRowFolder[p_strColumn].ToString();
        }

        private long getLong(string p_strColumn)
        {
            long lngValue = 0;
            long.TryParse(getString(p_strColumn), out lngValue);
            return lngValue;
        }
    }
}
