/*
 * Builds the menu page each time it appears. It makes a platform-dependent list of navigation
 * buttons and a MenuModel whose note warns when the sign-on nickname or the program area is
 * missing from the application properties. Sign-off passes the model's header to a helper, then
 * shows a modal sign-on page.
 */
using CampTrack.Helpers;
using CampTrack.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgramAreasMenu : ContentPage
    {
        public ProgramAreasMenu()
		{
			InitializeComponent ();
		}

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            App.Database.FetchDatabaseVersionAsync();

            // The list is rebuilt on every appearance, giving fresh ButtonModels tied to this
            // page's Navigation.
            var items = new List<ButtonModel>();
            items.Add(new ButtonModel(Navigation) { Name = "Attendance Advancement" });
            items.Add(new ButtonModel(Navigation) { Name = "Class Advancement" });
            items.Add(new ButtonModel(Navigation) { Name = "Individual Advancement" });
            items.Add(new ButtonModel(Navigation) { Name = "Scout Advancement List" });
            items.Add(new ButtonModel(Navigation) { Name = "Class Times" });
            // UWP gets Change Program Area in place of Synchronize and Setup, so it shows six
            // buttons against seven elsewhere.
            if (Device.RuntimePlatform != "UWP")
            {
                items.Add(new ButtonModel(Navigation) { Name = "Synchronize" });
                items.Add(new ButtonModel(Navigation) { Name = "Setup" });
            }
            else
            {
                items.Add(new ButtonModel(Navigation) { Name = "Change Program Area" });
            }
            listView.ItemsSource = items;

            var model = new MenuModel((App)Application.Current);
            model.DisplayNote = false;
            model.NoteText = string.Empty;
            // A missing key and an empty value both count as not signed on.
            string nickname = string.Empty;
            if (Application.Current.Properties.ContainsKey("NICK"))
            {
                nickname = (string)Application.Current.Properties["NICK"];
            }
            if (string.IsNullOrEmpty(nickname))
            {
                model.DisplayNote = true;
                model.NoteText += "You are not signed on.";
            }
            string area = string.Empty;
            if (Application.Current.Properties.ContainsKey("AREA"))
            {
                area = (string)Application.Current.Properties["AREA"];
            }
            if (string.IsNullOrEmpty(area))
            {
                // The separator is added only when a first message exists; with both values
                // missing the note reads "You are not signed on.\nYou need to use Change Program
                // Area."
                if (model.NoteText != string.Empty)
                {
                    model.NoteText += "\n";
                }
                model.DisplayNote = true;
                model.NoteText += "You need to use Change Program Area.";
            }
            model.OnViewChanged();

            BindingContext = model;
            await Task.Yield();
        }

        void OnSignoff(object sender, System.EventArgs e)
        {
            // This needs OnAppearing to have set a MenuModel as BindingContext, or the cast fails.
            SignoffHelper.Signoff(((MenuModel)BindingContext).HeaderModel);
            Navigation.PushModalAsync(new Signon { BindingContext = new SignonVM() });
        }
    }
}
