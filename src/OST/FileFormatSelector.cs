/*
 * Shows a dialog that cannot be closed until the user checks one of two format radio buttons.
 * Checking a button stores a numeric code that callers read from FileFormat after the dialog
 * closes.
 */
using System;
using System.Web;
using System.Net.Mail;
using System.Windows.Forms;

using PrinoVex;
using PrinoVex.Recovery.Email;
using PrinoVex.Recovery;
using PrinoVex.Gadgets;
using PrinoVex.UIFramework;

namespace PrinoVex.Recovery.OST
{
	public partial class FileFormatSelector : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TableLayoutPanel mainTableLayout;
		private System.Windows.Forms.RadioButton rad64BitFormat;
		private System.Windows.Forms.RadioButton rad32BitFormat;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button OKButton;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// This is set by either radio button. Until then FormClosing cancels every close attempt.
		/// </summary>
		private bool m_AllowClose = false;
		/// <summary>
		/// This is 0 until a radio button is checked, then 1 for the 32-bit choice and 2 for the
		/// 64-bit one.
		/// </summary>
		private int m_iFileFormat;
		public int FileFormat
		{
			get
			{return this.m_iFileFormat;}
			set
			{this.m_iFileFormat = value;}
		}

		public FileFormatSelector ()
		{
			InitializeComponent ();
		}

		private void rad32BitFormat_CheckedChanged(object sender, System.EventArgs e)
		{
			this.m_iFileFormat = 1;
			this.m_AllowClose = true;
		}
		private void rad64BitFormat_CheckedChanged(object sender, System.EventArgs e)
		{
			this.m_iFileFormat = 2;
			this.m_AllowClose = true;
		}

		private void OKButton_Click(object sender, System.EventArgs e)
		{
			if (this.m_AllowClose == false)
			{
				Util.ShowAlert(Settings.GetSettingValue("AppName"),"Please select file format first");
			}
			// Close is called even after the alert. While no format is chosen, FormClosing cancels
			// it and the dialog stays open.
			this.Close();
		}

		private void FileFormatSelector_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (this.m_AllowClose == false)
			{
				e.Cancel = true;
			}
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose ();
			}
			base.Dispose( disposing );
		}

	}
}
