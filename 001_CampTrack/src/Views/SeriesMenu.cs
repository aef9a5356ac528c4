/*
 * Series menu page whose sign-off passes the bound MenuModel's header to the sign-off helper, then
 * opens a modal sign-on page.
 */
using System;

using Xamarin.Forms;

namespace CampTrack.Views
{
    public partial class SeriesMenu : ContentPage
    {
        public SeriesMenu()
        {
            InitializeComponent();
        }

        private void OnSignoff(object sender, EventArgs e)
        {
            Helpers.SignoffHelper.Signoff(((MenuModel)BindingContext).HeaderModel);
            Navigation.PushModalAsync(new Signon() { BindingContext = new ViewModels.SignonVM() });
        }
    }
}
