/*
 * Modal dialog that asks for a licence key: Enter and Esc close it as Activate or Cancel through
 * DialogResult, and Util.ActivateProduct reads LicenceKey only after OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrinoVex.Gadgets
{
    /// <summary>
    /// Asks for the licence key of a product.
    /// </summary>
    internal class LicenceKeyForm : Form
    {
        private Label lblKey;
        private TextBox txtKey;
        private Button btnOK;
        private Button btnCancel;

        public LicenceKeyForm(string p_strAppName)
        {
            InitializeComponent();
            this.Text = "Activate " + p_strAppName;
        }

        /// <summary> The key as typed, without surrounding blanks. </summary>
        public string LicenceKey
        {
            // A key of only blanks trims to empty, which ActivateProduct treats like Cancel.
            get { return txtKey.Text.Trim(); }
        }

        private void InitializeComponent()
        {
            this.lblKey = new Label();
            this.txtKey = new TextBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // lblKey
            // 
            this.lblKey.AutoSize = true;
            this.lblKey.Location = new Point(12, 15);
            this.lblKey.Name = "lblKey";
            this.lblKey.Text = "Enter your licence key:";
            // 
            // txtKey
            // 
            this.txtKey.Location = new Point(15, 38);
            this.txtKey.Name = "txtKey";
            this.txtKey.Size = new Size(330, 20);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(189, 72);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.Text = "Activate";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(270, 72);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.Text = "Cancel";
            // 
            // LicenceKeyForm
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(360, 108);
            this.Controls.Add(this.lblKey);
            this.Controls.Add(this.txtKey);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LicenceKeyForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
