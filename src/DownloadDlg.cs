/*
 * Downloads one file behind a progress dialog. Load starts the asynchronous download, progress
 * events move the bar, and the completion handler sets DialogResult, which closes the modal
 * dialog. Cancel only asks the client to stop; completion then reports Cancel.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace DrareNex
{
	public partial class DownloadDlg : Form
	{
		string url, destFile;
		WebClient client = new WebClient();

		/// <summary>
		/// Downloads url to destFile while the dialog shows the progress; a session that isn't ""
		/// goes with the request as the portal's sid.
		/// </summary>
		public DownloadDlg(string url, string destFile, string session)
		{
			InitializeComponent();
			// With session "S", "f.zip?x=1" becomes "f.zip?x=1&sid=S" and "f.zip" becomes
			// "f.zip?sid=S".
			this.url = session == "" ? url : url + (url.IndexOf('?') == -1 ? "?" : "&") + "sid=" + session;
			this.destFile = destFile;
			client.DownloadProgressChanged += (s, e) => prgDownload.Value = e.ProgressPercentage;
			client.DownloadFileCompleted += Download_Completed;
		}

		private void DownloadDlg_Load(object sender, EventArgs e)
		{
			lblFile.Text = "Đang tải " + Path.GetFileName(url) + "...";
			client.DownloadFileAsync(new Uri(url), destFile);
		}

		private void Download_Completed(object sender, AsyncCompletedEventArgs e)
		{
			if (e.Error != null && !e.Cancelled) Utils.ShowError("Không tải được tập tin: " + e.Error.Message);
			// OK needs no error, no cancellation and the file present on disk.
			this.DialogResult = (e.Error == null && !e.Cancelled && File.Exists(destFile)) ? DialogResult.OK : DialogResult.Cancel;
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			client.CancelAsync();
		}
	}
}
