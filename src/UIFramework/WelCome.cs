/*
 * Lays out a white 600 by 400 panel with a bold title and two links, and turns a click on either
 * link into its own public event, so the hosting form decides what each link does.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrinoVex.UIFramework
{
    /// <summary>
    /// Welcome screen shown before a file is opened: a link that opens a file and a link to the help.
    /// </summary>
    public class WelCome : UserControl
    {
        public delegate void SendEventHandler(object sender, LinkEventArgs e);

        /// <summary> Raised by the first link, which opens a file. </summary>
        public event SendEventHandler SendProductLinkEvent;

        /// <summary> Raised by the second link, which shows the help. </summary>
        public event SendEventHandler SendHelpLinkEvent;

        private Label lblTitle;
        private LinkLabel lnkProduct;
        private LinkLabel lnkHelp;

        public WelCome()
        {
            InitializeComponent();
        }

        /// <summary> Text of the second (help) link. </summary>
        public string SecondLinkText
        {
            // Only the help link's text can be changed from outside; the file link keeps the text
            // set in InitializeComponent.
            get { return lnkHelp.Text; }
            set { lnkHelp.Text = value; }
        }

        private void InitializeComponent()
        {
            this.lblTitle = new Label();
            this.lnkProduct = new LinkLabel();
            this.lnkHelp = new LinkLabel();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new Font(this.Font.FontFamily, 16F, FontStyle.Bold);
            this.lblTitle.Location = new Point(40, 40);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Text = "Welcome";
            // 
            // lnkProduct
            // 
            this.lnkProduct.AutoSize = true;
            this.lnkProduct.Location = new Point(44, 100);
            this.lnkProduct.Name = "lnkProduct";
            this.lnkProduct.Text = "Click here to open an OST file and start the recovery";
            this.lnkProduct.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnkProduct_LinkClicked);
            // 
            // lnkHelp
            // 
            this.lnkHelp.AutoSize = true;
            this.lnkHelp.Location = new Point(44, 135);
            this.lnkHelp.Name = "lnkHelp";
            this.lnkHelp.Text = "Read about the tool and its usage.";
            this.lnkHelp.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnkHelp_LinkClicked);
            // 
            // WelCome
            // 
            this.BackColor = Color.White;
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.lnkProduct);
            this.Controls.Add(this.lnkHelp);
            this.Name = "WelCome";
            this.Size = new Size(600, 400);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void lnkProduct_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // With no subscriber, the click does nothing instead of throwing.
            if (SendProductLinkEvent != null)
            {
                // The sender is this control, not the clicked LinkLabel.
                SendProductLinkEvent(this, new LinkEventArgs());
            }
        }

        private void lnkHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (SendHelpLinkEvent != null)
            {
                SendHelpLinkEvent(this, new LinkEventArgs());
            }
        }
    }
}
