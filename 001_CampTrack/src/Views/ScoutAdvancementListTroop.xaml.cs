using CampTrack.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;

namespace CampTrack.Views
{
	/// <summary>
	/// List of advancements by Troop, scouts or advancements.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ScoutAdvancementListTroop : ContentPage
	{
		string _troop;
        string _orderBy;
        bool _isBusy;

        public ScoutAdvancementListTroop(string troop)
		{
			InitializeComponent ();

            // The list opens sorted by scout until a header button is tapped.
            _orderBy = "Scouts";
            _troop = troop;
        }

		protected override async void OnAppearing()
		{
			base.OnAppearing();
            // Blocks on .Result until the database query completes, so the page does not draw
            // before the list is filled.
            listView.ItemsSource = App.Database.GetAdvancementListTroop(_troop, _orderBy).Result;
            BindingContext = new MenuModel((App)Application.Current);
            await System.Threading.Tasks.Task.Yield();
        }

		// invoked by the interface call; type is "ScoutAdvancementJoin"
		// display the detail view
		async void OnListItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			// A null selection is ignored and no detail page is opened.
			if (e.SelectedItem != null)
			{
				ScoutAdvancementJoin scoutAdvancementJoin = (ScoutAdvancementJoin)e.SelectedItem;
                await Navigation.PushAsync(new ScoutAdvancementItem()
                {
                    BindingContext = new ViewModels.ScoutAdvancementVM(scoutAdvancementJoin)
                });
			}
		}

        /// <summary>
        /// The busy flag guards the whole of SortClickedCol, which is awaited, so a failing reload
        /// lands in the catch.
        /// </summary>
        async void OnSortClickedCol(object sender, EventArgs e)
        {
            if (_isBusy)
            {
                return;
            }

            _isBusy = true;

            try
            {
                await SortClickedCol(sender, e);
            }
            catch (Exception ex)
            {
                App.LogMsg(ex.ToString());
                Common.Utilities.DisplayOk(ex.ToString(), "");
            }
            finally
            {
                _isBusy = false;
            }
        }

		/// <summary>
		/// get either the Scouts or Advancements categories selected and display
		/// </summary>
		async System.Threading.Tasks.Task SortClickedCol(object sender, EventArgs e)
		{
            string p = App.GetProdgramAreaKey();

            // Only the first letter of the button text picks the order: "Scout" maps to "Scouts"
            // and "Advancement" to "Advancements". Any other first letter leaves the previous
            // order in place.
            string colCat = ((Button)sender).Text.Substring(0, 1);
			if (colCat == "S")
				_orderBy = "Scouts";
			if (colCat == "A")
				_orderBy = "Advancements";

          	listView.ItemsSource = App.Database.GetAdvancementListTroop(_troop, _orderBy).Result;
            BindingContext = new MenuModel((App)Application.Current);
            await System.Threading.Tasks.Task.Yield();
        }
	}
}
