/*
 * Connects open PowerPoint presentations to a remote lesson library and to a personal storage
 * space. To open a file, it runs a plugin editor dialog, downloads the chosen file with
 * DownloadDlg, unpacks it if it is a 7-Zip package, opens it and records the server's metadata as
 * presentation tags. To save, it packs the presentation together with its data folder, uploads it
 * with UploadDlg and writes the XML reply back into tags. Utils.processOutput holds the
 * pipe-separated result of the last RunPluginEditor call, so each caller splits it right after
 * that call returns 1. Files in the personal space are recognised by their temp folder, their name
 * prefix and their SpaceId tag.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Xml;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using Core = Microsoft.Office.Core;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace DrareNex
{
	class RemoteData
	{
		/// <summary>
		/// resourceUrl is the base for library downloads, uploads and preview updates; spaceUrl is
		/// the base for personal-space file and save requests.
		/// </summary>
		public static string resourceUrl = "http://api.lessonshare.example/resource/";
		public static string spaceUrl = "http://api.lessonshare.example/space/";
		/// <summary>
		/// Local copies of personal-space files carry this name prefix; GetFileId requires it, and
		/// UploadPresent and SaveToLocal strip exactly FilePrefix.Length characters from the name.
		/// </summary>
		public static string FilePrefix = "[Violet Space] ";
		/// <summary>
		/// Each personal-space file gets a temp folder named DirPrefix plus its file id, or
		/// DirPrefix plus "new" while it has not yet been uploaded.
		/// </summary>
		public static string DirPrefix = "vspace_";
		public static string LibPrefix = "VLibUp - ";
		public static string SpaceParam = "filter=ppt;pptx;pps&uploadType=ppt&defExt=pptx";

		/// <summary>
		/// Copies attributes of the reader's current element into presentation tags, so the reader
		/// must already be positioned on the entry element. Saved is then set to true so the added
		/// tags do not mark the document as changed. LibrarySave and ShowPresInfo later read these
		/// tags.
		/// </summary>
		public static void AttachVioletProp(PowerPoint.Presentation Pres, XmlReader info)
		{
			Pres.Tags.Add("VioletId", info.GetAttribute("id"));
			Pres.Tags.Add("VioletTitle", info.GetAttribute("title"));
			Pres.Tags.Add("VioletLesson", info.GetAttribute("lesson"));
			Pres.Tags.Add("VioletCatId", info.GetAttribute("cat_id"));
			Pres.Tags.Add("VioletSubject", info.GetAttribute("subject"));
			Pres.Tags.Add("VioletSource", info.GetAttribute("source"));
			Pres.Tags.Add("VioletAuthorId", info.GetAttribute("author_id"));
			Pres.Tags.Add("VioletAuthorName", info.GetAttribute("author_name"));
			Pres.Tags.Add("VioletAuthorAvatar", info.GetAttribute("author_avatar"));
			Pres.Tags.Add("VioletAuthorAddress", info.GetAttribute("author_address"));
			Pres.Tags.Add("VioletAuthorHomepage", info.GetAttribute("author_homepage"));
			Pres.Tags.Add("VioletDate", info.GetAttribute("date"));
			Pres.Tags.Add("VioletHit", info.GetAttribute("hit"));
			Pres.Tags.Add("VioletLike", info.GetAttribute("like"));
			Pres.Tags.Add("VioletInherit", info.GetAttribute("inherit"));
			Pres.Saved = Core.MsoTriState.msoTrue;
		}

		public static void LibraryOpen(PowerPoint.Application App, string libName, string extraParam)
		{
			// With returnId=true, the dialog's output is appended to the getfile request path
			// below as the entry reference.
			string param = "libName=" + libName + "&remember=1" + "&returnId=true" + extraParam;
			if (Utils.RunPluginEditor("Library", param, "", "Mở bài giảng từ thư viện") != 1)
				return;

			// Tải tập tin bài giảng về và mở nó lên
			string downInfo = Utils.RequestApi("resource/getfile/src/DrareNex/" + Utils.processOutput, false);
			// A null reader means the reply could not be parsed, and the open is silently
			// abandoned.
			XmlReader xTaiLieu = Utils.ParseXmlResponse(downInfo);
			if (xTaiLieu == null) return;

			// Only ppt and pptx entries are accepted, compared in lower case.
			string entryType = xTaiLieu.GetAttribute("type").ToLower();
			if (entryType != "ppt" && entryType != "pptx")
			{
				Utils.ShowError("PowerPoint không thể mở được định dạng file này: " + entryType);
				return;
			}

			// GetTempFileName creates an empty file, which the download dialog fills.
			string tempFile = Path.GetTempFileName();
			DownloadDlg frmDown = new DownloadDlg(resourceUrl + "download/entry_id/" + xTaiLieu.GetAttribute("id"),
												  tempFile, VioletRibbon.usersession);
			if (frmDown.ShowDialog() != DialogResult.OK)
				return;

			PowerPoint.Presentation Pres = null;
			// A non-empty player attribute marks the download as an archive. It is extracted into
			// a temp folder named after the temp file, and the player attribute gives the
			// presentation's path inside that folder.
			if (xTaiLieu.GetAttribute("player") != "")
			{
				// *** Interaction with VioletPackage - Lesson folder
				string folder = Path.GetTempPath() + Path.GetFileNameWithoutExtension(tempFile);
				if (!Directory.Exists(folder))
					Directory.CreateDirectory(folder);
				Utils.Run7Zip(tempFile, "x -y -o\"" + folder + "\"");
				string playerFile = Path.Combine(folder, xTaiLieu.GetAttribute("player"));
				// If the player path resolves outside the extraction folder, for example through
				// "..", or the file does not exist, the player is searched for inside the folder
				// instead.
				if (!IsInsideFolder(playerFile, folder) || !File.Exists(playerFile)) playerFile = Utils.FindPlayer(folder);
				// Opened read-only, untitled and with a window, so the presentation is not tied to
				// the downloaded file name.
				Pres = App.Presentations.Open(playerFile, Core.MsoTriState.msoTrue, Core.MsoTriState.msoTrue, Core.MsoTriState.msoTrue);
				// Points the presentation's data references at the extraction folder.
				LocalData.ChangeAbsoluteVioletBase(Pres, folder);
			}
			else Pres = App.Presentations.Open(tempFile, Core.MsoTriState.msoTrue, Core.MsoTriState.msoTrue, Core.MsoTriState.msoTrue);
			AttachVioletProp(Pres, xTaiLieu);
			File.Delete(tempFile);
		}

		private static bool IsInsideFolder(string path, string folder)
		{
			string fullPath = Path.GetFullPath(path);
			// Trimming and then appending one separator makes "C:\t\abc" the base, so
			// "C:\t\abcd\x.pptx" does not count as inside while "C:\t\abc\x.pptx" does.
			string baseDir = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
		}

		public static void LibrarySave(PowerPoint.Presentation Pres, string libName, string extraParam)
		{
			// Check if number of slides is not enough
			if (Pres.Slides.Count < 3)
			{
				Utils.ShowError("Nội dung còn quá ít chưa nên chia sẻ lên mạng");
				return;
			}

			// Create slide 1 image and post to server
			string image = Path.GetTempFileName();
			string optParams = "";
			string dlgTitle = "Chia sẻ bài giảng mới lên thư viện";
			// A non-empty VioletId means the presentation came from, or was already shared to, the
			// library. The owner updates the entry in mode 1; anyone else shares an inherited copy
			// in mode 2.
			if (Pres.Tags["VioletId"] != "")
			{
				bool isOwner = Pres.Tags["VioletAuthorId"] == VioletRibbon.userid;
				optParams += "&entryId=" + Pres.Tags["VioletId"]
													+ "&catId=" + Pres.Tags["VioletCatId"]
													+ "&lesson=" + Pres.Tags["VioletLesson"]
													+ "&mode=" + (isOwner ? "1" : "2");
				// VioletLesson must hold an integer, or int.Parse throws. A lesson number of 0 or
				// less sends the escaped title as lessonTitle.
				optParams += int.Parse(Pres.Tags["VioletLesson"]) <= 0 ? "&lessonTitle=" + Uri.EscapeDataString(Pres.Tags["VioletTitle"]) : "";
				dlgTitle = isOwner ? "Cập nhật lại bài giảng của bạn trên thư viện" : "Chia sẻ bài giảng được thừa kế từ tác giả " + Pres.Tags["VioletAuthorName"];
			}
			// A 280x210 image of slide 1 is passed to the Share dialog by its file path.
			Pres.Slides[1].Export(image, "jpg", 280, 210);
			if (Utils.RunPluginEditor("Library", "dlgName=Share&libName=" + libName + "&image=" + image + optParams + extraParam, "", dlgTitle) != 1)
			{
				File.Delete(image);
				return;
			}
			File.Delete(image);
			// Output fields are [0] update flag ("1" means update), [1] category id, [2] escaped
			// name, [3] lesson, [4] escaped source.
			string[] output = Utils.processOutput.Split('|');
			bool updated = output[0] == "1";
			string name = Uri.UnescapeDataString(output[2]);

			// Create a workspace for saving data
			string safeName = Utils.GetSafeFileName(name);
			string workingFolder = Path.GetTempPath() + LibPrefix + safeName;
			// Any leftover workspace with the same name is removed first, and deletion errors are
			// ignored.
			if (Directory.Exists(workingFolder)) { try { Directory.Delete(workingFolder, true); } catch { } }
			Directory.CreateDirectory(workingFolder);
			string imagesFolder = workingFolder + @"\images";
			Directory.CreateDirectory(imagesFolder);

			// Get slides preview
			string slideContent = "";
			// Every slide is exported as SlideN.JPG at 500x375, and the text of every text-bearing
			// shape is collected, one line per shape.
			for (int slides = 1; slides <= Pres.Slides.Count; slides++)
			{
				PowerPoint.Slide slide = Pres.Slides[slides];
				slide.Export(imagesFolder + @"\Slide" + slides + ".JPG", "jpg", 500, 375);
				for (int shapes = 1; shapes <= slide.Shapes.Count; shapes++)
				{
					PowerPoint.Shape shape = slide.Shapes[shapes];
					if (shape.HasTextFrame == Core.MsoTriState.msoTrue)
					{
						if (shape.TextFrame.HasText == Core.MsoTriState.msoTrue)
							slideContent += shape.TextFrame.TextRange.Text + "\n";
					}
				}
			}
			// Less than 60 characters of slide text aborts the share; the workspace folder is left
			// in place.
			if (slideContent.Length < 60)
			{
				Utils.ShowError("Nội dung còn quá ít chưa nên chia sẻ lên mạng");
				return;
			}

			// Create file to upload
			string saveTarget = workingFolder + @"\" + safeName + ".pptx";
			// Before the copy is written, the data base path is changed from the presentation's
			// folder to the target in the workspace.
			LocalData.ChangeVioletBase(Pres, Pres.Path, saveTarget);
			Pres.SaveCopyAs(saveTarget);

			string dirName = workingFolder + @"\" + LocalData.GetDataDirName(saveTarget);
			// When the copy has a data folder, the pptx and that folder are zipped together and
			// the zip is uploaded. pr_player still names the pptx, for example Bai1.pptx inside
			// Bai1.zip.
			if (Directory.Exists(dirName))
			{
				string downPackage = workingFolder + @"\" + safeName + ".zip";
				Utils.Run7Zip(saveTarget, "a -tzip -r0 \"" + downPackage + "\" \"" + dirName + "\"");
				saveTarget = downPackage;
			}

			// Update entry info
			UploadDlg updateForm = new UploadDlg(resourceUrl + "upload", saveTarget, "file");
			updateForm.parameters.Add("cat_id", output[1]);
			updateForm.parameters.Add("pr_name", name);
			updateForm.parameters.Add("pr_lesson", output[3]);
			updateForm.parameters.Add("pr_source", Uri.UnescapeDataString(output[4]));
			updateForm.parameters.Add("pr_player", safeName + ".pptx"); // Always use this
			updateForm.parameters.Add("pr_slides", Pres.Slides.Count.ToString());
			updateForm.parameters.Add("pr_content", slideContent);
			// An update sends the existing entry id; otherwise VioletId goes as pr_inherit, which
			// is empty for a brand-new share.
			updateForm.parameters.Add(updated ? "entry_id" : "pr_inherit", Pres.Tags["VioletId"]);
			updateForm.ShowDialog();

			// The reply's attributes replace the tags. The presentation is saved only if it
			// already has a file path.
			XmlReader info = Utils.ParseXmlResponse(updateForm.response);
			if (info == null) return;
			AttachVioletProp(Pres, info);
			if (Pres.Path != "") Pres.Save();

			// Create new thumb request to server
			string entryId = info.GetAttribute("id");
			string thumbPackage = workingFolder + @"\" + safeName + "_preview.zip";
			// All slide images are zipped and sent as the preview of the new or updated entry.
			Utils.Run7Zip(imagesFolder, "a -tzip -r0 \"" + thumbPackage + "\"");
			updateForm = new UploadDlg(resourceUrl + "updatePreview", thumbPackage, "file");
			updateForm.parameters.Add("entry_id", entryId);
			updateForm.ShowDialog();

			Process.Start("http://lessonshare.example/main/entry/showglobal/entry_id/" + entryId);

			try { Directory.Delete(workingFolder, true); } catch { }
		}

		public static void ShowPresInfo(PowerPoint.Presentation Pres)
		{
			if (Pres.Tags["VioletId"] == "")
			{
				Utils.ShowError("Không có thông tin thư viện trong tài liệu này");
				return;
			}

			new DocInfoDlg(Pres).ShowDialog();
		}

		public static string GetFileId(PowerPoint.Presentation Pres)
		{
			string remotePath = Path.GetTempPath() + DirPrefix;
			// Only presentations inside a DirPrefix temp folder whose names carry FilePrefix count
			// as personal-space files; for anything else an empty string is returned.
			if (Pres.Path.StartsWith(remotePath) && Pres.Name.StartsWith(FilePrefix))
				return Pres.Tags["SpaceId"];
			return "";
		}

		public static void SpaceOpen(PowerPoint.Application App)
		{
			if (Utils.RunPluginEditor("Space", SpaceParam + "&checkExisted=1", "", "Mở bài giảng từ kho lưu trữ cá nhân") == 1)
			{
				// Output fields used here are [0] file id and [2] escaped file name.
				string[] output = Utils.processOutput.Split('|');
				string fileId = output[0];

				// Check duplicate
				foreach (PowerPoint.Presentation Pres in App.Presentations)
				{
					// Comparing file ids stops the same space file from being opened twice.
					if (GetFileId(Pres) == fileId)
					{
						Utils.ShowError("Tài liệu này đã được mở ra rồi");
						return;
					}
				}

				// Download from server to newly created folder
				string downUrl = spaceUrl + "file?userid=" + VioletRibbon.userid;
				string downPath = Path.GetTempPath() + DirPrefix + fileId;
				// The download keeps FilePrefix. lectureFile, the name without the prefix, is
				// where a package's presentation lands after extraction.
				string downFile = downPath + @"\" + FilePrefix + Uri.UnescapeDataString(output[2]);
				if (!Directory.Exists(downPath)) Directory.CreateDirectory(downPath);
				DownloadDlg frmDown = new DownloadDlg(downUrl + "&id=" + fileId, downFile, "");
				if (frmDown.ShowDialog() != DialogResult.OK) return;

				// Decompress package file to another place
				string lectureFile = downPath + @"\" + Uri.UnescapeDataString(output[2]);
				ProcessPackageFile(downFile, lectureFile);
				// Opened editable and titled, so saving writes back to downFile inside the
				// DirPrefix folder.
				PowerPoint.Presentation opened = App.Presentations.Open(downFile, Core.MsoTriState.msoFalse, Core.MsoTriState.msoFalse, Core.MsoTriState.msoTrue);
				opened.Tags.Add("SpaceId", fileId);
				// Adding the tag dirties the document, so Saved is reset afterwards.
				opened.Saved = Core.MsoTriState.msoTrue;
			}
		}

		public static void SpaceSave(PowerPoint.Presentation Pres)
		{
			string url = spaceUrl + "save?userid=" + VioletRibbon.userid + "&sid=" + VioletRibbon.usersession;
			string fileId = GetFileId(Pres);
			if (fileId != "") // File already transfered, just save and update it ...
			{
				if (Pres.Saved == Core.MsoTriState.msoTrue) return; // No changes, return immediatly
				// The tag is removed before saving, so the saved and uploaded file does not carry
				// SpaceId. On upload failure the tag is restored and the document is marked
				// unsaved, so a later save tries again.
				Pres.Tags.Delete("SpaceId");
				Pres.Save();
				if (UploadPresent(Pres, url + "&fileid=" + fileId) == "") { Pres.Tags.Add("SpaceId", fileId); Pres.Saved = Core.MsoTriState.msoFalse; return; }
			}
			else // This is a new document, determine where to save
			{
				// Output [1] is the target directory and [2] the escaped name, which is sent still
				// escaped in the request.
				if (Utils.RunPluginEditor("Space", SpaceParam + "&confirmOverwrite=1", "", "Lưu bài giảng vào kho lưu trữ cá nhân") != 1) return;
				string[] output = Utils.processOutput.Split('|');
				string localPath = Path.GetTempPath() + DirPrefix + "new";
				// Saving under the DirPrefix "new" folder with FilePrefix lets GetFileId recognise
				// the file once the tag is added below.
				string localFile = localPath + @"\" + FilePrefix + Uri.UnescapeDataString(output[2]);
				if (!Directory.Exists(localPath)) Directory.CreateDirectory(localPath);
				Pres.SaveAs(localFile);
				fileId = UploadPresent(Pres, url + "&dir=" + output[1] + "&name=" + output[2]);
				if (fileId == "") { Pres.Saved = Core.MsoTriState.msoFalse; return; }
			}
			// The tag is added only after a successful upload, and Saved is reset so the tag
			// itself does not count as a change.
			Pres.Tags.Add("SpaceId", fileId);
			Pres.Saved = Core.MsoTriState.msoTrue;
		}

		public static string UploadPresent(PowerPoint.Presentation Pres, string saveRequest)
		{
			// The upload copy sits next to the presentation under its name without FilePrefix, so
			// the server receives the plain name.
			string saveFile = Pres.Path + @"\" + Pres.Name.Substring(FilePrefix.Length);
			File.Copy(Pres.FullName, saveFile);
			string dataPath = LocalData.GetDataPath(Pres);
			// With a data folder, a package zip is uploaded instead of the bare copy; both
			// temporary files are deleted after the dialog closes.
			string uploadFile = Directory.Exists(dataPath) ? CreatePackageFile(saveFile, dataPath) : saveFile;
			UploadDlg frmUploader = new UploadDlg(saveRequest, uploadFile, "data");
			frmUploader.ShowDialog();
			File.Delete(saveFile);
			if (uploadFile != saveFile) File.Delete(uploadFile);

			XmlReader info = Utils.ParseXmlResponse(frmUploader.response);
			// The server's entry id, or an empty string when the reply does not parse.
			return info != null ? info.GetAttribute("id") : "";
		}

		// Create special zip package for DrareNex
		public static string CreatePackageFile(string presentFile, string dataPath)
		{
			// The PkgInfo file is added to every package; ProcessPackageFile looks for it to tell
			// packages from plain presentations.
			string infoFile = Utils.VioletPath + @"\Support\PkgInfo";
			string tempFile = Path.GetTempPath() + Path.GetRandomFileName() + ".zip";
			Utils.Run7Zip(presentFile, "a -tzip -r0 \"" + tempFile + "\" \"" + dataPath + "\" \"" + infoFile + "\"");
			return tempFile;
		}

		// Extract package from downloaded file and restore the original presentation
		public static void ProcessPackageFile(string filename, string playerName)
		{
			bool isPackage = false;
			// Lists the archive and scans 7-Zip's listing lines. Group 4 is the entry name, and
			// only an entry named exactly PkgInfo marks a package.
			Process Zip = Utils.Run7Zip(filename, "l", true);
			while (!Zip.StandardOutput.EndOfStream)
			{
				string line = Zip.StandardOutput.ReadLine();
				Match m = Regex.Match(line, @"^[0-9]+\-[0-9]+\-[0-9]+ [0-9]+:[0-9]+:[0-9]+ (.....) +([0-9]+) +([0-9]+)?  (.*)$");
				if (m.Success && m.Groups[4].Value == "PkgInfo") isPackage = true;
			}
			// The process is waited on only after its output has been read to the end.
			Zip.WaitForExit();
			Zip.Close();
			if (!isPackage) return;

			// Example: "[Violet Space] Bai1.pptx" is renamed to "...pptx.zip" and extracted into
			// its folder, giving Bai1.pptx and its data folder. Bai1.pptx is then moved back to
			// the prefixed name.
			File.Delete(filename + ".zip");
			File.Move(filename, filename + ".zip");
			string tempPath = Path.GetDirectoryName(filename);
			Utils.Run7Zip(filename + ".zip", "x -y -o\"" + tempPath + "\"");
			File.Move(playerName, filename);
		}

		public static void SaveToLocal(PowerPoint.Presentation Pres)
		{
			// Determine local save path
			string saveName = Pres.Name.Substring(RemoteData.FilePrefix.Length);
			string defPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			Core.FileDialog SaveFileDialog = Pres.Application.get_FileDialog(Core.MsoFileDialogType.msoFileDialogSaveAs);
			SaveFileDialog.InitialFileName = Path.Combine(defPath, saveName);
			SaveFileDialog.Title = "Save Violet Space File As...";
			// Show returns -1 when the user confirms a file name.
			if (SaveFileDialog.Show() == -1)
			{
				// User returned with a filename
				// Save to the new file name
				LocalData.ChangeVioletBase(Pres, Pres.Path, SaveFileDialog.SelectedItems.Item(1));
				Pres.Tags.Delete("SpaceId");
				SaveFileDialog.Execute();
			}
		}
	}
}
