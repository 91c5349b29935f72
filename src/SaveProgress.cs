/*
 * Converts an open PowerPoint presentation into an XVL lecture, which is an XML file plus a
 * "<title> files" folder of exported images, copied or converted media and Flash files, while a
 * small window reports progress. SaveToXVL picks the folder names and calls WriteXVL. WriteXVL
 * sets the shared scale factors and the list of written files, then passes the master background,
 * an optional title slide and the remaining slides to CreatePageNode. CreatePageNode turns each
 * shape into a TEXT, PLUGIN, IMAGE or MEDIA element, or imports elements from a Flash scenario's
 * own XVL, and reuses an earlier file when a new one has identical bytes. The finished lecture is
 * then either packed by ViOLET.exe, after which the temporary output is deleted, or kept and
 * optionally opened.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Xml;
using System.IO;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using ShockwaveFlashObjects;

namespace DrareNex {
	/// <summary>
	/// Progress window for the conversion; lblAction shows the current step and progressSave counts
	/// slides. The caller sets the public fields before calling SaveToXVL.
	/// </summary>
	public class SaveProgress : Form {
		/// <summary>
		/// When true, SaveToXVL writes into a fresh data folder, runs the packer and then deletes
		/// the XVL file and that folder; when false the output stays on disk.
		/// </summary>
		public bool m_bAutoPack;
		/// <summary>
		/// Appended straight after "pak" or "dir" in the packer's arguments with no separator; the
		/// empty default adds nothing.
		/// </summary>
		public string m_strVersion = "";
		/// <summary>
		/// Extension given to converted movie files; the conversion itself is done by
		/// VideoConvertDlg.
		/// </summary>
		public string videoExt;
		/// <summary>
		/// Extension for exported pictures; any value other than "png" makes the export use the JPG
		/// format.
		/// </summary>
		public string imageExt;
		/// <summary>
		/// Maps each file name already written to the data folder to its byte length, so identical
		/// outputs can be shared; WriteXVL recreates it, so sharing spans one conversion,
		/// background and title page included.
		/// </summary>
		private Dictionary<string, long> fileList;
		/// <summary>
		/// Multipliers from slide points to the output coordinate space: 666x466 for normal pages
		/// and 800x600 while the title page is built.
		/// </summary>
		private float scalex, scaley;
		/// <summary>
		/// Slide master size in whole points, also used as the pixel size of every export.
		/// </summary>
		private int width, height;
		/// <summary>
		/// Static and shared by all instances; CopyNodeFromXVL reads it for PLUGIN elements, so it
		/// must be assigned before a Flash scenario is imported.
		/// </summary>
		public static XmlElement usingFileNode;
		/// <summary>
		/// Folder of the presentation file, set by SaveToXVL and used to locate Flash movies.
		/// </summary>
		private string sourcePath;
		
		/// <summary>
		/// Returns zero when the first count bytes of both arrays match.
		/// </summary>
		[DllImport("msvcrt.dll")]
		private static extern IntPtr memcmp(byte[] b1, byte[] b2, IntPtr count);
		public SaveProgress() {
			InitializeComponent();
		}
		/// <summary>
		/// Turns a path from an imported XVL into an absolute path and throws if it resolves
		/// outside folder. For example, folder C:\x with "..\y.png" gives C:\y.png, which fails the
		/// check.
		/// </summary>
		private static string ResolveInFolder(string folder, string relativePath) {
			string root = Path.GetFullPath(folder);
			// The trailing separator stops a sibling such as C:\xy\a.png from passing the prefix
			// test for C:\x.
			if(!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
				root += Path.DirectorySeparatorChar;
			string full = Path.GetFullPath(Path.Combine(root, relativePath));
			// An absolute relativePath replaces root in Path.Combine, so it is accepted only if it
			// lies inside the folder too.
			if(!full.StartsWith(root, StringComparison.OrdinalIgnoreCase))
				throw new Exception("Đường dẫn không hợp lệ: " + relativePath);
			return full;
		}
		/// <summary>
		/// Swaps the low and high colour bytes between Office's RGB value and the order the XVL
		/// expects. For example, 255 gives R=0, G=0, B=255 and returns 255*65536 = 16711680.
		/// </summary>
		private int RevertColor(int color) {
			int R = (color / 65536) & 255;
			int G = (color / 256) & 255;
			int B = (color / 1) & 255;
			color = (B * 65536) + (G * 256) + R;
			return color;
		}
		/// <summary>
		/// Byte-wise comparison of two files, used to find duplicate exports after their lengths
		/// already match.
		/// </summary>
		private bool FileEquals (string fileName1, string fileName2) {
			using(FileStream fs1 = new FileStream(fileName1, FileMode.Open))
			using(FileStream fs2 = new FileStream(fileName2, FileMode.Open))
				return StreamEquals(fs1, fs2);
		}
		/// <summary>
		/// Reads both streams in 4096-byte blocks and compares each block with memcmp. For example,
		/// two equal 5000-byte files compare 4096 bytes, then 904, then reach 0 and 0 and return
		/// true.
		/// </summary>
		private bool StreamEquals(Stream stream1, Stream stream2) {
			byte[] buffer1 = new byte[4096];
			byte[] buffer2 = new byte[4096];

			int read1, read2;
			do {
				read1 = stream1.Read(buffer1, 0, 4096);
				read2 = stream2.Read(buffer2, 0, 4096);

				if (read1 == 0 && read2 == 0)
					return true; // reached end of streams
				if (read1 != read2)
					return false; // one stream ended before the other

			} while (memcmp(buffer1, buffer2, new IntPtr(read2)) == IntPtr.Zero);
				
			return false; // Found a mismatch!
		}
		/// <summary>
		/// Maps a PowerPoint entry effect to the XVL animation code pair. Several directions share
		/// one code, such as the three fly-from-bottom effects.
		/// </summary>
		private string GetAnimation(PowerPoint.PpEntryEffect EntryEffect) {
			switch(EntryEffect) {
			case PowerPoint.PpEntryEffect.ppEffectBlindsHorizontal:
				return "3,0";
			case PowerPoint.PpEntryEffect.ppEffectBlindsVertical:
				return "3,1";
			case PowerPoint.PpEntryEffect.ppEffectBoxIn:
				return "4,0";
			case PowerPoint.PpEntryEffect.ppEffectBoxOut:
			case PowerPoint.PpEntryEffect.ppEffectCircleOut:
				return "4,1";
			case PowerPoint.PpEntryEffect.ppEffectCheckerboardAcross:
				return "10,0";
			case PowerPoint.PpEntryEffect.ppEffectCheckerboardDown:
				return "10,1";
			case PowerPoint.PpEntryEffect.ppEffectCrawlFromDown:
				return "5,0";
			case PowerPoint.PpEntryEffect.ppEffectCrawlFromLeft:
				return "5,1";
			case PowerPoint.PpEntryEffect.ppEffectCrawlFromRight:
				return "5,2";
			case PowerPoint.PpEntryEffect.ppEffectCrawlFromUp:
				return "5,3";
			case PowerPoint.PpEntryEffect.ppEffectFlyFromBottom:
			case PowerPoint.PpEntryEffect.ppEffectFlyFromBottomLeft:
			case PowerPoint.PpEntryEffect.ppEffectFlyFromBottomRight:
				return "2,3";
			case PowerPoint.PpEntryEffect.ppEffectFlyFromLeft:
				return "2,0";
			case PowerPoint.PpEntryEffect.ppEffectFlyFromRight:
				return "2,1";
			case PowerPoint.PpEntryEffect.ppEffectFlyFromTop:
			case PowerPoint.PpEntryEffect.ppEffectFlyFromTopLeft:
			case PowerPoint.PpEntryEffect.ppEffectFlyFromTopRight:
				return "2,2";
			case PowerPoint.PpEntryEffect.ppEffectPeekFromLeft:
				return "6,0";
			case PowerPoint.PpEntryEffect.ppEffectPeekFromRight:
				return "6,1";
			case PowerPoint.PpEntryEffect.ppEffectPeekFromUp:
				return "6,3";
			case PowerPoint.PpEntryEffect.ppEffectPeekFromDown:
				return "6,4";
			case PowerPoint.PpEntryEffect.ppEffectStripsLeftDown:
				return "11,0";
			case PowerPoint.PpEntryEffect.ppEffectStripsLeftUp:
				return "11,1";
			case PowerPoint.PpEntryEffect.ppEffectStripsRightUp:
				return "11,2";
			case PowerPoint.PpEntryEffect.ppEffectStripsRightDown:
				return "11,3";
			case PowerPoint.PpEntryEffect.ppEffectWipeDown:
				return "8,0";
			case PowerPoint.PpEntryEffect.ppEffectWipeLeft:
				return "8,1";
			case PowerPoint.PpEntryEffect.ppEffectWipeRight:
				return "8,2";
			case PowerPoint.PpEntryEffect.ppEffectWipeUp:
				return "8,3";
			case PowerPoint.PpEntryEffect.ppEffectZoomBottom:
			case PowerPoint.PpEntryEffect.ppEffectZoomCenter:
			case PowerPoint.PpEntryEffect.ppEffectZoomIn:
			case PowerPoint.PpEntryEffect.ppEffectZoomInSlightly:
			case PowerPoint.PpEntryEffect.ppEffectZoomOut:
			case PowerPoint.PpEntryEffect.ppEffectZoomOutSlightly:
				return "13,0";
			case PowerPoint.PpEntryEffect.ppEffectWheel1Spoke:
			case PowerPoint.PpEntryEffect.ppEffectWheel2Spokes:
			case PowerPoint.PpEntryEffect.ppEffectWheel3Spokes:
			case PowerPoint.PpEntryEffect.ppEffectWheel4Spokes:
			case PowerPoint.PpEntryEffect.ppEffectWheel8Spokes:
				return "9,0";
			case PowerPoint.PpEntryEffect.ppEffectAppear:
				return "1,0";
			case PowerPoint.PpEntryEffect.ppEffectSplitHorizontalIn:
				return "7,0";
			case PowerPoint.PpEntryEffect.ppEffectSplitHorizontalOut:
				return "7,1";
			case PowerPoint.PpEntryEffect.ppEffectSplitVerticalIn:
				return "7,3";
			case PowerPoint.PpEntryEffect.ppEffectSplitVerticalOut:
				return "7,4";
			case PowerPoint.PpEntryEffect.ppEffectWedge:
				return "12,0";
			}
			// Any effect not listed gets the same code as Appear.
			return "1,0";
		}
		/// <summary>
		/// Writes nothing for shapes without animation; "autoanimate" marks effects that start
		/// without waiting for a click.
		/// </summary>
		private void WriteAnimationInfo(XmlElement xmlNode, PowerPoint.AnimationSettings aniSettings) {
			if(aniSettings.Animate == Microsoft.Office.Core.MsoTriState.msoTrue) {
				xmlNode.SetAttribute("animation", GetAnimation(aniSettings.EntryEffect));
				if(aniSettings.AdvanceMode != PowerPoint.PpAdvanceMode.ppAdvanceOnClick)
				xmlNode.SetAttribute("autoanimate", "true");
			}
		}
		/// <summary>
		/// Imports every element of the first page of a Flash scenario's XVL into destNode, fitting
		/// it into the shape's box and copying the files it references into the data folder.
		/// </summary>
		private void CopyNodeFromXVL(string xvlFile, XmlDocument destDoc, XmlElement destNode, PowerPoint.Shape shape, string dataPath, string dataDir) {
			string strXVLPath = Path.GetDirectoryName(xvlFile);
			// The scenario is laid out on a 666x466 page, so these ratios shrink or stretch it to
			// the shape's size.
			float enlargeWidthRate = shape.Width / 666;
			float enlargeHeightRate = shape.Height / 466;
			XmlDocument srcDoc = new XmlDocument();
			// Keeps the loader from fetching external resources that the file references.
			srcDoc.XmlResolver = null;
			srcDoc.Load(xvlFile);
			// A leading BACKGROUND_INFO is skipped so the first page is used and not the
			// scenario's background.
			XmlNode itemNode = srcDoc.DocumentElement.FirstChild;
			if(itemNode.Name == "BACKGROUND_INFO")
				itemNode = itemNode.NextSibling;
			XmlNode contentNode = itemNode.FirstChild;
			for(int i = 0; i < contentNode.ChildNodes.Count; i++) {
				XmlElement node = (XmlElement)destDoc.ImportNode(contentNode.ChildNodes[i], true);

				float x = 0;
				float y = 0;
				if(node.HasAttribute("left"))
					x = float.Parse(node.GetAttribute("left"), System.Globalization.CultureInfo.InvariantCulture);
				if(node.HasAttribute("top"))
					y = float.Parse(node.GetAttribute("top"), System.Globalization.CultureInfo.InvariantCulture);
				// Positions go from scenario space to slide points and then through scalex/scaley.
				// For example, Left 100, Width 333 (rate 0.5) and child left 200 give x = 200; on
				// a 720-point slide that becomes 185.
				x = shape.Left + x * enlargeWidthRate;
				y = shape.Top + y * enlargeHeightRate;
				// A zero result is left unwritten, which matches an absent attribute.
				if(x != 0)
					node.SetAttribute("left", Math.Round(x * scalex, 1).ToString());
				if(y != 0)
					node.SetAttribute("top", Math.Round(y * scaley, 1).ToString());

				if(node.HasAttribute("width") && node.HasAttribute("height")) {
					float width = float.Parse(node.GetAttribute("width"), System.Globalization.CultureInfo.InvariantCulture) * enlargeWidthRate;
					float height = float.Parse(node.GetAttribute("height"), System.Globalization.CultureInfo.InvariantCulture) * enlargeHeightRate;
					node.SetAttribute("width", Math.Round(width * scalex, 1).ToString());
					node.SetAttribute("height", Math.Round(height * scaley, 1).ToString());
				}
				else {
					// Elements without an explicit size scale by percent, 100 by default; a value
					// still at 100 is not written.
					float xscale = 100;
					float yscale = 100;
					if(node.HasAttribute("xscale"))
						xscale = float.Parse(node.GetAttribute("xscale"), System.Globalization.CultureInfo.InvariantCulture);
					if(node.HasAttribute("yscale"))
						yscale = float.Parse(node.GetAttribute("yscale"), System.Globalization.CultureInfo.InvariantCulture);
					xscale *= enlargeWidthRate;
					yscale *= enlargeHeightRate;
					if(xscale != 100)
						node.SetAttribute("xscale", Math.Round(xscale * scalex, 1).ToString());
					if(yscale != 100)
						node.SetAttribute("yscale", Math.Round(yscale * scaley, 1).ToString());
				}
				// Files are copied flat by file name, so a later file with the same name from
				// another subfolder overwrites the earlier copy.
				if(node.Name == "IMAGE" || node.Name == "MEDIA") {
					string src = ResolveInFolder(strXVLPath, node.GetAttribute("url"));
					string file = Path.GetFileName(src);
					File.Copy(src, dataPath + file, true);
					node.SetAttribute("url", dataDir + "\\" + file);
				}
				// The plugin's first child name selects a rule string in usingFileNode; the second
				// child's first child carries "file_" attributes.
				if(node.Name == "PLUGIN") {
					string strName = node.FirstChild.Name;
					if(usingFileNode.HasAttribute(strName))
						ChangeXMLFileInfo((XmlElement)node.FirstChild, strXVLPath, usingFileNode.GetAttribute(strName), dataPath, dataDir);
					if(node.ChildNodes.Count > 1 && node.ChildNodes[1].ChildNodes.Count > 0)
						UpdateExtraNodeFiles(node.ChildNodes[1].FirstChild, strXVLPath, dataPath, dataDir);
				}
				destNode.AppendChild(node);
			}
		}
		/// <summary>
		/// Copies every file named by a "file_" attribute into the data folder and points the
		/// attribute at the copy.
		/// </summary>
		private void UpdateExtraNodeFiles(XmlNode langNode, string xvlPath, string dataPath, string dataDir) {
			for(int j = 0; j < langNode.Attributes.Count; j++) {
				XmlAttribute attr = langNode.Attributes[j];
				if(attr.Name.StartsWith("file_")) {
					string src = ResolveInFolder(xvlPath, attr.Value);
					string file = Path.GetFileName(src);
					File.Copy(src, dataPath + file, true);
					attr.Value = dataDir + "\\" + file;
				}
			}
		}
		/// <summary>
		/// infostr is a ";"-separated list of "Element.attribute" entries. For each entry whose
		/// element name matches this node, the attribute and its numbered variants are copied and
		/// rewritten. The method then recurses through every child node.
		/// </summary>
		private void ChangeXMLFileInfo(XmlElement node, string xvlPath, string infostr, string dataPath, string dataDir) {
			string[] strInfos = infostr.Split(';');
			foreach(string str in strInfos) {
				string[] strName = str.Split('.');
				if(node.Name != strName[0])
					continue;
				// For example, the entry "PIC.src" on a PIC node with src, src1 and srcX selects
				// src and src1.
				string[] strList = GetAttrList(strName[1], node);
				foreach(string str2 in strList) {
					// Skips the lone empty name returned when nothing matches, and attributes that
					// have no value.
					if(str2 == "" || node.GetAttribute(str2) == "")
						continue;
					string src = ResolveInFolder(xvlPath, node.GetAttribute(str2));
					string file = Path.GetFileName(src);
					File.Copy(src, dataPath + file, true);
					node.SetAttribute(str2, dataDir + "\\" + file);
				}
			}
			for(int i = 0; i < node.ChildNodes.Count; i++)
				ChangeXMLFileInfo((XmlElement)node.ChildNodes[i], xvlPath, infostr, dataPath, dataDir);
		}
		/// <summary>
		/// Collects attribute names equal to name or made of name followed by an integer.
		/// </summary>
		private string[] GetAttrList(string name, XmlElement node) {
			int tmp = 0;
			int n = name.Length;
			string attrlist = "";
			foreach(XmlAttribute attr in node.Attributes) {
				string str = attr.Name;
				if(str == name || (str.Length > n && str.Substring(0, n) == name && int.TryParse(str.Substring(n), out tmp)))
					attrlist += (attrlist == "" ? "" : ",") + str;
			}
			// With no matches the string is empty and Split returns one empty element, which the
			// caller skips.
			return attrlist.Split(',');
		}
		/// <summary>
		/// Fills the shape plugin's OBJECT_INFO with a type code, size, colours and line settings,
		/// plus the end points for lines. Sizes are in output units via scalex/scaley.
		/// </summary>
		private void CreateShapeNode(XmlElement shapeNode, XmlElement objNode, PowerPoint.Shape shape) {
			int shapeType = 0;
			if(shape.Type == Microsoft.Office.Core.MsoShapeType.msoAutoShape && shape.AutoShapeType == Microsoft.Office.Core.MsoAutoShapeType.msoShapeRectangle)
				shapeType = 1;
			if(shape.Type == Microsoft.Office.Core.MsoShapeType.msoAutoShape && shape.AutoShapeType == Microsoft.Office.Core.MsoAutoShapeType.msoShapeOval)
				shapeType = 2;
			if(shape.Type == Microsoft.Office.Core.MsoShapeType.msoAutoShape && shape.AutoShapeType == Microsoft.Office.Core.MsoAutoShapeType.msoShapeRoundedRectangle)
				shapeType = 4;
			float AX, AY, BX, BY;
			if(shape.Type == Microsoft.Office.Core.MsoShapeType.msoLine) {
				int nCount = shape.Nodes.Count;
				if(nCount >= 2) {
					// Node points are a 1-based [point, coordinate] array; the end points are
					// stored relative to the shape's top-left corner.
					AX = ((float[,])shape.Nodes[1].Points)[1, 1] - shape.Left;
					AY = ((float[,])shape.Nodes[1].Points)[1, 2] - shape.Top;
					BX = ((float[,])shape.Nodes[2].Points)[1, 1] - shape.Left;
					BY = ((float[,])shape.Nodes[2].Points)[1, 2] - shape.Top;
				}
				else {
					// A flipped line starts at the far edge. For example, a
					// horizontal flip puts the start at x = Width.
					int h = (shape.HorizontalFlip == Microsoft.Office.Core.MsoTriState.msoTrue) ? 1 : 0;
					int v = (shape.VerticalFlip == Microsoft.Office.Core.MsoTriState.msoTrue) ? 1 : 0;
					// For example, a 100x40 line flipped only horizontally gives A = (100, 0) and
					// B = (0, 40).
					AX = shape.Width * h;
					AY = shape.Height * v;
					BX = shape.Width - AX;
					BY = shape.Height - AY;
					nCount = 2;
				}
				if(shape.Line.EndArrowheadStyle == Microsoft.Office.Core.MsoArrowheadStyle.msoArrowheadNone &&
				   shape.Line.BeginArrowheadStyle == Microsoft.Office.Core.MsoArrowheadStyle.msoArrowheadNone)
					shapeType = 7;
				else if(shape.Line.EndArrowheadStyle != Microsoft.Office.Core.MsoArrowheadStyle.msoArrowheadNone &&
				        shape.Line.BeginArrowheadStyle != Microsoft.Office.Core.MsoArrowheadStyle.msoArrowheadNone)
					shapeType = 9;
				else {
					// With a single arrowhead, the ends are swapped when it sits at the start, so
					// the arrow is always written at x1/y1.
					if(shape.Line.BeginArrowheadStyle != Microsoft.Office.Core.MsoArrowheadStyle.msoArrowheadNone) {
						float tempX = AX;
						AX = BX;
						BX = tempX;
						float tempY = AY;
						AY = BY;
						BY = tempY;
					}
					shapeType = 8;
				}
				objNode.SetAttribute("x0", Math.Round(AX * scalex, 1).ToString());
				objNode.SetAttribute("y0", Math.Round(AY * scaley, 1).ToString());
				objNode.SetAttribute("x1", Math.Round(BX * scalex, 1).ToString());
				objNode.SetAttribute("y1", Math.Round(BY * scaley, 1).ToString());
				shapeNode.SetAttribute("pointNum", nCount.ToString());
			}
			
			// The weight in points times 4/3; for example, 1.5 gives 2. A hidden line gives 0.
			float lineWidth = (shape.Line.Visible == Microsoft.Office.Core.MsoTriState.msoTrue) ? (float)(shape.Line.Weight * 4.0 / 3.0) : 0;
			// Fill opacity as a percent; for example, Transparency 0.25 gives 75. A hidden fill
			// gives 0.
			float colorTrans = (shape.Fill.Visible == Microsoft.Office.Core.MsoTriState.msoTrue) ? 100 * (1 - shape.Fill.Transparency) : 0;
		
			objNode.SetAttribute("type", shapeType.ToString());
			objNode.SetAttribute("width", Math.Round(shape.Width * scalex, 1).ToString());
			objNode.SetAttribute("height", Math.Round(shape.Height * scaley, 1).ToString());
			objNode.SetAttribute("lineColor", RevertColor(shape.Line.ForeColor.RGB).ToString());
			objNode.SetAttribute("lineThick", Math.Round(lineWidth, 1).ToString());
			objNode.SetAttribute("backColor", RevertColor(shape.Fill.ForeColor.RGB).ToString());
			objNode.SetAttribute("backTrans", Math.Round(colorTrans, 1).ToString());
		}
		/// <summary>
		/// Builds the whole XVL document for the presentation and saves it to destFilePath. It
		/// returns false only when CreatePageNode or CreateTitlePageNode reports an abort.
		/// </summary>
		private bool WriteXVL(PowerPoint.Presentation present, string destFilePath, string destPath, string dataDir) {
			string dataPath = destPath + dataDir + "\\";
			XmlDocument doc = new XmlDocument();
			// Writes a file with only the declaration and root element so that it can be reloaded
			// as an XmlDocument; Close completes the open element.
			XmlTextWriter writer = new XmlTextWriter(destFilePath, Encoding.UTF8);
			writer.WriteStartDocument();
			writer.WriteStartElement("LECTURE_INFO");
			writer.Close();
			doc.Load(destFilePath);
			XmlElement lectureNode = doc.DocumentElement;
			lectureNode.SetAttribute("Title", present.Name.ToUpper());
			lectureNode.SetAttribute("Layout", "0");
			lectureNode.SetAttribute("Version", "1.6");

			fileList = new Dictionary<string, long>();
			PowerPoint.Slide slide = null;

			int total = present.Slides.Count;
			//get the size of the presentation
			width = (int)present.SlideMaster.Width;
			height = (int)present.SlideMaster.Height;
			scalex = 666f / width;
			scaley = 466f / height;
			// Always true, so the background page and the section's bkgnd flag are always written.
			bool bHasBk = true;
			if(bHasBk) {
				lblAction.Text = "Tạo hình nền...";
				lblAction.Update();
				CreateBkGndNode(present, lectureNode, destPath, dataDir);
			}
			int startIndex = 1;
			//creat title page node
			if(present.Slides[1].Layout == PowerPoint.PpSlideLayout.ppLayoutTitle) {
				// A first slide with the title layout becomes a full-screen cover at 800x600
				// scale; the normal scale is restored before the other slides.
				lblAction.Text = "Tạo trang bìa...";
				lblAction.Update();
				scalex = 800f / width;
				scaley = 600f / height;
				if(!CreateTitlePageNode(present.Slides[1], lectureNode, destPath, dataDir))
					return false;
				scalex = 666f / width;
				scaley = 466f / height;
				startIndex = 2;
			}
			// A single title slide produces no section at all.
			if(startIndex > total) {
				doc.Save(destFilePath);
				return true;
			}
			//creat section node
			XmlElement sectionNode = doc.CreateElement("SECTION_INFO");
			sectionNode.SetAttribute("label", present.Name);
			if(bHasBk)
				sectionNode.SetAttribute("bkgnd", "1");
			lectureNode.AppendChild(sectionNode);
			// The maximum is the full slide count, even when the title slide is handled
			// separately.
			progressSave.Maximum = total;
			progressSave.Step = 1;
			//write all items
			for(int j = startIndex; j <= total; j++) {
				progressSave.PerformStep();
				lblAction.Text = "Tạo trang " + j + "/" + total;
				lblAction.Update();
				slide = present.Slides[j];
				XmlElement itemNode = doc.CreateElement("ITEM_INFO");
				itemNode.SetAttribute("label", "Trang " + slide.SlideNumber);
				itemNode.SetAttribute("title", "");
				
				sectionNode.AppendChild(itemNode);
				// The slide position j becomes the page identifier used in file names and error
				// messages.
				if(!CreatePageNode(itemNode, slide.Shapes, j.ToString(), destPath, dataDir))
					return false;
			}
			lblAction.Text = "Lưu ra file XVL...";
			lblAction.Update();
			doc.Save(destFilePath);
			return true;
		}
		/// <summary>
		/// Adds one element per shape in shapes to itemNode, writing any needed files to the data
		/// folder. i names the page; identifiers beginning with "m" mark master pages. Returns
		/// false if the user chooses Abort on an error.
		/// </summary>
		public bool CreatePageNode(XmlElement itemNode, PowerPoint.Shapes shapes, string i, string destPath, string dataDir) {
			XmlDocument doc = itemNode.OwnerDocument;
			string dataPath = destPath + dataDir + "\\";
			for(int j = 1; j <= shapes.Count; j++) {
				try {
				PowerPoint.Shape shape = shapes[j];
				//Add TextBox;
				if(shape.Type == Microsoft.Office.Core.MsoShapeType.msoTextBox ||
				   shape.Type == Microsoft.Office.Core.MsoShapeType.msoPlaceholder && shape.TextFrame.HasText == Microsoft.Office.Core.MsoTriState.msoTrue ||
				   shape.Type == Microsoft.Office.Core.MsoShapeType.msoAutoShape && shape.Fill.Visible == Microsoft.Office.Core.MsoTriState.msoFalse && shape.Line.Visible == Microsoft.Office.Core.MsoTriState.msoFalse) {
				
					// On master pages, placeholders are skipped, because only their prompt text
					// would be exported.
					if(i.Substring(0, 1) == "m" && shape.Type == Microsoft.Office.Core.MsoShapeType.msoPlaceholder) continue;
					// Auto shapes without fill and line qualify above, but are dropped here when
					// they hold no text.
					if(shape.TextFrame.HasText == Microsoft.Office.Core.MsoTriState.msoFalse) continue;

					PowerPoint.TextRange textRange = shape.TextFrame.TextRange;
					PowerPoint.ParagraphFormat pageFormat = textRange.ParagraphFormat;
					// Paragraph breaks and vertical-tab line breaks both become "\n".
					string Text = textRange.Text.Replace("\r\n", "\n").Replace("\x0B", "\n").Replace("<", "&lt;");
					double dbVerticalAlign = 0;
					if(shape.TextFrame.VerticalAnchor == Microsoft.Office.Core.MsoVerticalAnchor.msoAnchorMiddle) dbVerticalAlign = 0.5;
					if(shape.TextFrame.VerticalAnchor == Microsoft.Office.Core.MsoVerticalAnchor.msoAnchorBottom) dbVerticalAlign = 1;
					// Shifts the top to where the text block sits inside the frame. For example,
					// Top 100, Height 200, text height 50 and middle anchoring give 175.
					double Top = shape.Top + (shape.Height - textRange.BoundHeight) * dbVerticalAlign;
					// A negative size falls back to 20 points. On a 540-point-high slide that
					// becomes about 17.3.
					double fontSize = (textRange.Font.Size < 0 ? 20 : textRange.Font.Size) * scaley;
					// Extra line height from the spacing multiple; for example, 1.5 at 17.3 gives
					// about 8.6.
					double leading = (pageFormat.SpaceWithin - 1) * fontSize;
					double lineSpace = (pageFormat.SpaceAfter + pageFormat.SpaceBefore) * fontSize;
					// Drops the seven-character "ppAlign" prefix; for example, ppAlignCenter gives
					// "Center".
					string align = pageFormat.Alignment.ToString().Substring(7);
					bool hasBullet = pageFormat.Bullet.Visible == Microsoft.Office.Core.MsoTriState.msoTrue && pageFormat.Bullet.Type != Microsoft.Office.Interop.PowerPoint.PpBulletType.ppBulletNone;
				
					XmlElement textNode = doc.CreateElement("TEXT");
					textNode.SetAttribute("left", Math.Round(shape.Left * scalex, 1).ToString());
					textNode.SetAttribute("top", Math.Round(Top * scaley, 1).ToString());
					textNode.SetAttribute("width", Math.Round(shape.Width * scalex, 1).ToString());
					textNode.SetAttribute("height", Math.Round(shape.Height * scaley, 1).ToString());
					// Attributes are written only when they differ from the defaults Arial, colour
					// 0 and size 16.
					if(textRange.Font.NameAscii != "Arial")
						textNode.SetAttribute("font", textRange.Font.NameAscii);
					if(textRange.Font.Color.RGB != 0)
						textNode.SetAttribute("color", RevertColor(textRange.Font.Color.RGB).ToString());
					if(textRange.Font.Bold == Microsoft.Office.Core.MsoTriState.msoTrue)
						textNode.SetAttribute("bold", "true");
					if(textRange.Font.Italic == Microsoft.Office.Core.MsoTriState.msoTrue)
						textNode.SetAttribute("italic", "true");
					if(textRange.Font.Underline == Microsoft.Office.Core.MsoTriState.msoTrue)
						textNode.SetAttribute("underline", "true");
					if(fontSize != 16)
						textNode.SetAttribute("size", Math.Round(fontSize, 1).ToString());
					if(leading != 0)
						textNode.SetAttribute("leading", Math.Round(leading, 1).ToString());
					if(lineSpace != 0)
						textNode.SetAttribute("lineSpace", Math.Round(lineSpace, 1).ToString());
					if(align != "left")
						textNode.SetAttribute("align", align);
					if(hasBullet)
						textNode.SetAttribute("bullet", "true");
					WriteAnimationInfo(textNode, shape.AnimationSettings);
					textNode.AppendChild(doc.CreateTextNode(Text));
					itemNode.AppendChild(textNode);
				}
				//Added Line
				else if(shape.Type == Microsoft.Office.Core.MsoShapeType.msoLine ||
				      shape.Type == Microsoft.Office.Core.MsoShapeType.msoAutoShape && shape.AutoShapeType == Microsoft.Office.Core.MsoAutoShapeType.msoShapeRectangle ||
				      shape.Type == Microsoft.Office.Core.MsoShapeType.msoAutoShape && shape.AutoShapeType == Microsoft.Office.Core.MsoAutoShapeType.msoShapeOval ||
				      shape.Type == Microsoft.Office.Core.MsoShapeType.msoAutoShape && shape.AutoShapeType == Microsoft.Office.Core.MsoAutoShapeType.msoShapeRoundedRectangle) {
					//can be added as shape plugin
					if(shape.Line.Pattern == Microsoft.Office.Core.MsoPatternType.msoPatternMixed &&
					   (shape.Line.Style == Microsoft.Office.Core.MsoLineStyle.msoLineStyleMixed || shape.Line.Style == Microsoft.Office.Core.MsoLineStyle.msoLineSingle) &&
					   (shape.Line.DashStyle == Microsoft.Office.Core.MsoLineDashStyle.msoLineDashStyleMixed || shape.Line.DashStyle == Microsoft.Office.Core.MsoLineDashStyle.msoLineSolid) &&
					   shape.Fill.Pattern == Microsoft.Office.Core.MsoPatternType.msoPatternMixed && shape.Fill.GradientStyle == Microsoft.Office.Core.MsoGradientStyle.msoGradientMixed && shape.Fill.TextureType == Microsoft.Office.Core.MsoTextureType.msoTextureTypeMixed &&
					   (shape.Line.EndArrowheadStyle == Microsoft.Office.Core.MsoArrowheadStyle.msoArrowheadNone || shape.Line.EndArrowheadStyle == Microsoft.Office.Core.MsoArrowheadStyle.msoArrowheadTriangle) &&
				       (shape.Line.BeginArrowheadStyle == Microsoft.Office.Core.MsoArrowheadStyle.msoArrowheadNone || shape.Line.BeginArrowheadStyle == Microsoft.Office.Core.MsoArrowheadStyle.msoArrowheadTriangle)) {
						// Only lines and boxes whose line and fill report the listed plain values,
						// and whose arrowheads are none or triangles, become shape plugins. Others
						// fall through and are exported as images.
						XmlElement pluginNode = doc.CreateElement("PLUGIN");
						pluginNode.SetAttribute("left", Math.Round(shape.Left * scalex, 1).ToString());
						pluginNode.SetAttribute("top", Math.Round(shape.Top * scaley, 1).ToString());
						pluginNode.SetAttribute("player", "vpShape\\VShape.swf");
						pluginNode.SetAttribute("editor", "vpShape\\VShapeE.swf");
						XmlElement shapeNode = doc.CreateElement("SHAPE_INFO");
						pluginNode.AppendChild(shapeNode);
						XmlElement objNode = doc.CreateElement("OBJECT_INFO");
						shapeNode.AppendChild(objNode);
						CreateShapeNode(shapeNode, objNode, shape);
						WriteAnimationInfo(pluginNode, shape.AnimationSettings);
						itemNode.AppendChild(pluginNode);
						continue;
					}
				}
				// The code below handles media, Flash and everything else as an exported file,
				// then writes one IMAGE or MEDIA element for it.
				string Type = "";
				string infoFile = "";
				string fileName = "";
				bool isSound = false;
				bool bAddFileToList = false;
				if(shape.Type == Microsoft.Office.Core.MsoShapeType.msoMedia) {
					if(shape.MediaType == Microsoft.Office.Interop.PowerPoint.PpMediaType.ppMediaTypeMovie) {
						// Movies must be linked files that exist; they are converted into the data
						// folder while a converter window sits below this form.
						if(!File.Exists(shape.LinkFormat.SourceFullName))
							throw new Exception("Thiếu file " + shape.LinkFormat.SourceFullName);
						Type = "MEDIA";
						fileName = "Movie-" + i + "-" + j + " (" + shape.Name + ")." + videoExt;
						infoFile = dataPath + fileName;
						VideoConvertDlg dlg = new VideoConvertDlg();
						dlg.Show(this);
						dlg.Top = this.Top + this.Height;
						// File names combine page id, shape index and shape name, so shapes never
						// collide before duplicate sharing.
						if(!dlg.FFMpegConvert(shape.LinkFormat.SourceFullName, infoFile))
							throw new Exception("Không chuyển đổi được video");
						bAddFileToList = true;
					}
					if(shape.MediaType == Microsoft.Office.Interop.PowerPoint.PpMediaType.ppMediaTypeSound) {
						if(!File.Exists(shape.SoundFormat.SourceFullName))
							throw new Exception("Thiếu file " + shape.SoundFormat.SourceFullName);
						Type = "MEDIA";
						fileName = "Sound-" + i + "-" + j + " (" + shape.Name + ").mp3";
						infoFile = dataPath + fileName;
						string soundPath = shape.SoundFormat.SourceFullName;
						// MP3 sounds are copied unchanged; other formats are converted to MP3.
						if(soundPath.EndsWith(".mp3", StringComparison.OrdinalIgnoreCase))
							File.Copy(soundPath, infoFile, true);
						else
							Utils.FFMpegConvert(shape.SoundFormat.SourceFullName, infoFile);
						// Sound elements get a fixed width of 180 further down.
						isSound = true;
					}
				}
				else if(shape.Type == Microsoft.Office.Core.MsoShapeType.msoOLEControlObject && shape.OLEFormat.ProgID.StartsWith("ShockwaveFlash")) {
					// Flash controls are resolved to a file through the presentation's folder.
					Type = "IMAGE";
					fileName = "Flash-" + i + "-" + j + " (" + shape.Name + ").swf";
					infoFile = dataPath + fileName;
					ShockwaveFlash flashObj = (ShockwaveFlash)shape.OLEFormat.Object;
					string strObjectFile = LocalData.GetObjectFile(flashObj, sourcePath);
					if(!File.Exists(strObjectFile))
						throw new Exception("Thiếu file " + strObjectFile);
					// A Player.swf with a Scenario.xvl beside it is replaced by the scenario's own
					// elements, and no element is written for the control.
					if(strObjectFile.EndsWith(@"\Player.swf", StringComparison.OrdinalIgnoreCase)) {
						string strXVLFile = strObjectFile.Substring(0, strObjectFile.LastIndexOf("\\")) + "\\Scenario.xvl";
						if(File.Exists(strXVLFile)) {
							CopyNodeFromXVL(strXVLFile, doc, itemNode, shape, dataPath, dataDir);
							continue;
						}
					}
					File.Copy(strObjectFile, infoFile, true);
				}
				else {
					if(shape.Type == Microsoft.Office.Core.MsoShapeType.msoPlaceholder) {
						// Reading picture brightness throws for placeholders that hold no picture;
						// those are skipped.
						try { float a = shape.PictureFormat.Brightness; }
						catch(Exception) { continue; }
					}
					// Shapes smaller than one point in either direction are skipped.
					if(shape.Width < 1 || shape.Height < 1) continue;
					Type = "IMAGE";
					string fileExtension = "png";
					if(shape.Type == Microsoft.Office.Core.MsoShapeType.msoPicture)
						fileExtension = imageExt;
					if(shape.Type == Microsoft.Office.Core.MsoShapeType.msoEmbeddedOLEObject && shape.OLEFormat.ProgID == "Paint.Picture")
						fileExtension = imageExt;
					fileName = "Image-" + i + "-" + j + " (" + shape.Name + ")." + fileExtension;
					infoFile = dataPath + fileName;
					// Pictures and embedded Paint images use imageExt; everything else is rendered
					// as PNG.
					PowerPoint.PpShapeFormat type = fileExtension  == "png" ? PowerPoint.PpShapeFormat.ppShapeFormatPNG : PowerPoint.PpShapeFormat.ppShapeFormatJPG;
					// The export size is the slide size in points, relative to the slide.
					shape.Export(infoFile, type, width, height, PowerPoint.PpExportMode.ppRelativeToSlide);
				}

				// Files with the same length are compared byte by byte. On a match, the new file
				// is deleted and the element points at the earlier one. For example, the same
				// 12345-byte image on slides 2 and 5 is stored once.
				FileInfo file = new FileInfo(infoFile);
				bool bFileExist = false;
				foreach(KeyValuePair<string, long> pair in fileList) {
					if(fileList[pair.Key] == file.Length && FileEquals(dataPath + pair.Key, dataPath + fileName)) {
						File.Delete(infoFile);
						fileName = pair.Key;
						bFileExist = true; break;
					}
				}
				// Only new files are registered, so every entry names a file that still exists.
				if(!bFileExist) fileList.Add(fileName, file.Length);
				XmlElement node = doc.CreateElement(Type);
				node.SetAttribute("left", Math.Round(shape.Left * scalex, 1).ToString());
				node.SetAttribute("top", Math.Round(shape.Top * scaley, 1).ToString());
				node.SetAttribute("width", isSound ? "180" : Math.Round(shape.Width * scalex, 1).ToString());
				node.SetAttribute("height", Math.Round(shape.Height * scaley, 1).ToString());
				node.SetAttribute("url", dataDir + "\\" + fileName);
				// Set only for converted videos. The playing time is read from the converted file,
				// or from the earlier identical file that the node now points at.
				if(bAddFileToList) {
					node.SetAttribute("time", Utils.FFMpegGetVideoTime(dataPath + fileName).ToString(System.Globalization.CultureInfo.InvariantCulture));
					node.SetAttribute("hideControl", "true");
					if(shape.AnimationSettings.Animate == Microsoft.Office.Core.MsoTriState.msoTrue)
						node.SetAttribute("autoPlay", "true");
				}
				WriteAnimationInfo(node, shape.AnimationSettings);
				itemNode.AppendChild(node);
				}
				catch(Exception ex) {
					string str = "Lỗi hình " + j + " trang " + i + ": " + ex.Message;
					// Abort stops the whole conversion and Ignore skips this shape. Retry
					// decrements j, so after the loop's increment the same shape is processed
					// again.
					DialogResult result = MessageBox.Show(this, str, null, MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Hand);
					if(result == DialogResult.Abort) return false;
					else if(result == DialogResult.Ignore) continue;
					else if(result == DialogResult.Retry) { j--; continue; }
				}
			}
			return true;
		}
		/// <summary>
		/// Builds the hidden cover section: a full-screen page with the master background at
		/// 800x600, then the master's shapes, then the slide's own shapes. The caller must set the
		/// 800x600 scale first.
		/// </summary>
		public bool CreateTitlePageNode(PowerPoint.Slide slide, XmlElement lectureNode, string destPath, string dataDir) {
			//deal with each shape of the slide
			XmlDocument doc = lectureNode.OwnerDocument;
			string dataPath = destPath + dataDir + "\\";

			XmlElement sectionNode2 = doc.CreateElement("SECTION_INFO");
			sectionNode2.SetAttribute("invisible", "true");
			sectionNode2.SetAttribute("coverpage", "true");
			sectionNode2.SetAttribute("label", "Trang bìa");
			lectureNode.AppendChild(sectionNode2);
			XmlElement titlePageNode = doc.CreateElement("ITEM_INFO");
			titlePageNode.SetAttribute("fullscreen", "true");
			titlePageNode.SetAttribute("label", "Trang bìa");
			titlePageNode.SetAttribute("title", "");
			sectionNode2.AppendChild(titlePageNode);
			try {
				// Any failure in the export is ignored, and the page is then built without a
				// background image.
				slide.Master.Background.Export(dataPath + "background_title.jpg", PowerPoint.PpShapeFormat.ppShapeFormatJPG, width, height, PowerPoint.PpExportMode.ppRelativeToSlide);
				XmlElement imageNode = doc.CreateElement("IMAGE");
				imageNode.SetAttribute("url", dataDir + "\\background_title.jpg");
				imageNode.SetAttribute("left", "0");
				imageNode.SetAttribute("top", "0");
				imageNode.SetAttribute("width", "800");
				imageNode.SetAttribute("height", "600");
				titlePageNode.AppendChild(imageNode);
			} catch {}
			// "master_title" begins with "m", so the master's placeholders are skipped.
			if(!CreatePageNode(titlePageNode, slide.Master.Shapes, "master_title", destPath, dataDir))
				return false;
			if(!CreatePageNode(titlePageNode, slide.Shapes, "1", destPath, dataDir))
				return false;
			return true;
		}
		/// <summary>
		/// Builds BACKGROUND_INFO from the slide master: its background exported as a 666x466 image
		/// and its non-placeholder shapes, with "master_slide" as the page id.
		/// </summary>
		public bool CreateBkGndNode(PowerPoint.Presentation present, XmlElement lectureNode, string destPath, string dataDir) {
			//deal with each shape of the slide
			XmlDocument doc = lectureNode.OwnerDocument;
			string dataPath = destPath + dataDir + "\\";
			XmlElement bkNode = doc.CreateElement("BACKGROUND_INFO");
			XmlElement bkItemNode = doc.CreateElement("ITEM_INFO");
			lectureNode.AppendChild(bkNode);
			bkNode.AppendChild(bkItemNode);
			try {
				present.SlideMaster.Background.Export(dataPath + "background.jpg", PowerPoint.PpShapeFormat.ppShapeFormatJPG, width, height, PowerPoint.PpExportMode.ppRelativeToSlide);
				XmlElement imageNode = doc.CreateElement("IMAGE");
				imageNode.SetAttribute("url", dataDir + "\\background.jpg");
				imageNode.SetAttribute("left", "0");
				imageNode.SetAttribute("top", "0");
				imageNode.SetAttribute("width", "666");
				imageNode.SetAttribute("height", "466");
				bkItemNode.AppendChild(imageNode);
			} catch {}
			if(!CreatePageNode(bkItemNode, present.SlideMaster.Shapes, "master_slide", destPath, dataDir))
				return false;
			return true;
		}
		/// <summary>
		/// Entry point. For example, "D:\Out\Lesson.pptx" gives folder "D:\Out\", title "Lesson",
		/// data folder "Lesson files" and output "D:\Out\Lesson.xvl". A path without a backslash
		/// does nothing.
		/// </summary>
		public void SaveToXVL(PowerPoint.Presentation present, string destFilePath, bool createZip) {
			int n = destFilePath.LastIndexOf("\\");
			if(n < 0) return;
			string folder = destFilePath.Substring(0, n + 1);
			string title = destFilePath.Substring(n + 1);
			int i = title.LastIndexOf(".");
			title = title.Substring(0, i);
			string dataDir = title + " files";
			destFilePath = folder + title + ".xvl";
			sourcePath = Path.GetDirectoryName(present.FullName);
			if(m_bAutoPack) {
				// Picks an unused folder name by appending a counter: "Lesson files1", then
				// "Lesson files2", and so on.
				int k = 0;
				string temp = dataDir;
				while(Directory.Exists(folder + dataDir))
					dataDir = temp + (++k);
				Directory.CreateDirectory(folder + dataDir);
				if(!WriteXVL(present, destFilePath, folder, dataDir))
					return;
				Process process = new Process();
				process.StartInfo.FileName = Utils.VioletPath + @"\ViOLET.exe";
				// Gives "/pack scormpak" or "/pack scormdir", followed by m_strVersion.
				process.StartInfo.Arguments = "/pack scorm" + (createZip ? "pak" : "dir") + m_strVersion + " \""+ folder + title + "\" \"" + destFilePath + "\"";
				process.Start();
				process.WaitForExit();
				// Once the packer exits, the XVL file and the data folder are deleted.
				File.Delete(destFilePath);
				Directory.Delete(folder + dataDir, true);
			}
			else {
				// Any existing data folder is deleted with its contents, so files from an earlier
				// conversion do not remain.
				if(Directory.Exists(folder + dataDir))
					Directory.Delete(folder + dataDir, true);
				Directory.CreateDirectory(folder + dataDir);
				if(!WriteXVL(present, destFilePath, folder, dataDir))
					return;
				if(MessageBox.Show(this, "Việc chuyển đổi đã hoàn tất. Bạn có muốn mở bài giảng với Violet bây giờ không?", "Thông báo", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
					new Process { StartInfo = { FileName = Utils.VioletPath + @"\ViOLET.exe", Arguments = "\"" + destFilePath + "\"" } }.Start();
				}
			}
		}
		/// <summary>
		/// Releases designer components along with the form.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Lays out the label above the progress bar in a fixed dialog centred on the screen.
		/// </summary>
		private void InitializeComponent() {
			this.progressSave = new System.Windows.Forms.ProgressBar();
			this.lblAction = new System.Windows.Forms.Label();
			this.SuspendLayout();
			//
			// progressSave
			//
			this.progressSave.Location = new System.Drawing.Point(17, 40);
			this.progressSave.Name = "progressSave";
			this.progressSave.Size = new System.Drawing.Size(200, 22);
			this.progressSave.TabIndex = 0;
			//
			// lblAction
			//
			this.lblAction.AutoSize = true;
			this.lblAction.Location = new System.Drawing.Point(14, 20);
			this.lblAction.Name = "lblAction";
			this.lblAction.Size = new System.Drawing.Size(35, 13);
			this.lblAction.TabIndex = 1;
			this.lblAction.Text = "label1";
			//
			// SaveProgress
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(234, 115);
			this.Controls.Add(this.lblAction);
			this.Controls.Add(this.progressSave);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SaveProgress";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Chuyển bài giảng sang Violet";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		private System.Windows.Forms.ProgressBar progressSave;
		private System.Windows.Forms.Label lblAction;
		/// <summary>
		/// Only checked in Dispose.
		/// </summary>
		private System.ComponentModel.IContainer components;
	}
}
