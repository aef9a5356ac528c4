/*
 * Lists the selected program area advancements from App.Database, opens an editor with a new view
 * model when an item is added, and opens a grid for the tapped advancement.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CampTrack.Models;
using CampTrack.ViewModels;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AreaAdvancementList : ContentPage
    {
        public AreaAdvancementList ()
        {
            InitializeComponent ();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so changes made on pages pushed from here show up on
            // return; .Result waits synchronously for the query.
            listView.ItemsSource = App.Database.GetProgramAreaAdvancementList(FetchType.Selected).Result;
            BindingContext = new MenuModel(App.Current as App);
            await Task.Yield();
        }

        async void OnItemAdded(object sender, EventArgs e)
        {
            await this.Navigation.PushAsync(new ProgramAreaAdvancementItem
            {
                BindingContext = new ProgramAreaAdvancementVM()
            });
        }

        async void OnListItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The event also fires with null when the selection is cleared, so navigation is
            // skipped then.
            if (e.SelectedItem != null)
            {
                // The cast throws if the list holds items of another type.
                var program_area_advancement = (ProgramAreaAdvancementJoin)e.SelectedItem;

                await this.Navigation.PushAsync(new AdvancementGrid
                {
                    BindingContext = new AdvancementGridVM(program_area_advancement)
                });
            }
        }
    }
}
