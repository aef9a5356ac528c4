/*
 * Shows the current week's scout advancements and reloads that list when a sort button is tapped.
 * The page load and the sort build the same query from the week key, a program area key and the
 * sort order in _orderBy. The area key is emptied when the page is global. _orderBy persists, so
 * reappearing keeps the last chosen order. Add and row taps open the item page with a new view
 * model or one wrapping the selected row.
 */
using System;
using CampTrack.Models;
using CampTrack.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using CampTrack.Common;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScoutAdvancementList : ContentPage
    {
        /// <summary>
        /// When true, the program area filter is cleared so all areas are listed.
        /// </summary>
        bool _isGlobal;
        /// <summary>
        /// Starts as "Troops" and holds the last sort choice across later appearances.
        /// </summary>
        string _orderBy;
        private bool _isBusy;

        public ScoutAdvancementList(bool isGlobal)
        {
            InitializeComponent();

            _isGlobal = isGlobal;
            _orderBy = "Troops";
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            string weekKey = App.GetWeekKey();

            string programAreaKey = App.GetProdgramAreaKey();

            // An empty area key is how the global view drops the area filter.
            if (_isGlobal) { programAreaKey = string.Empty; }

            listView.ItemsSource = App.Database.GetScoutAdvancementList(weekKey, _orderBy, programAreaKey).Result;
            BindingContext = new MenuModel(Application.Current as App);
            await Task.Yield();
        }

        async void OnItemAdded(object sender, EventArgs e) {
            await Navigation.PushAsync(new ScoutAdvancementItem {
                BindingContext = new ScoutAdvancementVM()
            });
        }

        async void OnListItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The event also fires with null when the selection is cleared, which must not open a
            // page.
            if (e.SelectedItem != null) {
                var item = ( ScoutAdvancementJoin )e.SelectedItem;
                
                await Navigation.PushAsync(new ScoutAdvancementItem {
                    BindingContext = new ScoutAdvancementVM(item)
                });
            }
        }

        /// <summary>
        /// The busy flag blocks a second sort while one is running. SortClickedCol is awaited, so the
        /// flag covers the whole sort, and a failing query lands in the catch.
        /// </summary>
        async void OnSortClickedCol(object sender, EventArgs e)
        {
            if (_isBusy) return;
            _isBusy = true;

            try
            {
                await SortClickedCol(sender, e);
            }
            catch (Exception caught)
            {
                App.LogMsg(caught.ToString());
                CampTrack.Common.Utilities.DisplayOk(caught.ToString(), "");
            }
            finally
            {
                // Reset even after a failure, so later taps can sort again.
                _isBusy = false;
            }
        }

        async Task SortClickedCol(object sender, EventArgs e)
        {
            string weekKey = App.GetWeekKey();

            string programAreaKey = App.GetProdgramAreaKey();

            if (_isGlobal) { programAreaKey = string.Empty; }

            var text = ((Button)sender).Text;
            // The first letter picks the order: "Scouts" gives "S", which gives "Scouts". Other
            // letters leave _orderBy unchanged. Empty text throws here and reaches the caller's
            // catch.
            var selection = text.Substring(0, 1);

            if (selection == "T") { _orderBy = "Troops"; }
            if (selection == "S") { _orderBy = "Scouts"; }
            if (selection == "A") { _orderBy = "Advancements"; }

            listView.ItemsSource = App.Database.GetScoutAdvancementList(weekKey, _orderBy, programAreaKey).Result;
            BindingContext = new MenuModel(Application.Current as App);
            await Task.Yield();
        }
    }
}
