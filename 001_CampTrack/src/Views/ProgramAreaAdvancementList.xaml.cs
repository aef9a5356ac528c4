using CampTrack.Helpers;
using CampTrack.Models;
using System;
using Xamarin.Forms;
using CampTrack.ViewModels;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgramAreaAdvancementList : ContentPage
    {
        public ProgramAreaAdvancementList()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Runs each time the page is shown, so records added or edited on the pushed item page
        /// appear in the list after navigating back.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Reads the task's Result, so the list is filled before the binding context is set;
            // default(DateTime) is DateTime.MinValue.
            listView.ItemsSource = App.Database.GetProgramAreaAdvancementList(FetchType.All, default(DateTime)).Result;
            // A new MenuModel is built on every appearance; the cast yields null if the current
            // application is not an App.
            BindingContext = new MenuModel(Application.Current as App);
            await Task.Yield();
        }
        async void OnItemAdded(object sender, EventArgs e)
        {
            // A parameterless view model gives the item page a new, empty entry.
            await Navigation.PushAsync(new ProgramAreaAdvancementItem()
            {
                BindingContext = new ProgramAreaAdvancementVM()
            });
        }

        async void OnListItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Selection events also fire with null when the selection is cleared; those are
            // skipped.
            if (e.SelectedItem != null)
            {
                // If the selected object is of another type, item is null and that null is passed
                // to the view model.
                ProgramAreaAdvancementJoin item = e.SelectedItem as ProgramAreaAdvancementJoin;
                await Navigation.PushAsync(new ProgramAreaAdvancementItem()
                {
                    BindingContext = new ProgramAreaAdvancementVM(item)
                });
            }
        }

    }
}
