namespace DrareNex
{
	partial class VideoConvertDlg
	{
		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.lblFile = new System.Windows.Forms.Label();
			this.prgConvert = new System.Windows.Forms.ProgressBar();
			this.SuspendLayout();
			// 
			// lblFile
			// 
			this.lblFile.AutoSize = true;
			this.lblFile.Location = new System.Drawing.Point(13, 13);
			this.lblFile.Name = "lblFile";
			// 
			// prgConvert
			// 
			this.prgConvert.Location = new System.Drawing.Point(16, 35);
			this.prgConvert.Name = "prgConvert";
			this.prgConvert.Size = new System.Drawing.Size(260, 23);
			// 
			// VideoConvertDlg
			// 
			this.ClientSize = new System.Drawing.Size(290, 71);
			this.Controls.Add(this.lblFile);
			this.Controls.Add(this.prgConvert);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "VideoConvertDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Chuyển đổi phim";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Label lblFile;
		private System.Windows.Forms.ProgressBar prgConvert;
	}
}
