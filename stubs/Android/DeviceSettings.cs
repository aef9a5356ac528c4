// Stands in for the device itself: where its storage is and which platform it reports.
namespace StandIn
{
    public static class DeviceSettings
    {
        /// <summary>
        /// The folder that stands for the device's storage: external storage, MyDocuments and the
        /// property store.
        /// </summary>
        public static string StorageFolder { get; set; }

        /// <summary>
        /// The name that Device.RuntimePlatform reports: "Android" (the tablet) or "UWP" (the office).
        /// </summary>
        public static string Platform { get; set; } = "Android";
    }
}
