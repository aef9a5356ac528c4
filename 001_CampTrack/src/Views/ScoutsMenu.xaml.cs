/*
 * Builds the scouts menu page. Each time the page appears, it fills the list with four named
 * ButtonModel items, each given the page's Navigation, and binds the page to a new MenuModel built
 * from the running App. Sign-off passes that bound model's header to the sign-off helper and then
 * opens a modal sign-on page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScoutsMenu : ContentPage
    {
        public ScoutsMenu()
        {
            InitializeComponent();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            var buttons = new List<ButtonModel>();
            buttons.Add(new ButtonModel(Navigation) { Name = "Troops" });
            buttons.Add(new ButtonModel(Navigation) { Name = "All Scouts" });
            buttons.Add(new ButtonModel(Navigation) { Name = "Scout Advancements" });
            buttons.Add(new ButtonModel(Navigation) { Name = "Reporting" });


            listView.ItemsSource = buttons;

            App app = (App)Application.Current;

            BindingContext = new MenuModel(app);

            await Task.Yield();
        }

        private void OnSignoff(object sender, EventArgs e)
        {
            // The cast expects the MenuModel that OnAppearing sets, so sign-off must follow the
            // page's first appearance.
            Helpers.SignoffHelper.Signoff(((MenuModel)BindingContext).HeaderModel);
            Navigation.PushModalAsync(new Signon() { BindingContext = new ViewModels.SignonVM() });
        }
    }
}
