namespace PrinoVex.Recovery.OST
{
    partial class MainControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Deleted Item");
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("Draft");
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("Junk E-mail");
            System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("Outbox");
            System.Windows.Forms.TreeNode treeNode5 = new System.Windows.Forms.TreeNode("Sent Item");
            System.Windows.Forms.TreeNode treeNode6 = new System.Windows.Forms.TreeNode("Root - MailBox", new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode2,
            treeNode3,
            treeNode4,
            treeNode5});
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainControl));
            this.contentGrid = new System.Windows.Forms.DataGridView();
            this.splitterofTreeviewAndDetails = new System.Windows.Forms.Splitter();
            this.folderTree = new System.Windows.Forms.TreeView();
            this.mainImages = new System.Windows.Forms.ImageList(this.components);
            this.scanThread = new System.ComponentModel.BackgroundWorker();
            this.exportThread = new System.ComponentModel.BackgroundWorker();
            this.exportThreadAsEML = new System.ComponentModel.BackgroundWorker();
            this.exportThreadAsMSG = new System.ComponentModel.BackgroundWorker();
            this.panelForDetails = new System.Windows.Forms.Panel();
            this.tableLayoutPanelForDetails = new System.Windows.Forms.TableLayoutPanel();
            this.MsgPrevPanel = new System.Windows.Forms.Panel();
            this.panelForContentGrid = new System.Windows.Forms.Panel();
            this.loadGridThread = new System.ComponentModel.BackgroundWorker();
            this.exportThreadAsPDF = new System.ComponentModel.BackgroundWorker();
            ((System.ComponentModel.ISupportInitialize)(this.contentGrid)).BeginInit();
            this.panelForDetails.SuspendLayout();
            this.tableLayoutPanelForDetails.SuspendLayout();
            this.panelForContentGrid.SuspendLayout();
            this.SuspendLayout();
            // 
            // contentGrid
            // 
            this.contentGrid.AllowUserToAddRows = false;
            this.contentGrid.AllowUserToDeleteRows = false;
            this.contentGrid.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Info;
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.contentGrid.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.contentGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.contentGrid.BackgroundColor = System.Drawing.Color.White;
            this.contentGrid.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.contentGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.contentGrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.contentGrid.Location = new System.Drawing.Point(0, 0);
            this.contentGrid.Margin = new System.Windows.Forms.Padding(0);
            this.contentGrid.MultiSelect = false;
            this.contentGrid.Name = "contentGrid";
            this.contentGrid.ReadOnly = true;
            this.contentGrid.RowHeadersVisible = false;
            this.contentGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.contentGrid.ShowCellErrors = false;
            this.contentGrid.ShowRowErrors = false;
            this.contentGrid.Size = new System.Drawing.Size(836, 153);
            this.contentGrid.TabIndex = 9;
            this.contentGrid.TabStop = false;
            this.contentGrid.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.contentGrid_CellPainting);
            this.contentGrid.RowStateChanged += new System.Windows.Forms.DataGridViewRowStateChangedEventHandler(this.contentGrid_RowStateChanged);
            // 
            // splitterofTreeviewAndDetails
            // 
            this.splitterofTreeviewAndDetails.BackColor = System.Drawing.Color.SteelBlue;
            this.splitterofTreeviewAndDetails.Location = new System.Drawing.Point(211, 0);
            this.splitterofTreeviewAndDetails.Margin = new System.Windows.Forms.Padding(0);
            this.splitterofTreeviewAndDetails.Name = "splitterofTreeviewAndDetails";
            this.splitterofTreeviewAndDetails.Size = new System.Drawing.Size(3, 399);
            this.splitterofTreeviewAndDetails.TabIndex = 8;
            this.splitterofTreeviewAndDetails.TabStop = false;
            // 
            // folderTree
            // 
            this.folderTree.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.folderTree.CheckBoxes = true;
            this.folderTree.Dock = System.Windows.Forms.DockStyle.Left;
            this.folderTree.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.folderTree.ImageIndex = 14;
            this.folderTree.ImageList = this.mainImages;
            this.folderTree.ItemHeight = 19;
            this.folderTree.Location = new System.Drawing.Point(0, 0);
            this.folderTree.Margin = new System.Windows.Forms.Padding(0);
            this.folderTree.Name = "folderTree";
            treeNode1.ImageKey = "DeletedItems.ico";
            treeNode1.Name = "Deleted Item";
            treeNode1.SelectedImageKey = "DeletedItems.ico";
            treeNode1.Text = "Deleted Item";
            treeNode2.ImageKey = "drafts.gif";
            treeNode2.Name = "Draft";
            treeNode2.SelectedImageKey = "drafts.gif";
            treeNode2.Text = "Draft";
            treeNode3.ImageKey = "JunkEmail.ico";
            treeNode3.Name = "Junk E-mail";
            treeNode3.SelectedImageKey = "JunkEmail.ico";
            treeNode3.Text = "Junk E-mail";
            treeNode4.ImageKey = "Outbox.ico";
            treeNode4.Name = "Outbox";
            treeNode4.SelectedImageKey = "Outbox.ico";
            treeNode4.Text = "Outbox";
            treeNode5.ImageKey = "SentItems.ico";
            treeNode5.Name = "Sent Item";
            treeNode5.SelectedImageKey = "SentItems.ico";
            treeNode5.Text = "Sent Item";
            treeNode6.ImageKey = "Outlook.ico";
            treeNode6.Name = "Top Of Personal Folders";
            treeNode6.SelectedImageKey = "Outlook.ico";
            treeNode6.Tag = "Top Of Personal Folders";
            treeNode6.Text = "Root - MailBox";
            this.folderTree.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode6});
            this.folderTree.SelectedImageIndex = 0;
            this.folderTree.ShowNodeToolTips = true;
            this.folderTree.Size = new System.Drawing.Size(211, 399);
            this.folderTree.TabIndex = 7;
            this.folderTree.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.folderTree_AfterCheck);
            this.folderTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.folderTree_AfterSelect);
            // 
            // mainImages
            // 
            this.mainImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mainImages.ImageStream")));
            this.mainImages.TransparentColor = System.Drawing.Color.Transparent;
            this.mainImages.Images.SetKeyName(0, "Contacts.ico");
            this.mainImages.Images.SetKeyName(1, "DeletedItems.ico");
            this.mainImages.Images.SetKeyName(2, "Email.ico");
            this.mainImages.Images.SetKeyName(3, "Notes.ico");
            this.mainImages.Images.SetKeyName(4, "search.jpg");
            this.mainImages.Images.SetKeyName(5, "SentItems.ico");
            this.mainImages.Images.SetKeyName(6, "Tasks.ico");
            this.mainImages.Images.SetKeyName(7, "Attachment.ico");
            this.mainImages.Images.SetKeyName(8, "Calendar.ico");
            this.mainImages.Images.SetKeyName(9, "Folders.ico");
            this.mainImages.Images.SetKeyName(10, "Groups.ico");
            this.mainImages.Images.SetKeyName(11, "icon2.ico");
            this.mainImages.Images.SetKeyName(12, "JunkEmail.ico");
            this.mainImages.Images.SetKeyName(13, "Outbox.ico");
            this.mainImages.Images.SetKeyName(14, "Outlook.ico");
            this.mainImages.Images.SetKeyName(15, "PersonalFolders.ico");
            this.mainImages.Images.SetKeyName(16, "vCard.ico");
            this.mainImages.Images.SetKeyName(17, "Inbox.ico");
            this.mainImages.Images.SetKeyName(18, "Journals.ico");
            this.mainImages.Images.SetKeyName(19, "drafts.gif");
            // 
            // scanThread
            // 
            this.scanThread.WorkerReportsProgress = true;
            this.scanThread.WorkerSupportsCancellation = true;
            this.scanThread.DoWork += new System.ComponentModel.DoWorkEventHandler(this.scanThread_DoWork);
            this.scanThread.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.scanThread_RunWorkerCompleted);
            this.scanThread.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.scanThread_ProgressChanged);
            // 
            // exportThread
            // 
            this.exportThread.WorkerReportsProgress = true;
            this.exportThread.WorkerSupportsCancellation = true;
            this.exportThread.DoWork += new System.ComponentModel.DoWorkEventHandler(this.exportThread_DoWork);
            this.exportThread.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.exportThread_RunWorkerCompleted);
            this.exportThread.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.exportThread_ProgressChanged);
            // 
            // exportThreadAsEML
            // 
            this.exportThreadAsEML.WorkerReportsProgress = true;
            this.exportThreadAsEML.WorkerSupportsCancellation = true;
            this.exportThreadAsEML.DoWork += new System.ComponentModel.DoWorkEventHandler(this.exportThreadAsEML_DoWork);
            this.exportThreadAsEML.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.exportThreadAsEML_RunWorkerCompleted);
            this.exportThreadAsEML.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.exportThreadAsEML_ProgressChanged);
            // 
            // exportThreadAsMSG
            // 
            this.exportThreadAsMSG.WorkerReportsProgress = true;
            this.exportThreadAsMSG.WorkerSupportsCancellation = true;
            this.exportThreadAsMSG.DoWork += new System.ComponentModel.DoWorkEventHandler(this.exportThreadAsMSG_DoWork);
            this.exportThreadAsMSG.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.exportThreadAsMSG_RunWorkerCompleted);
            this.exportThreadAsMSG.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.exportThreadAsMSG_ProgressChanged);
            // 
            // panelForDetails
            // 
            this.panelForDetails.Controls.Add(this.tableLayoutPanelForDetails);
            this.panelForDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelForDetails.Location = new System.Drawing.Point(214, 0);
            this.panelForDetails.Margin = new System.Windows.Forms.Padding(0);
            this.panelForDetails.Name = "panelForDetails";
            this.panelForDetails.Size = new System.Drawing.Size(836, 399);
            this.panelForDetails.TabIndex = 10;
            // 
            // tableLayoutPanelForDetails
            // 
            this.tableLayoutPanelForDetails.ColumnCount = 1;
            this.tableLayoutPanelForDetails.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelForDetails.Controls.Add(this.MsgPrevPanel, 0, 1);
            this.tableLayoutPanelForDetails.Controls.Add(this.panelForContentGrid, 0, 0);
            this.tableLayoutPanelForDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelForDetails.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelForDetails.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanelForDetails.Name = "tableLayoutPanelForDetails";
            this.tableLayoutPanelForDetails.RowCount = 2;
            this.tableLayoutPanelForDetails.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 38.59649F));
            this.tableLayoutPanelForDetails.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 61.40351F));
            this.tableLayoutPanelForDetails.Size = new System.Drawing.Size(836, 399);
            this.tableLayoutPanelForDetails.TabIndex = 0;
            // 
            // MsgPrevPanel
            // 
            this.MsgPrevPanel.BackColor = System.Drawing.SystemColors.Window;
            this.MsgPrevPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MsgPrevPanel.Location = new System.Drawing.Point(0, 153);
            this.MsgPrevPanel.Margin = new System.Windows.Forms.Padding(0);
            this.MsgPrevPanel.Name = "MsgPrevPanel";
            this.MsgPrevPanel.Size = new System.Drawing.Size(836, 246);
            this.MsgPrevPanel.TabIndex = 1;
            // 
            // panelForContentGrid
            // 
            this.panelForContentGrid.Controls.Add(this.contentGrid);
            this.panelForContentGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelForContentGrid.Location = new System.Drawing.Point(0, 0);
            this.panelForContentGrid.Margin = new System.Windows.Forms.Padding(0);
            this.panelForContentGrid.Name = "panelForContentGrid";
            this.panelForContentGrid.Size = new System.Drawing.Size(836, 153);
            this.panelForContentGrid.TabIndex = 0;
            // 
            // loadGridThread
            // 
            this.loadGridThread.WorkerReportsProgress = true;
            this.loadGridThread.WorkerSupportsCancellation = true;
            this.loadGridThread.DoWork += new System.ComponentModel.DoWorkEventHandler(this.loadGridThread_DoWork);
            this.loadGridThread.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.loadGridThread_RunWorkerCompleted);
            this.loadGridThread.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.loadGridThread_ProgressChanged);
            // 
            // exportThreadAsPDF
            // 
            this.exportThreadAsPDF.WorkerReportsProgress = true;
            this.exportThreadAsPDF.WorkerSupportsCancellation = true;
            this.exportThreadAsPDF.DoWork += new System.ComponentModel.DoWorkEventHandler(this.exportThreadAsPDF_DoWork);
            this.exportThreadAsPDF.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.exportThreadAsPDF_RunWorkerCompleted);
            this.exportThreadAsPDF.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.exportThreadAsPDF_ProgressChanged);
            // 
            // MainControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelForDetails);
            this.Controls.Add(this.splitterofTreeviewAndDetails);
            this.Controls.Add(this.folderTree);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "MainControl";
            this.Size = new System.Drawing.Size(1050, 399);
            ((System.ComponentModel.ISupportInitialize)(this.contentGrid)).EndInit();
            this.panelForDetails.ResumeLayout(false);
            this.tableLayoutPanelForDetails.ResumeLayout(false);
            this.panelForContentGrid.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        internal System.Windows.Forms.DataGridView contentGrid;
        internal System.Windows.Forms.Splitter splitterofTreeviewAndDetails;
        internal System.Windows.Forms.TreeView folderTree;
        private System.ComponentModel.BackgroundWorker scanThread;
        private System.Windows.Forms.ImageList mainImages;
        private System.ComponentModel.BackgroundWorker exportThread;
        private System.ComponentModel.BackgroundWorker exportThreadAsEML;
        private System.ComponentModel.BackgroundWorker exportThreadAsMSG;
        private System.Windows.Forms.Panel panelForDetails;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelForDetails;
        private System.Windows.Forms.Panel panelForContentGrid;
        private System.Windows.Forms.Panel MsgPrevPanel;
        private System.ComponentModel.BackgroundWorker loadGridThread;
        private System.ComponentModel.BackgroundWorker exportThreadAsPDF;
    }
}
