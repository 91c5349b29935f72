/*
 * Acts as the COM callback object for the add-in's PowerPoint ribbon. Office gets the markup from
 * GetCustomUI, hands over the IRibbonUI in Ribbon_Load, then calls the getters and handlers by
 * control id. A background thread started by the constructor asks the web service for version
 * data, which may show the Update button, prompt for an upgrade or lock every action. Login copies
 * user attributes from the plugin editor's XML output into static fields, draws an avatar and
 * starts a keep-alive ping; logout reverses it. Login-dependent controls are refreshed by
 * invalidating them, and two menus are built at runtime from XML under the install path.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Text;

namespace DrareNex
{
	/// <summary>
	/// ComVisible(true) lets the COM-based Office ribbon host reach these public callbacks by name.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class VioletRibbon : IRibbonExtensibility
	{
		/// <summary>
		/// Stays null until Office calls Ribbon_Load; the version thread may finish before then,
		/// which is why LoadVioletVersion checks it.
		/// </summary>
		IRibbonUI ribbon;
		ThisAddIn addin;
		/// <summary>
		/// A Windows Forms timer; it is configured in the constructor, started only after a
		/// successful login and stopped by LogoutViolet.
		/// </summary>
		Timer keepAliveTimer;
		/// <summary>
		/// Built by LoginViolet, reset to null on logout, returned to the ribbon by getUserAvatar.
		/// </summary>
		public Bitmap userbmpavatar;
		/// <summary>
		/// Taken from the login reply; it sets the mailbox label and whether the letter overlay is
		/// drawn on the avatar.
		/// </summary>
		public int unreadMsg;
		/// <summary>
		/// Set when the server reports update level 2; the two click handlers that check it then
		/// only show the forced upgrade prompt.
		/// </summary>
		public bool violetLocked;

		/// <summary>
		/// newestVersion is non-null only while a newer server version is known; it drives
		/// getUpdateVisible and is cleared after a successful install.
		/// </summary>
		public Version newestVersion, currentVersion;
		/// <summary>
		/// Index of the SCORM version dropdown: 0 exports "1.2", any other index "1.3".
		/// </summary>
		public int scoType = 1;
		public bool scoZip = true;
		/// <summary>
		/// Filled from the update_setup_url key of the version reply and used as the download
		/// source by UpdateSoftware.
		/// </summary>
		public string upgradeSetupUrl = "";

		//------ License and Update -------

		public VioletRibbon(ThisAddIn _addin)
		{
			addin = _addin;

			// The install path is read before the version thread starts.
			Utils.ReadVioletPath();
			// The version request runs on its own thread so the constructor does not wait on the
			// network.
			System.Threading.Thread threadAuthen = new System.Threading.Thread(LoadVioletVersion);
			threadAuthen.Start();

			keepAliveTimer = new Timer();
			keepAliveTimer.Tick += KeepAliveTimerTick;
			// 240000 ms is four minutes between keep-alive pings.
			keepAliveTimer.Interval = 240000;
		}

		/// <summary>
		/// Sends the running version and, when a license mail exists, the escaped mail, then reads
		/// the reply as &amp;-separated key=value pairs. For example,
		/// "product_version=2.1.0&amp;update_level=1" yields version 2.1.0 and level 1. A pair
		/// without '=', a bad version string or a non-numeric level throws into the empty catch,
		/// which ends the check with no update flagged.
		/// </summary>
		public void LoadVioletVersion()
		{
			try
			{
				currentVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
				string userMail = Utils.ReadLicenseInfo();
				string postData = (userMail == null) ? "" : "&user=" + Uri.EscapeDataString(userMail);
				string strResult = Utils.RequestApi("service/violetinfo?src=DrareNex&ver=" + currentVersion.ToString() + postData, false);

				int newLevel = 0;
				Version newVersion = null;
				foreach (var str in strResult.Split('&'))
				{
					var di = str.Split('=');
					if (di[0] == "product_version") newVersion = new Version(di[1]);
					if (di[0] == "update_level") newLevel = int.Parse(di[1]);
					if (di[0] == "update_setup_url") upgradeSetupUrl = di[1];
					// allow_log is kept as text in the static allowLog, which defaults to "false".
					if (di[0] == "allow_log") allowLog = di[1];
				}

				// Version.CompareTo(null) returns a positive value, so a reply without
				// product_version never counts as newer.
				if (currentVersion.CompareTo(newVersion) < 0)
				{
					newestVersion = newVersion;
					// Level 0 only shows the Update button, 1 asks once, 2 asks and locks. A level
					// of 3 calls RequireUpdate(1) and does not lock.
					if (newLevel >= 1) RequireUpdate(newLevel == 2 ? 2 : 1);
					if (newLevel == 2) violetLocked = true;
					// If the ribbon is not loaded yet, Ribbon_Load does this invalidation itself.
					if (ribbon != null) ribbon.InvalidateControl("Update");
				}
			} catch {}
		}

		/// <summary>
		/// Level 1 offers an optional upgrade from the current to the newest version, and level 2
		/// says this version can no longer be used; any other level shows an empty message.
		/// Answering Yes runs UpdateSoftware, which is the only way that path clears the lock.
		/// </summary>
		public void RequireUpdate(int level)
		{
			string message = "";
			if (level == 1) message = "Đã có phiên bản mới Violet " + Utils.GetVersionLabel(newestVersion) + " (bản hiện tại " + Utils.GetVersionLabel(currentVersion) + "), bạn có muốn nâng cấp ngay bây giờ không?";
			if (level == 2) message = "Phiên bản Violet này không còn sử dụng được nữa. Hãy nâng cấp phiên bản mới Violet " + Utils.GetVersionLabel(newestVersion) + " ngay bây giờ?";

			// Wrapping PowerPoint's active window handle makes the message box owned by that
			// window.
			IWin32Window winWrapper = new WindowWrapper(new IntPtr(addin.Application.ActiveWindow.HWND));
			if (MessageBox.Show(winWrapper, message, "Nâng cấp phần mềm", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes) UpdateSoftware();
		}

		/// <summary>
		/// Downloads the setup program into a new temp folder and runs it silently. Only a dialog
		/// result of OK followed by a ShellExecute result of 0 clears newestVersion and hides the
		/// Update button.
		/// </summary>
		public void UpdateSoftware()
		{
			IWin32Window winWrapper = new WindowWrapper(new IntPtr(addin.Application.ActiveWindow.HWND));

			// A random folder name keeps repeated upgrades from colliding with earlier files.
			string destFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(destFolder);
			string destFileName = Path.Combine(destFolder, @"Violet_Setup.exe");
			DownloadDlg dlg = new DownloadDlg(upgradeSetupUrl, destFileName, "");
			if (dlg.ShowDialog(winWrapper) == DialogResult.OK)
			{
				if (Utils.ShellExecute(destFileName, "/silent") == 0)
				{
					string msg = "Đã cài đặt xong phiên bản Violet " + Utils.GetVersionLabel(newestVersion) + ", hãy khởi động lại PowerPoint để phần mềm được cập nhật hoàn toàn";
					MessageBox.Show(winWrapper, msg, "Kết thúc", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					newestVersion = null;
					ribbon.InvalidateControl("Update");
				}
			}

			// The recursive delete removes the downloaded installer whether or not the install
			// succeeded.
			Directory.Delete(destFolder, true);
		}

		//------ Action -------

		public static string userid = "", username = "", usergender = "", useraddress = "", useroffice = "", usersession = "", userprovince = "";
		public static string allowLog = "false";


		/// <summary>
		/// Logs out when the object is collected; LogoutViolet returns at once if nobody is logged
		/// in.
		/// </summary>
		~VioletRibbon()
		{
			LogoutViolet();
		}

		/// <summary>
		/// The image name is used directly as a file path for the bitmap.
		/// </summary>
		public Bitmap onLoadImage(string imageName)
		{
			return new Bitmap(imageName);
		}

		public string getUserFullname(IRibbonControl control)
		{
			return username;
		}

		public string getUserMailBox(IRibbonControl control)
		{
			return "Hộp thư cá nhân" + (unreadMsg == 0 ? "" : " (" + unreadMsg.ToString() + " thư mới)");
		}

		public Bitmap getUserAvatar(IRibbonControl control)
		{
			return userbmpavatar;
		}

		public bool getUserButtonVisible(IRibbonControl control)
		{
			// XOR makes the Login button visible only when logged out and every other control
			// using this getter visible only when logged in. For example, username "" with id
			// "Login" gives false ^ true = true.
			return (username != "") ^ (control.Id == "Login");
		}

		public bool getLibButtonEnabled(IRibbonControl control)
		{
			return username != "";
		}


		public int getScormVersionIndex(IRibbonControl control)
		{
			return scoType;
		}

		public void onScormVersionAction(IRibbonControl control, int index)
		{
			scoType = index;
		}

		public bool getScormZipSelect(IRibbonControl control)
		{
			return scoZip;
		}

		public void onScormZipAction(IRibbonControl control, bool selected)
		{
			scoZip = selected;
		}


		public bool getUpdateVisible(IRibbonControl control)
		{
			return newestVersion != null;
		}

		/// <summary>
		/// Ids without a case get null, meaning no custom image.
		/// </summary>
		public Bitmap getButtonsImage(IRibbonControl control)
		{
			switch (control.Id)
			{
				case "SpaceOpen": return Properties.Resources.Icon_cloud_open;
				case "SpaceSave": return Properties.Resources.Icon_cloud_upload;
				case "LectureLib": return Properties.Resources.Icon_Lecture_Library;
				case "MaterialLib": return Properties.Resources.Icon_Material_Library;

				case "Google": return Properties.Resources.Icon_Search_Google;
				case "YouTube": return Properties.Resources.Icon_Search_Youtube;

				case "InsertFlash": return Properties.Resources.Icon_Embed_Flash;
				case "InsertViolet": return Properties.Resources.Icon_Embed_ViOLET;
				case "AddQuiz": return Properties.Resources.Icon_Add_Question;
				case "MindMap": return Properties.Resources.Icon_Add_MindMap;

				case "ExportViolet": return Properties.Resources.Icon_Export_ViOLET;
				case "Scorm": return Properties.Resources.Icon_Export_Scorm;

				case "Update": return Properties.Resources.Icon_Update;
				case "UniKey": return Properties.Resources.Icon_UniKey;
				case "TeamViewer": return Properties.Resources.Icon_TeamViewer;
				case "About": return Properties.Resources.Icon_About;
			}
			return null;
		}

		/// <summary>
		/// The Account tip combines name and school, and the Update tip shows both version labels;
		/// unknown ids get an empty tip.
		/// </summary>
		public string getButtonsTip(IRibbonControl control)
		{
			switch (control.Id)
			{
				case "Login": return "Đăng nhập vào hệ thống portal.example để mở các thư viện trực tuyến";
				case "Account": return username + " - " + useraddress + " - đã đăng nhập portal.example";

				case "SpaceOpen": return "Mở bài giảng Powerpoint từ kho lưu trữ cá nhân trên mây";
				case "SpaceSave": return "Lưu bài giảng Powerpoint hiện hành vào kho lưu trữ cá nhân trên mây";
				case "LectureLib": return "Mở các thư viện bài giảng Powerpoint trên mạng LAN hoặc Internet";
				case "MaterialLib": return "Mở thư viện tư liệu tranh, ảnh, phim, Flash trên mạng LAN hoặc Internet";
				case "Library": return "Hệ thống toàn bộ các tranh ảnh được in trong Sách giáo khoa";
				case "SpaceLib": return "Mở kho tư liệu cá nhân trên mạng Internet";
				case "ThemeLib": return "Mở kho các mẫu giao diện dành riêng cho bài giảng PowerPoint";

				case "InsertFlash": return "Chèn các file Flash vào Powerpoint";
				case "InsertMovie": return "Chèn tất cả các định dạng phim vào Powerpoint (thông qua Violet)";
				case "InsertViolet": return "Nhúng các tài liệu Violet vào Powerpoint";

				case "Google": return "Tìm kiếm các tư liệu hình ảnh bằng Google";
				case "YouTube": return "Tìm kiếm các tư liệu phim trên mạng xã hội YouTube";

				case "AddQuiz": return "Tạo bài kiểm tra với nhiều loại câu hỏi như Trắc nghiệm, Kéo thả, Điền khuyết, Ghép đôi, Sắp xếp";
				case "MindMap": return "Vẽ sơ đồ tư duy mô phỏng theo phần mềm iMindMap";
				case "AddTool": return "Thêm các công cụ của phần mềm Violet vào trang hiện hành";
				case "EditTool": return "Chỉnh sửa module công cụ Violet đã có trên trang hiện hành";
				case "DeleteTool": return "Xóa module công cụ Violet đã có trên trang hiện hành";

				case "ExportViolet": return "Chuyển tài liệu Powerpoint thành Violet";
				case "Scorm": return "Chuyển tài liệu Powerpoint thành Violet và đóng gói theo chuẩn SCORM";
				case "scoVer": return "Chọn phiên bản SCORM khi đóng gói bài giảng";
				case "scoZip": return "Nén thư mục gói SCORM thành một file nén (.zip) để đưa lên các hệ thống LMS";

				case "Update": return "Cập nhật phiên bản Violet mới nhất " + Utils.GetVersionLabel(newestVersion) + " (bản hiện tại là " + Utils.GetVersionLabel(currentVersion) + ")";
				case "Contact": return "Hỏi đáp, góp ý với nhóm phát triển phần mềm Violet";
				case "Tools": return "Các phần mềm công cụ tiện ích hỗ trợ cho Violet và DrareNex";
				case "UniKey": return "Bộ gõ Tiếng Việt Unicode đa nền tảng UniKey";
				case "TeamViewer": return "Sau khi chạy, hãy gọi điện 024-5550100 và đọc các số ID và Mật khẩu trên phần mềm";
				case "RefLink": return "Liên kết các website giáo dục hữu ích dành cho giáo viên Việt Nam";
				case "About": return "Giới thiệu về Bộ công cụ Violet cho Powerpoint";
			}
			return "";
		}

		public void onButtonsClick(IRibbonControl control)
		{
			// Returns silently when the Violet application check fails; when locked, every action
			// is replaced by the forced upgrade prompt.
			if (!Utils.CheckVioletApp()) return;
			if (violetLocked) RequireUpdate(2);
			else switch (control.Id)
			{
				case "Login": LoginViolet(); break;
				// LogoutViolet does not touch the ribbon, so the user buttons are refreshed here.
				case "Logout": LogoutViolet(); updateUserButtons(); break;
				case "AccInfo": Utils.RunPluginEditor("Account", "accountPage=Update", "", "Thông tin cá nhân"); break;

				case "SpaceOpen": RemoteData.SpaceOpen(addin.Application); break;
				case "SpaceSave": RemoteData.SpaceSave(addin.Application.ActivePresentation); break;
				case "PresInfo": RemoteData.ShowPresInfo(addin.Application.ActivePresentation); break;

				case "Library": LocalData.InsertLibrary(addin.Application); break;
				// SpaceLib and ThemeLib need a session and may open the login dialog first.
				case "SpaceLib": if (CheckLogin()) LocalData.InsertSpace(addin.Application); break;
				case "ThemeLib": if (CheckLogin()) LocalData.InsertTheme(addin.Application); break;

				case "InsertFlash": LocalData.InsertFlash(addin.Application); break;
				case "InsertMovie": LocalData.InsertMovie(addin.Application); break;
				case "InsertViolet": LocalData.InsertViolet(addin.Application); break;

				case "Google": LocalData.ServiceSearch("Google", "currentSearchLink,currentSearchSelection", addin.Application); break;
				case "YouTube": LocalData.ServiceSearch("YouTube", "currentYouTubeLink", addin.Application); break;

				case "AddQuiz": LocalData.InsertVioletTool(addin.Application, "QUIZ_INFO"); break;
				case "MindMap": LocalData.InsertVioletTool(addin.Application, "MINDMAP_INFO"); break;
				case "EditTool": LocalData.EditVioletTool(addin.Application); break;
				case "DeleteTool": LocalData.DeleteVioletTool(addin.Application); break;

				// ExportViolet uses mode 0 with no SCORM version and no zip; Scorm uses mode 1
				// with the selected version and zip choice.
				case "ExportViolet": LocalData.ConvertToViolet(addin.Application, 0, "", false); break;
				case "Scorm": LocalData.ConvertToViolet(addin.Application, 1, scoType == 0 ? "1.2" : "1.3", scoZip); break;
			}
		}

		/// <summary>
		/// The control tag names the library. USERS_PPT_LIB adds an info URL parameter, and
		/// SCHOOL_PPT_LIB adds the user's office id, which is empty if nobody has logged in. Ids
		/// starting with "Share" save the active presentation; others open one.
		/// </summary>
		public void onLibButtonsClick(IRibbonControl control)
		{
			string libSchool = "";
			if (control.Tag == "USERS_PPT_LIB") libSchool = "&libInfoUrl=http://api.portal.example/service/getbestlib";
			if (control.Tag == "SCHOOL_PPT_LIB") libSchool = "&libSchoolId=" + useroffice;

			if ((control.Id).StartsWith("Share"))
				RemoteData.LibrarySave(addin.Application.ActivePresentation, control.Tag, libSchool);
			else
				RemoteData.LibraryOpen(addin.Application, control.Tag, libSchool);
		}

		public void LoginViolet()
		{
			// A result of 1 from the plugin editor means login succeeded; anything else leaves all
			// user state unchanged.
			if (Utils.RunPluginEditor("Account", "accountPage=Login", "", "Đăng nhập portal.example") != 1) return;
			var userData = Utils.GetXmlOutput();
			userid = userData.GetAttribute("id");
			username = userData.GetAttribute("fullname");
			usergender = userData.GetAttribute("gender");
			useraddress = userData.GetAttribute("school");
			useroffice = userData.GetAttribute("office");
			userprovince = userData.GetAttribute("province");
			usersession = userData.GetAttribute("session");
			unreadMsg = int.Parse(userData.GetAttribute("unread"));

			// The avatar is always 32x32: a gender icon when the reply names no avatar, otherwise
			// the downloaded thumbnail. A failed download or decode is swallowed and leaves the
			// bitmap undrawn.
			userbmpavatar = new Bitmap(32, 32);
			var graphics = Graphics.FromImage(userbmpavatar);

			if (userData.GetAttribute("avatar") == "")
			{
				if (usergender == "male") graphics.DrawImage(Properties.Resources.Icon_AvatarMale, 0, 0, 32, 32);
				else graphics.DrawImage(Properties.Resources.Icon_AvatarFemale, 0, 0, 32, 32);
			}
			else
			{
				string tmp = Path.GetTempFileName();
				try
				{
					using (WebClient webClient = new WebClient())
						webClient.DownloadFile("http://d2.portal.example/uploads/thumbnails/avatar/" + userData.GetAttribute("avatar"), tmp);
					var img = new Bitmap(tmp);
					graphics.DrawImage(img, 0, 0, 32, 32);
					// The bitmap is disposed before File.Delete because GDI+ keeps a file-backed
					// bitmap's file locked.
					img.Dispose();
				}
				catch { }
				File.Delete(tmp);
			}

			// The 16x14 letter icon at (16,18) fills the lower-right corner of the 32x32 avatar.
			if (unreadMsg > 0) graphics.DrawImage(Properties.Resources.Icon_Letter, 16, 18, 16, 14);
			graphics.Dispose();

			// Invalidation makes Office re-query the login-dependent getters, and the keep-alive
			// timer starts only after that.
			updateUserButtons();
			keepAliveTimer.Start();
		}

		void KeepAliveTimerTick(object sender, EventArgs e)
		{
			// Pings the service every four minutes while a user is logged in.
			Utils.RequestApi("user/noop", true);
		}

		/// <summary>
		/// Does nothing when not logged in. Otherwise it notifies the server, clears the name, id,
		/// session and avatar, and stops the timer. Gender, address, office, province and unreadMsg
		/// keep their old values.
		/// </summary>
		public void LogoutViolet()
		{
			if (username == "") return;
			Utils.RequestApi("user/logout", true);
			username = "";
			userid = "";
			usersession = "";
			userbmpavatar = null;
			keepAliveTimer.Stop();
		}

		/// <summary>
		/// Prompts for login only when needed and reports whether a user is logged in afterwards.
		/// </summary>
		public bool CheckLogin()
		{
			if (username == "") LoginViolet();
			return username != "";
		}

		/// <summary>
		/// Invalidates each control whose getter depends on login state; it calls into ribbon,
		/// which Ribbon_Load sets.
		/// </summary>
		public void updateUserButtons()
		{
			ribbon.InvalidateControl("Login");
			ribbon.InvalidateControl("Account");
			ribbon.InvalidateControl("Library");
			ribbon.InvalidateControl("LectureLib");
			ribbon.InvalidateControl("SpaceOpen");
			ribbon.InvalidateControl("SpaceSave");
			ribbon.InvalidateControl("Mailbox");
		}

		public void onCreateMessage(IRibbonControl control)
		{
			if (!CheckLogin()) return;
			// The return path is escaped twice: "/message/mailbox" becomes "%2Fmessage%2Fmailbox",
			// then "%252Fmessage%252Fmailbox".
			var mailbox = "http://portal.example/main/home/sid/sid/" + usersession + "/ret/" + Uri.EscapeDataString(Uri.EscapeDataString("/message/mailbox"));
			Utils.RunPluginEditor("Account", "accountPage=Message&mailboxUrl=" + mailbox, "", "Hỏi đáp góp ý với nhóm phát triển");
		}

		public void onUpdateSoftware(IRibbonControl control)
		{
			string message = "Bạn có muốn nâng cấp từ phiên bản Violet " + Utils.GetVersionLabel(currentVersion) + " lên thành Violet " + Utils.GetVersionLabel(newestVersion) + " không?";
			// This prompt has no owner window, unlike the one in RequireUpdate.
			if (MessageBox.Show(message, "Nâng cấp phần mềm", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) UpdateSoftware();
		}

		/// <summary>
		/// Buttons from GetMenuContent use the plugin node name as their id, which is passed on as
		/// the tool to insert.
		/// </summary>
		public void onAddVioletToolClick(IRibbonControl control)
		{
			if (!Utils.CheckVioletApp()) return;
			if (violetLocked) RequireUpdate(2);
			else LocalData.InsertVioletTool(addin.Application, control.Id);
		}

		public void onRefWebsiteClick(IRibbonControl control)
		{
			// About receives newestVersion, which is null when no update is known. UniKey and
			// TeamViewer run a bundled program named by the tag from the Support folder. Other
			// tags are URLs, opened directly unless a session exists and the URL is on the portal.
			// In that case the double-escaped target is wrapped in a session redirect.
			if (control.Id == "About") new AboutBox(newestVersion).ShowDialog();
			else if ((control.Id == "UniKey") || (control.Id == "TeamViewer")) Utils.ShellExecute(Utils.VioletPath + @"\Support\" + control.Tag, "");
			else if (usersession == "" || control.Tag.IndexOf("portal.example") == -1) Process.Start(control.Tag);
			else
			{
				string url1 = Uri.EscapeDataString(Uri.EscapeDataString(control.Tag));
				Process.Start("http://portal.example/main/home/sid?ret=" + url1 + "&sid=" + usersession);
			}
		}

		/// <summary>
		/// Builds the getContent markup for the reference menu from the children of Reference.xml.
		/// Each child becomes a separator or a button, with the child index in the id so ids stay
		/// unique. Attribute values are XML-escaped because they go inside markup, and each
		/// button's tag carries its URL to onRefWebsiteClick.
		/// </summary>
		public string GetRefContent(IRibbonControl control)
		{
			var violetPath = Utils.VioletPath;
			string refLink = Utils.GetRealFile(violetPath + @"\Lecture\Reference.xml");

			var xmlDoc = new System.Xml.XmlDocument();
			xmlDoc.Load(refLink);
			var xmlRefs = xmlDoc.DocumentElement;

			var strWriter = new StringBuilder("<menu xmlns=\"http://schemas.microsoft.com/office/2006/01/customui\" >");
			for (int index = 0; index < xmlRefs.ChildNodes.Count; index++)
			{
				var xmlRef = (System.Xml.XmlElement)xmlRefs.ChildNodes[index];
				if (xmlRef.GetAttribute("type") == "separator") strWriter.Append("<menuSeparator id=\"MenuRefSep" + index + "\" />");
				else
				{
					var name = System.Security.SecurityElement.Escape(xmlRef.GetAttribute("label"));
					var tips = System.Security.SecurityElement.Escape(xmlRef.GetAttribute("desc"));
					var link = System.Security.SecurityElement.Escape(xmlRef.GetAttribute("url"));
					var icon = System.Security.SecurityElement.Escape(violetPath + @"\Lecture\Plugin\RefIcons\" + xmlRef.GetAttribute("icon"));
					strWriter.Append("<button id=\"RefItem" + index + "\" label=\"" + name + "\" image=\"" + icon + "\" tag=\"" + link + "\" screentip=\"" + tips + "\" onAction=\"onRefWebsiteClick\" />");
				}
			}

			strWriter.Append("</menu>");
			return strWriter.ToString();
		}

		public string GetMenuContent(IRibbonControl control)
		{
			var violetPath = Utils.VioletPath;
			var pathPlugins = violetPath + @"\Lecture\Plugin\";
			// Tool entries come from the first child of Plugins.xml, and captions from a file of
			// &-separated name=caption pairs.
			string pgPath = Utils.GetRealFile(violetPath + @"\Lecture\Plugins.xml");
			string langPath = Utils.GetRealFile(violetPath + @"\Lecture\Language\Plugins\Vietnamese.txt");

			var dictLang = new Dictionary<string, string>();
			string[] langs = File.ReadAllText(langPath).Split('&');
			foreach (var lang in langs)
			{
				// Entries without '=' are skipped, and a repeated name makes Dictionary.Add throw.
				if (lang.IndexOf('=') != -1)
				{
					// Only the first two parts are kept, so "a=b=c" stores caption "b" for name
					// "a".
					string[] da = lang.Split('=');
					dictLang.Add(da[0], da[1]);
				}
			}

			var xmlDoc = new System.Xml.XmlDocument();
			xmlDoc.Load(pgPath);
			var xmlPlugins = xmlDoc.DocumentElement;

			var strWriter = new StringBuilder("<menu xmlns=\"http://schemas.microsoft.com/office/2006/01/customui\" >");
			for (int index = 0; index < xmlPlugins.FirstChild.ChildNodes.Count; index++)
			{
				var xmlPlugin = (System.Xml.XmlElement)xmlPlugins.FirstChild.ChildNodes[index];
				var name = xmlPlugin.GetAttribute("name");

				// These four plugin names never appear in this menu.
				if ((name == "vpShape") || (name == "vpText") || (name == "vpQuiz") || (name == "vpMindMap")) continue;
				if (xmlPlugin.GetAttribute("type") == "separator") strWriter.Append("<menuSeparator id=\"MenuToolSep" + index + "\" />");
				else
				{
					string icon = pathPlugins + "icons\\" + xmlPlugin.GetAttribute("icon");
					// A name without a caption entry is shown as the raw name.
					string caption = dictLang.ContainsKey(name) ? dictLang[name] : name;
					// The button id is the name of the plugin element's first child, which
					// onAddVioletToolClick passes on.
					strWriter.Append("<button id=\"" + xmlPlugin.FirstChild.Name + "\" label=\"" + caption + "\" onAction=\"onAddVioletToolClick\" image=\"" + icon + "\" />");
				}
			}

			strWriter.Append("</menu>");
			return strWriter.ToString();
		}

		//------ System -------

		public string GetCustomUI(string ribbonID)
		{
			// The same embedded markup is returned for every ribbonID.
			return GetResourceText("DrareNex.VioletRibbon.xml");
		}

		public void Ribbon_Load(IRibbonUI ribbonUI)
		{
			// If the version thread already found a newer version before the ribbon existed, the
			// Update button is refreshed here.
			this.ribbon = ribbonUI;
			if (newestVersion != null) ribbon.InvalidateControl("Update");
		}

		/// <summary>
		/// Matches the name case-insensitively against the manifest resources and returns the full
		/// text of the first match, or null when none matches.
		/// </summary>
		private static string GetResourceText(string resourceName)
		{
			var asm = System.Reflection.Assembly.GetExecutingAssembly();
			string[] resourceNames = asm.GetManifestResourceNames();
			for (int i = 0; i < resourceNames.Length; ++i)
			{
				if (string.Compare(resourceName, resourceNames[i], StringComparison.OrdinalIgnoreCase) == 0)
				{
					using (StreamReader resourceReader = new StreamReader(asm.GetManifestResourceStream(resourceNames[i])))
					{
						if (resourceReader != null) return resourceReader.ReadToEnd();
					}
				}
			}
			return null;
		}
	}
}
