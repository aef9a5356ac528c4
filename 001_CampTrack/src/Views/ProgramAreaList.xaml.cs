/*
 * Shows the program areas loaded from the local database and opens an edit page for a new or
 * tapped area. The list is rebuilt each time the page appears, so changes made on the edit page
 * show when the user returns. The current program area's sync time is replaced by the server
 * update date stored in the application properties, when one exists.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using CampTrack.Models;
using System.Threading.Tasks;

namespace CampTrack.Views
{
    public partial class ProgramAreaList : ContentPage
    {

        public ProgramAreaList()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            List<ProgramAreaJoin> prgramAreas = App.Database.GetProgramAreaList(FetchType.All).Result;
            //the current program area displays the stored server update date
            DateTime lastServerUpdate = DateTime.MinValue;
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey("LASTSERVERUPDATE"))
            {
                // The stored value is a string. If the key is absent, MinValue stays as the marker
                // for "no stored date" and the loop changes nothing.
                lastServerUpdate = DateTime.Parse((String)Application.Current.Properties["LASTSERVERUPDATE"]);
            }
            foreach (ProgramArea pa in prgramAreas)
            {
                // Only the area whose Id equals the app's current key takes the stored date. For
                // example, with key 3, only area 3 changes.
                if (pa.Id == App.GetProdgramAreaKey() && lastServerUpdate != DateTime.MinValue)
                {
                    pa.LastSynchTime = lastServerUpdate;
                }
            }
            listView.ItemsSource = prgramAreas;
            BindingContext = new MenuModel((App)Application.Current);
            await Task.Yield();
        }

        async void OnItemAdded(object sender, EventArgs e)
        {
            // A view model built with no argument starts the edit page with a new, empty area.
            await Navigation.PushAsync(
                new ProgramAreaItem
                {
                    BindingContext = new ViewModels.ProgramAreaVM()
                });
        }

        async void OnListItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // A null selection is ignored, so no page is pushed.
            if (e.SelectedItem != null)
            {
                ProgramArea programArea = (ProgramArea)e.SelectedItem;
                await Navigation.PushAsync(
                    new ProgramAreaItem
                    {
                        BindingContext = new ViewModels.ProgramAreaVM(programArea)
                    });
            }
        }
    }
}
