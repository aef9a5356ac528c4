using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScoutAdvancementRequirementItem : ContentPage
    {
        // default constructor - called by XAML
        public ScoutAdvancementRequirementItem()
        {
            InitializeComponent();
        }

        // called when the page is about to be displayed
        protected override async void OnAppearing()
        {
            // BindingContext must already be a ScoutAdvancementRequirementVM when the page
            // appears; null or another type makes the check below throw.
            base.OnAppearing();
            // remove the save button if the user is read-only
            if(! ((ViewModels.ScoutAdvancementRequirementVM)BindingContext).CanSave)
            {
                ViewHelpers.RemoveSave(ToolbarItems);
            }

            await Task.Yield();
        }
    }
}
