// Stand-in for the PowerPoint program: it opens a presentation (the stubs/Office XML file) in a
// plain window, loads the add-in as PowerPoint's loader does, draws the ribbon by asking each
// callback, clicks the controls it is given and prints the presentations at the end.
//   PowerPoint.exe <presentation file> [<control id> | <dropDown id>=<index> | <checkBox id>=true|false | FileSave ...]
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml;
using Microsoft.Office.Core;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

class RibbonControl : IRibbonControl
{
	public string Id { get; set; }
	public string Tag { get; set; }
}

class RibbonUI : IRibbonUI
{
	public ConcurrentQueue<string> Invalidated = new ConcurrentQueue<string>();
	public void InvalidateControl(string ControlID) { Invalidated.Enqueue(ControlID); }
}

static class Program
{
	static object ribbon;
	static RibbonUI ui = new RibbonUI();
	static XmlDocument xml = new XmlDocument();

	[STAThread]
	static int Main(string[] args)
	{
		if (args.Length == 0)
		{
			Console.Error.WriteLine("PowerPoint.exe <presentation file> [<control id> ...]");
			return 2;
		}
		var window = new System.Windows.Forms.Form { Text = "PowerPoint - " + Path.GetFileName(args[0]), Width = 800, Height = 600 };
		window.Show();
		var app = new PowerPoint.Application();
		app.ActiveWindow.HWND = (int)window.Handle;
		if (File.Exists(args[0])) app.Presentations.Open(args[0], MsoTriState.msoFalse, MsoTriState.msoFalse, MsoTriState.msoTrue);
		else app.Presentations.Add();

		// The add-in's loader: ThisAddIn with the Application, its ribbon object, then startup.
		Assembly addinAssembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DrareNex.dll"));
		object addin = Activator.CreateInstance(addinAssembly.GetType("DrareNex.ThisAddIn"), app);
		var extensibility = (IRibbonExtensibility)addin.GetType().GetMethod("CreateRibbonExtensibilityObject").Invoke(addin, null);
		ribbon = extensibility;
		addin.GetType().GetMethod("ThisAddIn_Startup").Invoke(addin, new object[] { null, EventArgs.Empty });
		xml.LoadXml(extensibility.GetCustomUI("Microsoft.PowerPoint.Presentation"));
		Call(xml.DocumentElement.GetAttribute("onLoad"), ui);
		foreach (XmlElement control in xml.SelectNodes("//*[@id]")) Draw(control);

		foreach (string arg in args.Skip(1))
		{
			Redraw();
			Console.WriteLine("== click " + arg);
			try { Click(app, arg); }
			catch (Exception e) { Console.WriteLine("error: " + (e.InnerException ?? e).Message); }
		}

		// The slide show timer, then at the exit, once the add-in's own threads (the version
		// check) have ended, the ribbon as they left it and the presentations.
		for (int i = 0; i < 30; i++)
		{
			System.Windows.Forms.Application.DoEvents();
			Thread.Sleep(50);
		}
		window.Close();
		AppDomain.CurrentDomain.ProcessExit += (s, e) =>
		{
			Redraw();
			foreach (PowerPoint.Presentation pres in app.Presentations) Print(pres);
		};
		return 0;
	}

	static object Call(string callback, params object[] args)
	{
		MethodInfo method = ribbon.GetType().GetMethod(callback);
		if (method == null) throw new MissingMethodException("callback " + callback + " is missing");
		return method.Invoke(ribbon, args.Take(method.GetParameters().Length).ToArray());
	}

	static RibbonControl Control(XmlElement e)
	{
		return new RibbonControl { Id = e.GetAttribute("id"), Tag = e.GetAttribute("tag") };
	}

	// Asks each get... callback of the control, as Office does when it draws the ribbon.
	static void Draw(XmlElement e)
	{
		string line = e.LocalName + " " + e.GetAttribute("id") + ":";
		foreach (XmlAttribute a in e.Attributes)
		{
			try
			{
				// getContent is left out of drawing and is asked only when a click looks for a
				// control that the ribbon XML does not hold; Office asks it when the user opens
				// the dynamic menu.
				if (a.Name.StartsWith("get") && a.Name != "getContent")
				{
					object value = Call(a.Value, Control(e));
					line += " " + a.Name.Substring(3) + "=" + (value is Image ? "image " + ((Image)value).Width + "x" + ((Image)value).Height : "\"" + value + "\"");
				}
				else if (a.Name == "image")
				{
					object value = Call(xml.DocumentElement.GetAttribute("loadImage"), a.Value);
					line += " image=loaded " + ((Image)value).Width + "x" + ((Image)value).Height;
				}
				else if (a.Name == "label") line += " Label=\"" + a.Value + "\"";
			}
			catch (Exception ex) { line += " " + a.Name + "=error: " + (ex.InnerException ?? ex).Message; }
		}
		Console.WriteLine(line);
	}

	static void Redraw()
	{
		string id;
		// Invalidated controls are drawn again only here, before each click and at exit, so a
		// callback's new value shows up in the output only then; Office asks the callbacks of an
		// invalidated control again by itself the next time it shows that control.
		while (ui.Invalidated.TryDequeue(out id))
		{
			Console.Write("invalidated ");
			foreach (XmlElement control in xml.SelectNodes("//*[@id='" + id + "']")) Draw(control);
		}
	}

	static void Click(PowerPoint.Application app, string arg)
	{
		if (arg == "FileSave")
		{
			app.ActivePresentation.Save();
			return;
		}
		string id = arg.Split('=')[0], value = arg.Contains("=") ? arg.Substring(arg.IndexOf('=') + 1) : null;
		XmlElement control = Find(xml, id);
		foreach (XmlElement menu in xml.SelectNodes("//*[local-name()='dynamicMenu']"))
		{
			if (control != null) break;
			var content = new XmlDocument();
			content.LoadXml((string)Call(menu.GetAttribute("getContent"), Control(menu)));
			control = Find(content, id);
			if (control != null) Draw(control);
		}
		if (control == null) throw new ArgumentException("no control " + id);
		string action = control.GetAttribute("onAction");
		if (control.LocalName == "dropDown")
		{
			int index = int.Parse(value);
			var item = (XmlElement)control.SelectNodes("*[local-name()='item']")[index];
			MethodInfo method = ribbon.GetType().GetMethod(action);
			if (method.GetParameters().Length == 3) Call(action, Control(control), item.GetAttribute("id"), index);
			else Call(action, Control(control), index);
		}
		else if (control.LocalName == "checkBox") Call(action, Control(control), bool.Parse(value));
		else Call(action, Control(control));
	}

	static XmlElement Find(XmlDocument doc, string id)
	{
		return doc.SelectNodes("//*[@id]").Cast<XmlElement>().FirstOrDefault(e => e.GetAttribute("id") == id);
	}

	static void Print(PowerPoint.Presentation pres)
	{
		Console.WriteLine("== presentation " + pres.FullName + (pres.Saved == MsoTriState.msoTrue ? "" : " (not saved)"));
		for (int s = 1; s <= pres.Slides.Count; s++)
		{
			Console.WriteLine("slide " + s);
			PowerPoint.Shapes shapes = pres.Slides[s].Shapes;
			for (int i = 1; i <= shapes.Count; i++)
			{
				PowerPoint.Shape sh = shapes[i];
				string line = "  " + sh.Type + " \"" + sh.Name + "\" at " + sh.Left + "," + sh.Top + " size " + sh.Width + "x" + sh.Height;
				var flash = sh.Type == MsoShapeType.msoOLEControlObject ? sh.OLEFormat.Object as ShockwaveFlashObjects.ShockwaveFlash : null;
				if (flash != null) line += " Movie=" + (flash.Movie.Length > 120 ? flash.Movie.Substring(0, 120) + "..." : flash.Movie) + " Base=" + flash.Base;
				if (sh.Type == MsoShapeType.msoMedia) line += " source=" + sh.LinkFormat.SourceFullName;
				if (sh.HasTextFrame == MsoTriState.msoTrue && sh.TextFrame.HasText == MsoTriState.msoTrue) line += " text=\"" + sh.TextFrame.TextRange.Text + "\"";
				Console.WriteLine(line);
			}
		}
	}
}
