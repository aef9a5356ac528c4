/*
 * Shows a list of program area classes loaded from the app database and navigates from it. Adding
 * pushes a ProgramAreaClassItem page bound to a new ProgramAreaClassVM, while choosing a row
 * pushes a ClassGrid bound to that row's class.
 */
using CampTrack.Models;
using CampTrack.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClassList : ContentPage
    {
        public ClassList()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The list is reloaded every time the page appears, so changes made on pushed pages
            // show after returning here.
            listView.ItemsSource = App.Database.GetProgramAreaClassList(FetchType.Selected, default(DateTime)).Result;
            BindingContext = new MenuModel((App)App.Current);
            await Task.Yield();
        }

        async void OnItemAdded(object sender, EventArgs e)
        {
            var temp = new ProgramAreaClassItem
            {
                BindingContext = new ProgramAreaClassVM()
            };
            await Navigation.PushAsync(temp);
        }

        async void OnListItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // SelectedItem can be null when the selection is cleared, and then nothing is pushed.
            if (e.SelectedItem != null)
            {
                var thisProgramAreaClass = (ProgramAreaClassJoin)e.SelectedItem;
                var temp = new ClassGrid
                {
                    BindingContext = new ClassGridVM(thisProgramAreaClass)
                };
                await Navigation.PushAsync(temp);
            }
        }
    }
}
