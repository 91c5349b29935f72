// Stand-in for Violet's plugin editor (Lecture/Plugin/PluginEditor.exe). It shows what it was
// asked on standard error and reads from standard input the one line that the real editor would
// hand back; an empty line or the end of input is Cancel. For "Plugin" it makes or changes the
// tool's package as the editor does.
using System;
using System.IO;
using System.Xml;

static class PluginEditor
{
	static int Main(string[] args)
	{
		Console.InputEncoding = Console.OutputEncoding = new System.Text.UTF8Encoding(false);
		string plgName = args.Length > 0 ? args[0] : "", param = args.Length > 1 ? args[1] : "";
		string packPath = args.Length > 2 ? args[2] : "", title = args.Length > 3 ? args[3] : "";
		Console.Error.WriteLine("[" + title + "] " + plgName + " " + param + (packPath != "" ? " -> " + packPath : ""));
		Console.Error.Write("> ");
		string line = Console.In.ReadLine();
		if (string.IsNullOrEmpty(line)) return 0;
		if (plgName == "Plugin" && param.StartsWith("action="))
		{
			string action = param.Substring(7);
			string xvl = Path.Combine(packPath, "Scenario.xvl");
			if (action == "Change")
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(xvl);
				XmlNode plugin = doc.SelectSingleNode("//PLUGIN");
				XmlElement old = (XmlElement)plugin.FirstChild;
				plugin.ReplaceChild(Element(doc, old.Name, line), old);
				doc.Save(xvl);
			}
			else
			{
				Directory.CreateDirectory(packPath);
				string violet = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(PluginEditor).Assembly.Location), "..", ".."));
				File.Copy(Path.Combine(violet, "Frame", "Player.swf"), Path.Combine(packPath, "Player.swf"), true);
				XmlDocument doc = new XmlDocument();
				doc.LoadXml("<LECTURE_INFO Title=\"\" Layout=\"0\" Version=\"1.8\"><SECTION_INFO label=\"Chủ đề 1\"><ITEM_INFO label=\"Mục 1\" title=\"\">"
					+ "<PLUGIN left=\"0\" top=\"0\" width=\"666\" height=\"466\"/></ITEM_INFO></SECTION_INFO></LECTURE_INFO>");
				doc.SelectSingleNode("//PLUGIN").AppendChild(Element(doc, action, line));
				doc.Save(xvl);
			}
		}
		Console.WriteLine(line);
		return 1;
	}

	// The line as the tool's element: the line itself when it is that element's XML, else its text.
	static XmlElement Element(XmlDocument doc, string name, string line)
	{
		try
		{
			XmlDocument given = new XmlDocument();
			given.LoadXml(line);
			if (given.DocumentElement.Name == name) return (XmlElement)doc.ImportNode(given.DocumentElement, true);
		}
		catch (XmlException) { }
		XmlElement e = doc.CreateElement(name);
		e.InnerText = line;
		return e;
	}
}
