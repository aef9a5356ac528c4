/*
 * Holds the fields of a sign-on form: name, password, a new password with its re-entry, and an
 * origin.
 */
using Xamarin.Forms;
using CampTrack.Models;
using CampTrack.Common;
using CampTrack.Helpers;

namespace CampTrack.ViewModels
{
    class SignonVM : BaseViewModel
    {
        public SignonVM()
        {
            HeaderModel = new HeaderModel((App)App.Current);
        }

        /// <summary>
        /// Only this constructor sets Origin. With the parameterless one, Origin stays null.
        /// </summary>
        public SignonVM(string origin)
        {
            HeaderModel = new HeaderModel((App)App.Current);
            Origin = origin;
        }

        public HeaderModel HeaderModel { get; set; }

        public string Name { get; set; }

        public string Origin { get; set; }

        public string Password { get; set; }

        public string NewPassword { get; set; }

        public string ReEnter { get; set; }
    }
}
