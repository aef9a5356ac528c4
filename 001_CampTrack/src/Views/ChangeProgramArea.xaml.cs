/*
 * On appearing, drops the Save toolbar item when the ChangeProgramAreaVM in BindingContext reports
 * that saving is not permitted.
 */
using CampTrack.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangeProgramArea : ContentPage
    {
        public ChangeProgramArea()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // BindingContext must be a ChangeProgramAreaVM before the page appears.
            if (!((ChangeProgramAreaVM)this.BindingContext).CanSave)
            {
                ViewHelpers.RemoveSave(ToolbarItems);
            }
            await System.Threading.Tasks.Task.Yield();
        }
    }
}
