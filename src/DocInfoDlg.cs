/*
 * Shows a presentation's library details read-only. The constructor reads nine Violet tags once
 * and joins them into one label, one field per line. The author's name and address share a line.
 */
using System;
using System.Windows.Forms;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace DrareNex
{
	public partial class DocInfoDlg : Form
	{
		/// <summary>
		/// The presentation's library information, from its Violet... tags.
		/// </summary>
		public DocInfoDlg(PowerPoint.Presentation Pres)
		{
			InitializeComponent();
			lblInfo.Text = "Tiêu đề: " + Pres.Tags["VioletTitle"]
				+ "\nBài học: " + Pres.Tags["VioletLesson"]
				+ "\nMôn học: " + Pres.Tags["VioletSubject"]
				+ "\nNguồn: " + Pres.Tags["VioletSource"]
				+ "\nTác giả: " + Pres.Tags["VioletAuthorName"] + " - " + Pres.Tags["VioletAuthorAddress"]
				+ "\nNgày gửi: " + Pres.Tags["VioletDate"]
				+ "\nLượt xem: " + Pres.Tags["VioletHit"]
				+ "\nLượt thích: " + Pres.Tags["VioletLike"];
		}
	}
}
