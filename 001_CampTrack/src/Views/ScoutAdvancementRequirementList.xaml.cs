using CampTrack.ViewModels;
using CampTrack.Models;
using CampTrack.Views;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

// https://docs.microsoft.com/en-us/xamarin/xamarin-forms/user-interface/listview/data-binding-with-mvvm?tabs=xaml%2Cxamarin-studio

// When the list page is loaded, the workflow is:
// 1.	OnAppearing is executed
// 2.	Query the database for the active records and assign them to ListView.ItemSource.  This will display those records

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class ScoutAdvancementRequirementList : ContentPage
    {
        #region ScoutAdvancementRequirementList()
        public ScoutAdvancementRequirementList()
        {
            // Set the content of the page to the visual design
            InitializeComponent();
        }
        #endregion
        #region Public Methods
        #region OnAppearing()
        /// <summary>
        /// async void so the page lifecycle can call it; exceptions thrown here are not observed by
        /// any caller. The query result is read with .Result, which blocks the UI thread until the
        /// database task finishes.
        /// </summary>
        protected override async void OnAppearing()
        { 
            base.OnAppearing();
            // Call the Database Controller routine to fetch the filtered list of scouts and grab the result of the
            // task.
            listView.ItemsSource = App.Database.GetScoutAdvancementRequirementList(string.Empty, string.Empty, FetchType.Active, default(DateTime)).Result;
            // The binding context is a MenuModel rather than the list items, so the page template
            // can bind menu commands; the rows get their data through ItemsSource instead.
            this.BindingContext = new MenuModel((App)App.Current);
            // End of inital request loading the list.
            // Free up the thread until it is requested again
            await System.Threading.Tasks.Task.Yield();
        }
        #endregion
        #endregion
        #region Private Methods
        #region OnItemAdded()
        /// <summary>
        /// A view model built with no source row gives the detail page a blank record to fill in.
        /// </summary>
        async void OnItemAdded(object sender, EventArgs e)
        {
            // To create a new list item, simply create a ScoutAdvancementRequirementItem page and navigate to it
            await Navigation.PushAsync(new ScoutAdvancementRequirementItem
            {
                // The BindingContext of the ScoutAdvancementRequirementItem page is just a new view model
                BindingContext = new ScoutAdvancementRequirementVM()
            });
        }
        #endregion
        #region OnListItemSelected()
        /// <summary>
        /// ItemSelected fires again with a null item when the selection is cleared, so only
        /// non-null selections open a page. The selection is never cleared here, so tapping the
        /// same row again raises no new event.
        /// </summary>
        async void OnListItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // First we check if the selection is null.  This happens when we clear the list.
            if (e.SelectedItem != null)
            {
                // Get the selected list item
                ScoutAdvancementRequirementJoin scoutAdvancementRequirementJoin = (ScoutAdvancementRequirementJoin)e.SelectedItem;
                // When an item is tapped, we create a detailed ScoutAdvancementRequirementItem page and navigate to it.
                await Navigation.PushAsync(new ScoutAdvancementRequirementItem
                {
                    // The BindingContext of the page is a view model built from the item we're tapping on.
                    BindingContext = new ScoutAdvancementRequirementVM(scoutAdvancementRequirementJoin)
                });
            }
        }
        #endregion
        #endregion
    }
}
