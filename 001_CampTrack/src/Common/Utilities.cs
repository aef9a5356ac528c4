/*
 * Static helpers for a summed-character password hash, minutes since an update, page pop and OK
 * alerts, label formatting, and storing the signed-on staff member. The navigation, alert and
 * property helpers go through Application.Current, so the app and its main page must exist before
 * they are called.
 */
using System;
using System.Text;
using CampTrack.Models;
using Xamarin.Forms;

namespace CampTrack.Common
{
    public static class Utilities
    {
        /// <summary>
        /// Adds each character's UTF-16 code to the seed 1525 and returns the sum as text: "ab"
        /// gives 1525 + 97 + 98 = "1720". A null password throws.
        /// </summary>
        public static string GenerateHash(string password)
        {
            long basehash = 1525;  // ^ seed
            foreach (int nextchar in password.ToCharArray())
            {
                basehash = basehash + nextchar;
            }

            return basehash.ToString();
        }
        
        /// <summary>
        /// When the subtraction throws, the 23 h 1 min 1 s fallback yields 23 * 60 + 1 = 1381;
        /// seconds are dropped, and a time in the future gives a negative count.
        /// </summary>
        public static int MinutesSinceLastUpdate(DateTime lastUpdateTime)
        {
            TimeSpan diff;
            try
            {
                diff = (DateTime.Now).Subtract(lastUpdateTime);
            }
            catch (Exception)
            {
                diff = new TimeSpan(23, 1, 1);
            }

            // In the event someone has done something amazing and has a camp that runs over 24 hours
            // the display on the screen will show the number of minutes modulo 24 hours.
            return diff.Hours * 60 + diff.Minutes;
        }

        public static void PopAsync()
        {
            Application.Current.MainPage.Navigation.PopAsync();
        }

        public static void DisplayOk(String message, String title)
        {
            // Marshals the alert onto the UI thread so background code can call this; the alert's
            // task is not awaited.
            Device.BeginInvokeOnMainThread(() =>
            {
                App.Current.MainPage.DisplayAlert(message, title, "OK");
            });

        }

        /// <summary>
        /// An underscore becomes an apostrophe, and a character unchanged by ToUpper gets a space
        /// before it when it follows a lowercase one: "FirstAid" becomes "First Aid", but
        /// "Totin_Chip" becomes "Totin'Chip" since the apostrophe is not lowercase.
        /// </summary>
        public static string ReadableString(String gin)
        {
            StringBuilder sb = new StringBuilder();

            for (int count = 0; count < gin.Length; count++)
            {
                if (gin.Substring(count, 1) == "_")
                {
                    sb.Append("'");
                }
                else if (gin.Substring(count, 1) != gin.Substring(count, 1).ToUpper())
                {
                    sb.Append(gin.Substring(count, 1));
                }
                else
                {
                    if (count > 0 && gin.Substring(count - 1, 1) != gin.Substring(count - 1, 1).ToUpper())
                    {
                        sb.Append(" " + gin.Substring(count, 1));
                    }
                    else
                    {
                        sb.Append(gin.Substring(count, 1));
                    }
                }
            }

            return sb.ToString();
        }

        public static void SetSignonProperties(Staff s)
        {
            Application.Current.Properties[PropertyNames.StaffFullName] = s.FirstName + " " + s.LastName;
            Application.Current.Properties[PropertyNames.StaffName] = s.Name;
            Application.Current.Properties[PropertyNames.UserPermissionLevel] = s.PermissionLevel;
            // Not awaited, so the method returns before the properties are written to storage.
            Application.Current.SavePropertiesAsync();
        }

        public static string GetCSV()
        {

            int colNum = -1;
            int colSpec = -1;

            string[] headers = new string[] { "" };

            if (headers == null)
            {
                return "No columns in file.";
            }

            int col;
            for (col = 0; col < headers.Length; col++)
            {
                if (headers[col].ToUpper().StartsWith("ITEM"))
                {
                    colNum = col;
                    colSpec = col;
                }
            }

            if (colNum == -1)
            {
                return "First row did not contain a column name that started with Item.";
            }

            string[] rows = new string[] { "" };
            if (rows != null && rows.Length > colSpec)
            {
                _ = rows[colNum].Trim() != string.Empty;
            }

            return string.Empty;

        }
    }
}
