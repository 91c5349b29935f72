/*
 * Sends one file as a multipart/form-data POST behind a progress dialog. Callers fill parameters
 * before showing it; Load builds the whole body in memory and starts the asynchronous upload;
 * completion stores the reply and closes the form. response stays "" when the upload fails or is
 * cancelled.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace DrareNex
{
	public partial class UploadDlg : Form
	{
		public NameValueCollection parameters = new NameValueCollection();
		public string response = "";
		string url, file, fieldName;
		WebClient client = new WebClient();

		/// <summary>
		/// Posts file under fieldName with the parameters as multipart/form-data, shows the
		/// progress and closes itself at the end; response is the server's answer.
		/// </summary>
		public UploadDlg(string url, string file, string fieldName)
		{
			InitializeComponent();
			this.url = url;
			this.file = file;
			this.fieldName = fieldName;
			// Percent of bytes sent, e.g. 512 of 2048 gives 25; Math.Max keeps a zero total from
			// dividing by zero.
			client.UploadProgressChanged += (s, e) => prgUpload.Value = (int)(e.BytesSent * 100 / Math.Max(e.TotalBytesToSend, 1));
			client.UploadDataCompleted += Upload_Completed;
		}

		private void UploadDlg_Load(object sender, EventArgs e)
		{
			lblFile.Text = "Đang gửi " + Path.GetFileName(file) + "...";
			string boundary = "----DrareNex" + DateTime.Now.Ticks.ToString("x");
			MemoryStream body = new MemoryStream();
			foreach (string name in parameters.AllKeys)
				Write(body, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + name + "\"\r\n\r\n" + parameters[name] + "\r\n");
			// The file part names both its form field and the file; every part opens with -- and
			// the boundary.
			Write(body, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + fieldName + "\"; filename=\"" + Path.GetFileName(file) + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
			byte[] data = File.ReadAllBytes(file);
			body.Write(data, 0, data.Length);
			// The leading CRLF ends the file's bytes, and the boundary followed by two dashes
			// closes the body.
			Write(body, "\r\n--" + boundary + "--\r\n");
			client.Headers[HttpRequestHeader.ContentType] = "multipart/form-data; boundary=" + boundary;
			client.UploadDataAsync(new Uri(url), "POST", body.ToArray());
		}

		static void Write(Stream stream, string text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			stream.Write(bytes, 0, bytes.Length);
		}

		private void Upload_Completed(object sender, UploadDataCompletedEventArgs e)
		{
			if (e.Error == null && !e.Cancelled) response = Encoding.UTF8.GetString(e.Result);
			this.Close();
		}
	}
}
