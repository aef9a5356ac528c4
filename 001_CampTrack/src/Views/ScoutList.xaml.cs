/*
 * Shows the current week's scout list, re-sorts it when a sort button is tapped, and opens an edit
 * page for a new or a tapped scout. Each time the page appears, the list is reloaded for the
 * current week key in troop order and the binding context is set to a new menu model. Sort taps go
 * through a busy flag, so a tap that arrives while a sort is running is ignored. A selected row is
 * copied into a Scout before it is handed to the item page's view model.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CampTrack.Models;
using CampTrack.ViewModels;
using System.Threading.Tasks;
using CampTrack.Common;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScoutList : ContentPage
    {
        /// <summary>
        /// Set while a sort runs and cleared in a finally block, so an exception cannot leave later
        /// sort taps ignored.
        /// </summary>
        bool _isBusy;

        public ScoutList()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            string weekStart = App.GetWeekKey();
            // Reading Result holds this method until the query finishes, so the list is filled
            // before the binding context is set.
            listView.ItemsSource = App.Database.GetScoutList(weekStart, "Troops").Result;
            BindingContext = new MenuModel((App)Application.Current);
            await Task.Yield();
        }

        async void OnSortClickedCol(object sender, EventArgs e)
        {
            if (this._isBusy)
            {
                return;
            }
            this._isBusy = true;
            try
            {
                // Awaited, so the new list is assigned before the finally block clears the flag
                // and a failing query lands in the catch.
                await this.SortClickedCol(sender, e);
                return;
            }
            catch (Exception ex)
            {
                App.LogMsg(ex.ToString());
                Utilities.DisplayOk(ex.ToString(), "");
                return;
            }
            finally
            {
                this._isBusy = false;
            }
        }

        async Task SortClickedCol(object sender, EventArgs e)
        {
            string weekStart = App.GetWeekKey();
            // The first letter of the button text picks the ordering. For example, "Scouts" gives
            // "S" and orders by "Scouts". Any other letter leaves the list as it is. Empty text
            // throws here, and OnSortClickedCol catches and shows the error.
            string action = ((Button)sender).Text.Substring(0, 1);
            if (action == "T")
            {
                listView.ItemsSource = App.Database.GetScoutList(weekStart, "Troops").Result;
            }
            if (action == "S")
            {
                listView.ItemsSource = App.Database.GetScoutList(weekStart, "Scouts").Result;
            }
            if (action == "L")
            {
                listView.ItemsSource = App.Database.GetScoutList(weekStart, "LastName").Result;
            }
            await Task.Yield();
        }

        async void OnItemAdded(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ScoutItem()
            {
                BindingContext = new ScoutVM()
            });
        }

        async void OnListItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // A deselection raises this event with a null item, which is skipped.
            if (e.SelectedItem != null)
            {
                ScoutJoin sj = (ScoutJoin)e.SelectedItem;
                // Builds a Scout from the joined row's fields, because ScoutVM is given a Scout
                // rather than the join row.
                Scout b = new Scout
                {
                    Active = sj.Active,
                    FirstName = sj.FirstName,
                    Id = sj.Id,
                    LastName = sj.LastName,
                    LastUpdateTime = sj.LastUpdateTime,
                    LastUpdateUser = sj.LastUpdateUser,
                    Name = sj.Name,
                    RegisteredUnit = sj.RegisteredUnit,
                    ReplacedBy = sj.ReplacedBy,
                    ServerUpdateTime = sj.ServerUpdateTime,
                    Troop = sj.Troop
                };
                await Navigation.PushAsync(new ScoutItem()
                {
                    BindingContext = new ScoutVM(b)
                });
            }
        }
    }
}
