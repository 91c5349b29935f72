namespace DrareNex
{
	partial class DocInfoDlg
	{
		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.lblInfo = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblInfo
			// 
			this.lblInfo.Location = new System.Drawing.Point(15, 15);
			this.lblInfo.Size = new System.Drawing.Size(330, 140);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(270, 165);
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.Text = "Đóng";
			// 
			// DocInfoDlg
			// 
			this.AcceptButton = this.btnOK;
			this.ClientSize = new System.Drawing.Size(360, 200);
			this.Controls.Add(this.lblInfo);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DocInfoDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Thông tin bài giảng trên thư viện";
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.Button btnOK;
	}
}
