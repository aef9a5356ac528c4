/*
 * Shows a scout's advancements split across two side-by-side list views and opens a detail page
 * for a tapped advancement. OnAppearing reads the ScoutVM binding context, which must be set
 * before the page appears, then loads the scout's advancement rows and deals them alternately into
 * the two lists. Tapping a real row pushes a ScoutAdvancementItem page bound to a new
 * ScoutAdvancementVM.
 */
using CampTrack.Models;
using CampTrack.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScoutItem : ContentPage
    {
        public ScoutItem()
        {
            InitializeComponent();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            Scout scout = ((ScoutVM)this.BindingContext).Scout;
            // Waits on the query's Result, so both lists are built from the complete set of rows
            // for this scout's Id.
            List<ScoutAdvancementJoin> listAdvancements = App.Database.GetAdvancementListScout(scout.Id).Result;

            List<ScoutAdvancementJoin> listSource1 = new List<ScoutAdvancementJoin>();
            List<ScoutAdvancementJoin> listSource2 = new List<ScoutAdvancementJoin>();
            int count = 0;
            // Split the list into 2 independent lists
            foreach (ScoutAdvancementJoin item in listAdvancements)
            {
                // Items alternate by position: with five items, list one gets items 0, 2 and 4,
                // and list two gets items 1 and 3.
                switch (count++ % 2)
                {
                    case 0: listSource1.Add(item); break;
                    case 1: listSource2.Add(item); break;
                }
            }

            // Make sure the lists are equal (Add an empty item to the shorter one).
            ScoutAdvancementJoin dummyAdvancement = new ScoutAdvancementJoin();
            // List one is never shorter, so only list two can need padding; five items give 3 and
            // 2, and the blank row makes it 3 and 3.
            if (listSource2.Count < listSource1.Count) listSource2.Add(dummyAdvancement);

            listView1.ItemsSource = listSource1;
            listView2.ItemsSource = listSource2;

            // Removes the Save toolbar item when the view model does not allow saving.
            if (!((ScoutVM)BindingContext).CanSave)
            {
                ViewHelpers.RemoveSave(this.ToolbarItems);
            }
            await Task.Yield();
        }

        private async void OnListItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Navigation only happens when there is a selected item to open.
            if (e.SelectedItem != null)
            {
                ScoutAdvancementJoin scoutAdvancement = (ScoutAdvancementJoin)e.SelectedItem;

                // Don't do anything when dummy advancement is tapped.
                if (scoutAdvancement.Id == null) return;

                ScoutAdvancementVM scoutAdvancementVM = new ScoutAdvancementVM(scoutAdvancement);

                await Navigation.PushAsync(new ScoutAdvancementItem()
                {
                    BindingContext = scoutAdvancementVM
                });
            }
        }

    }
}
