using System;
using CampTrack.Common;
using CampTrack.Models;
using CampTrack.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportDataList : ContentPage
    {
        bool _isBusy = false;

        public ReportDataList()
        {
            InitializeComponent();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // set itemsource from binding context
            var vm = (ReportVM)BindingContext;
            // Both lists are reassigned on every appearance, so coming back from a detail page
            // shows the view model's order rather than the last sort.
            listView.ItemsSource = vm.ReportAdvancements;
            listViewDesc.ItemsSource = vm.ReportRequirementDescriptions;

            // yield to the next screen update cycle
            await System.Threading.Tasks.Task.Yield();
        }

        // get scout advancement of selected item
        async void OnListItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // A null selection is ignored.
            if (e.SelectedItem != null)
            {
                var item = (ReportAdvancement)e.SelectedItem;
                // This blocks on the database call and takes the first match; an empty result
                // throws here.
                var scoutAdvancement = App.Database.GetSingleScoutAdvancement(item.ScoutAdvancement).Result[0];

                // pass scout advancement item to detail screen
                await Navigation.PushAsync(new ScoutAdvancementItem()
                {
                    BindingContext = new ScoutAdvancementVM(scoutAdvancement)
                });
            }
        }

        // sort data by colum
        void OnSortClickedCol(object sender, EventArgs e)
        {
            // The flag is cleared in finally, so a failed sort does not block later clicks.
            if (_isBusy)
            {
                // Prevent double-click starting a second sort
                return;
            }
            _isBusy = true;
            try
            {
                this.SortClickedCol(sender, e);
            }
            catch (Exception ex)
            {
                App.LogMsg(ex.ToString());
                Utilities.DisplayOk(ex.ToString(), "");
            }
            finally
            {
                _isBusy = false;
            }
        }

        private async void SortClickedCol(object sender, EventArgs e)
        {
            // set itemsource from binding context
            var vm = (ReportVM)BindingContext;

            // sort data based on column selected by user when clicking header
            // - implemented this way since can't change bind path in data template
            var c = ((Button)sender).Text.Substring(0,1); // first letter of column name

            // The first letter of each header button's text picks the sort key: Troop, Scout and
            // Advancement start with T, S and A. Renaming a button changes or drops its sort.
            if(c == "T") listView.ItemsSource = vm.ReportAdvancements.OrderBy(d => d.Troop).ToList<ReportAdvancement>();
            if(c == "S") listView.ItemsSource = vm.ReportAdvancements.OrderBy(d => d.Scout).ToList<ReportAdvancement>();
            // Each sort builds a new ascending list from vm.ReportAdvancements, so the view
            // model's order is unchanged and a repeated click gives the same order.
            if(c == "A") listView.ItemsSource = vm.ReportAdvancements.OrderBy(d => d.Advancement).ToList<ReportAdvancement>();

            // yield to the next screen update cycle
            await System.Threading.Tasks.Task.Yield();
        }
    }
}
