/*
 * Lists program-area classes and opens an edit page for them: each appearance reloads the list
 * from App.Database, and adding or tapping a row pushes ProgramAreaClassItem with a new or
 * item-backed ProgramAreaClassVM.
 */
using CampTrack.Models;
using CampTrack.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClassesList : ContentPage
    {
        public ClassesList()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Reloaded on every appearance, so changes saved on the pushed item page show after
            // navigating back; .Result waits for the query before the list is bound.
            listView.ItemsSource = App.Database.GetProgramAreaClassList(FetchType.Selected).Result;
            BindingContext = new MenuModel((App)Application.Current);
            await System.Threading.Tasks.Task.Yield();
        }

        private async void OnItemAdded(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ProgramAreaClassItem
            {
                BindingContext = new ProgramAreaClassVM()
            });
        }

        async void OnListItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // SelectedItemChanged also fires with a null item when the selection is cleared, which
            // must not open a page.
            if (e.SelectedItem != null)
            {
                ProgramAreaClassJoin item = (ProgramAreaClassJoin)e.SelectedItem;
                await Navigation.PushAsync(new ProgramAreaClassItem
                {
                    BindingContext = new ProgramAreaClassVM(item)
                });
            }
        }
    }
}
