namespace DrareNex
{
	partial class DownloadDlg
	{
		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.lblFile = new System.Windows.Forms.Label();
			this.prgDownload = new System.Windows.Forms.ProgressBar();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblFile
			// 
			this.lblFile.AutoSize = true;
			this.lblFile.Location = new System.Drawing.Point(13, 13);
			this.lblFile.Name = "lblFile";
			// 
			// prgDownload
			// 
			this.prgDownload.Location = new System.Drawing.Point(16, 35);
			this.prgDownload.Name = "prgDownload";
			this.prgDownload.Size = new System.Drawing.Size(260, 23);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(201, 67);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.Text = "Thôi";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// DownloadDlg
			// 
			this.ClientSize = new System.Drawing.Size(290, 100);
			this.Controls.Add(this.lblFile);
			this.Controls.Add(this.prgDownload);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DownloadDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Tải tập tin";
			this.Load += new System.EventHandler(this.DownloadDlg_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Label lblFile;
		private System.Windows.Forms.ProgressBar prgDownload;
		private System.Windows.Forms.Button btnCancel;
	}
}
