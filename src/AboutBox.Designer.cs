namespace DrareNex
{
	partial class AboutBox
	{
		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.lblProduct = new System.Windows.Forms.Label();
			this.lblVersion = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblProduct
			// 
			this.lblProduct.AutoSize = true;
			this.lblProduct.Location = new System.Drawing.Point(15, 15);
			this.lblProduct.Text = "Violet cho PowerPoint (DrareNex)";
			// 
			// lblVersion
			// 
			this.lblVersion.Location = new System.Drawing.Point(15, 40);
			this.lblVersion.Size = new System.Drawing.Size(250, 40);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(190, 90);
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.Text = "Đóng";
			// 
			// AboutBox
			// 
			this.AcceptButton = this.btnOK;
			this.ClientSize = new System.Drawing.Size(280, 125);
			this.Controls.Add(this.lblProduct);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutBox";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Giới thiệu";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Label lblProduct;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Button btnOK;
	}
}
