using CampTrack.Models;
using CampTrack.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StaffList : ContentPage
    {
        public StaffList()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Reloaded each time the page appears, so edits made on StaffItem show on return.
            listView.ItemsSource = App.Database.GetStaffList(FetchType.All).Result;
            BindingContext = new MenuModel((App)Application.Current);

            await Task.Yield();
        }

        private async void OnItemAdded(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new StaffItem { BindingContext = new StaffVM() });
        }

        async void OnListItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // ItemSelected also fires with a null item when the selection is cleared.
            if (e.SelectedItem != null)
            {
                await Navigation.PushAsync(new StaffItem { BindingContext = new StaffVM((Staff)e.SelectedItem) });
            }
        }
    }
}
