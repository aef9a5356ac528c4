// Stands in for the services that Xamarin.Forms.Platform.Android's Forms.Init hands to Xamarin.Forms.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace StandIn
{
    class PlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !UiLoop.IsMainThread;

        /// <summary>
        /// Fixed at Light, where a device reports its own theme setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => DeviceSettings.Platform;

        public void BeginInvokeOnMainThread(Action action) => UiLoop.Post(action);

        public Ticker CreateTicker() => new LoopTicker();

        /// <summary>
        /// The loaded assemblies, the head's among them (it holds the [assembly: Dependency] lines).
        /// </summary>
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: case NamedSize.Caption: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 20;
                case NamedSize.Title: case NamedSize.Header: return 24;
                case NamedSize.Subtitle: return 18;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// Returns an empty size, where Android measures the native view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);

        /// <summary>
        /// Null here, where Android gives the app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => null;

        /// <summary>
        /// Prints the link, where Android would hand it to another app to open.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("[open] " + uri);

        public void QuitApplication()
        {
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => UiLoop.Post(() => { if (!callback()) timer.Dispose(); }), null, interval, interval);
        }
    }

    /// <summary>
    /// Drives animations (ProgressTo) from the UI loop, about 60 times a second.
    /// </summary>
    class LoopTicker : Ticker
    {
        Timer _timer;

        protected override void EnableTimer() => _timer = new Timer(_ => UiLoop.Post(() => SendSignals(16)), null, 0, 16);

        protected override void DisableTimer() => _timer?.Dispose();
    }

    class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// Keeps Application.Properties in PropertyStore.forms in the storage folder. It works
    /// synchronously, as Properties is read with .Result on the UI thread.
    /// </summary>
    class Deserializer : IDeserializer
    {
        static readonly DataContractSerializer Serializer = new DataContractSerializer(typeof(Dictionary<string, object>));

        static string StorePath => Path.Combine(DeviceSettings.StorageFolder, "PropertyStore.forms");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            if (!File.Exists(StorePath))
                return Task.FromResult<IDictionary<string, object>>(null);
            using (var stream = File.OpenRead(StorePath))
                return Task.FromResult((IDictionary<string, object>)Serializer.ReadObject(stream));
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            using (var stream = File.Create(StorePath))
                Serializer.WriteObject(stream, new Dictionary<string, object>(properties));
            return Task.CompletedTask;
        }
    }

    class StandInDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// Fixed screen values; a real device reports its own.
        /// </summary>
        public override Size PixelScreenSize => new Size(1920, 1200);

        public override Size ScaledScreenSize => new Size(1280, 800);

        public override double ScalingFactor => 1.5;
    }
}
