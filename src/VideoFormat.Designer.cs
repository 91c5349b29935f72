namespace DrareNex
{
    partial class VideoFormat
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.rdoFLV = new System.Windows.Forms.RadioButton();
            this.rdoMP4 = new System.Windows.Forms.RadioButton();
            this.chkAutoplay = new System.Windows.Forms.CheckBox();
            this.chkHideCtrl = new System.Windows.Forms.CheckBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblFormat = new System.Windows.Forms.Label();
            this.lblOptions = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // rdoFLV
            // 
            this.rdoFLV.AutoSize = true;
            this.rdoFLV.Location = new System.Drawing.Point(35, 30);
            this.rdoFLV.Name = "rdoFLV";
            this.rdoFLV.Size = new System.Drawing.Size(171, 17);
            this.rdoFLV.TabIndex = 0;
            this.rdoFLV.Text = "Dạng FLV (kích thước file nhỏ)";
            this.rdoFLV.UseVisualStyleBackColor = true;
            // 
            // rdoMP4
            // 
            this.rdoMP4.AutoSize = true;
            this.rdoMP4.Checked = true;
            this.rdoMP4.Location = new System.Drawing.Point(35, 50);
            this.rdoMP4.Name = "rdoMP4";
            this.rdoMP4.Size = new System.Drawing.Size(181, 17);
            this.rdoMP4.TabIndex = 1;
            this.rdoMP4.TabStop = true;
            this.rdoMP4.Text = "Dạng MP4 (chất lượng phim cao)";
            this.rdoMP4.UseVisualStyleBackColor = true;
            // 
            // chkAutoplay
            // 
            this.chkAutoplay.AutoSize = true;
            this.chkAutoplay.Checked = true;
            this.chkAutoplay.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAutoplay.Location = new System.Drawing.Point(35, 100);
            this.chkAutoplay.Name = "chkAutoplay";
            this.chkAutoplay.Size = new System.Drawing.Size(156, 17);
            this.chkAutoplay.TabIndex = 2;
            this.chkAutoplay.Text = "Tự động chạy khi xuất hiện";
            this.chkAutoplay.UseVisualStyleBackColor = true;
            // 
            // chkHideCtrl
            // 
            this.chkHideCtrl.AutoSize = true;
            this.chkHideCtrl.Location = new System.Drawing.Point(35, 120);
            this.chkHideCtrl.Name = "chkHideCtrl";
            this.chkHideCtrl.Size = new System.Drawing.Size(147, 17);
            this.chkHideCtrl.TabIndex = 3;
            this.chkHideCtrl.Text = "Ẩn thanh điều khiển phim";
            this.chkHideCtrl.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(86, 160);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "Đồng ý";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(167, 160);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Thôi";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // lblFormat
            // 
            this.lblFormat.AutoSize = true;
            this.lblFormat.Location = new System.Drawing.Point(15, 10);
            this.lblFormat.Name = "lblFormat";
            this.lblFormat.Size = new System.Drawing.Size(140, 13);
            this.lblFormat.TabIndex = 6;
            this.lblFormat.Text = "Chọn định dạng lưu trữ phim";
            // 
            // lblOptions
            // 
            this.lblOptions.AutoSize = true;
            this.lblOptions.Location = new System.Drawing.Point(15, 80);
            this.lblOptions.Name = "lblOptions";
            this.lblOptions.Size = new System.Drawing.Size(97, 13);
            this.lblOptions.TabIndex = 7;
            this.lblOptions.Text = "Các lựa chọn khác";
            // 
            // VideoFormat
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(254, 195);
            this.Controls.Add(this.lblOptions);
            this.Controls.Add(this.lblFormat);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.chkHideCtrl);
            this.Controls.Add(this.chkAutoplay);
            this.Controls.Add(this.rdoMP4);
            this.Controls.Add(this.rdoFLV);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VideoFormat";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Tùy chọn khi chèn phim";
            this.Load += new System.EventHandler(this.VideoFormat_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.RadioButton rdoFLV;
        private System.Windows.Forms.RadioButton rdoMP4;
        private System.Windows.Forms.CheckBox chkAutoplay;
        private System.Windows.Forms.CheckBox chkHideCtrl;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblFormat;
        private System.Windows.Forms.Label lblOptions;
    }
}
