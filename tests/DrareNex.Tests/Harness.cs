using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Office.Core;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace DrareNex.Tests
{
	// The machine as the README lays it out: the Violet stand-in registered, the portal stand-in
	// on a free loopback port behind the proxy setting, and modal windows answered as a user would.
	static class Env
	{
		public static string Root, Violet, Data;
		public static ConcurrentQueue<string> Shown = new ConcurrentQueue<string>();
		public static Func<string, DialogResult> Answer = text => DialogResult.Yes;
		public static string Pick;  // the file that a file dialog is given
		static System.Threading.Timer answerer;

		static Env()
		{
			Root = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(Path.Combine(Root, "DrareNex.sln"))) Root = Path.GetDirectoryName(Root);
			string build = Path.Combine(Root, "build", "Violet");
			// Violet's folder as the add-in sees it, with a plugin editor that answers from answer.txt.
			Violet = Temp();
			Run("cp", "-r \"" + build + "/.\" \"" + Violet + "\"");
			string editor = Path.Combine(Violet, "Lecture", "Plugin", "PluginEditor.exe");
			File.WriteAllText(editor, "#!/bin/sh\necho \"$@\" >> \"" + Violet + "/editor.log\"\nexec mono \"" + build + "/Lecture/Plugin/PluginEditor.exe\" \"$@\" < \"" + Violet + "/answer.txt\"\n");
			File.WriteAllText(Path.Combine(Violet, "Support", "UniKey.exe"), "#!/bin/sh\ntouch \"" + Violet + "/unikey.ran\"\n");
			Run("chmod", "+x \"" + editor + "\" \"" + Violet + "/Support/UniKey.exe\"");
			Register();

			Data = Temp();
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			var server = Process.Start(new ProcessStartInfo("mono", "\"" + Root + "/build/Server/Server.exe\" " + port + " \"" + Data + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
			AppDomain.CurrentDomain.ProcessExit += (s, e) => server.Kill();
			server.StandardOutput.ReadLine();
			Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
			WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);

			answerer = new System.Threading.Timer(_ => AnswerForms(), null, 200, 200);
		}

		// Each test starts logged out, with message boxes answered Yes; earlier ribbons log out
		// when they are collected.
		public static void Reset()
		{
			GC.Collect();
			GC.WaitForPendingFinalizers();
			VioletRibbon.username = VioletRibbon.userid = VioletRibbon.usersession = "";
			Answer = text => DialogResult.Yes;
			Pick = null;
			TakeShown();
		}

		// Violet's registration as its setup writes it. Mono keeps the registry it has read, so a
		// test that changes it does so in this process.
		public static void Register(string folder = null)
		{
			Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(@"Software\Drarino\ViOLET\shell\Open\command").SetValue("", "\"" + (folder ?? Violet) + "\\ViOLET.exe\" %1");
			Utils.ReadVioletPath();
		}

		static void Run(string file, string args)
		{
			Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false }).WaitForExit();
		}

		public static string Temp()
		{
			string dir = Path.Combine(Path.GetTempPath(), "drarenex-test-" + Guid.NewGuid().ToString("N").Substring(0, 8));
			Directory.CreateDirectory(dir);
			return dir;
		}

		// The line that the plugin editor hands back next ("" is Cancel).
		public static void Editor(string answer)
		{
			File.WriteAllText(Path.Combine(Violet, "answer.txt"), answer + "\n");
		}

		public static string EditorLog { get { string f = Path.Combine(Violet, "editor.log"); return File.Exists(f) ? File.ReadAllText(f) : ""; } }

		// A message box gets Answer(its text), and its text is kept in Shown; a dialog its default
		// button, a file dialog with Pick as its file name.
		static void AnswerForms()
		{
			foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
			{
				if (!form.Modal || form.Tag as string == "answered") continue;
				form.Tag = "answered";
				FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
				Shown.Enqueue(text != null ? (string)text.GetValue(form) : form.Text);
				if (text != null) form.BeginInvoke((Action)(() => form.DialogResult = Answer((string)text.GetValue(form))));
				else if (form.AcceptButton != null) form.BeginInvoke((Action)(() =>
				{
					if (Pick != null) foreach (var name in form.Controls.OfType<ComboBox>().Where(c => c.DropDownStyle == ComboBoxStyle.DropDown)) name.Text = Pick;
					((Button)form.AcceptButton).PerformClick();
				}));
			}
		}

		public static string[] TakeShown()
		{
			var list = Shown.ToArray();
			string s;
			while (Shown.TryDequeue(out s)) { }
			return list;
		}

		// A saved presentation in a folder of its own, opened in a new PowerPoint.
		// PowerPoint's window, the owner of the add-in's dialogs.
		public static PowerPoint.Application App()
		{
			var app = new PowerPoint.Application();
			app.ActiveWindow.HWND = (int)new Form().Handle;
			return app;
		}

		public static PowerPoint.Presentation Open(string slides, PowerPoint.Application app = null, string name = "Lesson.pptx")
		{
			string file = Path.Combine(Temp(), name);
			File.WriteAllText(file, "<Presentation><Master Width=\"720\" Height=\"540\"/>" + slides + "</Presentation>");
			return (app ?? App()).Presentations.Open(file, MsoTriState.msoFalse, MsoTriState.msoFalse, MsoTriState.msoTrue);
		}

		// The add-in as PowerPoint loads it, on a new Application.
		public static VioletRibbon Ribbon(PowerPoint.Application app, RibbonUI ui = null)
		{
			var addin = new ThisAddIn(app);
			var ribbon = (VioletRibbon)addin.CreateRibbonExtensibilityObject();
			addin.ThisAddIn_Startup(null, EventArgs.Empty);
			ribbon.Ribbon_Load(ui ?? new RibbonUI());
			return ribbon;
		}

		public static bool Until(Func<bool> done, int seconds = 30)
		{
			for (var end = DateTime.Now.AddSeconds(seconds); !done() && DateTime.Now < end; System.Threading.Thread.Sleep(50)) Application.DoEvents();
			return done();
		}

		public static string Video(string name, int seconds = 1)
		{
			string file = Path.Combine(Temp(), name);
			Run("ffmpeg", "-loglevel quiet -f lavfi -i testsrc=duration=" + seconds + ":size=640x360:rate=10 -y \"" + file + "\"");
			return file;
		}

		public static string Picture(string file)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			using (var bmp = new System.Drawing.Bitmap(40, 30)) bmp.Save(file, System.Drawing.Imaging.ImageFormat.Png);
			return file;
		}
	}

	class RibbonUI : IRibbonUI
	{
		public ConcurrentQueue<string> Invalidated = new ConcurrentQueue<string>();
		public void InvalidateControl(string ControlID) { Invalidated.Enqueue(ControlID); }
	}

	class Control : IRibbonControl
	{
		public string Id { get; set; }
		public string Tag { get; set; }
		public Control(string id, string tag = "") { Id = id; Tag = tag; }
	}
}
