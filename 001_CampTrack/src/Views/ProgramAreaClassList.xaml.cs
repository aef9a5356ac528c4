/*
 * Lists program area classes from the app database and opens an item page to add a new class or
 * edit the selected one. The list and a MenuModel binding context are rebuilt on every appearance,
 * so returning from the item page shows current data.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CampTrack.Models;
using CampTrack.ViewModels;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgramAreaClassList : ContentPage
    {
        public ProgramAreaClassList()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Blocks on the task's Result, reloading all classes each time the page appears.
            listView.ItemsSource = App.Database.GetProgramAreaClassList(FetchType.All, default(DateTime)).Result;
            BindingContext = new MenuModel((App)Application.Current);

            await Task.Yield();
        }

        async void OnItemAdded(object sender, EventArgs e)
        {
            // A view model built with no arguments starts an empty class.
            await Navigation.PushAsync(new ProgramAreaClassItem
            {
                BindingContext = new ProgramAreaClassVM()
            });
        }

        async void OnListItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                // The cast throws if the list holds any other item type.
                var selected = (ProgramAreaClassJoin)e.SelectedItem;
                await Navigation.PushAsync(new ProgramAreaClassItem
                {
                    BindingContext = new ProgramAreaClassVM(selected)
                });
            }
        }
    }
}
