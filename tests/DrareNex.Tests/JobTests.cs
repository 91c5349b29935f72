using System;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Office.Core;
using ShockwaveFlashObjects;
using Xunit;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace DrareNex.Tests
{
	// One test for each job of ../shared/DESIGN.md, through the add-in's code as the ribbon joins it.
	public class JobTests
	{
		/// <summary>
		/// Three slides: a title placeholder, then two text boxes. The export test expects the
		/// title slide to be marked as the cover, with the two text slides following it.
		/// </summary>
		const string TextSlides = "<Slide Layout=\"ppLayoutTitle\"><Shape Type=\"msoPlaceholder\" Name=\"Title 1\" Left=\"54\" Top=\"160\" Width=\"612\" Height=\"116\" Text=\"Phép cộng trong phạm vi mười\"/></Slide>"
			+ "<Slide><Shape Type=\"msoTextBox\" Name=\"TextBox 1\" Left=\"36\" Top=\"30\" Width=\"648\" Height=\"60\" Text=\"Ôn tập các số từ không đến mười\"/></Slide>"
			+ "<Slide><Shape Type=\"msoTextBox\" Name=\"TextBox 1\" Left=\"36\" Top=\"30\" Width=\"648\" Height=\"60\" Text=\"Bài tập: ba cộng bốn bằng mấy?\"/></Slide>";

		/// <summary>
		/// xUnit builds a new instance for each test, so Env.Reset runs before every test. It
		/// starts the test logged out, with Yes for every message box, no picked file and an empty
		/// Shown queue.
		/// </summary>
		public JobTests() { Env.Reset(); }

		/// <summary>
		/// Slide and shape indexes start at 1, as in PowerPoint's collections; index 2 is therefore
		/// the second shape on the slide.
		/// </summary>
		static PowerPoint.Shape Shape(PowerPoint.Presentation pres, int index, int slide = 1) { return pres.Slides[slide].Shapes[index]; }
		/// <summary>
		/// The cast throws when the shape's OLE object is not a Flash control, which makes a wrong
		/// shape type fail the test at once.
		/// </summary>
		static ShockwaveFlash Flash(PowerPoint.Presentation pres, int index, int slide = 1) { return (ShockwaveFlash)Shape(pres, index, slide).OLEFormat.Object; }

		/// <summary>
		/// Writes a short fixed byte sequence under the given name and returns the path. The tests
		/// only follow where this file is copied and how shapes point at it.
		/// </summary>
		static string Swf(string folder, string name = "hoa.swf")
		{
			string file = Path.Combine(folder, name);
			File.WriteAllBytes(file, new byte[] { 0x46, 0x57, 0x53, 10, 1, 2, 3 });
			return file;
		}

		/// <summary>
		/// Every get, on and loadImage attribute of the custom UI must name a public VioletRibbon
		/// method. Each get callback other than getContent is invoked with the element's id and
		/// tag, so a callback that throws fails the test through Invoke.
		/// </summary>
		[Fact]
		public void AddinLoadsTheRibbonAndEveryCallbackAnswers()
		{
			var app = Env.Open("<Slide/>").Application;
			var ui = new RibbonUI();
			var ribbon = Env.Ribbon(app, ui);
			var xml = XDocument.Parse(ribbon.GetCustomUI("Microsoft.PowerPoint.Presentation"));
			var ids = xml.Descendants().Select(e => (string)e.Attribute("id")).ToList();
			foreach (var id in "Login Account AccInfo Mailbox Logout SpaceOpen SpaceSave PresInfo LectureLib MaterialLib Library SpaceLib ThemeLib InsertFlash InsertMovie InsertViolet Google YouTube AddQuiz MindMap AddTool EditTool DeleteTool ExportViolet Scorm scoVer scoZip Update Contact Tools UniKey TeamViewer RefLink About".Split(' '))
				Assert.Contains(id, ids);
			// Only the tags of controls whose id starts with Open count. Intersect drops both
			// duplicates and any other tags, so the test passes when each of the two library tags
			// appears at least once; sorting puts SCHOOL_PPT_LIB before USERS_PPT_LIB.
			Assert.Equal(new[] { "SCHOOL_PPT_LIB", "USERS_PPT_LIB" }, xml.Descendants().Where(e => ((string)e.Attribute("id") ?? "").StartsWith("Open")).Select(e => (string)e.Attribute("tag")).Intersect(new[] { "USERS_PPT_LIB", "SCHOOL_PPT_LIB" }).OrderBy(t => t));
			Assert.Equal("Ribbon_Load", (string)xml.Root.Attribute("onLoad"));
			foreach (var e in xml.Descendants())
				foreach (var a in e.Attributes().Where(a => a.Name.LocalName.StartsWith("get") || a.Name.LocalName.StartsWith("on") || a.Name.LocalName == "loadImage"))
				{
					var method = typeof(VioletRibbon).GetMethod(a.Value);
					Assert.True(method != null, a.Value);
					if (a.Name.LocalName.StartsWith("get") && a.Name.LocalName != "getContent")
						method.Invoke(ribbon, new object[] { new Control((string)e.Attribute("id"), (string)e.Attribute("tag") ?? "") });
				}
			// Env.Reset left the user name empty, so the Login button shows and the Account button
			// hides.
			Assert.True(ribbon.getUserButtonVisible(new Control("Login")));
			Assert.False(ribbon.getUserButtonVisible(new Control("Account")));
			Assert.NotNull(ribbon.getButtonsImage(new Control("InsertFlash")));
			// Env.Picture writes a 40 by 30 PNG, so an image that really loaded from that file is
			// 40 wide.
			Assert.Equal(40, ribbon.onLoadImage(Env.Picture(Path.Combine(Env.Temp(), "icon.png"))).Width);
		}

		[Fact]
		public void NewerVersionPromptsAndTheUpdateButtonInstallsIt()
		{
			File.Copy(Path.Combine(Env.Violet, "ViOLET.exe"), Path.Combine(Env.Data, "Violet_Setup.exe"), true);
			File.WriteAllText(Path.Combine(Env.Data, "release.txt"), "version=9.1\nlevel=1\nsetup=Violet_Setup.exe\n");
			string userSetup = Path.Combine(Path.GetTempPath(), "Violet_Setup.exe");
			try
			{
				// Only the startup prompt is declined, which leaves the update pending and the
				// Update button showing; every later box is answered Yes.
				Env.Answer = text => text.StartsWith("Đã có phiên bản mới") ? DialogResult.No : DialogResult.Yes;
				var ui = new RibbonUI();
				var ribbon = Env.Ribbon(Env.Open("<Slide/>").Application, ui);
				// The version check runs off the calling thread, so the test waits, pumping
				// messages, for up to 30 seconds until the check invalidates Update.
				Assert.True(Env.Until(() => ui.Invalidated.Contains("Update")));
				Assert.Contains("Đã có phiên bản mới Violet 9.1 (bản hiện tại 1.8), bạn có muốn nâng cấp ngay bây giờ không?", Env.TakeShown());
				Assert.True(ribbon.getUpdateVisible(new Control("Update")));
				Env.Until(() => false, 1);  // the window settles after the prompt closes

				// The setup is fetched into a folder of its own: a user's file of that name stays.
				File.WriteAllText(userSetup, "mine");
				// A snapshot of the temp folder's subfolders, compared after the update to show
				// that the folder the setup was fetched into is gone again.
				var folders = Directory.GetDirectories(Path.GetTempPath()).OrderBy(d => d).ToList();
				ribbon.onUpdateSoftware(new Control("Update"));
				var shown = Env.TakeShown();
				Assert.Contains("Bạn có muốn nâng cấp từ phiên bản Violet 1.8 lên thành Violet 9.1 không?", shown);
				Assert.Contains(shown, t => t.StartsWith("Đã cài đặt xong phiên bản Violet 9.1"));
				// Once the update is installed, the Update button hides again.
				Assert.False(ribbon.getUpdateVisible(new Control("Update")));
				Assert.Equal("mine", File.ReadAllText(userSetup));
				Assert.Equal(folders, Directory.GetDirectories(Path.GetTempPath()).OrderBy(d => d));
			}
			finally { File.Delete(Path.Combine(Env.Data, "release.txt")); File.Delete(userSetup); }
		}

		[Fact]
		public void LoginShowsTheUserThenContactAndLogout()
		{
			Env.Picture(Path.Combine(Env.Data, "avatars", "a7.png"));
			var ui = new RibbonUI();
			var ribbon = Env.Ribbon(Env.Open("<Slide/>").Application, ui);
			// The login dialog's answer is this user element. Its session s7 and unread count 2
			// reappear in the mailbox label and in the Contact page's URL below.
			Env.Editor("<user id=\"7\" fullname=\"Nguyễn Văn An\" gender=\"male\" school=\"THCS Kim Liên\" office=\"12\" province=\"Hà Nội\" session=\"s7\" unread=\"2\" avatar=\"a7.png\"/>");
			ribbon.onButtonsClick(new Control("Login"));
			Assert.Equal("Nguyễn Văn An", ribbon.getUserFullname(new Control("Account")));
			Assert.Equal("Hà Nội", VioletRibbon.userprovince);
			// The avatar comes back 32 wide, although the file served is 40 wide.
			Assert.Equal(32, ribbon.getUserAvatar(new Control("Account")).Width);
			Assert.Equal("Hộp thư cá nhân (2 thư mới)", ribbon.getUserMailBox(new Control("Mailbox")));
			Assert.True(ribbon.getUserButtonVisible(new Control("Account")));
			Assert.Contains("Account", ui.Invalidated);
			ribbon.onCreateMessage(new Control("Contact"));
			Assert.Contains("Account accountPage=Message&mailboxUrl=http://portal.example/main/home/sid/sid/s7/ret/", Env.EditorLog);
			ribbon.onButtonsClick(new Control("Logout"));
			Assert.Equal("", VioletRibbon.username);
			Assert.True(ribbon.getUserButtonVisible(new Control("Login")));
		}

		[Fact]
		public void SpaceSaveOpenRoundTripsWithItsDataAndSavesLocally()
		{
			// Folders left by earlier runs would let SpaceOpen find a download that the test means
			// to fetch afresh.
			foreach (string dir in Directory.GetDirectories(Path.GetTempPath(), "vspace_*")) Directory.Delete(dir, true);
			// The user fields are set directly in place of a login, since space calls need only
			// the id and the session.
			VioletRibbon.userid = "7";
			VioletRibbon.usersession = "s7";
			var app = Env.App();
			Env.Ribbon(app);
			var pres = Env.Open(TextSlides, app);
			// The answer's fields are separated by '|', with the file name URL-escaped. The saved
			// presentation takes the unescaped name behind a "[Violet Space]" prefix.
			Env.Editor("0|d1|Bai%20giang.pptx");
			RemoteData.SpaceSave(pres);
			string id = pres.Tags["SpaceId"];
			Assert.NotEqual("", id);
			Assert.Equal("[Violet Space] Bai giang.pptx", pres.Name);

			// Opened from the space, a Flash gets its data folder, and the file is saved back with it.
			var app2 = Env.App();
			Env.Ribbon(app2);
			// answer.txt keeps this line, so the SpaceOpen on app3 further down opens the same
			// file without a new Env.Editor call.
			Env.Editor(id + "|d1|Bai%20giang.pptx");
			RemoteData.SpaceOpen(app2);
			Assert.True(app2.ActivePresentation != null, string.Join(" | ", Env.Shown));
			Assert.Equal(id, app2.ActivePresentation.Tags["SpaceId"]);
			LocalData.InsertPicture(app2, Swf(Env.Temp()), "", "swf", "");
			// A save that the portal does not take leaves the changes to be saved again.
			var proxy = WebRequest.DefaultWebProxy;
			// Nothing is expected to listen on port 1, so the upload fails. The presentation must
			// then stay unsaved so that the next SpaceSave sends it again.
			WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1");
			RemoteData.SpaceSave(app2.ActivePresentation);
			WebRequest.DefaultWebProxy = proxy;
			Assert.Contains("Yêu cầu gửi lên máy chủ không thành công", Env.TakeShown());
			Assert.Equal(MsoTriState.msoFalse, app2.ActivePresentation.Saved);
			RemoteData.SpaceSave(app2.ActivePresentation);
			string downPath = Path.Combine(Path.GetTempPath(), "vspace_" + id);
			// With the local download removed, the next open must fetch the file and its data
			// folder from the portal, which proves that the Flash's data travelled with the save.
			Directory.Delete(downPath, true);

			var app3 = Env.App();
			Env.Ribbon(app3);
			RemoteData.SpaceOpen(app3);
			var opened = app3.ActivePresentation;
			Assert.True(File.Exists(Path.Combine(downPath, "Bai giang_data", "hoa.swf")));
			Assert.Equal("Bai giang_data\\hoa.swf", Flash(opened, 2).Movie);

			// PowerPoint's own save of a space file goes to a local file instead.
			string home = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			try
			{
				opened.Save();
				// The path and the name are joined with '/' to match what Path.Combine gives on
				// this platform.
				Assert.Equal(Path.Combine(home, "Bai giang.pptx"), opened.Path + "/" + opened.Name);
				Assert.True(File.Exists(Path.Combine(home, "Bai giang_data", "hoa.swf")));
				// The cleared SpaceId tag is what stops later saves of this copy from going back
				// to the space.
				Assert.Equal("", opened.Tags["SpaceId"]);
			}
			finally
			{
				File.Delete(Path.Combine(home, "Bai giang.pptx"));
				if (Directory.Exists(Path.Combine(home, "Bai giang_data"))) Directory.Delete(Path.Combine(home, "Bai giang_data"), true);
			}
		}

		[Fact]
		public void PresInfoShowsTheLibraryInformation()
		{
			var pres = Env.Open("<Slide/>");
			var ribbon = Env.Ribbon(pres.Application);
			ribbon.onButtonsClick(new Control("PresInfo"));
			Assert.Contains("Không có thông tin thư viện trong tài liệu này", Env.TakeShown());
			// The VioletId tag alone switches which message is shown.
			pres.Tags.Add("VioletId", "3");
			ribbon.onButtonsClick(new Control("PresInfo"));
			Assert.Contains("Thông tin bài giảng trên thư viện", Env.TakeShown());
		}

		[Fact]
		public void LectureSharedToTheLibraryOpensAgain()
		{
			VioletRibbon.userid = "7";
			var pres = Env.Open(TextSlides);
			var app = pres.Application;
			var ribbon = Env.Ribbon(app);
			LocalData.InsertPicture(app, Swf(Env.Temp()), "", "swf", "");
			// Five '|' fields answer the share dialog. The third, unescaped, becomes the
			// VioletTitle tag.
			Env.Editor("0|5|Bai%20hay|3|Nguon%20A");
			// The last step opens the entry's web page, which fails here: there is no browser.
			Assert.Throws<Win32Exception>(() => ribbon.onLibButtonsClick(new Control("ShareLectureLib", "LECTURE_PPT_LIB")));
			string id = pres.Tags["VioletId"];
			Assert.Equal("Bai hay", pres.Tags["VioletTitle"]);
			Assert.Contains("Library dlgName=Share&libName=LECTURE_PPT_LIB&image=", Env.EditorLog);

			// The open dialog hands back only the entry id that the share stored in the VioletId
			// tag.
			Env.Editor(id);
			ribbon.onLibButtonsClick(new Control("OpenLectureLib", "LECTURE_PPT_LIB"));
			var opened = app.ActivePresentation;
			Assert.NotSame(pres, opened);
			// An empty Path means the opened lecture is a new, unsaved presentation and not the
			// shared file.
			Assert.Equal("", opened.Path);
			Assert.Equal(id, opened.Tags["VioletId"]);
			string movie = Flash(opened, 2).Movie;
			Assert.StartsWith("file:///", movie);
			Assert.True(File.Exists(movie.Substring(8)));
			// The downloaded package goes; the lecture opened from it stays.
			string folder = Path.GetTempPath() + movie.Substring(8 + Path.GetTempPath().Length).Split('/')[0];
			Assert.False(File.Exists(folder + ".tmp"));
			Assert.NotNull(Utils.FindPlayer(folder));
		}

		[Fact]
		public void MaterialSpaceAndThemeLibrariesInsert()
		{
			VioletRibbon.username = "An";
			var pres = Env.Open("<Slide/>");
			var ribbon = Env.Ribbon(pres.Application);
			Env.Editor(Env.Picture(Path.Combine(Env.Temp(), "tranh.png")));
			ribbon.onButtonsClick(new Control("Library"));
			Env.Picture(Path.Combine(Env.Data, "web", "space.example", "u7", "anh.png"));
			Env.Editor("http://space.example/u7/anh.png");
			ribbon.onButtonsClick(new Control("SpaceLib"));
			// One picture from Library and one from SpaceLib: a count of 2 shows that both were
			// inserted. The shown texts go into the message to explain a failure.
			Assert.True(2 == pres.Slides[1].Shapes.Count, string.Join(" | ", Env.Shown));
			Assert.Equal(MsoShapeType.msoPicture, Shape(pres, 2).Type);
			Directory.CreateDirectory(Path.Combine(Env.Data, "themes"));
			File.WriteAllText(Path.Combine(Env.Data, "themes", "42"), "theme");
			Env.Editor("42");
			ribbon.onButtonsClick(new Control("ThemeLib"));
			pres.Save();
			// The saved file must carry the theme file's content, in the encoded form asserted, in
			// its Theme attribute.
			Assert.Contains("Theme=\"dGhlbWU=\"", File.ReadAllText(pres.FullName));

			// A video from the library goes into the data folder, which it makes.
			File.Copy(Env.Video("clip.mp4"), Path.Combine(Env.Data, "web", "space.example", "u7", "clip.mp4"), true);
			Env.Editor("http://space.example/u7/clip.mp4");
			ribbon.onButtonsClick(new Control("Library"));
			// The data folder takes its name from the presentation, Lesson.pptx giving
			// Lesson_data, and the insert has to create it.
			Assert.True(File.Exists(Path.Combine(pres.Path, "Lesson_data", "clip.mp4")), string.Join(" | ", Env.Shown));
			Assert.Equal(MsoShapeType.msoMedia, Shape(pres, 3).Type);
		}

		[Fact]
		public void InsertFlashCopiesTheMovieIntoTheDataFolder()
		{
			var pres = Env.Open("<Slide/>");
			LocalData.InsertPicture(pres.Application, Swf(Env.Temp()), "", "swf", "");
			// The default name Lesson.pptx from Env.Open gives the data folder Lesson_data beside
			// the presentation.
			Assert.True(File.Exists(Path.Combine(pres.Path, "Lesson_data", "hoa.swf")));
			Assert.Equal(MsoShapeType.msoOLEControlObject, Shape(pres, 1).Type);
			// The Movie is relative to the presentation, with a backslash separator, and the Base
			// is the data folder.
			Assert.Equal("Lesson_data\\hoa.swf", Flash(pres, 1).Movie);
			Assert.Equal("Lesson_data", Flash(pres, 1).Base);
		}

		[Fact]
		public void InsertMovieAsMediaOrAsAVioletPackage()
		{
			var pres = Env.Open("<Slide/>");
			LocalData.InsertPicture(pres.Application, Env.Video("clip.mp4"), "", "mp4", "");
			Assert.Equal(MsoShapeType.msoMedia, Shape(pres, 1).Type);
			var shape = Shape(pres, 1);
			// The shape gets a fixed 640 by 480 box at 40,30, although the clip Env.Video makes is
			// 640 by 360.
			Assert.Equal(new[] { 40f, 30f, 640f, 480f }, new[] { shape.Left, shape.Top, shape.Width, shape.Height });
			Assert.Equal(MsoTriState.msoTrue, Shape(pres, 1).AnimationSettings.Animate);

			// A .mov is not inserted as media. It is converted to mp4 inside a Violet package in
			// the data folder, which a Flash shape plays.
			LocalData.InsertPicture(pres.Application, Env.Video("quay.mov"), "", "mov", "");
			string package = Path.Combine(pres.Path, "Lesson_data", "Package - quay");
			Assert.True(File.Exists(Path.Combine(package, "Data", "quay.mp4")));
			var media = (XmlElement)Load(Path.Combine(package, "Scenario.xvl")).SelectSingleNode("//MEDIA");
			// 666 by 374 keeps the clip's 640 by 360 shape: 360 × 666 / 640 = 374.6, cut to 374.
			Assert.Equal(new[] { "666", "374" }, new[] { media.GetAttribute("width"), media.GetAttribute("height") });
			Assert.Equal("Data\\quay.mp4", media.GetAttribute("url"));
			Assert.StartsWith("Lesson_data\\Package - quay\\Player.swf?nobkgnd=true&xvlcontent=", Flash(pres, 2).Movie);

			// Picked in the ribbon's dialog, whatever the case of its extension.
			Env.Pick = Env.Video("CLIP.MP4");
			Env.Ribbon(pres.Application).onButtonsClick(new Control("InsertMovie"));
			Assert.Equal(MsoShapeType.msoMedia, Shape(pres, 3).Type);
		}

		/// <summary>
		/// Load throws on a missing file or bad XML, which fails the calling test at that point.
		/// </summary>
		static XmlDocument Load(string file)
		{
			var doc = new XmlDocument();
			doc.Load(file);
			return doc;
		}

		[Fact]
		public void InsertVioletPacksTheLecture()
		{
			var pres = Env.Open("<Slide/>");
			string dir = Env.Temp();
			Env.Picture(Path.Combine(dir, "Bai files", "hinh.png"));
			// The image's URL uses a backslash, as does the lecture path given below; the package
			// must still copy the file under "Bai files".
			File.WriteAllText(Path.Combine(dir, "Bai.xvl"), "<LECTURE_INFO Title=\"BAI\"><SECTION_INFO><ITEM_INFO><IMAGE url=\"Bai files\\hinh.png\"/></ITEM_INFO></SECTION_INFO></LECTURE_INFO>");
			LocalData.InsertPicture(pres.Application, dir + "\\Bai.xvl", "", "xvl", "");
			string package = Path.Combine(pres.Path, "Lesson_data", "Package - Bai");
			Assert.True(File.Exists(Path.Combine(package, "Player.swf")));
			Assert.True(File.Exists(Path.Combine(package, "Bai files", "hinh.png")));
			// The lecture's XML travels escaped in the movie URL, so its opening '<' appears as
			// %3C.
			Assert.StartsWith("Lesson_data\\Package - Bai\\Player.swf?nobkgnd=true&xvlcontent=%3CLECTURE_INFO", Flash(pres, 1).Movie);
		}

		[Fact]
		public void SearchInsertsTheFoundPicture()
		{
			var pres = Env.Open("<Slide/>");
			var ribbon = Env.Ribbon(pres.Application);
			Env.Picture(Path.Combine(Env.Data, "web", "images.example", "meo.png"));
			Env.Editor("http://images.example/meo.png");
			ribbon.onButtonsClick(new Control("Google"));
			// The log shows that the search dialog was opened with the cookie arguments the add-in
			// passes.
			Assert.Contains("Google cookieName=Search&cookieVars=currentSearchLink,currentSearchSelection", Env.EditorLog);
			Assert.Equal(MsoShapeType.msoPicture, Shape(pres, 1).Type);
		}

		[Fact]
		public void VioletToolsAreAddedEditedAndDeleted()
		{
			var pres = Env.Open("<Slide/>");
			var ribbon = Env.Ribbon(pres.Application);
			Env.Editor("<QUIZ_INFO title=\"Kiểm tra\"/>");
			ribbon.onButtonsClick(new Control("AddQuiz"));
			string package = Path.Combine(pres.Path, "Lesson_data", "Violet Package 1");
			Assert.Equal("Kiểm tra", ((XmlElement)Load(Path.Combine(package, "Scenario.xvl")).SelectSingleNode("//PLUGIN/QUIZ_INFO")).GetAttribute("title"));
			Assert.StartsWith("Lesson_data\\Violet Package 1\\Player.swf?nobkgnd=true", Flash(pres, 1).Movie);

			string menu = ribbon.GetMenuContent(new Control("AddTool"));
			Assert.Contains("<button id=\"CLOCK_INFO\" label=\"Đồng hồ\" onAction=\"onAddVioletToolClick\"", menu);
			// The tool menu must not list QUIZ_INFO; MenuToolSep4 shows that the separators are
			// numbered through the menu.
			Assert.DoesNotContain("QUIZ_INFO", menu);
			Assert.Contains("<menuSeparator id=\"MenuToolSep4\" />", menu);

			Env.Editor("<QUIZ_INFO title=\"Sửa\"/>");
			ribbon.onButtonsClick(new Control("EditTool"));
			Assert.Equal("Sửa", Load(Path.Combine(package, "Scenario.xvl")).SelectSingleNode("//PLUGIN/QUIZ_INFO/@title").Value);
			// The edit must reach the movie URL too: the new title appears there escaped.
			Assert.Contains(Uri.EscapeDataString("Sửa"), Flash(pres, 1).Movie);

			ribbon.onButtonsClick(new Control("DeleteTool"));
			Assert.False(Directory.Exists(package));
			// Delete removes both the package folder and the shape, leaving the slide empty.
			Assert.Equal(0, pres.Slides[1].Shapes.Count);
		}

		static SaveProgress Progress(bool scorm)
		{
			var doc = new XmlDocument();
			doc.Load(Path.Combine(Utils.VioletPath, "Lecture", "Plugins.xml"));
			// usingFileNode is static, so each call replaces it for every SaveProgress. It is the
			// second child of the last element in Violet's Plugins.xml.
			SaveProgress.usingFileNode = (XmlElement)doc.DocumentElement.LastChild.ChildNodes[1];
			// With scorm set, the export is packed automatically as SCORM 1.2. Without it, the
			// version stays empty and only the .xvl is written.
			var progress = new SaveProgress { imageExt = "png", videoExt = "mp4", m_bAutoPack = scorm, m_strVersion = scorm ? "1.2" : "" };
			// The form is shown before SaveToXVL is called on it.
			progress.Show();
			return progress;
		}

		[Fact]
		public void ExportWritesAVioletLecture()
		{
			var pres = Env.Open(TextSlides);
			// Every message box is answered No during the export.
			Env.Answer = text => DialogResult.No;
			string dir = Env.Temp();
			Progress(false).SaveToXVL(pres, dir + "\\Bai.xvl", false);
			var lecture = Load(Path.Combine(dir, "Bai.xvl")).DocumentElement;
			// The title is the presentation's file name in upper case, Lesson.pptx giving
			// LESSON.PPTX.
			Assert.Equal("LESSON.PPTX", lecture.GetAttribute("Title"));
			Assert.Equal("BACKGROUND_INFO", lecture.FirstChild.Name);
			Assert.Equal("true", ((XmlElement)lecture.ChildNodes[1]).GetAttribute("coverpage"));
			// The third child holds the two text slides; its first item's first element carries
			// the second slide's text.
			Assert.Equal(2, lecture.ChildNodes[2].ChildNodes.Count);
			Assert.Equal("Ôn tập các số từ không đến mười", lecture.ChildNodes[2].FirstChild.FirstChild.InnerText);
			Assert.True(File.Exists(Path.Combine(dir, "Bai files", "background.jpg")));

			// The same movie twice shares one converted file, and both keep its playing time.
			string movie = "<Shape Type=\"msoMedia\" MediaType=\"ppMediaTypeMovie\" Width=\"320\" Height=\"240\" LinkFormat.SourceFullName=\"" + Env.Video("clip.mp4") + "\"/>";
			Progress(false).SaveToXVL(Env.Open("<Slide>" + movie + movie + "</Slide>"), dir + "\\Phim.xvl", false);
			var media = Load(Path.Combine(dir, "Phim.xvl")).SelectNodes("//MEDIA").Cast<XmlElement>().ToList();
			Assert.Equal(media[0].GetAttribute("url"), media[1].GetAttribute("url"));
			// Env.Video's default clip lasts one second, so both MEDIA elements record a time of
			// 1.
			Assert.Equal(new[] { "1", "1" }, media.Select(m => m.GetAttribute("time")));
		}

		[Fact]
		public void ScormExportMakesAZipWithItsManifest()
		{
			var pres = Env.Open(TextSlides);
			string dir = Env.Temp();
			// The zip is expected beside the requested .xvl with the same base name, here Bai.zip,
			// and the .xvl itself is not left in the folder.
			Progress(true).SaveToXVL(pres, dir + "\\Bai.xvl", true);
			using (var zip = ZipFile.OpenRead(Path.Combine(dir, "Bai.zip")))
			{
				var manifest = XDocument.Load(zip.GetEntry("imsmanifest.xml").Open());
				Assert.Equal("1.2", manifest.Descendants().First(e => e.Name.LocalName == "schemaversion").Value);
				Assert.NotNull(zip.GetEntry("Bai.xvl"));
			}
			Assert.False(File.Exists(Path.Combine(dir, "Bai.xvl")));
		}

		[Fact]
		public void HelpMenuLinksAboutAndSupportTools()
		{
			var ribbon = Env.Ribbon(Env.Open("<Slide/>").Application);
			string menu = ribbon.GetRefContent(new Control("RefLink"));
			Assert.Contains("<button id=\"RefItem0\" label=\"Thư viện bài giảng\"", menu);
			// A reference item's web address travels in its tag.
			Assert.Contains("tag=\"http://portal.example/main/lecture\"", menu);
			Assert.Contains("<menuSeparator id=\"MenuRefSep2\" />", menu);
			ribbon.onRefWebsiteClick(new Control("About"));
			Assert.Contains("Giới thiệu", Env.TakeShown());
			// The tag names the support program. The harness replaced UniKey.exe with a script
			// that only creates unikey.ran, so that file shows the program ran.
			ribbon.onRefWebsiteClick(new Control("UniKey", "UniKey.exe"));
			Assert.True(File.Exists(Path.Combine(Env.Violet, "unikey.ran")));
		}

		[Fact]
		public void GenTestWritesThePaperAndItsKey()
		{
			var outline = new XmlDocument();
			outline.Load(Path.Combine(Env.Root, "examples", "GenTest", "outline.xml"));
			// The current directory is process-wide and stays at the example folder for the tests
			// that run after this one.
			Environment.CurrentDirectory = Path.Combine(Env.Root, "examples", "GenTest");
			var doc = new Microsoft.Office.Interop.Word.Document();
			// ShowDialog returns once the harness clicks the dialog's default button.
			new GenTestDlg(doc, outline.DocumentElement).ShowDialog();
			string text = doc.Content.Text;
			// The first end marker closes the paper and the form feed starts the key. With end at
			// 500 and key at 800, for example, the check passes only because the key comes after
			// the marker.
			int end = text.IndexOf("----- HẾT -----"), key = text.IndexOf('\f');
			Assert.True(end > 0 && key > end);
			Assert.True(text.IndexOf("Họ tên học sinh:") < text.IndexOf("Câu 1"));
			// The key repeats the end marker after the page break.
			Assert.Contains("----- HẾT -----", text.Substring(key));
			// Word's Characters collection starts at 1, hence i + 1. Black highlighting, which
			// marks the answers, must appear somewhere and only after the page break.
			var highlighted = Enumerable.Range(0, text.Length).Where(i => doc.Content.Characters[i + 1].HighlightColorIndex == Microsoft.Office.Interop.Word.WdColorIndex.wdBlack).ToList();
			Assert.NotEmpty(highlighted);
			Assert.True(highlighted.All(i => i > key));
		}
	}
}
