/*
 * Shows all weeks in a list and opens a WeekItem page to edit one: either a new blank WeekVM or
 * one built from the tapped Week. Each time the page appears, the list is refilled from the
 * database and a menu binding context is set.
 */
using CampTrack.Models;
using CampTrack.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WeekList : ContentPage
    {
        public WeekList()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, so changes made while another page was on top show here;
            // Result waits for the query before binding.
            listView.ItemsSource = App.Database.GetWeekList(FetchType.All).Result;
            BindingContext = new MenuModel((App)Application.Current);

            await Task.Yield();
        }

        /// <summary>
        /// A new week starts with an empty name and equal start and end dates.
        /// </summary>
        private async void OnItemAdded(object sender, EventArgs e)
        {
            // Navigate to the WeekItem, passing an empty Week.
            await Navigation.PushAsync(new WeekItem
            {
                BindingContext = new WeekVM()
                {
                    Name = "",
                    StartDate = new DateTime(2018, 1, 1),
                    EndDate = new DateTime(2018, 1, 1)
                }
            });
        }

        async void OnListItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The event also fires with a null selection, and then nothing opens.
            if (e.SelectedItem != null)
            {
                Week week = (Week)e.SelectedItem;
                // Navigate to the WeekItem, passing the selected Week.
                await Navigation.PushAsync(new WeekItem
                {
                    BindingContext = new WeekVM(week)
                });
            }
        }
    }
}
