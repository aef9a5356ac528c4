/*
 * Signs staff out by blanking the header's staff name, refreshing its view, and clearing the
 * persisted STAFF, NICK and LEVEL properties; RollupHelper stamps STAFF as the updating user.
 */
using CampTrack.Models;
using Xamarin.Forms;

namespace CampTrack.Helpers
{
    public class SignoffHelper
    {
        public static void Signoff(HeaderModel hm)
        {
            hm.StaffName = string.Empty;
            hm.OnViewChanged();
            Application.Current.Properties["STAFF"] = string.Empty;
            Application.Current.Properties["NICK"] = string.Empty;
            Application.Current.Properties["LEVEL"] = 0;
            Application.Current.SavePropertiesAsync();
        }
    }
}
