/*
 * Converts one media file with Violet's ffmpeg inside this dialog. FFMpegConvert reads ffmpeg's
 * stderr line by line and learns the total length from the Duration line. It turns each time=
 * position into a percentage and calls DoEvents between lines so the form keeps painting.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace DrareNex
{
	public partial class VideoConvertDlg : Form
	{
		public VideoConvertDlg()
		{
			InitializeComponent();
		}

		static double Seconds(Match m)
		{
			// Turns h:m:s groups into seconds, e.g. 00:01:30.50 gives 90.5. The seconds use the
			// invariant culture so the dot parses as a decimal point.
			return int.Parse(m.Groups[1].Value) * 3600 + int.Parse(m.Groups[2].Value) * 60 + double.Parse(m.Groups[3].Value, System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Converts source into dest with Violet's ffmpeg, showing the progress that ffmpeg
		/// prints; closes the dialog and tells whether dest was made.
		/// </summary>
		public bool FFMpegConvert(string source, string dest)
		{
			lblFile.Text = "Đang chuyển đổi " + Path.GetFileName(source) + "...";
			Process CmdProcess = new Process();
			CmdProcess.StartInfo.FileName = Utils.VioletPath + "\\Support\\ffmpeg.exe";
			CmdProcess.StartInfo.Arguments = "-y -i \"" + source + "\" -ar 44100 \"" + dest + "\"";
			CmdProcess.StartInfo.UseShellExecute = false;
			CmdProcess.StartInfo.CreateNoWindow = true;
			CmdProcess.StartInfo.RedirectStandardInput = true;
			CmdProcess.StartInfo.RedirectStandardError = true;
			CmdProcess.Start();
			double duration = 0;
			string line;
			while ((line = CmdProcess.StandardError.ReadLine()) != null)
			{
				Match m = Regex.Match(line, @"Duration: (\d+):(\d+):([\d.]+)");
				if (m.Success) duration = Seconds(m);
				m = Regex.Match(line, @"time=(\d+):(\d+):([\d.]+)");
				// Skipped until a duration is known and capped at 100: time=00:00:45 of 90 seconds
				// gives 50.
				if (m.Success && duration > 0) prgConvert.Value = (int)Math.Min(100, Seconds(m) * 100 / duration);
				Application.DoEvents();
			}
			CmdProcess.WaitForExit();
			this.Close();
			return File.Exists(dest);
		}
	}
}
