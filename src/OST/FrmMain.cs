using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Configuration;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;

namespace PrinoVex.Recovery.OST
 {
    public partial class FrmMain : Form
    {
        #region Variable declaration
        
        #region Public variable declaration
        
        // log file object
        public static log4net.ILog m_objLogFile = log4net.LogManager.GetLogger("EmailRecoveryUI");

        PrinoVex.UIFramework.RecentFiles.MethodToCall m_method;
        // the path chosen under File > Recent Files while its click opens it; null otherwise
        private string m_strRecentFile;
        //welcome control object
        private PrinoVex.UIFramework.WelCome m_objWelcomeCntrl;

        // Main control object
        private MainControl m_objMainCntrl;
        #endregion
        #region Private variable declaration

        /// <summary>State Saving
        /// File path for use with Close from menu
        /// </summary>
        private  string m_StrFilePath;

        /// <summary>
        /// Status label text before mouseEnter event
        /// </summary>
        private string m_strStatusBeforeMouseEnter;

        /// <summary>
        /// Selected Menu Item Number
        /// </summary>
        private int m_iSelectedOption;
        #endregion
        private string Company_Name;
        #endregion

        internal static PrinoVex.Recovery.Email.PSTReaderManager pstReaderGenericObj = null;

        private bool m_bWorkInProgressFlag;

        //using delegate to inform back from main to Frame
        private CancelExportEventHandler m_cancelExportHandler;

        public delegate void CancelExportEventHandler(object sender, PrinoVex.UIFramework.CancelExportEventArgs ce);

        public event CancelExportEventHandler CancelExport
        {
            add
            {
                 // Custom accessors over m_cancelExportHandler, which closeToolStripMenuItem_Click
                 // invokes directly.
                 m_cancelExportHandler += value;
            }
            remove
            {
                m_cancelExportHandler -= value;
            }
        }     


        /// <summary> Init function of FrmMain class </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        public FrmMain()
        {

             // Set first so that the export handlers see no export chosen.
             m_iSelectedOption = -1;
            // Read before showDemoMessage, whose alert uses it. The brand checks below are exact
            // and case-sensitive, and a value matching neither brand leaves the panel empty.
            Company_Name = PrinoVex.UIFramework.Settings.GetSettingValue("BrandName");

            //provide function to do splash

            doSplash();

            // function to show demo messgae
            showDemoMessage();

            // we need to collect the log4net setting from config file
            log4net.Config.XmlConfigurator.Configure();
            // Form controls exist only from here on. The splash and the demo notice or
            // prerequisite check above run without them, and the panel setup below needs them.
            InitializeComponent();

            // Initialize welcome screen for usage
            if (Company_Name == "PrinoVex")
            {
                // Added first, so the welcome control is always Controls[0] of the panel; the open
                // and close code rely on that index.
                initWelcomeCntrl();
            }
            if (Company_Name == "QuareNor")
            {
                // This brand has no welcome screen. A MainControl with an empty path stands in
                // until a file is opened.
                InitForQuareNor();
            }

            // The buy items are shown only in the demo version.
            if (!PrinoVex.Gadgets.Util.IsFullVersion())
            {
                buyOnline.Visible = true;
                buyOnlineToolStripMenuItem.Visible = true;
            }

            // RecentFiles.Init gets the Recent Files menu and the handler that opens a chosen
            // entry.
            m_method = new PrinoVex.UIFramework.RecentFiles.MethodToCall(RecentFiles_Click);
            PrinoVex.UIFramework.RecentFiles.Init(toolStripMenuItemRecentFiles, m_method);
        }

        /// <summary> Function To Init main controll for PC-vita </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void InitForQuareNor()
        {
            m_objMainCntrl = new MainControl("", this);
            m_objMainCntrl.Status += new MainControl.StatusHandler(update_Status);
            m_objMainCntrl.Dock = DockStyle.Fill;

            panelForUsrControl.Controls.Add(m_objMainCntrl);
        }

        /// <summary> show demo messgae to user </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void showDemoMessage()
        {
            // The demo gets the notice and no prerequisite check. The full version runs the check
            // at startup, passing true.
            if (!PrinoVex.Gadgets.Util.IsFullVersion())
            {
                PrinoVex.Gadgets.Util.ShowAlert(
                    Company_Name,
                    PrinoVex.UIFramework.Settings.GetSettingValue("AppName"),
                    "This is demo version of " + PrinoVex.UIFramework.Settings.GetSettingValue("AppName") + ". It allows you to preview the emails.",
                    PrinoVex.Gadgets.Choice.OK,
                    PrinoVex.Gadgets.IconType.INFORMATION);
            }
            else
            {
                checkPrerequisite(true);
            }
        }

        /// <summary> To open pst if click on open link of the welcome page </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void openLink_clicked(object sender, PrinoVex.UIFramework.LinkEventArgs e)
        {
            openPSTToolStripMenuItem_Click(sender, e);
        }

        /// <summary> To open helpPage if click on readMore link of the welcome page </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void helpLink_clicked(object sender, PrinoVex.UIFramework.LinkEventArgs e)
        {
            helpContentsToolStripMenuItem_Click(sender, e);
        }

        /// <summary> To initialize the welcome user control to display while opening the application </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void initWelcomeCntrl()
        {
            m_objWelcomeCntrl = new PrinoVex.UIFramework.WelCome();
            m_objWelcomeCntrl.SecondLinkText = "Read about PrinoVex Outlook OST to PDF Converter tool and its usage.";
            m_objWelcomeCntrl.SendProductLinkEvent += new PrinoVex.UIFramework.WelCome.SendEventHandler(openLink_clicked);
            m_objWelcomeCntrl.SendHelpLinkEvent += new PrinoVex.UIFramework.WelCome.SendEventHandler(helpLink_clicked);
            m_objWelcomeCntrl.Dock = DockStyle.Fill;

            panelForUsrControl.Controls.Add(m_objWelcomeCntrl);
        }

        /// <summary> setListTreeView function to show the folder and email List </summary>
        /// <param name="p_objScanReader"> reader of a saved scan to show instead of scanning the file </param>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void initUserControl(PrinoVex.Recovery.Email.PSTReaderManager p_objScanReader = null)
        {
            try
            {
                // The welcome control is hidden, not removed, so that closeToolStripMenuItem_Click
                // can show it again. It is Controls[0] because the constructor adds it first.
                if (panelForUsrControl.Controls.IndexOf(m_objWelcomeCntrl) != -1)
                {
                    // Remove user control
                    panelForUsrControl.Controls[0].Visible = false;
                }

                // m_StrFilePath must already name the file, since the control is built from it.
                m_objMainCntrl = new MainControl(m_StrFilePath, this);
                m_objMainCntrl.Status += new MainControl.StatusHandler(update_Status);
                m_objMainCntrl.Dock = DockStyle.Fill;
                panelForUsrControl.Controls.Add(m_objMainCntrl);
                // The file and export items stay disabled while the control scans or shows the
                // scan. update_Status enables them at 100 percent.
                disableAllControls();

                // A reader loaded from a saved scan is shown as it is, instead of scanning the
                // file again.
                if (p_objScanReader != null)
                {
                    m_objMainCntrl.ShowScan(p_objScanReader);
                }
                else
                {
                    m_objMainCntrl.Init();
                }

                // Reset so that the export handlers' load check rests on the file path until an
                // export is chosen.
                m_iSelectedOption = -1; 

            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
            }
        }
             
        /// <summary> function to update the progress bar </summary>
        /// <param name="se"> pointer to the object of StatusEventArgs class that has the progress status and progress percentage details </param>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void update_Status(Object sender, PrinoVex.UIFramework.StatusEventArgs se)
        {
            // This is an exact, case-sensitive match on the status text; changing the wording on
            // the sending side stops the close after an export. The close runs before the progress
            // fields below are set, so the final percent and text still show afterwards.
            if (se.StrStatus == "Export completed successfully.")
            {
                closeToolStripMenuItem_Click(sender, new EventArgs());

            }
            if (!progressBar.Visible)
            {
                progressBar.Visible = true;
            }
            if (!progressPercentLabel.Visible)
            {
                progressPercentLabel.Visible = true;
            }
            // ToolStripProgressBar.Value throws ArgumentOutOfRangeException outside
            // Minimum..Maximum, which is 0..100 unless the designer sets other bounds. Example: 45
            // sets the bar to 45 and the label to "45%".
            progressBar.Value = se.StatusPercent;
            progressPercentLabel.Text = se.StatusPercent.ToString() + "%";
            // 100 ends the work. The bar hides and the file and export items are enabled again;
            // apart from a cancelled PST save, this is where they come back on.
            if (se.StatusPercent == 100)
            {
                progressPercentLabel.Text = "";
                progressStatusLabel.Text = se.StrStatus;
                progressBar.Visible = false;
                enableAllControls();
            }
            if (se.StatusPercent == 0)
            {
                // 0 hides the bar but leaves the items disabled.
                progressPercentLabel.Text = "";
                progressStatusLabel.Text = se.StrStatus;
                progressBar.Visible = false;
            }
            // Any positive value, 100 included, shows the status text.
            if (se.StatusPercent > 0)
            {
                progressStatusLabel.Text = se.StrStatus;
            }
  
        }

        /// <summary> set the main application title </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void SetHeaderTitle()
        {
            if (PrinoVex.Gadgets.Util.IsFullVersion())
            {
                // Example: AppName "Mail Tool", Version "2.1" and file C:\x\box.ost give "Mail
                // Tool 2.1 - Full Version  (box.ost)", with two spaces before the parenthesis; the
                // demo title has one. closeToolStripMenuItem_Click cuts the title at its first
                // "(". The file part must therefore stay last, and a "(" in AppName or Version
                // would be cut there instead.
                this.Text = PrinoVex.UIFramework.Settings.GetSettingValue("AppName") + " " + PrinoVex.UIFramework.Settings.GetSettingValue("Version") + " - Full Version  (" + Path.GetFileName(this.m_StrFilePath) + ")";
                // In the full version the buy items stay visible but disabled.
                this.buyOnline.Enabled = false;
                this.buyOnlineToolStripMenuItem.Enabled = false;
            }
            else
            {
                this.Text = PrinoVex.UIFramework.Settings.GetSettingValue("AppName") + " " + PrinoVex.UIFramework.Settings.GetSettingValue("Version") + " - Demo Version (" + Path.GetFileName(this.m_StrFilePath) + ")";
            }
        }

        #region Main Folder hirarchy functions

        /// <summary> To Check if there is any Valid Folder exist or not to visiualize on the treeview </summary>
        /// <param name="p_ParentFolderObj">Parent Folder Object </param>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> bool depending upon the validity of the folder to be added</returns>
        private static bool checkAnyValidFolder(PrinoVex.Recovery.Email.Folder p_ParentFolderObj)
        {
            // Decides whether a folder goes into the tree. A null folder or one with an empty name
            // never does. A folder whose name contains "Recovered folder " or "Orphan folder "
            // goes in only if it has recoverable emails or some subfolder passes this same test.
            // Every other named folder always goes in. Example: "Recovered folder 3" with 0 emails
            // and one subfolder "Inbox" passes, because "Inbox" passes on its name alone, even
            // when it is empty.
            int i = 0;
            bool isValPresent = true;
            // The patterns are unanchored and case-sensitive. They also match inside a longer
            // name, the digits are optional, and the trailing space is required, so a bare
            // "Recovered folder" does not match.
            Regex oReg = new Regex(@"(Recovered folder )[0-9]*");
            Regex oRegOrphan = new Regex(@"(Orphan folder )[0-9]*");
            try
            {
                if (p_ParentFolderObj != null && !string.IsNullOrEmpty(p_ParentFolderObj.Name))
                {
                    if (oReg.Match(p_ParentFolderObj.Name).Success || oRegOrphan.Match(p_ParentFolderObj.Name).Success)
                    {
                        isValPresent = false;

                        i = 0;
                        if (p_ParentFolderObj.TotalRecoverableEmails > 0)
                        {
                            isValPresent = true;
                        }
                        // The loop stops at the first subfolder that passes. Indexes that
                        // GetFolder cannot return are skipped.
                        while (i < p_ParentFolderObj.TotalRecoverableSubfolders && !isValPresent)
                        {
                            PrinoVex.Recovery.Email.Folder folder = null;
                            // Impelementing Recursion
                            if (p_ParentFolderObj.GetFolder(i, out folder))
                            {
                                isValPresent = FrmMain.checkAnyValidFolder(folder);
                            }
                            i += 1;
                        }

                    }
                }
                // This overrides the initial true for a null or unnamed folder.
                if (p_ParentFolderObj == null || string.IsNullOrEmpty(p_ParentFolderObj.Name))
                {
                    isValPresent = false;
                }
                return isValPresent;
            }
            catch(Exception ex)
            {
                // On an exception the result found so far is returned. That is true for a normally
                // named folder, and for a special one once a match was found.
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
                return isValPresent;
            }
        }

        /// <summary>Function to create the folder hirarchy in the left hand folder view on the main outlook window </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <param name="p_ParentFolderObj"> pointer to the object of Folder class whose subfolders we have to show on the treeview </param>
        /// <param name="parentNode"> pointer to the object of TreeNode class of the parent folder for whose subfolders we have to show on the treeview </param>
        /// <returns> bool </returns>
        private bool addFolder(PrinoVex.Recovery.Email.Folder p_ParentFolderObj, TreeNode parentNode)
        {
            PrinoVex.Recovery.Email.Folder curFolderObj;
            int i;
            string strImgTagVal;
            TreeNode curNode;
            try
            {
                // Each subfolder that passes checkAnyValidFolder is added under parentNode and
                // then recursed into, so the tree mirrors the folder nesting. A folder that fails
                // is left out together with its whole subtree.
                i = 0;
                while (p_ParentFolderObj != null && p_ParentFolderObj.GetFolder(i, out curFolderObj) && i < p_ParentFolderObj.TotalRecoverableSubfolders)
                {

                    curFolderObj.TotalRecoverableEmails.ToString();
                    if (curFolderObj != null)
                    {
                        strImgTagVal = "";

                        strImgTagVal = getFolderImageTag(curFolderObj);

                        if (checkAnyValidFolder(curFolderObj))
                        {
                            // Names are stored escaped, and "%25" is decoded last so that an
                            // escaped percent sign stays literal. Example: "Work%2FHome" becomes
                            // "Work/Home", while "A%252FB" becomes "A%2FB", not "A/B". The decoded
                            // name is both the node key and its text, and the image tag serves as
                            // both the normal and the selected image key.
                            curNode = parentNode.Nodes.Add(curFolderObj.Name.Replace("%2F", "/").Replace(@"%5C", "\\").Replace("%25", "%"),
                                curFolderObj.Name.Replace("%2F", "/").Replace(@"%5C", "\\").Replace("%25", "%"), strImgTagVal, strImgTagVal);
                            curNode.Nodes.Clear();
                            // Tag holds the Folder this node stands for.
                            curNode.Tag = curFolderObj;
                            curNode.ToolTipText = curFolderObj.Name.Replace("%2F", "/").Replace(@"%5C", "\\").Replace("%25", "%");

                            addFolder(curFolderObj, curNode);
                        }
                    }
                    i = i + 1;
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

        /// <summary> to get the name of the image to be associated with the given folder </summary>
        /// <param name="p_folderObj"> object of Folder class whose image we wants to display according to its default type </param>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> string with the name of the image tag to be shown with the folder </returns>
        private static string getFolderImageTag(PrinoVex.Recovery.Email.Folder p_folderObj)
        {
            // A name match wins over the folder's type; it is exact and case-sensitive. A renamed
            // default folder therefore falls back to its DefaultFolderType, and a null name goes
            // to the default branch. The returned string is used as an image key, so it must match
            // a key in the tree's image list.
            string fName = p_folderObj.Name;
            string fType = "";
            string imgTag = "";
            switch (fName)
            {
                case "Inbox":
                    imgTag = "Inbox.ico";
                    break;
                case "Outbox":
                    imgTag = "Outbox.ico";
                    break;
                case "Sent Items":
                    imgTag = "SentItems.ico";
                    break;
                case "Drafts":
                    imgTag = "drafts.gif";
                    break;
                case "Junk E-mail":
                    imgTag = "JunkEmail.ico";
                    break;
                case "Deleted Items":
                    imgTag = "DeletedItems.ico";
                    break;
                case "Contacts":
                    imgTag = "Contacts.ico";
                    break;
                case "Journal":
                    imgTag = "Journals.ico";
                    break;
                case "Notes":
                    imgTag = "Notes.ico";
                    break;
                case "Tasks":
                    imgTag = "Tasks.ico";
                    break;
                case "Calendar":
                    imgTag = "Calendar.ico";
                    break;
                case "Search Root":
                    imgTag = "SearchFolders.ico";
                    break;
                default:
                    // "IPF.Note", unknown types and a null type all map to Folders.ico.
                    fType = p_folderObj.DefaultFolderType;
                    switch (fType)
                    {
                        case "IPF.Note":
                            imgTag = "Folders.ico";
                            break;
                        case "IPF.Contact":
                            imgTag = "Contacts.ico";
                            break;
                        case "IPF.Journal":
                            imgTag = "Journals.ico";
                            break;
                        case "IPF.StickyNote":
                            imgTag = "Notes.ico";
                            break;
                        case "IPF.Task":
                            imgTag = "Tasks.ico";
                            break;
                        case "IPF.Appointment":
                            imgTag = "Calendar.ico";
                            break;
                        default:
                            imgTag = "Folders.ico";
                            break;
                    }
                    break;
            }
            return imgTag;
        }

        #endregion
        #region MenuClick

        #region File Menu Click
        
        /// <summary>
        /// Open .pst File
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void openPSTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (m_bWorkInProgressFlag)
            {
                PrinoVex.Gadgets.Util.ShowAlert(Company_Name, 
                    PrinoVex.UIFramework.Settings.GetSettingValue("AppName"),
                    "Another work in progress, Please wait till it finish.",
                    PrinoVex.Gadgets.Choice.OK,
                    PrinoVex.Gadgets.IconType.INFORMATION);
                return;
            }
            // browse runs before the old file is closed, so cancelling the dialog keeps the
            // current file open. It also sets the new title first, and the close step leaves that
            // title alone only when the sender's text is "Open".
            if (browse())
            {
                closeToolStripMenuItem_Click(sender, e);
                if (Company_Name == "QuareNor")
                {
                    // Removes the blank MainControl this brand keeps in the panel, so that the
                    // control initUserControl adds is the only one.
                    panelForUsrControl.Controls.Clear();
                }

                // Invoking User Control and passing control to it
                initUserControl();
            }
        }

        /// <summary>
        /// Shows the open file dialog for .ost/.pst files, unless a file was chosen under File > Recent
        /// Files; the chosen file becomes the file to scan and is added to the recent files.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> true when a file was chosen </returns>
        private bool browse()
        {
            // A recent-file path skips the dialog. RecentFiles_Click sets it only for the length
            // of its own call.
            string strFile = m_strRecentFile;
            if (strFile == null)
            {
                OpenFileDialog oFD = new OpenFileDialog();
                oFD.Filter = "Outlook data file(*.ost;*.pst)|*.ost;*.pst|All files(*.*)|*.*";
                oFD.Title = "Open File";
                oFD.CheckFileExists = true;
                oFD.RestoreDirectory = true;
                if (oFD.ShowDialog() == DialogResult.OK)
                {
                    strFile = oFD.FileName;
                }
                oFD.Dispose();
            }
            // When the dialog is cancelled, the path, the title and the recent list stay as they
            // were.
            if (strFile == null)
            {
                return false;
            }
            // Must be set before SetHeaderTitle, which reads its file name.
            m_StrFilePath = strFile;
            PrinoVex.UIFramework.RecentFiles.AddFile(m_StrFilePath);
            SetHeaderTitle();
            return true;
        }

        /// <summary>
        /// Opens the file chosen under File > Recent Files (the sender's text is its path) as File > Open
        /// does: the Open command is handed on as the sender.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void RecentFiles_Click(object sender, EventArgs e)
        {
            m_strRecentFile = ((ToolStripItem)sender).Text;
            openPSTToolStripMenuItem_Click(openPSTToolStripMenuItem, e);
            // Reset after the call so that the next File > Open shows the dialog again.
            m_strRecentFile = null;
        }

        /// <summary>
        /// Open ScannedFile 
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void openScanToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (m_bWorkInProgressFlag)
            {
                PrinoVex.Gadgets.Util.ShowAlert(Company_Name, 
                    PrinoVex.UIFramework.Settings.GetSettingValue("AppName"),
                    "Another work in progress, Please wait till it finish.",
                    PrinoVex.Gadgets.Choice.OK,
                    PrinoVex.Gadgets.IconType.INFORMATION);
            }
            else
            {
                OpenFileDialog oFD = new OpenFileDialog();
                oFD.Filter = "Saved scan(*.ssf)|*.ssf";
                oFD.Title = "Open Scan";
                oFD.CheckFileExists = true;
                oFD.RestoreDirectory = true;
                if (oFD.ShowDialog() == DialogResult.OK)
                {
                    // The current file is closed before the saved scan is read. A scan that fails
                    // to load therefore leaves the form empty rather than showing the old file.
                    closeToolStripMenuItem_Click(sender, e);
                    if (Company_Name == "QuareNor")
                    {
                        panelForUsrControl.Controls.Clear();
                    }
                    // The reader of the scan shown before is closed, as a new scan does, before
                    // the loaded one replaces the shared state.
                    if (MainControl.pstReaderGenericObj != null)
                    {
                        MainControl.pstReaderGenericObj.Close();
                    }
                    // loadScan returns null on any error while opening or reading. Nothing is
                    // shown then, and no message is given.
                    PrinoVex.Recovery.Email.PSTReaderManager pstReaderObj = loadScan(oFD.FileName);
                    if (pstReaderObj != null)
                    {
                        // The scan names the file it was made of; its items are read from there.
                        m_StrFilePath = PrinoVex.Recovery.Email.PSTReaderManager.m_StrFileName;
                        // Runs after m_StrFilePath takes the scanned file's name, so the title
                        // shows that name.
                        SetHeaderTitle();
                        initUserControl(pstReaderObj);
                    }
                }
                oFD.Dispose();
            }
        }

        /// <summary>
        /// To Load scaned file
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <param name="fileName"> file name of the file we want to load </param>
        /// <returns> the reader (PSTReader32Bit or PSTReader64Bit) of the saved scan, or null </returns>
        private PrinoVex.Recovery.Email.PSTReaderManager loadScan(string fileName)
        {
            if (m_bWorkInProgressFlag)
            {
                PrinoVex.Gadgets.Util.ShowAlert(Company_Name, 
                    PrinoVex.UIFramework.Settings.GetSettingValue("AppName"),
                    "Another work in progress, Please wait till it finish.",
                    PrinoVex.Gadgets.Choice.OK,
                    PrinoVex.Gadgets.IconType.INFORMATION);
                return null;
            }

            System.IO.Stream streamObj = null;
            PrinoVex.Recovery.Email.PSTReaderManager pstReaderObj = null;
            try
            {
                System.Runtime.Serialization.IFormatter formatterObj = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                // FileShare.None keeps other processes from opening the .ssf file while it is
                // read. The finally block closes the stream on every path.
                streamObj = new System.IO.FileStream(fileName, System.IO.FileMode.Open, FileAccess.Read, FileShare.None);
                // Any object other than a PSTReaderManager fails the cast. The exception is
                // swallowed and null is returned.
                pstReaderObj = ((PrinoVex.Recovery.Email.PSTReaderManager)formatterObj.Deserialize(streamObj));
            }
            catch
            { }
            finally
            {
                if (streamObj != null)
                {
                    streamObj.Close();
                }
            }
            return pstReaderObj;
        }

        /// <summary>
        /// To save the scanned file
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <param name="p_pstReaderObj"> reader (PSTReader32Bit or PSTReader64Bit) that we have received from the scan functionality of the file </param>
        /// <param name="fileName"> file name of the scan file with which we want to save the file </param>
        /// <returns> void </returns>
        private void saveScan(PrinoVex.Recovery.Email.PSTReaderManager p_pstReaderObj, string fileName)
        {
            if (m_bWorkInProgressFlag)
            {
                PrinoVex.Gadgets.Util.ShowAlert(Company_Name, 
                    PrinoVex.UIFramework.Settings.GetSettingValue("AppName"),
                    "Another work in progress, Please wait till it finish.",
                    PrinoVex.Gadgets.Choice.YESNO,
                    PrinoVex.Gadgets.IconType.QUESTION);
                return;
            }

            System.IO.Stream streamObj = null;
            try
            {
                System.Runtime.Serialization.IFormatter formatterObj = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                // FileMode.Create replaces an existing file of the same name.
                streamObj = new System.IO.FileStream(fileName, System.IO.FileMode.Create, FileAccess.Write, FileShare.None);
                // The whole reader object graph is written, so every type it reaches must be
                // serializable.
                formatterObj.Serialize(streamObj, p_pstReaderObj);
            }
            catch(Exception ex)
            {
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
            }
            finally
            {
                if (streamObj != null)
                {
                    streamObj.Close();
                }
            }
        }

        /// <summary>
        /// Save current scan to a .ssf file
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void saveScanToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog sFD = new SaveFileDialog();
            sFD.Filter = "Saved scan(*.ssf)|*.ssf";
            sFD.Title = "Save Scan";
            sFD.RestoreDirectory = true;
            if (sFD.ShowDialog() == DialogResult.OK)
            {
                // Saves the reader that MainControl keeps for the file now shown.
                saveScan(MainControl.pstReaderGenericObj, sFD.FileName);
            }
            sFD.Dispose();
        }

        /// <summary>
        /// To Recover Corrupt OST File and Export it On Desired Destination
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void exportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (PrinoVex.Gadgets.Util.IsFullVersion())
            {

                if (m_bWorkInProgressFlag)
                {
                    PrinoVex.Gadgets.Util.ShowAlert(Company_Name, 
                        PrinoVex.UIFramework.Settings.GetSettingValue("AppName"),
                        "Another work in progress, Please wait till it finish.",
                        PrinoVex.Gadgets.Choice.OK,
                        PrinoVex.Gadgets.IconType.INFORMATION);
                    return;
                }

                // Proceeds when a file path is set or an earlier export has set m_iSelectedOption.
                if (m_StrFilePath == null && m_iSelectedOption == -1)
                {
                    PrinoVex.Gadgets.Util.ShowAlert(Company_Name, 
                        PrinoVex.UIFramework.Settings.GetSettingValue("AppName"),
                        "Please load/scan the OST file before using the selected export option.",
                        PrinoVex.Gadgets.Choice.OK,
                        PrinoVex.Gadgets.IconType.INFORMATION);
                    return;
                }
                //If the File is Loaded without Selecting any Folder we Dont Want to Proceed
                TreeNode rootNode = m_objMainCntrl.folderTree.Nodes[0];
                // Proceeds when the root itself is checked, or when
                // MainControl.checkAnySelectedNode finds a selection below it.
                if ((!rootNode.Checked) && (!MainControl.checkAnySelectedNode(rootNode)))
                {
                    PrinoVex.Gadgets.Util.ShowAlert(Company_Name, 
                        PrinoVex.UIFramework.Settings.GetSettingValue("AppName"),
                        "Please select a folder to export.",
                        PrinoVex.Gadgets.Choice.OK,
                        PrinoVex.Gadgets.IconType.INFORMATION);
                    return;
                }

                SaveFileDialog saveFileDialog = new SaveFileDialog();
                // With AddExtension on, ".pst" is appended when the typed name has no extension.
                saveFileDialog.DefaultExt = "pst";
                saveFileDialog.Filter = "MS Outlook file(*.pst)|*.pst";
                saveFileDialog.AddExtension = true;
                saveFileDialog.RestoreDirectory = true;
                saveFileDialog.Title = "Export File";

                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // Option codes passed to RecoverAs are 1 for PST, 2 for EML, 3 for MSG and 4
                    // for PDF. The code stays set after the export, which keeps the load check
                    // above satisfied.
                    m_iSelectedOption = 1;
                    // Items are disabled before RecoverAs starts, so no second export or close can
                    // be started from the menus until update_Status reports 100.
                    disableAllControls();
                    m_objMainCntrl.RecoverAs(m_iSelectedOption, saveFileDialog.FileName);
                }
                else
                {    
                    // A cancelled dialog turns the items back on.
                    enableAllControls();
                }
                              
                saveFileDialog.Dispose();
                saveFileDialog = null;
             
            }
            else
            { 
                 PrinoVex.Gadgets.Util.ShowAlert(Company_Name, 
                         PrinoVex.UIFramework.Settings.GetSettingValue("AppName"),
                         "You are currently using the demo version of the product. Please upgrade to full version by clicking the Buy button from menu.",
                         PrinoVex.Gadgets.Choice.OK,
                         PrinoVex.Gadgets.IconType.INFORMATION);
            }
        }

        /// <summary>
        /// To Recover Corrupt OST File in EML format and Export it On Desired Destination
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void recoverAsEMLToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (PrinoVex.Gadgets.Util.IsFullVersion())
            {

            #region "Vista & Win 7 export error: Part3"
                if (m_bWorkInProgressFlag)
                {
                    PrinoVex.Gadgets.Util.ShowAlert(Company_Name, 
                        PrinoVex.UIFramework.Settings.GetSettingValue("AppName"),
                        "Another work in progress, Please wait till it finish.",
                        PrinoVex.Gadgets.Choice.OK,
                        PrinoVex.Gadgets.IconType.INFORMATION);
                    return;
                }

                if (m_StrFilePath == null && m_iSelectedOption == -1)
                {
                    PrinoVex.Gadgets.Util.ShowAlert(Company_Name, 
                        PrinoVex.UIFramework.Settings.GetSettingValue("AppName"),
                        "Please load/scan the OST file before using the selected export option.",
                        PrinoVex.Gadgets.Choice.OK,
                        PrinoVex.Gadgets.IconType.INFORMATION);
                    return;
                }
                TreeNode rootNode = m_objMainCntrl.folderTree.Nodes[0];
                if ((!rootNode.Checked) && (!MainControl.checkAnySelectedNode(rootNode)))
                {
                    PrinoVex.Gadgets.Util.ShowAlert(Company_Name, 
                        PrinoVex.UIFramework.Settings.GetSettingValue("AppName"),
                        "Please select a folder to export.",
                        PrinoVex.Gadgets.Choice.OK,
                        PrinoVex.Gadgets.IconType.INFORMATION);
                    return;
                }
                FolderBrowserDialog oFBD = new FolderBrowserDialog();
                // Browsing starts at My Computer so that any drive can be picked.
                oFBD.RootFolder = Environment.SpecialFolder.MyComputer;
                oFBD.ShowNewFolderButton = true;
                if (oFBD.ShowDialog() == DialogResult.OK)
                {
                    // 2 selects EML in RecoverAs.
                    m_iSelectedOption = 2;
                    disableAllControls();
                    m_objMainCntrl.RecoverAs(m_iSelectedOption, oFBD.SelectedPath);
                }
            #endregion
                oFBD.Dispose();
                oFBD = null;
            }
            else
            {
                PrinoVex.Gadgets.Util.ShowAlert(Company_Name, 
                        PrinoVex.UIFramework.Settings.GetSettingValue("AppName"),
                        "You are currently using the demo version of the product. Please upgrade to full version by clicking the Buy button from menu.",
                        PrinoVex.Gadgets.Choice.OK,
                        PrinoVex.Gadgets.IconType.INFORMATION);
            }
        }

        /// <summary>
        /// To Recover Corrupt OST File in MSG format and Export it On Desired Destination
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void recoverAsMSGToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (PrinoVex.Gadgets.Util.IsFullVersion())
            {
            #region "Vista & Win 7 export error: Part2"
                if (m_bWorkInProgressFlag)
                {
                    PrinoVex.Gadgets.Util.ShowAlert(Company_Name, 
                        PrinoVex.UIFramework.Settings.GetSettingValue("AppName"),
                        "Another work in progress, Please wait till it finish.",
                        PrinoVex.Gadgets.Choice.OK,
                        PrinoVex.Gadgets.IconType.INFORMATION);
                    return;
                }

                if (m_StrFilePath == null && m_iSelectedOption == -1)
                {
                    PrinoVex.Gadgets.Util.ShowAlert(Company_Name, 
                        PrinoVex.UIFramework.Settings.GetSettingValue("AppName"),
                        "Please load/scan the OST file before using the selected export option.",
                        PrinoVex.Gadgets.Choice.OK,
                        PrinoVex.Gadgets.IconType.INFORMATION);
                    return;
                }

                TreeNode rootNode = m_objMainCntrl.folderTree.Nodes[0];
                if ((!rootNode.Checked) && (!MainControl.checkAnySelectedNode(rootNode)))
                {
                    PrinoVex.Gadgets.Util.ShowAlert(Company_Name, 
                        PrinoVex.UIFramework.Settings.GetSettingValue("AppName"),
                        "Please select a folder to export.",
                        PrinoVex.Gadgets.Choice.OK,
                        PrinoVex.Gadgets.IconType.INFORMATION);
                    return;
                }

                FolderBrowserDialog oFBD = new FolderBrowserDialog();
                oFBD.RootFolder = Environment.SpecialFolder.MyComputer;
                oFBD.ShowNewFolderButton = true;
                if (oFBD.ShowDialog() == DialogResult.OK)
                {
                    // 3 selects MSG in RecoverAs.
                    m_iSelectedOption = 3;
                    disableAllControls();
                    m_objMainCntrl.RecoverAs(m_iSelectedOption, oFBD.SelectedPath);
                }
             #endregion
                oFBD.Dispose();
                oFBD = null;
            }
            else
            {
                PrinoVex.Gadgets.Util.ShowAlert(Company_Name, 
                        PrinoVex.UIFramework.Settings.GetSettingValue("AppName"),
                        "You are currently using the demo version of the product. Please upgrade to full version by clicking the Buy button from menu.",
                        PrinoVex.Gadgets.Choice.OK,
                        PrinoVex.Gadgets.IconType.INFORMATION);
            }
        }

        /// <summary>
        /// To close the OST File
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        internal void closeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // A Yes here does not skip the question below, so the user can be asked twice in a
            // row.
            if (m_bWorkInProgressFlag)
            {
                if (PrinoVex.Gadgets.Util.ShowAlert(Company_Name,
                           PrinoVex.UIFramework.Settings.GetSettingValue("AppName"),
                           "Are you sure you would like to cancel the current activity and close the application? Click Yes to close the product else No to continue.",
                           PrinoVex.Gadgets.Choice.YESNO,
                           PrinoVex.Gadgets.IconType.QUESTION) == DialogResult.No)
                {
                    return;
                }
            }

            // Controls[0] is the welcome control and is hidden exactly while a file is shown. With
            // the welcome-screen brand, the question is therefore asked only when something is
            // open.
            if (Company_Name == "PrinoVex" && this.panelForUsrControl.Controls[0].Visible == false)
            {
                // The question is skipped when the sender's text is exactly "Open", because the
                // open paths close the old file as part of opening a new one. It is also skipped
                // when the sender is this form, which FrmMain_FormClosing passes after asking its
                // own question. Any other sender asks first, including whatever sender
                // update_Status hands on after an export.
                if (sender.ToString().CompareTo("Open") != 0)
                {
                    if (sender != this)
                    {
                        if (PrinoVex.Gadgets.Util.ShowAlert(Company_Name,
                            PrinoVex.UIFramework.Settings.GetSettingValue("AppName"),
                            "Are you sure you would like to close currently scanned file? Click Yes to close or No to continue.",
                            PrinoVex.Gadgets.Choice.YESNO,
                            PrinoVex.Gadgets.IconType.QUESTION) == DialogResult.No)
                        {
                            return;
                        }

                    }
                }
            }
            else
            {
                if (Company_Name == "QuareNor")
                {
                    if (sender.ToString().CompareTo("Open") != 0)
                    {
                        if (sender != this)
                        {
                            if (PrinoVex.Gadgets.Util.ShowAlert(Company_Name,
                                PrinoVex.UIFramework.Settings.GetSettingValue("AppName"),
                                "Are you sure you would like to close currently scanned file? Click Yes to close or No to continue.",
                                PrinoVex.Gadgets.Choice.YESNO,
                                PrinoVex.Gadgets.IconType.QUESTION) == DialogResult.No)
                            {
                                return;
                            }

                        }
                    }
                }

            }

            progressBar.Value = 0;
            progressPercentLabel.Text = "0 %";
            // ToolStripItem.ToString returns the item's Text, so these checks go by the visible
            // text of whatever item or button was handed on as sender. Only a sender whose text is
            // exactly "Close" resets the status to Ready.
            if (sender.ToString().CompareTo("Close") == 0)
            {
                progressStatusLabel.Text = "Ready";
            }
            progressBar.Visible = false;
            progressPercentLabel.Visible = false;
            // Cleared here so that a later open, scan or export is not refused by the in-progress
            // checks.
            m_bWorkInProgressFlag = false;

            // Subscribers to CancelExport are told to stop. This happens only while a MainControl
            // exists, and the sender is always a fresh object, so handlers cannot rely on its
            // identity.
            if (m_objMainCntrl != null)
            {
                PrinoVex.UIFramework.CancelExportEventArgs ce = new PrinoVex.UIFramework.CancelExportEventArgs();
                m_cancelExportHandler(new Object(), ce);
            }
            // The title is cut at its first "(", which drops the " (file)" part that
            // SetHeaderTitle adds. Example: "Mail Tool 2.1 - Full Version  (box.ost)" becomes
            // "Mail Tool 2.1 - Full Version  ", keeping the trailing spaces. This is skipped for
            // an "Open" sender, since browse has just put the new file's name there.
            if (sender.ToString() != "Open")
            {
                int i = this.Text.IndexOf("(");
                // This must run before disableAllControls below, which turns off
                // closeToolStripMenuItem. In the other order, the file name would stay in the
                // title.
                if (i != -1 && this.closeToolStripMenuItem.Enabled)
                {
                    this.Text = this.Text.Substring(0, i);
                }
            }
            disableAllControls();

            if (m_objMainCntrl != null)
            {
                // The panel holds the welcome control at index 0, added by the constructor, and
                // the main control at index 1, added by initUserControl. Disposing a control also
                // removes it from its parent's collection.
                if (this.panelForUsrControl.Controls.Count >= 2)
                {
                    // Remove user control
                    this.panelForUsrControl.Controls[1].Dispose();
                }
                if (this.panelForUsrControl.Controls.Count >= 1)
                {
                    // Show welcome control again
                    this.panelForUsrControl.Controls[0].Visible = true;
                }

                // Cleared so that the next close neither raises CancelExport nor disposes a
                // control again.
                m_objMainCntrl = null;
            }

            // The brand without a welcome screen keeps a blank MainControl in the panel, and it is
            // rebuilt here. During an open it is not rebuilt, because the open handler clears the
            // panel and adds its own control.
            if (Company_Name == "QuareNor" && sender.ToString().CompareTo("Open") != 0)
            {
                panelForUsrControl.Controls.Clear();
                InitForQuareNor();
            }
        }

        /// <summary>
        /// To Exit from application.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            //Close the form
            this.Close();

        }

        #region MouseEnter/MouseLeave for File Menu Click

        /// <summary>
        /// On the MouseEneter to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void buyOnlineToolStripMenuItem_MouseEnter(object sender, EventArgs e)
        {
            buyOnline_MouseEnter(sender, e);

        }

        /// <summary>
        /// On the MouseLeave to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void buyOnlineToolStripMenuItem_MouseLeave(object sender, EventArgs e)
        {
            buyOnline_MouseLeave(sender, e);
        }

        /// <summary>
        /// On the MouseEneter to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void MenuItemSaveAs_MouseEnter(object sender, EventArgs e)
        {
            // Each MouseEnter handler saves the status text, and its MouseLeave puts it back. A
            // progress message that arrives while the pointer is over an item is replaced by the
            // saved text on leave.
            m_strStatusBeforeMouseEnter = progressStatusLabel.Text;
            progressStatusLabel.Text = "Click to save currently scanned file.";
        }



        /// <summary>
        /// On the MouseLeave to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void MenuItemSaveAs_MouseLeave(object sender, EventArgs e)
        {
            progressStatusLabel.Text = m_strStatusBeforeMouseEnter;
        }

        /// <summary>
        /// On the MouseEneter to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void fileToolStripMenuItem_MouseEnter(object sender, EventArgs e)
        {
            m_strStatusBeforeMouseEnter = progressStatusLabel.Text;
            progressStatusLabel.Text = "Click file menu.";
        }

        /// <summary>
        /// On the MouseLeave to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void fileToolStripMenuItem_MouseLeave(object sender, EventArgs e)
        {
            progressStatusLabel.Text = m_strStatusBeforeMouseEnter;
        }

        /// <summary>
        /// On the MouseEneter to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void openPSTToolStripMenuItem_MouseEnter(object sender, EventArgs e)
        {
            m_strStatusBeforeMouseEnter = progressStatusLabel.Text;
            progressStatusLabel.Text = "Click to open ost file.";
        }

        /// <summary>
        /// On the MouseLeave to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void openPSTToolStripMenuItem_MouseLeave(object sender, EventArgs e)
        {
            progressStatusLabel.Text = m_strStatusBeforeMouseEnter;
        }
        
        /// <summary>
        /// On the MouseEneter to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void openScanToolStripMenuItem_MouseEnter(object sender, EventArgs e)
        {
            m_strStatusBeforeMouseEnter = progressStatusLabel.Text;
            progressStatusLabel.Text = "Click to open saved scan(*.ssf) from file.";
        }

        /// <summary>
        /// On the MouseLeave to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void openScanToolStripMenuItem_MouseLeave(object sender, EventArgs e)
        {
            progressStatusLabel.Text = m_strStatusBeforeMouseEnter;
        }

        /// <summary>
        /// On the MouseEneter to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void saveScanToolStripMenuItem_MouseEnter(object sender, EventArgs e)
        {
            m_strStatusBeforeMouseEnter = progressStatusLabel.Text;
            progressStatusLabel.Text = "Click to save current scan to file(*.ssf).";
        }

        /// <summary>
        /// On the MouseLeave to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void saveScanToolStripMenuItem_MouseLeave(object sender, EventArgs e)
        {
            progressStatusLabel.Text = m_strStatusBeforeMouseEnter;
        }

        /// <summary>
        /// On the MouseEneter to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void exportToolStripMenuItem_MouseEnter(object sender, EventArgs e)
        {
            m_strStatusBeforeMouseEnter = progressStatusLabel.Text;
            progressStatusLabel.Text = "Click to recover corrupt file and save on desired destination.";
        }

        /// <summary>
        /// On the MouseLeave to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void exportToolStripMenuItem_MouseLeave(object sender, EventArgs e)
        {
            progressStatusLabel.Text = m_strStatusBeforeMouseEnter;
        }

        /// <summary>
        /// On the MouseEneter to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void recoverAsEMLToolStripMenuItem_MouseEnter(object sender, EventArgs e)
        {
            m_strStatusBeforeMouseEnter = progressStatusLabel.Text;
            progressStatusLabel.Text = "Click to recover corrupt file and save on desired destination in EML format.";
        }

        /// <summary>
        /// On the MouseLeave to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void recoverAsEMLToolStripMenuItem_MouseLeave(object sender, EventArgs e)
        {
            progressStatusLabel.Text = m_strStatusBeforeMouseEnter;
        }

        /// <summary>
        /// On the MouseEneter to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void recoverAsMSGToolStripMenuItem_MouseEnter(object sender, EventArgs e)
        {
            m_strStatusBeforeMouseEnter = progressStatusLabel.Text;
            progressStatusLabel.Text = "Click to recover corrupt file and save on desired destination in MSG format.";
        }

        /// <summary>
        /// On the MouseLeave to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void recoverAsMSGToolStripMenuItem_MouseLeave(object sender, EventArgs e)
        {
            progressStatusLabel.Text = m_strStatusBeforeMouseEnter;
        }

        /// <summary>
        /// On the MouseEneter to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void closeToolStripMenuItem_MouseEnter(object sender, EventArgs e)
        {
            m_strStatusBeforeMouseEnter = progressStatusLabel.Text;
            progressStatusLabel.Text = "Click to close currently scanned file.";
        }

        /// <summary>
        /// On the MouseLeave to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void closeToolStripMenuItem_MouseLeave(object sender, EventArgs e)
        {
            progressStatusLabel.Text = m_strStatusBeforeMouseEnter;
        }

        /// <summary>
        /// On the MouseEnter to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void toolStripMenuItemSaveAsPDF_MouseEnter(object sender, EventArgs e)
        {
            m_strStatusBeforeMouseEnter = progressStatusLabel.Text;
            progressStatusLabel.Text = "Click to save currently scanned file as PDF.";
        }

        /// <summary>
        /// On the MouseLeave to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void toolStripMenuItemSaveAsPDF_MouseLeave(object sender, EventArgs e)
        {
            progressStatusLabel.Text = m_strStatusBeforeMouseEnter;
        }

        /// <summary>
        /// On the MouseEnter to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void exitToolStripMenuItem_MouseEnter(object sender, EventArgs e)
        {
            m_strStatusBeforeMouseEnter = progressStatusLabel.Text;
            progressStatusLabel.Text = "Click to exit program.";
        }

        /// <summary>
        /// On the MouseLeave to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void exitToolStripMenuItem_MouseLeave(object sender, EventArgs e)
        {
            progressStatusLabel.Text = m_strStatusBeforeMouseEnter;
        }

        /// <summary>
        /// On the MouseEneter to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void buyOnline_MouseEnter(object sender, EventArgs e)
        {
            m_strStatusBeforeMouseEnter = progressStatusLabel.Text;
            progressStatusLabel.Text = "Click to buy full version online.";
        }

        /// <summary>
        /// On the MouseLeave to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void buyOnline_MouseLeave(object sender, EventArgs e)
        {
            progressStatusLabel.Text = m_strStatusBeforeMouseEnter;
        }
        #endregion
        #endregion
        #region Help Menu Click 

        /// <summary>
        /// To see about us for application
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void aboutUsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            PrinoVex.Gadgets.Util.ShowAboutUs(Company_Name, ConfigurationManager.AppSettings["AppName"], ConfigurationManager.AppSettings["Version"], "www.vendor.example");
        }

        /// <summary>
        /// To see the help content of the application
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void helpContentsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Help.ShowHelp(this, "Help.chm");
        }
        
        /// <summary>
        /// To Activate the Application
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void activateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            PrinoVex.Gadgets.Util.ActivateProduct(PrinoVex.UIFramework.Settings.GetSettingValue("AppName"));
            if (PrinoVex.Gadgets.Util.IsFullVersion())
            {
                // This title is built from ConfigurationManager rather than Settings. It has no
                // space before the version and no file part: AppName "Mail Tool" and Version "2.1"
                // give "Mail Tool - Full Version2.1".
                this.Text = ConfigurationManager.AppSettings["AppName"] + " - Full Version" + ConfigurationManager.AppSettings["Version"];
                // Activation stays available until the product reports full version.
                activateToolStripMenuItem.Enabled = false;
            }
            else
            {
                this.Text = ConfigurationManager.AppSettings["AppName"] + " - Demo Version" + ConfigurationManager.AppSettings["Version"];
                activateToolStripMenuItem.Enabled = true;
            }
        }

        /// <summary>
        /// To visit the website of the Applicaiton
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void visitWebsiteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the configured address in the named browser executable rather than the system
            // default browser.
            System.Diagnostics.Process.Start("IExplore.exe", PrinoVex.UIFramework.Settings.GetSettingValue("VisitWebSite"));
            
        }

        /// <summary>
        /// To visit contact support of the website
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void contactSupportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("IExplore.exe", PrinoVex.UIFramework.Settings.GetSettingValue("OnlineSupport"));
        }

        /// <summary>
        /// To open the buy online link to buy the application
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void buyOnlineToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("IExplore.exe", PrinoVex.UIFramework.Settings.GetSettingValue("BuyOnline"));
        }

        /// <summary>
        /// To open the buy online link to buy the application
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void buyOnline_Click(object sender, EventArgs e)
        {
            buyOnlineToolStripMenuItem_Click(sender, e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]      
        private void checkPrerequisiteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            checkPrerequisite(false);
        }
        #region MouseEnter/MouseLeave for Help Menu Click

        /// <summary>
        /// On the MouseEneter to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void helpToolStripMenuItem_MouseEnter(object sender, EventArgs e)
        {
            m_strStatusBeforeMouseEnter = progressStatusLabel.Text;
            progressStatusLabel.Text = "Click help menu.";
        }

        /// <summary>
        /// On the MouseLeave to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void helpToolStripMenuItem_MouseLeave(object sender, EventArgs e)
        {
            progressStatusLabel.Text = m_strStatusBeforeMouseEnter;
        }

        /// <summary>
        /// On the MouseEneter to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void aboutUsToolStripMenuItem_MouseEnter(object sender, EventArgs e)
        {
            m_strStatusBeforeMouseEnter = progressStatusLabel.Text;
            progressStatusLabel.Text = "Click to see about us.";
        }

        /// <summary>
        /// On the MouseLeave to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void aboutUsToolStripMenuItem_MouseLeave(object sender, EventArgs e)
        {
            progressStatusLabel.Text = m_strStatusBeforeMouseEnter;
        }

        /// <summary>
        /// On the MouseEneter to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void helpContentsToolStripMenuItem_MouseEnter(object sender, EventArgs e)
        {
            m_strStatusBeforeMouseEnter = progressStatusLabel.Text;
            progressStatusLabel.Text = "Click to see help file.";
        }

        /// <summary>
        /// On the MouseLeave to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void helpContentsToolStripMenuItem_MouseLeave(object sender, EventArgs e)
        {
            progressStatusLabel.Text = m_strStatusBeforeMouseEnter;  
        }

        /// <summary>
        /// On the MouseEneter to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void activateToolStripMenuItem_MouseEnter(object sender, EventArgs e)
        {
            m_strStatusBeforeMouseEnter = progressStatusLabel.Text;
            progressStatusLabel.Text = "Click to activate product to full version";
        }

        /// <summary>
        /// On the MouseLeave to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void activateToolStripMenuItem_MouseLeave(object sender, EventArgs e)
        {
            progressStatusLabel.Text = m_strStatusBeforeMouseEnter;
        }

        /// <summary>
        /// On the MouseEneter to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void visitWebsiteToolStripMenuItem_MouseEnter(object sender, EventArgs e)
        {
            m_strStatusBeforeMouseEnter = progressStatusLabel.Text;
            progressStatusLabel.Text = "Click to visit website";
        }

        /// <summary>
        /// On the MouseLeave to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void visitWebsiteToolStripMenuItem_MouseLeave(object sender, EventArgs e)
        {
            progressStatusLabel.Text = m_strStatusBeforeMouseEnter;          
        }

        /// <summary>
        /// On the MouseEneter to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void contactToolStripMenuItem_MouseEnter(object sender, EventArgs e)
        {
            m_strStatusBeforeMouseEnter = progressStatusLabel.Text;
            progressStatusLabel.Text = "Click to contact PrinoVex online support";
        }

        /// <summary>
        /// On the MouseLeave to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void contactToolStripMenuItem_MouseLeave(object sender, EventArgs e)
        {
            progressStatusLabel.Text = m_strStatusBeforeMouseEnter;
        }

        /// <summary>
        /// On the MouseEneter to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void checkPrerequisiteToolStripMenuItem_MouseEnter(object sender, EventArgs e)
        {
            m_strStatusBeforeMouseEnter = progressStatusLabel.Text;
            progressStatusLabel.Text = "Click to check prerequisite";
        }

        /// <summary>
        /// On the MouseLeave to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void checkPrerequisiteToolStripMenuItem_MouseLeave(object sender, EventArgs e)
        {
            progressStatusLabel.Text = m_strStatusBeforeMouseEnter;
        }
        #endregion
        #endregion
        #region MainMenuBarClick
      
        #region MainMenuFileItemClick
        /// <summary>
        /// To Open the .pst File
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void Menu_OpenPST_Click(object sender, EventArgs e)
        {
            // The toolbar button itself is handed on as sender, and closeToolStripMenuItem_Click
            // goes by its Text. That text decides whether opening asks before closing the old
            // file, and whether the new title keeps its file name.
            openPSTToolStripMenuItem_Click(sender, e);
        }

        /// <summary>
        /// To Open the scanned file
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void Menu_OpenScan_Click(object sender, EventArgs e)
        {
            // The toolbar button is handed on as sender to the close step in the same way.
            openScanToolStripMenuItem_Click(sender, e); 
        }

        /// <summary>
        /// To Save the scanned result
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void Menu_SaveScan_Click(object sender, EventArgs e)
        {
            saveScanToolStripMenuItem_Click(sender, e);
        }

        /// <summary>
        /// To recover corrupt OST File and Export it On Desired Destination
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void Menu_ExportPST_Click(object sender, EventArgs e)
        {
            exportToolStripMenuItem_Click(sender, e);
        }
        /// <summary>
        /// To recover corrupt OST File and Export it On Desired Destination
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void MenuItem_SaveAsPST_Click(object sender, EventArgs e)
        {
            exportToolStripMenuItem_Click(sender, e);

        }
        /// <summary>
        /// To recover corrupt OST File in EML format and Export it On Desired Destination
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void Menu_ExportAsEML_Click(object sender, EventArgs e)
        {
            recoverAsEMLToolStripMenuItem_Click(sender, e);

        }

        /// <summary>
        /// To recover corrupt OST File in EML format and Export it On Desired Destination
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void saveAsEMLToolStripMenuItem_Click(object sender, EventArgs e)
        {
            recoverAsEMLToolStripMenuItem_Click(sender, e);

        }

        /// <summary>
        /// To recover corrupt OST File in MSG format and Export it On Desired Destination
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void Menu_ExportAsMSG_Click(object sender, EventArgs e)
        {
            recoverAsMSGToolStripMenuItem_Click(sender, e);
        }

        /// <summary>
        /// To recover corrupt OST File in MSG format and Export it On Desired Destination
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void saveAsMSGToolStripMenuItem_Click(object sender, EventArgs e)
        {
            recoverAsMSGToolStripMenuItem_Click(sender, e);
            
        }

        /// <summary>
        /// To close the OST File
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void Menu_Close_Click(object sender, EventArgs e)
        {
            // Only a sender whose text is exactly "Close" sets the status back to Ready.
            closeToolStripMenuItem_Click(sender, e); 
        }
        #endregion
        #region MainMenuHelpItemClick
        /// <summary>
        /// To contact Customer Support
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void Menu_ContactSupport_Click(object sender, EventArgs e)
        {
            contactSupportToolStripMenuItem_Click(sender, e); 
        }
        
        /// <summary>
        /// To See Help Contents 
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void Menu_Help_Click(object sender, EventArgs e)
        {
            helpContentsToolStripMenuItem_Click(sender, e); 
        }

        #endregion
        #region MainMenu Item Click To Quit the product
        /// <summary>
        /// To exit the product
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void Menu_Exit_Click(object sender, EventArgs e)
        {
            exitToolStripMenuItem_Click(sender, e);
        }
        #endregion
          #region MouseEnter/MouseLeave for MainMenuBar

        /// <summary>
        /// On the MouseEneter to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void Menu_OpenPST_MouseEnter(object sender, EventArgs e)
        {
            openPSTToolStripMenuItem_MouseEnter(sender, e);
        }

        /// <summary>
        /// On the MouseLeave to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void Menu_OpenPST_MouseLeave(object sender, EventArgs e)
        {
            openPSTToolStripMenuItem_MouseLeave(sender, e);
        }

        /// <summary>
        /// To Recover Corrupt OST File and Export it On Desired Destination
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void Menu_ExportPST_MouseEnter(object sender, EventArgs e)
        {
            exportToolStripMenuItem_MouseEnter(sender, e);
        }

        /// <summary>
        /// On the MouseLeave to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void Menu_ExportPST_MouseLeave(object sender, EventArgs e)
        {
            exportToolStripMenuItem_MouseLeave(sender, e);
        }

        /// <summary>
        /// On the MouseEneter to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void Menu_ExportAsEML_MouseEnter(object sender, EventArgs e)
        {
            recoverAsEMLToolStripMenuItem_MouseEnter(sender, e);

        }

        /// <summary>
        /// On the MouseLeave to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void Menu_ExportAsEML_MouseLeave(object sender, EventArgs e)
        {
            recoverAsEMLToolStripMenuItem_MouseLeave(sender, e);
        }

        /// <summary>
        /// On the MouseEneter to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void Menu_ExportAsMSG_MouseEnter(object sender, EventArgs e)
        {
            recoverAsMSGToolStripMenuItem_MouseEnter(sender, e);
        }

        /// <summary>
        /// On the MouseLeave to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void Menu_ExportAsMSG_MouseLeave(object sender, EventArgs e)
        {
            recoverAsMSGToolStripMenuItem_MouseLeave(sender, e);
        }

        /// <summary>
        /// On the MouseEneter to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void Menu_Close_MouseEnter(object sender, EventArgs e)
        {
            closeToolStripMenuItem_MouseEnter(sender, e);
        }

        /// <summary>
        /// On the MouseLeave to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void Menu_Close_MouseLeave(object sender, EventArgs e)
        {
            closeToolStripMenuItem_MouseLeave(sender, e);
        }

        /// <summary>
        /// On the MouseEneter to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void Menu_Help_MouseEnter(object sender, EventArgs e)
        {
            helpContentsToolStripMenuItem_MouseEnter(sender, e);
        }

        /// <summary>
        /// On the MouseLeave to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void Menu_Help_MouseLeave(object sender, EventArgs e)
        {
            helpContentsToolStripMenuItem_MouseLeave(sender, e);
        }

        /// <summary>
        /// On the MouseEneter to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void Menu_ContactSupport_MouseEnter(object sender, EventArgs e)
        {
            contactToolStripMenuItem_MouseEnter(sender, e);
        }

        /// <summary>
        /// On the MouseLeave to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void Menu_ContactSupport_MouseLeave(object sender, EventArgs e)
        {
            contactToolStripMenuItem_MouseLeave(sender, e);
        }

        /// <summary>
        /// On the MouseEneter to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void Menu_Exit_MouseEnter(object sender, EventArgs e)
        {
            exitToolStripMenuItem_MouseEnter(sender, e);
        }

        /// <summary>
        /// On the MouseLeave to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void Menu_Exit_MouseLeave(object sender, EventArgs e)
        {
            exitToolStripMenuItem_MouseLeave(sender, e);
        }

        /// <summary>
        /// On the MouseEneter to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void MenuItem_SaveAsPST_MouseEnter(object sender, EventArgs e)
        {
            m_strStatusBeforeMouseEnter = progressStatusLabel.Text;
            progressStatusLabel.Text = "Click to recover corrupt file and save on desired destination in PST format";
        }

        /// <summary>
        /// On the MouseLeave to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void MenuItem_SaveAsPST_MouseLeave(object sender, EventArgs e)
        {
            progressStatusLabel.Text = m_strStatusBeforeMouseEnter;
        }

        /// <summary>
        /// On the MouseEneter to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void recoverAsEMLToolStripMenuItem_MouseEnter_1(object sender, EventArgs e)
        {
            m_strStatusBeforeMouseEnter = progressStatusLabel.Text;
            progressStatusLabel.Text = "Click to recover corrupt file and save on desired destination in EML format";
        }

        /// <summary>
        /// On the MouseLeave to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void recoverAsEMLToolStripMenuItem_MouseLeave_1(object sender, EventArgs e)
        {
            progressStatusLabel.Text = m_strStatusBeforeMouseEnter;
        }

        /// <summary>
        /// On the MouseEneter to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void recoverAsMSGToolStripMenuItem_MouseEnter_1(object sender, EventArgs e)
        {
            m_strStatusBeforeMouseEnter = progressStatusLabel.Text;
            progressStatusLabel.Text = "Click to recover corrupt file and save on desired destination in MSG format";
        }

        /// <summary>
        /// On the MouseLeave to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void recoverAsMSGToolStripMenuItem_MouseLeave_1(object sender, EventArgs e)
        {
            progressStatusLabel.Text = m_strStatusBeforeMouseEnter;
        }
        #endregion

        #endregion
        #endregion
        #region Frame Related functions

        #region Save Dirty Functionalities 
        /// <summary>
        /// To Save Entire Dirty Functionality on FormClosing Events
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void FrmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // The two questions differ: one also warns that running work will be cancelled.
                // Answering No to either keeps the form open.
                if (

                    m_bWorkInProgressFlag ?

                    PrinoVex.Gadgets.Util.ShowAlert(Company_Name,
                                PrinoVex.UIFramework.Settings.GetSettingValue("AppName"),
                                "Are you sure you would like to cancel the current activity and close the application? Click Yes to close the product else No to continue.",
                                PrinoVex.Gadgets.Choice.YESNO,
                                PrinoVex.Gadgets.IconType.QUESTION) == DialogResult.No
                      :
                      
                      PrinoVex.Gadgets.Util.ShowAlert(Company_Name,
                                PrinoVex.UIFramework.Settings.GetSettingValue("AppName"),
                                "Are you sure you would like to close the application? Click Yes to close or No to continue.",
                                PrinoVex.Gadgets.Choice.YESNO,
                                PrinoVex.Gadgets.IconType.QUESTION) == DialogResult.No)
                {
                e.Cancel = true;
                return;
                }

                // The appSettings section is encrypted on every exit, once the user has agreed to
                // close.
                PrinoVex.UIFramework.Settings.encryptConfigSection("appSettings");
                // Cleared before the close call so that it does not ask the work-in-progress
                // question a second time. Passing the form as sender also skips its question about
                // the scanned file.
                m_bWorkInProgressFlag = false;
                this.closeToolStripMenuItem_Click(sender, e);
            }
            catch (Exception ex)
            {
                // An exception leaves e.Cancel false, so the form still closes.
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
            }
        }

        #endregion
        #endregion

        #region Start Up / Main Screen

        /// <summary>
        /// To show the splash screen
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void doSplash()
        {
            try
            {
                // Runs on the UI thread before the message loop starts. Update paints the splash
                // at once, since nothing else would paint it during the 3000 ms sleep, and the
                // main form appears three seconds later.
                SplashScreen ss = new SplashScreen();
                ss.Show();
                ss.Opacity = 1;
                ss.Update();
                System.Threading.Thread.Sleep(3000);
                ss.Close();
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
            }
        }

        /// <summary>
        /// Check all the reauirements whether the tool will be able to export the file or not
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        private void checkPrerequisite(bool checkOnce)
        {
            try
            {

                // All four requirements are requested each time. checkOnce is true from startup
                // and false from the Help menu item. Exceptions are only logged.
                PrinoVex.Gadgets.Util.CheckPrerequisite(new PrinoVex.Gadgets.Requisite()
                {
                    AccessToFileSystem = true,
                    Redemption = true,
                    Outlook = true,
                    OutlookConfigured = true
                }, checkOnce);
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
            }
        }

        /// <summary>
        /// To set the title of the application from the config file
        /// AppName index would be AppName
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void FrmMain_Load(object sender, EventArgs e)
        {
            // Export, save and close items start disabled, and update_Status enables them at 100
            // percent.
            disableAllControls();
            try
            {

                if (PrinoVex.Gadgets.Util.IsFullVersion())
                {
                    // This title has no file part; SetHeaderTitle adds " (file)" once a file is
                    // chosen.
                    this.Text = PrinoVex.UIFramework.Settings.GetSettingValue("AppName") + " " + PrinoVex.UIFramework.Settings.GetSettingValue("Version") + " - Full Version";
                    this.buyOnlineToolStripMenuItem.Enabled = false;
                    this.buyOnline.Enabled = false;
                }
                else
                {
                    this.Text = PrinoVex.UIFramework.Settings.GetSettingValue("AppName") + " " + PrinoVex.UIFramework.Settings.GetSettingValue("Version") + " - Demo Version";
                }

            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
            }
        }

        /// <summary>
        /// To Disable Child Controls
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> bool </returns>
        private bool disableAllControls()
        {
            try
            {
                // Covers the file-dependent items in both the menu and the toolbar.
                // enableAllControls lists the same items, and the two lists must stay in step or
                // an item is left in the wrong state.
                MenuItem_SaveAsPST.Enabled = false;
                saveAsEMLToolStripMenuItem.Enabled = false;
                saveAsMSGToolStripMenuItem.Enabled = false;

                // added for pdf - 66195
                MenuItemSaveAs.Enabled = false;

                saveScanToolStripMenuItem.Enabled = false;

                exportToolStripMenuItem1.Enabled = false;

                closeToolStripMenuItem.Enabled = false;
                recoverAsEMLToolStripMenuItem1.Enabled = false;

                Menu_SaveScan.Enabled = false;
                Menu_ExportPST.Enabled = false;
                Menu_ExportAsEML.Enabled = false;
                Menu_ExportAsMSG.Enabled = false;

                //added for pdf
                MenuItemSaveAs.Enabled = false;
                Menu_Close.Enabled = false;

                toolStripMenuItemSaveAsPDF.Enabled = false;
                Menu_SaveAsPDF.Enabled = false;

                return true;
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
                return true;
            }
        }

        /// <summary>
        /// To Enable All Child Controls
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> bool </returns>
        private bool enableAllControls()
        {
            try
            {
                MenuItem_SaveAsPST.Enabled = true;
                saveAsEMLToolStripMenuItem.Enabled = true;
                saveAsMSGToolStripMenuItem.Enabled = true;
                exportToolStripMenuItem1.Enabled = true;
                recoverAsEMLToolStripMenuItem1.Enabled = true;
                saveScanToolStripMenuItem.Enabled = true;
                closeToolStripMenuItem.Enabled = true;
                Menu_SaveScan.Enabled = true;
                Menu_ExportPST.Enabled = true;
                Menu_ExportAsEML.Enabled = true;
                Menu_ExportAsMSG.Enabled = true;

                //added for pdf - 66195
                MenuItemSaveAs.Enabled = true;

                Menu_Close.Enabled = true;

                toolStripMenuItemSaveAsPDF.Enabled = true;
                Menu_SaveAsPDF.Enabled = true;

                return true;
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
                return true;
            }
        }

        /// <summary>
        /// function to show the messageClass of the folder
        /// </summary>
        /// <param name="sender"> pointer to the dataGridViewCeel object using which this functionality is called </param>
        /// <param name="e"> pointer to the dataGridViewCeelPaintingEventArgs object object with its event-arguments </param>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void contentGrid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Only body cells of the first column are painted here. RowIndex -1 is the header row,
            // which keeps default painting.
            if (e.ColumnIndex == 0 && e.RowIndex >= 0)
            {
                e.PaintBackground(e.ClipBounds, false);
                Point point;
                Rectangle rect = e.CellBounds;
                point = rect.Location;
                // Centers the icon horizontally: a 40-pixel cell with 16-pixel images gives an
                // offset of 12. Y moves down one pixel from the top.
                int offset = (e.CellBounds.Width - mainImages.ImageSize.Width) / 2;
                point.X += offset;
                point.Y += 1;

                // The cell value is the item's message class, matched exactly. A derived class
                // such as "IPM.Contact.Custom" gets the default icon.
                string iconName = (String)e.Value;
                if (iconName == "IPM.Contact")
                {
                    mainImages.Draw(e.Graphics, point, mainImages.Images.IndexOfKey("Contacts.ico"));
                }
                else if (iconName == "IPM.Appointment")
                {
                    mainImages.Draw(e.Graphics, point, mainImages.Images.IndexOfKey("Calendar.ico"));
                }
                else if (iconName == "IPM.StickyNote")
                {
                    mainImages.Draw(e.Graphics, point, mainImages.Images.IndexOfKey("Notes.ico"));
                }
                else if (iconName == "IPM.Task")
                {
                    mainImages.Draw(e.Graphics, point, mainImages.Images.IndexOfKey("Tasks.ico"));
                }
                else if (iconName == "IPM.Journal")
                {
                    mainImages.Draw(e.Graphics, point, mainImages.Images.IndexOfKey("Journals.ico"));
                }
                else if (iconName == "IPM.DistList")
                {
                    mainImages.Draw(e.Graphics, point, mainImages.Images.IndexOfKey("Groups.ico"));
                }
                else
                {
                    mainImages.Draw(e.Graphics, point, mainImages.Images.IndexOfKey("icon2.ico"));
                }
                // Stops the grid from painting the cell's text over the icon.
                e.Handled = true;
            }
        }

        /// <summary>
        /// On the MouseEneter to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void imagePanel_MouseEnter(object sender, EventArgs e)
        {
            m_strStatusBeforeMouseEnter = progressStatusLabel.Text;
            progressStatusLabel.Text = PrinoVex.UIFramework.Settings.GetSettingValue("AppName") + ": One click recovery of offline storage table (ost) file";
        }

        /// <summary>
        /// On the MouseLeave to show the proper information on the Progress StatusBar
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void imagePanel_MouseLeave(object sender, EventArgs e)
        {
            progressStatusLabel.Text = m_strStatusBeforeMouseEnter;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]      
        private void contentGrid_MouseEnter(object sender, EventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]      
        private void contentGrid_MouseLeave(object sender, EventArgs e)
        {
            // Restores the text saved by the most recent MouseEnter handler of any item;
            // contentGrid_MouseEnter saves nothing.
            progressStatusLabel.Text = m_strStatusBeforeMouseEnter;
        }


        #region PreRequisiteFunctions

        /// <summary>
        /// Register precquisite functions
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void registerPreRequisiteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                string path = null;
                // The x86 folder exists only on 64-bit Windows, so there the DLL goes under the
                // 32-bit Program Files folder. The paths assume drive C.
                if (System.IO.Directory.Exists("C:" + "\\" + "Program Files (x86)"))
                {
                    path = @"C:\Program Files (x86)";
                }
                else
                {
                    path = @"C:\Program Files";
                }
                try
                {
                    // The DLL is copied from the application's own folder, <Program
                    // Files>\<AppName>\, and only when no copy is present, so an existing copy is
                    // never replaced.
                    if (!System.IO.File.Exists(path + @"\Common Files\Common Apps" + @"\Redemption.dll"))
                    {
                        if (!System.IO.Directory.Exists(path + @"\Common Files\Common Apps"))
                        {
                            System.IO.Directory.CreateDirectory(path + @"\Common Files\Common Apps");
                        }
                        System.IO.File.Copy(path + @"\" + PrinoVex.UIFramework.Settings.GetSettingValue("AppName") + @"\Redemption.dll", path + @"\Common Files\Common Apps" + @"\Redemption.dll");
                    }
                    PrinoVex.Gadgets.Util.RegisterOutlookComponent(PrinoVex.UIFramework.Settings.GetSettingValue("CompanyName"), PrinoVex.UIFramework.Settings.GetSettingValue("AppName"));
                }
                catch (Exception ex1)
                {
                    m_objLogFile.Fatal(ex1.Message);
                    m_objLogFile.Fatal(ex1.StackTrace);
                    // Registration is attempted whether or not the copy worked.
                    PrinoVex.Gadgets.Util.RegisterOutlookComponent(PrinoVex.UIFramework.Settings.GetSettingValue("CompanyName"), PrinoVex.UIFramework.Settings.GetSettingValue("AppName"));
                }

            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
            }
        }

        #endregion

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void imagePanel_Paint(object sender, PaintEventArgs e)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]      
        private void Menu_Exit_CheckStateChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// To recover corrupt OST File as PDF and Export it On Desired Destination
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void Menu_SaveAsPDF_Click(object sender, EventArgs e)
        {
            if (PrinoVex.Gadgets.Util.IsFullVersion())
            {
                if (m_bWorkInProgressFlag)
                {
                    PrinoVex.Gadgets.Util.ShowAlert(Company_Name,
                        PrinoVex.UIFramework.Settings.GetSettingValue("AppName"),
                        "Another work in progress, Please wait till it finish.",
                        PrinoVex.Gadgets.Choice.OK,
                        PrinoVex.Gadgets.IconType.INFORMATION);
                    return;
                }

                if (m_StrFilePath == null && m_iSelectedOption == -1)
                {
                    PrinoVex.Gadgets.Util.ShowAlert(Company_Name,
                        PrinoVex.UIFramework.Settings.GetSettingValue("AppName"),
                        "Please load/scan the OST file before using the selected export option.",
                        PrinoVex.Gadgets.Choice.OK,
                        PrinoVex.Gadgets.IconType.INFORMATION);
                    return;
                }

                TreeNode rootNode = m_objMainCntrl.folderTree.Nodes[0];
                if ((!rootNode.Checked) && (!MainControl.checkAnySelectedNode(rootNode)))
                {
                    PrinoVex.Gadgets.Util.ShowAlert(Company_Name,
                        PrinoVex.UIFramework.Settings.GetSettingValue("AppName"),
                        "Please select a folder to export.",
                        PrinoVex.Gadgets.Choice.OK,
                        PrinoVex.Gadgets.IconType.INFORMATION);
                    return;
                }

                // No RootFolder is set, so browsing starts at the dialog's default root, the
                // desktop.
                FolderBrowserDialog oFBD = new FolderBrowserDialog();
                oFBD.ShowNewFolderButton = true;
                if (oFBD.ShowDialog() == DialogResult.OK)
                {
                    // 4 selects PDF in RecoverAs.
                    m_iSelectedOption = 4;
                    disableAllControls();
                    m_objMainCntrl.RecoverAs(m_iSelectedOption, oFBD.SelectedPath);
                }

                oFBD.Dispose();
                oFBD = null;
            }
            else
            {
                PrinoVex.Gadgets.Util.ShowAlert(Company_Name,
                        PrinoVex.UIFramework.Settings.GetSettingValue("AppName"),
                        "You are currently using the demo version of the product. Please upgrade to full version by clicking the Buy button from menu.",
                        PrinoVex.Gadgets.Choice.OK,
                        PrinoVex.Gadgets.IconType.INFORMATION);
            }
        }

        /// <summary>
        /// To recover corrupt OST File as PDF and Export it On Desired Destination
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]      
        /// <returns> void </returns>
        private void toolStripMenuItemSaveAsPDF_Click(object sender, EventArgs e)
        {
            Menu_SaveAsPDF_Click(sender, e);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Form controls
        private System.ComponentModel.IContainer components = null;
        private MenuStrip mainMenu;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem openPSTToolStripMenuItem;
        private ToolStripMenuItem saveScanToolStripMenuItem;
        private ToolStripMenuItem closeToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripMenuItem optionToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem aboutUsToolStripMenuItem;
        private ToolStripMenuItem helpContentsToolStripMenuItem;
        private ToolStripMenuItem activateToolStripMenuItem;
        private ToolStripMenuItem visitWebsiteToolStripMenuItem;
        private StatusStrip statusBar;
        private Panel imagePanel;
        private ToolStrip mainToolBar;
        private ToolStripButton Menu_OpenPST;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton Menu_OpenScan;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripButton Menu_SaveScan;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton Menu_Help;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripButton Menu_Exit;
        private ImageList mainImages2;
        private ToolStripMenuItem openScanToolStripMenuItem;
        private ToolStripMenuItem exportToolStripMenuItem1;
        private ToolStripStatusLabel progressPercentLabel;
        private ToolStripStatusLabel progressStatusLabel;
        private ToolStripMenuItem contactToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripButton Menu_ContactSupport;
        private ToolStripSeparator toolStripSeparator8;
        private ToolStripButton Menu_Close;
        private ImageList mainImages;
        private ToolStripMenuItem checkPrerequisiteToolStripMenuItem;
        private ToolStripButton Menu_ExportAsEML;
        private ToolStripButton Menu_ExportAsMSG;
        private ToolStripMenuItem recoverAsEMLToolStripMenuItem1;
        private ToolStripMenuItem recoverAsMSGToolStripMenuItem1;
        private ToolStripSeparator toolStripSeparator10;
        private ToolStripSeparator toolStripSeparator9;
        private ToolStripSeparator toolStripSeparator11;
        private ToolStripMenuItem MenuItem_SaveAsPST;
        private ToolStripMenuItem saveAsMSGToolStripMenuItem;
        private ToolStripMenuItem saveAsEMLToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator12;
        private ToolStripMenuItem buyOnlineToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator13;
        private ToolStripSeparator toolStripSeparator14;
        private ToolStripButton buyOnline;
        private Panel panelForUsrControl;
        private ToolStripProgressBar progressBar;
        private ToolStripMenuItem MenuItemSaveAs;
        private ToolStripButton Menu_ExportPST;
        private ToolStripMenuItem registerPreRequisiteToolStripMenuItem;
        private ToolStripMenuItem toolStripMenuItemRecentFiles;
        private ToolStripSeparator toolStripSeparator15;
        private ToolStripButton Menu_SaveAsPDF;
        private ToolStripSeparator toolStripSeparator16;
        private ToolStripMenuItem toolStripMenuItemSaveAsPDF;
        private PictureBox pictureBox1;
        private Panel pnlHeaderBlank;
        #endregion
    }
}
