namespace DrareNex
{
	partial class UploadDlg
	{
		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.lblFile = new System.Windows.Forms.Label();
			this.prgUpload = new System.Windows.Forms.ProgressBar();
			this.SuspendLayout();
			// 
			// lblFile
			// 
			this.lblFile.AutoSize = true;
			this.lblFile.Location = new System.Drawing.Point(13, 13);
			this.lblFile.Name = "lblFile";
			// 
			// prgUpload
			// 
			this.prgUpload.Location = new System.Drawing.Point(16, 35);
			this.prgUpload.Name = "prgUpload";
			this.prgUpload.Size = new System.Drawing.Size(260, 23);
			// 
			// UploadDlg
			// 
			this.ClientSize = new System.Drawing.Size(290, 71);
			this.Controls.Add(this.lblFile);
			this.Controls.Add(this.prgUpload);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UploadDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Gửi tập tin lên máy chủ";
			this.Load += new System.EventHandler(this.UploadDlg_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Label lblFile;
		private System.Windows.Forms.ProgressBar prgUpload;
	}
}
