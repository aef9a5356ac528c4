/*
 * Code-behind for a page that lists active troops. Each time the page appears it reloads the list
 * for the current week key from App.Database and binds a MenuModel. Adding or tapping an item
 * pushes a TroopItem page, backed by either a new TroopVM or one built from the selected Troop.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CampTrack.Models;
using CampTrack.ViewModels;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TroopList : ContentPage
    {
        public TroopList()
        {
            InitializeComponent();
        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            string weekKey = App.GetWeekKey();
            // Result waits for the query to finish before the list is bound; new DateTime() passes
            // DateTime.MinValue.
            listView.ItemsSource = App.Database.GetTroopList(weekKey, FetchType.Active, new DateTime()).Result;

            this.BindingContext = new MenuModel((App)Xamarin.Forms.Application.Current);
            await System.Threading.Tasks.Task.Yield();
        }

        async void OnItemAdded(object sender, EventArgs e)
        {
            // An empty TroopVM opens the detail page for creating a troop.
            await Navigation.PushAsync(new TroopItem
            {
                BindingContext = new TroopVM()
            });
        }

        //Item Selected
        async void OnListItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The selection event can carry a null item, which is ignored.
            if (e.SelectedItem != null)
            {
                Troop tempTroop = (Troop)e.SelectedItem;
                await Navigation.PushAsync(new TroopItem
                {
                    BindingContext = new TroopVM(tempTroop)
                });
            }
        }
    }
}
