/*
 * Lists the active advancements and pushes an AdvancementItem page, backed by a fresh
 * AdvancementVM to add one or by one wrapping the tapped Advancement to edit it.
 */
using CampTrack.Models;
using CampTrack.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdvancementList : ContentPage
    {
        public AdvancementList()
        {
            InitializeComponent();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Refetched on every appearance so edits show after navigating back; .Result blocks
            // the UI thread until the query ends.
            listView.ItemsSource = App.Database.GetAdvancementList(FetchType.Active).Result;
            BindingContext = new MenuModel((App)Application.Current);

            await System.Threading.Tasks.Task.Yield();
        }

        async void OnItemAdded(object sender, EventArgs e)
        {
            var page = new AdvancementItem
            {
                BindingContext = new AdvancementVM()
            };

            await Navigation.PushAsync(page);
        }

        async void OnListItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // A cleared selection raises this event with null, which opens nothing.
            if (e.SelectedItem != null)
            {
                Advancement Adv = (Advancement)e.SelectedItem;
                var page = new AdvancementItem
                {
                    BindingContext = new AdvancementVM(Adv)
                };

                await Navigation.PushAsync(page);
            }
        }
    }
}
