/*
 * Lists the camps and opens a CampItem page, either blank for a new camp or bound to the tapped
 * camp.
 */
using CampTrack.Models;
using System;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CampList : ContentPage
	{
        public CampList()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Reading Result waits for the database query before binding, so the list reloads each
            // time the page reappears.
            this.listView.ItemsSource = App.Database.GetCampList(FetchType.All, default(DateTime)).Result;
            this.BindingContext = new MenuModel((App)App.Current);
            await Task.Yield();
        }

        private async void OnItemAdded(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new CampItem() { BindingContext = new ViewModels.CampVM() });
        }

        private async void OnListItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The event also fires with null when the selection is cleared, and that case has no
            // camp to open.
            if (e.SelectedItem != null)
            {
                var item = (Camp)e.SelectedItem;
                await Navigation.PushAsync(new CampItem() { BindingContext = new ViewModels.CampVM(item) });
            }
        }
    }
}
