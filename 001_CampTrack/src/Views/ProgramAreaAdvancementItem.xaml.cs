/*
 * On appearing, removes the Save toolbar item when the bound ProgramAreaAdvancementVM does not
 * permit saving. The cast needs that view model to be set before the page shows.
 */
using System.Threading.Tasks;
using CampTrack.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgramAreaAdvancementItem : ContentPage
    {
        public ProgramAreaAdvancementItem()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (!((ProgramAreaAdvancementVM)BindingContext).CanSave)
                ViewHelpers.RemoveSave(ToolbarItems);
            await Task.Yield();
        }
    }
}
