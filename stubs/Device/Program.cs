// Stands in for the Android launcher: starts the activity marked MainLauncher and runs the text screen.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;

namespace StandIn
{
    static class Program
    {
        /// <summary>
        /// Options: --storage DIR (the device's storage; env CAMPTRACK_STORAGE) and --platform NAME
        /// (what Device.RuntimePlatform reports, Android or UWP; env CAMPTRACK_PLATFORM).
        /// </summary>
        static int Main(string[] args)
        {
            string storage = System.Environment.GetEnvironmentVariable("CAMPTRACK_STORAGE");
            string platform = System.Environment.GetEnvironmentVariable("CAMPTRACK_PLATFORM") ?? "Android";
            for (int i = 0; i < args.Length; i += 2)
            {
                if (args[i] == "--storage" && i + 1 < args.Length)
                    storage = args[i + 1];
                else if (args[i] == "--platform" && i + 1 < args.Length)
                    platform = args[i + 1];
                else
                {
                    Console.Error.WriteLine("usage: Device [--storage DIR] [--platform Android|UWP] < commands");
                    return 2;
                }
            }
            storage = Path.GetFullPath(storage ?? Path.Combine(Path.GetTempPath(), "camptrack-device"));
            Directory.CreateDirectory(storage);
            // .NET takes MyDocuments from XDG_DOCUMENTS_DIR in user-dirs.dirs: the database goes to the storage folder too.
            Directory.CreateDirectory(Path.Combine(storage, ".config"));
            File.WriteAllText(Path.Combine(storage, ".config", "user-dirs.dirs"), $"XDG_DOCUMENTS_DIR=\"{storage}\"\n");
            System.Environment.SetEnvironmentVariable("HOME", storage);
            System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(storage, ".config"));
            DeviceSettings.StorageFolder = storage;
            DeviceSettings.Platform = platform;
            Console.WriteLine($"[device] storage {storage}, platform {platform}");

            Type launcher = Assembly.Load("CampTrack.Droid").GetTypes()
                .Single(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var activity = (Activity)Activator.CreateInstance(launcher);
            MethodInfo onCreate = launcher.GetMethod("OnCreate", BindingFlags.Instance | BindingFlags.NonPublic);
            TextScreen.Run(() => onCreate.Invoke(activity, new object[] { null }), Console.In);
            return 0;
        }
    }
}
