/*
 * Static helpers for the add-in: locating Violet's folder, calling the portal API, running
 * Violet's bundled programs, and small path and string conversions. Tool paths start from
 * VioletPath, which ReadVioletPath sets. RunPluginEditor leaves the tool's first output line in
 * processOutput for GetXmlOutput to parse.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;

namespace DrareNex
{
	// The add-in's helpers; CheckVioletApp, the FFMpeg calls, CopyDirectory, GetVioletPath and
	// processOutput are EmbedViolet's.
	class Utils : EmbedViolet
	{
		public static string VioletPath = "";

		// Violet's folder from its registered command; "" when Violet is missing.
		public static void ReadVioletPath()
		{
			try
			{
				string exePath = GetVioletPath();
				// Drops the first and last character of GetVioletPath's result before taking its
				// folder, e.g. a quoted C:\Violet\Violet.exe gives C:\Violet. Any exception, a
				// null result included, leaves VioletPath as "".
				VioletPath = Path.GetDirectoryName(exePath.Substring(1, exePath.Length - 2));
			}
			catch { VioletPath = ""; }
		}

		public static string ReadLicenseInfo()
		{
			RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Drarino\ViOLET");
			return key == null ? null : key.GetValue("Email") as string;
		}

		public static string RequestApi(string api, bool withSession)
		{
			string url = "http://api.portal.example/" + api;
			// Adds sid with ?, or with & when the API path already has a query.
			if (withSession) url += (url.IndexOf('?') == -1 ? "?" : "&") + "sid=" + VioletRibbon.usersession;
			try { return new WebClient { Encoding = Encoding.UTF8 }.DownloadString(url); }
			catch { return ""; }
		}

		public static string GetVersionLabel(Version version)
		{
			if (version == null) return "";
			return version.Major + "." + version.Minor + (version.Build > 0 ? "." + version.Build : "");
		}

		public static int ShellExecute(string file, string args)
		{
			try
			{
				Process process = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false });
				process.WaitForExit();
				return process.ExitCode;
			}
			catch { return -1; }
		}

		public static int RunPluginEditor(string plgName, string param, string packPath, string title)
		{
			Process CmdProcess = new Process();
			CmdProcess.StartInfo.FileName = VioletPath + "\\Lecture\\Plugin\\PluginEditor.exe";
			CmdProcess.StartInfo.Arguments = plgName + " \"" + param + "\" \"" + packPath + "\" \"" + title + "\"";
			CmdProcess.StartInfo.UseShellExecute = false;
			CmdProcess.StartInfo.RedirectStandardOutput = true;
			CmdProcess.StartInfo.StandardOutputEncoding = Encoding.UTF8;
			CmdProcess.Start();
			CmdProcess.WaitForExit();
			// Keeps only the first line of the editor's output, for GetXmlOutput.
			processOutput = CmdProcess.StandardOutput.ReadLine();
			return CmdProcess.ExitCode;
		}

		public static XmlElement GetXmlOutput()
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(processOutput);
			return doc.DocumentElement;
		}

		// The user's VirtualStore copy of a file in Violet's folder, where Windows keeps one.
		public static string GetRealFile(string path)
		{
			string full = Path.GetFullPath(path);
			// Drops the drive root and puts the rest under LocalApplicationData\VirtualStore, e.g.
			// C:\Program Files\Violet\a.swf maps to ...\VirtualStore\Program Files\Violet\a.swf.
			// The given path comes back when that copy is absent.
			string store = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VirtualStore", full.Substring(Path.GetPathRoot(full).Length));
			return File.Exists(store) ? store : path;
		}

		public static string GetSafeFileName(string name)
		{
			foreach (char c in "\\/:*?\"<>|") name = name.Replace(c, '_');
			return name;
		}

		public static string TruncParams(string movie)
		{
			int index = movie.IndexOf('?');
			// Splits at the first ?, which stays with the parameters: "m.swf?a=1" gives "m.swf"
			// here and "?a=1" from GetParams.
			return index == -1 ? movie : movie.Substring(0, index);
		}

		public static string GetParams(string movie)
		{
			int index = movie.IndexOf('?');
			return index == -1 ? "" : movie.Substring(index);
		}

		public static string GetLocalPath(string url, string basePath)
		{
			if (url.StartsWith("file:///")) return url.Substring(8);
			return Path.Combine(basePath, url);
		}

		public static void CopyFile(string src, string dest)
		{
			// Copying a file onto itself is skipped; full paths are compared ignoring case and
			// slash direction.
			if (string.Equals(Path.GetFullPath(src).Replace('\\', '/'), Path.GetFullPath(dest).Replace('\\', '/'), StringComparison.OrdinalIgnoreCase)) return;
			Directory.CreateDirectory(Path.GetDirectoryName(dest));
			File.Copy(src, dest, true);
		}

		public static void ShowError(string message)
		{
			MessageBox.Show(message, "Lỗi", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		// The root element of the portal's XML answer; null for no answer or an error answer.
		public static XmlReader ParseXmlResponse(string response)
		{
			XmlReader reader;
			try
			{
				reader = XmlReader.Create(new StringReader(response));
				// MoveToContent moves to the root element, so Name is its tag. An empty or
				// malformed answer throws here and is reported.
				reader.MoveToContent();
			}
			catch
			{
				ShowError("Yêu cầu gửi lên máy chủ không thành công");
				return null;
			}
			if (reader.Name != "error") return reader;
			ShowError(reader.GetAttribute("message"));
			return null;
		}

		public static void Run7Zip(string file, string args)
		{
			Run7Zip(file, args, false);
		}

		public static Process Run7Zip(string file, string args, bool redirect)
		{
			Process zip = new Process();
			zip.StartInfo.FileName = VioletPath + "\\Support\\7z.exe";
			zip.StartInfo.Arguments = args + " \"" + file + "\"";
			zip.StartInfo.UseShellExecute = false;
			zip.StartInfo.CreateNoWindow = true;
			zip.StartInfo.RedirectStandardOutput = redirect;
			zip.Start();
			// Without redirection it waits for 7-Zip to exit. With redirection it returns at once,
			// so the caller can read the output.
			if (!redirect) zip.WaitForExit();
			return zip;
		}

		// The presentation of an unpacked lecture folder.
		public static string FindPlayer(string folder)
		{
			// Searches every subfolder and matches the extension in any case. The first hit in
			// GetFiles' order wins, or null when there is none.
			return Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
				.FirstOrDefault(f => new[] { ".pptx", ".ppt", ".pps" }.Contains(Path.GetExtension(f).ToLower()));
		}
	}
}
