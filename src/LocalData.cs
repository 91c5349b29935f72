/*
 * Inserts files into the active PowerPoint slide and keeps copies of them in a data folder beside
 * the presentation. The files are pictures, native media objects, Shockwave Flash controls and
 * player package folders. File dialogs, library pickers and downloads all hand a path and a type
 * string to InsertPicture, which routes it to the Flash, package, video-conversion or native
 * picture/media path. The Flash paths copy files under GetDataPath, then InsertShockwave adds a
 * control whose Movie and Base come from GetBaseDir. ViewCurrentSlide then briefly runs the slide
 * show, and a one-shot timer exits it through the shared static fields. The remaining methods
 * find, edit or delete a package control on the current slide, or rewrite every link on every
 * slide for a new or absolute location.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;

using System.Threading;
using System.Diagnostics;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using ShockwaveFlashObjects;
using System.Drawing;

using System.Runtime.CompilerServices;

namespace DrareNex
{
	internal class LocalData
	{
		/// <summary>
		/// One-shot timer created by ViewCurrentSlide; each call replaces it. Holding it in a
		/// static field keeps it reachable until it fires, because a System.Threading.Timer with no
		/// live reference can be collected before its callback runs.
		/// </summary>
		public static System.Threading.Timer viewTimer;
		/// <summary>
		/// Slide show view that the timer callback exits; it is overwritten by every
		/// ViewCurrentSlide call.
		/// </summary>
		public static Microsoft.Office.Interop.PowerPoint.SlideShowView currentView;

		//local file
		public static string GetDataDirName(string FileName)
		{
			// Example: "C:\Docs\My Lesson.pptx" gives the safe form of "My Lesson" plus "_data".
			// If that result begins with RemoteData.FilePrefix, the prefix is cut from the front,
			// so a downloaded copy and a local copy share one folder name.
			string name = Utils.GetSafeFileName(Path.GetFileNameWithoutExtension(FileName)) + "_data";
			if (name.StartsWith(RemoteData.FilePrefix))
				name = name.Substring(RemoteData.FilePrefix.Length);
			return name;
		}

		/// <summary>
		/// Absolute folder used for file copies. An unsaved presentation has an empty Path, so the
		/// temp folder is used instead; GetDirectoryName drops the temp path's trailing separator.
		/// </summary>
		public static string GetDataPath(Microsoft.Office.Interop.PowerPoint.Presentation Pres) {
			if (Pres.Path == "")
				return Path.GetDirectoryName(Path.GetTempPath());
			return Path.Combine(Pres.Path, GetDataDirName(Pres.Name));
		}

		public static string GetBaseDir(Microsoft.Office.Interop.PowerPoint.Presentation Pres) {
			if (Pres.Path == "")
				return "file:///" + Path.GetDirectoryName(Path.GetTempPath());
			return GetDataDirName(Pres.Name);
		}

		public static string GetObjectFile(ShockwaveFlash Violet, string basePath) {
			// Query parameters are removed from Movie before the path is resolved, so
			// "X\Player.swf?nobkgnd=true" resolves as "X\Player.swf" under basePath.
			return Utils.GetLocalPath(Utils.TruncParams(Violet.Movie), basePath);
		}

		private static void InsertShockwave(Microsoft.Office.Interop.PowerPoint.Application App, string movie_prop, string base_prop) {
			Microsoft.Office.Interop.PowerPoint.Master master = App.ActivePresentation.SlideMaster;
			SlideRange CurrentSlide = App.ActiveWindow.Selection.SlideRange;
			// Centers a 640×480 control using the master's size; on a 720×540 slide that gives
			// left 40 and top 30.
			Microsoft.Office.Interop.PowerPoint.Shape shape = CurrentSlide.Shapes.AddOLEObject(
				(master.Width - 640f)/2, (master.Height - 480f)/2, 640f, 480f,
				"ShockwaveFlash.ShockwaveFlash.10", "", Microsoft.Office.Core.MsoTriState.msoFalse,
				"", 0, "", Microsoft.Office.Core.MsoTriState.msoFalse);
			ShockwaveFlashObjects.ShockwaveFlash Violet = (ShockwaveFlashObjects.ShockwaveFlash)shape.OLEFormat.Object;
			Violet.Movie = movie_prop;
			Violet.Base = base_prop;
			Violet.ScaleMode = 2;
			Violet.WMode = "Transparent";
			// Runs the slide show on the slide that received the control so the control is shown
			// once in show mode.
			ViewCurrentSlide(App.ActivePresentation, CurrentSlide);
		}

		private static void InsertVioletPackage(Microsoft.Office.Interop.PowerPoint.Application App, string BaseDir) {
			// BaseDir is resolved against the presentation folder to find Scenario.xvl. When the
			// file exists, its text is URL-escaped and appended as an xvlcontent parameter after
			// "Player.swf?nobkgnd=true"; when it does not, only nobkgnd is passed.
			string xvlFile = Utils.GetLocalPath(BaseDir, App.ActivePresentation.Path) + "\\Scenario.xvl";
			string xvlContent = File.Exists(xvlFile) ?
				"&xvlcontent=" + Uri.EscapeDataString(File.ReadAllText(xvlFile)) : "";
			InsertShockwave(App, BaseDir + "\\Player.swf?nobkgnd=true" + xvlContent, BaseDir);
		}

		private static void ViewCurrentSlide(Microsoft.Office.Interop.PowerPoint.Presentation present, Microsoft.Office.Interop.PowerPoint.SlideRange CurrentSlide)
		{
			// Run starts the show, and GotoSlide jumps to the slide with its reset flag set. The
			// timer then fires once after 1000 ms, since a period of 0 means no repeat, and calls
			// Exit on a thread-pool thread.
			present.SlideShowSettings.Run();
			currentView = present.SlideShowWindow.View;
			currentView.GotoSlide(CurrentSlide.SlideIndex, Microsoft.Office.Core.MsoTriState.msoTrue);

			viewTimer = new System.Threading.Timer(
				delegate(Object t) {
					currentView.Exit();
				}, null, 1000, 0);
		}

		public static void InsertViolet(Microsoft.Office.Interop.PowerPoint.Application App)
		{
			OpenFileDialog openFileDialog1 = new OpenFileDialog();
			openFileDialog1.Filter = "Violet files (*.xvl; *.xvd)|*.xvl;*.xvd|Violet Packages (*.swf)|*.swf|All files (*.*)|*.*";
			openFileDialog1.Title = "Open Violet";
			openFileDialog1.RestoreDirectory = true;
			if (openFileDialog1.ShowDialog() != DialogResult.OK)
				return;

			// The type is always "xvl", whatever file was picked. A chosen .swf therefore still
			// goes to InsertVioletFile, which copies that file's whole folder.
			InsertPicture(App, openFileDialog1.FileName, "", "xvl", "");
		}

		public static void InsertVioletFile(Microsoft.Office.Interop.PowerPoint.Application App, string violetFilePath)
		{
			string BaseDir = GetBaseDir(App.ActivePresentation);
			string DataPath = GetDataPath(App.ActivePresentation);
			if (!Directory.Exists(DataPath))
				Directory.CreateDirectory(DataPath);

			//init package dir
			int index = violetFilePath.LastIndexOf("\\");
			// Despite its name, folderName holds the file name after the last backslash, and
			// folderPath is its directory.
			string folderPath = violetFilePath.Substring(0, index);
			string folderName = violetFilePath.Substring(index + 1);
			bool folderIsPackage = !folderName.EndsWith(".swf", StringComparison.OrdinalIgnoreCase);
			// Example: "D:\L\Lesson.xvl" becomes "Package - Lesson" (four characters are removed
			// for the extension and dot). "D:\Pkgs\Quiz\Player.swf" becomes "Quiz", the name of
			// its parent folder.
			string packageName = folderIsPackage ? "Package - " + folderName.Remove(folderName.Length - 4) : folderPath.Substring(folderPath.LastIndexOf("\\") + 1);

			string packagePath = DataPath + "\\" + packageName;
			// Answering No stops the method before anything is packed or copied; answering Yes
			// overwrites into the existing folder.
			if (Directory.Exists(packagePath))
			{
				DialogResult result = MessageBox.Show(packageName + " đã được nhúng. Có ghi đè lên không?", "Xác nhận", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if (result == DialogResult.No)
					return;
			}

			//copy package
			if (folderIsPackage)
			{
				Process process = new Process();
				process.StartInfo.FileName = Utils.VioletPath + "\\ViOLET.exe";
				// Both paths are quoted so spaces survive. WaitForExit blocks until packing ends,
				// so the package files exist before the control points at them.
				process.StartInfo.Arguments = "/pack html \"" + packagePath + "\" \"" + violetFilePath + "\"";
				process.Start();
				process.WaitForExit();
			}
			else
			{
				// For a .swf the whole containing folder is copied, so the player's neighbouring
				// files come along.
				Utils.CopyDirectory(folderPath, packagePath);
			}

			// The control gets the relative base plus the package name, not the absolute
			// packagePath.
			packageName = BaseDir + "\\" + packageName;
			InsertVioletPackage(App, packageName);
		}

		public static void InsertFlash(Microsoft.Office.Interop.PowerPoint.Application App)
		{
			OpenFileDialog openFileDialog1 = new OpenFileDialog();
            openFileDialog1.Filter = "Flash Movie (*.swf)|*.swf|All files (*.*)|*.*";
            openFileDialog1.Title = "Open Flash Movie";
            openFileDialog1.RestoreDirectory = true;
            if (openFileDialog1.ShowDialog() != DialogResult.OK)
                return;

			// The type is always "swf", so any picked file takes the Flash route.
			InsertPicture(App, openFileDialog1.FileName, "", "swf", "");
		}

		private static void InsertFlashFile(Microsoft.Office.Interop.PowerPoint.Application App, string swfFilePath, string vars)
		{
			string BaseDir = GetBaseDir(App.ActivePresentation);
			string DataPath = GetDataPath(App.ActivePresentation);
			if (!Directory.Exists(DataPath))
				Directory.CreateDirectory(DataPath);

			//init swffile
			string swfFileName = Path.GetFileName(swfFilePath);
			string swfPath = DataPath + "\\" + swfFileName;
			// The prompt appears only if a file with the same name is already in the data folder;
			// No aborts before the copy.
			if (File.Exists(swfPath))
			{
				DialogResult result = MessageBox.Show(swfFileName + " đã tồn tại trong thư mục làm việc. Có ghi đè lên không?", "Xác nhận", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if (result == DialogResult.No)
					return;
			}

			File.Copy(swfFilePath, swfPath, true);
			// vars is appended to the movie path verbatim; from InsertLibrary it can be
			// "?_startFrame=12".
			InsertShockwave(App, BaseDir + "\\" + swfFileName + vars, BaseDir);
		}

		/// <summary>
		/// Builds the scenario for a single video. XmlTextWriter writes only the declaration and
		/// the LECTURE_INFO root, and the file is closed so XmlDocument can reload it. The tree
		/// LECTURE_INFO &gt; SECTION_INFO &gt; ITEM_INFO &gt; MEDIA is then added and saved over
		/// the same file.
		/// </summary>
		private static void WriteVideoXVL(string xvlFile, string flvFile, string srcFile, bool autoPlay, bool hideCtrl)
		{
			XmlDocument doc = new XmlDocument();
			XmlTextWriter writer = new XmlTextWriter(xvlFile, Encoding.UTF8);
			writer.WriteStartDocument();
			writer.WriteStartElement("LECTURE_INFO");
			writer.Close();

			//write info
			doc.Load(xvlFile);
			XmlElement root = doc.DocumentElement;
			root.SetAttribute("Title", "");
			root.SetAttribute("Layout", "");
			root.SetAttribute("Version", "1.8");
			root.SetAttribute("Info", "");
			root.SetAttribute("Check", "13");
			XmlElement section = doc.CreateElement("SECTION_INFO");
			section.SetAttribute("label", "Chủ đề 1");
			root.AppendChild(section);
			XmlElement item = doc.CreateElement("ITEM_INFO");
			item.SetAttribute("label", "Mục 1");
			item.SetAttribute("title", "");
			section.AppendChild(item);

			//get info of source file
			int width = 0, height = 0;
			float time = Utils.FFMpegGetVideoTime(srcFile);
			Utils.FFMpegGetVideoSize(srcFile, ref width, ref height);

			int w, h;
			// Fits the video into a 666×447 box using cross-multiplication instead of ratio
			// division. 1280×720: 572160 ≥ 479520, so w = 666 and h = 666·720/1280 = 374. 640×480:
			// 286080 < 319680, so h = 447 and w = 596. A zero size falls back to 596×447.
			if (width == 0 || height == 0) {
				w = 596;
				h = 447;
			}
			else if (width * 447 >= height * 666) {
				w = 666;
				h = w * height / width;
			} else {
				h = 447;
				w = h * width / height;
			}

			XmlElement media = doc.CreateElement("MEDIA");
			media.SetAttribute("top", "0");
			media.SetAttribute("left", "33");
			media.SetAttribute("width", w.ToString());
			media.SetAttribute("height", h.ToString());
			if (autoPlay) media.SetAttribute("autoPlay", "true");
			if (hideCtrl) media.SetAttribute("hideControl", "true");
			// Invariant culture keeps '.' as the decimal separator whatever the machine locale.
			media.SetAttribute("time", time.ToString(System.Globalization.CultureInfo.InvariantCulture));
			// The URL is relative to the package folder, where the converted file sits under Data.
			media.SetAttribute("url", flvFile);
			item.AppendChild(media);
			doc.Save(xvlFile);
		}

		public static void InsertMovie(Microsoft.Office.Interop.PowerPoint.Application App)
		{
			OpenFileDialog openFileDialog1 = new OpenFileDialog();
            openFileDialog1.Filter = "Video Files (*.flv; *.mp4; *.mpg; *.avi; *.mov; *.wmv; *.dat; *.3gp)|*.flv;*.mp3;*.mp4;*.mpg;*.mpeg;*.avi;*.mov;*.wmv;*.asf;*.dat;*.3gp;|All files (*.*)|*.*";
			openFileDialog1.Title = "Open Video";
            openFileDialog1.RestoreDirectory = true;
			if (openFileDialog1.ShowDialog() != DialogResult.OK)
				return;

			// The lower-cased extension without its dot becomes the type. flv, mov, dat and 3gp go
			// through package conversion; mp4, mp3, mpg, mpeg, avi, wmv and asf become native
			// media objects.
			InsertPicture(App, openFileDialog1.FileName, "", Path.GetExtension(openFileDialog1.FileName).TrimStart('.').ToLower(), "");
		}

		private static void InsertMovieFile(Microsoft.Office.Interop.PowerPoint.Application App, string videoFilePath)
		{
			//show confirm dialog
			IWin32Window window = new WindowWrapper((IntPtr)App.ActiveWindow.HWND);
			// format keeps the dot, e.g. ".mov". The dialog receives it, and after OK its format
			// field is read back as the output extension, along with autoPlay and hideCtrl.
			string format = Path.GetExtension(videoFilePath).ToLower();
			string filename = Path.GetFileNameWithoutExtension(videoFilePath);
			VideoFormat dlgFormat = new VideoFormat();
			dlgFormat.format = format;
			if (dlgFormat.ShowDialog(window) != DialogResult.OK)
				return;

			//create package dir
			string packageName = "\\Package - " + Utils.GetSafeFileName(filename);
			string BaseDir = GetBaseDir(App.ActivePresentation) + packageName;
			string PackagePath = GetDataPath(App.ActivePresentation) + packageName;
			string DataPath = PackagePath + "\\Data";

			//convert video
			string videoExt = dlgFormat.format;
			string flvFilePath = DataPath + "\\" + filename + videoExt;
			if (!Directory.Exists(PackagePath))
				Directory.CreateDirectory(PackagePath);
			if (!Directory.Exists(DataPath))
				Directory.CreateDirectory(DataPath);
			// .flv and .mp4 sources are copied; other formats go through the conversion dialog,
			// and a false result returns without inserting anything.
			if (format == ".flv" || format == ".mp4")
			{
				File.Copy(videoFilePath, flvFilePath, true);
			}
			else
			{
				VideoConvertDlg ConvertDlg = new VideoConvertDlg();
				ConvertDlg.Show(window);
				bool result = ConvertDlg.FFMpegConvert(videoFilePath, flvFilePath);
				if (!result) return;
			}

			//write video xvl file
			File.Copy(Utils.VioletPath + "\\Frame\\Player.swf", PackagePath + "\\Player.swf", true);
			WriteVideoXVL(PackagePath + "\\Scenario.xvl", "Data\\" + filename + videoExt, videoFilePath, dlgFormat.autoPlay, dlgFormat.hideCtrl);

			InsertVioletPackage(App, BaseDir);
		}

		/// <summary>
		/// Dispatches on the type string. vars is used only for swf and linkname only in the
		/// native-media branch; any unrecognized type is loaded as a bitmap picture.
		/// </summary>
		public static void InsertPicture(Microsoft.Office.Interop.PowerPoint.Application App, string filename, string vars, string type, string linkname)
		{
			if (type == "swf") {
				InsertFlashFile(App, filename, vars);
			} else if (type == "flv" || type == "mov" || type == "dat" || type == "3gp") {
				InsertMovieFile(App, filename);
			}
			else if (type == "xvl" || type == "xvd")
			{
				InsertVioletFile(App, filename);
			}
			else if (type == "mp4" || type == "mp3" || type == "mpg" || type == "mpeg" || type == "avi" || type == "wmv" || type == "asf")
			{
				// Callers that download to a temp file pass the real file name as linkname and
				// delete the temp file afterwards. The temp file is therefore copied into the data
				// folder under that name first, so the media object points at a file that stays.
				string linkFileName = linkname != "" ? Path.GetFileName(linkname) : "";
				if (linkFileName != "")
				{
					Directory.CreateDirectory(GetDataPath(App.ActivePresentation));
					string newFile = GetDataPath(App.ActivePresentation) + "\\" + linkFileName;
					File.Copy(filename, newFile, true);
					filename = newFile;
				}

				SlideRange CurrentSlide = App.ActiveWindow.Selection.SlideRange;
				Master master = App.ActivePresentation.SlideMaster;
				// 400×300 remains only if the size probe leaves the values unchanged.
				int width = 400, height = 300;
				Utils.FFMpegGetVideoSize(filename, ref width, ref height);

				// Pads to at least 4:3 with integer division, then scales down to fit the master
				// without ever enlarging. Example: 1280×720 gives w = max(960, 1280) = 1280 and h
				// = max(960, 720) = 960; on a 720×540 slide r = 0.5625, giving 720×540.
				float w = Math.Max(height / 3 * 4, width);
				float h = Math.Max(width / 4 * 3, height);
				float r = Math.Min(1f, Math.Min(master.Width / w, master.Height / h));
				try
				{
					Microsoft.Office.Interop.PowerPoint.Shape shape = CurrentSlide.Shapes.AddMediaObject(filename, 0f, 0f, w * r, h * r);
					// Centers using the size the inserted shape actually has.
					shape.Left = (master.Width - shape.Width) / 2;
					shape.Top = (master.Height - shape.Height) / 2;

					if (MessageBox.Show("Bạn có muốn video này tự động chạy ngay khi mở slide, mà không cần phải click chuột?",
							"Thiết lập", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
					{
						// On Yes, the shape is animated to start automatically with no delay after
						// the slide opens.
						shape.AnimationSettings.Animate = MsoTriState.msoTrue;
						shape.AnimationSettings.AdvanceMode = PpAdvanceMode.ppAdvanceOnTime;
						shape.AnimationSettings.AdvanceTime = 0f;
					}
				}
				catch (Exception e)
				{
					// Any exception from inserting or configuring the media is only shown in a
					// message box and is not rethrown.
					MessageBox.Show("Lỗi chèn phim trên Office 2013: " + e.Message);
				}
			}
			else
			{
				SlideRange CurrentSlide = App.ActiveWindow.Selection.SlideRange;
				Master master = App.ActivePresentation.SlideMaster;
				System.Drawing.Image image = new Bitmap(filename);
				// Scales down only; a 1440×1080 image on a 720×540 master gives r = 0.5, so it is
				// inserted at 720×540 and centered. The picture is embedded, not linked, and the
				// Bitmap is opened only to read its size.
				float r = Math.Min(1f, Math.Min(master.Width / image.Width, master.Height / image.Height));
				int w = (int)(r * image.Width);
				int h = (int)(r * image.Height);
				CurrentSlide.Shapes.AddPicture(filename,
					MsoTriState.msoFalse, MsoTriState.msoTrue,
					(master.Width - w) / 2, (master.Height - h) / 2, w, h);
				image.Dispose();
			}
		}

		public static Microsoft.Office.Interop.Word.InlineShape CreatePicture(string fileName, Microsoft.Office.Interop.Word.Document doc, Microsoft.Office.Interop.Word.Range range, bool linkToFile)
		{
			// The Word interop method takes ref object parameters, so the flags are boxed. Saving
			// with the document is the opposite of linking.
			object link = linkToFile, save = !linkToFile, at = range;
			return doc.InlineShapes.AddPicture(fileName, ref link, ref save, ref at);
		}

		public static void InsertLibrary(Microsoft.Office.Interop.PowerPoint.Application App)
		{
			// A result of 1 means a selection was made, and Utils.processOutput holds it.
			int result = Utils.RunPluginEditor("Library",
				"libName=MATERIAL_LIB&remember=1", "", "Thư viện tư liệu dạy học");
			if (result == 1)
			{
				string filename = Utils.processOutput;
				string extra = "";
				// An optional "|frame" suffix becomes a start-frame parameter: "lib\clip.swf|12"
				// gives filename "lib\clip.swf" and extra "?_startFrame=12".
				int index = filename.IndexOf("|");
				if (index != -1) {
					extra = "?_startFrame=" + filename.Substring(index + 1);
					filename = filename.Remove(index);
				}

				// The type is the text after the last dot; a string with no dot is used whole,
				// lower-cased.
				string type = filename.Substring(filename.LastIndexOf('.') + 1).ToLower();
				if (filename.StartsWith("http://"))
				{
					string _filename = filename.Substring(filename.LastIndexOf('/') + 1);
					// The download goes to a random temp name that keeps the original extension,
					// so InsertPicture can still dispatch on type. The temp file is deleted
					// whether the download is cancelled or the insert completes.
					string temp = Path.GetTempPath() + Path.GetRandomFileName() + "." + type;
					DownloadDlg form = new DownloadDlg(filename, temp, "");
					if (form.ShowDialog() != DialogResult.OK)
					{
						File.Delete(temp);
						return;
					}
					InsertPicture(App, temp, extra, type, _filename);
					File.Delete(temp);
				}
				else
				{
					InsertPicture(App, filename, extra, type, "");
				}
			}
		}

		//lesson
		public static void InsertRemotePicture(string url, Microsoft.Office.Interop.PowerPoint.Application App)
		{
			// Captures everything after "&filename=\" to the end of the URL, as long as it
			// contains a dot. For example, "…&filename=\clip.mp4" gives "clip.mp4"; without a
			// match the temp file name is kept.
			Match m = Regex.Match(url, "&filename=\\\\(.+\\..+)");
			string _filename = m.Success ? m.Groups[1].Value : "";

			string type = url.Substring(url.LastIndexOf('.') + 1).ToLower();
			string temp = Path.GetTempPath() + Path.GetRandomFileName() + "." + type;
			DownloadDlg form = new DownloadDlg(url, temp, "");
			if (form.ShowDialog() != DialogResult.OK)
			{
				File.Delete(temp);
				return;
			}

			InsertPicture(App, temp, "", type, _filename);
			File.Delete(temp);
		}

		public static void InsertTheme(Microsoft.Office.Interop.PowerPoint.Application App)
		{
			// The editor returns a resource id, which is appended to the download endpoint; the
			// user session is sent with the request.
			int result = Utils.RunPluginEditor("Library", "libName=TEMPLATE_PPT_LIB&returnId=true", "", "Thư viện mẫu giao diện");
			if (result == 1)
			{
				string url = "http://api.lessonportal.example/resource/download/" + Utils.processOutput;
				string temp = Path.GetTempPath() + Path.GetRandomFileName() + ".thmx";
				DownloadDlg form = new DownloadDlg(url, temp, DrareNex.VioletRibbon.usersession);
				if (form.ShowDialog() != DialogResult.OK)
				{
					File.Delete(temp);
					return;
				}

				// The downloaded .thmx is applied to the active presentation and then removed from
				// temp.
				App.ActivePresentation.ApplyTheme(temp);
				File.Delete(temp);
			}
		}

		public static void ServiceSearch(string Service, string cookieVars, Microsoft.Office.Interop.PowerPoint.Application App)
		{
			// The service name selects the editor, and its output is a download URL handed to
			// InsertRemotePicture.
			int result = Utils.RunPluginEditor(Service,
				"cookieName=Search&cookieVars=" + cookieVars, "", "Tìm kiếm tư liệu " + Service);
			if (result == 1)
			{
				InsertRemotePicture(Utils.processOutput, App);
			}
		}

		public static void InsertSpace(Microsoft.Office.Interop.PowerPoint.Application App)
		{
			int result = Utils.RunPluginEditor("Space",
				"filter=swf;jpg;flv;mp4&uploadType=media" +
				"&checkExisted=1&returnLink=1", "", "Kho tư liệu cá nhân");
			if (result == 1)
			{
				InsertRemotePicture(Utils.processOutput, App);
			}
		}

		//VIOLET
		public static void InsertVioletTool(Microsoft.Office.Interop.PowerPoint.Application App, string plgName)
		{
			Microsoft.Office.Interop.PowerPoint.Presentation Pres = App.ActivePresentation;
			// Picks the first unused numbered folder, such as "Violet Package 1", then 2, and so
			// on. The existence check runs on the absolute path, and the relative base gets the
			// same number.
			string dirPath = GetDataPath(Pres) + "\\Violet Package ";
			string BaseDir = GetBaseDir(Pres) + "\\Violet Package ";

			int i = 1;
			while (Directory.Exists(dirPath + i)) ++i;
			BaseDir += i;
			dirPath += i;

			// The editor receives the absolute folder to write into; only a result of 1 inserts a
			// control for it.
			int result = Utils.RunPluginEditor("Plugin", "action=" + plgName, dirPath, "Thêm mới các công cụ Violet");
			if (result == 1)
				InsertVioletPackage(App, BaseDir);
		}

		public static void EditVioletTool(Microsoft.Office.Interop.PowerPoint.Application App)
		{
			SlideRange CurrentSlide = App.ActiveWindow.Selection.SlideRange;
			// Only the first Flash control on the slide whose movie resolves to a file named
			// Player.swf is handled; the method returns after it. If none is found, an error is
			// shown.
			for (int i = 1; i <= CurrentSlide.Shapes.Count; i++)
			{
				Microsoft.Office.Interop.PowerPoint.Shape shape = CurrentSlide.Shapes[i];
				if (shape.Type == Microsoft.Office.Core.MsoShapeType.msoOLEControlObject &&
					shape.OLEFormat.ProgID.StartsWith("ShockwaveFlash")) {
					ShockwaveFlash Violet = (ShockwaveFlash)shape.OLEFormat.Object;
					string objFile = GetObjectFile(Violet, App.ActivePresentation.Path);
					if (Path.GetFileName(objFile) == "Player.swf") {
						string dirPath = Path.GetDirectoryName(objFile);
						int result = Utils.RunPluginEditor("Plugin", "action=Change", dirPath, "Chỉnh sửa các công cụ");
						if (result == 1)
						{
							string xvlFile = Path.Combine(dirPath, "Scenario.xvl");
							string xvlContent = File.Exists(xvlFile) ?
								"&xvlcontent=" + Uri.EscapeDataString(File.ReadAllText(xvlFile)) : "";

							// The movie is reloaded into layer 0, then Movie is rebuilt from Base
							// with the freshly read scenario so the control shows the edited
							// content.
							Violet.LoadMovie(0, objFile);
							Violet.Movie = Violet.Base + "\\Player.swf?nobkgnd=true" + xvlContent;
							ViewCurrentSlide(App.ActivePresentation, CurrentSlide);
						}

						return;
					}
				}
			}

			Utils.ShowError("Không có đối tượng công cụ Violet nào trong trang Slide hiện tại");
		}

		public static void DeleteVioletTool(Microsoft.Office.Interop.PowerPoint.Application App)
		{
			SlideRange CurrentSlide = App.ActiveWindow.Selection.SlideRange;
			for (int i = 1; i <= CurrentSlide.Shapes.Count; i++)
			{
				Microsoft.Office.Interop.PowerPoint.Shape shape = CurrentSlide.Shapes[i];
				if (shape.Type == Microsoft.Office.Core.MsoShapeType.msoOLEControlObject &&
					shape.OLEFormat.ProgID.StartsWith("ShockwaveFlash")) {
					ShockwaveFlash Violet = (ShockwaveFlash)shape.OLEFormat.Object;
					string objFile = GetObjectFile(Violet, App.ActivePresentation.Path);
					// After confirmation, the package folder is deleted recursively along with the
					// shape; answering No leaves both.
					if (Path.GetFileName(objFile) == "Player.swf") {
						DialogResult result = MessageBox.Show("Chức năng này không thể Undo. Quý vị có chắc chắn muốn xóa?",
							"Xóa", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
						if (result == DialogResult.No) return;

						Directory.Delete(Path.GetDirectoryName(objFile), true);
						shape.Delete();
						return;
					}
				}
			}

			Utils.ShowError("Không có đối tượng công cụ Violet nào trong trang Slide hiện tại");
		}

		public static void ConvertToViolet(Microsoft.Office.Interop.PowerPoint.Application App, int saveType, string version, bool createZip)
		{
			//show confirm dialog
			IWin32Window window = new WindowWrapper((IntPtr)App.ActiveWindow.HWND);

			XmlDocument doc = new XmlDocument();
			doc.Load(Utils.GetRealFile(Utils.VioletPath + "\\Lecture\\Plugins.xml"));
			// The node the save progress uses is taken by position: the second child of the root's
			// last child.
			SaveProgress.usingFileNode = (XmlElement)doc.DocumentElement.LastChild.ChildNodes[1];

			Microsoft.Office.Interop.PowerPoint.Presentation currentPrs = App.ActivePresentation;
			string fileName = currentPrs.FullName;
			// Strips .ppt or .pptx without regard to case. The suggested name always ends in .xvl,
			// even though the SCORM filter offers .zip.
			if (fileName.EndsWith(".ppt", StringComparison.OrdinalIgnoreCase))
				fileName = fileName.Remove(fileName.Length - 4);
			if (fileName.EndsWith(".pptx", StringComparison.OrdinalIgnoreCase))
				fileName = fileName.Remove(fileName.Length - 5);

			SaveFileDialog saveFileDialog1 = new SaveFileDialog();
			saveFileDialog1.FileName = fileName + ".xvl";
			saveFileDialog1.Filter = (saveType == 0 ? "Violet files (*.xvl)|*.xvl" : "Scorm Package (*.zip)|*.zip") + "|All files (*.*)|*.*";
			saveFileDialog1.Title = saveType == 0 ? "Save as Violet" : "Export to SCORM";
			saveFileDialog1.RestoreDirectory = true;
			if (saveFileDialog1.ShowDialog() != DialogResult.OK)
				return;

			ExportDlg form = new ExportDlg();
			if (form.ShowDialog(window) != DialogResult.OK)
				return;

			SaveProgress progress = new SaveProgress();
			progress.imageExt = form.imageExt;
			progress.videoExt = form.videoExt;
			// saveType 1 is the SCORM export, which turns on automatic packing with the given
			// version; saveType 0 saves an .xvl.
			if (saveType == 1) {
				progress.m_bAutoPack = true;
				progress.m_strVersion = version;
			}
			progress.Show(window);
			// The progress form is shown modelessly, and SaveToXVL runs on this thread before the
			// form is closed.
			progress.SaveToXVL(currentPrs, saveFileDialog1.FileName, createZip);
			progress.Close();
		}

		//clean
		public static void ChangeVioletBase(Microsoft.Office.Interop.PowerPoint.Presentation Pres, string prevPath, string newFullName)
		{
			// Example: newFullName "D:\New\Talk.pptx" gives dirPath "D:\New" and dirName
			// "Talk_data"; links are rewritten as relative paths under Talk_data.
			string dirPath = Path.GetDirectoryName(newFullName);
			string dirName = GetDataDirName(newFullName);
			string tempPath = Path.GetTempPath();
            for (int s = 1; s <= Pres.Slides.Count; s++)
            {
                for (int i = 1; i <= Pres.Slides[s].Shapes.Count; i++)
                {
                    Microsoft.Office.Interop.PowerPoint.Shape sh = Pres.Slides[s].Shapes[i];
					if (sh.Type == Microsoft.Office.Core.MsoShapeType.msoMedia)
					{
						if (sh.MediaType == Microsoft.Office.Interop.PowerPoint.PpMediaType.ppMediaTypeMovie ||
							sh.MediaType == Microsoft.Office.Interop.PowerPoint.PpMediaType.ppMediaTypeSound)
						{
							string sourceFile = sh.LinkFormat.SourceFullName;
							// A source without a drive prefix (":\" in its second and third
							// characters) is treated as relative to prevPath before being checked
							// for existence.
							if (sourceFile.Substring(1, 2) != ":\\")
								sourceFile = Path.Combine(prevPath, sourceFile);

							if (File.Exists(sourceFile))
							{
								string destFile = dirName + "\\" + Path.GetFileName(sourceFile);
								Utils.CopyFile(sourceFile, Path.Combine(dirPath, destFile));

								// The link is reset, and the presentation marked unsaved, only
								// when its text actually changes.
								if (sh.LinkFormat.SourceFullName != destFile)
								{
									sh.LinkFormat.SourceFullName = destFile;
									Pres.Saved = Microsoft.Office.Core.MsoTriState.msoFalse;
								}
							}
						}
					}

                    if (sh.Type == Microsoft.Office.Core.MsoShapeType.msoOLEControlObject &&
                        sh.OLEFormat.ProgID.StartsWith("ShockwaveFlash"))
                    {
                        ShockwaveFlash Violet = (ShockwaveFlash)sh.OLEFormat.Object;
						string objFile = GetObjectFile(Violet, prevPath);
						string srcDir = Path.GetDirectoryName(objFile);

						// A Player.swf with a Scenario.xvl beside it is a package, so its whole
						// folder is copied. Any other Flash movie is copied as a single file and
						// gets the data folder as its Base.
						if (objFile.EndsWith("\\Player.swf", StringComparison.OrdinalIgnoreCase) &&
							File.Exists(Path.Combine(srcDir, "Scenario.xvl")))
						{
							string destDir = dirName + "\\" + Path.GetFileName(srcDir);
							Utils.CopyDirectory(srcDir, Path.Combine(dirPath, destDir));
							if (Violet.Base != destDir)
							{
								// Only the path part of Movie is rebuilt; the original query
								// parameters are kept.
								Violet.Movie = destDir + "\\Player.swf" + Utils.GetParams(Violet.Movie);
								Violet.Base = destDir;
							}
							// Files that sat under the temp folder, where an unsaved presentation
							// keeps its data, are removed once copied.
							if (srcDir.StartsWith(tempPath))
								Directory.Delete(srcDir, true);
						} else {
							string destFile = dirName + "\\" + Path.GetFileName(objFile);
							Utils.CopyFile(objFile, Path.Combine(dirPath, destFile));

							if (Violet.Movie != destFile) {
								Violet.Movie = destFile + Utils.GetParams(Violet.Movie);
								Violet.Base = dirName;
							}

							if (objFile.StartsWith(tempPath))
								File.Delete(objFile);
						}
                    }
                }
            }
		}

		/// <summary>
		/// Turns relative links into absolute ones under basePath. Path.Combine returns its second
		/// argument unchanged when that argument is already rooted, so absolute links stay as they
		/// are.
		/// </summary>
		public static void ChangeAbsoluteVioletBase(Microsoft.Office.Interop.PowerPoint.Presentation Pres, string basePath) {
			for (int s = 1; s <= Pres.Slides.Count; s++) {
				for (int i = 1; i <= Pres.Slides[s].Shapes.Count; i++) {
					Microsoft.Office.Interop.PowerPoint.Shape sh = Pres.Slides[s].Shapes[i];
					if (sh.Type == Microsoft.Office.Core.MsoShapeType.msoMedia) {
						if (sh.MediaType == Microsoft.Office.Interop.PowerPoint.PpMediaType.ppMediaTypeMovie ||
							sh.MediaType == Microsoft.Office.Interop.PowerPoint.PpMediaType.ppMediaTypeSound) {
							sh.LinkFormat.SourceFullName = Path.Combine(basePath, sh.LinkFormat.SourceFullName);
						}
					}

					if (sh.Type == Microsoft.Office.Core.MsoShapeType.msoOLEControlObject &&
						sh.OLEFormat.ProgID.StartsWith("ShockwaveFlash")) {
						ShockwaveFlash Violet = (ShockwaveFlash)sh.OLEFormat.Object;
						if (Utils.TruncParams(Violet.Movie).EndsWith("\\Player.swf", StringComparison.OrdinalIgnoreCase)) {
							Violet.Base = "file:///" + Path.Combine(basePath, Violet.Base);
							Violet.Movie = Violet.Base + "\\Player.swf" + Utils.GetParams(Violet.Movie);
						} else {
							Violet.Movie = "file:///" + Path.Combine(basePath, Violet.Movie);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Wraps a raw window handle as an IWin32Window so forms can be shown as dialogs owned by the
	/// PowerPoint window.
	/// </summary>
	public class WindowWrapper : System.Windows.Forms.IWin32Window
	{
		public WindowWrapper(System.IntPtr handle)
		{
			_hwnd = handle;
		}

		public System.IntPtr Handle
		{
			get { return _hwnd; }
		}

		private System.IntPtr _hwnd;
	}
}
