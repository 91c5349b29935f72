using System;
using System.Windows.Forms;

namespace DrareNex
{
	public partial class ExportDlg : Form
	{
		public string imageExt = "jpg";
		public string videoExt = "mp4";

		public ExportDlg()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Fields are written only on OK, so Cancel keeps the defaults.
		/// </summary>
		private void btnOK_Click(object sender, EventArgs e)
		{
			this.imageExt = this.rdoPNG.Checked ? "png" : "jpg";
			this.videoExt = this.rdoFLV.Checked ? "flv" : "mp4";
		}
	}
}
