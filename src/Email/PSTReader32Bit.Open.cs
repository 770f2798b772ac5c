using System;
using System.Data;
using System.Text;
using System.Collections;
using System.IO;
using System.Threading;
namespace PrinoVex.Recovery.Email
{
    /// <summary>
    ///  A managed component to process a PST file.
    /// </summary>
    public partial class PSTReader32Bit : PSTReaderManager
    {
        #region Constructors

        /// <summary>
        ///  Creates the component in its initial state.
        /// </summary>
        public PSTReader32Bit()
        {
            log4net.Config.XmlConfigurator.Configure();
            // Close puts every member list and table in its empty state, so the component is
            // usable before any file is opened.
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
        ///  Creates the component and opens the given file with a fast scan.
        /// </summary>
        /// <param name="strFileName">
        ///  Absolute file name with path.
        /// </param>
        public PSTReader32Bit(string strFileName)
        {
            log4net.Config.XmlConfigurator.Configure();
            Close();
            // The single-argument constructor always uses the fast scan and does not recover
            // deleted items.
            Open(strFileName, false, false);
        }

        #endregion

        #region Internal Functions

        /// <summary>
        ///  It opens the file stream to the file on the disk and populates member variables for the component. 
        ///  Including creating file streams and readers. While there are steps in pre processing after this step. It is required to call this function first before 
        ///  any of the public methods of the component API are accessed, but not necessary that it have to called before them.
        /// </summary>
        /// <param name="strFileName">
        ///  Absolute file name with path.
        /// </param>
        /// <returns>
        ///  This function returns boolean value which specifies whether file opened successfully or not.
        /// </returns>
        private bool openFile(string strFileName)
        {
            try
            {
                #region Step1 : Parameter Validations checking

                // 1.1 Check for input vaildations
                if (strFileName == null || strFileName.Length == 0)
                {
                    m_objLogFile.Fatal("Error Open file : " + strFileName);
                    return false;
                }

                // 1.2 Close the file first if it is currently open
                if (!Close())
                {
                    m_objLogFile.Fatal("Error Closing file : " + strFileName);
                    return false;
                }
                
                #endregion

                #region Step2 : Open File

                // 2.1 Store absolute file path in component member file name variable
                m_StrFileName = strFileName;

                // 2.2 Instanciate the global file stream.
                m_fileStream = new FileStream(strFileName, FileMode.Open, FileAccess.Read, FileShare.Read);

                // 2.3 Instanciate the global binary reader
                m_BinaryReader = new BinaryReader(m_fileStream);

                // 2.4 Get the file size
                m_fileSize = m_fileStream.Length;

                // Success means only that the stream opened; marker scanning and validation happen
                // later in Open.
                m_objLogFile.Info("Open: File " + strFileName + " opened successfully");

                // 2.5 Assuming we reach here, transaction has occured successfully
                return true;

                #endregion

            }
            catch (FileNotFoundException ex)
            {
                m_RecoveryError = ex.Message;
                m_objLogFile.Fatal("Open: Exception Opening file : " + strFileName + "Exception : " + ex.Message);

                // Store absolute file path in component member file name variable as null
                m_StrFileName = string.Empty;

                // Instanciate the global file stream variable as null
                m_fileStream = null;

                // Instanciate the global binary reader variable as null
                m_BinaryReader = null;

                // Assign the global file size variable as null
                m_fileSize = 0;

                return false;
            }
            catch (FieldAccessException ex)
            {
                m_RecoveryError = ex.Message;
                m_objLogFile.Fatal("Open: Exception Opening file : " + strFileName + "Exception : " + ex.Message);

                // Store absolute file path in component member file name variable as null
                m_StrFileName = string.Empty;

                // Instanciate the global file stream variable as null
                m_fileStream = null;

                // Instanciate the global binary reader variable as null
                m_BinaryReader = null;

                // Assign the global file size variable as null
                m_fileSize = 0;

                return false;
            }
            catch (FileLoadException ex)
            {
                m_RecoveryError = ex.Message;
                m_objLogFile.Fatal("Open: Exception Opening file : " + strFileName + "Exception : " + ex.Message);

                // Store absolute file path in component member file name variable as null
                m_StrFileName = string.Empty;

                // Instanciate the global file stream variable as null
                m_fileStream = null;

                // Instanciate the global binary reader variable as null
                m_BinaryReader = null;

                // Assign the global file size variable as null
                m_fileSize = 0;

                return false;
            }
            catch (Exception ex)
            {
                m_RecoveryError = ex.Message;
                m_objLogFile.Fatal("Open: Exception Opening file : " + strFileName + "Exception : " + ex.Message);

                // Store absolute file path in component member file name variable as null
                m_StrFileName = string.Empty;

                // Instanciate the global file stream variable as null
                m_fileStream = null;

                // Instanciate the global binary reader variable as null
                m_BinaryReader = null;

                // Assign the global file size variable as null
                m_fileSize = 0;

                return false;
            }
        }

        #endregion

        #region Public Functions
        /// <summary>
        ///  To Validate ".pst" page for 32Bit
        /// </summary>
        /// <returns>
        ///  This function returns the boolean value based on success.
        /// </returns>
        private bool validatePageTrailer32Bit(BTreeIndexLeafNode nodeToValidate)
        {
            bool bRetVal = false;
            long lSize_of_ByteIndex = 12;
            long lSizeOf_Block = 64;
            try
            {
                /*
                * compute the exact size of the data stored in the file...
                * it is the size of the contents of the block plus the size of the page trailer.
                * 
                * Page Trailer (2 bytes for Size) + (2 byte for Signature) + (4 byte for ID) + (4 byte for Checksum) = 12 bytes
                */
                /*
                * The size requirement is not byte specific. rather the data needs to be addressable on a 64 byte boundary.
                * This just means that the size of the node to be verified needs to be large enough to encompass any remainder of the modulus divide operation by 64 bytes.
                */

                long lSizeComputed = nodeToValidate.Size + lSize_of_ByteIndex;
                long lBlockSize = 0;
                // Blocks are placed on 64-byte boundaries, so the stored block length is the
                // content size plus the 12-byte trailer, rounded up to a multiple of 64. Anything
                // under 64 becomes one 64-byte block.
                if (lSizeComputed < lSizeOf_Block)
                {
                    lBlockSize = lSizeOf_Block;
                }
                else
                {
                    long modDivResult = lSizeComputed % lSizeOf_Block;
                    if (0 == modDivResult)
                    {
                        lBlockSize = lSizeComputed;
                    }
                    else
                    {
                        // Round up to the next boundary. For example, size 100 plus 12 gives 112,
                        // and 112 % 64 = 48, so the block is 112 - 48 + 64 = 128 bytes.
                        lBlockSize = lSizeComputed - modDivResult + lSizeOf_Block;
                    }
                }

                // Checking if the required size for reading is not more than file size
                if ((nodeToValidate.Offset + lBlockSize) > m_fileSize)
                {
                    bRetVal = false;
                    return bRetVal;
                }

                // The shared stream position is saved here and restored after the read, so callers
                // using m_fileStream keep their place.
                long lCurrentPosition = m_fileStream.Position;

                // Page Trailer
                m_fileStream.Position = nodeToValidate.Offset + lBlockSize - lSize_of_ByteIndex;

                // 2 bytes for Size
                Int16 Result16 = m_BinaryReader.ReadInt16();

                // 2 bytes for Signature
                m_fileStream.Position += 2;

                // Reading ID that is unsiged 32 bit integer
                long Result32 = (Int32)m_BinaryReader.ReadInt32() & 0xFFFFFFFFL;

                // Again make the file pointer displaced to the current position 
                m_fileStream.Position = lCurrentPosition;

                // Comparing Size of Data and ID of Node
                if ((Result16 != nodeToValidate.Size) || (Result32 != nodeToValidate.Id))
                {
                    bRetVal = false;
                }
                else if ((Result16 == nodeToValidate.Size) && (Result32 == nodeToValidate.Id))
                {
                    bRetVal = true;
                }
            }
            catch (Exception ex)
            {
                
                m_objLogFile.Fatal(ex.Message);
               m_objLogFile.Fatal(ex.StackTrace);
                return false;
            }
            return bRetVal;
        }

        /// <summary>
        ///  This function shall be used to call fast/indepth scan algorithm for recovery on a opened file. 
        ///  This Method must be called after a call to Open() has been made to the same instance of this component.
        /// </summary>
        /// <param name="strFileName">
        ///  Absolute Path of File
        /// </param>
        /// <param name="bThoroughScan">
        ///  Thorough Scan option if true will make Fast recovery else deep recovery
        /// </param>
        /// <param name="bRecoverDeletedItems">
        ///  Boolean to Tell to recover deleted items also or not.
        /// </param>
        /// <returns>
        ///  This function returns boolean based on success of the operation.
        /// </returns>
        public override bool Open(string strFileName, bool bThoroughScan, bool bRecoverDeletedItems)
        {
            // Initialize return Value of the function
            bool bRetVal = true;

            try
            {
                #region Step1 : Open File

                // 1.1. Try to open the file
                if (!openFile(strFileName))
                {
                    bRetVal = false;
                }

                #endregion

                #region Step2 : usingThreadsFindObjectMarker

                // 2.1. Read the file to detect the valid markers
                // and store these marker positions seperately.
                if (bRetVal == true)
                {
                    // The marker lists filled here are what the validation step and
                    // checkDataPresent rely on, so this step must run before them.
                    if (!usingThreadsFindObjectMarker())
                    {
                        bRetVal = false;
                    }
                }

                // For Stopping the process at this step
                if (m_StopFlag == true)
                {
                    // Return the return value as false for indicating failure
                    return false;
                }
                #endregion

                #region Step3 : printBeforeMarkerDetails

                // This runs even when an earlier step failed, so it must cope with empty marker
                // lists.
                printBeforeMarkerDetails();

                #endregion

                #region Step4 : usingThreadValidateObjectMarker32Bit

                // 3.1. This routine computes an array of verified markers.
                if (bRetVal == true)
                {
                    if (!usingThreadValidateObjectMarker32Bit())
                    {
                        bRetVal = false;
                    }
                }
                // Progress is reported as 70% after validation, whether or not validation
                // succeeded.
                if (m_objItemFound != null)
                {
                    m_objItemFound(70, 0);
                }

                // For Stopping the process at this step
                if (m_StopFlag == true)
                {
                    // Return the return value as false for indicating failure
                    return false;
                }
                #endregion

                #region Step6 : printVerifiedMarkerDetails

                // For printing the information of verified marker information in log-file
                printVerifiedMarkerDetails();
                #endregion

                #region Step7 : printNodeDetails

                // For printing the information of all the nodes in user defined format
                printNodeDetails();

                #endregion

                #region Step8 : thoroughScan or fastScan

                // The scan mode and the deleted-items flag are stored before scanning because the
                // scan routines read them from members.
                m_bThoroughScan = bThoroughScan;
                m_bRecoverDeletedItems = bRecoverDeletedItems;

                if (bRetVal == true)
                {
                    // Without folder IDs, descriptor nodes and index nodes there is nothing to
                    // rebuild, so both scans are skipped and m_RecoveryError explains why.
                    if (!checkDataPresent())
                    {
                        bRetVal = false;
                    }
                }

                if (bThoroughScan == true)
                {
                    // Recover emails of *.pst file

                    if (bRetVal == true)
                    {
                        if (!thoroughScan())
                        {
                            bRetVal = false;
                        }
                    }
                }
                else if (bThoroughScan == false)
                {
                    // Recover emails of *.pst file

                    if (bRetVal == true)
                    {
                        if (!fastScan())
                        {
                            bRetVal = false;
                        }
                    }
                }
                #endregion

                // Done processing. Return.
                if (bRetVal == true)
                {
                    if (m_objItemFound != null)
                    {
                        // Invoke 100% completion event.
                        m_objItemFound(100, 0);
                    }
                }
                m_objLogFile.Info("Read : file " + strFileName + "read successfully");
                return bRetVal;
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal("Read : Exception reading file : " + strFileName + "; Exception : " + ex.Message);
                return false;
            }
        }
        
        /// <summary>
        /// Function to check the data present after Fast or Deep scanning
        /// <list>
        /// <item>Folder ID</item>
        /// <item>Descriptor and Index nodes</item>
        /// </list>
        /// </summary>
        /// <returns>
        ///  This function returns true if the required data is present.
        /// </returns>
        private bool checkDataPresent()
        {
            bool bRetVal = true;

            // A null or empty value in any one of the three collections is enough to fail.
            if (m_allFolderIDList == null || m_allFolderIDList.Count == 0 || m_uniqueDescDictList == null || m_uniqueDescDictList.Count == 0 || m_uniqueIndexDictList == null || m_uniqueIndexDictList.Count == 0)
            {
                bRetVal = false;
                m_RecoveryError = "File is highly corrupted, Please contact online customer support for assistance.";
            }
            return bRetVal;
        }

        /// <summary>
        ///  Using threads to find the signature of a pst file in its different version. 
        /// </summary>
        /// <returns>
        ///  This function returns boolean value based on success.
        /// </returns>
        private bool usingThreadsFindObjectMarker()
        {
            try
            {
                m_arrDescMarkLst = new ArrayList();
                m_arrIndexMarkLst = new ArrayList();
                m_iThreadProgressBar = 0;
                m_iThreadBytesRead = 0;

                // Decide how many threads should be fired to find the markers in the file.
                m_iNoOfThreads = 3;
                FileStream[] arrfileStream = new FileStream[m_iNoOfThreads];
                ManualResetEvent[] doneEvents = new ManualResetEvent[m_iNoOfThreads];
                ManualResetEvent[] progressEvents = new ManualResetEvent[m_iNoOfThreads];
                // This caps the process-wide thread pool, not just these workers, so other pool
                // work in the process is limited to 3 threads as well.
                ThreadPool.SetMaxThreads(m_iNoOfThreads, m_iNoOfThreads);

                // Calculate the number of blocks in file 
                long lNumberOfBlocks = m_fileSize / 512;

                // Calculate the number of blocks to be read by each thread
                long lBlocksPerThread = (long)(lNumberOfBlocks / m_iNoOfThreads);

                // Calculate size of chunk to be read by each thread in terms of number of bytes/characters.
                long lNoOfCharsForEachThread = lBlocksPerThread * 512;

                // Set parameter values for each thread
                for (int i = 0; i < m_iNoOfThreads; i++)
                {
                    try
                    {
                        threadParam thdParam = new threadParam();

                        // Instantiate the file stream object for each thread
                        arrfileStream[i] = new FileStream(m_StrFileName, FileMode.Open, FileAccess.Read, FileShare.Read);

                        // Instantiate the ManualResetEvent 
                        doneEvents[i] = new ManualResetEvent(false);
                        progressEvents[i] = new ManualResetEvent(false);
                        thdParam.fstream = arrfileStream[i];
                        thdParam.doneEvent = doneEvents[i];
                        thdParam.progressEvent = progressEvents[i];
                        // The last thread also takes the remainder, through m_fileSize. For
                        // example, with 10,000 bytes there are 19 blocks and 6 per thread, giving
                        // ranges 0-3072, 3072-6144 and 6144-10000. Files under 1,536 bytes give
                        // the first two threads empty ranges, and the last thread scans
                        // everything.
                        if (i == m_iNoOfThreads - 1)
                        {
                            thdParam.startPos = i * lNoOfCharsForEachThread;
                            thdParam.endPos = m_fileSize;
                        }
                        else
                        {
                            thdParam.startPos = i * lNoOfCharsForEachThread;
                            thdParam.endPos = (i + 1) * lNoOfCharsForEachThread;
                        }
                        ThreadPool.QueueUserWorkItem(findObjectsMarkerThread, thdParam);
                    }
                    catch (Exception)
                    {
                        // If queuing fails, the event is signalled here so that WaitAll below does
                        // not block forever on a worker that never started.
                        doneEvents[i].Set();
                    }
                }
                // Wait for all the threads to be completed
                WaitHandle.WaitAll(doneEvents);
                // Progress is reported as 50% once all marker scans are done.
                lock (this)
                {
                    if (m_objItemFound != null)
                    {
                        m_objItemFound(50, 0);
                    }
                }
                // Close all the file streams
                for (int i = 0; i < m_iNoOfThreads; i++)
                {
                    try
                    {
                        if (arrfileStream[i] != null)
                        {
                            arrfileStream[i].Close();
                        }
                    }
                    catch (Exception) { }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region Folder & Email Functions

        /// <summary>
        ///  it returns a Folder array containing all folder present in the pst file
        /// </summary>
        /// <returns>
        ///  This function returns an array of Folders.
        /// </returns>
        public Folder[] GetAllFolders()
        {
            // This returns the internal array itself, so changes made by the caller affect the
            // component. It is null before a scan or after Close.
            Folder[] arrFolderObj = null;
            if (m_FolderObj != null)
            {
                arrFolderObj = m_FolderObj;
            }
            return arrFolderObj;
        }

        /// <summary>
        /// It returns a Folder Class on the basis of Folder ID.
        /// </summary>
        /// <param name="p_FolderObj">
        ///  Output parameter used to return the Folder class on the basis of folder id.
        /// </param>
        /// <param name="p_strFolderID">
        ///  Input parameter used to identify here the matching Folder Class.
        /// </param>
        /// <returns>
        ///  This function returns the success of the function.
        /// </returns>
        public override bool GetFolderObject(out Folder p_FolderObj, string p_strFolderID)
        {
            p_FolderObj = null;
            if (m_dTblFolders != null && m_dTblFolders.Rows.Count > 0)
            {
                for (int i = 0; i < m_dTblFolders.Rows.Count; i++)
                {
                    // Folder IDs are compared as exact, case-sensitive strings; rows with a null
                    // ID are skipped. The first match wins.
                    if ((m_dTblFolders.Rows[i]["Folder ID"] != DBNull.Value) && (string)m_dTblFolders.Rows[i]["Folder ID"] == p_strFolderID)
                    {
                        p_FolderObj = m_FolderObj[i];
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        ///  This function returns the folder class based on the complete folder path of a folder.
        /// </summary>
        /// <param name="p_FolderObj">
        ///  Output parameter used to return the matching folder object.
        /// </param>
        /// <param name="p_strFolderPath">
        ///  Input parameter to filter on the matching folder path.
        /// </param>
        /// <returns>
        ///  This fucntion returns the boolean value based on the success of function.
        /// </returns>
        public bool GetFolderByFolderPath(out Folder p_FolderObj, string p_strFolderPath)
        {
            p_FolderObj = null;
            if (m_dTblFolders != null && m_dTblFolders.Rows.Count > 0)
            {
                for (int i = 0; i < m_dTblFolders.Rows.Count; i++)
                {
                    // Paths must match exactly, including case and separators; the first matching
                    // row wins.
                    if ((m_dTblFolders.Rows[i]["Absolute Path"] != DBNull.Value) && (string)m_dTblFolders.Rows[i]["Absolute Path"] == p_strFolderPath)
                    {
                        p_FolderObj = m_FolderObj[i];
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        ///  It Exports PST file to a different location in CSV format.
        /// </summary>
        /// <param name="iChoice">
        ///  Input parameter as to identify the mode of export required .eg. pst/csv
        ///  <list type="number">
        ///   <listheader>
        ///    <description>
        ///     Mode of Export
        ///    </description>
        ///   </listheader>
        ///   <item>
        ///    <description>
        ///     Pst Mode
        ///    </description>
        ///   </item>
        ///   <item>
        ///    <description>
        ///     Csv Mode
        ///    </description>
        ///   </item>
        ///   <item>
        ///    <description>
        ///     VCard Mode
        ///    </description>
        ///   </item>
        ///  </list>
        /// </param>
        /// <param name="strDestPath">
        ///  Path to export the pst file
        /// </param>
        /// <returns>
        ///  This fucntion returns the boolean value based on the success.
        /// </returns>
        public bool Export(int iChoice, string strDestPath)
        {
            try
            {
                switch (iChoice)
                {
                    case 1:
                        {
                            bool result = exportAsPST(strDestPath);
                            m_objLogFile.Info("export : file " + strDestPath + "export successfully as " + (1 == iChoice ? "PST" : "CSV"));
                            return result;
                        }

                    case 2:
                        {
                            bool result = exportAsCSV(strDestPath);
                            m_objLogFile.Info("export : file " + strDestPath + "export successfully as " + (1 == iChoice ? "PST" : "CSV"));
                            return result;
                        }
                    case 3:
                        {
                            bool result = exportAsVCard(strDestPath, new DataTable());
                            m_objLogFile.Info("export : file " + strDestPath + "export successfully as " + (1 == iChoice ? "PST" : "CSV"));
                            return result;
                        }
                    default:
                        {
                            return false;
                        }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal("export : Exception exporting file : " + strDestPath + " as " + (1 == iChoice ? "PST" : "CSV") + "; Exception : " + ex.Message);
                return false;
            }
        }

        /// <summary>
        ///  Escapes a value so that it can be used as literal text inside a LIKE clause of a row filter.
        /// </summary>
        /// <param name="strValue">
        ///  Value to escape.
        /// </param>
        /// <returns>
        ///  This function returns the escaped value.
        /// </returns>
        private static string escapeFilterValue(string strValue)
        {
            StringBuilder sbValue = new StringBuilder();
            foreach (char chr in strValue)
            {
                switch (chr)
                {
                    // A single quote ends a LIKE literal, so it is doubled.
                    case '\'':
                        sbValue.Append("''");
                        break;
                    // The wildcard characters and the bracket itself are wrapped in brackets, so
                    // that they match literally. For example, "50%" becomes "50[%]".
                    case '*':
                    case '%':
                    case '[':
                    case ']':
                        sbValue.Append('[').Append(chr).Append(']');
                        break;
                    default:
                        sbValue.Append(chr);
                        break;
                }
            }
            return sbValue.ToString();
        }

        /// <summary>
        /// Function To Return Contacts From the given Contacts Table
        /// </summary>
        /// <param name="p_strFirstNameFilter">
        ///  Starting characters of the first name to search for.
        /// </param>
        /// <param name="p_strAllFieldFilter">
        ///  Text to search for in all contact fields.
        /// </param>
        /// <param name="m_dTblObj">
        ///  Table of contacts to search.
        /// </param>
        /// <returns>
        ///  This function returns the table of matching contacts.
        /// </returns>
        public DataTable GetContacts(string p_strFirstNameFilter, string p_strAllFieldFilter, DataTable m_dTblObj)
        {
            string strFilter = string.Empty;
            DataTable m_dtblObj = new DataTable();
            //Creating Filters A/C to Search string at First Name Box
            if (p_strFirstNameFilter == null || p_strFirstNameFilter == string.Empty)
            {
                //For BC Tab
                if (p_strAllFieldFilter != null && p_strAllFieldFilter != string.Empty && p_strAllFieldFilter != "#ALL#")
                {
                    p_strAllFieldFilter = escapeFilterValue(p_strAllFieldFilter);
                    strFilter = "[First Name] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Title] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[First Name] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Nickname] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Job Title] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Profession] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Company Name] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Department] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Manager Name] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Assistant Name] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Business Postal Code] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Home Postal Code] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Other Postal Code] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Business Telephone] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Business Phone2] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Assistant Phone] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Company Main Phone] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Home Telephone] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Home Phone2] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Mobile Phone] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Car Phone] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Radio Phone] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Pager Phone] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Callback Telephone] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Telex Number] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[TTY/TDD Phone] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[ISDN Number] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Other Phone] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Primary Telephone] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Business Fax] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Home Fax] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Email Address 1 Address] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Ftp Site] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Business Home Page] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Personal Home Page] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Folder Name] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Sender Structure Name] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Sender Access Method] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Sender Address] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Second Sender Structure Name] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Second Sender Access Method] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Second Sender Address] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Creation Date] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Modification Date] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Contact Account Name] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Anniversary] LIKE '%" + p_strAllFieldFilter + "%' OR ";
                    strFilter = strFilter + "[Birthday] LIKE '%" + p_strAllFieldFilter + "%'";
                }
                //else if blank do nothing
            }
            else if (p_strFirstNameFilter != null && p_strFirstNameFilter != string.Empty)
            {
                //For FN Tab
                if (p_strAllFieldFilter == null || p_strAllFieldFilter == string.Empty)
                {
                    if (p_strFirstNameFilter != "#ALL#")
                    {
                        // Each character is a separate first-letter choice. For example, "ab"
                        // gives [First Name] LIKE 'a%' OR [First Name] LIKE 'b%'.
                        char[] chrArrSearchStr = p_strFirstNameFilter.ToCharArray();
                        for (int iIndex = 0; iIndex < chrArrSearchStr.Length; iIndex++)
                        {
                            strFilter = strFilter + "[First Name] LIKE '" + escapeFilterValue(chrArrSearchStr[iIndex].ToString()) + "%'";
                            if (iIndex < (chrArrSearchStr.Length - 1))
                            {
                                strFilter = strFilter + " OR ";
                            }
                        }
                    }
                }
            }
            // "#ALL#" in either argument returns every row, sorted by first name.
            if (p_strFirstNameFilter == "#ALL#" || p_strAllFieldFilter == "#ALL#")
            {
                strFilter = "";
            }
            else if (strFilter == string.Empty)
            {
                return m_dtblObj;
            }

            try
            {
                m_dtblObj = new DataTable();
                if (m_dTblObj != null)
                {
                    // Clone copies only the schema, so the result starts empty and gets copies of
                    // the matching rows.
                    m_dtblObj = m_dTblObj.Clone();
                }
                m_dtblObj.Rows.Clear();

                if (m_dTblObj != null && m_dTblObj.Rows != null)
                {
                    DataRow[] dRows = m_dTblObj.Select(strFilter, "[First Name] ASC");
                    foreach (DataRow dRow in dRows)
                    {
                        m_dtblObj.ImportRow(dRow);
                    }
                }
                return m_dtblObj;
            }
            catch (Exception exp)
            {
                m_objLogFile.Fatal("GetContacts: Exception getting contacts for filter:" + strFilter + "; Exception : " + exp.Message);
                // Callers must handle a null result; it means the filter expression or the select
                // failed.
                m_dtblObj = null;
                return m_dtblObj;
            }

        }

        /// <summary>
        ///  This function returns the set of email based on search criteria filtered upon the email contents.
        /// </summary>
        /// <param name="strFilter">
        ///  Filter to search the data.
        /// </param>
        /// <returns>
        ///  This function returns the table of filtered emails.
        /// </returns>
        public DataTable GetEmails(string strFilter)
        {
            if (strFilter == null || strFilter == string.Empty || strFilter == "ALL")
            {
                strFilter = "";
            }

            // The filter is not applied. The result always has the email table's columns and no
            // rows.
            DataTable m_dtblEmailObj = m_dTblEmail.Clone();
            m_dtblEmailObj.Rows.Clear();
            return m_dtblEmailObj;
        }
        #endregion

        #region Advance Settings & Other Functions
        /// <summary>
        ///  This function serializes the advance settings object.
        /// </summary>
        /// <param name="advSet">
        ///  Advance settings object
        /// </param>
        /// <returns>
        ///  This function returns the boolean value based on the outcome of the result of the operation.
        /// </returns>
        public bool SaveAdvanceSettings(AdvSettings advSet)
        {
            AdvSettings objTemp = AdvSettingsObj;
            // The stored settings are replaced only when the given object has a temp directory
            // path; otherwise the current settings are saved again.
            if (advSet.strTempDirPath != null)
            {
                objTemp = advSet;
            }
            if (!serializeAdvanceSetting(objTemp))
            {
                return false;
            }
            return true;
        }
        #endregion

        /// <summary>
        ///  It closes the open file stream and sets all global member variables for the component in initial state. 
        ///  Essentially, it has to be called to free up the file handle so that it can be used by other processes or threads. 
        ///  It initializes all the internal variables to default state and get back this instance of the component to its initial state. 
        ///  It should atlesat be called in the final state to free up the file handle for the component.
        /// </summary>
        /// <returns>
        ///  This function returns boolean value which specifies whether file closed successfully or not.
        /// </returns>
        public override bool Close()
        {
            try
            {
                // 1.1 Check if the binary reader is already open then close it
                if (m_BinaryReader != null)
                {
                    m_BinaryReader.Close();
                }

                // 1.2 Checks if the Fle Stream is already open then close it
                if (m_fileStream != null)
                {
                    m_fileStream.Close();
                }

                // 1.3 Instanciate the global binary reader to null
                m_BinaryReader = null;

                // 1.4 Instanciate the global file stream to null
                m_fileStream = null;

                // 1.6 Instanciate the global file size to 0
                m_fileSize = 0;

                // 1.7 Empty the member variable for the file Name
                m_StrFileName = "";

                // 1.8 Empty the member variable for the Advance Settings Object
                m_AdvSettingsObj = new AdvSettings();

                // 1.9 Empty the member variable for the Folder Object
                m_FolderObj = null;

                // 2.0 For Stopping the Process
                m_StopFlag = false;
                // Every result collection is replaced with a new empty instance, not set to null,
                // so lookups and checkDataPresent after Close see empty data and do not throw.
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

                // 2.1 Empty the member variable for the file Name
                m_StrFileName = string.Empty;

                // 2.2 Assume that we have reached this far then the transaction was done
                return true;
            }
            catch (Exception ex)
            {
                // Instanciate the global binary reader to null
                m_BinaryReader = null;

                // Instanciate the global file stream to null
                m_fileStream = null;

                // Empty the member variable for the file Name
                m_StrFileName = string.Empty;

                m_objLogFile.Fatal("Close: Exception Closing file; Exception : " + ex.Message);
                return false;
            }
        }

    }
}
