// Stands in for Xamarin.Android.Support.Compat: permission checks on a device that has storage granted.
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using StandIn;

namespace Android.Support.V4.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        public static Permission CheckSelfPermission(Context context, string permission) => Permission.Granted;
    }
}

namespace Android.Support.V4.App
{
    public class ActivityCompat : Java.Lang.Object
    {
        /// <summary>
        /// Grants everything and answers through the activity's callback from the UI loop.
        /// </summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            UiLoop.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Permission.Granted).ToArray()));
        }
    }
}
