// Stand-in for Office's interop types: Microsoft.Office.Interop.Word, with only the members that
// DrareNex calls. A document keeps its text and each character's formatting in memory; ranges
// move when text is inserted or removed before them, as Word's do. Tables stand in the text: each
// cell ends with a cell mark (\a) and each row with a paragraph mark.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Microsoft.Office.Interop.Word
{
	public enum WdBreakType { wdPageBreak = 7 }
	public enum WdColorIndex { wdNoHighlight = 0, wdBlack = 1, wdDarkRed = 13 }
	public enum WdColor { wdColorAutomatic = -16777216, wdColorWhite = 16777215 }
	public enum WdUnderline { wdUnderlineNone = 0, wdUnderlineSingle = 1, wdUnderlineDotted = 4 }
	public enum WdParagraphAlignment { wdAlignParagraphLeft = 0, wdAlignParagraphCenter = 1, wdAlignParagraphRight = 2 }
	public enum WdRulerStyle { wdAdjustNone = 0, wdAdjustFirstColumn = 2, wdAdjustSameWidth = 3 }
	public enum WdTabAlignment { wdAlignTabLeft = 0 }
	public enum WdTabLeader { wdTabLeaderSpaces = 0, wdTabLeaderDots = 1 }
	public enum WdBorderType { wdBorderTop = -1, wdBorderLeft = -2, wdBorderBottom = -3, wdBorderRight = -4 }
	public enum WdLineStyle { wdLineStyleNone = 0, wdLineStyleSingle = 1, wdLineStyleDot = 2 }

	// The formatting of one character, its paragraph's included.
	public class CharFormat
	{
		public bool Bold, Italic, Subscript, Superscript, Bullet;
		public WdUnderline Underline;
		public float Size = 12, LeftIndent, RightIndent;
		public WdColorIndex ColorIndex, HighlightColorIndex;
		public WdColor Color = WdColor.wdColorAutomatic;
		public WdParagraphAlignment Alignment;
		public CharFormat Copy() { return (CharFormat)MemberwiseClone(); }
	}

	public class Document
	{
		internal List<char> Text = new List<char> { '\r' };
		internal List<CharFormat> Format = new List<CharFormat> { new CharFormat() };
		internal List<WeakReference> Ranges = new List<WeakReference>();
		internal List<OMath> Maths = new List<OMath>();
		public PageSetup PageSetup = new PageSetup();

		public Range Content { get { return new Range(this, 0, Text.Count); } }
		public Paragraphs Paragraphs { get { return new Paragraphs(this, null); } }
		public Tables Tables { get { return new Tables(this); } }
		public InlineShapes InlineShapes { get { return new InlineShapes(this); } }

		// Replaces [start, end) with text (a line feed is a paragraph mark, as in Word); the acting
		// range then covers the new text and every other range moves as Word's do.
		internal void Replace(Range acting, int start, int end, string text)
		{
			text = text.Replace("\r\n", "\r").Replace('\n', '\r');
			var fmt = (start == end && start > 0 ? Format[start - 1] : Format[Math.Min(start, Format.Count - 1)]).Copy();
			Text.RemoveRange(start, end - start);
			Format.RemoveRange(start, end - start);
			Text.InsertRange(start, text);
			Format.InsertRange(start, text.Select(c => fmt.Copy()));
			int delta = text.Length - (end - start);
			Ranges.RemoveAll(w => !w.IsAlive);
			foreach (var w in Ranges)
			{
				var r = (Range)w.Target;
				if (r == null || r == acting) continue;
				if (r.start >= end) r.start += delta;
				else if (r.start > start) r.start = start;
				if (r.end > end || (r.end == end && end > start)) r.end += delta;
				else if (r.end > start) r.end = start + text.Length;
				if (r.end < r.start) r.end = r.start;
			}
			if (acting != null) { acting.start = start; acting.end = start + text.Length; }
		}
	}

	public class PageSetup
	{
		public float PageWidth = 612, LeftMargin = 72, RightMargin = 72;
	}

	public class Range
	{
		internal Document doc;
		internal int start, end;
		internal Dictionary<WdBorderType, Border> borders = new Dictionary<WdBorderType, Border>();

		internal Range(Document d, int s, int e)
		{
			doc = d;
			start = s;
			end = e;
			d.Ranges.Add(new WeakReference(this));
		}

		public int Start { get { return start; } }
		public int End { get { return end; } }
		internal IEnumerable<CharFormat> Formats { get { return doc.Format.Skip(start).Take(Math.Max(end - start, 1)); } }
		internal CharFormat First { get { return start < doc.Format.Count ? doc.Format[start] : doc.Format[doc.Format.Count - 1]; } }

		public string Text
		{
			get { return new string(doc.Text.Skip(start).Take(end - start).ToArray()); }
			set { doc.Replace(this, start, end, value ?? ""); }
		}

		public Range Duplicate { get { return new Range(doc, start, end); } }
		public void SetRange(int Start, int End) { start = Start; end = End; }
		public Font Font { get { return new Font(this); } }
		public ParagraphFormat ParagraphFormat { get { return new ParagraphFormat(this); } }
		public ListFormat ListFormat { get { return new ListFormat(this); } }
		public Paragraphs Paragraphs { get { return new Paragraphs(doc, this); } }
		public Characters Characters { get { return new Characters(this); } }
		public OMaths OMaths { get { return new OMaths(this); } }
		public Borders Borders { get { return new Borders(this); } }

		/// <summary>
		/// Mixed bold gives only the first character's state here, unlike Word, which reports
		/// wdUndefined when the range's characters differ.
		/// </summary>
		public int Bold { get { return First.Bold ? -1 : 0; } set { foreach (var f in Formats) f.Bold = value != 0; } }

		public WdColorIndex HighlightColorIndex
		{
			get { return First.HighlightColorIndex; }
			set { foreach (var f in Formats) f.HighlightColorIndex = value; }
		}

		public void InsertBefore(string Text)
		{
			int s = start, e = end;
			doc.Replace(null, s, s, Text);
			start = s;
			end = e + Text.Length;
		}

		public void InsertParagraphAfter()
		{
			int s = start, e = end;
			doc.Replace(null, e, e, "\r");
			start = s;
			end = e + 1;
		}

		// The break goes after the range, which then covers it.
		public void InsertBreak(ref object Type)
		{
			// Type is ignored and a page-break character always goes in; Word honours the break
			// type and replaces a range that is not collapsed with the break.
			int s = start, e = end;
			doc.Replace(null, e, e, "\f");
			start = s;
			end = e + 1;
		}

		public int MoveEnd(ref object Unit, ref object Count)
		{
			// Unit is ignored, so the end always moves by characters, unlike Word, which moves by
			// the given unit; a Count that is not an int counts as 1.
			int count = Count is int ? (int)Count : 1;
			int old = end;
			end = Math.Max(start, Math.Min(doc.Text.Count, end + count));
			return end - old;
		}
	}

	public class Font
	{
		Range r;
		internal Font(Range range) { r = range; }
		void All(Action<CharFormat> set) { foreach (var f in r.Formats) set(f); }
		/// <summary>
		/// As with Range.Bold, each getter here reads only the first character, where Word gives
		/// wdUndefined for mixed formatting.
		/// </summary>
		public int Bold { get { return r.First.Bold ? -1 : 0; } set { All(f => f.Bold = value != 0); } }
		public int Italic { get { return r.First.Italic ? -1 : 0; } set { All(f => f.Italic = value != 0); } }
		public int Subscript { get { return r.First.Subscript ? -1 : 0; } set { All(f => f.Subscript = value != 0); } }
		public int Superscript { get { return r.First.Superscript ? -1 : 0; } set { All(f => f.Superscript = value != 0); } }
		public WdUnderline Underline { get { return r.First.Underline; } set { All(f => f.Underline = value); } }
		public float Size { get { return r.First.Size; } set { All(f => f.Size = value); } }
		public WdColorIndex ColorIndex { get { return r.First.ColorIndex; } set { All(f => f.ColorIndex = value); } }
		public WdColor Color { get { return r.First.Color; } set { All(f => f.Color = value); } }
	}

	public class ParagraphFormat
	{
		Range r;
		internal ParagraphFormat(Range range) { r = range; }
		void All(Action<CharFormat> set) { foreach (var f in r.Formats) set(f); }
		public WdParagraphAlignment Alignment { get { return r.First.Alignment; } set { All(f => f.Alignment = value); } }
		public float LeftIndent { get { return r.First.LeftIndent; } set { All(f => f.LeftIndent = value); } }
		public float RightIndent { get { return r.First.RightIndent; } set { All(f => f.RightIndent = value); } }
		// One tab stop of half an inch for each count.
		public void TabIndent(short Count) { All(f => f.LeftIndent += 36 * Count); }
	}

	public class ListFormat
	{
		Range r;
		internal ListFormat(Range range) { r = range; }
		public void ApplyBulletDefault(ref object DefaultListBehavior) { foreach (var f in r.Formats) f.Bullet = true; }
	}

	public class Paragraph
	{
		public Range Range;
	}

	public class Paragraphs
	{
		Document doc;
		/// <summary>
		/// Each Paragraphs getter makes a fresh list, so tab stops added here are not kept by the
		/// document, unlike Word, which sets them on the paragraphs.
		/// </summary>
		public TabStops TabStops = new TabStops();
		internal Paragraphs(Document d, Range r) { doc = d; }

		// A new empty paragraph right after the range.
		public Paragraph Add(ref object Range)
		{
			// Word adds the new paragraph before the range; this stub adds it at the range's end.
			int at = ((Range)Range).end;
			doc.Replace(null, at, at, "\r");
			return new Paragraph { Range = new Range(doc, at, at + 1) };
		}
	}

	public class TabStops : List<float>
	{
		public void Add(float Position, ref object Alignment, ref object Leader) { Add(Position); }
	}

	public class Characters
	{
		Range r;
		internal Characters(Range range) { r = range; }
		public int Count { get { return r.end - r.start; } }
		/// <summary>
		/// No bounds check here, unlike Word, which raises an error for an index outside 1 to
		/// Count.
		/// </summary>
		public Range this[int Index] { get { return new Range(r.doc, r.start + Index - 1, r.start + Index); } }
	}

	public class Borders
	{
		Range r;
		internal Borders(Range range) { r = range; }
		public Border this[WdBorderType Index]
		{
			get
			{
				if (!r.borders.ContainsKey(Index)) r.borders[Index] = new Border();
				return r.borders[Index];
			}
		}
	}

	public class Border { public WdLineStyle LineStyle; }

	public class Tables
	{
		Document doc;
		internal Tables(Document d) { doc = d; }

		// The table takes the range's place: rows of empty cells, each row ending its paragraph.
		public Table Add(Range Range, int NumRows, int NumColumns, ref object DefaultTableBehavior, ref object AutoFitBehavior)
		{
			var t = new Table { Rows = new Rows { Count = NumRows }, Columns = new Columns(NumColumns), cells = new Cell[NumRows, NumColumns] };
			int at = Range.start;
			Range.Text = string.Concat(Enumerable.Repeat(new string('\a', NumColumns) + "\r", NumRows));
			t.Range = Range;
			for (int i = 0; i < NumRows; i++)
				for (int j = 0; j < NumColumns; j++)
				{
					int pos = at + i * (NumColumns + 1) + j;
					t.cells[i, j] = new Cell { Range = new Range(doc, pos, pos) };
				}
			return t;
		}
	}

	public class Table
	{
		internal Cell[,] cells;
		public Range Range;
		public Rows Rows;
		public Columns Columns;
		public Cell Cell(int Row, int Column) { return cells[Row - 1, Column - 1]; }
	}

	public class Cell
	{
		public Range Range;
		public float Width;
		public void SetWidth(float ColumnWidth, WdRulerStyle RulerStyle) { Width = ColumnWidth; }
		public Borders Borders { get { return Range.Borders; } }
	}

	public class Rows { public int Count; }

	public class Column
	{
		public float Width;
		public void SetWidth(float ColumnWidth, WdRulerStyle RulerStyle) { Width = ColumnWidth; }
	}

	public class Columns
	{
		Column[] list;
		internal Columns(int n) { list = Enumerable.Range(0, n).Select(i => new Column()).ToArray(); }
		public int Count { get { return list.Length; } }
		public Column this[int Index] { get { return list[Index - 1]; } }
		public void SetWidth(float ColumnWidth, WdRulerStyle RulerStyle) { foreach (var c in list) c.Width = ColumnWidth; }
	}

	// A picture stands in the text as one character (\u0001), as Word's inline shapes do.
	public class InlineShape
	{
		public string FileName;
		public Range Range;
		internal float height;
		public float ScaleHeight = 100, ScaleWidth = 100;
		/// <summary>
		/// Height is read-only here, while Word lets it be set.
		/// </summary>
		public float Height { get { return height * ScaleHeight / 100; } }
	}

	public class InlineShapes
	{
		Document doc;
		internal InlineShapes(Document d) { doc = d; }

		public InlineShape AddPicture(string FileName, ref object LinkToFile, ref object SaveWithDocument, ref object Range)
		{
			var r = ((Range)Range).Duplicate;
			r.Text = "\u0001";
			float height;
			using (var img = Image.FromFile(FileName)) height = img.Height * 72f / img.VerticalResolution;
			return new InlineShape { FileName = FileName, Range = r, height = height };
		}
	}

	// An equation: its text in linear form; BuildUp turns it to professional form.
	public class OMath
	{
		internal Document doc;
		public Range Range;
		public bool Professional;
		/// <summary>
		/// Only a flag changes and the equation's text stays as it is, unlike Word, which rewrites
		/// the equation in professional form.
		/// </summary>
		public void BuildUp() { Professional = true; }
		public void Linearize() { Professional = false; }
		public void Remove() { doc.Maths.Remove(this); }
	}

	public class OMaths : IEnumerable
	{
		Range r;
		internal OMaths(Range range) { r = range; }
		List<OMath> Inside { get { return r.doc.Maths.Where(m => m.Range.start >= r.start && m.Range.end <= r.end).ToList(); } }
		public int Count { get { return Inside.Count; } }
		public IEnumerator GetEnumerator() { return Inside.GetEnumerator(); }

		public OMath Add(Range Range)
		{
			var m = new OMath { doc = r.doc, Range = Range.Duplicate };
			r.doc.Maths.Add(m);
			return m;
		}

		public void BuildUp() { foreach (var m in Inside) m.BuildUp(); }
	}
}
