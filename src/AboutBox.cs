using System;
using System.Windows.Forms;

namespace DrareNex
{
	public partial class AboutBox : Form
	{
		/// <summary>
		/// The add-in's name and version, and the newest version when one is known.
		/// </summary>
		public AboutBox(Version newestVersion)
		{
			InitializeComponent();
			Version current = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
			lblVersion.Text = "Phiên bản " + Utils.GetVersionLabel(current);
			if (newestVersion != null) lblVersion.Text += "\nĐã có phiên bản mới " + Utils.GetVersionLabel(newestVersion);
		}
	}
}
