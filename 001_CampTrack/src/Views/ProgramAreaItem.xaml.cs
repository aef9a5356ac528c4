/*
 * Page showing a program area that, on each appearance, removes the save toolbar item when its
 * bound ProgramAreaVM reports it cannot save.
 */
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CampTrack.ViewModels;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgramAreaItem : ContentPage
    {
        public ProgramAreaItem()
        {
            InitializeComponent();
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // BindingContext must already be a ProgramAreaVM here, or the cast throws.
            if (!((ProgramAreaVM)BindingContext).CanSave)
            {
                ViewHelpers.RemoveSave(ToolbarItems);
            }

            await Task.Yield();
        }
    }
}
