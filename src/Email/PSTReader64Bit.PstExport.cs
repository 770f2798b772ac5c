/*
 * Writes recovered email rows into a new or existing PST file through a Redemption RDO session,
 * and offers helpers that put recovered contacts into a store folder or out to vCard files.
 * exportAsPST drives the work: it opens the store, rebuilds the folder table by calling
 * readFolderObject for each known folder ID, locates the Inbox, then hands each row of m_dTblEmail
 * to addEmailItem, which fills a new mail through fillEmailDetails before saving it. The methods
 * share the class fields m_dTblEmail, m_dTblFolders, m_objLogFile and m_objExportProgress.
 * Failures are logged and reported as a false return rather than thrown, so callers see only
 * success or failure.
 */
using System;
using System.Data;
using System.IO;
using PrinoVex;
using Redemption;
using log4net;

namespace PrinoVex.Recovery.Email
{
    public partial class PSTReader64Bit:PSTReaderManager
    {
        /// <summary>
        /// Exports every row of m_dTblEmail as a mail item in the Inbox of the PST at p_strDestPath
        /// and reports progress as rows are processed. Returns false when there is no email table,
        /// no session or store, no Inbox, or when an exception escapes the main block. Whatever
        /// happens, the finally block logs the session off if it is logged on.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool exportAsPST(string p_strDestPath)
        {
            RDOSession objSession = null;
            RDOPstStore objPstStore = null;
            RDOFolder objInbox = null;
            int iProgress = 0;
            int iCount = 0;

            // Checked before any session is created, so a missing email table costs no COM work
            // and leaves no file behind.
            if (m_dTblEmail == null)
            {
                return false;
            }
            try
            {
                objSession = new RDOSessionClass();
                if (objSession == null)
                {
                    return false;
                }
                // Logs on to the PST at the destination path with the default store type; the
                // string argument is the display name given to the store.
                objPstStore = (RDOPstStore)objSession.LogonPstStore(p_strDestPath, (int)rdoStoreType.olStoreDefault, "PrinoVex AddressBook Recovery", null, null); 
                if (objPstStore == null)
                {
                    return false;
                }
                // Makes sure the standard folder tree exists in the store, which the Inbox search
                // further down relies on.
                objPstStore.ValidateIPMTree();
                m_objLogFile.Info("exportAsPST: PST file created successfully");
            }
            catch (Exception ex1)
            {
                // Errors while opening the store are logged here and execution moves on to the
                // second block.
                m_objLogFile.Fatal(ex1.Message);
                m_objLogFile.Fatal(ex1.StackTrace);
            }

            try
            {
                // The folder table is recreated on every export, so rows from an earlier call are
                // never carried over.
                m_dTblFolders = new DataTable();
                BTreeDescLeafNode objDescNode;
                foreach (Int64 iDescID in m_allFolderIDList)
                {
                    // Folder IDs that have no descriptor node in m_uniqueDescDictList are skipped
                    // silently, as are folders that readFolderObject fails to read.
                    if (m_uniqueDescDictList.TryGetValue(iDescID, out objDescNode))
                    {
                        readFolderObject(ref objDescNode, ref m_dTblFolders);
                    }
                }

                try
                {
                    // Only when this directory already exists is the folder table written out as
                    // comma-separated text: a header line of column names, then one line per row,
                    // each value followed by a comma. Values are written as they are, so a comma
                    // inside a value shifts the later columns.
                    if (System.IO.Directory.Exists(@"c:\Prinovex-Debug-Point-AddressBook"))
                    {
                        System.IO.FileInfo f = new System.IO.FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Folder Details.csv");
                       StreamWriter w=f.CreateText();
                        foreach (DataColumn dc in m_dTblFolders.Columns)
                        {
                            w.Write("{0},", dc.ColumnName);
                        }
                        w.Write("\n");
                        foreach (DataRow dr in m_dTblFolders.Rows)
                        {
                            foreach (DataColumn dc in m_dTblFolders.Columns)
                            {
                                w.Write("{0},", dr[dc.ColumnName]);
                            }
                            w.Write("\n");
 
                        }
                        w.Close();

                    }
                }
                catch (Exception  )
            {  }


                //Export To Pst
                foreach (RDOFolder item in objPstStore.IPMRootFolder.Folders)
                {
                    if (item.Name == "Inbox")
                    {
                        objInbox = item;
                        break;
                    }
                }
                if (objInbox == null)
                {
                    return false;
                }
                iProgress = 0;
                iCount = 0;
                // Every email row is added to the same Inbox folder; no use is made of the folder
                // table built above.
                foreach (DataRow drow in m_dTblEmail.Rows)
                {
                    try
                    {
                        // The result of addEmailItem is not checked, and addEmailItem catches its
                        // own exceptions, so a row that fails to save still advances the progress
                        // count.
                        addEmailItem(objInbox, drow);
                        iProgress++;
                        // Integer percentage of rows processed so far, e.g. the 3rd row of 8 gives
                        // 300 / 8 = 37. The multiplication happens first so the value is not
                        // truncated to zero before the division.
                        iCount = (iProgress * 100) / m_dTblEmail.Rows.Count;
                        if (m_objExportProgress != null)
                            m_objExportProgress(iCount, m_dTblEmail.Rows.Count);
                    }
                    catch (Exception ex5)
                    {
                        m_objLogFile.Fatal("exportAsPST: Exception adding contact No:" + iProgress + "; Exception 2: " + ex5.Message);
                    }
                }
                // Forces a final 100 report even when some rows failed or the table had no rows,
                // so listeners always see completion.
                iCount = 100;
                if (m_objExportProgress != null)
                    m_objExportProgress(iCount, m_dTblEmail.Rows.Count);

                return true;
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
                return false;
            }
            finally
            {
                if (objSession != null && objSession.LoggedOn)
                    objSession.Logoff();
            }
        }


        /// <summary>
        /// Reads one folder descriptor from the PST data and adds a row for it to p_dTblFolders.
        /// The row holds the node Id under "Folder ID" plus one column per readable property, named
        /// after the property's item type written in lowercase hex. Columns are created the first
        /// time any folder has them, so rows added before that column existed hold DBNull in it.
        /// Returns true once the row is added and false if the descriptor cannot be located or
        /// read.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool readFolderObject(ref BTreeDescLeafNode p_contactObj, ref DataTable p_dTblFolders)
        {
            MessageItem objMsgItem;
            BTreeIndexLeafNode objIndexNode;
            MessageItem.listdata NewItem;
            int fIndex = 0, FEntryID = 0;
            Int64 iDescID = 0;
            object objValue = new object();
            try
            {
                iDescID = p_contactObj.DescID;
                Int64 iListID = p_contactObj.ListID;
                objMsgItem = new MessageItem();
                // The index node must exist for this descriptor and its block must lie wholly
                // inside the file, e.g. a block at offset 4096 of size 512 needs a file of at
                // least 4608 bytes; otherwise nothing is read and no row is added.
                if (iDescID > 0 && m_uniqueIndexDictList.TryGetValue(iDescID, out objIndexNode) && (objIndexNode.Offset + objIndexNode.Size <= m_fileStream.Length))
                {
                    // readDescBlock fills objMsgItem with the property list that the loop below
                    // walks.
                    if (!readDescBlock(ref fIndex, ref FEntryID, ref objIndexNode, ref objMsgItem))
                    {
                        return false;
                    }
                }
                else
                    return false;

                string strValue = "";
                bool isObjValid = false;
                string strColName = "";
                DataRow dRow = p_dTblFolders.NewRow();

                strColName = "Folder ID";
                if (!p_dTblFolders.Columns.Contains(strColName))
                {
                    p_dTblFolders.Columns.Add(strColName, typeof(string));
                }
                if (p_dTblFolders.Columns.Contains(strColName))
                {
                    // The key written here is the node's Id, not the DescID used for the lookups
                    // above.
                    dRow[strColName] = p_contactObj.Id.ToString();
                }

                try
                {
                    foreach (MessageItem.listdata a in objMsgItem.DataItems)
                    {
                        NewItem = a;
                        strValue = "";
                        isObjValid = false;
                        // Only properties with these four RefType values are stored; all others
                        // are ignored.
                        if (NewItem.RefType == 30 ||
                            NewItem.RefType == 31 ||
                            NewItem.RefType == 3 ||
                            NewItem.RefType == 11)
                        {
                            getItemValue(ref objMsgItem, ref NewItem, ref objValue);
                            // The cast assumes getItemValue produced a string; if it did not, the
                            // exception is caught below, the loop stops, and the row is still
                            // added with the columns filled so far.
                            strValue = (string)objValue;
                            isObjValid = true;
                        }

                        if (isObjValid)
                        {
                            // Lowercase hex without prefix or padding, e.g. item type 0x3001
                            // becomes column "3001" and 255 becomes "ff".
                            strColName = NewItem.ItemType.ToString("x");
                            if (!p_dTblFolders.Columns.Contains(strColName))
                            {
                                p_dTblFolders.Columns.Add(strColName, typeof(string));
                            }
                            if (p_dTblFolders.Columns.Contains(strColName))
                            {
                                dRow[strColName] = strValue;
                            }
                        }
                    }
                }
                catch (Exception ex3)
                {
                    m_objLogFile.Fatal(ex3.Message);
                    m_objLogFile.Fatal(ex3.StackTrace);
                }
                // Reached even after a property-loop failure, so a partly filled row still counts
                // as success.
                p_dTblFolders.Rows.Add(dRow);
                return true;
            }
            catch (Exception ex2)
            {
                m_objLogFile.Fatal(ex2.Message);
                m_objLogFile.Fatal(ex2.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Builds a contact in p_objContactFolder from p_objDataRow and saves it as a vCard file in
        /// p_strDestFolder. The file name carries the iterator, e.g. 5 gives "Recovered Contact
        /// 5.vcf". Returns false for null or empty arguments, a negative iterator, or when the
        /// contact cannot be filled.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool contactToVCard(RDOFolder p_objContactFolder, DataRow p_objDataRow, string p_strDestFolder,int f_iIterator)
        {
            if (p_objContactFolder == null || p_objDataRow == null || 
                p_strDestFolder == null || p_strDestFolder == String.Empty || 
                f_iIterator < 0)
            {
                return false;
            }
            try
            {
                RDOContactItem objContact=null;
                objContact = (RDOContactItem)p_objContactFolder.Items.Add(p_objContactFolder.DefaultItemType);
                String strFileName=p_strDestFolder +"\\Recovered Contact "+f_iIterator.ToString()+".vcf";
                if (objContact == null)
                {
                    return false;
                }
                // The empty DataTable passed here is a fresh instance on each call.
                if (fillContactDetails(p_objDataRow, objContact , new DataTable ()))
                {
                    try
                    {
                        // A failed vCard write is only logged; the method still returns true
                        // afterwards.
                        objContact.SaveAs(strFileName, (int)rdoSaveAsType.olVCard);
                    }
                    catch (Exception exp)
                    {
                        m_objLogFile.Fatal("contactToVCard 2: Exception saving vcf file; Exception: " + exp.Message);
                    }
                }
                else
                {
                    return false;
                }               
                return true;
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Adds one mail item of the folder's default type to p_objEmailFolder, fills it from
        /// p_objDataRow and saves it. Returns false on null arguments, when no item is created,
        /// when filling fails, or on any exception, which is logged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool addEmailItem(RDOFolder p_objEmailFolder, DataRow p_objDataRow)
        {
            if (p_objEmailFolder == null || p_objDataRow == null)
            {
                return false;
            }
            try
            {
                RDOMail objMail = null ;
                objMail = (RDOMail )p_objEmailFolder.Items.Add(p_objEmailFolder.DefaultItemType);
                if (objMail == null)
                {
                    return false;
                }
                if (fillEmailDetails(p_objDataRow, objMail  ))
                {
                    objMail.Save();
                }
                else
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
                return false;
            }
        }


        /// <summary>
        /// Copies each non-empty cell of the row into the mail, looking at the columns of
        /// m_dTblEmail, not those of the row's own table. Known column names map to fixed mail
        /// properties. Other columns become text user properties, but only when neither the column
        /// name nor the value parses as an integer. A bad value in one column is logged and the
        /// remaining columns are still processed, so the method returns true once its preconditions
        /// pass.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool fillEmailDetails(DataRow p_objDataRow, RDOMail objMail)
        {
            // Numbers the user properties made from prefixed columns, starting at 1 for each mail,
            // e.g. the second such column becomes "Recovered Field 2".
            int cFlag = 1;
            string strColName = string.Empty;
            string strClmName = string.Empty;
            if (p_objDataRow == null || objMail == null || m_dTblEmail.Columns.Count <= 0)
            {
                return false;
            }
            int iImportance, iSensitivity;
            string strClmNameNew;
            RDOUserProperty objUsrPro,objU;
            foreach (DataColumn dc in m_dTblEmail.Columns)
            {
                try
                {
                    strColName = dc.ColumnName;
                    // Empty cells, including DBNull which converts to an empty string, are skipped
                    // without touching the mail.
                    if (p_objDataRow[strColName].ToString() == null || p_objDataRow[strColName].ToString() == string.Empty)
                        continue;

                    switch (strColName)
                    {
                        case "Billing Information":
                            objMail.BillingInformation = p_objDataRow["Billing Information"].ToString();
                            break;
                        case "Plain Text Email Body":
                            objMail.Body = p_objDataRow["Plain Text Email Body"].ToString();
                            break;
                        case "Conversation Index":
                            objMail.ConversationIndex = p_objDataRow["Conversation Index"].ToString();
                            break;
                        case "Conversation Topic":
                            objMail.ConversationTopic = p_objDataRow["Conversation Topic"].ToString();
                            break;
                        case "FollowUp":
                            objMail.FlagRequest = p_objDataRow["FollowUp"].ToString();
                            break;
                        case "Importance Level":
                            // A value that is not an integer makes int.Parse throw; the outer
                            // catch logs it and the loop moves on. Only 0, 1 and 2 are applied;
                            // other numbers leave importance unchanged.
                            iImportance = int.Parse(p_objDataRow["Importance Level"].ToString());
                            if (iImportance == 2 || iImportance == 1 || iImportance == 0)
                                objMail.Importance = iImportance;
                            break;
                        case "Mileage":
                            objMail.Mileage = p_objDataRow["Mileage"].ToString();
                            break;
                        case "Reassignment Prohibited":
                            // Only the exact text "1" sets the flag to true; any other non-empty
                            // value sets it to false.
                            objMail.RecipientReassignmentProhibited = (p_objDataRow["Reassignment Prohibited"].ToString() == "1") ? true : false;
                            break;
                        case "Sensitivity":
                            iSensitivity = int.Parse(p_objDataRow["Sensitivity"].ToString());

                            // Only 0 to 3 are applied; other numbers leave sensitivity unchanged.
                            if (iSensitivity == 3 || iSensitivity == 0 || iSensitivity == 1 || iSensitivity == 2)
                                objMail.Sensitivity = iSensitivity;
                            break;
                        case "Email Subject":
                            objMail.Subject = p_objDataRow["Email Subject"].ToString();
                            break;
                        default:
                            try
                            {
                                try
                                {
                                    // Columns whose name is an integer are skipped; this break
                                    // leaves the switch.
                                    int iNumber = int.Parse(strColName);
                                    break;
                                }
                                catch (Exception exp)
                                { }

                                if (p_objDataRow[strColName].ToString() == null || p_objDataRow[strColName].ToString() == string.Empty)
                                {
                                    break;
                                }
                                try
                                {
                                    // Values that parse as integers are dropped, e.g. a column
                                    // "Room" holding "12" is skipped, while "A12" reaches the
                                    // catch and becomes a user property.
                                    int iNumber = int.Parse(p_objDataRow[strColName].ToString());

                                }
                                catch (Exception exp)
                                {
                                    //Add to custom fields...
                                    if (strColName.StartsWith("#PrinoVex_Recovered_Field_#"))
                                    {
                                        strClmName = "";
                                        strClmName = "Recovered Field " + cFlag.ToString();
                                      
                                        cFlag++;
                                        objU = objMail.UserProperties.Add(strClmName, rdoUserPropertyType.olText, null, rdoUserPropertyType.olText);
                                        objU.Value = p_objDataRow[strColName].ToString();
                                    }
                                    else
                                    {
                                       objUsrPro = objMail.UserProperties.Add(strColName, rdoUserPropertyType.olText, null, rdoUserPropertyType.olText);
                                        objUsrPro.Value = p_objDataRow[strColName].ToString();
                                    }

                                    break;
                                }



                            }
                            catch (Exception ex4)
                            {
                                // Failures while adding a user property are logged with this fixed
                                // text and the next column is processed.
                                m_objLogFile.Fatal("createContactItem1: Exception writing custom fields; Exception: " + ex4.Message);
                            }
                            break;
                    }
                }
                catch (Exception ex3)
                {
                    m_objLogFile.Fatal(ex3.Message);
                    m_objLogFile.Fatal(ex3.StackTrace);
                }
            }
            return true;

        }



        /// <summary>
        /// Adds one contact item of the folder's default type to p_objContactFolder, fills it from
        /// p_objDataRow and saves it in the store. It follows the same steps as contactToVCard, but
        /// saves into the folder rather than to a file, and returns false on null input, a missing
        /// item, a failed fill or any exception, which is logged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool addContactItem(RDOFolder p_objContactFolder, DataRow p_objDataRow)
        {
            if (p_objContactFolder == null || p_objDataRow == null)
            {
                return false;
            }
            try
            {
                RDOContactItem objContact = null;
                objContact = (RDOContactItem) p_objContactFolder.Items.Add(p_objContactFolder.DefaultItemType);
                if (objContact == null)
                {
                    return false;
                }
                if (fillContactDetails(p_objDataRow, objContact,new DataTable()))
                {
                    objContact.Save();
                }
                else
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
                return false;
            }
        }
    }
}
