/*
 * Dialog for choosing FLV or MP4 plus autoplay and hidden-controls options; the caller may preset
 * format before showing it, then reads the public fields after OK.
 */
using System;
using System.Windows.Forms;

namespace DrareNex
{
    public partial class VideoFormat : Form
    {
        public string format;
        public bool autoPlay;
        public bool hideCtrl;

        public VideoFormat()
        {
            InitializeComponent();
        }

        private void VideoFormat_Load(object sender, EventArgs e)
        {
            // A preset ".flv" or ".mp4" locks the format radios; any other value leaves MP4
            // selected and editable.
            if (format == ".flv" || format == ".mp4")
            {
                if (format == ".flv")
                {
                    this.rdoFLV.Checked = true;
                }
                this.lblFormat.Enabled = this.rdoFLV.Enabled = this.rdoMP4.Enabled = false;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Fields are written only on OK, so Cancel leaves the caller's values unchanged.
            this.format = (this.rdoFLV.Checked) ? ".flv" : ".mp4";
            this.autoPlay = this.chkAutoplay.Checked;
            this.hideCtrl = this.chkHideCtrl.Checked;
        }
    }
}
