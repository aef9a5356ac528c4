/*
 * Code-behind for the page that imports partials from a CSV file into a chosen week. The view
 * model is created once in the constructor, and the save toolbar item is dropped on appearing when
 * the user lacks the permission. The save handler picks a file, parses it as CSV on a background
 * task through the platform file helper, and then passes the rows, the view model and the selected
 * week to the import helper on another background task. It reports progress through CurrentTable
 * and ViewChanged notifications.
 */
using CampTrack.ViewModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Partials : ContentPage
    {
        public Partials()
        {
            InitializeComponent();
            BindingContext = new PartialsVM { ButtonsEnabled = true };
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // CanSave is checked on each appearance, so the toolbar follows the current
            // permissions.
            if (!((PartialsVM)BindingContext).CanSave)
                ViewHelpers.RemoveSave(ToolbarItems);
            await Task.Yield();
        }
        private async void OnSaveClicked(object sender, EventArgs e)
        {
            Common.Utilities.DisplayOk("Feature under developement", "");
            var vm = (PartialsVM)this.BindingContext;
            if (vm != null)
                return;
            // The buttons stay disabled for the whole import. The finally block turns them back on
            // at every exit, including the early returns.
            vm.ButtonsEnabled = false;
            vm.ViewChanged("NotBusy");
            try
            {
                if (vm.Week == null)
                {
                    Common.Utilities.DisplayOk("Week is required", "");
                    return;
                }
                vm.CurrentTable = string.Empty;
                vm.ViewChanged("CurrentTable");
                var fileData = new Plugin.FilePicker.Abstractions.FileData();
                fileData = await Plugin.FilePicker.CrossFilePicker.Current.PickFile();
                // A null pick ends the handler without importing anything.
                if (fileData == null)
                    return;
                vm.CurrentTable = "Importing CSV";
                vm.ViewChanged("CurrentTable");
                List<List<string>> csv = null;
                Stream csvStream = new MemoryStream(fileData.DataArray);
                await Task.Run(() =>
                {
                    // A null result from LoadCsv is reported as an inaccessible file.
                    csv = DependencyService.Get<IFileHelper>().LoadCsv(csvStream);
                });
                if (csv == null)
                {
                    // Alerts are posted to the main thread, because the UI must be touched there.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DisplayAlert("File not accessible", "", "OK");
                    });
                    return;
                }
                vm.CurrentTable = "CSV Loaded";
                vm.ViewChanged("CurrentTable");
                var importResult = string.Empty;
                importResult = string.Empty;
                await Task.Run(() =>
                {
                    // Statistics is cleared before the import so that the final alert shows only
                    // this run. The import helper also receives the view model.
                    vm.Statistics = string.Empty;
                    Stopwatch w = new Stopwatch();
                    w.Start();
                    importResult = Helpers.ImportHelper.ImportPartials(csv, vm, vm.Week);
                    w.Stop();
                    // Appends the elapsed time as hh:mm:ss, so 75 seconds shows as 00:01:15. Whole
                    // days are not shown, because only Hours, Minutes and Seconds are formatted.
                    vm.Statistics += "\nElapsed time: " + String.Format("{0:00}:{1:00}:{2:00}", w.Elapsed.Hours, w.Elapsed.Minutes, w.Elapsed.Seconds);
                });
                vm.CurrentTable = "Complete";
                // A non-empty result from ImportPartials counts as failure and becomes the alert's
                // message.
                if (importResult != string.Empty)
                {
                    vm.CurrentTable = "Failed";
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DisplayAlert("Error creating data", importResult, "OK");
                    });
                    return;
                }
                vm.ViewChanged("CurrentTable");
                Device.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("Statistics:", vm.Statistics, "OK");
                });
            }
            catch (Exception X)
            {
                // Any exception is logged and also shown in full to the user.
                App.LogMsg(X.ToString());
                Common.Utilities.DisplayOk(X.ToString(), "");
            }
            finally
            {
                vm.ButtonsEnabled = true;
                vm.ViewChanged("NotBusy");
            }
        }
    }
}
