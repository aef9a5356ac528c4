/*
 * Builds the setup menu each time the page appears, picking its items by runtime platform, and
 * binds the page to a MenuModel built from the running App. The sign-off handler reads that
 * MenuModel's HeaderModel, so it depends on OnAppearing having set the binding context first.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using CampTrack.Helpers;
using CampTrack.ViewModels;


namespace CampTrack.Views
{
    public partial class SetupPage : ContentPage
    {
        public SetupPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The list is rebuilt on every appearance, so the result of the staff-name check is
        /// re-evaluated whenever the page is shown again.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            List<ButtonModel> menu = new List<ButtonModel>();
            // Any platform other than UWP gets the tablet loading and error-log items; UWP gets
            // reservation, week, camp, permission and import items instead.
            if (Device.RuntimePlatform != "UWP")
            {
                menu.Add(new ButtonModel(Navigation) { Name = "Initialize Tablet" });
                menu.Add(new ButtonModel(Navigation) { Name = "Load Tablet for Week" });
                menu.Add(new ButtonModel(Navigation) { Name = "Areas" });
                menu.Add(new ButtonModel(Navigation) { Name = "Staff" });
                menu.Add(new ButtonModel(Navigation) { Name = "Advancements" });
                menu.Add(new ButtonModel(Navigation) { Name = "Classes" });
                menu.Add(new ButtonModel(Navigation) { Name = "Advancements offered by Area" });
                menu.Add(new ButtonModel(Navigation) { Name = "View Error Log" });
            }
            else
            {
                menu.Add(new ButtonModel(Navigation) { Name = "Reservation" });
                menu.Add(new ButtonModel(Navigation) { Name = "Weeks" });
                menu.Add(new ButtonModel(Navigation) { Name = "Camps" });
                menu.Add(new ButtonModel(Navigation) { Name = "Areas" });
                menu.Add(new ButtonModel(Navigation) { Name = "Staff" });
                menu.Add(new ButtonModel(Navigation) { Name = "Advancements" });
                // The exact, case-sensitive string comparison adds Requirements only for one staff
                // name.
                if (App.GetStaffName() == "Morgan")
                {
                    menu.Add(new ButtonModel(Navigation) { Name = "Requirements" });
                }
                menu.Add(new ButtonModel(Navigation) { Name = "Classes" });
                menu.Add(new ButtonModel(Navigation) { Name = "Advancements offered by Area" });
                menu.Add(new ButtonModel(Navigation) { Name = "Permission Levels" });
                menu.Add(new ButtonModel(Navigation) { Name = "Import" });
            }
                          
            listView.ItemsSource = menu;

            // OnSignoff casts BindingContext to MenuModel, so this assignment must happen before a
            // sign-off can succeed.
            BindingContext = new MenuModel((App)App.Current);
            await Task.Yield();
        }

        void OnSignoff(object sender, EventArgs e)
        {
            // Sign-off runs first, then the sign-on page is pushed modally without awaiting the
            // push.
            SignoffHelper.Signoff(((MenuModel)this.BindingContext).HeaderModel);
            Navigation.PushModalAsync(new Signon() { BindingContext = new SignonVM() });
        }
    }
}
