/*
 * Builds the folder tree of a scanned ANSI-format store from the shared static dictionaries and
 * tables that PSTReaderManager holds. fastScan drives it: it adds the root folder ids, reads each
 * folder's property block into m_dTblFolders through readNormalFolderBlock (falling back to child
 * nodes, then to a placeholder row from addDefaultFolderObject), and lets setFolderPath derive
 * parent ids, absolute paths and a deleted flag by matching against m_dTblHierarchy rows. It then
 * wraps each row in a Folder, links the folders, reads the name-to-id map and reports progress
 * from 75 to 95 through m_objItemFound. checkOffsetErrorsNSearchObjects and findObjectsWithID
 * compare index offsets with generic items and scan the raw file, writing CSV dumps when a debug
 * directory exists. The serialization helpers write the tables and dictionaries to fixed files.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Data;
using log4net;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using Bitmap = System.Drawing.Bitmap;
using System.Drawing;
using System.Drawing.Imaging;

namespace PrinoVex.Recovery.Email
{
    public partial class PSTReader32Bit : PSTReaderManager
    {
        /// <summary>
        /// Completes m_dTblFolders once every folder row exists: adds four string columns if
        /// missing, escapes each name, takes Parent ID from the folder's descriptor node, builds
        /// Absolute Path from the parent's path and sets Is Deleted. Returns false only when the
        /// table is null or an exception escapes the outer try. A failing row is skipped on its
        /// own.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool setFolderPath()
        {
            string strtemp = null;
            long lparentID = 0, lNew = 0, lTest = 0;
            bool bRepeate = false;
            // Caps the repair pass below at one run.
            int iRepLimit = 1;
            BTreeDescLeafNode fqwFolder = null;

            if (m_dTblFolders == null)
                return false;

            try
            {
                // All four columns are strings, and the code below reads them back with (string)
                // casts and long.Parse.
                if (!m_dTblFolders.Columns.Contains("Parent ID"))
                    m_dTblFolders.Columns.Add("Parent ID", typeof(System.String));
                if (!m_dTblFolders.Columns.Contains("Absolute Path"))
                    m_dTblFolders.Columns.Add("Absolute Path", typeof(System.String));
                if (!m_dTblFolders.Columns.Contains("Is Deleted"))
                    m_dTblFolders.Columns.Add("Is Deleted", typeof(System.String));
                if (!m_dTblFolders.Columns.Contains("3001"))
                    m_dTblFolders.Columns.Add("3001", typeof(System.String));

                // Handling URL escaping in folder names
                DataRow[] drr = m_dTblFolders.Select("", "[Folder ID] asc");
                // Ascending id order means a parent with a smaller id than its child already has
                // its path when the child is reached. Example: row 290 becomes "IPMRoot" first, so
                // a child 8354 named "Mailbox" gets "IPMRoot\Mailbox".
                for (int iTemp = 0; iTemp < drr.Length; iTemp++)
                {
                    // A row whose 3001 or Folder ID cell is DBNull or not numeric throws at the
                    // cast or parse, and the empty catch skips it. Its path and flags then stay as
                    // they were.
                    try
                    {
                        // Escaping URL characters
                        strtemp = (string)drr[iTemp]["3001"];

                        // "%" is escaped first so the "%" added by the next two replaces is not
                        // escaped again, e.g. "A/B%" becomes "A%2FB%25". Escaping "\" keeps the
                        // "\" separator of Absolute Path unambiguous.
                        strtemp = strtemp.Replace("%", "%25");
                        strtemp = strtemp.Replace("/", "%2F");
                        strtemp = strtemp.Replace("\\", "%5C");

                        drr[iTemp]["3001"] = strtemp;
                        lparentID = 0;

                        lTest = (long)(long.Parse((string)drr[iTemp]["Folder ID"]));

                        // Without a descriptor node, Parent ID stays DBNull and lparentID stays 0.
                        // The parent search then matches only a folder whose id is 0.
                        if (m_uniqueDescDictList.TryGetValue(lTest, out fqwFolder))
                        {
                            lparentID = fqwFolder.ParentID;
                            drr[iTemp]["Parent ID"] = lparentID.ToString();
                        }

                        // Every folder starts as deleted and is cleared only by the root case or a
                        // hierarchy match below.
                        drr[iTemp]["Is Deleted"] = "1";
                        // Id 290 is treated as the root: it gets a fixed name and path and is
                        // never marked deleted.
                        if (lTest == 290)
                        {
                            drr[iTemp]["3001"] = "IPMRoot";
                            drr[iTemp]["Absolute Path"] = "IPMRoot";
                            drr[iTemp]["Is Deleted"] = "0";
                        }
                        else
                        {
                            // A parent with a higher id is visited later, so its path may still be
                            // empty. This marks the repair pass as needed.
                            if (lTest < lparentID)
                            {
                                bRepeate = true;
                            }

                            // Linear search for the parent row, so the whole method is quadratic
                            // in the number of folders.
                            for (int iTemp2 = 0; iTemp2 < drr.Length; iTemp2++)
                            {
                                lNew = (long)(long.Parse((string)drr[iTemp2]["Folder ID"]));
                                if (lNew == lparentID)
                                {
                                    // The path is still built when the parent has none yet. DBNull
                                    // concatenates as an empty string, giving "\name", and the
                                    // repair pass is requested.
                                    if (drr[iTemp2]["Absolute Path"] == System.DBNull.Value || string.IsNullOrEmpty((string)drr[iTemp2]["Absolute Path"]))
                                    {
                                        bRepeate = true;
                                    }

                                    drr[iTemp]["Absolute Path"] = drr[iTemp2]["Absolute Path"] + "\\" + drr[iTemp]["3001"];
                                    break;
                                }
                            }
                            // A folder counts as present only when a hierarchy row has the
                            // folder's id in 67f2 and the parent's id in Folder ID, that is, when
                            // the parent's hierarchy table lists it. Hierarchy rows that fail to
                            // parse are skipped by the inner catch.
                            for (int iTemp3 = 0; iTemp3 < m_dTblHierarchy.Rows.Count; iTemp3++)
                            {
                                try
                                {
                                    lNew = (long)(long.Parse((string)m_dTblHierarchy.Rows[iTemp3]["67f2"]));
                                    long lHierFolderID = (long)(long.Parse((string)m_dTblHierarchy.Rows[iTemp3]["Folder ID"]));

                                    string sTest = (string)m_dTblHierarchy.Rows[iTemp3]["3001"];

                                    if (lTest == lNew && lHierFolderID == lparentID)
                                    {
                                        drr[iTemp]["Is Deleted"] = "0";
                                        break;
                                    }
                                }
                                catch (Exception e11)
                                {

                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                }

                // Repair pass in descending id order: each row's path is rebuilt from its parent's
                // current path. The loop stops before the last row, which has the smallest id.
                while (bRepeate && iRepLimit-- > 0)
                {
                    drr = m_dTblFolders.Select("", "[Folder ID] desc");

                    bRepeate = false;
                    String sTemp;
                    for (int iTemp = 0; iTemp < drr.Length - 1; iTemp++)
                    {
                        if (drr[iTemp]["Parent ID"] == System.DBNull.Value)
                            continue;
                        lparentID = (long)(long.Parse((string)drr[iTemp]["Parent ID"]));
                        for (int iTemp2 = 0; iTemp2 < drr.Length; iTemp2++)
                        {
                            lNew = (long)(long.Parse((string)drr[iTemp2]["Folder ID"]));
                            if (lNew == lparentID)
                            {
                                sTemp = drr[iTemp2]["Absolute Path"] + "\\" + drr[iTemp]["3001"];
                                // Leaves a path unchanged when it already equals parent path plus
                                // "\" plus name. Otherwise it rewrites the path and marks another
                                // pass, which the limit of one then prevents.
                                if (drr[iTemp]["Absolute Path"] != System.DBNull.Value && sTemp == (string)drr[iTemp]["Absolute Path"])
                                {
                                    break;
                                }

                                drr[iTemp]["Absolute Path"] = drr[iTemp2]["Absolute Path"] + "\\" + drr[iTemp]["3001"];
                                bRepeate = true;
                                break;
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads one folder's property block into p_dTblFolders by way of its descriptor node,
        /// creating the table if it is null. Returns true only when readFolderObject succeeds for
        /// the node or one of its child nodes. In every other case, including an id with no
        /// descriptor node, addDefaultFolderObject adds a placeholder, and fastScan counts the
        /// false result as a folder in error.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool readNormalFolderBlock(long folderID, ref DataTable p_dTblFolders)
        {
            BTreeDescLeafNode objDescLeafNode = null;
            bool blnRetValue = false;

            if (p_dTblFolders == null)
                p_dTblFolders = new DataTable();

            if (m_uniqueDescDictList.TryGetValue(folderID, out objDescLeafNode))
            {
                if (readFolderObject(ref objDescLeafNode, ref p_dTblFolders))
                    blnRetValue = true;
                else
                {
                    // Children are tried from last to first until one reads. With three children,
                    // the indices tried are 2, 1, then 0.
                    int iLeafCnt = objDescLeafNode.ChildNodes != null ? objDescLeafNode.ChildNodes.Count : 0;
                    while (!blnRetValue && iLeafCnt > 0)
                    {
                        // Copies the child's six fields into a new node, so readFolderObject works
                        // on a node without a child list and its changes do not touch the stored
                        // child.
                        BTreeDescLeafNode objTemp = new BTreeDescLeafNode();
                        objTemp.Id = ((BTreeDescLeafNode)objDescLeafNode.ChildNodes[iLeafCnt - 1]).Id;
                        objTemp.DescID = ((BTreeDescLeafNode)objDescLeafNode.ChildNodes[iLeafCnt - 1]).DescID;
                        objTemp.ListID = ((BTreeDescLeafNode)objDescLeafNode.ChildNodes[iLeafCnt - 1]).ListID;
                        objTemp.ParentID = ((BTreeDescLeafNode)objDescLeafNode.ChildNodes[iLeafCnt - 1]).ParentID;
                        objTemp.FileOffset = ((BTreeDescLeafNode)objDescLeafNode.ChildNodes[iLeafCnt - 1]).FileOffset;
                        objTemp.Unknown2 = ((BTreeDescLeafNode)objDescLeafNode.ChildNodes[iLeafCnt - 1]).Unknown2;

                        iLeafCnt--;
                        if (readFolderObject(ref objTemp, ref p_dTblFolders))
                            blnRetValue = true;
                    }
                }
            }

            if (!blnRetValue)
                addDefaultFolderObject(folderID, ref p_dTblFolders);

            return blnRetValue;
        }

        /// <summary>
        /// Adds a placeholder row for a folder whose block could not be read. A known node gets
        /// "Recovered folder N". An unknown id gets "Orphan folder N" or a fixed name for
        /// well-known ids, plus a synthesized descriptor node whose ParentID lets setFolderPath
        /// place it. The counters are shared statics that fastScan resets to 1.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void addDefaultFolderObject(long folderID, ref DataTable p_dTblFolders)
        {
            BTreeDescLeafNode objDescLeafNode = null;
            DataRow drnew = p_dTblFolders.NewRow();

            if (!p_dTblFolders.Columns.Contains("Folder ID"))
                p_dTblFolders.Columns.Add("Folder ID", typeof(System.String));

            if (p_dTblFolders.Columns.Contains("Folder ID"))
                drnew["Folder ID"] = folderID.ToString();

            if (!p_dTblFolders.Columns.Contains("3001"))
                p_dTblFolders.Columns.Add("3001", typeof(System.String));
            if (m_uniqueDescDictList.TryGetValue(folderID, out objDescLeafNode))
            {
                // A known node whose parent id lies outside this range returns before Rows.Add, so
                // the folder gets no row at all.
                if (objDescLeafNode.ParentID < 290 || objDescLeafNode.ParentID > 2097188)   // Check for exceptions 
                    return;

                if (p_dTblFolders.Columns.Contains("3001"))
                    drnew["3001"] = "Recovered folder " + m_RecoveredFolderCount++;
            }
            else
            {
                if (p_dTblFolders.Columns.Contains("3001"))
                    drnew["3001"] = "Orphan folder " + m_OrphanFolderCount++;
                // Default parent for an orphan that matches none of the cases below.
                long iParentID = 32802; // (0x8022) 32802 (naming from O2K3) OR 290 (from 98)

                if (folderID == 290)
                {
                    iParentID = 290;
                    // Undoes the increment made just above, so a fixed-name folder uses no orphan
                    // number. Example: with the counter at 1, id 8354 first takes "Orphan folder
                    // 1" and moves the counter to 2. It is then renamed "Root - Mailbox" and the
                    // counter goes back to 1.
                    m_OrphanFolderCount--;
                    if (p_dTblFolders.Columns.Contains("3001"))
                        drnew["3001"] = "IPMRoot";
                }
                else if (folderID == 8354)
                {
                    iParentID = 290;
                    m_OrphanFolderCount--;
                    if (p_dTblFolders.Columns.Contains("3001"))
                        drnew["3001"] = "Root - Mailbox";
                }
                else if (folderID == 8514)
                {
                    iParentID = 8354;
                    m_OrphanFolderCount--;
                    if (p_dTblFolders.Columns.Contains("3001"))
                        drnew["3001"] = "IPM_SUBTREE";
                }
                else if (folderID == 32802)
                {
                    // Both branches pick 8514 as the parent, and the row keeps its orphan name and
                    // number. Only when neither 8514 nor 8354 is known does the folder hang under
                    // 290 with a fixed name.
                    if (m_uniqueDescDictList.TryGetValue(8514, out objDescLeafNode))
                        iParentID = 8514;
                    else if (m_uniqueDescDictList.TryGetValue(8354, out objDescLeafNode))
                        iParentID = 8514;
                    else
                    {
                        iParentID = 290;
                        m_OrphanFolderCount--;
                        if (p_dTblFolders.Columns.Contains("3001"))
                            drnew["3001"] = "Top of Personal Folders";
                    }

                }
                else if (m_uniqueDescDictList.TryGetValue(8514, out objDescLeafNode) && objDescLeafNode.ParentID == 8354)
                    iParentID = 8514;
                else if (m_uniqueDescDictList.TryGetValue(32802, out objDescLeafNode) && objDescLeafNode.ParentID == 290)
                    iParentID = 32802;

                // Registered so later lookups (setFolderPath, Folder) find a parent id. The id is
                // known to be absent here, so Add meets no duplicate key.
                BTreeDescLeafNode objNewNode = new BTreeDescLeafNode();
                objNewNode.FileOffset = 0;
                objNewNode.Id = folderID;
                objNewNode.DescID = 0;
                objNewNode.ListID = 0;
                objNewNode.Unknown2 = 0;
                objNewNode.ParentID = iParentID;

                m_uniqueDescDictList.Add(folderID, objNewNode);
            }

            p_dTblFolders.Rows.Add(drnew);
        }

        /// <summary>
        /// Reads the contents table of node conFID into a temporary table, then appends one row per
        /// entry to p_dTblEmail holding folder fID and the entry's 67f2 value. Returns false when
        /// the node is unknown or its table cannot be read. p_dTblEmail is created if null, and its
        /// columns are added as strings.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool readContentFolderBlock(long fID, long conFID, ref DataTable p_dTblEmail)
        {
            BTreeDescLeafNode objDescLeafNode = null;
            DataTable objTemp = new DataTable();

            if (p_dTblEmail == null)
                p_dTblEmail = new DataTable();

            if (m_uniqueDescDictList.TryGetValue(conFID, out objDescLeafNode))
            {
                if (!readFolderTableContext(objDescLeafNode, ref objTemp))
                    return false;

                if (!p_dTblEmail.Columns.Contains("Folder ID"))
                    p_dTblEmail.Columns.Add("Folder ID");
                if (!p_dTblEmail.Columns.Contains("67f2"))
                    p_dTblEmail.Columns.Add("67f2");

                for (int iLoopCnt = 0; iLoopCnt < objTemp.Rows.Count; iLoopCnt++)
                {
                    DataRow drTemp = objTemp.Rows[iLoopCnt];
                    DataRow drNew = p_dTblEmail.NewRow();

                    drNew["Folder ID"] = fID.ToString();
                    if (p_dTblEmail.Columns.Contains("67f2"))
                        drNew["67f2"] = objTemp.Rows[iLoopCnt]["67f2"];

                    p_dTblEmail.Rows.Add(drNew);
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the hierarchy table of node hierFID and appends one row per entry to
        /// p_dTblHierarchy with folder fID, node hierFID and the entry's 67f2 and 3001 values.
        /// These are the rows setFolderPath matches: 67f2 against a child folder's id, Folder ID
        /// against its parent. Returns false when the node is unknown or its table cannot be read.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool readHiearachyFolderBlock(long fID, long hierFID, ref DataTable p_dTblHierarchy)
        {
            BTreeDescLeafNode objDescLeafNode = null;
            DataTable objTemp = new DataTable();

            if (p_dTblHierarchy == null)
                p_dTblHierarchy = new DataTable();

            if (m_uniqueDescDictList.TryGetValue(hierFID, out objDescLeafNode))
            {
                if (!readFolderTableContext(objDescLeafNode, ref objTemp))
                    return false;

                if (!p_dTblHierarchy.Columns.Contains("Folder ID"))
                    p_dTblHierarchy.Columns.Add("Folder ID");
                if (!p_dTblHierarchy.Columns.Contains("3001"))
                    p_dTblHierarchy.Columns.Add("3001");
                if (!p_dTblHierarchy.Columns.Contains("Hierarchy Folder ID"))
                    p_dTblHierarchy.Columns.Add("Hierarchy Folder ID");
                if (!p_dTblHierarchy.Columns.Contains("67f2"))
                    p_dTblHierarchy.Columns.Add("67f2");

                for (int iLoopCnt = 0; iLoopCnt < objTemp.Rows.Count; iLoopCnt++)
                {
                    DataRow drNew = p_dTblHierarchy.NewRow();
                    drNew["Folder ID"] = fID.ToString();
                    drNew["Hierarchy Folder ID"] = hierFID.ToString();
                    // Missing source columns leave the cell DBNull instead of throwing.
                    if (objTemp.Columns.Contains("67f2"))
                        drNew["67f2"] = objTemp.Rows[iLoopCnt]["67f2"];
                    if (objTemp.Columns.Contains("3001"))
                        drNew["3001"] = objTemp.Rows[iLoopCnt]["3001"];
                    p_dTblHierarchy.Rows.Add(drNew);
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks each index entry against the generic item with the same id. A matching offset on
        /// the item or on one of its children is accepted. An item with children and no match is
        /// recorded in m_genericConflictItemsDictList. An item without children overwrites the
        /// index entry's offset. Ids with no generic item are collected, along with their smallest
        /// and largest id. Returns true unless an exception reaches the outer catch.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool checkOffsetErrorsNSearchObjects()
        {
            long iTest = 0;
            bool blnFound = false;
            bool blnFoundChild = false;
            ulong ulBTreeMin = 0;   // Finding out damaged files
            ulong ulBTreeMax = 0;

            GenericItem objRefItem = null;
            BTreeIndexLeafNode objTemp = null;
            ArrayList alRefIDs = new ArrayList();
            ArrayList alIndexIDs = new ArrayList();
            int iCount = 0;

            try
            {
                // Iterates a snapshot of the entries, so the Remove and Add below may change the
                // dictionary.
                foreach (KeyValuePair<long, BTreeIndexLeafNode> kp in new List<KeyValuePair<long, BTreeIndexLeafNode>>(m_uniqueIndexDictList))
                {
                    iTest = kp.Key;
                    objTemp = kp.Value;
                    iCount++;
                    if (m_genericItemsDictList.ContainsKey(iTest))
                    {
                        blnFound = false; blnFoundChild = false;
                        objRefItem = (GenericItem)m_genericItemsDictList[iTest];
                        if (objTemp.Offset == objRefItem.FileOffset)
                            blnFound = true;
                        if (objRefItem.ChildNodes != null && !blnFound)
                        {
                            foreach (GenericItem objTempSub in objRefItem.ChildNodes)
                            {
                                if (objTemp.Offset == objTempSub.FileOffset)
                                {
                                    blnFoundChild = true;
                                    break;
                                }
                            }
                            if (!blnFoundChild)
                                m_genericConflictItemsDictList.Add(iTest, objRefItem);
                        }
                        // Only items without children are corrected. Items with children are at
                        // most recorded as conflicts.
                        if (!blnFound && objRefItem.ChildNodes == null)
                        {
                            objTemp.Offset = objRefItem.FileOffset;
                            // Remove plus Add replaces the entry; the loop runs over a copy of
                            // the entries, so the dictionary may change.
                            m_uniqueIndexDictList.Remove(iTest);
                            m_uniqueIndexDictList.Add(iTest, objTemp);
                        }
                    }
                    else
                    {
                        alRefIDs.Add(objTemp);
                        alIndexIDs.Add(objTemp.Id);

                        // The first missing id seeds both bounds, and later ones widen them.
                        // Example: ids 40, 12, 90 give min 40 then 12, and max 40 then 90.
                        if (alIndexIDs.Count == 1)
                        {
                            long iTemp;
                            iTemp = ((long)(objTemp.Id));
                            ulBTreeMin = (ulong)iTemp;
                            ulBTreeMax = (ulong)iTemp;
                        }

                        if (((ulong)(objTemp.Id)) < ulBTreeMin)
                            ulBTreeMin = (ulong)objTemp.Id;
                        else if (((ulong)(objTemp.Id)) > ulBTreeMax)
                            ulBTreeMax = (ulong)objTemp.Id;
                    }
                }

                // Dumps run only when the debug directory exists. Each file has its own try, so
                // one failed write neither stops the others nor changes the result.
                if (Directory.Exists(@"c:\Prinovex-Debug-Point-AddressBook"))
                {
                    try
                    {
                        FileInfo fsInfo = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Not found Indexs.csv");
                        StreamWriter swTemp = fsInfo.CreateText();
                        swTemp.WriteLine("ID,file offset,ItemType,Size,No of Childs");
                        foreach (object obj in alRefIDs)
                        {
                            BTreeIndexLeafNode objTest = (BTreeIndexLeafNode)obj;
                            swTemp.WriteLine("{0},{1},{2},{3}",
                                            objTest.Id, objTest.Offset, objTest.Size, objTest.ChildNodes != null ? objTest.ChildNodes.Count : 0);
                            if (objTest.ChildNodes != null)
                            {
                                foreach (object objSub in objTest.ChildNodes)
                                {
                                    BTreeIndexLeafNode objTempSub = (BTreeIndexLeafNode)objSub;
                                    swTemp.WriteLine("{0},{1},{2},{3}",
                                            objTest.Id, objTest.Offset, objTest.Size, objTest.ChildNodes != null ? objTest.ChildNodes.Count : 0);
                                }
                            }
                        }
                        swTemp.Close();
                        swTemp = null;
                        fsInfo = null;
                    }
                    catch (Exception) { }

                    try
                    {
                        FileInfo fsInfo = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Not found Indexs ID.csv");
                        StreamWriter swTemp1 = fsInfo.CreateText();
                        swTemp1.WriteLine("ID");
                        // ArrayList.Sort orders the boxed longs numerically, and foreach unboxes
                        // each back to long.
                        alIndexIDs.Sort();
                        foreach (long lID in alIndexIDs)
                        {
                            swTemp1.WriteLine("{0}", lID);
                        }
                        swTemp1.Close();
                        swTemp1 = null;
                        fsInfo = null;
                    }
                    catch (Exception) { }

                    try
                    {
                        FileInfo fsInfo = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\generic Conflict Items.csv");
                        StreamWriter swTemp1 = fsInfo.CreateText();
                        swTemp1.WriteLine("ID,file offset,ItemType,Size,No of Childs");
                        // Writes the conflict key on its own line, then the item, then one line
                        // per child item.
                        foreach (KeyValuePair<long, GenericItem> objConf in m_genericConflictItemsDictList)
                        {
                            swTemp1.WriteLine("{0}", objConf.Key);
                            swTemp1.WriteLine("{0},{1},{2},{3},{4}", 
                                objConf.Value.Id, objConf.Value.FileOffset, objConf.Value.itemType, 
                                objConf.Value.size, objConf.Value.ChildNodes != null ? objConf.Value.ChildNodes.Count : 0);
                            if (objConf.Value.ChildNodes != null)
                            {
                                foreach (GenericItem objTemp1 in objConf.Value.ChildNodes)
                                {
                                    swTemp1.WriteLine("{0},{1},{2},{3},{4}", 
                                    objTemp1.Id, objTemp1.FileOffset, objTemp1.itemType, 
                                    objTemp1.size, 0);
                                }
                            }
                        }
                        swTemp1.Close();
                        swTemp1 = null;
                        fsInfo = null;
                    }
                    catch (Exception) { }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Offsets already replaced before the exception stay replaced.
                m_objLogFile.Fatal("checkOffsetErrorsNSearchObjects : Exception : " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Scans the whole file in chunks of 100000 bytes, reading a little-endian UInt64 at every
        /// byte position as a candidate id no greater than p_MaxID. When the two bytes 8 before it
        /// hold a size up to 8192 equal to the index node's Size for a matching id of p_AlistObj,
        /// it records the file offset. The first hit becomes offset, later ones childOffsets.
        /// Results reach only the debug CSV, then are cleared, and the method always returns true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool findObjectsWithID(ArrayList p_AlistObj, ulong p_MinID, ulong p_MaxID)
        {
            LeafNodeDictionary<long, lostObj> m_listLostObjs = new LeafNodeDictionary<long, lostObj>();

            ushort shobjsize = 0;
            ulong ulobjID = 0;
            byte[] data = null;
            Stream objDataStrm = null;
            BinaryReader objDataReader = null;
            m_arrDescMarkLst = new System.Collections.ArrayList();
            try
            {
                m_fileStream.Position = 0;
                int i = 0;
                // m_BinaryReader reads from m_fileStream, so each read advances the position used
                // below. An empty read at end of file ends the loop.
                while (m_fileStream.Position <= m_fileSize && (data = m_BinaryReader.ReadBytes((int)100000)).Length > 0)
                {
                    try
                    {
                        objDataStrm = new MemoryStream(data);
                        objDataReader = new BinaryReader(objDataStrm);
                        i = 0;
                        // Stops 8 bytes before the chunk end so ReadUInt64 always has 8 bytes.
                        for (; i < data.Length - 7; i++)
                        {
                            objDataStrm.Position = i;
                            ulobjID = objDataReader.ReadUInt64();

                            if (ulobjID >= ulobjID && ulobjID <= p_MaxID)
                            {
                                // Requires i of at least 9, so the size read at i - 8 never starts
                                // at the chunk's first byte.
                                if (i - 8 > 0)
                                {
                                    objDataStrm.Position = i - 8;
                                    shobjsize = objDataReader.ReadUInt16();
                                    if (shobjsize >= 0 && shobjsize <= 8192)
                                    {
                                        // Searches p_AlistObj from its end and stops at the first
                                        // id that matches and is recorded.
                                        for (int iTemp = p_AlistObj.Count - 1; iTemp >= 0; iTemp--)
                                        {
                                            if ((long)ulobjID == (long)p_AlistObj[iTemp] && i - 8 > 0)
                                            {
                                                BTreeIndexLeafNode objTempNode = new BTreeIndexLeafNode();
                                                m_uniqueIndexDictList.TryGetValue((long)p_AlistObj[iTemp], out objTempNode);
                                                if (shobjsize == objTempNode.Size)
                                                {
                                                    lostObj objNewObj = new lostObj();
                                                    if (m_listLostObjs.TryGetValue((long)p_AlistObj[iTemp], out objNewObj))
                                                    {
                                                        if (objNewObj.childOffsets == null) objNewObj.childOffsets = new ArrayList();
                                                        // Position minus data.Length is the chunk's start in
                                                        // the file. Example: a chunk read from 99985 ends at
                                                        // 199985, so i = 20 gives offset 100005.
                                                        objNewObj.childOffsets.Add(m_fileStream.Position - data.Length + i);
                                                        m_listLostObjs[(long)p_AlistObj[iTemp]] = objNewObj;
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        objNewObj.offset = m_fileStream.Position - data.Length + i;
                                                        m_listLostObjs.Add((long)p_AlistObj[iTemp], objNewObj);
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Steps back 15 bytes so the next chunk overlaps this one. Within the last
                        // 15 bytes of the file it does not step back.
                        if ((m_fileSize - m_fileStream.Position) > 15)
                        {
                            m_fileStream.Position = m_fileStream.Position - 15;
                        }
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.Fatal("findObjectsWithID: Exception at file offset : " + m_fileStream.Position +
                            "file size : " + m_fileSize + "; Exception 1: " + ex.Message);
                        // After a logged exception the scan goes on only when the position is past
                        // the file size, and otherwise ends.
                        if (m_fileSize < m_fileStream.Position)
                            continue;
                        else
                            break;
                    }
                }
                m_objLogFile.Info("findObjectsWithID: File scanned successfully");
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal("findObjectsWithID: Exception scanning file; Exception 2: " + ex.Message);
            }

            if (Directory.Exists(@"c:\Prinovex-Debug-Point-AddressBook"))
            {
                try
                {
                    FileInfo fsInfo = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\findObjectsWithID.csv");
                    StreamWriter swTemp = fsInfo.CreateText();
                    swTemp.WriteLine("offset");
                    foreach (KeyValuePair<long, lostObj> objLostObj in m_listLostObjs)
                    {
                        swTemp.WriteLine("{0}", objLostObj.Value.offset);
                        if (objLostObj.Value.childOffsets != null)
                        {
                            foreach (Int64 lTemp in objLostObj.Value.childOffsets)
                            {
                                swTemp.Write("{0}", lTemp);
                            }
                        }
                    }
                    swTemp.Close();
                    swTemp = null;
                    fsInfo = null;
                }
                catch (Exception) { }
            }

            // The found offsets are discarded here. m_arrDescMarkLst was replaced by an empty list
            // at the start.
            m_listLostObjs.Clear();
            return true;
        }

        /// <summary>
        /// Writes obj as XML with XmlSerializer. FileMode.Create truncates an existing file.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void SerializeToXml<T>(T obj, string fileName)
        {
            XmlSerializer ser = new XmlSerializer(typeof(T));
            FileStream fsTemp = new FileStream(fileName, FileMode.Create);
            ser.Serialize(fsTemp, obj);
            fsTemp.Close();
        }

        /// <summary>
        /// Reads the whole file back as a T.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static T DeserializeFromXml<T>(string xmlFileName)
        {
            XmlSerializer ser = new XmlSerializer(typeof(T));
            TextReader reader = new StreamReader(xmlFileName);
            T item = (T)ser.Deserialize(reader);
            reader.Close();
            return item;
        }

        /// <summary>
        /// Writes the settings to one fixed file and reads a different fixed file back into a
        /// local. Errors are swallowed, so it always returns true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool serializeAdvanceSetting(AdvSettings tempAdvSet)
        {
            try
            {
                SerializeToXml<AdvSettings>(tempAdvSet, @"d:\list.xml");
                AdvSettings asOne = DeserializeFromXml<AdvSettings>(@"d:\list22.xml");
            }
            catch (Exception)
            { }

            return true;
        }

        /// <summary>
        /// Writes seven objects one after another into one fixed file with BinaryFormatter. Reading
        /// them back must follow the same order: email, folder and hierarchy tables, then the
        /// index, descriptor, generic item and name-to-id dictionaries. Errors are swallowed, the
        /// stream is closed in finally, and a failure part way leaves only the objects written
        /// before it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool serializeAll()
        {
            FileStream objFileStream = null;

            try
            {
                BinaryFormatter objFormatter = new BinaryFormatter();
                objFileStream = new FileStream(@"D:\abc.sor", FileMode.Create);

                objFormatter.Serialize(objFileStream, m_dTblEmail);
                objFormatter.Serialize(objFileStream, m_dTblFolders);
                objFormatter.Serialize(objFileStream, m_dTblHierarchy);
                objFormatter.Serialize(objFileStream, m_uniqueIndexDictList);
                objFormatter.Serialize(objFileStream, m_uniqueDescDictList);
                objFormatter.Serialize(objFileStream, m_genericItemsDictList);
                objFormatter.Serialize(objFileStream, m_IDToNameDictList);
            }
            catch (Exception ex)
            {
            }
            finally
            {
                if (objFileStream != null)
                    objFileStream.Close();
            }
            return true;
        }

        /// <summary>
        /// Does no reading and always returns true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool thoroughScan()
        {
            return true;
        }

        /// <summary>
        /// Ensures ids 290 and 32802 are in the folder list, and 8354 and 8514 together when either
        /// is present. fastScan then reads them, or gets placeholder rows for them, since
        /// addDefaultFolderObject uses them as parents. Example: a list {290, 8514} gains 32802 and
        /// 8354.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void addMissingRootFolder()
        {
            if (!m_allFolderIDList.Contains((long)290))
                m_allFolderIDList.Add((long)290);
            if (!m_allFolderIDList.Contains((long)32802))
                m_allFolderIDList.Add((long)32802);

            if (m_allFolderIDList.Contains((long)8354) || m_allFolderIDList.Contains((long)8514))
            {
                if (!m_allFolderIDList.Contains((long)8354))
                    m_allFolderIDList.Add((long)8354);
                if (!m_allFolderIDList.Contains((long)8514))
                    m_allFolderIDList.Add((long)8514);
            }
        }

        /// <summary>
        /// Runs folder recovery in order: root ids, folder rows, paths, Folder objects, their
        /// links, the name-to-id map and the detail print. Each check of m_StopFlag returns false
        /// at once. A failing folder is skipped without stopping the loop. The placeholder counters
        /// are reset to 1 first so names start at 1.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool fastScan()
        {
            ArrayList alTemp = (ArrayList)m_allMessageList.Clone();
            int iErrorFolder = 0, iLoopCount = 0;
            m_RecoveredFolderCount = 1;
            m_OrphanFolderCount = 1;

            if (m_allFolderIDList == null)
                return false;

            addMissingRootFolder();
            foreach (long lTemp in m_allFolderIDList)
            {
                if (m_StopFlag)
                {
                    return false;
                }

                try
                {
                    if (!readNormalFolderBlock(lTemp, ref m_dTblFolders))
                        iErrorFolder++;
                    iLoopCount++;
                }
                catch (Exception ex) { }
            }

            if (m_objItemFound != null)
                m_objItemFound(75, 0);
            // Must run after every folder row exists, since parents are found among all rows. Its
            // result is not checked.
            setFolderPath();
            if (m_objItemFound != null)
                m_objItemFound(80, 0);

            if (m_dTblFolders != null)
            {
                // One Folder per row, at the same index as its row.
                m_FolderObj = new Folder[m_dTblFolders.Rows.Count];

                for (int iTemp = 0; iTemp < m_dTblFolders.Rows.Count; iTemp++)
                {
                    if (m_StopFlag)
                    {
                        return false;
                    }

                    m_FolderObj[iTemp] = new Folder(m_dTblFolders.Rows[iTemp], this);
                    m_FolderObj[iTemp].GetSubFoldersList(ref m_dTblFolders);
                    m_FolderObj[iTemp].GetEmailList(ref m_uniqueDescDictList, m_allMessageList);
                }

                if (m_objItemFound != null)
                    m_objItemFound(85, 0);

                // Linking needs every Folder built, so it runs in a second loop after the first
                // has finished.
                for (int iTemp = 0; iTemp < m_dTblFolders.Rows.Count; iTemp++)
                {
                    m_FolderObj[iTemp].GetObjectLinks(ref m_FolderObj);
                }
            }
            if (m_objItemFound != null)
                m_objItemFound(90, 0);

            // CODE TO FIND NAME TO ID //
            if (m_StopFlag)
            {
                return false;
            }
            // Reads the name-to-id map from node 97 (NID_NAME_TO_ID_MAP) with the same
            // last-to-first fallback over child nodes as readNormalFolderBlock. The map fills
            // m_IDToNameDictList, which names the columns of named properties.
            m_bNameToIDSuccess = false;
            BTreeDescLeafNode objDescLeafNode = null;
            if (m_uniqueDescDictList.TryGetValue(97, out objDescLeafNode))
            {
                if (readNameToIDMapping(ref objDescLeafNode))
                    m_bNameToIDSuccess = true;
                else
                {
                    int iLeafCnt = objDescLeafNode.ChildNodes != null ? objDescLeafNode.ChildNodes.Count : 0;
                    while (!m_bNameToIDSuccess && iLeafCnt > 0)
                    {
                        BTreeDescLeafNode objTemp = new BTreeDescLeafNode();
                        objTemp.Id = ((BTreeDescLeafNode)objDescLeafNode.ChildNodes[iLeafCnt - 1]).Id;
                        objTemp.DescID = ((BTreeDescLeafNode)objDescLeafNode.ChildNodes[iLeafCnt - 1]).DescID;
                        objTemp.ListID = ((BTreeDescLeafNode)objDescLeafNode.ChildNodes[iLeafCnt - 1]).ListID;
                        objTemp.ParentID = ((BTreeDescLeafNode)objDescLeafNode.ChildNodes[iLeafCnt - 1]).ParentID;
                        objTemp.FileOffset = ((BTreeDescLeafNode)objDescLeafNode.ChildNodes[iLeafCnt - 1]).FileOffset;
                        objTemp.Unknown2 = ((BTreeDescLeafNode)objDescLeafNode.ChildNodes[iLeafCnt - 1]).Unknown2;

                        iLeafCnt--;
                        if (readNameToIDMapping(ref objTemp))
                            m_bNameToIDSuccess = true;
                    }

                }
            }

            // A missing map does not stop the scan. It only sets the message that RecoveryError
            // returns.
            if (!m_bNameToIDSuccess)
            {
                m_RecoveryError = "Critical data corruption encountered, recovery may not be 100%.";
            }

            PrintFolderNEmailDetails();
            if (m_objItemFound != null)
                m_objItemFound(95, 0);

            return true;
        }
    }
}
