using CampTrack.Models;
using CampTrack.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttendanceList : ContentPage
    {
        public AttendanceList()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Same list as ClassList: the current area's classes, reloaded on every appearance.
            listView.ItemsSource = App.Database.GetProgramAreaClassList(FetchType.Selected, default(DateTime)).Result;
            BindingContext = new MenuModel((App)App.Current);
            await Task.Yield();
        }

        async void OnListItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The event also fires with no item when the selection is cleared.
            if (e.SelectedItem != null)
            {
                await Navigation.PushAsync(new AttendanceGrid
                {
                    BindingContext = new AttendanceGridVM((ProgramAreaClassJoin)e.SelectedItem)
                });
            }
        }
    }
}
