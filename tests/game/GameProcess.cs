namespace ca.talvetec.tests.game
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Xml.Linq;
    using Xunit;

    /// <summary>
    /// The built game (GoldenArrow.dll) run as a child process, since this test process already owns
    /// its one MonoGame Game. Each GameProcess starts an Xvfb of its own (800x480x24, on a display
    /// number Xvfb picks free), gives the game an empty XDG_DATA_HOME (UserData.xml lands in its
    /// GoldenArrow folder) and drives it with xdotool at the element positions of the scenes' UI files.
    /// Start may be called again after the game has ended: the next run sees the same user data.
    /// </summary>
    public sealed class GameProcess : IDisposable
    {
        private const string SceneFolder = "ca/talvetec/GoldenArrow/resource/scene/";

        private readonly Process mXvfb;
        private readonly string mDisplay;
        private readonly string mGameFolder;
        private Process mGame;
        private readonly string mDataFolder;
        private readonly List<string> mOutput = new List<string>();

        public GameProcess()
        {
            mGameFolder = FindGameFolder();
            mDataFolder = Directory.CreateTempSubdirectory("goldenarrow-").FullName;

            mXvfb = Process.Start(new ProcessStartInfo("Xvfb", "-displayfd 1 -screen 0 800x480x24 -nolisten tcp")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            });
            mXvfb.ErrorDataReceived += (s, e) => { };
            mXvfb.BeginErrorReadLine();
            mDisplay = ":" + mXvfb.StandardOutput.ReadLine().Trim();
        }

        public string UserDataPath
        {
            get { return Path.Combine(mDataFolder, "GoldenArrow", "UserData.xml"); }
        }

        public bool HasEnded
        {
            get { return mGame.HasExited; }
        }

        /// <summary>Starts the game and waits until its main menu answers: BtnMoreApps is clicked until
        /// the web browser stand-in writes its address, which is returned.</summary>
        public string Start()
        {
            ProcessStartInfo info = new ProcessStartInfo("dotnet")
            {
                WorkingDirectory = mGameFolder,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            info.ArgumentList.Add(Path.Combine(mGameFolder, "GoldenArrow.dll"));
            info.Environment["DISPLAY"] = mDisplay;
            info.Environment["ALSOFT_DRIVERS"] = "null";
            info.Environment["XDG_DATA_HOME"] = mDataFolder;

            lock (mOutput)
            {
                mOutput.Clear();
            }
            mGame = Process.Start(info);
            mGame.OutputDataReceived += (s, e) => { if (e.Data != null) lock (mOutput) mOutput.Add(e.Data); };
            mGame.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (mOutput) mOutput.Add(e.Data); };
            mGame.BeginOutputReadLine();
            mGame.BeginErrorReadLine();

            DateTime end = DateTime.Now.AddSeconds(60);
            while (DateTime.Now < end && !mGame.HasExited)
            {
                Click("BtnMoreApps");
                string line = WaitForOutput("WebBrowserTask", 1000);
                if (line != null)
                {
                    return line;
                }
            }
            throw new Exception("The main menu did not answer. Game output:\n" + string.Join("\n", Output()));
        }

        public string[] Output()
        {
            lock (mOutput)
            {
                return mOutput.ToArray();
            }
        }

        /// <summary>The first output line that contains text, waiting for it up to ms milliseconds.</summary>
        public string WaitForOutput(string text, int ms)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            do
            {
                string line = Output().FirstOrDefault(l => l.Contains(text));
                if (line != null)
                {
                    return line;
                }
                Thread.Sleep(50);
            }
            while (DateTime.Now < end);
            return null;
        }

        /// <summary>Presses and releases the left button on the centre of the element of the scene's UI
        /// file (menu.xml unless scene names another), held for several frames (the game polls the mouse
        /// once a frame), then lets the panels change.</summary>
        public void Click(string element, string scene = "menu")
        {
            int[] centre = ElementCentre(element, scene);
            XDoTool("mousemove", centre[0].ToString(), centre[1].ToString(), "mousedown", "1", "sleep", "0.15", "mouseup", "1");
            Thread.Sleep(600);
        }

        /// <summary>Drags the left button (the first touch) from the screen centre by dx, dy in five
        /// steps. Relative moves, since absolute ones are not seen while a button is held.</summary>
        public void Drag(int dx, int dy)
        {
            XDoTool(WithSteps(new List<string> { "mousemove", "400", "240", "mousedown", "1", "sleep", "0.2" }, dx, dy, "mouseup", "1"));
            Thread.Sleep(300);
        }

        /// <summary>Holds the left button, then the right one as the second touch, pulls it by dy in
        /// five steps, holds, and lets go of the right button, then the left.</summary>
        public void DrawBow(int dy)
        {
            List<string> args = new List<string> { "mousemove", "400", "240", "mousedown", "1", "sleep", "0.2", "mousedown", "3", "sleep", "0.2" };
            XDoTool(WithSteps(args, 0, dy, "sleep", "0.5", "mouseup", "3", "sleep", "0.2", "mouseup", "1"));
            Thread.Sleep(300);
        }

        private static string[] WithSteps(List<string> args, int dx, int dy, params string[] end)
        {
            for (int i = 0; i < 5; i++)
            {
                args.AddRange(new[] { "mousemove_relative", "--", (dx / 5).ToString(), (dy / 5).ToString(), "sleep", "0.08" });
            }
            args.AddRange(end);
            return args.ToArray();
        }

        /// <summary>Holds Escape (the phone's Back) down for several frames, then releases it.</summary>
        public void Back()
        {
            XDoTool("keydown", "Escape", "sleep", "0.3", "keyup", "Escape");
            Thread.Sleep(600);
        }

        /// <summary>The X screen as the user sees it (ImageMagick's import), as 8-bit RGB.</summary>
        public StbImageSharp.ImageResult Screenshot()
        {
            ProcessStartInfo info = new ProcessStartInfo("import") { UseShellExecute = false, RedirectStandardOutput = true };
            foreach (string arg in new[] { "-window", "root", "png:-" })
            {
                info.ArgumentList.Add(arg);
            }
            info.Environment["DISPLAY"] = mDisplay;
            using (Process p = Process.Start(info))
            using (MemoryStream png = new MemoryStream())
            {
                p.StandardOutput.BaseStream.CopyTo(png);
                p.WaitForExit();
                return StbImageSharp.ImageResult.FromMemory(png.ToArray(), StbImageSharp.ColorComponents.RedGreenBlue);
            }
        }

        public bool WaitForEnd(int ms)
        {
            return mGame.WaitForExit(ms);
        }

        public int ExitCode
        {
            get { return mGame.ExitCode; }
        }

        public XDocument UserData()
        {
            return XDocument.Load(UserDataPath);
        }

        /// <summary>The values saved under key in the user data entry model (Options, Player):
        /// the dictionary entry and, where the model has one, its data member of the same name.</summary>
        public static IEnumerable<XElement> Values(XDocument userData, string model, string key)
        {
            XElement value = Entries(userData.Root).First(e => Key(e) == model).Elements().First(e => e.Name.LocalName == "Value");
            foreach (XElement entry in Entries(value))
            {
                if (Key(entry) == key)
                {
                    yield return entry.Elements().First(e => e.Name.LocalName == "Value");
                }
            }
            foreach (XElement member in value.Elements().Where(e => e.Name.LocalName == key))
            {
                yield return member;
            }
        }

        private static IEnumerable<XElement> Entries(XElement parent)
        {
            XElement dictionary = parent.Elements().First(e => e.Name.LocalName == "Dictionary");
            return dictionary.Elements().Where(e => e.Name.LocalName == "KeyValueOfstringanyType");
        }

        private static string Key(XElement entry)
        {
            return entry.Elements().First(e => e.Name.LocalName == "Key").Value;
        }

        private int[] ElementCentre(string name, string scene)
        {
            XElement element = XDocument.Load(Path.Combine(mGameFolder, SceneFolder + scene + ".xml")).Descendants()
                .First(e => (string)e.Attribute("name") == name);
            double x = (double)element.Attribute("w") / 2;
            double y = (double)element.Attribute("h") / 2;
            for (XElement e = element; e != null; e = e.Parent)
            {
                x += (double?)e.Attribute("x") ?? 0;
                y += (double?)e.Attribute("y") ?? 0;
            }
            return new int[] { (int)x, (int)y };
        }

        private void XDoTool(params string[] args)
        {
            ProcessStartInfo info = new ProcessStartInfo("xdotool") { UseShellExecute = false };
            foreach (string arg in args)
            {
                info.ArgumentList.Add(arg);
            }
            info.Environment["DISPLAY"] = mDisplay;
            using (Process p = Process.Start(info))
            {
                p.WaitForExit();
            }
        }

        /// <summary>The game's output folder: tests.csproj references the game project, which is
        /// built into 001_catalvetecGoldenArrow/bin/(the same configuration and framework).</summary>
        private static string FindGameFolder()
        {
            DirectoryInfo tests = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(tests.FullName, "tests.csproj")))
            {
                tests = tests.Parent;
            }
            string output = Path.GetRelativePath(tests.FullName, AppContext.BaseDirectory);
            string folder = Path.Combine(tests.Parent.FullName, "001_catalvetecGoldenArrow", output);
            Assert.True(File.Exists(Path.Combine(folder, "GoldenArrow.dll")), "GoldenArrow.dll not built in " + folder);
            return folder;
        }

        public void Dispose()
        {
            if (mGame != null && !mGame.HasExited)
            {
                mGame.Kill();
                mGame.WaitForExit();
            }
            if (!mXvfb.HasExited)
            {
                mXvfb.Kill();
                mXvfb.WaitForExit();
            }
            Directory.Delete(mDataFolder, true);
        }
    }
}
