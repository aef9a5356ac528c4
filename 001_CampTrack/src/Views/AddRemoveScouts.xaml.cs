/*
 * Code-behind for the scouts page. Each time the page appears, it binds a fresh view model with
 * its buttons enabled.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CampTrack.ViewModels;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddRemoveScouts : ContentPage
    {
        public AddRemoveScouts()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A new view model on every appearance discards any state left from a previous visit.
            BindingContext = new AddRemoveScoutsVM { ButtonsEnabled = true };
        }
    }
}
