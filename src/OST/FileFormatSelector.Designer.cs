namespace PrinoVex.Recovery.OST
{
	partial class FileFormatSelector
	{
		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.mainTableLayout = new System.Windows.Forms.TableLayoutPanel();
			this.label1 = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.rad32BitFormat = new System.Windows.Forms.RadioButton();
			this.rad64BitFormat = new System.Windows.Forms.RadioButton();
			this.panel2 = new System.Windows.Forms.Panel();
			this.OKButton = new System.Windows.Forms.Button();
			this.mainTableLayout.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainTableLayout
			// 
			this.mainTableLayout.ColumnCount = 1;
			this.mainTableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.mainTableLayout.Controls.Add(this.label1, 0, 0);
			this.mainTableLayout.Controls.Add(this.panel1, 0, 1);
			this.mainTableLayout.Controls.Add(this.panel2, 0, 2);
			this.mainTableLayout.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainTableLayout.Location = new System.Drawing.Point(0, 0);
			this.mainTableLayout.Name = "mainTableLayout";
			this.mainTableLayout.RowCount = 3;
			this.mainTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
			this.mainTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.mainTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
			this.mainTableLayout.Size = new System.Drawing.Size(384, 171);
			this.mainTableLayout.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label1.Location = new System.Drawing.Point(3, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(378, 50);
			this.label1.TabIndex = 0;
			this.label1.Text = "The format of the selected file could not be detected. Please select the Outlook version that created it.";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.rad32BitFormat);
			this.panel1.Controls.Add(this.rad64BitFormat);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(3, 53);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(378, 75);
			this.panel1.TabIndex = 1;
			// 
			// rad32BitFormat
			// 
			this.rad32BitFormat.AutoSize = true;
			this.rad32BitFormat.Location = new System.Drawing.Point(12, 10);
			this.rad32BitFormat.Name = "rad32BitFormat";
			this.rad32BitFormat.Size = new System.Drawing.Size(250, 17);
			this.rad32BitFormat.TabIndex = 0;
			this.rad32BitFormat.Text = "Outlook 97-2000 (ANSI)";
			this.rad32BitFormat.UseVisualStyleBackColor = true;
			this.rad32BitFormat.CheckedChanged += new System.EventHandler(this.rad32BitFormat_CheckedChanged);
			// 
			// rad64BitFormat
			// 
			this.rad64BitFormat.AutoSize = true;
			this.rad64BitFormat.Location = new System.Drawing.Point(12, 40);
			this.rad64BitFormat.Name = "rad64BitFormat";
			this.rad64BitFormat.Size = new System.Drawing.Size(250, 17);
			this.rad64BitFormat.TabIndex = 1;
			this.rad64BitFormat.Text = "Outlook 2003/2007/2010 (Unicode)";
			this.rad64BitFormat.UseVisualStyleBackColor = true;
			this.rad64BitFormat.CheckedChanged += new System.EventHandler(this.rad64BitFormat_CheckedChanged);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.OKButton);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point(3, 134);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(378, 34);
			this.panel2.TabIndex = 2;
			// 
			// OKButton
			// 
			this.OKButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.OKButton.Location = new System.Drawing.Point(294, 5);
			this.OKButton.Name = "OKButton";
			this.OKButton.Size = new System.Drawing.Size(75, 23);
			this.OKButton.TabIndex = 0;
			this.OKButton.Text = "OK";
			this.OKButton.UseVisualStyleBackColor = true;
			this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
			// 
			// FileFormatSelector
			// 
			this.AcceptButton = this.OKButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(384, 171);
			this.Controls.Add(this.mainTableLayout);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FileFormatSelector";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Select File Format";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FileFormatSelector_FormClosing);
			this.mainTableLayout.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
