/*
 * MSGPreview shows one message from a PreviewDetails. InitializeComponent builds a two-column
 * header table, with addRow making six caption rows and keeping their value labels in fields, and
 * a read-only RichTextBox that fills the rest. ShowMessage then fills the labels and picks one
 * body: the HTML body reduced to text by htmlToText, else the plain body, else the RTF body.
 */
using System;
using System.Drawing;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace PrinoVex.UIFramework
{
    /// <summary>
    /// Shows one message: its header fields, its body and the names of its attachments.
    /// The body is the HTML body shown as text, else the plain text body, else the RTF body.
    /// A RichTextBox shows it, as a web browser control is not available on every platform.
    /// </summary>
    public class MSGPreview : UserControl
    {
        private TableLayoutPanel tblHeader;
        private Label lblFrom;
        private Label lblSentOn;
        private Label lblTo;
        private Label lblCC;
        private Label lblSubject;
        private Label lblAttachments;
        private RichTextBox rtbBody;

        public MSGPreview()
        {
            InitializeComponent();
        }

        /// <summary> Fills the preview with the message's fields. </summary>
        public void ShowMessage(PreviewDetails p_objDetails)
        {
            lblFrom.Text = p_objDetails.From;
            lblSentOn.Text = p_objDetails.SentOn;
            lblTo.Text = p_objDetails.To;
            lblCC.Text = p_objDetails.CC;
            lblSubject.Text = p_objDetails.Subject;

            StringBuilder sbAttachments = new StringBuilder();
            // With no attachment list, the Attachments row is left empty.
            if (p_objDetails.Attachments != null)
            {
                foreach (PreviewDetails.attachmentData objAttachment in p_objDetails.Attachments)
                {
                    // hidden attachments are the inline images of the HTML body
                    if (objAttachment.Hidden)
                    {
                        continue;
                    }
                    // The separator goes only between names, so two visible files read "a.pdf;
                    // b.doc".
                    if (sbAttachments.Length > 0)
                    {
                        sbAttachments.Append("; ");
                    }
                    sbAttachments.Append(objAttachment.FileName ?? "(no name)");
                }
            }
            lblAttachments.Text = sbAttachments.ToString();

            rtbBody.Clear();
            // Only the first non-empty body is shown, in the order HTML, plain text, RTF.
            if (!string.IsNullOrEmpty(p_objDetails.HTMLBody))
            {
                rtbBody.Text = htmlToText(p_objDetails.HTMLBody);
            }
            else if (!string.IsNullOrEmpty(p_objDetails.Body))
            {
                rtbBody.Text = p_objDetails.Body;
            }
            else if (!string.IsNullOrEmpty(p_objDetails.RTFBody))
            {
                try
                {
                    // Setting Rtf throws ArgumentException when the text is not valid RTF.
                    rtbBody.Rtf = p_objDetails.RTFBody;
                }
                catch (ArgumentException)
                {
                    // not readable as RTF: show it as it is
                    rtbBody.Text = p_objDetails.RTFBody;
                }
            }
        }

        /// <summary> The text of an HTML document, with line breaks where blocks end. </summary>
        private static string htmlToText(string p_strHtml)
        {
            string strText = Regex.Replace(p_strHtml, @"<(head|style|script)\b.*?</\1\s*>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            strText = Regex.Replace(strText, @"<!--.*?-->", "", RegexOptions.Singleline);
            // Whitespace is collapsed before br tags and block ends become line breaks, so the
            // source's own line breaks vanish but the inserted ones survive.
            strText = Regex.Replace(strText, @"\s+", " ");
            strText = Regex.Replace(strText, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
            strText = Regex.Replace(strText, @"</(p|div|tr|li|h[1-6]|table)\s*>", "\n", RegexOptions.IgnoreCase);
            strText = Regex.Replace(strText, @"<[^>]*>", "");
            // Entities are decoded only after tags are removed, so an encoded "&lt;b&gt;" stays in
            // the text instead of being stripped as a tag.
            strText = WebUtility.HtmlDecode(strText);
            strText = Regex.Replace(strText, @" *\n *", "\n");
            // Runs of blank lines shrink to one, so "a\n\n\n\nb" becomes "a\n\nb".
            strText = Regex.Replace(strText, @"\n{3,}", "\n\n");
            return strText.Trim();
        }

        /// <summary>
        /// The caption goes in column 0 in bold; the returned value label in column 1 is the one
        /// ShowMessage writes.
        /// </summary>
        private static Label addRow(TableLayoutPanel p_objTable, int p_iRow, string p_strCaption)
        {
            Label lblCaption = new Label();
            lblCaption.AutoSize = true;
            lblCaption.Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold);
            lblCaption.Text = p_strCaption;
            Label lblValue = new Label();
            lblValue.AutoSize = true;
            lblValue.AutoEllipsis = true;
            p_objTable.Controls.Add(lblCaption, 0, p_iRow);
            p_objTable.Controls.Add(lblValue, 1, p_iRow);
            return lblValue;
        }

        /// <summary>
        /// tblHeader is added after rtbBody, so WinForms docks it first at the top, and rtbBody
        /// fills the space below it.
        /// </summary>
        private void InitializeComponent()
        {
            this.tblHeader = new TableLayoutPanel();
            this.rtbBody = new RichTextBox();
            this.tblHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // tblHeader
            // 
            this.tblHeader.AutoSize = true;
            this.tblHeader.ColumnCount = 2;
            this.tblHeader.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            this.tblHeader.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tblHeader.Dock = DockStyle.Top;
            this.tblHeader.Name = "tblHeader";
            this.tblHeader.RowCount = 6;
            this.lblFrom = addRow(this.tblHeader, 0, "From:");
            this.lblSentOn = addRow(this.tblHeader, 1, "Sent:");
            this.lblTo = addRow(this.tblHeader, 2, "To:");
            this.lblCC = addRow(this.tblHeader, 3, "CC:");
            this.lblSubject = addRow(this.tblHeader, 4, "Subject:");
            this.lblAttachments = addRow(this.tblHeader, 5, "Attachments:");
            // 
            // rtbBody
            // 
            this.rtbBody.BackColor = SystemColors.Window;
            this.rtbBody.Dock = DockStyle.Fill;
            this.rtbBody.Name = "rtbBody";
            this.rtbBody.ReadOnly = true;
            // 
            // MSGPreview
            // 
            this.Controls.Add(this.rtbBody);
            this.Controls.Add(this.tblHeader);
            this.Name = "MSGPreview";
            this.Size = new Size(500, 400);
            this.tblHeader.ResumeLayout(false);
            this.tblHeader.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
