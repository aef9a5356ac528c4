/*
 * Page whose save toolbar item is removed on appearing when its bound view model disallows saving.
 */
using CampTrack.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangeWeek : ContentPage
    {
        public ChangeWeek()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // BindingContext must already be a ChangeWeekVM when the page appears.
            if (!((ChangeWeekVM)this.BindingContext).CanSave)
            {
                ViewHelpers.RemoveSave(ToolbarItems);
            }
            await System.Threading.Tasks.Task.Yield();
        }
    }
}
