// The short example that plays Word's part for GenTestDlg: it makes a Word document (the
// stubs/Office stand-in), generates the test paper and its key from an outline, and prints the
// document's text. Cells end with " | ", the highlighted text (the key's answers) stands in [ ].
// Pictures named in the outline are found beside it.
//   GenTest.exe <outline.xml>
using System;
using System.IO;
using System.Text;
using System.Xml;
using Microsoft.Office.Interop.Word;

static class GenTest
{
	[STAThread]
	static void Main(string[] args)
	{
		var outline = new XmlDocument();
		outline.Load(args[0]);
		Environment.CurrentDirectory = Path.GetDirectoryName(Path.GetFullPath(args[0]));
		var doc = new Document();
		new DrareNex.GenTestDlg(doc, outline.DocumentElement).ShowDialog();

		Range content = doc.Content;
		string text = content.Text;
		var output = new StringBuilder();
		bool marked = false;
		for (int i = 0; i < text.Length; i++)
		{
			bool highlight = content.Characters[i + 1].HighlightColorIndex != WdColorIndex.wdNoHighlight;
			if (highlight != marked) output.Append(highlight ? "[" : "]");
			marked = highlight;
			char c = text[i];
			output.Append(c == '\r' || c == '\v' ? "\n" : c == '\a' ? " | " : c == '\f' ? "\n======== (ngắt trang) ========\n" : c == '\u0001' ? "[hình]" : c.ToString());
		}
		Console.OutputEncoding = new UTF8Encoding(false);
		Console.WriteLine(output.ToString().TrimEnd());
	}
}
