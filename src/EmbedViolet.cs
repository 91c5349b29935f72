/*
 * Embeds packages, Flash movies, videos and pictures into the selected PowerPoint slide through
 * the interop Application object passed to each public entry point. Most paths take the saved
 * presentation's folder from GetDestPath and a "<name>_data" subfolder from GetDataDir. They fill
 * it with files that are copied, converted by ffmpeg, or built by external programs found through
 * GetVioletPath. They then call InsertShockwave, which adds a Shockwave Flash OLE control pointing
 * at those files by paths relative to the presentation. InsertShockwave briefly runs the slide
 * show through ViewCurrentSlide, which uses the static currentView and viewTimer fields.
 * RunPluginEditor leaves its first output line in the static processOutput field, which
 * InsertLibrary reads right after the call.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Text;
using System.Net;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Core;
using Microsoft.Win32;
using stdole;
using ShockwaveFlashObjects;

namespace DrareNex
{
    /// <summary>
    /// Holds no instance state; every member is static, and the three public fields carry values
    /// from one call to the next.
    /// </summary>
    class EmbedViolet
    {
        /// <summary>
        /// One-shot timer set by ViewCurrentSlide that exits the slide show 500 ms after it starts;
        /// keeping it in a static field keeps the timer referenced until it fires.
        /// </summary>
        public static System.Threading.Timer viewTimer;
        /// <summary>
        /// Slide show view that the timer callback exits; each ViewCurrentSlide call replaces it.
        /// </summary>
        public static SlideShowView currentView;
        /// <summary>
        /// First standard-output line of the last plugin editor run, stored by RunPluginEditor and
        /// read by InsertLibrary as a file path or URL, optionally followed by '|' and a start
        /// frame.
        /// </summary>
        public static String processOutput;

        /// <summary>
        /// Copies every file and subfolder of dirName into newDir, recursing once per subdirectory.
        /// Destination paths come from replacing dirName inside each source path, e.g. C:\a\x.swf
        /// with dirName C:\a and newDir D:\b becomes D:\b\x.swf.
        /// </summary>
        public static void CopyDirectory(String dirName, String newDir)
        {
            // If the destination directory doesn't exist, create it.
            if (Directory.Exists(newDir) == false)
            {
                Directory.CreateDirectory(newDir);
            }

            // Get list of files
            String[] fileList = Directory.GetFiles(dirName);

            // Copy files
            for (int i = 0; i < fileList.Length; i++)
            {
                // Passing true overwrites existing files, so embedding the same package again
                // replaces its old contents.
                File.Copy(fileList[i], fileList[i].Replace(dirName, newDir), true);
            }

            // Recursive copy subdirectories
            fileList = Directory.GetDirectories(dirName);
            // Each subfolder becomes a recursive call with its mapped destination, and that call
            // creates the destination first.
            for (int i = 0; i < fileList.Length; i++)
            {
                CopyDirectory(fileList[i], fileList[i].Replace(dirName, newDir));
            }
        }

        /// <summary>
        /// Reads the default value of the registered open command and strips a trailing " %1"
        /// placeholder, leaving the quoted executable path that callers unquote with Substring(1,
        /// Length - 2). Any failure is rethrown as an Exception with a localized message, including
        /// a missing key, where OpenSubKey returns null and GetValue then throws.
        /// </summary>
        public static String GetVioletPath()
        {
            try
            {
                RegistryKey myKey = Registry.ClassesRoot;
                myKey = myKey.OpenSubKey(@"Software\Drarino\ViOLET\shell\Open\command");
                String command = (String)myKey.GetValue("");
                // For example "C:\P\app.exe" %1 becomes "C:\P\app.exe"; the three removed
                // characters are the space, '%' and '1'.
                if (command.EndsWith(" %1"))
                {
                    command = command.Remove(command.Length - 3);
                }
                return command;
            }
            catch
            {
                throw new Exception("Chưa cài đặt phần mềm Violet");
            }
        }

        /// <summary>
        /// Returns true only when the registered executable exists and its file version is at least
        /// 1.6; otherwise it shows an error dialog and returns false. Exceptions from GetVioletPath
        /// or from parsing the version are shown in a plain message box and also yield false.
        /// </summary>
        public static bool CheckVioletApp()
        {
            try
            {
                String violetPath = GetVioletPath();
                // remove quotes
                violetPath = violetPath.Substring(1, violetPath.Length - 2);
                FileInfo fileInfo = new FileInfo(violetPath);
                if (!fileInfo.Exists)
                {
                    MessageBox.Show("Quý vị phải cài đặt phần mềm Violet mới dùng được chức năng này.\n\nHãy tải bản Violet mới nhất tại http://download.example",
                        null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                FileVersionInfo fileVer = FileVersionInfo.GetVersionInfo(violetPath);
                // The version string is split on commas, so it is expected in a form like
                // "1,6,0,0". Major and minor are combined as major*10+minor, so 1,6 gives 16 and
                // 2,0 gives 20. A string without a comma leaves one element, and vers[1] then
                // throws into the catch.
                String[] vers = fileVer.FileVersion.Split(new char[] { ',' });
                int actVersion = int.Parse(vers[0]) * 10 + int.Parse(vers[1]);
                if (actVersion < 16)
                {
                    MessageBox.Show("Quý vị phải cài đặt phần mềm Violet phiên bản từ 1.6 trở lên.\n\nHãy tải bản Violet mới nhất tại http://download.example",
                        null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                return true;
            }
            catch(Exception e)
            {
                MessageBox.Show(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Adds a 640x480 Shockwave Flash OLE control at (40, 30) on the selected slides and sets
        /// Movie and Base from the arguments, which callers give relative to the presentation
        /// folder. It also sets transparent window mode and then runs the slide briefly.
        /// </summary>
        private static void InsertShockwave(Microsoft.Office.Interop.PowerPoint.Application myPPT, String movie_prop, String base_prop)
        {                   
            SlideRange sr = myPPT.ActiveWindow.Selection.SlideRange;
            Microsoft.Office.Interop.PowerPoint.Shape oleShape =
                sr.Shapes.AddOLEObject(40, 30, 640, 480, "ShockwaveFlash.ShockwaveFlash.10"
                , "", MsoTriState.msoFalse, "", 0, "", MsoTriState.msoFalse);
            
            // OLEFormat.Object exposes the embedded control, which is cast to the Flash interop
            // interface so its properties can be set.
            ShockwaveFlashObjects.ShockwaveFlash oleShockwave = (ShockwaveFlashObjects.ShockwaveFlash)oleShape.OLEFormat.Object;
            oleShockwave.Movie = movie_prop;
            oleShockwave.Base = base_prop;
            oleShockwave.ScaleMode = 2;
            oleShockwave.WMode = "Transparent";
            
            ViewCurrentSlide(myPPT.ActivePresentation, sr);
        }

        /// <summary>
        /// Starts the slide show, goes to the index of CurrentSlide with ResetSlide true, and
        /// schedules a timer that exits the show after 500 ms on a thread-pool thread. The callback
        /// reads the view from currentView, so a second call before the timer fires replaces both
        /// fields.
        /// </summary>
        private static void ViewCurrentSlide(Presentation present, SlideRange CurrentSlide)
        {
            present.SlideShowSettings.Run();
            currentView = present.SlideShowWindow.View;
            currentView.GotoSlide(CurrentSlide.SlideIndex, MsoTriState.msoTrue);
            // Due time 500 and period 0 make the callback run once.
            viewTimer = new System.Threading.Timer(delegate(Object t) { currentView.Exit(); }, null, 500, 0);
        }

        /// <summary>
        /// Returns the active presentation's folder, or null after an error dialog when FullName
        /// contains no backslash, as for a presentation never saved to disk. Callers that use it
        /// stop when it returns null.
        /// </summary>
        private static String GetDestPath(Microsoft.Office.Interop.PowerPoint.Application myPPT)
        {
            Presentation present = myPPT.ActivePresentation;
            String filename = present.FullName;
            int lastpos = filename.LastIndexOf("\\");
            if (lastpos < 0)
            {
                MessageBox.Show("File Powerpoint phải được lưu lại trước khi thực hiện chức năng này.",
                                null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            // E.g. C:\Docs\Lesson.pptx yields C:\Docs.
            return filename.Substring(0, lastpos);
        }

        /// <summary>
        /// Takes the text between the last backslash and the last dot of the presentation path and
        /// adds "_data", e.g. C:\Docs\Lesson.pptx gives Lesson_data. The result is relative:
        /// callers join it to the presentation folder for disk work but keep it bare for the
        /// control's Movie and Base.
        /// </summary>
        private static String GetDataDir(Microsoft.Office.Interop.PowerPoint.Application myPPT)
        {
            Presentation present = myPPT.ActivePresentation;
            String filename = present.FullName;
            int lastSeparatorPos = filename.LastIndexOf("\\");
            int lastExtensionPos = filename.LastIndexOf(".");
            return filename.Substring(lastSeparatorPos + 1, lastExtensionPos - lastSeparatorPos - 1) + "_data";
        }

        /// <summary>
        /// Runs ffmpeg.exe from the Support subfolder of the registered install to convert source
        /// into dest, resampling audio to 44100 Hz and overwriting dest because of -y, and blocks
        /// until ffmpeg exits.
        /// </summary>
        public static void FFMpegConvert(String source, String dest)
        {
            String ffmpegPath = GetVioletPath();
            // Unquotes the registered path and drops its file name to get the install folder, e.g.
            // "C:\P\app.exe" becomes C:\P.
            ffmpegPath = ffmpegPath.Substring(1, ffmpegPath.Length - 2);
            ffmpegPath = ffmpegPath.Remove(ffmpegPath.LastIndexOf("\\"));
            Process CmdProcess = new Process();
            CmdProcess.StartInfo.FileName = ffmpegPath + "\\Support\\ffmpeg.exe";
            CmdProcess.StartInfo.Arguments = "-y -i \"" + source + "\" -ar 44100 \"" + dest + "\"";
            CmdProcess.StartInfo.UseShellExecute = false;
            CmdProcess.StartInfo.CreateNoWindow = true;            
            CmdProcess.Start();
            CmdProcess.WaitForExit();
        }

        /// <summary>
        /// Runs ffmpeg with only an input file, which makes it print stream information to standard
        /// error. It parses the first line that starts with two spaces and "Duration:" into
        /// seconds, or returns 0 if no line matches. Example: 00:01:30.50 gives 0*3600 + 1*60 +
        /// 30.5 = 90.5.
        /// </summary>
        public static float FFMpegGetVideoTime(String source)
        {
            String ffmpegPath = GetVioletPath();
            ffmpegPath = ffmpegPath.Substring(1, ffmpegPath.Length - 2);
            ffmpegPath = ffmpegPath.Remove(ffmpegPath.LastIndexOf("\\"));
            Process CmdProcess = new Process();
            CmdProcess.StartInfo.FileName = ffmpegPath + "\\Support\\ffmpeg.exe";
            CmdProcess.StartInfo.Arguments = " -i \"" + source + "\"";
            CmdProcess.StartInfo.UseShellExecute = false;
            CmdProcess.StartInfo.CreateNoWindow = true;
            CmdProcess.StartInfo.RedirectStandardError = true;
            CmdProcess.Start();
            StreamReader output = CmdProcess.StandardError;
            while (!output.EndOfStream)
            {
                String line = output.ReadLine();
                Match duration = Regex.Match(line, @"^  Duration: ([0-9:.]+)");
                if (duration.Success)
                {
                    String[] t = duration.Groups[1].Value.Split(new char[] { ':' });
                    // Seconds are parsed with the invariant culture so the '.' decimal point works
                    // in any user locale; hours and minutes are whole numbers.
                    return int.Parse(t[0]) * 3600 + int.Parse(t[1])*60 + float.Parse(t[2], System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            return 0;
        }

        /// <summary>
        /// Uses the same ffmpeg probe as FFMpegGetVideoTime and reads the third comma-separated
        /// token after "Video:" on the first matching stream line as WxH. For example "Video: h264,
        /// yuv420p, 640x480" gives width 640 and height 480. If no line matches, width and height
        /// keep the caller's values, which WriteVideoXVL sets to 0 so that its fallback size is
        /// used.
        /// </summary>
        public static void FFMpegGetVideoSize(String source, ref int width, ref int height)
        {
            String ffmpegPath = GetVioletPath();
            ffmpegPath = ffmpegPath.Substring(1, ffmpegPath.Length - 2); // remove quotes
            ffmpegPath = ffmpegPath.Remove(ffmpegPath.LastIndexOf("\\"));
            Process CmdProcess = new Process();
            CmdProcess.StartInfo.FileName = ffmpegPath + "\\Support\\ffmpeg.exe";
            CmdProcess.StartInfo.Arguments = " -i \"" + source + "\"";
            CmdProcess.StartInfo.UseShellExecute = false;
            CmdProcess.StartInfo.CreateNoWindow = true;
            CmdProcess.StartInfo.RedirectStandardError = true;
            CmdProcess.Start();
            StreamReader output = CmdProcess.StandardError;
            while (!output.EndOfStream)
            {
                String line = output.ReadLine();
                Match duration = Regex.Match(line, @"    Stream (.+) Video: ([\d\w]+), ([\d\w]+), ([\d\w]+)");
                if (duration.Success)
                {
                    String[] t = duration.Groups[4].Value.Split(new char[] { 'x' });
                    width = int.Parse(t[0]);
                    height = int.Parse(t[1]);
                    return;
                }
            }
        }

        /// <summary>
        /// Asks for a package file in an open dialog and hands it to InsertVioletFile; nothing
        /// happens if the presentation is unsaved or the dialog is cancelled.
        /// </summary>
        public static void InsertViolet(Microsoft.Office.Interop.PowerPoint.Application myPPT)
        {
            String destPath = GetDestPath(myPPT);
            if (destPath == null) return;
            OpenFileDialog openFileDlg = new OpenFileDialog();
            openFileDlg.Filter = "Violet files (*.xvl; *.xvd)|*.xvl;*.xvd|Violet Packages (*.swf)|*.swf|All files (*.*)|*.*";
            openFileDlg.Title="Open Violet";
            openFileDlg.RestoreDirectory = true;
            if (openFileDlg.ShowDialog() == DialogResult.OK)
            {
                InsertVioletFile(myPPT, openFileDlg.FileName, destPath);
            }
        }

        /// <summary>
        /// Places a package under &lt;destPath&gt;\&lt;data dir&gt;\&lt;pack name&gt; and inserts a
        /// Flash control that plays its Player.swf. For .swf input, the folder that holds the file
        /// is copied as the package and named after that folder. Any other extension runs the
        /// registered program with /pack html, naming the package "Package - " plus the file name
        /// minus its last four characters, e.g. quiz.xvl gives "Package - quiz".
        /// </summary>
        public static void InsertVioletFile(Microsoft.Office.Interop.PowerPoint.Application myPPT, String violetFilePath, String destPath)
        {
            String dataDir = GetDataDir(myPPT);

            String fullDataDir = destPath + "\\" + dataDir;
            if (!Directory.Exists(fullDataDir))
            {
                Directory.CreateDirectory(fullDataDir);
            }
            int lastpos = violetFilePath.LastIndexOf("\\");
            String violetDir = violetFilePath.Substring(0,lastpos);
            String violetFile = violetFilePath.Substring(lastpos + 1);
            // Only .swf, in any letter case, counts as a ready package; .xvl, .xvd and every other
            // extension take the packing branch.
            bool legacyFormat = !violetFile.EndsWith(".swf", StringComparison.OrdinalIgnoreCase);
            String packName = legacyFormat ? "Package - " + violetFile.Remove(violetFile.Length - 4) : violetDir.Substring(violetDir.LastIndexOf("\\") + 1);
            String fullPackPath = fullDataDir + "\\" + packName;

            // An existing package folder means this pack name was embedded before; No leaves it
            // untouched, while Yes rebuilds into the same folder.
            if (Directory.Exists(fullPackPath))
            {
                DialogResult result = MessageBox.Show(packName + " đã được nhúng. Có ghi đè lên không?",
                      "Xác nhận", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.No)
                    return;
            }

            if (legacyFormat)
            {
                Process VioletProcess = new Process();
                VioletProcess.StartInfo.FileName = GetVioletPath();
                // The output folder and source file are each quoted so paths with spaces stay
                // whole, and the method waits for the packer to exit before the control is
                // inserted.
                VioletProcess.StartInfo.Arguments = "/pack html " + "\"" + fullPackPath + "\" \"" + violetFilePath + "\"";
                VioletProcess.Start();
                VioletProcess.WaitForExit();
            }
            else
            {
                CopyDirectory(violetDir, fullPackPath);
            }

            // From here paths are relative, e.g. Lesson_data\Package - quiz, so the control refers
            // to files beside the presentation rather than by absolute path.
            packName = dataDir + "\\" + packName;
            InsertShockwave(myPPT, packName + "\\Player.swf", packName);
        }

        /// <summary>
        /// Same flow as InsertViolet, but for a single .swf passed on with no query string.
        /// </summary>
        public static void InsertFlash(Microsoft.Office.Interop.PowerPoint.Application myPPT)
        {
            String destPath = GetDestPath(myPPT);
            if (destPath == null) return;
            OpenFileDialog openFileDlg = new OpenFileDialog();
            openFileDlg.Filter = "Flash Movie (*.swf)|*.swf|All files (*.*)|*.*";
            openFileDlg.Title = "Open Flash Movie";
            openFileDlg.RestoreDirectory = true;
            if (openFileDlg.ShowDialog() == DialogResult.OK)
            {
                InsertFlashFile(myPPT, openFileDlg.FileName, "", destPath);
            }
        }

        /// <summary>
        /// Copies the movie into the data folder under its own file name, asking before it
        /// overwrites an existing copy. It then inserts it with Movie set to the relative path plus
        /// vars, which is empty or a query string such as "?_startFrame=3" from InsertLibrary, and
        /// with Base left empty.
        /// </summary>
        private static void InsertFlashFile(Microsoft.Office.Interop.PowerPoint.Application myPPT, String swfFilePath, String vars, String destPath)
        {
            String dataDir = GetDataDir(myPPT);
            String fullDataDir = destPath + "\\" + dataDir;
            if (!Directory.Exists(fullDataDir))
            {
                Directory.CreateDirectory(fullDataDir);
            }
            String swfFile = Path.GetFileName(swfFilePath);
            String destFile = fullDataDir + "\\" + swfFile;
            if (File.Exists(destFile))
            {
                DialogResult result = MessageBox.Show(swfFile + " đã tồn tại trong thư mục làm việc. Có ghi đè lên không?",
                      "Xác nhận", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.No)
                    return;
            }
            File.Copy(swfFilePath, destFile, true);
            InsertShockwave(myPPT, dataDir + "\\" + swfFile + vars, "");
        }

        /// <summary>
        /// Writes a scenario file whose root LECTURE_INFO holds one SECTION_INFO, which holds one
        /// ITEM_INFO, which holds one MEDIA element for the video. XmlTextWriter first creates the
        /// file with just an empty root, then XmlDocument reloads it, adds the attributes and
        /// children, and saves back over it.
        /// </summary>
        private static void WriteVideoXVL(String xvlFile, String flvFile, String srcFile, bool autoPlay, bool hideCtrl)
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlTextWriter textWriter = new XmlTextWriter(xvlFile, Encoding.UTF8);
            textWriter.WriteStartDocument();
            textWriter.WriteStartElement("LECTURE_INFO");
            textWriter.Close();

            xmlDoc.Load(xvlFile);
            XmlElement root = xmlDoc.DocumentElement;
            root.SetAttribute("Title", "");
            root.SetAttribute("Layout", "0");
            root.SetAttribute("Version", "1.6");
            root.SetAttribute("Info", "");
            root.SetAttribute("Check", "13");
            
            XmlElement section = xmlDoc.CreateElement("SECTION_INFO");
            section.SetAttribute("label", "Chủ đề 1");
            root.AppendChild(section);
            XmlElement item = xmlDoc.CreateElement("ITEM_INFO");
            item.SetAttribute("label", "Mục 1");
            item.SetAttribute("title", "");
            section.AppendChild(item);

            // Both sizes start at 0, so a failed size probe leaves them at 0 and selects the
            // 596x447 default below.
            int width = 0;
            int height = 0;
            float videoTime = FFMpegGetVideoTime(srcFile);
            FFMpegGetVideoSize(srcFile, ref width, ref height);
            int px, py;
            if (width == 0 || height == 0)
            {
                px = 596;
                py = 447;
            }
            else if (width * 447 >= height * 666)
            {
                // The video is fitted inside a 666x447 box, keeping its aspect ratio, by
                // cross-multiplying instead of dividing. A wide video such as 1280x720 gives
                // 572160 >= 479520, so px=666 and py=666*720/1280=374 after integer division.
                px = 666;
                py = 666 * height / width;
            }
            else
            {
                // A taller video such as 640x480 gives 286080 < 319680, so py=447 and
                // px=447*640/480=596.
                py = 447;
                px = 447 * width / height;
            }
            XmlElement media = xmlDoc.CreateElement("MEDIA");
            media.SetAttribute("top", "0");
            media.SetAttribute("left", "33");
            media.SetAttribute("width", px.ToString());
            media.SetAttribute("height", py.ToString());
            if (autoPlay)
                media.SetAttribute("autoPlay", "true");
            if (hideCtrl)
                media.SetAttribute("hideControl", "true");
            // Written with the invariant culture, so it always uses '.' as the decimal point, just
            // as FFMpegGetVideoTime parsed it.
            media.SetAttribute("time", videoTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
            // The url is relative to the package folder, e.g. Data\clip.flv.
            media.SetAttribute("url", flvFile);
            item.AppendChild(media);

            xmlDoc.Save(xvlFile);
        }

        /// <summary>
        /// The file dialog is owned by the PowerPoint window, wrapped from its HWND, so it opens
        /// over PowerPoint; the chosen file goes to InsertMovieFile.
        /// </summary>
        public static void InsertMovie(Microsoft.Office.Interop.PowerPoint.Application myPPT)
        {
            IWin32Window win = new WindowWrapper((IntPtr)myPPT.ActiveWindow.HWND);

            String destPath = GetDestPath(myPPT);
            if (destPath == null) return;

            OpenFileDialog openFileDlg = new OpenFileDialog();
            openFileDlg.Filter = "Video Files (*.flv; *.mp3; *.mpg; *.avi; *.mov; *.wmv; *.dat; *.3gp)|*.flv;*.mp3;*.mp4;*.mpg;*.mpe;*.mpeg;*.mpa;*.avi;*.mov;*.wmv;*.asf;*.dat;*.3gp;|All files (*.*)|*.*";
            openFileDlg.Title="Open Video";
            openFileDlg.RestoreDirectory = true;
            if (openFileDlg.ShowDialog(win) == DialogResult.OK)
            {
                InsertMovieFile(myPPT, openFileDlg.FileName, destPath);
            }
        }

        /// <summary>
        /// Builds the package folder "&lt;data dir&gt;\Package - &lt;name&gt;" with a Data
        /// subfolder and puts the video there, copied as is for .flv and .mp4 or converted through
        /// VideoConvertDlg otherwise. It then copies the player from the install's Frame folder,
        /// writes Scenario.xvl and inserts the player control with ?nobkgnd=true. Cancelling the
        /// format dialog stops before any folder is created.
        /// </summary>
        private static void InsertMovieFile(Microsoft.Office.Interop.PowerPoint.Application myPPT, String videoFilePath, String destPath)
        {
            IWin32Window win = new WindowWrapper((IntPtr)myPPT.ActiveWindow.HWND);

            String ext = Path.GetExtension(videoFilePath).ToLower();
            String name = Path.GetFileNameWithoutExtension(videoFilePath);
            // The dialog receives the source extension, and afterwards its format field supplies
            // the target extension while autoPlay and hideCtrl feed WriteVideoXVL.
            VideoFormat dlgFormat = new VideoFormat();
            dlgFormat.format = ext;
            if(dlgFormat.ShowDialog(win) != DialogResult.OK)
                return;

            String packPath = GetVioletPath();
            packPath = packPath.Substring(1, packPath.Length - 2);
            packPath = packPath.Remove(packPath.LastIndexOf("\\"));
            String dataDir = GetDataDir(myPPT);
            String packName = dataDir + "\\" + "Package - " + name;
            String fullPackDir = destPath + "\\" + packName;
            String fullDataDir = fullPackDir + "\\" + "Data";
            String dstExt = dlgFormat.format;
            // E.g. D:\clip.avi with .flv chosen becomes <presentation folder>\Lesson_data\Package
            // - clip\Data\clip.flv.
            String fullDataFile = fullDataDir + "\\" + name + dstExt;

            if (!Directory.Exists(fullPackDir))
            {
                Directory.CreateDirectory(fullPackDir);
            }
            if (!Directory.Exists(fullDataDir))
            {
                Directory.CreateDirectory(fullDataDir);
            }
            if (ext == ".flv" || ext == ".mp4")
            {
                File.Copy(videoFilePath, fullDataFile, true);
            }
            else
            {
                VideoConvertDlg convertDlg = new VideoConvertDlg();
                convertDlg.Show(win);
                // A false result returns before Player.swf and Scenario.xvl are written, leaving
                // the folders created above in place.
                if (!convertDlg.FFMpegConvert(videoFilePath, fullDataFile))
                    return;
            }
            File.Copy(packPath + "\\Frame\\Player.swf", fullPackDir + "\\Player.swf", true);
            // Duration and size are probed from the original source file, not from the converted
            // copy.
            WriteVideoXVL(fullPackDir + "\\Scenario.xvl", "Data\\" + name + dstExt, videoFilePath, dlgFormat.autoPlay, dlgFormat.hideCtrl);
            InsertShockwave(myPPT, packName + "\\Player.swf?nobkgnd=true", packName);
        }

        /// <summary>
        /// Runs PluginEditor.exe from the install's Lecture\Plugin folder with the plugin name and
        /// a quoted package path, and waits for it to exit. It keeps the first output line in
        /// processOutput and returns the exit code, which callers treat as success only when it is
        /// 1.
        /// </summary>
        private static int RunPluginEditor(String plgName, String packPath)
        {
            String exePath = GetVioletPath();
            exePath = exePath.Substring(1, exePath.Length - 2);
            exePath = exePath.Remove(exePath.LastIndexOf("\\"));
            Process CmdProcess = new Process();
            CmdProcess.StartInfo.FileName = exePath + "\\Lecture\\Plugin\\PluginEditor.exe";
            CmdProcess.StartInfo.Arguments = plgName + " \"" + packPath + "\"";
            CmdProcess.StartInfo.UseShellExecute = false;
            CmdProcess.StartInfo.RedirectStandardOutput = true;
            CmdProcess.Start();
            CmdProcess.WaitForExit();
            EmbedViolet.processOutput = CmdProcess.StandardOutput.ReadLine();
            return CmdProcess.ExitCode;
        }

        /// <summary>
        /// Dispatches on the lower-case extension: swf goes to InsertFlashFile with vars, flv and
        /// mp4 to InsertMovieFile, and xvd to InsertVioletFile. Anything else is loaded as a bitmap
        /// to read its size and added as a picture saved in the document, not linked, centred by
        /// the slide master's width and height.
        /// </summary>
        public static void InsertPicture(Microsoft.Office.Interop.PowerPoint.Application myPPT, String filename, String vars, String type, String destPath)
        {
            if (type == "swf")
            {
                InsertFlashFile(myPPT, filename, vars, destPath);
            }
            else if (type == "flv" || type == "mp4")
            {
                InsertMovieFile(myPPT, filename, destPath);
            }
            else if (type == "xvd")
            {
                InsertVioletFile(myPPT, filename, destPath);
            }
            else
            {
                SlideRange sr = myPPT.ActiveWindow.Selection.SlideRange;
                Microsoft.Office.Interop.PowerPoint.Master master = myPPT.ActivePresentation.SlideMaster;

                // The bitmap is used only for its width and height and is disposed right after,
                // which releases its hold on the file before InsertLibrary deletes a downloaded
                // temp copy.
                System.Drawing.Image myImage = new System.Drawing.Bitmap(filename);
                sr.Shapes.AddPicture(filename, MsoTriState.msoFalse, MsoTriState.msoTrue, (master.Width - myImage.Width) / 2, (master.Height - myImage.Height) / 2, myImage.Width, myImage.Height);
                myImage.Dispose();
            }
        }

        /// <summary>
        /// Opens the plugin editor's library browser and inserts what it returns; an exit code
        /// other than 1 inserts nothing. The output is a path or http URL, optionally followed by
        /// '|' and a frame, so "C:\lib\a.swf|3" gives returnFile C:\lib\a.swf, vars ?_startFrame=3
        /// and type swf.
        /// </summary>
        public static void InsertLibrary(Microsoft.Office.Interop.PowerPoint.Application myPPT)
        {
            String destPath = GetDestPath(myPPT);
            if (destPath == null) return;
            if (1 != RunPluginEditor("Library", ""))
                return;
            String returnFile = EmbedViolet.processOutput;
            String vars = "";
            int pos = returnFile.IndexOf("|");
            if (pos != -1)
            {
                vars = "?_startFrame=" + returnFile.Substring(pos + 1);
                returnFile = returnFile.Remove(pos);                
            }
            String type = returnFile.Substring(returnFile.LastIndexOf('.') + 1).ToLower();

            // Remote items are downloaded to a random temp name that keeps the type as its
            // extension, because InsertPicture and the methods it calls work on local paths and
            // read extensions. The temp file is deleted once insertion returns.
            if (returnFile.StartsWith("http://"))
            {
                WebClient webClient = new WebClient();
                String tempFile = Path.GetTempPath() + Path.GetRandomFileName() + "." + type;
                webClient.DownloadFile(returnFile, tempFile);
                InsertPicture(myPPT, tempFile, vars, type, destPath);
                File.Delete(tempFile);
            }
            else
            {
                InsertPicture(myPPT, returnFile, vars, type, destPath);
            }
        }

        /// <summary>
        /// Names a new package folder from the data folder, the presentation name and a number N,
        /// taking the smallest N from 1 whose folder does not exist yet, e.g. 3 when 1 and 2 exist.
        /// The plugin editor builds the package there, and the player control is inserted only when
        /// it exits with 1.
        /// </summary>
        public static void InsertVioletTool(Microsoft.Office.Interop.PowerPoint.Application myPPT, String plgName)
        {
            String destPath = GetDestPath(myPPT);
            if (destPath == null) return;

            SlideRange sr = myPPT.ActiveWindow.Selection.SlideRange;
            String presFile = Path.GetFileName(myPPT.ActivePresentation.FullName);
            presFile = presFile.Remove(presFile.LastIndexOf("."));
            String packName = GetDataDir(myPPT) + "\\" + presFile + " - Violet Package ";
            String fullPackPath = destPath + "\\" + packName;

            int num = 1;
            while (Directory.Exists(fullPackPath + num))
                num++;
            packName = packName + num;
            fullPackPath = fullPackPath + num;

            if (RunPluginEditor(plgName, fullPackPath) == 1)
            {
                InsertShockwave(myPPT, packName + "\\Player.swf?nobkgnd=true", packName);
            }
        }

        /// <summary>
        /// Both paths go through Path.GetFullPath, which collapses '..' segments before comparing,
        /// and path must lie strictly below folder. The added trailing backslash keeps a sibling
        /// such as C:\Docs2 from matching C:\Docs.
        /// </summary>
        private static bool IsInsideFolder(String folder, String path)
        {
            String root = Path.GetFullPath(folder).TrimEnd('\\') + "\\";
            String full = Path.GetFullPath(path);
            // The comparison ignores case, like Windows paths; the folder itself is not inside it.
            return full.Length > root.Length && full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Finds the first Flash control on the selected slides and reruns the plugin editor in
        /// Change mode on its package folder, taken from Base joined to the presentation folder. On
        /// success it reloads Player.swf into layer 0 and replays the slide. The method returns
        /// after that first control whatever the outcome.
        /// </summary>
        public static void EditVioletTool(Microsoft.Office.Interop.PowerPoint.Application myPPT)
        {
            SlideRange currentSlide = myPPT.ActiveWindow.Selection.SlideRange;
            for (int i = 1; i <= currentSlide.Shapes.Count; ++i)
            {
                Microsoft.Office.Interop.PowerPoint.Shape msh = currentSlide.Shapes[i];
                if ((msh.Type == MsoShapeType.msoOLEControlObject) && msh.OLEFormat.ProgID.StartsWith("ShockwaveFlash"))
                {
                    ShockwaveFlashObjects.ShockwaveFlash flash = (ShockwaveFlashObjects.ShockwaveFlash)msh.OLEFormat.Object;
                    String destPath = GetDestPath(myPPT);
                    if (destPath == null) return;
                    String fullPackPath = destPath + "\\" + flash.Base;
                    // A Base that resolves outside the presentation folder, e.g. ..\..\other,
                    // stops the edit before the editor runs on it.
                    if (!IsInsideFolder(destPath, fullPackPath))
                        return;

                    if (RunPluginEditor("Change", fullPackPath) != 1)
                        return;
                    flash.LoadMovie(0, fullPackPath + "\\Player.swf");
                    ViewCurrentSlide(myPPT.ActivePresentation, currentSlide);
                    return;
                }
            }
        }

        /// <summary>
        /// Deletes the first Flash control on the selected slides together with its package folder,
        /// after a Yes on the confirmation dialog. Base is joined to the presentation folder and
        /// must resolve inside it.
        /// </summary>
        public static void DeleteVioletTool(Microsoft.Office.Interop.PowerPoint.Application myPPT)
        {
            SlideRange currentSlide = myPPT.ActiveWindow.Selection.SlideRange;
            for (int i = 1; i <= currentSlide.Shapes.Count; ++i)
            {
                Microsoft.Office.Interop.PowerPoint.Shape msh = currentSlide.Shapes[i];
                if ((msh.Type == MsoShapeType.msoOLEControlObject) && msh.OLEFormat.ProgID.StartsWith("ShockwaveFlash"))
                {
                    DialogResult result = MessageBox.Show("Chức năng này không thể Undo. Quý vị có chắc chắn muốn xóa?",
                                          "Xóa", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (result == DialogResult.No)
                        return;

                    String destPath = GetDestPath(myPPT);
                    ShockwaveFlashObjects.ShockwaveFlash flash = (ShockwaveFlashObjects.ShockwaveFlash)msh.OLEFormat.Object;
                    if (destPath == null) return;
                    String fullPackPath = destPath + "\\" + flash.Base;
                    // An empty Base, as InsertFlashFile creates, resolves to the presentation
                    // folder itself and is rejected, so neither the folder nor the shape is
                    // deleted.
                    if (!IsInsideFolder(destPath, fullPackPath))
                        return;
                    // Passing true removes the package's files and subfolders; if this throws, the
                    // method stops before the shape is deleted.
                    Directory.Delete(fullPackPath, true);
                    msh.Delete();
                    return;
                }
            }
        }


    }
}
