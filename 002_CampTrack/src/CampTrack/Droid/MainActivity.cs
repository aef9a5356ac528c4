/*
 * Hosts the Xamarin.Forms app as the launcher activity and exposes itself through the static
 * Instance for code that needs an Activity or Context. It routes unhandled exceptions into
 * FileHelper's trace log. Its permission callback ends the wait started in
 * FileHelper.GetLocalFilePath.
 */
using System;

using System.Threading.Tasks;

using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.OS;

using Xamarin.Forms;

namespace CampTrack.Droid

{
    /// <summary>
    /// Declaring screen size and orientation changes means turning the device doesn't recreate the
    /// activity, so OnCreate isn't run again for a rotation.
    /// </summary>
    [Activity(Label = "CampTrack", Icon = "@drawable/CampTrackIcon", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = global::Android.Content.PM.ScreenOrientation.FullSensor)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// Null until OnCreate runs, and afterwards it holds the most recently created activity.
        /// </summary>
        internal static MainActivity Instance { get; private set; }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Set before base.OnCreate, which reads them when it builds the layout.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(savedInstanceState);
            // Set before LoadApplication, so anything the new App runs while it starts already
            // sees it.
            Instance = this;
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);

            // The three handlers catch managed, unobserved-task and Java-bridged exceptions and
            // write each to the trace log. Each is removed first, so an activity created again in
            // the same process does not add it twice.
            AppDomain.CurrentDomain.UnhandledException -= CurrentDomainOnUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;

            TaskScheduler.UnobservedTaskException -= TaskSchedulerOnUnobservedTaskException;
            TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;

            AndroidEnvironment.UnhandledExceptionRaiser -= EnvironmentException;
            AndroidEnvironment.UnhandledExceptionRaiser += EnvironmentException;

            LoadApplication(new App());
        }

        static void TaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs eventArgs)
        {
            FileHelper.LogStatic(eventArgs.Exception.ToString());
        }

        static void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs eventArgs)
        {
            FileHelper.LogStatic(eventArgs.ExceptionObject.ToString());
        }

        static void EnvironmentException(object sender, RaiseThrowableEventArgs eventArgs)
        {
            FileHelper.LogStatic(eventArgs.Exception.ToString());
        }
        /// <summary>
        /// Cancels App.ecb whatever the result, granted or denied, which releases the polling loop
        /// in GetLocalFilePath. The granted results themselves are never read.
        /// </summary>
        public override async void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            App.ecb.Cancel();
            await Task.Yield();
        }

    }

}
