/*
 * Tests the rules that the export, data-moving, unpacking, update and test-generation code must
 * follow. Each test drives the shared Env helper to set up a presentation, a program folder or
 * canned dialog answers, runs the real code, and then reads back the XML, files, shape properties
 * or Word text it produced. Tests that change shared state (culture, registered folder, release
 * file) restore it in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Office.Core;
using ShockwaveFlashObjects;
using Xunit;
using Word = Microsoft.Office.Interop.Word;

namespace DrareNex.Tests
{
	// The rules that the jobs rest on.
	public class RuleTests
	{
		/// <summary>
		/// xUnit builds a new instance for every test, so Env is reset before each Fact.
		/// </summary>
		public RuleTests() { Env.Reset(); }

		/// <summary>
		/// Spliced into Shape markup for Env.Open so that the shape is built as an OLE control with
		/// the Shockwave Flash ProgID.
		/// </summary>
		const string Flash = "Type=\"msoOLEControlObject\" OLEFormat.ProgID=\"ShockwaveFlash.ShockwaveFlash.10\"";

		/// <summary>
		/// Throws if the file is missing or is not well-formed XML, which fails the test at that
		/// point.
		/// </summary>
		static XmlDocument Load(string file)
		{
			var doc = new XmlDocument();
			doc.Load(file);
			return doc;
		}

		/// <summary>
		/// Creates any missing parent folders first. It returns the path so that calls can be
		/// nested, as in the package tests.
		/// </summary>
		static string Write(string file, string text)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, text);
			return file;
		}

		// ffmpeg's answer as Violet's own ffmpeg prints it, from a Violet folder of this test.
		[Fact]
		public void FFMpegOutputGivesDurationAndSizeOrNothing()
		{
			// A private copy of the program folder lets the test swap in its own ffmpeg without
			// touching the shared one.
			string violet = Env.Temp();
			File.Copy(Path.Combine(Env.Violet, "ViOLET.exe"), Path.Combine(violet, "ViOLET.exe"));
			string output = Path.Combine(violet, "output.txt");
			// The stub is a shell script that prints the chosen text to standard error, so each
			// report the test writes to output.txt becomes ffmpeg's answer.
			Write(Path.Combine(violet, "Support", "ffmpeg.exe"), "#!/bin/sh\ncat \"" + output + "\" >&2\n");
			System.Diagnostics.Process.Start("chmod", "+x \"" + violet + "/Support/ffmpeg.exe\"").WaitForExit();
			// Points the code at the temporary folder; the call with no argument in finally undoes
			// this.
			Env.Register(violet);
			// Saved so that finally can put the thread culture back for later tests.
			var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			try
			{
				// Read alike where a comma separates decimals, as in Vietnamese.
				System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("vi-VN");
				// Duration 00:01:30.50 should give 60 + 30 + 0.5 = 90.5 seconds even under vi-VN,
				// and the stream line's 640x480 should give the size.
				File.WriteAllText(output, "Input #0, flv, from 'a.flv':\n  Duration: 00:01:30.50, start: 0.000000, bitrate: 200 kb/s\n    Stream #0.0: Video: flv, yuv420p, 640x480, 25.00 tb(r)\n");
				int width = 0, height = 0;
				Utils.FFMpegGetVideoSize("a.flv", ref width, ref height);
				Assert.Equal(90.5f, Utils.FFMpegGetVideoTime("a.flv"));
				Assert.Equal(new[] { 640, 480 }, new[] { width, height });

				// A report with no size and a Duration of N/A should give 0 seconds.
				File.WriteAllText(output, "a.txt: Invalid data found when processing input\n  Duration: N/A\n");
				// Width is preset to 7 and height still holds 480, so the assertion shows that
				// neither ref argument is written when no size is found.
				width = 7;
				Utils.FFMpegGetVideoSize("a.txt", ref width, ref height);
				Assert.Equal(0f, Utils.FFMpegGetVideoTime("a.txt"));
				Assert.Equal(new[] { 7, 480 }, new[] { width, height });
			}
			finally { Env.Register(); System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
		}

		[Fact]
		public void ExportMapsAnimationsLinesShapesAndMergesEmbeddedPackages()
		{
			// Two animated text boxes (one advancing on time, one with a numeric entry effect), a
			// line with only a begin arrow, a weighted, transparent oval, and two players whose
			// Base folders are packages.
			var pres = Env.Open("<Slide>"
				+ "<Shape Type=\"msoTextBox\" Name=\"T1\" Width=\"200\" Height=\"40\" Text=\"Bay vào\" AnimationSettings.Animate=\"msoTrue\" AnimationSettings.EntryEffect=\"ppEffectFlyFromLeft\" AnimationSettings.AdvanceMode=\"ppAdvanceOnTime\"/>"
				+ "<Shape Type=\"msoTextBox\" Name=\"T2\" Width=\"200\" Height=\"40\" Text=\"Cắt\" AnimationSettings.Animate=\"msoTrue\" AnimationSettings.EntryEffect=\"257\"/>"
				+ "<Shape Type=\"msoLine\" Name=\"L\" Left=\"100\" Top=\"100\" Width=\"216\" Height=\"54\" Line.BeginArrowheadStyle=\"msoArrowheadTriangle\"/>"
				+ "<Shape Type=\"msoAutoShape\" AutoShapeType=\"msoShapeOval\" Name=\"O\" Width=\"72\" Height=\"54\" Line.Weight=\"3\" Fill.Transparency=\"0.25\"/>"
				+ "<Shape " + Flash + " Name=\"P\" Width=\"666\" Height=\"466\" Movie=\"Lesson_data\\Pkg\\Player.swf?nobkgnd=true\" Base=\"Lesson_data\\Pkg\"/>"
				+ "<Shape " + Flash + " Name=\"Q\" Width=\"666\" Height=\"466\" Movie=\"Lesson_data\\Bad\\Player.swf\" Base=\"Lesson_data\\Bad\"/>"
				+ "</Slide>");
			string pkg = Path.Combine(pres.Path, "Lesson_data", "Pkg");
			foreach (string file in new[] { "Player.swf", "Data/pic.png", "Data/q.png", "Data/a.png", "Data/s.mp3" }) Write(Path.Combine(pkg, file), file);
			// The scenario refers to its files by backslash paths relative to the package folder.
			Write(Path.Combine(pkg, "Scenario.xvl"), "<LECTURE_INFO><SECTION_INFO><ITEM_INFO><IMAGE left=\"100\" top=\"50\" width=\"200\" height=\"100\" url=\"Data\\pic.png\"/>"
				+ "<PLUGIN left=\"0\" top=\"0\"><QUIZ_INFO image=\"Data\\q.png\"><ANSWER image2=\"Data\\a.png\"/></QUIZ_INFO><LANG><L file_1=\"Data\\s.mp3\"/></LANG></PLUGIN></ITEM_INFO></SECTION_INFO></LECTURE_INFO>");
			string bad = Path.Combine(pres.Path, "Lesson_data", "Bad");
			Write(Path.Combine(bad, "Player.swf"), "");
			Write(Path.Combine(pres.Path, "secret.png"), "secret");
			// This url climbs two levels from the Bad package to the presentation folder, where
			// secret.png lies.
			Write(Path.Combine(bad, "Scenario.xvl"), "<LECTURE_INFO><SECTION_INFO><ITEM_INFO><IMAGE url=\"..\\..\\secret.png\"/></ITEM_INFO></SECTION_INFO></LECTURE_INFO>");
			// Any message starting with "Lỗi hình" is answered Ignore, and every other message is
			// answered No.
			Env.Answer = text => text.StartsWith("Lỗi hình") ? DialogResult.Ignore : DialogResult.No;

			string dir = Env.Temp();
			var doc = new XmlDocument();
			doc.Load(Path.Combine(Utils.VioletPath, "Lecture", "Plugins.xml"));
			// usingFileNode is static, so it is set on the type from the program's Plugins.xml
			// before the save runs.
			SaveProgress.usingFileNode = (XmlElement)doc.DocumentElement.LastChild.ChildNodes[1];
			var progress = new SaveProgress { imageExt = "jpg", videoExt = "mp4" };
			progress.Show();
			progress.SaveToXVL(pres, dir + "\\Bai.xvl", false);

			// The single ITEM_INFO is the exported slide.
			var page = (XmlElement)Load(Path.Combine(dir, "Bai.xvl")).SelectSingleNode("/LECTURE_INFO/SECTION_INFO/ITEM_INFO");
			var texts = page.SelectNodes("TEXT").Cast<XmlElement>().ToList();
			// TEXT nodes appear in shape order, T1 then T2.
			Assert.Equal(new[] { "2,0", "1,0" }, texts.Select(t => t.GetAttribute("animation")));
			// GetAttribute returns an empty string for a missing attribute, so T2 has no
			// autoanimate.
			Assert.Equal(new[] { "true", "" }, texts.Select(t => t.GetAttribute("autoanimate")));
			// The two text boxes' pictures are the same, and share one file.
			var pictures = page.SelectNodes("IMAGE[starts-with(@url, 'Bai files\\Image-')]").Cast<XmlElement>().ToList();
			// Generated pictures go to a folder named after the output file ("Bai" gives "Bai
			// files").
			Assert.Equal(2, pictures.Count);
			Assert.Equal(pictures[0].GetAttribute("url"), pictures[1].GetAttribute("url"));

			// A line with only a begin arrow has its ends swapped (type 8); an oval is shape type 2.
			var shapes = page.SelectNodes("PLUGIN/SHAPE_INFO/OBJECT_INFO").Cast<XmlElement>().ToList();
			// shapes[0] is the line and shapes[1] is the oval.
			Assert.Equal(new[] { "8", "199.8", "46.6", "0", "0" }, new[] { "type", "x0", "y0", "x1", "y1" }.Select(a => shapes[0].GetAttribute(a)));
			Assert.Equal(new[] { "2", "4", "75" }, new[] { "type", "lineThick", "backTrans" }.Select(a => shapes[1].GetAttribute(a)));

			// The embedded package's nodes join the page with their files in the lecture's data folder.
			var image = (XmlElement)page.SelectSingleNode("IMAGE[@url='Bai files\\pic.png']");
			Assert.Equal("92.5", image.GetAttribute("left"));
			var quiz = page.SelectSingleNode("PLUGIN[QUIZ_INFO]");
			Assert.Equal("Bai files\\q.png", quiz.SelectSingleNode("QUIZ_INFO/@image").Value);
			Assert.Equal("Bai files\\a.png", quiz.SelectSingleNode("QUIZ_INFO/ANSWER/@image2").Value);
			Assert.Equal("Bai files\\s.mp3", quiz.SelectSingleNode("LANG/L/@file_1").Value);
			// The package's files are copied into the output folder as well as having their urls
			// rewritten.
			Assert.True(File.Exists(Path.Combine(dir, "Bai files", "s.mp3")));

			// A path that leaves its package is refused.
			Assert.Contains(Env.TakeShown(), t => t.Contains("Đường dẫn không hợp lệ: ..\\..\\secret.png"));
			Assert.Equal(8, page.ChildNodes.Count);
			// Besides the message, nothing outside the package is copied.
			Assert.False(File.Exists(Path.Combine(dir, "Bai files", "secret.png")));
		}

		[Fact]
		public void VioletBaseMovesWithThePresentationAndBecomesAbsolute()
		{
			// Paths under Lesson_data, one inside a package, one linked movie, and one Movie with
			// a query string.
			var pres = Env.Open("<Slide><Shape " + Flash + " Movie=\"Lesson_data\\hoa.swf\" Base=\"Lesson_data\"/>"
				+ "<Shape " + Flash + " Movie=\"Lesson_data\\Pkg\\Player.swf?nobkgnd=true\" Base=\"Lesson_data\\Pkg\"/>"
				+ "<Shape Type=\"msoMedia\" MediaType=\"ppMediaTypeMovie\" LinkFormat.SourceFullName=\"Lesson_data\\clip.mp4\"/>"
				+ "<Shape " + Flash + " Movie=\"Lesson_data\\bay.swf?_startFrame=5\" Base=\"Lesson_data\"/></Slide>");
			foreach (string file in new[] { "hoa.swf", "Pkg/Player.swf", "Pkg/Scenario.xvl", "clip.mp4", "bay.swf" }) Write(Path.Combine(pres.Path, "Lesson_data", file), file);
			// Marked saved so the final check shows that moving the base marks the presentation
			// modified.
			pres.Saved = MsoTriState.msoTrue;
			string dest = Env.Temp();
			// The new name Moi.pptx gives a data folder Moi_data. Lesson_data\hoa.swf becomes
			// Moi_data\hoa.swf, and any query string after the file name is kept.
			LocalData.ChangeVioletBase(pres, pres.Path, dest + "\\Moi.pptx");
			var shapes = pres.Slides[1].Shapes;
			Func<int, ShockwaveFlash> flash = i => (ShockwaveFlash)shapes[i].OLEFormat.Object;
			Assert.Equal(new[] { "Moi_data\\hoa.swf", "Moi_data" }, new[] { flash(1).Movie, flash(1).Base });
			Assert.Equal(new[] { "Moi_data\\Pkg\\Player.swf?nobkgnd=true", "Moi_data\\Pkg" }, new[] { flash(2).Movie, flash(2).Base });
			Assert.Equal("Moi_data\\clip.mp4", shapes[3].LinkFormat.SourceFullName);
			Assert.Equal("Moi_data\\bay.swf?_startFrame=5", flash(4).Movie);
			// Files are copied into the new data folder, including those inside packages.
			foreach (string file in new[] { "hoa.swf", "Pkg/Scenario.xvl", "clip.mp4" }) Assert.True(File.Exists(Path.Combine(dest, "Moi_data", file)), file);
			Assert.Equal(MsoTriState.msoFalse, pres.Saved);

			LocalData.ChangeAbsoluteVioletBase(pres, "/bai");
			Assert.Equal("file:////bai/Moi_data\\hoa.swf", flash(1).Movie);
			Assert.Equal(new[] { "file:////bai/Moi_data\\Pkg\\Player.swf?nobkgnd=true", "file:////bai/Moi_data\\Pkg" }, new[] { flash(2).Movie, flash(2).Base });
			Assert.Equal("/bai/Moi_data\\clip.mp4", shapes[3].LinkFormat.SourceFullName);
		}

		[Fact]
		public void OnlyASpacePackageIsUnpacked()
		{
			string dir = Env.Temp(), down = Env.Temp();
			Write(Path.Combine(dir, "Bai_data", "hoa.swf"), "swf");
			// A file with the package-style name but plain content.
			string plain = Write(Path.Combine(down, "[Violet Space] Bai.pptx"), "<Presentation/>");
			RemoteData.ProcessPackageFile(plain, down + "\\Bai.pptx");
			// Plain content is left unchanged, and no .zip is left behind.
			Assert.Equal("<Presentation/>", File.ReadAllText(plain));
			Assert.False(File.Exists(plain + ".zip"));

			// Bundles the presentation with its data folder, and the bundle is copied over the
			// downloaded name.
			string package = RemoteData.CreatePackageFile(Write(Path.Combine(dir, "Bai.pptx"), "<Presentation/>"), Path.Combine(dir, "Bai_data"));
			File.Copy(package, plain, true);
			RemoteData.ProcessPackageFile(plain, down + "\\Bai.pptx");
			// After processing, the downloaded file holds the presentation again and the data
			// folder sits beside the target Bai.pptx.
			Assert.Equal("<Presentation/>", File.ReadAllText(plain));
			Assert.True(File.Exists(Path.Combine(down, "Bai_data", "hoa.swf")));
		}

		[Fact]
		public void UpdateLevelTwoLocksEveryButton()
		{
			// level=2 in release.txt is the case under test. The file is deleted in finally so
			// that no other test reads it.
			File.WriteAllText(Path.Combine(Env.Data, "release.txt"), "version=9.1\nlevel=2\nsetup=Violet_Setup.exe\n");
			try
			{
				Env.Answer = text => DialogResult.No;
				var ribbon = Env.Ribbon(Env.Open("<Slide/>").Application);
				// The lock is waited for with Env.Until rather than read once.
				Assert.True(Env.Until(() => ribbon.violetLocked));
				// Clears the messages shown while locking, so that only the click's messages are
				// checked.
				Env.TakeShown();
				// A locked button shows the lock message instead of its own "no library info"
				// message.
				ribbon.onButtonsClick(new Control("PresInfo"));
				var shown = Env.TakeShown();
				Assert.Contains(shown, t => t.StartsWith("Phiên bản Violet này không còn sử dụng được nữa"));
				Assert.DoesNotContain(shown, t => t.StartsWith("Không có thông tin thư viện"));
			}
			finally { File.Delete(Path.Combine(Env.Data, "release.txt")); }
		}

		/// <summary>
		/// The dialog is shown modally, so it has finished writing into doc by the time the text is
		/// read. doc is returned so that callers can inspect fonts and highlights.
		/// </summary>
		static string Generate(string outline, out Word.Document doc)
		{
			var xml = new XmlDocument();
			xml.LoadXml(outline);
			doc = new Word.Document();
			new GenTestDlg(doc, xml.DocumentElement).ShowDialog();
			return doc.Content.Text;
		}

		[Fact]
		public void GenTestRendersEquationsTagsBlanksAndBreaks()
		{
			Word.Document doc;
			// Content mixes a ____ blank, an XML newline (&#10;), a literal \n\n, HTML tags and
			// latex(...) markup.
			string text = Generate("<test><q Id=\"5\" Type=\"blank-filling\" Question=\"Điền:\" Content=\"A ____ B&#10;C\\n\\nD &lt;b&gt;đậm&lt;/b&gt; x&lt;sup&gt;2&lt;/sup&gt; latex(a^(2)) = latex(b)\"><i Result=\"một\"/></q><q Id=\"6\" Type=\"true-false\" Question=\"Số 15 chia hết cho 3.\" Result=\"true\"/></test>", out doc);
			// The paper ends at the first form feed, and the answer key follows it.
			string paper = text.Substring(0, text.IndexOf('\f'));
			// "____" becomes "(1)" plus 17 no-break spaces and two spaces. &#10; becomes a line
			// break (\v), \n\n becomes one paragraph mark (\r), the tags are removed and
			// latex(...) is unwrapped.
			Assert.Contains("A (1)\u00A0" + new string('\u00A0', 16) + "  B\vC\rD đậm x2 a^(2) = b", paper);
			// Word's Characters collection is 1-based and IndexOf is 0-based, hence the +1.
			Func<string, Word.Font> font = s => doc.Content.Characters[text.IndexOf(s) + 1].Font;
			// Word reports true font flags as -1.
			Assert.Equal(-1, font("đậm").Bold);
			Assert.Equal(-1, font("2 a^").Superscript);
			Assert.Equal(4, doc.Content.OMaths.Count);
			// In the key, the blank's answer follows its number between spaces.
			Assert.Contains("(1)\u00A0  một  ", text.Substring(text.IndexOf('\f')));
			Assert.Equal(Word.WdColorIndex.wdBlack, doc.Content.Characters[text.LastIndexOf("một") + 1].HighlightColorIndex);
			// The key marks a true statement's "Đúng", though the paper's pass rewrote its Result.
			Assert.Equal(Word.WdColorIndex.wdBlack, doc.Content.Characters[text.LastIndexOf("Đúng") + 1].HighlightColorIndex);
			Assert.Equal(Word.WdColorIndex.wdNoHighlight, doc.Content.Characters[text.LastIndexOf("Sai") + 1].HighlightColorIndex);

			var range = doc.Content;
			range.Text = "E=mc2 và H2O.";
			// In "E=mc2 và H2O." character 5 is the 2 of mc2 and character 11 is the 2 of H2O.
			range.Characters[5].Font.Superscript = 1;
			range.Characters[11].Font.Subscript = 1;
			// The reverse pass turns superscript and subscript runs back into tags.
			GenTestDlg.RenderHTML(range);
			Assert.Equal("E=mc<sup>2</sup> và H<sub>2</sub>O.", range.Text);
			// Ids are joined with commas in document order.
			Assert.Equal("5,6", GenTestDlg.GetTestIdList(new XmlDocument { InnerXml = "<t><q Id=\"5\"/><q Id=\"6\"/></t>" }.DocumentElement));

			// An opening tag with no closing tag runs to the end of its text; what follows stays.
			text = Generate("<test><q Id=\"7\" Type=\"true-false\" Question=\"Số 15 &lt;i&gt;chia hết cho 3.\" Result=\"true\"/><q Id=\"8\" Type=\"true-false\" Question=\"Số 16 chia hết cho 4.\" Result=\"false\"/></test>", out doc);
			// The unclosed tag is removed and the rest of its text is kept.
			Assert.Contains("Câu 1: Số 15 chia hết cho 3.\rA.  Đúng", text);
			// The next question is numbered and printed normally.
			Assert.Contains("Câu 2: Số 16 chia hết cho 4.\rA.  Đúng", text);
		}
	}
}
