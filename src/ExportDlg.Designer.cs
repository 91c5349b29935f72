namespace DrareNex
{
	partial class ExportDlg
	{
		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.grpImage = new System.Windows.Forms.GroupBox();
			this.rdoJPG = new System.Windows.Forms.RadioButton();
			this.rdoPNG = new System.Windows.Forms.RadioButton();
			this.grpVideo = new System.Windows.Forms.GroupBox();
			this.rdoMP4 = new System.Windows.Forms.RadioButton();
			this.rdoFLV = new System.Windows.Forms.RadioButton();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// grpImage
			// 
			this.grpImage.Controls.Add(this.rdoJPG);
			this.grpImage.Controls.Add(this.rdoPNG);
			this.grpImage.Location = new System.Drawing.Point(12, 12);
			this.grpImage.Size = new System.Drawing.Size(230, 70);
			this.grpImage.Text = "Định dạng ảnh";
			this.rdoJPG.Checked = true;
			this.rdoJPG.Location = new System.Drawing.Point(15, 20);
			this.rdoJPG.Size = new System.Drawing.Size(200, 20);
			this.rdoJPG.Text = "JPG (kích thước file nhỏ)";
			this.rdoPNG.Location = new System.Drawing.Point(15, 42);
			this.rdoPNG.Size = new System.Drawing.Size(200, 20);
			this.rdoPNG.Text = "PNG (chất lượng ảnh cao)";
			// 
			// grpVideo
			// 
			this.grpVideo.Controls.Add(this.rdoMP4);
			this.grpVideo.Controls.Add(this.rdoFLV);
			this.grpVideo.Location = new System.Drawing.Point(12, 90);
			this.grpVideo.Size = new System.Drawing.Size(230, 70);
			this.grpVideo.Text = "Định dạng phim";
			this.rdoMP4.Checked = true;
			this.rdoMP4.Location = new System.Drawing.Point(15, 20);
			this.rdoMP4.Size = new System.Drawing.Size(200, 20);
			this.rdoMP4.Text = "MP4 (chất lượng phim cao)";
			this.rdoFLV.Location = new System.Drawing.Point(15, 42);
			this.rdoFLV.Size = new System.Drawing.Size(200, 20);
			this.rdoFLV.Text = "FLV (kích thước file nhỏ)";
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(86, 170);
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.Text = "Đồng ý";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(167, 170);
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.Text = "Thôi";
			// 
			// ExportDlg
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(254, 205);
			this.Controls.Add(this.grpImage);
			this.Controls.Add(this.grpVideo);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExportDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Tùy chọn chuyển sang Violet";
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.GroupBox grpImage;
		private System.Windows.Forms.RadioButton rdoJPG;
		private System.Windows.Forms.RadioButton rdoPNG;
		private System.Windows.Forms.GroupBox grpVideo;
		private System.Windows.Forms.RadioButton rdoMP4;
		private System.Windows.Forms.RadioButton rdoFLV;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
	}
}
