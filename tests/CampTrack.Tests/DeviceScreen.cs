using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace CampTrack.Tests
{
    /// <summary>
    /// Drives the device start (stubs/Device) as a user would: one command a line on standard
    /// input, the screen read back up to its "--- ready ---" line.
    /// </summary>
    public sealed class DeviceScreen : IDisposable
    {
        public static readonly string Root = FindRoot();
        readonly Process process;

        public string Last { get; private set; }

        public DeviceScreen(string storage, string platform = "Android")
        {
            process = Run(Path.Combine(Root, "stubs/Device/bin", Configuration, "net10.0/Device.dll"), "--storage", storage, "--platform", platform);
            Last = ReadScreen();
        }

        public static string NewStorage() => Directory.CreateTempSubdirectory("camptrack-test-").FullName;

        public static string Configuration => new DirectoryInfo(Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory)).Parent.Name;

        static string FindRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "CampTrack.slnx")))
                dir = dir.Parent;
            return dir.FullName;
        }

        public static Process Run(string dll, params string[] args)
        {
            var info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false, StandardOutputEncoding = Encoding.UTF8 };
            info.ArgumentList.Add(dll);
            foreach (var a in args)
                info.ArgumentList.Add(a);
            return Process.Start(info);
        }

        string ReadScreen()
        {
            var text = new StringBuilder();
            string line;
            while ((line = process.StandardOutput.ReadLine()) != null && line != "--- ready ---")
                text.AppendLine(line);
            Assert.True(line != null, "the device stopped:\n" + text);
            return text.ToString();
        }

        /// <summary>Runs one screen command and returns the screen that follows.</summary>
        public string Do(string command)
        {
            process.StandardInput.WriteLine(command);
            process.StandardInput.Flush();
            Last = ReadScreen();
            Assert.DoesNotContain("[error]", Last);
            return Last;
        }

        /// <summary>The id of the last screen's control whose line has the given text.</summary>
        public string Id(string text)
        {
            var line = Last.Split('\n').LastOrDefault(l => l.Contains(text) && Regex.IsMatch(l, @"\[\d+\]"));
            Assert.True(line != null, "no control with '" + text + "' on:\n" + Last);
            return Regex.Matches(line.Substring(0, line.IndexOf(text)), @"\[(\d+)\]").Last().Groups[1].Value;
        }

        public string Type(string label, string text) => Do("type " + Id(label) + " " + text);

        public string SignOn(string name, string password)
        {
            Type("Entry Name:", name);
            Type("Entry Password:", password);
            return Do("tap Continue");
        }

        /// <summary>
        /// An office start signed on as setup, with each (type, csv) file imported in turn through
        /// Setup → Import (Yes to "Continue?"); ends on the main menu.
        /// </summary>
        public static DeviceScreen Office(string storage, params (string Type, string Csv)[] files)
        {
            var office = new DeviceScreen(storage, "UWP");
            office.Do("tap Sign On");
            office.SignOn("setup", "setup");
            if (files.Length == 0)
                return office;
            office.Do("tap Setup");
            office.Do("tap Import");
            foreach (var (type, csv) in files)
            {
                string done = office.Import(storage, type, csv);
                if (done.Contains("Continue?"))
                    done = office.Do("answer Yes");
                Assert.Contains("Alert: Statistics: | Imported", done);
                office.Do("answer OK");
            }
            office.Do("back");
            office.Do("back");
            return office;
        }

        /// <summary>From the main menu: Program Areas → Change Program Area → the area → Save; the screen after.</summary>
        public string ChangeProgramArea(string area)
        {
            Do("tap Program Areas");
            Do("tap Change Program Area");
            Do("pick " + Id("Picker New Program Area") + " " + area);
            return Do("tap Save");
        }

        /// <summary>On the Import page: writes the file, picks it, its type and Week 1, and taps Import Data.</summary>
        public string Import(string dir, string type, string csv)
        {
            string path = Path.Combine(dir, type + ".csv");
            File.WriteAllText(path, csv);
            Do("tap Select File");
            Do("answer " + path);
            Do("pick " + Id("Picker File Type") + " " + type);
            if (type != "Setup")
                Do("pick " + Id("Picker Week") + " Week 1");
            return Do("tap Import Data");
        }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                process.StandardInput.WriteLine("quit");
                process.StandardInput.Close();
                process.StandardOutput.ReadToEnd();
                if (!process.WaitForExit(20000))
                    process.Kill();
            }
            process.Dispose();
        }
    }
}
