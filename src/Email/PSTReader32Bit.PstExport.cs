/*
 * Exports recovered rows held in DataTables to Outlook formats through the Redemption RDO library.
 * Email rows are written as items in a PST store at the destination path, and contact rows are
 * saved as .vcf files built from contact items in a scratch PST under the temp folder. Both
 * exports open a session with LogonPstStore and find a top-level folder by its display name. They
 * then hand each table row to a per-item helper that creates an item, copies column values onto it
 * and saves it, reporting progress through the shared m_objExportProgress delegate. Before writing
 * emails, the PST export rebuilds m_dTblFolders by decoding each folder ID in m_allFolderIDList
 * from the source file.
 */
#region Using

using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;

#endregion Using

namespace PrinoVex.Recovery.Email
{
    #region class PSTReader32Bit

    /// <summary>
    /// Class to read Outlook(2003+) Address Book UNICODE format .pst files
    /// </summary>
    [Serializable]
    public partial class PSTReader32Bit : PSTReaderManager
    {
        #region - Fields -
       

        /// <summary>
        /// Folder IDs, read back as long values, that exportAsPST looks up in m_uniqueDescDictList
        /// to rebuild the folder table; an ID with no entry there is skipped.
        /// </summary>
        private ArrayList m_allFolderIDList;
        /// <summary>
        /// Optional progress callback that receives a percentage and the total row count; every
        /// call site checks it for null first, and it is left out of serialization.
        /// </summary>
        [NonSerialized]
        private PSTReaderManager.OnExportProgress m_objExportProgress;
 
        #endregion - Fields -
    
        #region - Methods -

        #region private bool exportAsVCard(string p_strDestPath)

        /// <summary>
        /// To export contacts(addresses) as vcf(vCard) file.
        /// </summary>
        /// <param name="p_strDestPath">Abosulute path for the vcf(vCard) file.</param>
        /// <returns>true or false</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute
        (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool exportAsVCard(string p_strDestPath, DataTable m_dTblObj)
        {
            Redemption.RDOSession objSession = null;
            Redemption.RDOPstStore objpstStore = null;
            Redemption.RDOFolder objIPMRootFolder = null;


            // iCount is both the number in each vCard file name and the numerator of the progress
            // percentage; it sits outside the try blocks so the last catch can log which contact
            // was reached.
            int iCount = 0;
            int proVal = 0;
            // A null table means there is nothing to export, so false is returned before any
            // temporary file is created.
            if (m_dTblObj == null)
            {
                return false;
            }

            string strTmpPath = System.IO.Path.GetTempPath();
            string strDate = System.DateTime.Today.ToString();
            // Each backslash, colon, slash and space in the date text becomes an underscore so the
            // text can be part of a file name; DateTime.Today carries no time of day, so every run
            // on the same day builds the same path.
            strDate = strDate.Replace("\\", "_").Replace(":", "_").Replace("/", "_").Replace(" ", "_");
            string strPstPath = strTmpPath + "PrinoVex Temp File " + strDate + ".pst";
            try
            {
                objSession = new Redemption.RDOSession();
                if (objSession == null)
                {
                    return false;
                }
                // Contact items are first created in this scratch store under the temp path; only
                // the .vcf files written from them go to p_strDestPath.
                objpstStore = objSession.LogonPstStore(strPstPath, 1, "PrinoVex AddressBook Recovery", null, null);
                if (objpstStore == null)
                {
                    return false;
                }
                // The search below for a top-level "Contacts" folder relies on the store's folder
                // tree being set up by this call.
                objpstStore.ValidateIPMTree();
                m_objLogFile.Info("exportAsVCard: PST file created successfully");
            }
            catch (Exception ex)
            {
                // A creation failure is logged and the partly created temp file is deleted, but
                // execution continues; objpstStore is then still null, so the folder search below
                // throws and the outer catch returns false.
                m_objLogFile.Fatal("exportAsVCard: Exception creating " + p_strDestPath + " PST file ; Exception 1: " + ex.Message);
                System.IO.FileInfo f = new FileInfo(strPstPath);
                if (f != null)
                {
                    f.Delete();
                }
            }


            try
            {
                // Only direct children of the IPM root are checked, and the first whose name
                // equals "Contacts" exactly (case-sensitive) is used.
                foreach (Redemption.RDOFolder folder in objpstStore.IPMRootFolder.Folders)
                {
                    if (folder.Name == "Contacts")
                    {
                        objIPMRootFolder = folder;
                        break;
                    }
                }
                if (objIPMRootFolder == null)
                {
                    return false;
                }
                iCount = 0;
                proVal = 0;
            foreach (DataRow contactObj in m_dTblObj.Rows)
            {
                // Each row has its own try, so a failing contact is logged and skipped without
                // ending the export.
                try
                    {
                        // Incremented before the call so files are numbered from 1: the first row
                        // becomes "Recovered Contact 1.vcf".
                        iCount++;
                        
                        contactToVCard(objIPMRootFolder, contactObj, p_strDestPath, iCount);                        
                        // Integer percentage. With 8 rows, after the third row 3*100/8 = 300/8 =
                        // 37. The row count cannot be zero here, because with no rows the loop
                        // body never runs.
                        proVal = iCount * 100 / m_dTblObj.Rows.Count;
                        if (m_objExportProgress != null)
                        {
                            m_objExportProgress(proVal, m_dTblObj.Rows.Count);
                        }
                        
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.Fatal("exportAsVCard: Exception adding contact No:" + iCount + "; Exception 2: " + ex.Message);
                        
                    }
                }
                objpstStore = null;
                // A final 100 is reported and true is returned even when some rows failed, because
                // per-contact failures are only logged.
                proVal = 100;
                if (m_objExportProgress != null)
                {
                    m_objExportProgress(proVal, m_dTblObj.Rows.Count);
                }
                m_objLogFile.Info("exportAsVCard: contacts eported as VCard successfully");
                return true;
                
            }
            catch (Exception ex)
            {
                // Any exception outside the per-row handler, such as a missing store, is logged
                // and ends in the false return below.
                m_objLogFile.Fatal("exportAsPST: Exception adding contact No:" + iCount + "; Exception 3: " + ex.Message);
            }
      
            return false;

        }

        #endregion private bool exportAsVCard(string p_strDestPath)

        #region private bool exportAsPST(string p_strDestPath)

        /// <summary>
        /// To export emails as pst file.
        /// </summary>
        /// <param name="p_strDestPath">Abosulute path for the pst file.</param>
        /// <returns>true or false</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute
       (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool exportAsPST(string p_strDestPath)
        {
            Redemption.RDOSession objSession = null;
            Redemption.RDOPstStore objpstStore = null;
            Redemption.RDOFolder objIPMRootFolder = null;

            
            int iCount = 0;
            int proVal = 0;
            // Unlike the vCard export, this method reads the email table from the m_dTblEmail
            // field and creates the store directly at p_strDestPath.
            if (m_dTblEmail == null)
            {
                return false;
            }
            BTreeDescLeafNode objContactDesc = null;          

            try
            {                
                // The session opened here is logged off in the finally block at the end of the
                // method, on success and on failure alike.
                objSession = new Redemption.RDOSession();
                if (objSession == null)
                {
                    return false;
                }
                objpstStore = objSession.LogonPstStore(p_strDestPath, 1, "PrinoVex AddressBook Recovery", null, null);              
               
                if (objpstStore == null)
                {
                    return false;
                }
                objpstStore.ValidateIPMTree();
                m_objLogFile.Info("exportAsPST: PST file created successfully");
            }
            catch (Exception ex)
            {
                // The failure is only logged. objpstStore stays null, so the IPMRootFolder access
                // below throws into the outer catch, which returns false.
                m_objLogFile.Fatal("exportAsPST: Exception creating " + p_strDestPath + " PST file ; Exception 1: " + ex.Message);
            }

            try
            {
                // m_dTblFolders is replaced with an empty table on every call. It then gets one
                // row for each folder ID that has a descriptor entry and decodes successfully;
                // readFolderObject adds the columns as it goes.
                m_dTblFolders = new DataTable();
                foreach (long p_id in m_allFolderIDList)
                {
                    if (m_uniqueDescDictList.TryGetValue(p_id, out objContactDesc))
                    {
                        readFolderObject(ref objContactDesc, ref m_dTblFolders);
                    }
                }

                try
                {
                    // Diagnostic dump that runs only when this directory exists. It writes the
                    // folder table as comma-separated text: a header of column names, then one
                    // line per row, with each value followed by a comma. Any error in the dump is
                    // swallowed so it cannot affect the export.
                    if (System.IO.Directory.Exists(@"c:\Prinovex-Debug-Point-AddressBook"))
                    {
                        FileInfo info = new FileInfo(@"c:\Prinovex-Debug-Point-AddressBook\Folder Details.csv");
                        StreamWriter m_objSWriter = info.CreateText();
                        foreach (DataColumn strColumn in m_dTblFolders.Columns)
                        {
                            m_objSWriter.Write("{0},", strColumn.ColumnName);
                        }
                        m_objSWriter.Write("\n");
                        foreach (DataRow item in m_dTblFolders.Rows)
                        {
                            foreach (DataColumn strColumn in m_dTblFolders.Columns)
                            {
                                m_objSWriter.Write("{0},", item[strColumn.ColumnName]);
                            }
                            m_objSWriter.Write("\n");
                        }
                        m_objSWriter.Close();
                    }
                }
                catch (Exception)
                {
                }

                // Emails go into the first top-level folder named exactly "Inbox"; if no such
                // folder exists, the method returns false before any email is added.
                foreach (Redemption.RDOFolder folder in objpstStore.IPMRootFolder.Folders)
                {
                    if (folder.Name == "Inbox")
                    {
                        objIPMRootFolder = folder;
                        break;
                    }
                }
                if (objIPMRootFolder == null)
                {
                    return false;
                }
                iCount = 0;
                proVal = 0;
                foreach (DataRow objDataRow in m_dTblEmail.Rows)
                {
                    try
                    {
                        addEmailItem(objIPMRootFolder, objDataRow);
                        // iCount grows whenever addEmailItem returns without throwing.
                        // addEmailItem catches its own exceptions, so a row it rejects with false
                        // still counts toward progress.
                        iCount++;
                        // Same integer percentage as the vCard export: with 5 rows, after the
                        // second row 200/5 gives 40.
                        proVal = iCount * 100 / m_dTblEmail.Rows.Count;
                        if (m_objExportProgress != null)
                        {
                            m_objExportProgress(proVal, m_dTblEmail.Rows.Count);
                        }
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.Fatal("exportAsPST: Exception adding contact No:" + iCount + "; Exception 2: " + ex.Message);
                    }
                }                
                // A closing 100 is always reported once the loop ends, whatever happened to
                // individual rows.
                proVal = 100;
                if (m_objExportProgress != null)
                {
                    m_objExportProgress(proVal, m_dTblEmail.Rows.Count);
                }               
                return true;
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal("exportAsPST: Exception adding contact No:" + iCount + "; Exception 3: " + ex.Message);
                return false;
            }
            finally
            {
                // The LoggedOn check avoids calling Logoff on a session whose store was never
                // opened.
                if (objSession != null && objSession.LoggedOn)
                {
                    objSession.Logoff();
                }
            }

        }

        #endregion private bool exportAsPST(string p_strDestPath)

        /// <summary>
        /// Decodes one folder descriptor from the source file into a new row of p_dTblFolders. It
        /// returns false, and adds no row, when the descriptor has no usable index entry or its
        /// block cannot be read.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute
(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool readFolderObject(ref BTreeDescLeafNode p_contactObj, ref DataTable p_dTblFolders)
        {
            MessageItem objMsgItem;
            BTreeIndexLeafNode objIndexLeafNode;
            MessageItem.listdata dictParam;

            int m = 0, i = 0, n = 0;            
            long lDescOffset = 0;
            object objValue = new object();
            // The mask 4294967294 (0xFFFFFFFE) keeps the low 32 bits and clears bit 0. For
            // example, a DescID of 0x45 gives the lookup key 0x44, and so does 0x44.
            lDescOffset = ((long)p_contactObj.DescID & 4294967294);
            objMsgItem = new MessageItem();

            // A zero key or a key that is absent from m_uniqueIndexDictList ends the method with
            // false.
            if (lDescOffset > 0 && m_uniqueIndexDictList.TryGetValue(lDescOffset, out objIndexLeafNode))
            {
                // Rejects an index entry whose block would extend past the end of the stream,
                // before any read is attempted.
                if (objIndexLeafNode.Offset + objIndexLeafNode.Size > m_fileStream.Length)
                    return false;

                // readDescBlock fills objMsgItem with the descriptor's data items, which the loop
                // below turns into columns.
                if (!readDescBlock(ref m, ref n, ref objIndexLeafNode, ref objMsgItem))
                    return false;
            }
            else
            {
                return false;
            }
            // Columns are added on first use. Because the table is shared across calls, columns
            // appear as more folders are read, and rows added earlier hold DBNull in those
            // columns.
            DataRow dRow = p_dTblFolders.NewRow();
            string strFN = "";
            strFN = "Folder ID";
            if (!p_dTblFolders.Columns.Contains(strFN))
            {
                p_dTblFolders.Columns.Add(strFN, typeof(string));
            }
            if (p_dTblFolders.Columns.Contains(strFN))
            {
                dRow[strFN] = p_contactObj.Id.ToString();
            }

            string strVal = "";
            bool bIsStr = false;
            strFN = "";
            try
            {
                for (i = 0; i < objMsgItem.DataItems.Count; i++)
                {
                    dictParam = (MessageItem.listdata)(objMsgItem.DataItems[i]);
                    strVal = "";
                    bIsStr = false;
                    // Only data items with one of these four RefType codes are read. Their value
                    // is cast to string, so a non-string value throws InvalidCastException; the
                    // empty catch below then ends the loop, and the row keeps the columns filled
                    // so far.
                    if (dictParam.RefType == 0x1E || dictParam.RefType == 0x1F || dictParam.RefType == 0x03 || dictParam.RefType == 0x0B)
                    {
                        getItemValue(ref objMsgItem, ref dictParam, ref objValue);
                        strVal = (string)objValue;
                        bIsStr = true;
                    }
                    if (bIsStr)
                    {
                        // The column name is ItemType in lowercase hex with no prefix, so ItemType
                        // 0x3001 gives "3001". A repeated ItemType overwrites the earlier value in
                        // the same row.
                        strFN = dictParam.ItemType.ToString("x");// Set Column(name) of your Datatable
                        if (!p_dTblFolders.Columns.Contains(strFN))
                        {
                            p_dTblFolders.Columns.Add(strFN, typeof(string));
                        }
                        if (p_dTblFolders.Columns.Contains(strFN))
                        {
                            dRow[strFN] = strVal;
                        }

                    }
                }
            }
            catch (Exception)
            {
            }
            // The row is added even when the loop stopped early on an exception.
            p_dTblFolders.Rows.Add(dRow);

            return true;
        }

        #region private bool contactToVCard(Redemption.RDOFolder p_objContactFolder, DataRow p_objDataRow, string p_strDestFolder, int f_iIterator)

        /// <summary>
        /// Add contact detail to the given folder and save it as a .vcf file
        /// </summary>
        /// <param name="objContactFolder"></param>
        /// <param name="objDataRow"></param>
        /// <param name="p_strDestFolder"></param>
        /// <returns>on failure returns false</returns>        
        [System.Runtime.CompilerServices.MethodImplAttribute
        (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool contactToVCard(Redemption.RDOFolder p_objContactFolder, DataRow p_objDataRow, string p_strDestFolder, int f_iIterator)
        {
            // Null or empty arguments and a negative iterator are rejected before the folder is
            // touched.
            if (p_objContactFolder == null || p_objDataRow == null || p_strDestFolder == null || p_strDestFolder == string.Empty || f_iIterator < 0)
            {
                return false;
            }
            try
            {

                Redemption.RDOContactItem objContact = null;
                // The new item uses the folder's default item type. The cast to RDOContactItem
                // throws if that type is not a contact, and the outer catch then returns false.
                objContact = (Redemption.RDOContactItem)p_objContactFolder.Items.Add(p_objContactFolder.DefaultItemType);
                // The file name joins the destination folder and the iterator with a backslash:
                // folder "Out" and iterator 3 give "Out\Recovered Contact 3.vcf".
                string p_strFileName = p_strDestFolder + "\\" + "Recovered Contact " + f_iIterator.ToString() + ".vcf";
                if (objContact == null)
                {
                    return false;
                }
                // fillContactDetails receives a fresh empty DataTable on each call, and a false
                // result skips the file write and returns false.
                if (fillContactDetails(p_objDataRow, objContact, new DataTable()))
                {
                    try
                    {
                        objContact.SaveAs(p_strFileName, 6);
                    }
                    catch (Exception ex)
                    {
                        // A SaveAs failure is only logged; the method still returns true, so it
                        // looks to the caller like a finished contact.
                        m_objLogFile.Fatal("contactToVCard 2: Exception saving vcf file; Exception: " + ex.Message);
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
                // Failures while creating or filling the item are logged and return false.
                // exportAsVCard ignores the result and moves on to the next row.
                m_objLogFile.Fatal("contactToVCard 2: Exception creating contact item; Exception: " + ex.Message);
            }
            return false;
        }

        #endregion private bool contactToVCard(Redemption.RDOFolder p_objContactFolder, DataRow p_objDataRow, string p_strDestFolder, int f_iIterator)

        #region private addEmailItem(Redemption.RDOFolder objFolder, System.Data.DataRow objDataRow)

        /// <summary>
        /// Add email detail to target .pst file and saves it
        /// </summary>
        /// <param name="objFolder"></param>
        /// <param name="objDataRow"></param>
        /// <returns>on failure returns false</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute
        (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool addEmailItem(Redemption.RDOFolder p_objEmailFolder, System.Data.DataRow p_objDataRow)
        {
            if (p_objEmailFolder == null || p_objDataRow == null)
            {
                return false;
            }
            try
            {

                Redemption.RDOMail objMail = null;
                // The item is created in the given folder with its default item type and cast to
                // RDOMail. A non-mail type throws here, and the catch below handles it.
                objMail = (Redemption.RDOMail)p_objEmailFolder.Items.Add(p_objEmailFolder.DefaultItemType);
                if (objMail == null)
                {
                    return false;
                }
                // The item is saved only when fillEmailDetails returns true, which happens for any
                // non-null row and mail once m_dTblEmail has columns.
                if (fillEmailDetails(p_objDataRow, objMail))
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
                // Every exception is caught here, so failures inside this method never reach the
                // per-row catch in exportAsPST.
                m_objLogFile.Fatal("createContactItem2: Exception creating contact item; Exception: " + ex.Message);
            }
            return false;
        }

        #endregion private addEmailItem(Redemption.RDOFolder objFolder, System.Data.DataRow objDataRow)

        #region private fillEmailDetails(System.Data.DataRow objDataRow, Redemption.RDOMail objMail)

        /// <summary>
        /// Add email details to target .pst file and does NOT save the same.
        /// </summary>
        /// <param name="objDataRow"></param>
        /// <param name="objMail"></param>
        /// <returns>on failure returns false</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute
        (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool fillEmailDetails(System.Data.DataRow p_objDataRow, Redemption.RDOMail objMail)
        {
            // Numbers the prefixed recovered-field columns in column order. The first such column
            // with a usable value becomes "Recovered Field 1", the next "Recovered Field 2", and
            // so on.
            int iRecoveredFieldCount = 1;
            string colName = string.Empty;
            if (p_objDataRow == null || objMail == null || m_dTblEmail.Columns.Count <= 0)
            {
                return false;
            }

            // Columns come from m_dTblEmail, not from the row's own table, so the row must have a
            // column with every one of these names.
            foreach (DataColumn col in m_dTblEmail.Columns)
            {
                // Each column has its own try, so a bad value is logged and the remaining columns
                // are still copied.
                try
                {
                    colName = col.ColumnName;
                    // Empty cells are skipped and leave the item's property unset.
                    // DBNull.ToString() returns an empty string, so null cells are skipped too.
                    if (p_objDataRow[colName].ToString() == null || p_objDataRow[colName].ToString() == string.Empty)
                    {
                        continue;
                    }
                    // Known column names map to RDOMail properties; any other column goes to the
                    // default branch.
                    switch (colName)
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
                            {
                                // int.Parse throws on non-numeric text, and the per-column catch
                                // logs it. Only 0, 1 and 2 are assigned; any other number leaves
                                // Importance unchanged.
                                int iVal = int.Parse(p_objDataRow["Importance Level"].ToString());
                                if (iVal == 2 || iVal == 1 || iVal == 0)
                                {
                                    objMail.Importance = iVal;
                                }
                                break;
                            }
                        case "Mileage":
                            objMail.Mileage = p_objDataRow["Mileage"].ToString();
                            break;
                        case "Reassignment Prohibited":
                            // Only the exact text "1" sets the flag to true; any other non-empty
                            // value sets it to false.
                            objMail.RecipientReassignmentProhibited = p_objDataRow["Reassignment Prohibited"].ToString() == "1" ? true : false;
                            break;
                        case "Sensitivity":
                            {
                                // As with importance, non-numeric text throws into the per-column
                                // catch, and only 0 through 3 are assigned.
                                int iVal = int.Parse(p_objDataRow["Sensitivity"].ToString());
                                if (iVal == 3 || iVal == 0 || iVal == 1 || iVal == 2)
                                {
                                    objMail.Sensitivity = iVal;
                                }
                                break;
                            }
                        case "Email Subject":
                            objMail.Subject = p_objDataRow["Email Subject"].ToString();
                            break;
                        default:
                            {
                                try
                                {
                                    try
                                    {
                                        int iVal;
                                        // A column whose name parses as an integer is skipped:
                                        // this break inside the try leaves the switch.
                                        iVal = int.Parse(colName);
                                        break;
                                    }
                                    catch (Exception)
                                    {

                                    }
                                    if (p_objDataRow[colName].ToString() == null || p_objDataRow[colName].ToString() == string.Empty)
                                    {
                                        break;
                                    }
                                    try
                                    {
                                        int iVal;
                                        // A value that parses as an integer is skipped as well, so
                                        // a custom column holding "42" is not copied to the mail.
                                        iVal = int.Parse(p_objDataRow[colName].ToString());
                                        break;
                                    }
                                    catch (Exception)
                                    {

                                    }
                                    // Columns with this prefix are stored as user properties named
                                    // "Recovered Field N". Every other column keeps its own name,
                                    // and both kinds are stored as text.
                                    if (colName.StartsWith("#PrinoVex_Recovered_Field_#"))
                                    {
                                        string strColname = "";
                                        strColname = "Recovered Field " + iRecoveredFieldCount.ToString();
                                        iRecoveredFieldCount++;

                                        Redemption.RDOUserProperty t = objMail.UserProperties.Add(strColname, Redemption.rdoUserPropertyType.olText, null, Redemption.rdoUserPropertyType.olText);
                                        t.Value = p_objDataRow[colName].ToString();
                                    }
                                    else
                                    {
                                        Redemption.RDOUserProperty t = objMail.UserProperties.Add(colName, Redemption.rdoUserPropertyType.olText, null, Redemption.rdoUserPropertyType.olText);
                                        t.Value = p_objDataRow[colName].ToString();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failure while adding a user property is logged, and the
                                    // loop goes on to the next column.
                                    m_objLogFile.Fatal("createContactItem1: Exception writing custom fields; Exception: " + ex.Message);
                                }
                                break;
                            }
                    }
                }
                catch (Exception ex)
                {
                    m_objLogFile.Fatal("createContactItem1: Exception creating contact item; Exception: " + ex.Message);
                }
            }
            // true is returned once the guard passes, whatever happened to individual columns.
            return true;
        }

        #endregion private fillEmailDetails(System.Data.DataRow objDataRow, Redemption.RDOMail objMail)

        #region private bool addContactItem(RDOFolder objFolder, DataRow objDataRow)

        /// <summary>
        /// Add contact detail to target .pst file and saves it
        /// </summary>
        /// <param name="objFolder"></param>
        /// <param name="objDataRow"></param>
        /// <returns>on failure returns false</returns>        
        [System.Runtime.CompilerServices.MethodImplAttribute
        (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool addContactItem(Redemption.RDOFolder p_objContactFolder, DataRow p_objDataRow)
        {
            // This method follows the same steps as contactToVCard, but it saves the item into its
            // folder's store instead of writing a .vcf file.
            if (p_objContactFolder == null || p_objDataRow == null)
            {
                return false;
            }
            try
            {

                Redemption.RDOContactItem objContact = null;
                objContact = (Redemption.RDOContactItem)p_objContactFolder.Items.Add(p_objContactFolder.DefaultItemType);
                if (objContact == null)
                {
                    return false;
                }
                // As in contactToVCard, fillContactDetails gets a new empty DataTable, and the
                // item is saved only when it returns true.
                if (fillContactDetails(p_objDataRow, objContact, new DataTable()))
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
                // Any exception from creating, filling or saving the item is logged, and the
                // method returns false.
                m_objLogFile.Fatal("createContactItem2: Exception creating contact item; Exception: " + ex.Message);
            }
            return false;
        }

        #endregion private bool addContactItem(RDOFolder objFolder, DataRow objDataRow)

        #endregion - Methods -
    }

    #endregion class PSTReader32Bit
}
