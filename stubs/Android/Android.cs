// Stands in for Mono.Android: the Android.* types that the CampTrack head calls.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using StandIn;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string Internet = "android.permission.INTERNET";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Activity : Context
    {
        /// <summary>
        /// The body is empty here. On Android this base call does the activity's own setup and must
        /// be made.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }
    }

    public class Application : Context
    {
        /// <summary>
        /// This is a fresh Application with nothing behind it, not the running app's context as on
        /// Android.
        /// </summary>
        public static Context Context { get; } = new Application();
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }

    public enum ScreenOrientation
    {
        FullSensor = 10
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public static class Environment
    {
        /// <summary>
        /// The folder that stands for the device's storage.
        /// </summary>
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(DeviceSettings.StorageFolder);
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception e)
        {
            Exception = e;
        }

        public Exception Exception { get; }

        public bool Handled { get; set; }
    }

    public static class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        /// <summary>
        /// Hands an exception that escaped the UI loop to the app's handlers, as Android does.
        /// </summary>
        internal static void Raise(Exception e) => UnhandledExceptionRaiser?.Invoke(null, new RaiseThrowableEventArgs(e));
    }
}

namespace Android.Media
{
    public class MediaScannerConnection : Java.Lang.Object
    {
        /// <summary>
        /// Does nothing and never calls back. Android scans the files into the media store and
        /// reports through the listener.
        /// </summary>
        public static void ScanFile(Context context, string[] paths, string[] mimeTypes, IOnScanCompletedListener callback)
        {
        }

        public interface IOnScanCompletedListener
        {
        }
    }
}

namespace Android.Speech.Tts
{
    public enum OperationResult
    {
        Error = -1,
        Success = 0
    }

    public enum QueueMode
    {
        Flush = 0,
        Add = 1
    }

    /// <summary>
    /// Speaks by printing the text on the screen. The engine reports ready from the UI loop.
    /// </summary>
    public class TextToSpeech : Java.Lang.Object
    {
        public TextToSpeech(Context context, IOnInitListener listener)
        {
            UiLoop.Post(() => listener.OnInit(OperationResult.Success));
        }

        public OperationResult Speak(string text, QueueMode queueMode, Bundle @params, string utteranceId)
        {
            Console.WriteLine("[speaking] " + text);
            return OperationResult.Success;
        }

        public interface IOnInitListener
        {
            void OnInit(OperationResult status);
        }
    }
}
