/*
 * Code-behind for the staff page. Each time the page appears, it binds a fresh view model with its
 * buttons enabled.
 */
using CampTrack.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddRemoveStaff : ContentPage
    {
        public AddRemoveStaff()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A new view model on every appearance discards any state left from a previous visit.
            BindingContext = new AddRemoveStaffVM { ButtonsEnabled = true };
        }
    }
}
