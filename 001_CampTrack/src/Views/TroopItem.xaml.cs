/*
 * Shows a troop's scouts in three side-by-side list views and opens the advancement or scout
 * detail pages from them. When the page appears, it reads the Troop from its TroopVM binding
 * context and loads that troop's scouts from App.Database. It then deals the scouts into three
 * column lists and pads the shorter columns with a blank Scout. The Save toolbar item is removed
 * when the view model cannot save.
 */
using System;
using System.Collections.Generic;
using CampTrack.ViewModels;
using CampTrack.Models;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TroopItem : ContentPage
    {
        public TroopItem()
        {
            InitializeComponent();
        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            Troop troop = ((TroopVM)BindingContext).Troop;
            List<Scout>all_scouts = App.Database.GetScoutListTroop(troop.Id).Result;
            List<Scout> ScoutsCol0 = new List<Scout>();
            List<Scout> ScoutsCol1 = new List<Scout>();
            List<Scout> ScoutsCol2 = new List<Scout>();
            int i = 0;
            // Scout number i goes to column i%3, so scouts 0, 1 and 2 fill the first row from left
            // to right.
            foreach(Scout s in all_scouts)
            {
                switch(i%3){
                    case 0:
                        ScoutsCol0.Add(s);
                        break;
                    case 1:
                        ScoutsCol1.Add(s);
                        break;
                    case 2:
                        ScoutsCol2.Add(s);
                        break;
                }
                i = i + 1;
            }
            // The padding evens out the column lengths: 4 scouts split 2, 1, 1 and are padded to
            // 2, 2, 2.
            Scout null_scout = new Scout();
            if(ScoutsCol1.Count < ScoutsCol0.Count) {
                ScoutsCol1.Add(null_scout);
            }
            if(ScoutsCol2.Count < ScoutsCol1.Count) {
                ScoutsCol2.Add(null_scout);
            }
            listView1.ItemsSource = ScoutsCol0;
            listView2.ItemsSource = ScoutsCol1;
            listView3.ItemsSource = ScoutsCol2;

            if (!((TroopVM)this.BindingContext).CanSave)
            {
                ViewHelpers.RemoveSave(ToolbarItems);
            }

            await System.Threading.Tasks.Task.Yield();
        }
        async void OnTroopAdvancementsClicked(object sender, EventArgs e)
        {
            Troop troop = ((TroopVM)BindingContext).Troop;
            await Navigation.PushAsync(new ScoutAdvancementListTroop(troop.Id));
        }
        async void OnListItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var scout= e.SelectedItem as Scout;
            // Leaves the page unchanged when the selection is cleared or the Scout's Id is null.
            if (e.SelectedItem != null && scout.Id!=null)
            {
                await Navigation.PushAsync(
                        new ScoutItem
                        {
                            BindingContext = new ScoutVM(scout)
                        }
                    );
            }
        }
    }
}
