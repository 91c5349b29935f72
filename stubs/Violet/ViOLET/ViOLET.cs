// Stand-in for the Violet program (ViOLET.exe): registers itself as Violet's setup does, packs a
// lecture into a player package or a SCORM package, and opens a lecture by printing its title
// and its number of pages.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using Microsoft.Win32;

static class Violet
{
	static string Folder { get { return Path.GetDirectoryName(typeof(Violet).Assembly.Location); } }

	static int Main(string[] args)
	{
		if (args.Length == 1 && (args[0] == "/regserver" || args[0] == "/silent"))
		{
			RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"Software\Drarino\ViOLET\shell\Open\command");
			key.SetValue("", "\"" + Folder + "\\ViOLET.exe\" %1");
			key.Close();
			Console.WriteLine("Violet registered at " + Folder);
			return 0;
		}
		if (args.Length == 4 && args[0] == "/pack")
		{
			if (args[1] == "html") PackHtml(args[2], args[3]);
			else if (args[1].StartsWith("scormpak")) PackScorm(args[2], args[3], args[1].Substring(8), true);
			else if (args[1].StartsWith("scormdir")) PackScorm(args[2], args[3], args[1].Substring(8), false);
			else return 2;
			return 0;
		}
		if (args.Length == 1 && File.Exists(args[0]))
		{
			XmlDocument doc = Load(args[0]);
			Console.WriteLine("Violet: " + doc.DocumentElement.GetAttribute("Title") + ", " + doc.SelectNodes("//SECTION_INFO/ITEM_INFO").Count + " trang");
			return 0;
		}
		Console.Error.WriteLine("ViOLET.exe /regserver | /silent | /pack html|scormpak<ver>|scormdir<ver> <dest> <lecture> | <lecture>");
		return 2;
	}

	static XmlDocument Load(string file)
	{
		XmlDocument doc = new XmlDocument();
		doc.Load(file);
		return doc;
	}

	// The lecture's files: every attribute value that names a file in a folder beside the lecture.
	static IEnumerable<string> DataFiles(string lecture)
	{
		string dir = Path.GetDirectoryName(Path.GetFullPath(lecture));
		return Load(lecture).SelectNodes("//@*").Cast<XmlAttribute>()
			.Select(a => a.Value.Replace('\\', '/'))
			.Where(v => v.Contains("/") && !Path.IsPathRooted(v) && File.Exists(Path.Combine(dir, v)))
			.Distinct();
	}

	static void CopyLecture(string lecture, string dest, string scenarioName)
	{
		Directory.CreateDirectory(dest);
		File.Copy(Path.Combine(Folder, "Frame", "Player.swf"), Path.Combine(dest, "Player.swf"), true);
		File.Copy(lecture, Path.Combine(dest, scenarioName), true);
		string dir = Path.GetDirectoryName(Path.GetFullPath(lecture));
		foreach (string file in DataFiles(lecture))
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dest, file)));
			File.Copy(Path.Combine(dir, file), Path.Combine(dest, file), true);
		}
	}

	static void PackHtml(string dest, string lecture)
	{
		if (Directory.Exists(dest)) Directory.Delete(dest, true);
		CopyLecture(lecture, dest, "Scenario.xvl");
	}

	// A SCORM package with its manifest for version 1.2 or 1.3 (2004): a folder, or a .zip.
	static void PackScorm(string destTitle, string lecture, string version, bool zip)
	{
		string title = Path.GetFileName(destTitle);
		string dest = zip ? Path.Combine(Path.GetTempPath(), "scorm_" + Guid.NewGuid().ToString("N")) : destTitle;
		CopyLecture(lecture, dest, Path.GetFileName(lecture));
		File.WriteAllText(Path.Combine(dest, "index.html"), "<html><body><object data=\"Player.swf?xvl=" + Uri.EscapeDataString(Path.GetFileName(lecture)) + "\" width=\"800\" height=\"600\"></object></body></html>");
		bool v12 = version == "1.2";
		string ns = v12 ? "http://www.imsproject.org/xsd/imscp_rootv1p1p2" : "http://www.imsglobal.org/xsd/imscp_v1p1";
		string adl = v12 ? "http://www.adlnet.org/xsd/adlcp_rootv1p2" : "http://www.adlnet.org/xsd/adlcp_v1p3";
		var files = Directory.GetFiles(dest, "*", SearchOption.AllDirectories).Select(f => f.Substring(dest.Length + 1).Replace('\\', '/'));
		string manifest = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n"
			+ "<manifest identifier=\"VIOLET_LECTURE\" version=\"1\" xmlns=\"" + ns + "\" xmlns:adlcp=\"" + adl + "\">\n"
			+ "  <metadata><schema>ADL SCORM</schema><schemaversion>" + (v12 ? "1.2" : "2004 3rd Edition") + "</schemaversion></metadata>\n"
			+ "  <organizations default=\"ORG\"><organization identifier=\"ORG\"><title>" + Escape(title) + "</title>"
			+ "<item identifier=\"ITEM1\" identifierref=\"RES1\"><title>" + Escape(title) + "</title></item></organization></organizations>\n"
			+ "  <resources><resource identifier=\"RES1\" type=\"webcontent\" adlcp:" + (v12 ? "scormtype" : "scormType") + "=\"sco\" href=\"index.html\">\n"
			+ string.Concat(files.Select(f => "    <file href=\"" + Escape(f) + "\"/>\n"))
			+ "  </resource></resources>\n</manifest>\n";
		File.WriteAllText(Path.Combine(dest, "imsmanifest.xml"), manifest);
		if (!zip) return;
		string zipFile = destTitle + ".zip";
		if (File.Exists(zipFile)) File.Delete(zipFile);
		ZipFile.CreateFromDirectory(dest, zipFile);
		Directory.Delete(dest, true);
	}

	static string Escape(string s) { return System.Security.SecurityElement.Escape(s); }
}
