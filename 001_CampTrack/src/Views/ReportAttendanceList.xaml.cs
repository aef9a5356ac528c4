/*
 * Shows a report's attendance list and re-sorts it when a column button is tapped. The page
 * expects a ReportVM as its binding context before it appears, because OnAppearing binds the list
 * to that model's AttendanceList. Each tap goes through a busy guard to a sort, which replaces the
 * ItemsSource with a newly sorted copy and leaves the model's list in its original order.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CampTrack.Common;
using CampTrack.ViewModels;
using CampTrack.Models;
using System.Threading.Tasks;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportAttendanceList : ContentPage
    {
        /// <summary>
        /// Set while a sort runs so that repeated taps are ignored rather than overlapping.
        /// </summary>
        bool _isBusy = false;

        public ReportAttendanceList()
        {
            InitializeComponent();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            var vm = this.BindingContext as ReportVM;
            listView.ItemsSource = vm.AttendanceList;
            await Task.Yield();
        }

        private async void OnListItemSelected(object sender,
            SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem;
            await Task.Yield();
        }

        async void OnSortClickedCol(object sender, EventArgs e)
        {
            if (_isBusy) return;
            _isBusy = true;
            try
            {
                await SortClickedCol(sender, e);
            }
            catch (Exception ex)
            {
                App.LogMsg(ex.ToString());
                Utilities.DisplayOk(ex.ToString(), "");
            }
            finally
            {
                // Reset in finally so a failed sort does not leave the buttons ignored for good.
                _isBusy = false;
            }
        }

        async Task SortClickedCol(object sender, EventArgs e)
        {
            var vm = this.BindingContext as ReportVM;
            // The first character of the tapped button's text picks the sort; any other letter
            // leaves the list unchanged.
            string col = ((Button)sender).Text.Substring(0, 1);

            // OrderBy is stable and each call re-sorts, so the last key is primary and earlier
            // keys break ties: Troop, then Scout, Class, Attendance.
            if (col == "T")
            {
                listView.ItemsSource = vm.AttendanceList.OrderBy(d => d.AttendanceName).
                    OrderBy(d => d.Class).OrderBy(d => d.ScoutName).
                    OrderBy(d => d.TroopName).ToList();
            }
            if (col == "S")
            {
                listView.ItemsSource = vm.AttendanceList.OrderBy(d => d.AttendanceName).
                    OrderBy(d => d.Class).OrderBy(d => d.ScoutName).ToList();
            }
            if (col == "L")
            {
                listView.ItemsSource = vm.AttendanceList.OrderBy(d => d.AttendanceName).
                    OrderBy(d => d.Class).OrderBy(d => d.ScoutName).
                    OrderBy(d => d.ScoutLast).ToList();
            }
            if (col == "C")
            {
                listView.ItemsSource = vm.AttendanceList.OrderBy(d => d.AttendanceName).
                    OrderBy(d => d.Class).OrderBy(d => d.ScoutName).
                    OrderBy(d => d.Class).ToList();
            }
            await Task.Yield();
        }
    }
}
