/*
 * Builds the main menu each time the page appears: it reads the database version, fills the list
 * with navigation buttons chosen by sign-on state and staff name, and binds a MenuModel whose note
 * warns about an active setup user or a missing sign-on. The "NICK" application property marks a
 * signed-on user for both the button set and the note. Sign-off reuses the bound model and the
 * same list, restoring the Sign On button before popping back, or pushes the sign-on page when the
 * list is not the expected collection.
 */
using CampTrack.Helpers;
using CampTrack.ViewModels;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CampTrack.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MainMenuPage : ContentPage
    {
		public MainMenuPage()
		{
			InitializeComponent();
		}

        /// <summary>
        /// OnAppearing runs on every visit, so a fresh button list and model replace the previous
        /// ones each time.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            await App.Database.FetchDatabaseVersionAsync();
            ObservableCollection<ButtonModel> infoList = new ObservableCollection<ButtonModel>();
            infoList.Add(new ButtonModel(Navigation) { Name = "Setup" });
            infoList.Add(new ButtonModel(Navigation) { Name = "Program Areas" });
            infoList.Add(new ButtonModel(Navigation) { Name = "Troops, Scouts, Advancements" });
            infoList.Add(new ButtonModel(Navigation) { Name = "Administrative" });
            string nick = string.Empty;
            if (Application.Current.Properties.ContainsKey("NICK"))
            {
                nick = (string)Application.Current.Properties["NICK"];
            }
            // A missing "NICK" key and an empty stored value are both treated as not signed on.
            if (string.IsNullOrEmpty(nick))
            {
                infoList.Add(new ButtonModel(Navigation) { Name = "Sign On" });
            }
            // The extra grid button depends on an exact, case-sensitive match against two staff
            // names.
            if (App.GetStaffName() == "Alex" || App.GetStaffName() == "Jordan Miles")
            {
                infoList.Add(new ButtonModel(Navigation) { Name = "Progress Entry Grid" });
            }
            listView.ItemsSource = infoList;

            MenuModel model = new MenuModel(App.Current as App);
            model.DisplayNote = false;
            // Result waits synchronously for the staff query, and only the first returned record's
            // Active flag is checked.
            List<Models.Staff> setupUserList = App.Database.FetchStaffAsync("Setup", false).Result;
            if (setupUserList != null && setupUserList.Count > 0 && setupUserList[0].Active)
            {
                model.DisplayNote = true;
                model.NoteText = "Database contains a setup user.\n" +
                    "Sign on with user setup, password setup.\n" +
                    "Flag the Setup user as deleted when you have created a Staff with director permissions.";
            }
            else if (string.IsNullOrEmpty(nick))
            {
                model.DisplayNote = true;
                model.NoteText = "You are not signed on.";
            }
            model.OnViewChanged();

            BindingContext = model;
            await Task.Yield();
        }

        void OnSpeakClicked(object sender, EventArgs e)
        {
            DependencyService.Get<ITextToSpeech>().Speak("Main Menu");
        }

        void OnSignoff(Object sender, EventArgs eventArgs)
        {
            MenuModel model = BindingContext as MenuModel;
            // A fallback model still gives SignoffHelper a header model when the BindingContext is
            // not a MenuModel.
            if(model == null)
            {
                model = new MenuModel(App.Current as App);
            }
            SignoffHelper.Signoff(model.HeaderModel);

            ObservableCollection<ButtonModel> infoList = listView.ItemsSource as ObservableCollection<ButtonModel>;
            if (infoList == null)
            {
                Navigation.PushAsync(new Signon() { BindingContext = new SignonVM() });
                return;
            }
            // Must add the Sign On button back to the ItemsSource for main menu, otherwise we can't
            // get there to sign back on
            if(!infoList.Any(item => item.Name == "Sign On"))
            {
                infoList.Add(new ButtonModel(Navigation) { Name = "Sign On" });
            }
            Navigation.PopAsync();
        }
    }
}
