/*
 * Grants a permission when the integer level saved under "LEVEL" in the application properties
 * reaches the LevelRequired of the permission record, which is fetched synchronously; with no
 * saved level, nothing is granted.
 */
using CampTrack.Models;

namespace CampTrack.Helpers
{
    public class PermissionHelper
    {
        public static bool HasPermission(string permissionId)
        {
            if (!Xamarin.Forms.Application.Current.Properties.ContainsKey("LEVEL"))
                return false;

            int lvl = (int)Xamarin.Forms.Application.Current.Properties["LEVEL"];

            Permission aPermission = App.Database.FetchPermissionAsync(permissionId).Result;
            if (lvl >= aPermission.LevelRequired)
            {
                return true;
            }
            return false;
        }
    }

}
