/*
 * Admin menu page that rebuilds its button list each time it appears and binds a new MenuModel, so
 * the header reads the current application properties.
 */
using System;
using System.Collections.Generic;
using CampTrack.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AdminMenu : ContentPage
	{
		public AdminMenu ()
		{
			InitializeComponent ();
		}

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            List<ButtonModel> buttons = null;

            buttons = new List<ButtonModel>();
            buttons.Add(new ButtonModel(Navigation) { Name = "Reporting" });
            buttons.Add(new ButtonModel(Navigation) { Name = "Change Week" });
            // The check runs on every appearance, so Backup is listed only while PermissionHelper
            // grants Admin_Backup.
            if (PermissionHelper.HasPermission(CampTrack.ReqPermission.Admin_Backup.ToString()))
            {
                buttons.Add(new ButtonModel(Navigation) { Name = "Backup" });
            }
            buttons.Add(new ButtonModel(Navigation) { Name = "Area Synch Status" });
            buttons.Add(new ButtonModel(Navigation) { Name = "Process Partials" });
            buttons.Add(new ButtonModel(Navigation) { Name = "View Error Log" });
            
            listView.ItemsSource = buttons;

            // OnSignoff casts BindingContext to MenuModel, so this assignment must happen before
            // sign-off is tapped.
            BindingContext = new MenuModel((App)Application.Current);

            await Task.Yield();
        }

        void OnSignoff(object sender, EventArgs e)
        {
            SignoffHelper.Signoff(((MenuModel)BindingContext).HeaderModel);
            // After SignoffHelper receives the header model, the sign-on page is pushed modally
            // with a new SignonVM.
            Navigation.PushModalAsync(new Signon() { BindingContext = new ViewModels.SignonVM() });
        }
	}
}
