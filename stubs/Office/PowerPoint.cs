// Stand-in for Office's interop types: Microsoft.Office.Interop.PowerPoint and the Flash control
// (ShockwaveFlashObjects), with only the members that DrareNex calls. A presentation is kept in a
// plain XML file: <Presentation> holds <Master>, <Slide> and <Tag> elements, and slides and the
// master hold <Shape> elements. Each object reads and writes attributes named after its members
// (Type, Name, Left, Top, Text, Font.Size, Line.Weight, Fill.Transparency, Movie, Base, ...), and
// gives PowerPoint's defaults where one is absent.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Xml;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
	public enum PpEntryEffect
	{
		ppEffectBlindsHorizontal = 769, ppEffectBlindsVertical = 770, ppEffectCheckerboardAcross = 1025, ppEffectCheckerboardDown = 1026,
		ppEffectStripsLeftUp = 2565, ppEffectStripsRightUp = 2566, ppEffectStripsLeftDown = 2567, ppEffectStripsRightDown = 2568,
		ppEffectWipeLeft = 2817, ppEffectWipeUp = 2818, ppEffectWipeRight = 2819, ppEffectWipeDown = 2820, ppEffectBoxOut = 3073, ppEffectBoxIn = 3074,
		ppEffectFlyFromLeft = 3329, ppEffectFlyFromTop = 3330, ppEffectFlyFromRight = 3331, ppEffectFlyFromBottom = 3332,
		ppEffectFlyFromTopLeft = 3333, ppEffectFlyFromTopRight = 3334, ppEffectFlyFromBottomLeft = 3335, ppEffectFlyFromBottomRight = 3336,
		ppEffectPeekFromLeft = 3337, ppEffectPeekFromDown = 3338, ppEffectPeekFromRight = 3339, ppEffectPeekFromUp = 3340,
		ppEffectCrawlFromLeft = 3341, ppEffectCrawlFromUp = 3342, ppEffectCrawlFromRight = 3343, ppEffectCrawlFromDown = 3344,
		ppEffectZoomIn = 3345, ppEffectZoomInSlightly = 3346, ppEffectZoomOut = 3347, ppEffectZoomOutSlightly = 3348, ppEffectZoomCenter = 3349, ppEffectZoomBottom = 3350,
		ppEffectSplitHorizontalOut = 3585, ppEffectSplitHorizontalIn = 3586, ppEffectSplitVerticalOut = 3587, ppEffectSplitVerticalIn = 3588,
		ppEffectAppear = 3844, ppEffectCircleOut = 3845, ppEffectWedge = 3856,
		ppEffectWheel1Spoke = 3857, ppEffectWheel2Spokes = 3858, ppEffectWheel3Spokes = 3859, ppEffectWheel4Spokes = 3860, ppEffectWheel8Spokes = 3861
	}
	public enum PpAdvanceMode { ppAdvanceOnClick = 1, ppAdvanceOnTime = 2 }
	public enum PpMediaType { ppMediaTypeOther = 1, ppMediaTypeSound = 2, ppMediaTypeMovie = 3 }
	public enum PpShapeFormat { ppShapeFormatJPG = 1, ppShapeFormatPNG = 2 }
	public enum PpExportMode { ppRelativeToSlide = 1 }
	public enum PpSlideLayout { ppLayoutTitle = 1, ppLayoutText = 2 }
	public enum PpParagraphAlignment { ppAlignLeft = 1, ppAlignCenter = 2, ppAlignRight = 3, ppAlignJustify = 4 }
	public enum PpBulletType { ppBulletNone = 0, ppBulletUnnumbered = 1 }

	public delegate void EApplication_PresentationBeforeSaveEventHandler(Presentation Pres, ref bool Cancel);

	// A part of an element: its members are the element's attributes whose names start with P.
	public class Part
	{
		internal XmlElement E;
		internal string P;
		internal Part(XmlElement e, string p) { E = e; P = p; }
		internal bool Has(string n) { return E.HasAttribute(P + n); }
		internal string S(string n, string d) { return Has(n) ? E.GetAttribute(P + n) : d; }
		internal float F(string n, float d) { return Has(n) ? float.Parse(E.GetAttribute(P + n), CultureInfo.InvariantCulture) : d; }
		internal T N<T>(string n, T d) { return Has(n) ? (T)Enum.Parse(typeof(T), E.GetAttribute(P + n)) : d; }
		internal void Set(string n, object v) { E.SetAttribute(P + n, Convert.ToString(v, CultureInfo.InvariantCulture)); }

		// A plain image of the asked size; a picture its own picture.
		internal static void WriteImage(string file, string picture, int width, int height, bool png)
		{
			using (var bmp = new Bitmap(Math.Max(width, 1), Math.Max(height, 1)))
			{
				using (var g = Graphics.FromImage(bmp))
				{
					g.Clear(Color.White);
					if (picture != "" && File.Exists(picture))
						using (var img = Image.FromFile(picture)) g.DrawImage(img, 0, 0, bmp.Width, bmp.Height);
				}
				bmp.Save(file, png ? ImageFormat.Png : ImageFormat.Jpeg);
			}
		}
	}

	public class Application
	{
		public Presentations Presentations;
		public DocumentWindow ActiveWindow;
		public event EApplication_PresentationBeforeSaveEventHandler PresentationBeforeSave;

		public Application()
		{
			Presentations = new Presentations(this);
			ActiveWindow = new DocumentWindow(this);
		}

		/// <summary>
		/// Gives null when no presentation is open, where PowerPoint throws.
		/// </summary>
		public Presentation ActivePresentation { get { return Presentations.Active; } }

		public FileDialog get_FileDialog(MsoFileDialogType Type)
		{
			// Type is ignored, so executing any dialog saves the active presentation.
			return new FileDialog(file => ActivePresentation.SaveAs(file));
		}

		internal bool BeforeSave(Presentation Pres)
		{
			bool cancel = false;
			if (PresentationBeforeSave != null) PresentationBeforeSave(Pres, ref cancel);
			return !cancel;
		}
	}

	public class DocumentWindow
	{
		Application app;
		/// <summary>
		/// Stays 0 here, where PowerPoint gives the window's handle.
		/// </summary>
		public int HWND;
		internal DocumentWindow(Application a) { app = a; }
		/// <summary>
		/// Always selects slide 1, not the slide the user is on as in PowerPoint.
		/// </summary>
		public Selection Selection { get { return new Selection { SlideRange = new SlideRange(app.ActivePresentation.Slides[1]) }; } }
	}

	public class Selection { public SlideRange SlideRange; }

	public class Presentations : IEnumerable
	{
		Application app;
		List<Presentation> list = new List<Presentation>();
		internal Presentation Active;
		internal Presentations(Application a) { app = a; }

		public IEnumerator GetEnumerator() { return list.GetEnumerator(); }

		// A new presentation with one slide; it has no path until it is saved.
		public Presentation Add()
		{
			var doc = new XmlDocument();
			// Starts with one title slide, unlike PowerPoint, whose Presentations.Add gives no
			// slides.
			doc.LoadXml("<Presentation><Master/><Slide Layout=\"ppLayoutTitle\"/></Presentation>");
			return Opened(new Presentation(app, doc, "", "Presentation" + (list.Count + 1)));
		}

		/// <summary>
		/// ReadOnly and WithWindow are ignored here; PowerPoint honours both.
		/// </summary>
		public Presentation Open(string FileName, MsoTriState ReadOnly, MsoTriState Untitled, MsoTriState WithWindow)
		{
			var doc = new XmlDocument();
			doc.Load(FileName);
			bool untitled = Untitled == MsoTriState.msoTrue;
			string name = untitled ? "Presentation" + (list.Count + 1) : Path.GetFileName(FileName.Replace('\\', '/'));
			string dir = untitled ? "" : Path.GetDirectoryName(Path.GetFullPath(FileName.Replace('\\', '/')));
			return Opened(new Presentation(app, doc, dir, name));
		}

		Presentation Opened(Presentation p)
		{
			list.Add(p);
			Active = p;
			return p;
		}
	}

	public class Presentation
	{
		internal XmlDocument Doc;
		public Application Application;
		public string Path, Name;
		public MsoTriState Saved = MsoTriState.msoTrue;
		public SlideShowWindow SlideShowWindow;

		internal Presentation(Application app, XmlDocument doc, string path, string name)
		{
			Application = app;
			Doc = doc;
			Path = path;
			Name = name;
			XmlNodeChangedEventHandler dirty = (s, e) => Saved = MsoTriState.msoFalse;
			doc.NodeChanged += dirty;
			doc.NodeInserted += dirty;
			doc.NodeRemoved += dirty;
		}

		public string FullName { get { return Path == "" ? Name : Path + "\\" + Name; } }
		public Slides Slides { get { return new Slides(this); } }
		public Master SlideMaster { get { return new Master(this, Child(Doc.DocumentElement, "Master")); } }
		public Tags Tags { get { return new Tags(Doc.DocumentElement); } }
		public SlideShowSettings SlideShowSettings { get { return new SlideShowSettings(this); } }

		internal static XmlElement Child(XmlElement parent, string name)
		{
			var e = parent[name];
			if (e == null) e = (XmlElement)parent.PrependChild(parent.OwnerDocument.CreateElement(name));
			return e;
		}

		public void Save()
		{
			if (Path == "") throw new InvalidOperationException("Presentation is untitled: use SaveAs");
			if (Application.BeforeSave(this)) Write(FullName);
		}

		public void SaveAs(string FileName)
		{
			if (!Application.BeforeSave(this)) return;
			string full = System.IO.Path.GetFullPath(FileName.Replace('\\', '/'));
			Path = System.IO.Path.GetDirectoryName(full);
			Name = System.IO.Path.GetFileName(full);
			Write(full);
		}

		public void SaveCopyAs(string FileName) { Doc.Save(FileName.Replace('\\', '/')); }

		void Write(string file)
		{
			Doc.Save(file.Replace('\\', '/'));
			Saved = MsoTriState.msoTrue;
		}

		// The theme is kept in the presentation.
		public void ApplyTheme(string themeName)
		{
			// Only records the file's bytes and changes no slide, where PowerPoint restyles the
			// master and slides.
			Child(Doc.DocumentElement, "Master").SetAttribute("Theme", Convert.ToBase64String(File.ReadAllBytes(themeName)));
		}
	}

	public class Tags
	{
		XmlElement root;
		internal Tags(XmlElement r) { root = r; }
		/// <summary>
		/// Names match case-sensitively, unlike PowerPoint, which stores tag names in upper case
		/// and finds them in any case.
		/// </summary>
		XmlElement Find(string name) { return (XmlElement)root.SelectSingleNode("Tag[@Name='" + name + "']"); }

		public string this[string Name] { get { var t = Find(Name); return t == null ? "" : t.GetAttribute("Value"); } }

		public void Add(string Name, string Value)
		{
			var t = Find(Name) ?? (XmlElement)root.AppendChild(root.OwnerDocument.CreateElement("Tag"));
			t.SetAttribute("Name", Name);
			t.SetAttribute("Value", Value ?? "");
		}

		public void Delete(string Name)
		{
			var t = Find(Name);
			if (t != null) root.RemoveChild(t);
		}
	}

	public class Slides
	{
		Presentation pres;
		internal Slides(Presentation p) { pres = p; }
		XmlNodeList List { get { return pres.Doc.DocumentElement.SelectNodes("Slide"); } }
		public int Count { get { return List.Count; } }
		public Slide this[int index] { get { return new Slide(pres, (XmlElement)List[index - 1], index); } }
	}

	public class Slide : Part
	{
		Presentation pres;
		public int SlideIndex, SlideNumber;
		internal Slide(Presentation p, XmlElement e, int index) : base(e, "") { pres = p; SlideIndex = SlideNumber = index; }
		public Shapes Shapes { get { return new Shapes(E); } }
		public PpSlideLayout Layout { get { return N("Layout", PpSlideLayout.ppLayoutText); } }
		public Master Master { get { return pres.SlideMaster; } }

		public void Export(string FileName, string FilterName, int ScaleWidth, int ScaleHeight)
		{
			// FilterName only chooses between PNG and JPEG, and the slide's content is not drawn,
			// where PowerPoint renders the slide.
			WriteImage(FileName.Replace('\\', '/'), "", ScaleWidth, ScaleHeight, FilterName.ToLower() == "png");
		}
	}

	public class SlideRange
	{
		Slide slide;
		internal SlideRange(Slide s) { slide = s; }
		public int SlideIndex { get { return slide.SlideIndex; } }
		public Shapes Shapes { get { return slide.Shapes; } }
	}

	public class Master : Part
	{
		internal Master(Presentation p, XmlElement e) : base(e, "") { }
		public float Width { get { return F("Width", 720); } }
		public float Height { get { return F("Height", 540); } }
		public Shapes Shapes { get { return new Shapes(E); } }
		public ShapeRange Background { get { return new ShapeRange(this); } }
	}

	public class ShapeRange
	{
		Master master;
		internal ShapeRange(Master m) { master = m; }

		public void Export(string PathName, PpShapeFormat Filter, int ScaleWidth, int ScaleHeight, PpExportMode ExportMode)
		{
			Part.WriteImage(PathName.Replace('\\', '/'), master.S("Background", ""), ScaleWidth, ScaleHeight, Filter == PpShapeFormat.ppShapeFormatPNG);
		}
	}

	public class SlideShowSettings
	{
		Presentation pres;
		internal SlideShowSettings(Presentation p) { pres = p; }
		/// <summary>
		/// No show is displayed: Run only returns a window whose view remembers the slide asked
		/// for, where PowerPoint starts a slide show.
		/// </summary>
		public SlideShowWindow Run() { return pres.SlideShowWindow = new SlideShowWindow { View = new SlideShowView(pres) }; }
	}

	public class SlideShowWindow { public SlideShowView View; }

	public class SlideShowView
	{
		Presentation pres;
		public int CurrentSlide;
		internal SlideShowView(Presentation p) { pres = p; }
		/// <summary>
		/// Only records the index; ResetSlide is ignored.
		/// </summary>
		public void GotoSlide(int Index, MsoTriState ResetSlide) { CurrentSlide = Index; }
		public void Exit() { pres.SlideShowWindow = null; }
	}

	public class Shapes
	{
		XmlElement parent;
		internal Shapes(XmlElement p) { parent = p; }
		XmlNodeList List { get { return parent.SelectNodes("Shape"); } }
		public int Count { get { return List.Count; } }
		public Shape this[int index] { get { return new Shape((XmlElement)List[index - 1]); } }

		Shape Add(MsoShapeType type, string name, float left, float top, float width, float height)
		{
			var e = (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement("Shape"));
			var s = new Shape(e);
			s.Set("Type", type);
			s.Set("Name", name + " " + Count);
			s.Left = left;
			s.Top = top;
			s.Width = width;
			s.Height = height;
			return s;
		}

		public Shape AddOLEObject(float Left, float Top, float Width, float Height, string ClassName, string FileName, MsoTriState DisplayAsIcon, string IconFileName, int IconIndex, string IconLabel, MsoTriState Link)
		{
			// Only ClassName is kept; FileName, the icon arguments and Link are ignored, where
			// PowerPoint embeds or links that file.
			var s = Add(ClassName.StartsWith("ShockwaveFlash.") ? MsoShapeType.msoOLEControlObject : MsoShapeType.msoEmbeddedOLEObject, "Object", Left, Top, Width, Height);
			s.Set("OLEFormat.ProgID", ClassName);
			return s;
		}

		public Shape AddMediaObject(string FileName, float Left, float Top, float Width, float Height)
		{
			var s = Add(MsoShapeType.msoMedia, "Media", Left, Top, Width, Height);
			bool sound = Path.GetExtension(FileName).ToLower() == ".mp3" || Path.GetExtension(FileName).ToLower() == ".wav";
			s.Set("MediaType", sound ? PpMediaType.ppMediaTypeSound : PpMediaType.ppMediaTypeMovie);
			s.LinkFormat.SourceFullName = FileName;
			return s;
		}

		public Shape AddPicture(string FileName, MsoTriState LinkToFile, MsoTriState SaveWithDocument, float Left, float Top, float Width, float Height)
		{
			// Width and Height are stored as given, so -1 stays -1 where PowerPoint would use the
			// picture's own size. LinkToFile and SaveWithDocument are ignored.
			var s = Add(MsoShapeType.msoPicture, "Picture", Left, Top, Width, Height);
			s.Set("Picture", FileName);
			return s;
		}
	}

	public class Shape : Part
	{
		internal Shape(XmlElement e) : base(e, "") { }

		public MsoShapeType Type { get { return N("Type", MsoShapeType.msoAutoShape); } }
		public string Name { get { return S("Name", ""); } }
		public float Left { get { return F("Left", 0); } set { Set("Left", value); } }
		public float Top { get { return F("Top", 0); } set { Set("Top", value); } }
		public float Width { get { return F("Width", 0); } set { Set("Width", value); } }
		public float Height { get { return F("Height", 0); } set { Set("Height", value); } }
		public MsoAutoShapeType AutoShapeType { get { return N("AutoShapeType", MsoAutoShapeType.msoShapeRectangle); } }
		public MsoTriState HorizontalFlip { get { return N("HorizontalFlip", MsoTriState.msoFalse); } }
		public MsoTriState VerticalFlip { get { return N("VerticalFlip", MsoTriState.msoFalse); } }
		public PpMediaType MediaType { get { return N("MediaType", PpMediaType.ppMediaTypeOther); } }
		public MsoTriState HasTextFrame
		{
			get
			{
				bool text = Type == MsoShapeType.msoTextBox || Type == MsoShapeType.msoPlaceholder || Type == MsoShapeType.msoAutoShape;
				return N("HasTextFrame", text ? MsoTriState.msoTrue : MsoTriState.msoFalse);
			}
		}

		public OLEFormat OLEFormat { get { return new OLEFormat(E); } }
		public LinkFormat LinkFormat { get { return new LinkFormat(E); } }
		public LinkFormat SoundFormat { get { return new LinkFormat(E); } }
		public AnimationSettings AnimationSettings { get { return new AnimationSettings(E); } }
		public TextFrame TextFrame { get { return new TextFrame(E); } }
		public LineFormat Line { get { return new LineFormat(E); } }
		public FillFormat Fill { get { return new FillFormat(E); } }
		public ShapeNodes Nodes { get { return new ShapeNodes(S("Nodes", "")); } }
		public PictureFormat PictureFormat { get { return new PictureFormat(this); } }

		public void Delete() { E.ParentNode.RemoveChild(E); }

		public void Export(string PathName, PpShapeFormat Filter, int ScaleWidth, int ScaleHeight, PpExportMode ExportMode)
		{
			WriteImage(PathName.Replace('\\', '/'), S("Picture", ""), ScaleWidth, ScaleHeight, Filter == PpShapeFormat.ppShapeFormatPNG);
		}
	}

	public class OLEFormat : Part
	{
		internal OLEFormat(XmlElement e) : base(e, "OLEFormat.") { }
		public string ProgID { get { return S("ProgID", ""); } }
		public object Object { get { return ProgID.StartsWith("ShockwaveFlash.") ? new ShockwaveFlashObjects.ShockwaveFlash(E) : null; } }
	}

	public class LinkFormat : Part
	{
		internal LinkFormat(XmlElement e) : base(e, "LinkFormat.") { }
		public string SourceFullName { get { return S("SourceFullName", ""); } set { Set("SourceFullName", value); } }
	}

	public class AnimationSettings : Part
	{
		internal AnimationSettings(XmlElement e) : base(e, "AnimationSettings.") { }
		public MsoTriState Animate { get { return N("Animate", MsoTriState.msoFalse); } set { Set("Animate", value); } }
		public PpAdvanceMode AdvanceMode { get { return N("AdvanceMode", PpAdvanceMode.ppAdvanceOnClick); } set { Set("AdvanceMode", value); } }
		public float AdvanceTime { get { return F("AdvanceTime", 0); } set { Set("AdvanceTime", value); } }
		public PpEntryEffect EntryEffect { get { return N("EntryEffect", PpEntryEffect.ppEffectAppear); } }
	}

	public class TextFrame : Part
	{
		internal TextFrame(XmlElement e) : base(e, "") { }
		public MsoTriState HasText { get { return S("Text", "") != "" ? MsoTriState.msoTrue : MsoTriState.msoFalse; } }
		public MsoVerticalAnchor VerticalAnchor { get { return N("VerticalAnchor", MsoVerticalAnchor.msoAnchorTop); } }
		public TextRange TextRange { get { return new TextRange(E); } }
	}

	public class TextRange : Part
	{
		internal TextRange(XmlElement e) : base(e, "") { }
		public string Text { get { return S("Text", ""); } }
		public Font Font { get { return new Font(E); } }
		public ParagraphFormat ParagraphFormat { get { return new ParagraphFormat(E); } }
		// One line of 1.2 times the font size for each paragraph.
		public float BoundHeight { get { return F("BoundHeight", Text.Split('\r', '\x0B').Length * Font.Size * 1.2f); } }
	}

	public class Font : Part
	{
		internal Font(XmlElement e) : base(e, "Font.") { }
		public float Size { get { return F("Size", 18); } }
		public string NameAscii { get { return S("NameAscii", "Calibri"); } }
		public ColorFormat Color { get { return new ColorFormat(E, P + "Color."); } }
		public MsoTriState Bold { get { return N("Bold", MsoTriState.msoFalse); } }
		public MsoTriState Italic { get { return N("Italic", MsoTriState.msoFalse); } }
		public MsoTriState Underline { get { return N("Underline", MsoTriState.msoFalse); } }
	}

	public class ColorFormat : Part
	{
		internal ColorFormat(XmlElement e, string p) : base(e, p) { }
		public int RGB { get { return (int)F("RGB", 0); } }
	}

	public class ParagraphFormat : Part
	{
		internal ParagraphFormat(XmlElement e) : base(e, "ParagraphFormat.") { }
		public float SpaceWithin { get { return F("SpaceWithin", 1); } }
		public float SpaceAfter { get { return F("SpaceAfter", 0); } }
		public float SpaceBefore { get { return F("SpaceBefore", 0); } }
		public PpParagraphAlignment Alignment { get { return N("Alignment", PpParagraphAlignment.ppAlignLeft); } }
		public BulletFormat Bullet { get { return new BulletFormat(E); } }
	}

	public class BulletFormat : Part
	{
		internal BulletFormat(XmlElement e) : base(e, "ParagraphFormat.Bullet.") { }
		public MsoTriState Visible { get { return N("Visible", MsoTriState.msoFalse); } }
		public PpBulletType Type { get { return N("Type", PpBulletType.ppBulletNone); } }
	}

	public class LineFormat : Part
	{
		internal LineFormat(XmlElement e) : base(e, "Line.") { }
		public MsoTriState Visible { get { return N("Visible", MsoTriState.msoTrue); } }
		public float Weight { get { return F("Weight", 0.75f); } }
		public ColorFormat ForeColor { get { return new ColorFormat(E, P + "ForeColor."); } }
		public MsoPatternType Pattern { get { return N("Pattern", MsoPatternType.msoPatternMixed); } }
		public MsoLineStyle Style { get { return N("Style", MsoLineStyle.msoLineSingle); } }
		public MsoLineDashStyle DashStyle { get { return N("DashStyle", MsoLineDashStyle.msoLineSolid); } }
		public MsoArrowheadStyle BeginArrowheadStyle { get { return N("BeginArrowheadStyle", MsoArrowheadStyle.msoArrowheadNone); } }
		public MsoArrowheadStyle EndArrowheadStyle { get { return N("EndArrowheadStyle", MsoArrowheadStyle.msoArrowheadNone); } }
	}

	public class FillFormat : Part
	{
		internal FillFormat(XmlElement e) : base(e, "Fill.") { }
		public MsoTriState Visible { get { return N("Visible", MsoTriState.msoTrue); } }
		public float Transparency { get { return F("Transparency", 0); } }
		public ColorFormat ForeColor { get { return new ColorFormat(E, P + "ForeColor."); } }
		public MsoPatternType Pattern { get { return N("Pattern", MsoPatternType.msoPatternMixed); } }
		public MsoGradientStyle GradientStyle { get { return N("GradientStyle", MsoGradientStyle.msoGradientMixed); } }
		public MsoTextureType TextureType { get { return N("TextureType", MsoTextureType.msoTextureTypeMixed); } }
	}

	public class PictureFormat
	{
		Shape shape;
		internal PictureFormat(Shape s) { shape = s; }

		// Only a picture has one; PowerPoint fails on any other shape.
		public float Brightness
		{
			get
			{
				if (!shape.Has("Picture")) throw new InvalidOperationException("This member can only be accessed for a picture");
				return shape.F("PictureFormat.Brightness", 0.5f);
			}
		}
	}

	// The points of a freeform, "x,y x,y ..."; each Points array is 1-based as PowerPoint's.
	public class ShapeNodes
	{
		string[] points;
		internal ShapeNodes(string s) { points = s.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries); }
		public int Count { get { return points.Length; } }

		public ShapeNode this[int index]
		{
			get
			{
				var xy = points[index - 1].Split(',');
				var arr = (float[,])Array.CreateInstance(typeof(float), new[] { 1, 2 }, new[] { 1, 1 });
				arr[1, 1] = float.Parse(xy[0], CultureInfo.InvariantCulture);
				arr[1, 2] = float.Parse(xy[1], CultureInfo.InvariantCulture);
				return new ShapeNode { Points = arr };
			}
		}
	}

	public class ShapeNode { public object Points; }
}

namespace ShockwaveFlashObjects
{
	// The Flash control of a shape; its properties are attributes of the shape's element.
	public class ShockwaveFlash : Microsoft.Office.Interop.PowerPoint.Part
	{
		internal ShockwaveFlash(XmlElement e) : base(e, "") { }
		public string Movie { get { return S("Movie", ""); } set { Set("Movie", value); } }
		public string Base { get { return S("Base", ""); } set { Set("Base", value); } }
		public int ScaleMode { get { return (int)F("ScaleMode", 0); } set { Set("ScaleMode", value); } }
		public string WMode { get { return S("WMode", "Window"); } set { Set("WMode", value); } }
		/// <summary>
		/// Only layer 0 is kept, as Movie; other layers are dropped, where Flash loads a movie into
		/// that layer.
		/// </summary>
		public void LoadMovie(int layer, string url) { if (layer == 0) Movie = url; }
	}
}
