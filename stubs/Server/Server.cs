// Stand-in for the Violet portal server: the services that DrareNex and its dialogs call, on
// whatever host they are asked for (through the proxy setting http_proxy=http://127.0.0.1:PORT).
// What is uploaded is stored in the data folder and served back from it.
//   Server.exe <port> <data folder>
// The data folder may hold: release.txt (version=, level=, setup= a file of the folder, served at
// http://portal.example/download/<file>), themes/<id> (a theme), avatars/<name>, web/<host>/<path>.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Web;

static class Server
{
	static string data;
	static Encoding latin1 = Encoding.GetEncoding(28591);

	static void Main(string[] args)
	{
		data = Path.GetFullPath(args[1]);
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://*:" + args[0] + "/");
		listener.Start();
		Console.WriteLine("Violet portal stand-in on port " + args[0] + ", data in " + data);
		while (true)
		{
			HttpListenerContext context = listener.GetContext();
			try { Answer(context); }
			catch (Exception e) { Send(context, 500, e.Message); }
		}
	}

	static void Send(HttpListenerContext context, int status, string text)
	{
		Send(context, status, Encoding.UTF8.GetBytes(text));
	}

	static void Send(HttpListenerContext context, int status, byte[] body)
	{
		context.Response.StatusCode = status;
		context.Response.ContentLength64 = body.Length;
		context.Response.OutputStream.Write(body, 0, body.Length);
		context.Response.Close();
	}

	static void SendFile(HttpListenerContext context, string file)
	{
		if (File.Exists(file)) Send(context, 200, File.ReadAllBytes(file));
		else Send(context, 404, "Not found");
	}

	static string Error(string message)
	{
		return "<error message=\"" + SecurityElement.Escape(message) + "\"/>";
	}

	static string Entries { get { return Directory.CreateDirectory(Path.Combine(data, "entries")).FullName; } }

	static void Answer(HttpListenerContext context)
	{
		HttpListenerRequest request = context.Request;
		string host = request.Headers["Host"].Split(':')[0];
		string path = request.Url.AbsolutePath.TrimStart('/');
		NameValueCollection query = HttpUtility.ParseQueryString(request.Url.Query);
		Console.WriteLine(request.HttpMethod + " " + host + "/" + path + request.Url.Query);

		if (path == "service/violetinfo") Send(context, 200, VioletInfo(query["ver"]));
		else if (path.StartsWith("download/")) SendFile(context, Path.Combine(data, Path.GetFileName(path)));
		else if (path == "user/noop" || path == "user/logout") Send(context, 200, "<ok/>");
		else if (path.StartsWith("resource/getfile/src/DrareNex/"))
		{
			string file = Path.Combine(Entries, Path.GetFileName(path) + ".xml");
			Send(context, 200, File.Exists(file) ? File.ReadAllText(file) : Error("Không tìm thấy tài liệu " + Path.GetFileName(path)));
		}
		else if (path.StartsWith("resource/download/entry_id/")) SendFile(context, Path.Combine(Entries, Path.GetFileName(path) + ".file"));
		else if (path.StartsWith("resource/download/")) SendFile(context, Path.Combine(data, "themes", Path.GetFileName(path)));
		else if (path == "resource/upload") Send(context, 200, Upload(Multipart(request)));
		else if (path == "resource/updatePreview")
		{
			var form = Multipart(request);
			File.WriteAllBytes(Path.Combine(Entries, Path.GetFileName(form["entry_id"].Text) + "_preview.zip"), form["file"].Data);
			Send(context, 200, "<ok/>");
		}
		else if (path == "space/file") SendFile(context, Path.Combine(data, "space", Path.GetFileName(query["userid"]), Path.GetFileName(query["id"])));
		else if (path == "space/save") Send(context, 200, SpaceSave(query, Multipart(request)));
		else if (path.StartsWith("uploads/thumbnails/avatar/")) SendFile(context, Path.Combine(data, "avatars", Path.GetFileName(path)));
		else SendFile(context, Path.Combine(data, "web", host, path));
	}

	static string VioletInfo(string current)
	{
		string file = Path.Combine(data, "release.txt");
		var release = new Dictionary<string, string> { { "version", current }, { "level", "0" }, { "setup", "" } };
		if (File.Exists(file))
			foreach (string line in File.ReadAllLines(file).Where(l => l.Contains("=")))
				release[line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();
		return "product_version=" + release["version"] + "&update_level=" + release["level"]
			+ "&update_setup_url=http://portal.example/download/" + release["setup"] + "&allow_log=false";
	}

	static string Upload(Dictionary<string, Part> form)
	{
		string id = form.ContainsKey("entry_id") && form["entry_id"].Text != "" ? Path.GetFileName(form["entry_id"].Text)
			: (Directory.GetFiles(Entries, "*.xml").Length + 1).ToString();
		Part file = form["file"];
		bool package = file.FileName.EndsWith(".zip", StringComparison.OrdinalIgnoreCase) && file.Data.Length > 1 && file.Data[0] == 'P' && file.Data[1] == 'K';
		string player = form["pr_player"].Text;
		Func<string, string> field = name => form.ContainsKey(name) ? form[name].Text : "";
		string xml = "<entry id=\"" + id + "\" title=\"" + SecurityElement.Escape(field("pr_name")) + "\" lesson=\"" + SecurityElement.Escape(field("pr_lesson"))
			+ "\" cat_id=\"" + SecurityElement.Escape(field("cat_id")) + "\" subject=\"\" source=\"" + SecurityElement.Escape(field("pr_source"))
			+ "\" author_id=\"\" author_name=\"\" author_avatar=\"\" author_address=\"\" author_homepage=\"\" date=\"" + DateTime.Now.ToString("yyyy-MM-dd")
			+ "\" hit=\"0\" like=\"0\" inherit=\"" + SecurityElement.Escape(field("pr_inherit")) + "\" slides=\"" + SecurityElement.Escape(field("pr_slides"))
			+ "\" type=\"" + Path.GetExtension(player).TrimStart('.') + "\" player=\"" + (package ? SecurityElement.Escape(player) : "") + "\"/>";
		File.WriteAllBytes(Path.Combine(Entries, id + ".file"), file.Data);
		File.WriteAllText(Path.Combine(Entries, id + ".xml"), xml);
		return xml;
	}

	static string SpaceSave(NameValueCollection query, Dictionary<string, Part> form)
	{
		string folder = Directory.CreateDirectory(Path.Combine(data, "space", Path.GetFileName(query["userid"]))).FullName;
		string id = query["fileid"] != null ? Path.GetFileName(query["fileid"]) : (Directory.GetFiles(folder).Length + 1).ToString();
		File.WriteAllBytes(Path.Combine(folder, id), form["data"].Data);
		return "<file id=\"" + id + "\" name=\"" + SecurityElement.Escape(query["name"] ?? "") + "\" dir=\"" + SecurityElement.Escape(query["dir"] ?? "") + "\"/>";
	}

	class Part
	{
		public string FileName = "";
		public byte[] Data;
		public string Text { get { return Encoding.UTF8.GetString(Data); } }
	}

	// The fields of a multipart/form-data body.
	static Dictionary<string, Part> Multipart(HttpListenerRequest request)
	{
		string boundary = "--" + request.ContentType.Substring(request.ContentType.IndexOf("boundary=") + 9).Trim('"');
		string body = latin1.GetString(new BinaryReader(request.InputStream).ReadBytes((int)request.ContentLength64));
		var form = new Dictionary<string, Part>();
		foreach (string section in body.Split(new[] { boundary }, StringSplitOptions.None))
		{
			int end = section.IndexOf("\r\n\r\n");
			if (end == -1) continue;
			string headers = section.Substring(0, end);
			string content = section.Substring(end + 4);
			if (content.EndsWith("\r\n")) content = content.Substring(0, content.Length - 2);
			Func<string, string> attr = key =>
			{
				int i = headers.IndexOf(key + "=\"");
				return i == -1 ? null : headers.Substring(i + key.Length + 2, headers.IndexOf('"', i + key.Length + 2) - i - key.Length - 2);
			};
			string name = attr(" name");
			if (name != null) form[name] = new Part { FileName = Encoding.UTF8.GetString(latin1.GetBytes(attr("filename") ?? "")), Data = latin1.GetBytes(content) };
		}
		return form;
	}
}
