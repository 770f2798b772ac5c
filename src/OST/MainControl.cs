/*
 * Drives one OST file from scan to export inside a user control. Init starts scanThread, which
 * opens the file through the shared static reader and turns its progress callbacks into Status
 * events; the completed handler then builds the folder tree from that reader. Selecting a tree
 * node runs loadGridThread, which fills a DataTable shaped by the node's image key and binds it to
 * the grid. Selecting a row looks the item up by its hidden MessageID and fills the preview.
 * RecoverAs starts one of four export workers, and each one counts the checked items and then
 * walks the tree from its first top-level node. The busy flag, m_strDisplayMsg and the item
 * counters are shared between each worker and its UI-thread handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using log4net;
using log4net.Config;
using Redemption;
using PrinoVex.Gadgets;
using PrinoVex.IExporter.PDFLibrary;
using PrinoVex.Recovery.Email;
using PrinoVex.UIFramework;

namespace PrinoVex.Recovery.OST
{
    /// <summary>
    /// Main user control of the OST recovery.
    /// It scans the OST file, shows its folders and the items of the selected folder with a message preview,
    /// and exports the checked folders to PST, EML, MSG or PDF.
    /// </summary>
    public partial class MainControl : UserControl, IProcessControl
    {
        /// <summary>
        /// Reader of the scanned file. Because it is static, every instance shares it. A scan
        /// replaces it and ShowScan sets it from a saved scan. Grid loading, preview and all
        /// exports read items through it or through the Folder objects it produced, and every
        /// export worker stops with a message while it is null.
        /// </summary>
        internal static PSTReaderManager pstReaderGenericObj = null;
        public delegate void ShowPreviewEventHandler(object sender, ShowPreviewEventArgs e);
        public static log4net.ILog m_objLogFile = log4net.LogManager.GetLogger("EmailRecoveryUI");

        /// <summary>
        /// Brand name read once per instance from settings and passed as the first argument of
        /// every alert this control shows.
        /// </summary>
        string Company_Name = Settings.GetSettingValue("BrandName");

        /// <summary>
        /// Raised by populateDataTable with a ShowPreviewEventArgs built from true each time a
        /// folder starts loading. That method runs on loadGridThread, so subscribers receive the
        /// event on the worker thread, not the UI thread.
        /// </summary>
        public event ShowPreviewEventHandler ShowPreview;
        public delegate void StatusHandler(object sender, StatusEventArgs e);

        /// <summary>
        /// Carries a percentage and a text to the owner's progress display. setPercentStatus raises
        /// it for every non-negative percentage, and populateTree raises it once more when a scan
        /// turns out to hold no folders.
        /// </summary>
        public event StatusHandler Status;

        /// <summary>
        /// Full path of the tree node whose items fill the grid. populateDataTable sets it before
        /// any rows exist, and RowStateChanged reads it when a row is selected.
        /// </summary>
        private String m_strSelectedFolderPath;
        /// <summary>
        /// Holds the MessageID value of the item last shown in the preview, which is that item's
        /// index in its folder, or -1 when nothing is shown. Selecting the same item again is then
        /// ignored. folderTree_AfterSelect resets it to -1, so the first item selected in a new
        /// folder always loads.
        /// </summary>
        private int m_iSelectedRowIndex;
        /// <summary>
        /// Paths of inline attachments written to the temp folder for the current preview.
        /// cleanTempFolder deletes them before the next preview is built.
        /// </summary>
        private List<string> m_lstPreviewTempFiles = new List<string>();

        /// <summary>
        /// Owning form. Only the file-path constructor sets it, and there it is used to subscribe
        /// to the form's CancelExport event.
        /// </summary>
        private FrmMain m_objfrmMain;
        /// <summary>
        /// Last percentage passed to setPercentStatus. Negative values are stored here too,
        /// although they raise no Status event.
        /// </summary>
        private int m_iPercentScan;
        /// <summary>
        /// Items attempted so far in the running export. exportAllItemsToRDO and
        /// exportAllItemsAsPDF increase it once per item index they try.
        /// </summary>
        private int m_iExportedItems;
        /// <summary>
        /// Sum of item counts of all checked folders, taken by totalSelectedItems before an export
        /// walk. With 30 items done of 120, progress is 30 * 100 / 120 = 25.
        /// </summary>
        private int m_iTotalItems;
        private int m_iPrevRowId;
        /// <summary>
        /// Output format that exportAllItemsToRDO reads when it saves items as files. The EML
        /// option saves as RFC 822 and any other value as MSG. The EML and MSG workers set it
        /// before their tree walk.
        /// </summary>
        private int m_iExportAsOption;
        /// <summary>
        /// File to scan, set by the file-path constructor. Init does nothing while it is null, and
        /// every result message quotes it.
        /// </summary>
        private string m_strFilePath;
        /// <summary>
        /// Upper-case extension derived from m_strFilePath by Init. It is used only in status
        /// texts.
        /// </summary>
        private string m_strFileExtension;
        /// <summary>
        /// Outcome text of the running operation. The worker thread writes it, and the
        /// ProgressChanged and RunWorkerCompleted handlers read it on the UI thread. Each scan,
        /// grid load or export overwrites it when it starts, so the last writer wins.
        /// </summary>
        private string m_strDisplayMsg;
        /// <summary>
        /// Target PST file path for exportThread, set by exportAsPST.
        /// </summary>
        private string m_StrExportFilePath;
        private string m_strExportAsExtension;
        /// <summary>
        /// Destination directory chosen for an EML, MSG or PDF export. The worker creates a
        /// timestamped root directory inside it rather than writing into it directly.
        /// </summary>
        private string m_StrExportFolderPath;
        /// <summary>
        /// Scratch PST in the user's temp folder. The EML and MSG workers build items in it before
        /// saving them as files.
        /// </summary>
        private string m_strTempPSTFilePath;
        /// <summary>
        /// Timestamped directory actually created inside m_StrExportFolderPath for the running EML,
        /// MSG or PDF export.
        /// </summary>
        private string m_strExportRootDir;
        private bool m_bDataExists;
        /// <summary>
        /// True from the start of a scan or export until its completed handler runs. Init refuses
        /// to start a scan while it is set, and scanThread_RunWorkerCompleted re-enables the
        /// controls only when it is set.
        /// </summary>
        private bool m_bWorkInProgressFlag;
        /// <summary>
        /// Guard against a second grid load. folderTree_AfterSelect sets it, and populateDataTable
        /// clears it when it finishes or leaves early.
        /// </summary>
        private bool m_bPopulatingItems;
        /// <summary>
        /// Set once Init has handed the scan to scanThread.
        /// </summary>
        private bool m_bRecoverFlag;
        /// <summary>
        /// Table filled on loadGridThread and bound to contentGrid when the load completes.
        /// addDataTableColumns creates a new one for every selection.
        /// </summary>
        private DataTable m_objDataTable;
        /// <summary>
        /// Folder whose items are in the grid. populateDataTable sets it after each item it reads,
        /// and the preview and the load progress text read it.
        /// </summary>
        private Folder m_SelectedFolder;
        private Folder m_SelFolderBackup;
        private MSGPreview m_objmsgPreview;
        /// <summary>
        /// Inbox of the scratch PST opened by the EML and MSG workers. Every item is created there
        /// and then saved as a file, so it must be set before exportAllItemsAsEML or
        /// exportAllItemsAsMSG run.
        /// </summary>
        private RDOFolder m_objInboxFolder;

        #region Treeview/DataGrid -Check recurive operation
        
        /// <summary>
        /// This method checks check property of all the child nodes of the currently selected node.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void folderTree_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Setting a child's Checked property raises AfterCheck again for that child. One click
            // therefore spreads the new state through the whole subtree, one level per call. The
            // root's Checked = true in populateTree reaches every folder this way.
            try
            {
                TreeNode parentNode = e.Node;
                if (parentNode.Nodes.Count > 0)
                {
                    foreach (TreeNode childNode in parentNode.Nodes)
                    {
                        childNode.Checked = parentNode.Checked;
                    }
                }
            }
            catch (Exception exObj)
            {
                m_objLogFile.Fatal(exObj.Message);
                m_objLogFile.Fatal(exObj.StackTrace);
            }
        }
        
        /// <summary>
        /// This method changes cell based on the item type.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void contentGrid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Only data cells of the first column are painted here. That column holds the item's
            // message class string, which populateDataTable puts there, and the string is drawn as
            // an icon instead of text.
            if (e.ColumnIndex == 0 && e.RowIndex >= 0)
            {
                // Only the background is painted, so the message class text itself never appears
                // in the cell.
                e.PaintBackground(e.ClipBounds, false);

                /*
                 * The cellBounds.Location part gives me the "origin" of the cell.
                 * Or in other words the upper left corner of the cell.
                 * Then you are free to do offsets.
                 */
                Point iconPosition = e.CellBounds.Location;
                //your position + Half of the cell size - half of the image assuring centering
                int offsetx = (e.CellBounds.Width - mainImages.ImageSize.Width) / 2;
                // The icon is centred horizontally. For a 25-pixel cell and 16-pixel images,
                // offsetx = (25 - 16) / 2 = 4 with integer division, so the icon starts 4 pixels
                // in. The extra pixel down keeps it off the top border.
                iconPosition.X += offsetx;
                iconPosition.Y += 1;

                // The cast holds because every DataTable column, including this one, is typed as
                // string.
                string cellValue = (string)e.Value;

                // Known message classes map to image keys. Anything not listed, including
                // IPM.Note, gets icon2.ico.
                if (cellValue == "IPM.Contact")
                    mainImages.Draw(e.Graphics, iconPosition, mainImages.Images.IndexOfKey("Contacts.ico"));
                else if (cellValue == "IPM.Appointment")
                    mainImages.Draw(e.Graphics, iconPosition, mainImages.Images.IndexOfKey("Calendar.ico"));
                else if (cellValue == "IPM.StickyNote")
                    mainImages.Draw(e.Graphics, iconPosition, mainImages.Images.IndexOfKey("Notes.ico"));
                else if (cellValue == "IPM.Task")
                    mainImages.Draw(e.Graphics, iconPosition, mainImages.Images.IndexOfKey("Tasks.ico"));
                else if (cellValue == "IPM.Journal")
                    mainImages.Draw(e.Graphics, iconPosition, mainImages.Images.IndexOfKey("Journals.ico"));
                else if (cellValue == "IPM.DistList")
                    mainImages.Draw(e.Graphics, iconPosition, mainImages.Images.IndexOfKey("Groups.ico")); 
                else
                    mainImages.Draw(e.Graphics, iconPosition, mainImages.Images.IndexOfKey("icon2.ico"));
                

                // Marks the cell as painted so the grid does not draw its default content over the
                // icon.
                e.Handled = true;
            }
        }
        #endregion

        /// <summary>
        /// Parameterless constructor. It leaves m_objfrmMain unset and does not create the preview,
        /// so CancelExport is not wired and MsgPrevPanel has no child. It is also the only
        /// constructor that configures log4net from the application configuration.
        /// </summary>
        public MainControl()
        {
            
            m_iPrevRowId = -1;
            InitializeComponent();
            m_strSelectedFolderPath = null;
            m_iSelectedRowIndex = -1;
            XmlConfigurator.Configure();
        }


        /// <summary>
        /// Run-time constructor. It records the file to scan, subscribes to the form's CancelExport
        /// so the user can stop a worker, and adds the preview control. p_tempMain is dereferenced,
        /// so it must not be null. A null path leaves m_strFilePath unset, and Init then does
        /// nothing.
        /// </summary>
        public MainControl(String p_strFilePath, FrmMain p_tempMain)
        {
            m_iPrevRowId = -1;
            InitializeComponent();

            if (p_strFilePath != null)
            {
                m_strFilePath = p_strFilePath;
            }

            m_objfrmMain = p_tempMain;
            m_objfrmMain.CancelExport += new FrmMain.CancelExportEventHandler(m_objfrmMain_CancelExport);
            // The preview must end up as the first child of MsgPrevPanel, because RowStateChanged
            // reaches it as MsgPrevPanel.Controls[0].
            initPreviewControl();
        }

        private void initPreviewControl()
        {
            // The preview is created hidden and docked to fill its panel. It stays hidden until a
            // row with a readable email is selected.
            m_objmsgPreview = new MSGPreview();
            m_objmsgPreview.Dock = DockStyle.Fill;
            m_objmsgPreview.Visible = false;
            MsgPrevPanel.Controls.Add(m_objmsgPreview);
        }

        /// <summary>
        /// Cancels only the first busy worker, checked in this order: scan, PST export, EML, MSG,
        /// PDF. loadGridThread is never cancelled here. Cancellation only raises
        /// CancellationPending, and the export walks check it between folders and between items, so
        /// a cancel takes effect at the next such check.
        /// </summary>
        void m_objfrmMain_CancelExport(object sender, CancelExportEventArgs e)
        {
            if (e.m_bStopExport == true)
            {
                if (scanThread.IsBusy == true)
                {
                    scanThread.CancelAsync();
                }
                else if (exportThread.IsBusy == true)
                {
                    exportThread.CancelAsync();
                }
                else if (exportThreadAsEML.IsBusy == true)
                {
                    exportThreadAsEML.CancelAsync();
                }
                else if (exportThreadAsMSG.IsBusy == true)
                {
                    exportThreadAsMSG.CancelAsync();
                }
                else if (exportThreadAsPDF.IsBusy == true)
                {
                    exportThreadAsPDF.CancelAsync();
                }
            }
        }

        /// <summary>
        /// Fires for every change of a row's state, not just selection. Preview work happens only
        /// when the Selected bit is part of the change.
        /// </summary>
        private void contentGrid_RowStateChanged(object sender, DataGridViewRowStateChangedEventArgs e)
        {
            int iRowId = -1;
            string strCurrentFolderPath = null;

            // An emptied grid reports a row with a negative index. The preview is hidden then
            // instead of reading a MessageID that does not exist.
            if ((e.Row.Index < 0) && (contentGrid.RowCount == 0))
            {
                this.MsgPrevPanel.Controls[0].Visible = false;
                return;
            }
   
            // Only selection changes load a preview (Mono reports the row's whole state here).
            if ((e.StateChanged & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected)
            {
                // MessageID holds the item's index in m_SelectedFolder, so it can go straight to
                // Folder.GetItem. Rows and indexes can differ: if item 2 could not be read, the
                // row after item 1 carries MessageID 3. The value is stored as text and parsed
                // back here.
                iRowId = int.Parse(contentGrid.Rows[e.Row.Index].Cells["MessageID"].Value.ToString());
                strCurrentFolderPath = m_strSelectedFolderPath;

                // Selecting the item already shown again is ignored, so its preview and temp files
                // are not rebuilt.
                if (strCurrentFolderPath == m_strSelectedFolderPath && iRowId != m_iSelectedRowIndex)
                {
                    m_iSelectedRowIndex = iRowId;
                    PreviewDetails pDetails = new PreviewDetails();

                    // The preview appears only when the folder has items and populateEmailFields
                    // accepts the item. Contacts, tasks and the other non-email types hide it.
                    if (m_SelectedFolder.TotalRecoverableEmails > 0 && populateEmailFields(iRowId, ref pDetails))
                    {
                        // The preview is resized to the panel before it is shown, so it fills the
                        // space available at this moment.
                        this.MsgPrevPanel.Controls[0].Size = this.MsgPrevPanel.Size;
                        this.MsgPrevPanel.Controls[0].Visible = true;
                        this.m_objmsgPreview.ShowMessage(pDetails);
                    }
                    else
                    {
                        MsgPrevPanel.Controls[0].Visible = false;
                    }
                }
            }
        }


        /// <summary>
        /// Deletes the inline attachment files that the preview wrote to the user's temp folder.
        /// A file that cannot be deleted, for example because it is locked, is skipped
        /// without logging.
        /// </summary>
        private void cleanTempFolder()
        {
            try
            {
                foreach (var file in m_lstPreviewTempFiles)
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch (Exception)
                    {
                        
                    }
                }
                // The list is emptied even when some deletes failed, so files that could not be
                // deleted are not tried again later.
                m_lstPreviewTempFiles.Clear();
            }
            catch (Exception exObj)
            {
                m_objLogFile.Fatal(exObj.Message);
                m_objLogFile.Fatal(exObj.StackTrace);
            }
        }

        /// <summary>
        /// Fills preview data for the item at index p_iRowId of m_SelectedFolder and reports
        /// whether the preview may be shown. It returns false for non-email items and on any
        /// exception. It returns true otherwise, including when GetItem yields no item, in which
        /// case p_objPreviewDetails keeps its defaults.
        /// </summary>
        private bool populateEmailFields(Int32 p_iRowId, ref PreviewDetails p_objPreviewDetails)
        {
            EmailItem m_EmailObj = null;
            object pItemObj = null;
            int iItemType = 0;

            int iAttachCount = 0;
            int i = 0;
            String strCID = null;
            // The previous preview's temp files are removed first, so the temp folder holds only
            // the current message's inline attachments.
            cleanTempFolder();
            // Static reader flag set before the item is read. populateDataTable sets it the same
            // way before loading a folder.
            PSTReaderManager.IsPreview = true;

            try
            {
                if (m_SelectedFolder.GetItem(p_iRowId, out pItemObj, ref iItemType) && pItemObj != null)
                {
                    if (iItemType == (int)RecoverableItemsTypes.EMAILITEM)
                    {
                        m_EmailObj = (EmailItem)pItemObj;
                        p_objPreviewDetails.From = m_EmailObj.SenderName;
                        p_objPreviewDetails.SentOn = m_EmailObj.SentOn.ToString();
                        p_objPreviewDetails.To = m_EmailObj.To;
                        p_objPreviewDetails.CC = m_EmailObj.CC;
                        p_objPreviewDetails.Subject = m_EmailObj.Subject;

                        // An empty plain-text body falls back to BodyPrefix.
                        if (String.IsNullOrEmpty(m_EmailObj.Body))
                            p_objPreviewDetails.Body = m_EmailObj.BodyPrefix;
                        else
                            p_objPreviewDetails.Body = m_EmailObj.Body;

                        p_objPreviewDetails.RTFBody = m_EmailObj.RTFBody;

                        // When the codepage is 0 and the string HTML body is not empty, that
                        // string is used as it is. Otherwise the raw HTML bytes are decoded with
                        // the item's codepage; for example 65001 decodes them as UTF-8. When
                        // neither branch applies, HTMLBody stays unset.
                        if (m_EmailObj.InternetCodepage == 0 && !string.IsNullOrEmpty(m_EmailObj.HTMLBody))
                        {
                            p_objPreviewDetails.HTMLBody = m_EmailObj.HTMLBody;
                        }
                        else if (m_EmailObj.ByteArrHtmlBody != null && m_EmailObj.ByteArrHtmlBody.Length > 0)
                        {
                            // GetEncoding throws for a codepage the runtime does not know. The
                            // catch below then turns the whole preview into a failure.
                            System.Text.Encoding textEncoding = System.Text.Encoding.GetEncoding(m_EmailObj.InternetCodepage);
                            p_objPreviewDetails.HTMLBody = textEncoding.GetString(m_EmailObj.ByteArrHtmlBody);
                        }
                        // if condition is added so that null won't be stored
                        if (m_EmailObj.Attachments != null)
                            p_objPreviewDetails.Attachments = new List<PreviewDetails.attachmentData>();

                        // Every attachment is listed in the preview. Only hidden ones are written
                        // to disk, because only they are linked into the HTML body by content ID
                        // below.
                        if (m_EmailObj.Attachments != null)
                        {
                            iAttachCount = m_EmailObj.Attachments.Count;
                            for (i = 0; i < iAttachCount; i++)
                            {
                                PreviewDetails.attachmentData objAttachta = new PreviewDetails.attachmentData();
                                objAttachta.FileName = ((Attachment)m_EmailObj.Attachments[i]).FileName;
                                objAttachta.AsArray = ((Attachment)m_EmailObj.Attachments[i]).AsArray;
                                objAttachta.ContentId = ((Attachment)m_EmailObj.Attachments[i]).ContentID;
                                objAttachta.Hidden = ((Attachment)m_EmailObj.Attachments[i]).Hidden;
                                p_objPreviewDetails.Attachments.Add(objAttachta);
                                if (objAttachta.Hidden == true)
                                {
                                    // A hidden attachment without a name is named att plus its
                                    // position plus its extension, or plus .jpg when it has no
                                    // extension. For example the third attachment with extension
                                    // .png becomes att2.png.
                                    if (objAttachta.FileName == null)
                                    {
                                        if (((Attachment)m_EmailObj.Attachments[i]).Extension != null)
                                        {
                                            objAttachta.FileName = "att" + i + ((Attachment)m_EmailObj.Attachments[i]).Extension;
                                        }
                                        else
                                        {
                                            objAttachta.FileName = "att" + i + ".jpg";
                                        }
                                    }

                                    if (objAttachta.AsArray != null)
                                    {
                                        // Path.GetFileName keeps only the last segment of the
                                        // name, so the file is always written directly into the
                                        // temp folder.
                                        string strTempFilePath = Path.Combine(Path.GetTempPath(), Path.GetFileName(objAttachta.FileName));
                                        File.WriteAllBytes(strTempFilePath, objAttachta.AsArray);
                                        m_lstPreviewTempFiles.Add(strTempFilePath);
                                        //replace cid with temp directory
                                        if (p_objPreviewDetails.HTMLBody != null)
                                        {
                                            strCID = ((Attachment)m_EmailObj.Attachments[i]).ContentID;
                                            if (strCID != null)
                                            {
                                                if (p_objPreviewDetails.HTMLBody.IndexOf(strCID) != -1)
                                                {
                                                    // The reference cid:<ContentID> is rewritten to the
                                                    // local temp path so the preview can load the image
                                                    // from disk. The IndexOf test looks for the bare ID,
                                                    // and Replace changes nothing when the ID appears
                                                    // without the cid: prefix.
                                                    p_objPreviewDetails.HTMLBody = p_objPreviewDetails.HTMLBody.Replace("cid:" + strCID, strTempFilePath);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                        return false;
                }
            }
            catch (Exception exObj)
            {
                m_objLogFile.Fatal(exObj.Message);
                m_objLogFile.Fatal(exObj.StackTrace);
                return false;
            }
            return true;
        }


        /// <summary>
        /// Records the percentage and raises Status only for values of zero or more. A caller can
        /// pass a negative value to update m_iPercentScan without any event.
        /// </summary>
        private void setPercentStatus(int p_iPercent, string p_strStatus)
        {
            m_iPercentScan = p_iPercent;
            if (p_iPercent >= 0)
            {
                StatusEventArgs statusObj = new StatusEventArgs(p_iPercent, p_strStatus);
                Status(this, statusObj);
            }
        }


        #region populateGrid methods

        /// <summary>
        /// Adds grid columns for the layout chosen by the node's image key. Contacts, journals,
        /// notes, tasks and calendars each have their own set, and every other key gets the mail
        /// layout. Each set starts with a fixed 25-pixel icon column and ends with the hidden
        /// MessageID column. The key is returned so a caller can pick the matching row layout.
        /// </summary>
        private string printDataGridHeader(TreeNode p_SelectedNode)
        {
            string iNodeImageKey = p_SelectedNode.ImageKey;

            try
            {
                switch (iNodeImageKey)
                {
                    case "Contacts.ico":
                        contentGrid.Columns.Add("Msg", " ");
                        contentGrid.Columns["Msg"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                        contentGrid.Columns["Msg"].Width = 25;
                        contentGrid.Columns["Msg"].MinimumWidth = 25;

                        contentGrid.Columns.Add("FullName", "Full Name");
                        contentGrid.Columns["FullName"].MinimumWidth = 80;

                        contentGrid.Columns.Add("Company", "Company");
                        contentGrid.Columns["Company"].MinimumWidth = 80;

                        contentGrid.Columns.Add("FileAs", "File As");
                        contentGrid.Columns["FileAs"].MinimumWidth = 80;

                        contentGrid.Columns.Add("Categories", "Categories");
                        contentGrid.Columns["Categories"].MinimumWidth = 80;

                        contentGrid.Columns.Add("BusinessPhone", "Business Phone");
                        contentGrid.Columns["BusinessPhone"].MinimumWidth = 80;

                        contentGrid.Columns.Add("BusinessFax", "Business Fax");
                        contentGrid.Columns["BusinessFax"].MinimumWidth = 80;

                        contentGrid.Columns.Add("HomePhone", "Home Phone");
                        contentGrid.Columns["HomePhone"].MinimumWidth = 80;

                        contentGrid.Columns.Add("MobilePhone", "Mobile Phone");
                        contentGrid.Columns["MobilePhone"].MinimumWidth = 80;

                        contentGrid.Columns.Add("Size", "Size");
                        contentGrid.Columns["Size"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                        contentGrid.Columns["Size"].Width = 70;
                        contentGrid.Columns["Size"].MinimumWidth = 70;

                        break;
                    case "Journals.ico":
                        contentGrid.Columns.Add("Msg", " ");
                        contentGrid.Columns["Msg"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                        contentGrid.Columns["Msg"].Width = 25;
                        contentGrid.Columns["Msg"].MinimumWidth = 25;

                        contentGrid.Columns.Add("EntryType", "EntryType");
                        contentGrid.Columns["EntryType"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                        contentGrid.Columns["EntryType"].Width = 120;
                        contentGrid.Columns["EntryType"].MinimumWidth = 120;

                        contentGrid.Columns.Add("Subject", "Subject");
                        contentGrid.Columns["Subject"].MinimumWidth = 240;

                        contentGrid.Columns.Add("Start", "Start");
                        contentGrid.Columns["Start"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                        contentGrid.Columns["Start"].Width = 120;
                        contentGrid.Columns["Start"].MinimumWidth = 120;

                        contentGrid.Columns.Add("Duration", "Duration");
                        contentGrid.Columns["Duration"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                        contentGrid.Columns["Duration"].Width = 120;
                        contentGrid.Columns["Duration"].MinimumWidth = 120;

                        contentGrid.Columns.Add("Categories", "Categories");
                        contentGrid.Columns["Categories"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                        contentGrid.Columns["Categories"].Width = 120;
                        contentGrid.Columns["Categories"].MinimumWidth = 120;

                        contentGrid.Columns.Add("Size", "Size");
                        contentGrid.Columns["Size"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                        contentGrid.Columns["Size"].Width = 70;
                        contentGrid.Columns["Size"].MinimumWidth = 70;

                        break;
                    case "Notes.ico":
                        contentGrid.Columns.Add("Msg", " ");
                        contentGrid.Columns["Msg"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                        contentGrid.Columns["Msg"].Width = 25;
                        contentGrid.Columns["Msg"].MinimumWidth = 25;

                        contentGrid.Columns.Add("Subject", "Subject");
                        contentGrid.Columns["Subject"].MinimumWidth = 240;

                        contentGrid.Columns.Add("Created", "Created");
                        contentGrid.Columns["Created"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                        contentGrid.Columns["Created"].Width = 120;
                        contentGrid.Columns["Created"].MinimumWidth = 120;

                        contentGrid.Columns.Add("Categories", "Categories");
                        contentGrid.Columns["Categories"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                        contentGrid.Columns["Categories"].Width = 120;
                        contentGrid.Columns["Categories"].MinimumWidth = 120;

                        contentGrid.Columns.Add("Size", "Size");
                        contentGrid.Columns["Size"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                        contentGrid.Columns["Size"].Width = 70;
                        contentGrid.Columns["Size"].MinimumWidth = 70;

                        break;
                    case "Tasks.ico":
                        contentGrid.Columns.Add("Msg", " ");
                        contentGrid.Columns["Msg"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                        contentGrid.Columns["Msg"].Width = 25;
                        contentGrid.Columns["Msg"].MinimumWidth = 25;

                        contentGrid.Columns.Add("Subject", "Subject");
                        contentGrid.Columns["Subject"].MinimumWidth = 280;

                        contentGrid.Columns.Add("Status", "Status");
                        contentGrid.Columns["Status"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                        contentGrid.Columns["Status"].Width = 170;
                        contentGrid.Columns["Status"].MinimumWidth = 170;

                        contentGrid.Columns.Add("DueDate", "Due Date");
                        contentGrid.Columns["DueDate"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                        contentGrid.Columns["DueDate"].Width = 140;
                        contentGrid.Columns["DueDate"].MinimumWidth = 140;

                        contentGrid.Columns.Add("%Complete", "% Complete");
                        contentGrid.Columns["%Complete"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                        contentGrid.Columns["%Complete"].Width = 90;
                        contentGrid.Columns["%Complete"].MinimumWidth = 90;

                        contentGrid.Columns.Add("Categories", "Categories");
                        contentGrid.Columns["Categories"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                        contentGrid.Columns["Categories"].Width = 120;
                        contentGrid.Columns["Categories"].MinimumWidth = 120;

                        contentGrid.Columns.Add("Size", "Size");
                        contentGrid.Columns["Size"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                        contentGrid.Columns["Size"].Width = 70;
                        contentGrid.Columns["Size"].MinimumWidth = 70;

                        break;
                    case "Calendar.ico":
                        contentGrid.Columns.Add("Msg", " ");
                        contentGrid.Columns["Msg"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                        contentGrid.Columns["Msg"].Width = 25;
                        contentGrid.Columns["Msg"].MinimumWidth = 25;

                        contentGrid.Columns.Add("Subject", "Subject");
                        contentGrid.Columns["Subject"].MinimumWidth = 240;

                        contentGrid.Columns.Add("location", "location");
                        contentGrid.Columns["location"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                        contentGrid.Columns["location"].Width = 120;
                        contentGrid.Columns["location"].MinimumWidth = 120;

                        contentGrid.Columns.Add("Start", "Start");
                        contentGrid.Columns["Start"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                        contentGrid.Columns["Start"].Width = 120;
                        contentGrid.Columns["Start"].MinimumWidth = 120;

                        contentGrid.Columns.Add("End", "End");
                        contentGrid.Columns["End"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                        contentGrid.Columns["End"].Width = 120;
                        contentGrid.Columns["End"].MinimumWidth = 120;

                        contentGrid.Columns.Add("RecurrencePattern", "Recurrence Pattern");
                        contentGrid.Columns["RecurrencePattern"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                        contentGrid.Columns["RecurrencePattern"].Width = 120;
                        contentGrid.Columns["RecurrencePattern"].MinimumWidth = 120;

                        contentGrid.Columns.Add("Categories", "Categories");
                        contentGrid.Columns["Categories"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                        contentGrid.Columns["Categories"].Width = 120;
                        contentGrid.Columns["Categories"].MinimumWidth = 120;


                        contentGrid.Columns.Add("Size", "Size");
                        contentGrid.Columns["Size"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                        contentGrid.Columns["Size"].Width = 70;
                        contentGrid.Columns["Size"].MinimumWidth = 70;

                        break;
                    default:
                        contentGrid.Columns.Add("Msg", " ");
                        contentGrid.Columns["Msg"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                        contentGrid.Columns["Msg"].Width = 25;
                        contentGrid.Columns["Msg"].MinimumWidth = 25;

                        contentGrid.Columns.Add("From", "From");
                        contentGrid.Columns["From"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                        contentGrid.Columns["From"].Width = 120;
                        contentGrid.Columns["From"].MinimumWidth = 120;

                        contentGrid.Columns.Add("Subject", "Subject");
                        contentGrid.Columns["Subject"].MinimumWidth = 240;

                        contentGrid.Columns.Add("RecievedTime", "Recieved Time");
                        contentGrid.Columns["RecievedTime"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                        contentGrid.Columns["RecievedTime"].Width = 120;
                        contentGrid.Columns["RecievedTime"].MinimumWidth = 120;

                        contentGrid.Columns.Add("Size", "Size");
                        contentGrid.Columns["Size"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                        contentGrid.Columns["Size"].Width = 70;
                        contentGrid.Columns["Size"].MinimumWidth = 70;

                        break;
                }

                // MessageID is added for every layout and hidden, so rows map back to folder items
                // without showing the index.
                contentGrid.Columns.Add("MessageID", "MessageID");
                contentGrid.Columns["MessageID"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                contentGrid.Columns["MessageID"].Width = 70;
                contentGrid.Columns["MessageID"].MinimumWidth = 70;
                contentGrid.Columns["MessageID"].Visible = false;
            }
            catch (Exception exObj)
            {
                m_objLogFile.Fatal(exObj.Message);
                m_objLogFile.Fatal(exObj.StackTrace);
            }

            return iNodeImageKey;
        }

        /// <summary>
        /// Builds a new DataTable whose columns match the layout for the node's image key. Rows are
        /// added by position in populateDataTable, so the column order here must match the argument
        /// order of each Rows.Add there. All columns are strings, so the MessageID is stored as
        /// text and parsed back in RowStateChanged.
        /// </summary>
        private string addDataTableColumns(TreeNode p_SelectedNode)
        {
            string iNodeImageKey = p_SelectedNode.ImageKey;
            m_objDataTable = new DataTable();
            try
            {
                switch (iNodeImageKey)
                {
                    case "Contacts.ico":
                        // The first column, whose name is just spaces, carries the message class
                        // that CellPainting turns into an icon.
                        m_objDataTable.Columns.Add("  ", typeof(string));
                        m_objDataTable.Columns.Add("FullName", typeof(string));
                        m_objDataTable.Columns.Add("Company", typeof(string));
                        m_objDataTable.Columns.Add("FileAs", typeof(string));
                        m_objDataTable.Columns.Add("Categories", typeof(string));
                        m_objDataTable.Columns.Add("BusinessPhone", typeof(string));
                        m_objDataTable.Columns.Add("BusinessFax", typeof(string));
                        m_objDataTable.Columns.Add("HomePhone", typeof(string));
                        m_objDataTable.Columns.Add("MobilePhone", typeof(string));
                        m_objDataTable.Columns.Add("Size", typeof(string));
                        break;
                    case "Journals.ico":
                        m_objDataTable.Columns.Add("  ", typeof(string));
                        m_objDataTable.Columns.Add("EntryType", typeof(string));
                        m_objDataTable.Columns.Add("Subject", typeof(string));
                        m_objDataTable.Columns.Add("Start", typeof(string));
                        m_objDataTable.Columns.Add("Duration", typeof(string));
                        m_objDataTable.Columns.Add("Categories", typeof(string));
                        m_objDataTable.Columns.Add("Size", typeof(string));
                        break;
                    case "Notes.ico":
                        m_objDataTable.Columns.Add("  ", typeof(string));
                        m_objDataTable.Columns.Add("Subject", typeof(string));
                        m_objDataTable.Columns.Add("Created", typeof(string));
                        m_objDataTable.Columns.Add("Categories", typeof(string));
                        m_objDataTable.Columns.Add("Size", typeof(string));
                        break;
                    case "Tasks.ico":
                        m_objDataTable.Columns.Add("  ", typeof(string));
                        m_objDataTable.Columns.Add("Subject", typeof(string));
                        m_objDataTable.Columns.Add("Status", typeof(string));
                        m_objDataTable.Columns.Add("DueDate", typeof(string));
                        m_objDataTable.Columns.Add("%Complete", typeof(string));
                        m_objDataTable.Columns.Add("Categories", typeof(string));
                        m_objDataTable.Columns.Add("Size", typeof(string));
                        break;
                    case "Calendar.ico":
                        m_objDataTable.Columns.Add("  ", typeof(string));
                        m_objDataTable.Columns.Add("Subject", typeof(string));
                        m_objDataTable.Columns.Add("location", typeof(string));
                        m_objDataTable.Columns.Add("Start", typeof(string));
                        m_objDataTable.Columns.Add("End", typeof(string));
                        m_objDataTable.Columns.Add("RecurrencePattern", typeof(string));
                        m_objDataTable.Columns.Add("Categories", typeof(string));
                        m_objDataTable.Columns.Add("Size", typeof(string));
                        break;
                    default:
                        m_objDataTable.Columns.Add("  ", typeof(string));
                        m_objDataTable.Columns.Add("From", typeof(string));
                        m_objDataTable.Columns.Add("Subject", typeof(string));
                        m_objDataTable.Columns.Add("RecievedTime", typeof(string));
                        m_objDataTable.Columns.Add("Size", typeof(string));
                        break;
                }

                // Last column of every layout. populateDataTable fills it with the item's index in
                // its folder.
                m_objDataTable.Columns.Add("MessageID", typeof(string));
            }
            catch (Exception exObj)
            {
                m_objLogFile.Fatal(exObj.Message);
                m_objLogFile.Fatal(exObj.StackTrace);
            }

            return iNodeImageKey;
        }
        #endregion

        #region Recover Email
        /// <summary>
        /// Starts the export worker for the chosen format. p_strFilePath is the PST file for the
        /// PST option and the destination directory for EML, MSG and PDF. Any other option value
        /// starts nothing. The PST, EML and MSG starters replace the message set here, while the
        /// PDF starter keeps it.
        /// </summary>
        internal void RecoverAs(int p_iSelectedOption, string p_strFilePath)
        {
            m_strDisplayMsg = "Converting  " + m_strFileExtension + "  File...";
            switch(p_iSelectedOption)
            {
                case (int)(UIEnums.OSTExportOptions.PST):
                    exportAsPST(p_strFilePath);
                    break;
                case (int)UIEnums.OSTExportOptions.EML:
                    exportAsEML(p_strFilePath);
                    break;
                case (int)UIEnums.OSTExportOptions.MSG:
                    exportAsMSG(p_strFilePath);
                    break;
                case (int)UIEnums.OSTExportOptions.PDF:
                    exportAsPDF(p_strFilePath);
                    break;
            }
        }

        #endregion

        #region Recover (Scan Later)

        /// <summary>
        /// Starts a scan of m_strFilePath unless a scan or export is already running, in which case
        /// it alerts the user and returns. It does nothing when no path was given.
        /// </summary>
        internal void Init()
        {
            int iDotPosition = 0;
            if (m_bWorkInProgressFlag == true)
            {
                Util.ShowAlert(Company_Name, Settings.GetSettingValue("AppName"),
                    "Another work in progress, Please wait till it finish.", Choice.OK, IconType.INFORMATION);
                return;
            }
            if (m_strFilePath != null)
            {
                m_bWorkInProgressFlag = true;
                // The extension is the text after the last dot, upper-cased, so C:\Mail\work.ost
                // gives OST. A path with no dot gives an empty extension.
                iDotPosition = m_strFilePath.IndexOf('.');
                if (iDotPosition != -1)
                {
                    iDotPosition = m_strFilePath.LastIndexOf('.');
                    m_strFileExtension = (m_strFilePath.Substring(iDotPosition + 1)).ToUpper();
                }
                else
                {
                    m_strFileExtension = "";
                }
                m_strDisplayMsg = "Scanning  " + m_strFileExtension + "  File...";
                setPercentStatus(0,m_strDisplayMsg);

                // recover returns true whenever it runs, so m_bRecoverFlag is set as soon as the
                // worker has been started, not when the scan succeeds.
                if (recover() == true)
                {
                    m_bRecoverFlag = true;
                }
            }
        }


        /// <summary>
        /// Shows the tree of a reader loaded from a saved scan (FrmMain.loadScan) as a scan of the
        /// file that ends successfully does, without scanning it again.
        /// </summary>
        internal void ShowScan(PSTReaderManager p_objReader)
        {
            // Replaces the shared reader and sets the same success message a real scan sets, so
            // populateTree can still report an empty tree as a failure. The busy flag makes the
            // completed handler re-enable the controls and then clear the flag. That handler does
            // not read its event arguments, so null is passed.
            pstReaderGenericObj = p_objReader;
            m_strDisplayMsg = "The OST file selected from " + m_strFilePath + " is scanned successfully.";
            m_bWorkInProgressFlag = true;
            scanThread_RunWorkerCompleted(this, null);
        }

        private bool recover()
        {
            // The tree and grid stay disabled until scanThread_RunWorkerCompleted re-enables them.
            disableAllControls();
            try
            {

                scanThread.ProgressChanged +=
                    new ProgressChangedEventHandler(scanThread_ProgressChanged);


                // RunWorkerAsync throws if the worker is already busy. The catch below only logs
                // that, and the method still returns true.
                scanThread.RunWorkerAsync();
                return true;
            }
            catch (Exception exObj)
            {
                m_objLogFile.Fatal(exObj.Message);
                m_objLogFile.Fatal(exObj.StackTrace);
            }
            return true;
        }

        /// <summary>
        /// Runs on the worker thread and reports its outcome only through m_strDisplayMsg, which
        /// the completed handler shows. An exception is logged, and the message set last before it
        /// stays in place.
        /// </summary>
        private void scanThread_DoWork(object sender, DoWorkEventArgs e)
        {
            bool bStatus = false;
            try
            {
                if (pstReaderGenericObj != null)
                {
                    // The previous reader is closed before CheckFileFormat replaces it through its
                    // out parameter.
                    pstReaderGenericObj.Close();
                }
                // When detection fails, the user picks the format in a dialog. Choice 1 or 2 sets
                // the format text and lets setFileFormat prepare the reader. Any other choice
                // clears the reader, and the scan ends with the reader's recovery error as its
                // message.
                if (PSTReaderManager.CheckFileFormat(m_strFilePath, out pstReaderGenericObj) == false ||
                    pstReaderGenericObj == null)
                {
                    FileFormatSelector objFileFormatSelector = new FileFormatSelector();
                    objFileFormatSelector.ShowDialog();
                    if (objFileFormatSelector.FileFormat == 1)
                    {
                        PSTReaderManager.m_StrFileFormat = "Outlook 97-2000 File format detected";
                        PSTReaderManager.setFileFormat(ref pstReaderGenericObj);
                        bStatus = true;
                    }
                    else if (objFileFormatSelector.FileFormat == 2)
                    {
                        PSTReaderManager.m_StrFileFormat = "Outlook 2003/2007/2010 File format detected";
                        PSTReaderManager.setFileFormat(ref pstReaderGenericObj);
                        bStatus = true;

                    }
                    else if (bStatus == false)
                    {
                        pstReaderGenericObj = null;
                        PSTReaderManager.m_RecoveryError = "Invalid PST file format";
                        bStatus = false;
                    }
                    if (pstReaderGenericObj == null && bStatus == false)
                    {
                        m_strDisplayMsg = "Failed to Recover : " +
                                          PSTReaderManager.m_RecoveryError;
                        return;
                    }
                }
                // ItemFound is hooked before Open so that every progress callback the reader makes
                // during the scan reaches scanThread.ReportProgress.
                pstReaderGenericObj.ItemFound +=
                    (new PSTReaderManager.OnItemFound(pstReaderObj_ItemFound));
                // A false result is told apart by the reader's Stop flag. When it is set, the user
                // stopped the scan and the flag is cleared on the reader held by FrmMain.
                // Otherwise RecoveryError explains the failure.
                if (pstReaderGenericObj.Open(m_strFilePath, false, true))
                {
                    m_strDisplayMsg = "The OST file selected from " + m_strFilePath + " is scanned successfully.";
                }
                else if (pstReaderGenericObj.Stop == true)
                {
                    m_strDisplayMsg = "Scan aborted by user.";
                    FrmMain.pstReaderGenericObj.Stop = false;
                }
                else
                {
                    m_strDisplayMsg = "Failed to Recover : " +
                          pstReaderGenericObj.RecoveryError;
                }
            }
            catch (Exception exObj)
            {
                m_objLogFile.Fatal(exObj.Message);
                m_objLogFile.Fatal(exObj.StackTrace);
            }
        }


        /// <summary>
        /// Called by the reader during Open, on the scan worker thread. Negative percentages are
        /// dropped and BytesRead is not used.
        /// </summary>
        private void pstReaderObj_ItemFound(int Percentage, long BytesRead)
        {
            try
            {
                if (Percentage >= 0)
                    scanThread.ReportProgress(Percentage);
            }
            catch (Exception exObj)
            {
                m_objLogFile.Fatal(exObj.Message);
                m_objLogFile.Fatal(exObj.StackTrace);
            }
        }

        private void scanThread_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // Values of 100 or more are passed on as exactly 100.
                if (e.ProgressPercentage >= 100)
                {
                    setPercentStatus(100, m_strDisplayMsg);
                }
                else
                {
                    setPercentStatus(e.ProgressPercentage, m_strDisplayMsg);
                }
            }
            catch (Exception exObj)
            {
                m_objLogFile.Fatal(exObj.Message);
                m_objLogFile.Fatal(exObj.StackTrace);
            }
        }

        private void scanThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Builds the tree, then shows the result. If the folder with ID 0x20A2 cannot be read,
            // the tree is cleared and rebuilt from ID 0x122 under the name Top of Personal
            // Folders. If it can, a second root for ID 0x2002 is added beside the mailbox root.
            if (!populateTree(0x20A2, "Root - Mailbox"))
            {
                folderTree.Nodes.Clear();
                populateTree(0x122, "Top of Personal Folders");
            }
            else
            {
                populateTree(0x2002, "Root - Public");
            }
            try
            {
                // populateTree may have replaced the success message with a failure message, so
                // this alert shows the final result of the scan.
                setPercentStatus(100, m_strDisplayMsg);

                Util.ShowAlert(Company_Name, Settings.GetSettingValue("AppName"),
                    m_strDisplayMsg, Choice.OK, IconType.INFORMATION);

                setPercentStatus(0,"Ready");
                // Controls are re-enabled only when this run was marked busy, which Init and
                // ShowScan both do before the handler runs.
                if (m_bWorkInProgressFlag == true)
                    enableAllControls();
                m_bWorkInProgressFlag = false;
            }
            catch (Exception exObj)
            {
                m_objLogFile.Fatal(exObj.Message);
                m_objLogFile.Fatal(exObj.StackTrace);
            }
        }

        /// <summary>
        /// Both this method and enableAllControls return true in every case, and their callers
        /// ignore the result.
        /// </summary>
        private Boolean disableAllControls()
        {
            try
            {
                folderTree.Enabled = false;
                contentGrid.Enabled = false;
                return true;
            }
            catch (Exception exObj)
            {
                m_objLogFile.Fatal(exObj.Message);
                m_objLogFile.Fatal(exObj.StackTrace);
            }
            return true;
        }

        private Boolean enableAllControls()
        {
            try
            {
                folderTree.Enabled = true;
                contentGrid.Enabled = true;
                return true;
            }
            catch (Exception exObj)
            {
                m_objLogFile.Fatal(exObj.Message);
                m_objLogFile.Fatal(exObj.StackTrace);
            }
            return true;
        }

        /// <summary>
        /// Adds one top-level node named p_strRoot for the folder with ID p_lngFolderID and fills
        /// it with the folder hierarchy. It returns false when there is no reader, when the folder
        /// cannot be fetched, or on an exception. scanThread_RunWorkerCompleted relies on that
        /// result to fall back to another layout.
        /// </summary>
        private bool populateTree(long p_lngFolderID, string p_strRoot)
        {
            Folder pFolderObj = null;
            Folder pRDOFolderArr = null;
            Folder pRootFolderObj = null;
            Folder pTopfolderOfMailbox = null;
            int iLoop = 0;
            if (pstReaderGenericObj == null)
            {
                return false;
            }
            try
            {
                pstReaderGenericObj.GetFolderObject(out pRDOFolderArr, p_lngFolderID.ToString());

                if (pRDOFolderArr == null)
                {
                    return false;
                }
                // GetFolder runs before the bound check, so the loop also ends at the first index
                // the folder cannot return. A child named p_strRoot, or with ID 32802 under parent
                // 290, becomes the root directly. Otherwise a child named Root - Mailbox, or one
                // whose ID and parent ID both equal p_lngFolderID, is taken as the mailbox top.
                for (iLoop = 0;
                     (pRDOFolderArr != null) &&
                     (pRDOFolderArr.GetFolder(iLoop, out pFolderObj) && (iLoop < pRDOFolderArr.TotalRecoverableSubfolders));
                     iLoop++)
                {
                    if (pFolderObj != null)
                        if ((pFolderObj.Name == p_strRoot ||
                            (pFolderObj.FolderID == 32802 && pFolderObj.ParentID == 290)))
                        {
                            pRootFolderObj = pFolderObj;
                            break;
                        }
                    if (pFolderObj != null)
                        if (pFolderObj.Name == "Root - Mailbox" || (pFolderObj.FolderID == p_lngFolderID && pFolderObj.ParentID == p_lngFolderID))
                        {
                            pTopfolderOfMailbox = pFolderObj;
                            break;
                        }
                }
                // Inside the mailbox top, the IPM_SUBTREE folder, found by name or by ID 8514
                // under parent 8354, becomes the root.
                for (iLoop = 0;
                     (pTopfolderOfMailbox != null) &&
                     (pTopfolderOfMailbox.GetFolder(iLoop, out pFolderObj) && (iLoop < pTopfolderOfMailbox.TotalRecoverableSubfolders));
                     iLoop++)
                {
                    if (pFolderObj != null)
                        if ((pFolderObj.Name == "IPM_SUBTREE" || (pFolderObj.FolderID == 8514 && pFolderObj.ParentID == 8354)))
                        {
                            pRootFolderObj = pFolderObj;
                            break;
                        }
                }
                // Only the mailbox call clears the tree here. The personal-folders fallback is
                // cleared by its caller, and the public call adds a second root next to the
                // mailbox.
                if (p_lngFolderID == 0x20A2)
                {
                    folderTree.Nodes.Clear();
                }
                TreeNode newnode = folderTree.Nodes.Add(p_strRoot, p_strRoot, "Outlook.ico", "Outlook.ico");
                // When no named root was found, the fetched folder itself becomes the root, so a
                // successful fetch always gives the node a folder.
                if (pRootFolderObj == null && pRDOFolderArr != null)
                {
                    pRootFolderObj = pRDOFolderArr;
                }
                if (pRootFolderObj != null)
                {
                    newnode.Tag = pRootFolderObj;
                }

                newnode.ToolTipText = p_strRoot;
                addFolder(pRootFolderObj, newnode);

                newnode.Expand();
                // TreeView.Sort orders every node of the tree by text, not just this root's
                // children.
                newnode.TreeView.Sort();
                // Checking the root cascades through folderTree_AfterCheck, so every folder starts
                // out selected for export.
                newnode.Checked = true;

                // An empty root after a scan that reported success means nothing usable was found.
                // The message is replaced, so the completed handler's alert reports the failure,
                // and the busy flag is cleared.
                if (newnode.Nodes.Count == 0 && m_strDisplayMsg == "The OST file selected from " + m_strFilePath + " is scanned successfully.")
                {
                    m_strDisplayMsg = "Fail to recover : File is highly corrupted " +
                                      "Or File is not a valid OST file, Please contact online support for assistance.";
                    m_bWorkInProgressFlag = false;
                    StatusEventArgs statusObj = new StatusEventArgs(100, m_strDisplayMsg);
                    
                    if (Status != null)
                        Status(this, statusObj);
                }
            }
            catch (Exception exObj)
            {
                m_objLogFile.Fatal(exObj.Message);
                m_objLogFile.Fatal(exObj.StackTrace);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Decides whether a folder is shown. A folder whose name contains Recovered folder or
        /// Orphan folder counts only if it or some descendant passes. Any other named folder
        /// counts, and a null or unnamed folder never counts. For example, Recovered folder 3 with
        /// no items but a child named Inbox is kept, because the child's ordinary name makes it
        /// valid even when the child is empty.
        /// </summary>
        private static bool checkAnyValidFolder(Folder p_ParentFolderObj)
        {
            int i = 0;
            bool bvalid = true;
            // Neither pattern is anchored and the digits may be absent, so any name that contains
            // the phrase followed by a space matches.
            Regex objPattern1 = new Regex("(Recovered folder )[0-9]*");
            Regex objPattern2 = new Regex("(Orphan folder )[0-9]*");

            try
            {
                if (p_ParentFolderObj != null && !String.IsNullOrEmpty(p_ParentFolderObj.Name))
                {
                    if (objPattern1.Match(p_ParentFolderObj.Name).Success || objPattern2.Match(p_ParentFolderObj.Name).Success)
                    {
                        bvalid = false;
                        if (p_ParentFolderObj.TotalRecoverableEmails > 0)
                        {
                            bvalid = true;
                        }
                        // The loop stops at the first valid descendant.
                        for (i = 0; i < p_ParentFolderObj.TotalRecoverableSubfolders && !bvalid; i++)
                        {
                            Folder pFolder = null;
                            if (p_ParentFolderObj.GetFolder(i, out pFolder))
                            {
                                bvalid = checkAnyValidFolder(pFolder);
                            }
                        }
                    }
                }

                if (p_ParentFolderObj == null || String.IsNullOrEmpty(p_ParentFolderObj.Name))
                    bvalid = false;

            }
            catch (Exception exObj)
            {
                m_objLogFile.Fatal(exObj.Message);
                m_objLogFile.Fatal(exObj.StackTrace);
            }
            return bvalid;
        }
        /// <summary>
        /// Adds a node for each subfolder that checkAnyValidFolder accepts and recurses into it, so
        /// the tree mirrors the scanned hierarchy minus the rejected folders. Each node's Tag holds
        /// its Folder, which grid loading and every export read back. The loop ends at the first
        /// index GetFolder cannot return.
        /// </summary>
        private bool addFolder(Folder p_ParentFolderObj, TreeNode parentNode)
        {
            Folder pFolderObj = null;
            int iLoop = 0;
            string strImageTag;
            TreeNode newnode = null;
            try
            {
                for (iLoop = 0;
                     (p_ParentFolderObj != null) &&
                     (p_ParentFolderObj.GetFolder(iLoop, out pFolderObj) && (iLoop < p_ParentFolderObj.TotalRecoverableSubfolders));
                     iLoop++)
                {
                    string sCount = pFolderObj.TotalRecoverableEmails.ToString();
                    if (pFolderObj != null)
                    {
                        strImageTag = "";
                        strImageTag = getFolderImageTag(pFolderObj);

                        if (!checkAnyValidFolder(pFolderObj))
                            continue;

                        // Stored names escape three characters. Decoding %2F and %5C before %25
                        // keeps a literal %252F as %2F instead of turning it into a slash. For
                        // example A%2FB shows as A/B. The decoded name serves as the node's key,
                        // text and tool tip.
                        newnode = parentNode.Nodes.Add(pFolderObj.Name.Replace("%2F", "/").Replace("%5C", "\\").Replace("%25", "%"), pFolderObj.Name.Replace("%2F", "/").Replace("%5C", "\\").Replace("%25", "%"), strImageTag, strImageTag);
                        newnode.Nodes.Clear();
                        newnode.Tag = pFolderObj;
                        newnode.ToolTipText = pFolderObj.Name.Replace("%2F", "/").Replace("%5C", "\\").Replace("%25", "%");
                        addFolder(pFolderObj, newnode);
                    }
                }
            }
            catch (Exception exObj)
            {
                m_objLogFile.Fatal(exObj.Message);
                m_objLogFile.Fatal(exObj.StackTrace);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Chooses a folder's icon key, first by well-known name and then by DefaultFolderType. The
        /// key also picks the grid layout in addDataTableColumns and populateDataTable. So a folder
        /// named Contacts, or of type IPF.Contact, gets the contact columns, while Inbox, Outbox
        /// and every other mail icon fall to the mail layout.
        /// </summary>
        private static string getFolderImageTag(Folder p_folderObj)
        {
            string pFolderName = p_folderObj.Name;
            string pFolderType = "";
            string pImageTag = "";

            switch (pFolderName)
            {
                case "Inbox":
                    pImageTag = "Inbox.ico";
                    break;
                case "Outbox":
                    pImageTag = "Outbox.ico";
                    break;
                case "Sent Items":
                    pImageTag = "SentItems.ico";
                    break;
                case "Drafts":
                    pImageTag = "drafts.gif";
                    break;
                case "Junk E-mail":
                    pImageTag = "JunkEmail.ico";
                    break;
                case "Deleted Items":
                    pImageTag = "DeletedItems.ico";
                    break;
                case "Contacts":
                    pImageTag = "Contacts.ico";
                    break;
                case "Journal":
                    pImageTag = "Journals.ico";
                    break;
                case "Notes":
                    pImageTag = "Notes.ico";
                    break;
                case "Tasks":
                    pImageTag = "Tasks.ico";
                    break;
                case "Calendar":
                    pImageTag = "Calendar.ico";
                    break;
                case "Search Root":
                    pImageTag = "SearchFolders.ico";
                    break;
                default:
                    pFolderType = p_folderObj.DefaultFolderType;
                    switch (pFolderType)
                    {
                        case "IPF.Note": 
                            pImageTag = "Folders.ico";
                            break;
                        case "IPF.Contact":
                            pImageTag = "Contacts.ico";
                            break;
                        case "IPF.Journal":
                            pImageTag = "Journals.ico";
                            break;
                        case "IPF.StickyNote":
                            pImageTag = "Notes.ico";
                            break;
                        case "IPF.Task":
                            pImageTag = "Tasks.ico";
                            break;
                        case "IPF.Appointment":
                            pImageTag = "Calendar.ico";
                            break;
                        default:
                            pImageTag = "Folders.ico";
                            break;
                    }
                    break;
            }

            return pImageTag;
        }
        #endregion

        #region Populate DataGrid

        /// <summary>
        /// Starts loading the selected folder's items on loadGridThread. While a load is running,
        /// further selections are ignored and the grid keeps the earlier folder. The preview is
        /// hidden and the last previewed item forgotten, so the first item selected in the new
        /// folder always loads.
        /// </summary>
        private void folderTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            try
            {
                if (m_bPopulatingItems == true)
                    return;
                m_bPopulatingItems = true;
                m_objmsgPreview.Visible = false;
                m_iSelectedRowIndex = -1;
                TreeNode SelectedNode = e.Node;
                // Existing columns are dropped. The grid gets new columns from the DataTable when
                // the load completes.
                contentGrid.Columns.Clear();

                if (loadGridThread.IsBusy == false)
                {
                    loadGridThread.ProgressChanged +=
                   new ProgressChangedEventHandler(loadGridThread_ProgressChanged);

                    loadGridThread.RunWorkerAsync(SelectedNode);
                }
            }
            catch (Exception exObj)
            {
                m_objLogFile.Fatal(exObj.Message);
                m_objLogFile.Fatal(exObj.StackTrace);
            }
        }

        /// <summary>
        /// Removes leading control characters only and keeps the rest, including trailing control
        /// characters. For two control characters followed by Hi, iLoop stops at 2, the letters are
        /// copied to the front, and new string(arr, 0, 4 - 2) gives Hi. A string of only control
        /// characters gives an empty string, and null is returned unchanged.
        /// </summary>
        private string TrimString(string p_strToTrim)
        {
            int iLoop=0;
            char[] pCharArr = null;
            try
            {
                if (p_strToTrim != null)
                {
                    pCharArr = p_strToTrim.ToCharArray();
                    for (; iLoop < pCharArr.Length; iLoop++)
                    {
                        if (!Char.IsControl(pCharArr[iLoop]))
                        {
                            break;
                        }
                    }
                    if (iLoop < pCharArr.Length)
                    {
                        Array.Copy(pCharArr, iLoop, pCharArr, 0, pCharArr.Length - iLoop);
                    }
                    return new string(pCharArr, 0, pCharArr.Length - iLoop);
                }
                return p_strToTrim;
            }
            catch (Exception)
            {
            }
            return p_strToTrim;
        }
        /// <summary>
        /// Worker-thread part of loading a folder: it fills a new DataTable with one row per
        /// readable item and reports progress. It returns false when the node has no folder, or is
        /// the top of the personal folders with no items. The grid is then not rebound.
        /// </summary>
        private bool populateDataTable(TreeNode p_SelectedNode)
        {
            try
            {
                if (p_SelectedNode == null)
                {
                    m_bPopulatingItems = false;
                    return false;
                }
                if (m_objDataTable != null)
                {
                    m_objDataTable = null;
                }

                ShowPreviewEventArgs spEventArg = new ShowPreviewEventArgs(true);

                if (ShowPreview != null)
                {
                    ShowPreview(new Object(), spEventArg);
                }

                // Recorded before any rows exist, so RowStateChanged can match selections to this
                // folder.
                m_strSelectedFolderPath = p_SelectedNode.FullPath;

                PSTReaderManager.IsPreview = true;
                Folder pRDOFolderObj = (Folder)p_SelectedNode.Tag;

                if (pRDOFolderObj == null || (pRDOFolderObj.AbsolutePath == "IPMRoot\\Top of Personal Folders" && pRDOFolderObj.TotalRecoverableEmails == 0))
                {
                    m_bPopulatingItems = false;
                    return false;
                }

                string strImageKey = addDataTableColumns(p_SelectedNode);

                object pEmailObj = null;
                int iItemType = 0;

                int iItemSize = 0;
                string pSize = "";
                string pName = "";
                string pCompany = "";
                string pFileAs = "";
                string pBusinessPhone = "";
                string pBusinessFax = "";
                string pHomePhone = "";
                string pMobilePhone = "";

                string pDisplayIconFile = "";
                string pSubject = "";
                string pLocation = "";
                string pDateStart = "";
                string pDateEnd = "";
                string pRepeats = "";
                string pStatus = "";
                string pDateDue = "";
                string pCategories = "";
                string pPecentComplete = "";
                string pType = "";
                string pSenderName = "";
                string pReceivedDate = "";
                string pDuration = "";
                string pDate = "";
                int iTaskStatus = 0;
                int iPercent = 0;
                int iDuration = 0;

                int iLoop = 0;
                int iMBSize = 0;

                // At most the first 500 items are listed. With 1200 items, progress climbs to 499
                // * 100 / 1200 = 41 and then jumps to 100 when the loop ends. Exports are not
                // limited this way.
                for (iLoop = 0; iLoop < pRDOFolderObj.TotalRecoverableEmails && iLoop < 500; iLoop++)
                {
                    try
                    {
                        // An unreadable item gets no row, so row positions and MessageID values
                        // can differ. The MessageID column is what links a row to its item.
                        if (!pRDOFolderObj.GetItem(iLoop, out pEmailObj, ref iItemType) || pEmailObj == null)
                            continue;
                        // The folder is recorded only once an item has been read. A folder with no
                        // readable items leaves m_SelectedFolder pointing at the previously loaded
                        // folder.
                        m_SelectedFolder = pRDOFolderObj;

                        int iPercentComplete = iLoop * 100 / pRDOFolderObj.TotalRecoverableEmails;
                        loadGridThread.ReportProgress(iPercentComplete);
                        // Every field is reset for each item, so values from an earlier item of
                        // another type cannot carry over into this row.
                        pDisplayIconFile = "IPM.Note";
                        pName = "";
                        pCompany = "";
                        pFileAs = "";
                        pBusinessPhone = "";
                        pBusinessFax = "";
                        pHomePhone = "";
                        pMobilePhone = "";
                        pSize = "";
                        pSubject = "";
                        pLocation = "";
                        pDateStart = "";
                        pDateEnd = "";
                        pRepeats = "";
                        pStatus = "";
                        pDateDue = "";
                        pCategories = "";
                        pPecentComplete = "";
                        pType = "";
                        pSenderName = "";
                        pReceivedDate = "";
                        pDuration = "";
                        iItemSize = 0;
                        pDate = "";
                        iTaskStatus = 0;

                        // Each type fills the fields of its own layout plus sender, subject and
                        // received date. The mail layout uses those when items of several types
                        // share one mail folder.
                        if (iItemType == (int)RecoverableItemsTypes.EMAILITEM)
                        {
                            pDisplayIconFile = "IPM.Note";
                            pSenderName = TrimString(((EmailItem)pEmailObj).SenderName);
                            pSubject = TrimString(((EmailItem)pEmailObj).Subject);
                            DateTime dtReceivedDate = ((EmailItem)pEmailObj).ReceivedTime;
                            pReceivedDate = TrimString(dtReceivedDate.ToString());
                            iItemSize = ((EmailItem)pEmailObj).Size;
                        }
                        else if (iItemType == (int)RecoverableItemsTypes.CONTACTITEM)
                        {
                            pDisplayIconFile = "IPM.Contact";
                            pName = TrimString(((ContactItem)pEmailObj).FullName);
                            pCompany = TrimString(((ContactItem)pEmailObj).CompanyName);
                            pFileAs = TrimString(((ContactItem)pEmailObj).FileAs);
                            pCategories = TrimString(((ContactItem)pEmailObj).Categories);
                            pBusinessPhone = TrimString(((ContactItem)pEmailObj).BusinessTelephoneNumber);
                            pBusinessFax = TrimString(((ContactItem)pEmailObj).BusinessFaxNumber);
                            pHomePhone = TrimString(((ContactItem)pEmailObj).HomeTelephoneNumber);
                            pMobilePhone = TrimString(((ContactItem)pEmailObj).MobileTelephoneNumber);
                            iItemSize = ((ContactItem)pEmailObj).Size;
                            pSenderName = TrimString(((ContactItem)pEmailObj).SenderName);
                            pSubject = TrimString(((ContactItem)pEmailObj).Subject);
                            DateTime dtReceivedDate = ((ContactItem)pEmailObj).ReceivedTime;
                            pReceivedDate = TrimString(dtReceivedDate.ToString());
                        }
                        else if (iItemType == (int)RecoverableItemsTypes.APPOINTMENTITEM)
                        {
                            pDisplayIconFile = "IPM.Appointment";
                            pSubject = TrimString(((AppointmentItem)pEmailObj).Subject);
                            pLocation = TrimString(((AppointmentItem)pEmailObj).Location);
                            DateTime dtDateStart = ((AppointmentItem)pEmailObj).Start;
                            pDateStart = dtDateStart.ToString();
                            DateTime dtDateEnd = ((AppointmentItem)pEmailObj).End;
                            pDateEnd = dtDateEnd.ToString();
                            pRepeats = ((AppointmentItem)pEmailObj).RecurrencePattern;
                            pCategories = ((AppointmentItem)pEmailObj).Categories;
                            iItemSize = ((AppointmentItem)pEmailObj).Size;
                            pSenderName = TrimString(((AppointmentItem)pEmailObj).SenderName);
                            pSubject = TrimString(((AppointmentItem)pEmailObj).Subject);
                            DateTime dtReceivedDate = ((AppointmentItem)pEmailObj).ReceivedTime;
                            pReceivedDate = TrimString(dtReceivedDate.ToString());
                        }
                        else if (iItemType == (int)RecoverableItemsTypes.NOTEITEM)
                        {
                            pDisplayIconFile = "IPM.StickyNote";
                            pSubject = TrimString(((NoteItem)pEmailObj).Subject);
                            DateTime dtCreatedDate = ((NoteItem)pEmailObj).CreationTime;
                            pDate = TrimString(dtCreatedDate.ToString());
                            pCategories = ((NoteItem)pEmailObj).Categories;
                            iItemSize = ((NoteItem)pEmailObj).Size;
                            pSenderName = TrimString(((NoteItem)pEmailObj).SenderName);
                            pSubject = TrimString(((NoteItem)pEmailObj).Subject);
                            DateTime dtReceivedDate = ((NoteItem)pEmailObj).ReceivedTime;
                            pReceivedDate = dtReceivedDate.ToString();


                        }
                        else if (iItemType == (int)RecoverableItemsTypes.TASKITEM)
                        {
                            pDisplayIconFile = "IPM.Task";
                            pSubject = TrimString(((TaskItem)pEmailObj).Subject);
                            iTaskStatus = ((TaskItem)pEmailObj).Status;
                            // A status code without a known name leaves the status column empty.
                            switch (iTaskStatus)
                            {
                                case (int)TaskItem.TaskStatus.TASK_NOT_STARTED:
                                    pStatus = "Not Started";
                                    break;
                                case (int)TaskItem.TaskStatus.TASK_IN_PROGRESS:
                                    pStatus = "In Progress";
                                    break;
                                case (int)TaskItem.TaskStatus.TASK_COMPLETED:
                                    pStatus = "Completed";
                                    break;
                                case (int)TaskItem.TaskStatus.TASK_WAITING_ON_SOMEONE_ELSE:
                                    pStatus = "Waiting on someone else";
                                    break;
                                case (int)TaskItem.TaskStatus.TASK_DEFERRED:
                                    pStatus = "Deferred";
                                    break;
                            }
                            DateTime dtDateDue = ((TaskItem)pEmailObj).DueDate;
                            pDateDue = dtDateDue.ToString();
                            iPercent = ((TaskItem)pEmailObj).PercentComplete;
                            pPecentComplete = iPercent.ToString();
                            pCategories = ((TaskItem)pEmailObj).Categories;

                            iItemSize = ((TaskItem)pEmailObj).Size;
                            pSenderName = TrimString(((TaskItem)pEmailObj).SenderName);
                            pSubject = TrimString(((TaskItem)pEmailObj).Subject);
                            DateTime dtReceivedDate = ((TaskItem)pEmailObj).ReceivedTime;
                            pReceivedDate = dtReceivedDate.ToString();

                        }
                        else if (iItemType == (int)RecoverableItemsTypes.JOURNALITEM)
                        {
                            pDisplayIconFile = "IPM.Journal";
                            pType = ((JournalItem)pEmailObj).Type;
                            pSubject = TrimString(((JournalItem)pEmailObj).Subject);
                            DateTime dtDateStart = ((JournalItem)pEmailObj).Start;
                            pDateStart = dtDateStart.ToString();
                            iDuration = ((JournalItem)pEmailObj).Duration;
                            pDuration = iDuration.ToString();
                            pCategories = ((JournalItem)pEmailObj).Categories;
                            iItemSize = ((JournalItem)pEmailObj).Size;
                            pSenderName = TrimString(((JournalItem)pEmailObj).SenderName);
                            pSubject = TrimString(((JournalItem)pEmailObj).Subject);
                            DateTime dtReceivedDate = ((JournalItem)pEmailObj).ReceivedTime;
                            pReceivedDate = dtReceivedDate.ToString();
                        }
                        else if (iItemType == (int)RecoverableItemsTypes.DISTLISTITEM)
                        {
                            pDisplayIconFile = "IPM.DistList";
                            pName = ((DistListItem)pEmailObj).DLName;
                            pCompany = ((DistListItem)pEmailObj).Companies;
                            pFileAs = ((DistListItem)pEmailObj).FileAs;
                            pCategories = ((DistListItem)pEmailObj).Categories;
                            iItemSize = ((DistListItem)pEmailObj).Size;
                            pSenderName = TrimString(((DistListItem)pEmailObj).SenderName);
                            pSubject = TrimString(((DistListItem)pEmailObj).Subject);
                            DateTime dtReceivedDate = ((DistListItem)pEmailObj).ReceivedTime;
                            pReceivedDate = dtReceivedDate.ToString();
                        }

                        // Size is shown in whole megabytes, else whole kilobytes, else bytes,
                        // always rounded down. 3,500,000 bytes gives 3 Mb, 5,000 gives 4 Kb and
                        // 800 gives 800 b.
                        iMBSize = 0;
                        if ((iMBSize = iItemSize / (1024 * 1024)) > 0)
                        {
                            pSize = iMBSize.ToString() + " Mb";
                        }
                        else if ((iMBSize = iItemSize / (1024)) > 0)
                        {
                            pSize = iMBSize.ToString() + " Kb";
                        }
                        else
                        {
                            pSize = iItemSize.ToString() + " b";
                        }

                        // The row layout is chosen by the same image key that shaped the table,
                        // and the argument order must match addDataTableColumns. iLoop always goes
                        // last, into MessageID.
                        switch (strImageKey)
                        {
                            case "Contacts.ico":
                                m_objDataTable.Rows.Add(pDisplayIconFile, pName, pCompany, pFileAs, pCategories,
                                                        pBusinessPhone, pBusinessFax, pHomePhone, pMobilePhone,
                                                        pSize, iLoop);
                                break;
                            case "Journals.ico":
                                m_objDataTable.Rows.Add(pDisplayIconFile, pType, pSubject, pDateStart, pDuration, pCategories,
                                                        pSize, iLoop);
                                break;
                            case "Notes.ico":
                                m_objDataTable.Rows.Add(pDisplayIconFile, pSubject, pDate, pCategories,
                                                        pSize, iLoop);
                                break;
                            case "Tasks.ico":
                                m_objDataTable.Rows.Add(pDisplayIconFile, pSubject, pStatus, pDateDue, pPecentComplete, pCategories,
                                                        pSize, iLoop);
                                break;
                            case "Calendar.ico":
                                m_objDataTable.Rows.Add(pDisplayIconFile, pSubject, pLocation, pDateStart, pDateEnd, pRepeats, pCategories,
                                                        pSize, iLoop);
                                break;
                            default:
                                m_objDataTable.Rows.Add(pDisplayIconFile, pSenderName, pSubject,
                                                        pReceivedDate, pSize, iLoop);
                                break;
                        }
                    }
                    catch (Exception exObj)
                    {
                        m_objLogFile.Fatal(exObj.Message);
                        m_objLogFile.Fatal(exObj.StackTrace);
                    }
                }
                // The final report of 100 makes loadGridThread_ProgressChanged set an empty status
                // text.
                loadGridThread.ReportProgress(100);
                m_bPopulatingItems = false;
            }
            catch
            {
                return false;
            }
            return true;
        }
        #endregion
        /// <summary>
        /// Copies the subtree under parentNode into p_ParentRDOFolderObj. Items of a checked node
        /// go into that folder, and each child that is checked or has a checked descendant gets a
        /// subfolder and a recursive call. The finally block releases the given RDO folder, so the
        /// caller must not use it after this returns.
        /// </summary>
        private bool ExportNode(TreeNode parentNode, RDOFolder p_ParentRDOFolderObj)
        {
            try
            {
                if (parentNode == null || p_ParentRDOFolderObj == null)
                {
                    return false;
                }
                Folder pFolderObj = (Folder)parentNode.Tag;
                Folder pChildFolderObj = null;
                TreeNode pChildNode = null;

                if (pFolderObj == null)
                {
                    return false;
                }

                if (parentNode.Checked)
                {
                    exportAllItems(p_ParentRDOFolderObj, pFolderObj);
                }
                int i = 0;
                // Cancellation is checked before each child, so the walk stops at the next child
                // after a cancel.
                while (exportThread.CancellationPending == false &&
                       (parentNode.Nodes.Count > 0 && i < parentNode.Nodes.Count))
                {
                    pChildNode = parentNode.Nodes[i++];
                    if (pChildNode.Checked || checkAnySelectedNode(pChildNode))
                    {
                        pChildFolderObj = (Folder)pChildNode.Tag;
                        if (pChildFolderObj != null)
                        {
                            RDOFolder newFolder = null;
                            string strFolderName = pChildFolderObj.Name.Replace("%2F", "/").Replace("%5C", "\\").Replace("%25", "%");
                            int iIterator = 0;
                            // Up to 50 attempts are made to get a target folder. The new folder's
                            // type follows the source's DefaultFolderType, and unknown types
                            // become mail folders. If Add throws, an existing folder with the same
                            // name, compared without case, is reused. Otherwise the next try adds
                            // a suffix: Inbox fails, no match exists, and the next try uses
                            // Inbox_1.
                            while (newFolder == null && iIterator++ < 50)
                            {
                                try
                                {
                                    if (pChildFolderObj.DefaultFolderType == "IPF.Contact")
                                        newFolder = p_ParentRDOFolderObj.Folders.Add(strFolderName, rdoDefaultFolders.olFolderContacts);
                                    else if (pChildFolderObj.DefaultFolderType == "IPF.Appointment")
                                        newFolder = p_ParentRDOFolderObj.Folders.Add(strFolderName, rdoDefaultFolders.olFolderCalendar);
                                    else if (pChildFolderObj.DefaultFolderType == "IPF.Journal")
                                        newFolder = p_ParentRDOFolderObj.Folders.Add(strFolderName, rdoDefaultFolders.olFolderJournal);
                                    else if (pChildFolderObj.DefaultFolderType == "IPF.StickyNote")
                                        newFolder = p_ParentRDOFolderObj.Folders.Add(strFolderName, rdoDefaultFolders.olFolderNotes);
                                    else if (pChildFolderObj.DefaultFolderType == "IPF.Task")
                                        newFolder = p_ParentRDOFolderObj.Folders.Add(strFolderName, rdoDefaultFolders.olFolderTasks);
                                    else
                                        newFolder = p_ParentRDOFolderObj.Folders.Add(strFolderName, rdoDefaultFolders.olFolderInbox);
                                }
                                catch (Exception)
                                {
                                    foreach (RDOFolder popFolder in p_ParentRDOFolderObj.Folders)
                                    {
                                        if (popFolder.Name.ToLower() == strFolderName.ToLower())
                                        {
                                            newFolder = popFolder;
                                            break;
                                        }
                                    }
                                    if (newFolder == null)
                                        strFolderName = pChildFolderObj.Name.Replace("%2F", "/").Replace("%5C", "\\").Replace("%25", "%") + "_" + iIterator;
                                }
                            }
                            // The name actually used is written back to the scanned folder, which
                            // then carries the decoded and possibly suffixed name.
                            pChildFolderObj.Name=strFolderName;
                            // If every attempt failed, newFolder is null and the recursive call
                            // returns false at once. That subtree is skipped while its siblings
                            // still export.
                            ExportNode(pChildNode, newFolder);
                        }
                    }
                }
            }
            catch (Exception exObj)
            {
                m_objLogFile.Fatal(exObj.Message);
                m_objLogFile.Fatal(exObj.StackTrace);
                return false;
            }
            finally
            {
                if (p_ParentRDOFolderObj != null && Marshal.IsComObject(p_ParentRDOFolderObj))
                    Marshal.ReleaseComObject(p_ParentRDOFolderObj);
                p_ParentRDOFolderObj = null;
            }
            return true;
        }
        #region Export As PST
        /// <summary>
        /// Starts exportThread writing to p_strFileName. A null path starts nothing and leaves the
        /// busy flag untouched.
        /// </summary>
        private void exportAsPST(string p_strFileName)
        {
            if (p_strFileName != null)
            {
                m_bWorkInProgressFlag = true;
                disableAllControls();
                exportThread.ProgressChanged +=
                    new ProgressChangedEventHandler(exportThread_ProgressChanged);
                m_StrExportFilePath = p_strFileName;
                m_strDisplayMsg = "Recovering  " + m_strFileExtension + "  File...";
                exportThread.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Depth-first search that returns true as soon as any descendant of node is checked. The
        /// node's own check state is not looked at. The export walks and totalSelectedItems use it
        /// to decide whether an unchecked folder must still be visited.
        /// </summary>
        internal static bool checkAnySelectedNode(TreeNode node)
        {
            int i = 0;
            bool bFound = false;
            try
            {
                for (; i < node.Nodes.Count && !bFound; i++)
                {
                    if (node.Nodes[i].Checked)
                    {
                        bFound = true;
                    }
                    if (!bFound && node.Nodes[i].Nodes.Count > 0)
                    {
                        bFound = checkAnySelectedNode(node.Nodes[i]);
                    }
                }
                return bFound;
            }
            catch (Exception exObj)
            {
                m_objLogFile.Fatal(exObj.Message);
                m_objLogFile.Fatal(exObj.StackTrace);
                return bFound;
            }
        }
        /// <summary>
        /// Adds to m_iTotalItems the item count of every checked folder in the subtree. It visits
        /// the same children as the export walks, so the total matches what an export attempts. For
        /// example, a checked Inbox of 90 items and a checked Sent folder of 30 items under an
        /// unchecked root give 120.
        /// </summary>
        private bool totalSelectedItems(TreeNode parentNode)
        {
            try
            {
                if (parentNode == null)
                {
                    return false;
                }
                Folder pFolderObj = (Folder)parentNode.Tag;
                TreeNode pChildNode = null;

                if (pFolderObj == null)
                {
                    return false;
                }

                if (parentNode.Checked)
                {
                    m_iTotalItems += pFolderObj.TotalRecoverableEmails;
                }
                int i = 0;
                while (exportThread.CancellationPending == false &&
                       (parentNode.Nodes.Count > 0 && i < parentNode.Nodes.Count))
                {
                    pChildNode = parentNode.Nodes[i++];
                    if (pChildNode.Checked || checkAnySelectedNode(pChildNode))
                    {
                        totalSelectedItems(pChildNode);
                    }
                }
                return true;
            }
            catch (Exception exObj)
            {
                m_objLogFile.Fatal(exObj.Message);
                m_objLogFile.Fatal(exObj.StackTrace);
                return false;
            }
        }
        
        
        /// <summary>
        /// Runs the PST export on the worker thread. It opens or creates the store at
        /// m_StrExportFilePath, counts the checked items, copies the tree into the store's IPM
        /// root, and leaves the outcome in m_strDisplayMsg for the completed handler.
        /// </summary>
        private void exportThread_DoWork(object sender, DoWorkEventArgs e)
        {
            if (pstReaderGenericObj == null)
            {
                m_strDisplayMsg = "Failed to export : Please Scan OST prior to export";
                return;
            }
            RDOSession pRDOSessionObj = null;
            RDOPstStore pRDOPSTstoreObj = null;
            RDOFolder pRDOFolderObj = null;

            try
            {
                pRDOSessionObj = new RDOSession();
                if (pRDOSessionObj == null)
                {
                    m_strDisplayMsg = "Failed to export : Unable to create Session.";
                    return;
                }
                // LogonPstStore opens the file as the session's store. If anything in this block
                // throws, the catch calls Logon on the session and adds the PST to its stores
                // instead.
                pRDOPSTstoreObj = pRDOSessionObj.LogonPstStore(m_StrExportFilePath, rdoStoreType.olStoreDefault,
                                                               Settings.GetSettingValue("AppName"), null, null);
                if (pRDOPSTstoreObj == null)
                {
                    m_strDisplayMsg = "Failed to export : Unable to create PST store.";
                    return;
                }
                
                    pRDOFolderObj = pRDOPSTstoreObj.IPMRootFolder;
            }
            catch (Exception)
            {
                try
                {
                    pRDOSessionObj.Logon();
                    pRDOPSTstoreObj = pRDOSessionObj.Stores.AddPSTStore(m_StrExportFilePath, rdoStoreType.olStoreDefault, Settings.GetSettingValue("AppName"));
                    pRDOFolderObj = pRDOPSTstoreObj.IPMRootFolder;
                }
                catch (Exception exObj)
                {
                    m_strDisplayMsg = "Failed to export : Error creating pst store.";
                    m_objLogFile.Fatal(exObj.Message);
                    m_objLogFile.Fatal(exObj.StackTrace); 
                    return;
                }
            }


            try
            {
                TreeNode rootNode = null;
                // Only the first top-level node is walked, so when a mailbox root and a public
                // root exist, only the mailbox is exported.
                if (folderTree.Nodes.Count > 0)
                {
                    rootNode = folderTree.Nodes[0];
                }
                // Counters are reset and the total is taken before copying, because
                // exportAllItemsToRDO divides by m_iTotalItems and returns at once while it is
                // zero.
                m_iExportedItems = 0;
                m_iTotalItems = 0;
                totalSelectedItems(rootNode);
                bool bStatus= ExportNode(rootNode, pRDOFolderObj);
                // Success needs both a true result from the walk and no cancel request.
                if (bStatus == true && exportThread.CancellationPending == false)
                {
                    m_strDisplayMsg = "The OST file selected from " + m_strFilePath + " exported successfully.";
                }
                else if (exportThread.CancellationPending == true)
                {
                    m_strDisplayMsg = "Export of file "+ m_strFilePath +" aborted by user.";
                }
                else
                {
                    m_strDisplayMsg = "The file "+ m_strFilePath +" failed to export.";
                }

                GC.Collect();

                if (pRDOSessionObj != null && pRDOSessionObj.LoggedOn)
                {
                    pRDOSessionObj.Logoff();
                }
            }
            catch (Exception exObj1)
            {
                m_objLogFile.Fatal(exObj1.Message);
                m_objLogFile.Fatal(exObj1.StackTrace);
            }
            finally
            {
                // Releases the RDO folder, the store and the session in that order, each only when
                // it is a COM object.
                if (pRDOFolderObj != null && Marshal.IsComObject(pRDOFolderObj))
                    Marshal.ReleaseComObject(pRDOFolderObj);
                pRDOFolderObj = null;

                if (pRDOPSTstoreObj != null && Marshal.IsComObject(pRDOPSTstoreObj))
                    Marshal.ReleaseComObject(pRDOPSTstoreObj);
                pRDOPSTstoreObj = null;

                if (pRDOSessionObj != null && Marshal.IsComObject(pRDOSessionObj))
                    Marshal.ReleaseComObject(pRDOSessionObj);
                pRDOSessionObj = null;
            }
        }

        /// <summary>
        /// The text here is fixed. The EML, MSG and PDF handlers show m_strDisplayMsg instead and
        /// switch to Ready at 100.
        /// </summary>
        private void exportThread_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                if (e.ProgressPercentage >= 100)
                {
                    setPercentStatus(100, "Recovering  " + m_strFileExtension + " File...");
                }
                else
                {
                    setPercentStatus(e.ProgressPercentage, "Recovering  " + m_strFileExtension + " File...");
                }
            }
            catch (Exception exObj)
            {
                m_objLogFile.Fatal(exObj.Message);
                m_objLogFile.Fatal(exObj.StackTrace);
            }
        }

        /// <summary>
        /// Shows the outcome message, resets the status to Ready, ends the busy state and
        /// re-enables the controls. The EML, MSG and PDF completion handlers repeat these steps.
        /// </summary>
        private void exportThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                
                setPercentStatus(100,m_strDisplayMsg);
                Util.ShowAlert(Company_Name, Settings.GetSettingValue("AppName"),
                    m_strDisplayMsg, Choice.OK, IconType.INFORMATION);

                setPercentStatus(0, "Ready");
                m_bWorkInProgressFlag = false;
                enableAllControls();
            }
            catch (Exception exObj)
            {
                m_objLogFile.Fatal(exObj.Message);
                m_objLogFile.Fatal(exObj.StackTrace);
            }
        }
        #endregion

       
        #region Export Scanned Items Only (pst, eml, msg)
        /// <summary>
        /// PST path: items are saved into p_RDOFolderObj itself. The EML and MSG variants below
        /// build each item in the scratch inbox m_objInboxFolder and save it as a file in the given
        /// directory.
        /// </summary>
        private void exportAllItems(RDOFolder p_RDOFolderObj, Folder p_FolderObj)
        {
            exportAllItemsToRDO(exportThread, p_RDOFolderObj, p_FolderObj, null);
        }

        private void exportAllItemsAsEML(DirectoryInfo p_FolderDirInfo, Folder p_FolderObj)
        {
            exportAllItemsToRDO(exportThreadAsEML, m_objInboxFolder, p_FolderObj, p_FolderDirInfo);
        }

        private void exportAllItemsAsMSG(DirectoryInfo p_FolderDirInfo, Folder p_FolderObj)
        {
            exportAllItemsToRDO(exportThreadAsMSG, m_objInboxFolder, p_FolderObj, p_FolderDirInfo);
        }

        // Each item of the folder is copied onto a new item of the RDO folder by the reader's mappers, then
        // saved into the store (PST) or, given a directory, as "Recovered Item_<n>" + m_strExportAsExtension.
        private void exportAllItemsToRDO(BackgroundWorker p_WorkerObj, RDOFolder p_RDOFolderObj, Folder p_FolderObj, DirectoryInfo p_FolderDirInfo)
        {
            int iNum = 0;
            int iItemType = 0;
            object pValue = null;
            RDOMail objRDOItem = null;

            // Nothing is exported while the total is zero, which also keeps the percentage below
            // from dividing by zero.
            if (m_iTotalItems <= 0 || p_RDOFolderObj == null || p_FolderObj == null)
            {
                return;
            }
            // iPercentComplete is fixed on entry, so once the percentage passes it, every later
            // item in this folder reports again. With m_iTotalItems = 200 and none done on entry,
            // item 1 reports 0 because it is the first, and items 2 and 3 each report 1.
            int iPercentComplete = m_iExportedItems * 100 / m_iTotalItems;
            while (p_WorkerObj.CancellationPending == false && iNum < p_FolderObj.TotalRecoverableEmails)
            {
                pValue = null;
                iItemType = 0;
                // The counter grows for every index tried, including unreadable items, so the
                // percentage tracks positions rather than successful copies.
                m_iExportedItems++;
                int iPercentCompleteTemp = m_iExportedItems * 100 / m_iTotalItems;
                if (m_iExportedItems == 1 || iPercentCompleteTemp - iPercentComplete > 0)
                {
                    p_WorkerObj.ReportProgress(iPercentCompleteTemp);
                }
                // iNum is incremented inside the call, so file names are 1-based: the item at
                // index 0 is saved as Recovered Item_1.
                if (p_FolderObj.GetItem(iNum++, out pValue, ref iItemType) && pValue != null)
                {
                    try
                    {
                        objRDOItem = mapItemToRDO(p_RDOFolderObj, pValue, iItemType);
                        if (objRDOItem == null)
                        {
                            // When mapping fails, the item is skipped. The empty item already
                            // added to the folder is not saved.
                            continue;
                        }
                        if (p_FolderDirInfo == null)
                        {
                            objRDOItem.Save();
                        }
                        else
                        {
                            // Files are named Recovered Item_<n> plus the extension, for example
                            // Recovered Item_3.eml. The EML option saves as RFC 822, and any other
                            // option saves as MSG.
                            objRDOItem.SaveAs(p_FolderDirInfo.FullName + @"\" + "Recovered Item_" + iNum + m_strExportAsExtension,
                                m_iExportAsOption == (int)UIEnums.ExportingToPSTOptions.EML ? rdoSaveAsType.olRFC822 : rdoSaveAsType.olMSG);
                        }
                    }
                    catch (Exception exObj)
                    {
                        m_objLogFile.Fatal(exObj.Message);
                        m_objLogFile.Fatal(exObj.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// Adds an empty item of the matching message class to p_RDOFolderObj and lets the reader
        /// copy the scanned item into it. The item is returned only when that copy succeeded.
        /// Journal items use the IPM.Activity class, and unknown types return null without adding
        /// anything.
        /// </summary>
        private RDOMail mapItemToRDO(RDOFolder p_RDOFolderObj, object p_ItemObj, int p_iItemType)
        {
            switch ((RecoverableItemsTypes)p_iItemType)
            {
                case RecoverableItemsTypes.EMAILITEM:
                    RDOMail objMail = p_RDOFolderObj.Items.Add("IPM.Note");
                    return pstReaderGenericObj.EmailItemToRDOMail((EmailItem)p_ItemObj, ref objMail, false) ? objMail : null;
                case RecoverableItemsTypes.CONTACTITEM:
                    RDOContactItem objCont = (RDOContactItem)p_RDOFolderObj.Items.Add("IPM.Contact");
                    return pstReaderGenericObj.ContactItemToRDOCont((ContactItem)p_ItemObj, ref objCont) ? objCont : null;
                case RecoverableItemsTypes.APPOINTMENTITEM:
                    RDOAppointmentItem objAppt = (RDOAppointmentItem)p_RDOFolderObj.Items.Add("IPM.Appointment");
                    return pstReaderGenericObj.AppointmentItemToRDOAppt((AppointmentItem)p_ItemObj, ref objAppt) ? objAppt : null;
                case RecoverableItemsTypes.TASKITEM:
                    RDOTaskItem objTask = (RDOTaskItem)p_RDOFolderObj.Items.Add("IPM.Task");
                    return pstReaderGenericObj.TaskItemToRDOTask((TaskItem)p_ItemObj, ref objTask) ? objTask : null;
                case RecoverableItemsTypes.JOURNALITEM:
                    RDOJournalItem objJrnl = (RDOJournalItem)p_RDOFolderObj.Items.Add("IPM.Activity");
                    return pstReaderGenericObj.JournalItemToRDOJrnl((JournalItem)p_ItemObj, ref objJrnl) ? objJrnl : null;
                case RecoverableItemsTypes.DISTLISTITEM:
                    RDODistListItem objDistLst = (RDODistListItem)p_RDOFolderObj.Items.Add("IPM.DistList");
                    return pstReaderGenericObj.DistListItemToRDODistLst((DistListItem)p_ItemObj, ref objDistLst) ? objDistLst : null;
                case RecoverableItemsTypes.NOTEITEM:
                    RDOMail objNote = p_RDOFolderObj.Items.Add("IPM.StickyNote");
                    return pstReaderGenericObj.NoteItemToRDONote((NoteItem)p_ItemObj, ref objNote) ? objNote : null;
                default:
                    return null;
            }
        }
        #endregion

        #region Export Scanned Items Only (pdf)
        /// <summary>
        /// Writes each email of a checked folder as a PDF into p_FolderDirInfo. Other item types
        /// still count toward progress but produce no file.
        /// </summary>
        private void exportAllItemsAsPDF(DirectoryInfo p_FolderDirInfo, Folder p_FolderObj)
        {
            int iNum = 0;
            int iItemType = 0;
            object pValue = null;
            Mail objMail = null;
            ConvertToPDF objPDFConvertor = null;
            int iPercentCompleteTemp = 0;

            if (m_iTotalItems <= 0)
                return;
            // Progress works as in exportAllItemsToRDO, with the starting percentage fixed on
            // entry.
            int iPercentComplete = m_iExportedItems * 100 / m_iTotalItems;

            if (p_FolderDirInfo == null || p_FolderObj == null)
            {
                return;
            }
            objPDFConvertor = new ConvertToPDF();
            while (exportThreadAsPDF.CancellationPending == false &&
                  ( p_FolderObj.TotalRecoverableEmails > 0) && iNum < p_FolderObj.TotalRecoverableEmails)
            {
                pValue = null;
                iItemType = 0;
                m_iExportedItems++;
                iPercentCompleteTemp = m_iExportedItems * 100 / m_iTotalItems;
                if (m_iExportedItems == 1)
                {
                    exportThreadAsPDF.ReportProgress(iPercentCompleteTemp);
                }

                if (iPercentCompleteTemp - iPercentComplete > 0)
                {
                    exportThreadAsPDF.ReportProgress(iPercentCompleteTemp);
                }
                if (p_FolderObj.GetItem(iNum++, out pValue, ref iItemType) && pValue != null)
                {
                    // Fallback name. It is replaced by a subject-based name whenever the mail
                    // conversion succeeds.
                    String filename = p_FolderDirInfo.FullName + @"\" + "Recovered Item_" + iNum + m_strExportAsExtension;
                    try
                    {
                        if (iItemType == (int)RecoverableItemsTypes.EMAILITEM)
                        {
                            string pSubjectPdf = "temp";
                            objMail = new Mail();
                            // pSubjectPdf starts as temp, and the mapper may replace it through
                            // the ref parameter. A PDF is written only when the mapper returns
                            // true.
                            if (OSTToPDFMapper.OSTMailToPDFMail((EmailItem)pValue, ref objMail, ref pSubjectPdf))
                            {
                                int iiLimit = 50;
                                if (pSubjectPdf.Length > iiLimit)
                                {
                                    pSubjectPdf.Remove(iiLimit - 1);
                                }
                                // removeInvalidChar replaces invalid file name characters in the
                                // subject and cuts it to 50 characters.
                                pSubjectPdf = removeInvalidChar(pSubjectPdf);
                                filename = p_FolderDirInfo.FullName + @"\" + pSubjectPdf + ".pdf";
                                // If the file already exists, the current tick count is appended.
                                // Two mails with the same subject therefore give Subject.pdf and
                                // Subject_<ticks>.pdf.
                                if (File.Exists(filename))
                                {
                                    filename = p_FolderDirInfo.FullName + @"\" + pSubjectPdf + "_" + DateTime.Now.Ticks + ".pdf";
                                }
                                objPDFConvertor.SavePDF(objMail, filename);
                            }
                        }
                    }
                    catch(Exception exObj)
                    {
                        m_objLogFile.Fatal(exObj.Message);
                        m_objLogFile.Fatal(exObj.StackTrace);
                    }

                }
            }
        }

        /// <summary>
        /// Mirrors ExportNode with directories. Each child that is checked or has a checked
        /// descendant gets a subdirectory named after its folder, and exportAllItemsAsPDF writes
        /// the checked folders. ExportNodeAsEML and ExportNodeAsMSG repeat this walk with their own
        /// worker and item writer.
        /// </summary>
        private bool ExportNodeAsPDF(TreeNode parentNode, DirectoryInfo p_ParentDirInfoObj)
        {
            try
            {
                if (parentNode == null || p_ParentDirInfoObj == null)
                {
                    return false;
                }
                Folder pFolderObj = (Folder)parentNode.Tag;
                Folder pChildFolderObj = null;
                TreeNode pChildNode = null;

                if (pFolderObj == null)
                {
                    return false;
                }

                if (parentNode.Checked)
                {
                    exportAllItemsAsPDF(p_ParentDirInfoObj, pFolderObj);
                }
                int i = 0;
                while (exportThreadAsPDF.CancellationPending == false &&
                       (parentNode.Nodes.Count > 0 && i < parentNode.Nodes.Count))
                {
                    pChildNode = parentNode.Nodes[i++];
                    if (pChildNode.Checked || checkAnySelectedNode(pChildNode))
                    {
                        pChildFolderObj = (Folder)pChildNode.Tag;
                        if (pChildFolderObj != null)
                        {
                            DirectoryInfo newFolder = null;
                            string strFolderName = pChildFolderObj.Name.Replace("%2F", "/").Replace("%5C", "\\").Replace("%25", "%");
                            int iIterator = 0;
                            // Names are decoded and then cleaned, so a slash restored from %2F
                            // becomes an underscore: Q1%2FQ2 gives the directory Q1_Q2.
                            strFolderName = removeInvalidChar(strFolderName);

                            // CreateDirectory returns the existing directory when there is one, so
                            // same-named folders merge. Only an exception leads to a retry with
                            // _<n> appended, at most 50 times.
                            while (newFolder == null && iIterator++ < 50)
                            {
                                try
                                {
                                    newFolder = Directory.CreateDirectory(p_ParentDirInfoObj.FullName + "/" + strFolderName);
                                }
                                catch (Exception b1ExObj)
                                {
                                    m_objLogFile.Fatal(b1ExObj.Message);
                                    m_objLogFile.Fatal(b1ExObj.StackTrace);
                                    if (newFolder == null)
                                    {
                                        strFolderName = pChildFolderObj.Name.Replace("%2F", "/").Replace("%5C", "\\").Replace("%25", "%") + "_" + iIterator;
                                        strFolderName = removeInvalidChar(strFolderName);
                                    }
                                }
                            }

                            // If every try failed, newFolder is null and the recursive call
                            // returns false, so that subtree is skipped.
                            ExportNodeAsPDF(pChildNode, newFolder);
                        }
                    }
                }
                return true;
            }
            catch (Exception exObj)
            {
                m_objLogFile.Fatal(exObj.Message);
                m_objLogFile.Fatal(exObj.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Creates the destination root, counts the checked items, and walks the tree from its
        /// first top-level node into that root.
        /// </summary>
        private void exportThreadAsPDF_DoWork(object sender, DoWorkEventArgs e)
        {
            if (pstReaderGenericObj == null)
            {
                m_strDisplayMsg = "Failed to export : Please Scan OST prior to export.";
                return;
            }

            DirectoryInfo pDirInfoObj = null;

            // The root is <export folder>\<AppName>_<timestamp>, with the timestamp formatted
            // yyyy_MM_dd_HH_mm_ss. A failed create retries up to 50 times, inserting __<attempt>__
            // before a fresh timestamp.
            m_strExportRootDir = m_StrExportFolderPath + @"\" + Settings.GetSettingValue("AppName") + @"_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss");
            try
            {
                int i = 0;
                while (pDirInfoObj == null && i++ < 50)
                {
                    try
                    {
                        pDirInfoObj = Directory.CreateDirectory(m_strExportRootDir);
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.Fatal(ex.Message);
                        m_objLogFile.Fatal(ex.StackTrace);
                        m_strExportRootDir = m_StrExportFolderPath + @"\" + Settings.GetSettingValue("AppName") + @"__" + i + @"__" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss");
                    }
                }
            }
            catch (Exception exObj)
            {
                m_objLogFile.Fatal(exObj.Message);
                m_objLogFile.Fatal(exObj.StackTrace);
            }

            if (pDirInfoObj == null)
            {
                m_strDisplayMsg = "Failed to export : Error creating destination folder.";
                return;
            }

            try
            {
                TreeNode rootNode = null;
                if (folderTree.Nodes.Count > 0)
                {
                    rootNode = folderTree.Nodes[0];
                }

                m_iExportedItems = 0;
                m_iTotalItems = 0;
                totalSelectedItems(rootNode);
                // Set before the walk because the fallback file names read it.
                m_strExportAsExtension = ".pdf";
                if (ExportNodeAsPDF(rootNode, pDirInfoObj) && exportThreadAsPDF.CancellationPending == false)
                {
                    m_strDisplayMsg = "The OST file selected from " + m_strFilePath + " exported successfully.";
                }
                else if (exportThreadAsPDF.CancellationPending == true)
                {
                    m_strDisplayMsg = "Export of file " + m_strFilePath + " aborted by user.";
                }
                else
                {
                    m_strDisplayMsg = "The file " + m_strFilePath + " failed to export.";
                }
            }
            catch (Exception exObj1)
            {
                m_objLogFile.Fatal(exObj1.Message);
                m_objLogFile.Fatal(exObj1.StackTrace);
            }
        }

        private void exportThreadAsPDF_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // At 100 or more the status reads Ready; below that, the percentage is shown with
                // the current message.
                if (e.ProgressPercentage >= 100)
                {
                    setPercentStatus(100, "Ready");
                }
                else
                {
                    setPercentStatus(e.ProgressPercentage, m_strDisplayMsg);
                }
            }
            catch (Exception exObj)
            {
                m_objLogFile.Fatal(exObj.Message);
                m_objLogFile.Fatal(exObj.StackTrace);
            }
        }

        private void exportThreadAsPDF_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {

                setPercentStatus(100, m_strDisplayMsg);
                Util.ShowAlert(Company_Name, Settings.GetSettingValue("AppName"),
                    m_strDisplayMsg, Choice.OK, IconType.INFORMATION);

                setPercentStatus(0, "Ready");
                m_bWorkInProgressFlag = false;
                enableAllControls();
            }
            catch (Exception exObj)
            {
                m_objLogFile.Fatal(exObj.Message);
                m_objLogFile.Fatal(exObj.StackTrace);
            }
        }
        #endregion

        #region Export As PDF
        /// <summary>
        /// Starts the PDF worker with p_strFilePath as the destination directory. A null path
        /// starts nothing.
        /// </summary>
        private void exportAsPDF(string p_strFilePath)
        {
                if (p_strFilePath != null)
                {
                    
                        m_bWorkInProgressFlag = true;
                        disableAllControls();
                        exportThreadAsPDF.ProgressChanged +=
                              new ProgressChangedEventHandler(exportThreadAsPDF_ProgressChanged);
                        m_StrExportFolderPath = p_strFilePath;
                        m_strDisplayMsg = "Converting  " + m_strFileExtension + "  File...";
                        exportThreadAsPDF.RunWorkerAsync();
                    
                }
        }
        #endregion

        #region Export Scanned Items Only (EML)

        /// <summary>
        /// Makes a name usable as a file name. Each character the platform forbids in file names
        /// becomes an underscore, and the result is cut to 50 characters. Where : and ? are
        /// forbidden, as on Windows, Re: plan? becomes Re_ plan_. Null or empty input, or any
        /// failure, gives null.
        /// </summary>
        private string removeInvalidChar(string fileName)
        {
            try
            {
                char[] invalid = System.IO.Path.GetInvalidFileNameChars();
                if (String.IsNullOrEmpty(fileName))
                {
                    return null;
                }
                if (invalid.Length > 0)
                {
                    for(int iLoop=0;iLoop<invalid.Length;iLoop++)
                    {
                        fileName = fileName.Replace(invalid[iLoop], '_');
                    }
                }
                if (fileName.Length > 50)
                {
                    fileName = fileName.Substring(0, 50);
                }
                return fileName;
            }
            catch (Exception exObj)
            {
                m_objLogFile.Fatal(exObj.Message);
                m_objLogFile.Fatal(exObj.StackTrace);
                return null;
            }
        }



        /// <summary>
        /// Same walk as ExportNodeAsPDF, driven by the cancellation flag of exportThreadAsEML and
        /// writing checked folders through exportAllItemsAsEML.
        /// </summary>
        private bool ExportNodeAsEML(TreeNode parentNode, DirectoryInfo p_ParentDirInfoObj)
        {
            try
            {
                if (parentNode == null || p_ParentDirInfoObj == null)
                {
                    return false;
                }
                Folder pFolderObj = (Folder)parentNode.Tag;
                Folder pChildFolderObj = null;
                TreeNode pChildNode = null;

                if (pFolderObj == null)
                {
                    return false;
                }

                if (parentNode.Checked)
                {
                    exportAllItemsAsEML(p_ParentDirInfoObj, pFolderObj);
                }
                int i = 0;
                while (exportThreadAsEML.CancellationPending == false &&
                       (parentNode.Nodes.Count > 0 && i < parentNode.Nodes.Count))
                {
                    pChildNode = parentNode.Nodes[i++];
                    if (pChildNode.Checked || checkAnySelectedNode(pChildNode))
                    {
                        pChildFolderObj = (Folder)pChildNode.Tag;
                        if (pChildFolderObj != null)
                        {
                            DirectoryInfo newFolder = null;
                            string strFolderName = pChildFolderObj.Name.Replace("%2F", "/").Replace("%5C", "\\").Replace("%25", "%");
                            int iIterator = 0;
                            // Decoded separators become underscores here, as in the PDF walk.
                            strFolderName = removeInvalidChar(strFolderName);

                            while (newFolder == null && iIterator++ < 50)
                            {
                                try
                                {
                                    newFolder = Directory.CreateDirectory(p_ParentDirInfoObj.FullName + "/" + strFolderName);
                                }
                                catch (Exception b1ExObj)
                                {
                                    m_objLogFile.Fatal(b1ExObj.Message);
                                    m_objLogFile.Fatal(b1ExObj.StackTrace);
                                    if (newFolder == null)
                                    {
                                        strFolderName = pChildFolderObj.Name.Replace("%2F", "/").Replace("%5C", "\\").Replace("%25", "%") + "_" + iIterator;
                                        strFolderName = removeInvalidChar(strFolderName);
                                    }
                                }
                            }

                            ExportNodeAsEML(pChildNode, newFolder);
                        }
                    }
                }
                return true;
            }
            catch (Exception exObj)
            {
                m_objLogFile.Fatal(exObj.Message);
                m_objLogFile.Fatal(exObj.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// EML export needs both a destination directory and a scratch PST. Items are built in the
        /// scratch store's inbox and saved from there as files. The root directory is created
        /// exactly as for PDF.
        /// </summary>
        private void exportThreadAsEML_DoWork(object sender, DoWorkEventArgs e)
        {
            if (pstReaderGenericObj == null)
            {
                m_strDisplayMsg = "Failed to export : Please Scan OST prior to export.";
                return;
            }

            DirectoryInfo pDirInfoObj = null;

            RDOSession pRDOSessionObj = null;
            RDOPstStore pRDOPSTstoreObj = null;
            RDOFolder pRDOFolderObj = null;
            m_strExportRootDir = m_StrExportFolderPath + @"\" + Settings.GetSettingValue("AppName") + @"_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss");
            try
            {
                int i = 0;
                while (pDirInfoObj == null && i++ < 50)
                {
                    try
                    {
                        pDirInfoObj = Directory.CreateDirectory(m_strExportRootDir);
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.Fatal(ex.Message);
                        m_objLogFile.Fatal(ex.StackTrace);
                        m_strExportRootDir = m_StrExportFolderPath + @"\" + Settings.GetSettingValue("AppName") + @"__" + i + @"__" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss");
                    }
                }
            }
            catch (Exception exObj)
            {
                m_objLogFile.Fatal(exObj.Message);
                m_objLogFile.Fatal(exObj.StackTrace);
            }

            if (pDirInfoObj == null)
            {
                m_strDisplayMsg = "Failed to export : Error creating destination folder.";
                return;
            }

            try
            {
                pRDOSessionObj = new RDOSession();
                if (pRDOSessionObj == null)
                {
                    m_strDisplayMsg = "Failed to export : Unable to create Session.";
                    return;
                }
                
                // Path.GetTempFileName creates an empty .tmp file and returns its name. Only the
                // base name is reused, with .pst, for the scratch store. A failed logon retries
                // with __<attempt>__ added, up to 50 times.
                this.m_strTempPSTFilePath = Path.GetTempPath() 
                    + Path.GetFileNameWithoutExtension(Path.GetTempFileName())+ ".pst";
                int i = 0;
                while (pRDOPSTstoreObj == null && i++ < 50)
                {
                    try
                    {
                        pRDOPSTstoreObj = pRDOSessionObj.LogonPstStore(m_strTempPSTFilePath, rdoStoreType.olStoreDefault,
                                                                   Settings.GetSettingValue("AppName"), null, null);
                    }
                    catch (Exception exObj2)
                    {
                        m_objLogFile.Fatal(exObj2.Message);
                        m_objLogFile.Fatal(exObj2.StackTrace);
                        m_strTempPSTFilePath = Path.GetTempPath()
                         + Path.GetFileNameWithoutExtension(Path.GetTempFileName()) + "__" + i + "__.pst";
                    }
                }
                if (pRDOPSTstoreObj == null)
                {
                    m_strDisplayMsg = "Failed to export : Unable to create PST store.";
                    return;
                }
                pRDOPSTstoreObj.ValidateIPMTree();
                pRDOFolderObj = pRDOPSTstoreObj.IPMRootFolder;
                // The store's default inbox becomes m_objInboxFolder, the folder in which every
                // exported item is built.
                m_objInboxFolder = pRDOPSTstoreObj.GetDefaultFolder(rdoDefaultFolders.olFolderInbox);
            }
            catch (Exception exObj1)
            {
                m_objLogFile.Fatal(exObj1.Message);
                m_objLogFile.Fatal(exObj1.StackTrace);
                m_strDisplayMsg = "Failed to export : Error creating pst store.";
                return;
            }
            try
            {
                TreeNode rootNode = null;
                if (folderTree.Nodes.Count > 0)
                {
                    rootNode = folderTree.Nodes[0];
                }

                m_iExportedItems = 0;
                m_iTotalItems = 0;
                totalSelectedItems(rootNode);
                // The option and the extension must be set before the walk, because
                // exportAllItemsToRDO reads both when it saves each item.
                m_iExportAsOption = (int)UIEnums.ExportingToPSTOptions.EML;
                m_strExportAsExtension = ".eml";
                if (ExportNodeAsEML(rootNode, pDirInfoObj) && exportThreadAsEML.CancellationPending == false)
                {
                    m_strDisplayMsg = "The OST file selected from " + m_strFilePath + " exported successfully.";
                }
                else if (exportThreadAsEML.CancellationPending == true)
                {
                    m_strDisplayMsg = "Export of file " + m_strFilePath + " aborted by user.";
                }
                else
                {
                    m_strDisplayMsg = "The file " + m_strFilePath + " failed to export.";
                }

                GC.Collect();

                if (pRDOSessionObj != null && pRDOSessionObj.LoggedOn)
                {
                    pRDOSessionObj.Logoff();
                }
            }
            catch (Exception exObj1)
            {
                m_objLogFile.Fatal(exObj1.Message);
                m_objLogFile.Fatal(exObj1.StackTrace);
            }
            finally
            {
                // Releases the root folder, the scratch store and the session in that order.
                // m_objInboxFolder is left as it is.
                if (pRDOFolderObj != null && Marshal.IsComObject(pRDOFolderObj))
                    Marshal.ReleaseComObject(pRDOFolderObj);
                pRDOFolderObj = null;

                if (pRDOPSTstoreObj != null && Marshal.IsComObject(pRDOPSTstoreObj))
                    Marshal.ReleaseComObject(pRDOPSTstoreObj);
                pRDOPSTstoreObj = null;

                if (pRDOSessionObj != null && Marshal.IsComObject(pRDOSessionObj))
                    Marshal.ReleaseComObject(pRDOSessionObj);
                pRDOSessionObj = null;
            }
        }

        private void exportThreadAsEML_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // At 100 or more the status reads Ready; below that, the percentage is shown with
                // the current message.
                if (e.ProgressPercentage >= 100)
                {
                    setPercentStatus(100, "Ready");
                }
                else
                {
                    setPercentStatus(e.ProgressPercentage, m_strDisplayMsg);
                }
            }
            catch (Exception exObj)
            {
                m_objLogFile.Fatal(exObj.Message);
                m_objLogFile.Fatal(exObj.StackTrace);
            }
        }

        private void exportThreadAsEML_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {

                // Shows the outcome, then resets the status, the busy flag and the controls.
                setPercentStatus(100, m_strDisplayMsg);
                Util.ShowAlert(Company_Name, Settings.GetSettingValue("AppName"),
                    m_strDisplayMsg, Choice.OK, IconType.INFORMATION);

                setPercentStatus(0, "Ready");
                m_bWorkInProgressFlag = false;
                enableAllControls();
            }
            catch (Exception exObj)
            {
                m_objLogFile.Fatal(exObj.Message);
                m_objLogFile.Fatal(exObj.StackTrace);
            }
        }
        #endregion

        #region Export As EML
        /// <summary>
        /// Starts the EML worker with p_strFilePath as the destination directory. A null path
        /// starts nothing.
        /// </summary>
        private void exportAsEML(string p_strFilePath)
        {

                if (p_strFilePath != null)
                {
                    
                        m_bWorkInProgressFlag = true;
                        disableAllControls();
                        exportThreadAsEML.ProgressChanged +=
                              new ProgressChangedEventHandler(exportThreadAsEML_ProgressChanged);
                        m_StrExportFolderPath = p_strFilePath;
                        m_strDisplayMsg = "Recovering  " + m_strFileExtension + "  File...";
                        exportThreadAsEML.RunWorkerAsync();
                    
                }
        }
        #endregion



        #region Export Scanned Items Only (MSG)
        /// <summary>
        /// Same walk as ExportNodeAsPDF, driven by exportThreadAsMSG and writing checked folders
        /// through exportAllItemsAsMSG.
        /// </summary>
        private bool ExportNodeAsMSG(TreeNode parentNode, DirectoryInfo p_ParentDirInfoObj)
        {
            try
            {
                if (parentNode == null || p_ParentDirInfoObj == null)
                {
                    return false;
                }
                Folder pFolderObj = (Folder)parentNode.Tag;
                Folder pChildFolderObj = null;
                TreeNode pChildNode = null;

                if (pFolderObj == null)
                {
                    return false;
                }

                if (parentNode.Checked)
                {
                    exportAllItemsAsMSG(p_ParentDirInfoObj, pFolderObj);
                }
                int i = 0;
                while (exportThreadAsMSG.CancellationPending == false &&
                       (parentNode.Nodes.Count > 0 && i < parentNode.Nodes.Count))
                {
                    pChildNode = parentNode.Nodes[i++];
                    if (pChildNode.Checked || checkAnySelectedNode(pChildNode))
                    {
                        pChildFolderObj = (Folder)pChildNode.Tag;
                        if (pChildFolderObj != null)
                        {
                            DirectoryInfo newFolder = null;
                            string strFolderName = pChildFolderObj.Name.Replace("%2F", "/").Replace("%5C", "\\").Replace("%25", "%");
                            int iIterator = 0;
                            strFolderName = removeInvalidChar(strFolderName);

                            while (newFolder == null && iIterator++ < 50)
                            {
                                try
                                {
                                    newFolder = Directory.CreateDirectory(p_ParentDirInfoObj.FullName + "/" + strFolderName);
                                }
                                catch (Exception b1ExObj)
                                {
                                    m_objLogFile.Fatal(b1ExObj.Message);
                                    m_objLogFile.Fatal(b1ExObj.StackTrace);
                                    if (newFolder == null)
                                    {
                                        strFolderName = pChildFolderObj.Name.Replace("%2F", "/").Replace("%5C", "\\").Replace("%25", "%") + "_" + iIterator;
                                        strFolderName = removeInvalidChar(strFolderName);
                                    }
                                }
                            }
                            ExportNodeAsMSG(pChildNode, newFolder);
                        }
                    }
                }
                return true;
            }
            catch (Exception exObj)
            {
                m_objLogFile.Fatal(exObj.Message);
                m_objLogFile.Fatal(exObj.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Set up like the EML worker, with a timestamped root directory and a scratch PST whose
        /// inbox holds each item before it is saved. Only the option and the extension set before
        /// the walk differ.
        /// </summary>
        private void exportThreadAsMSG_DoWork(object sender, DoWorkEventArgs e)
        {
            if (pstReaderGenericObj == null)
            {
                m_strDisplayMsg = "Failed to export : Please Scan OST prior to export.";
                return;
            }

            DirectoryInfo pDirInfoObj = null;

            RDOSession pRDOSessionObj = null;
            RDOPstStore pRDOPSTstoreObj = null;
            RDOFolder pRDOFolderObj = null;
            m_strExportRootDir = m_StrExportFolderPath + @"\" + Settings.GetSettingValue("AppName") + @"_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss");
            try
            {
                int i = 0;
                while (pDirInfoObj == null && i++ < 50)
                {
                    try
                    {
                        pDirInfoObj = Directory.CreateDirectory(m_strExportRootDir);
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.Fatal(ex.Message);
                        m_objLogFile.Fatal(ex.StackTrace);
                        m_strExportRootDir = m_StrExportFolderPath + @"\" + Settings.GetSettingValue("AppName") + @"__" + i + @"__" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss");
                    }
                }
            }
            catch (Exception exObj)
            {
                m_objLogFile.Fatal(exObj.Message);
                m_objLogFile.Fatal(exObj.StackTrace);
            }

            if (pDirInfoObj == null)
            {
                m_strDisplayMsg = "Failed to export : Error creating destination folder.";
                return;
            }
            try
            {
                pRDOSessionObj = new RDOSession();
                if (pRDOSessionObj == null)
                {
                    m_strDisplayMsg = "Failed to export : Unable to create Session.";
                    return;
                }
                this.m_strTempPSTFilePath = Path.GetTempPath()
                    + Path.GetFileNameWithoutExtension(Path.GetTempFileName()) + ".pst";
                int i = 0;
                while (pRDOPSTstoreObj == null && i++ < 50)
                {
                    try
                    {
                        pRDOPSTstoreObj = pRDOSessionObj.LogonPstStore(m_strTempPSTFilePath, rdoStoreType.olStoreDefault,
                                                                   Settings.GetSettingValue("AppName"), null, null);
                    }
                    catch (Exception exObj2)
                    {
                        m_objLogFile.Fatal(exObj2.Message);
                        m_objLogFile.Fatal(exObj2.StackTrace);
                        m_strTempPSTFilePath = Path.GetTempPath()
                         + Path.GetFileNameWithoutExtension(Path.GetTempFileName()) + "__" + i + "__.pst";
                    }
                }
                if (pRDOPSTstoreObj == null)
                {
                    m_strDisplayMsg = "Failed to export : Unable to create PST store.";
                    return;
                }
                pRDOPSTstoreObj.ValidateIPMTree();
                pRDOFolderObj = pRDOPSTstoreObj.IPMRootFolder;
                m_objInboxFolder = pRDOPSTstoreObj.GetDefaultFolder(rdoDefaultFolders.olFolderInbox);
            }
            catch (Exception exObj1)
            {
                m_objLogFile.Fatal(exObj1.Message);
                m_objLogFile.Fatal(exObj1.StackTrace);
                m_strDisplayMsg = "Failed to export : Error creating pst store.";
                return;
            }
            try
            {
                TreeNode rootNode = null;
                if (folderTree.Nodes.Count > 0)
                {
                    rootNode = folderTree.Nodes[0];
                }

                m_iExportedItems = 0;
                m_iTotalItems = 0;
                totalSelectedItems(rootNode);
                // OutlookMSG differs from the EML option, so exportAllItemsToRDO saves each item
                // in MSG format.
                m_iExportAsOption = (int)UIEnums.ExportingToPSTOptions.OutlookMSG;
                m_strExportAsExtension = ".msg";
                if (ExportNodeAsMSG(rootNode, pDirInfoObj) && exportThreadAsMSG.CancellationPending == false)
                {
                    m_strDisplayMsg = "The OST file selected from " + m_strFilePath + " exported successfully.";
                }
                else if (exportThreadAsMSG.CancellationPending == true)
                {
                    m_strDisplayMsg = "Export of file " + m_strFilePath + " aborted by user.";
                }
                else
                {
                    m_strDisplayMsg = "The file " + m_strFilePath + " failed to export.";
                }

                GC.Collect();

                if (pRDOSessionObj != null && pRDOSessionObj.LoggedOn)
                {
                    pRDOSessionObj.Logoff();
                }
            }
            catch (Exception exObj1)
            {
                m_objLogFile.Fatal(exObj1.Message);
                m_objLogFile.Fatal(exObj1.StackTrace);
            }
            finally
            {
                if (pRDOFolderObj != null && Marshal.IsComObject(pRDOFolderObj))
                    Marshal.ReleaseComObject(pRDOFolderObj);
                pRDOFolderObj = null;

                if (pRDOPSTstoreObj != null && Marshal.IsComObject(pRDOPSTstoreObj))
                    Marshal.ReleaseComObject(pRDOPSTstoreObj);
                pRDOPSTstoreObj = null;

                if (pRDOSessionObj != null && Marshal.IsComObject(pRDOSessionObj))
                    Marshal.ReleaseComObject(pRDOSessionObj);
                pRDOSessionObj = null;
            }
        }

        private void exportThreadAsMSG_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // At 100 or more the status reads Ready; below that, the percentage is shown with
                // the current message.
                if (e.ProgressPercentage >= 100)
                {
                    setPercentStatus(100, "Ready");
                }
                else
                {
                    setPercentStatus(e.ProgressPercentage, m_strDisplayMsg);
                }
            }
            catch (Exception exObj)
            {
                m_objLogFile.Fatal(exObj.Message);
                m_objLogFile.Fatal(exObj.StackTrace);
            }
        }

        private void exportThreadAsMSG_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {

                // Shows the outcome, then resets the status, the busy flag and the controls.
                setPercentStatus(100, m_strDisplayMsg);
                Util.ShowAlert(Company_Name, Settings.GetSettingValue("AppName"),
                    m_strDisplayMsg, Choice.OK, IconType.INFORMATION);

                setPercentStatus(0, "Ready");
                m_bWorkInProgressFlag = false;
                enableAllControls();
            }
            catch (Exception exObj)
            {
                m_objLogFile.Fatal(exObj.Message);
                m_objLogFile.Fatal(exObj.StackTrace);
            }
        }
        #endregion

        #region Export As MSG
        /// <summary>
        /// Starts the MSG worker with p_strFilePath as the destination directory. A null path
        /// starts nothing.
        /// </summary>
        private void exportAsMSG(string p_strFilePath)
        {
                if (p_strFilePath != null)
                {
                    
                        m_bWorkInProgressFlag = true;
                        disableAllControls();
                        exportThreadAsMSG.ProgressChanged +=
                              new ProgressChangedEventHandler(exportThreadAsMSG_ProgressChanged);
                        m_StrExportFolderPath = p_strFilePath;
                        m_strDisplayMsg = "Recovering  " + m_strFileExtension + "  File...";
                        exportThreadAsMSG.RunWorkerAsync();
                    
                }
        }
        #endregion

        /// <summary>
        /// Explicit interface member that forwards to Init, so a caller holding an IProcessControl
        /// starts the scan the same way.
        /// </summary>
        void IProcessControl.Init()
        {
            Init();
        }

        /// <summary>
        /// Records whether populateDataTable produced a table. The completed handler, on the UI
        /// thread, uses the flag to decide whether to bind it.
        /// </summary>
        private void loadGridThread_DoWork(object sender, DoWorkEventArgs e)
        {
            if (populateDataTable((TreeNode)e.Argument))
            {
                m_bDataExists = true;
                return;
            }
            else
                m_bDataExists = false;
        }

        private void loadGridThread_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // A report of 100 clears the status text. Lower values show Reading <folder>
                // Folder, using m_SelectedFolder, which populateDataTable sets before its first
                // report.
                if (e.ProgressPercentage >= 100)
                {
                    setPercentStatus(100,"");
                }
                else
                {
                    m_strDisplayMsg = "Reading  " + m_SelectedFolder.Name + " Folder .....";
                    setPercentStatus(e.ProgressPercentage, m_strDisplayMsg);
                }
            }
            catch (Exception exObj)
            {
                m_objLogFile.Fatal(exObj.Message);
                m_objLogFile.Fatal(exObj.StackTrace);
            }
        }

        private void loadGridThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Binds the filled table. When no data exists, nothing is bound.
                if (m_bDataExists == true)
                {
                    contentGrid.DataSource = m_objDataTable;
                    // Binding creates one grid column per DataTable column. The first, which shows
                    // the icon, is fixed at 25 pixels, and the rest share the width, each at least
                    // 25 pixels.
                    for (int iLoop = 0; iLoop < contentGrid.ColumnCount; iLoop++)
                    {
                        if (iLoop == 0)
                        {
                            contentGrid.Columns[iLoop].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                            contentGrid.Columns[iLoop].Width = 25;
                            contentGrid.Columns[iLoop].MinimumWidth = 25;
                        }
                        else
                        {
                            contentGrid.Columns[iLoop].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            contentGrid.Columns[iLoop].Width = 25;
                            contentGrid.Columns[iLoop].MinimumWidth = 25;
                        }
                    }
                    // MessageID stays hidden but can still be read by RowStateChanged.
                    contentGrid.Columns["MessageID"].Visible = false;
                }
            }
            catch (Exception exObj)
            {
                m_objLogFile.Fatal(exObj.Message);
                m_objLogFile.Fatal(exObj.StackTrace);
            }
        }

    }
}
