using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using CampTrack.Common;
using CampTrack.Helpers;
using CampTrack.ViewModels;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class Import : ContentPage
    {
        // -----------------------------------------------------------------------------------
        // Constructor
        // -----------------------------------------------------------------------------------
        #region Constructor

        public Import()
        {
            InitializeComponent();
            var importVM = new ImportVM { FilePath = String.Empty };
            BindingContext = importVM;
        }

        private async void PreviewToggled(object sender, EventArgs e)
        {
            ImportVM vm = (ImportVM)this.BindingContext;
            // Clears the progress label so an earlier status does not linger after the preview
            // option changes.
            vm.CurrentTable = String.Empty;
            vm.OnViewChanged();
            await Task.Yield();
        }

        public async void OnButtonClick(object sender, EventArgs e)
        {
            // Allow button click if we're not busy
            // Otherwise quit
            ImportVM vm = (ImportVM)this.BindingContext;
            if (vm.IsBusy)
                return;

            // Display loading page and do the busy stuffs
            vm.IsBusy = true;

            try
            {
                // Routing uses only the first letter of the button Text in the XAML: "S" is Select
                // File, "I" is Import Data, "C" is Cancel. Renaming a button so it starts with
                // another letter changes what it does.
                string text = ((Button)sender).Text.Substring(0, 1);

                if (text == "S")
                {
                    // The handlers are async void and are not awaited, so the finally below sets
                    // IsBusy back to false once each reaches its first await. OnSaveClicked blocks
                    // repeat clicks through NotBusy instead.
                    OnSelectClicked(sender, e);
                }

                if (text == "I")
                {
                    OnSaveClicked(sender, e);
                }

                if (text == "C")
                {
                    OnCancelClicked(sender, e);
                }

                await Task.Yield();
            }
            catch (Exception ex)
            {
                App.LogMsg(ex.ToString());
                Utilities.DisplayOk(ex.ToString(), "");
            }
            finally
            {
                // Loading page no longer busy
                vm.IsBusy = false;
            }
        }

        #endregion

        private async void OnSelectClicked(object sender, EventArgs e)
        {
            this.OnAppearing();

            // Get a CSV file to read, check if file is read or canceled
            ImportVM vm = (ImportVM)this.BindingContext;
            vm.Filedata = new FileData();
            vm.FileToImport = String.Empty;
            vm.CrossFileData = CrossFilePicker.Current;
            ImportVM importVM = vm;
            // PickFile returns null when the user cancels. The preview and path updates below skip
            // that case.
            FileData filedata = await vm.CrossFileData.PickFile();
            importVM.Filedata = filedata;
            vm.CurrentTable = String.Empty;
            vm.OnViewChanged();
            if (vm.PreviewData && vm.Filedata != null) // preview file
            {
                // Open the file 
                vm.CrossFileData.OpenFile(vm.Filedata);
            }

            // Canceled! buh bye
            if (vm.Filedata == null)
                return;

            // Fuck, need to reset this shit because it doesn't know we changed the selection.
            vm.FileToImport = vm.Filedata.FilePath;
            vm.OnViewChanged();
        }

        private async void OnSaveClicked(object sender, EventArgs e)
        {
            // Need vm
            ImportVM vm = (ImportVM)this.BindingContext;

            // Disable save button callbacks.
            vm.NotBusy = false;
            // All three buttons bind IsEnabled to NotBusy, so they stay disabled until the finally
            // below raises this change again.
            vm.ViewChanged("NotBusy");

            try
            {
                // Leave if not selected file
                if (String.IsNullOrEmpty(vm.FileToImport))
                {
                    // DisplayAlert is not awaited, so the finally below enables the buttons again
                    // while the alert is still open.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DisplayAlert("File Selection is required", "",
                            "OK");
                    });
                    return;
                }

                // Leave if not selected file type
                if (vm.FileTypeSelectedIndex == -1)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DisplayAlert("File Type is required", "",
                            "OK");
                    });
                    return;
                }

                // Leave if import classes and no week selected
                if (vm.FileTypeSelected == 2 && vm.WeekSelectedIndex == -1)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DisplayAlert("Week is required", "",
                            "OK");
                    });
                    return;
                }

                // Leave if import roster and no week selected
                if (vm.FileTypeSelected == 1 && vm.WeekSelectedIndex == -1)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DisplayAlert("Week is required", "",
                            "OK");
                    });
                    return;
                }

                // CSV parsing can take a while. We're going to read the CSV file in a task
                vm.CurrentTable = "Importing CSV";
                vm.OnViewChanged();

                // CSV result
                List<List<string>> csv = null;
                // Stream for parsing.
                Stream stream = new MemoryStream(vm.Filedata.DataArray);

                // The parsed result is assigned inside the task. It is read only after the await,
                // so the null check sees the final value.
                await Task.Run(() =>
                {
                    // Reads the CSV, and cleans it if there's an error. 
                    csv = DependencyService.Get<IFileHelper>().LoadCsv(stream);
                });

                // Could have bad csv
                if (csv == null)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DisplayAlert("File not accessible", "",
                            "OK");
                    });
                    return;
                }

                // Done! show statistics
                vm.CurrentTable = "CSV Loaded";
                vm.OnViewChanged();

                // String, on success it's the name of the set created
                string importResult = String.Empty;
                // Only ImportClasses receives this flag. It becomes true after the user answers
                // Yes, and the next pass then skips the unknown entries.
                bool ignoreUnknowns = false;

                // Reset the information box
                // Reset the Unknowns object because we might be adding to it?
                vm.Unknowns = String.Empty;
                // Try to import, but expect errors. Unknowns object built by helpers.
                while (true)
                {
                    // Reset results
                    importResult = String.Empty;

                    await Task.Run(() =>
                    {
                        // Results
                        vm.Statistics = String.Empty;
                        var stopWatch = new Stopwatch();
                        stopWatch.Start();

                        // Setup data
                        if (vm.FileTypeSelected == 0)
                            importResult = ImportHelper.ImportSetup(csv, vm);

                        // Roster import
                        if (vm.FileTypeSelected == 1)
                            importResult = ImportHelper.ImportRoster(csv, vm, vm.Week);

                        // Classes import
                        if (vm.FileTypeSelected == 2)
                            importResult = ImportHelper.ImportClasses(csv, vm, vm.Week, ignoreUnknowns);

                        // Stop the clock!
                        stopWatch.Stop();

                        // Save results
                        vm.Statistics += "\nElapsed time: " +
                                         string.Format("{0:00}:{1:00}:{2:00}",
                                             stopWatch.Elapsed.Hours, stopWatch.Elapsed.Minutes,
                                             stopWatch.Elapsed.Seconds);
                    });

                    // No errors, break out of loop
                    if (importResult != String.Empty)
                        break;

                    // Unknown is an empty string, we're out!
                    if (vm.Unknowns == String.Empty)
                        break;

                    // These were unknown defintions we didn't have on file
                    vm.CurrentTable = "Warning";
                    // Rewords the helper's list into the future tense for the prompt, because
                    // nothing is skipped until the user agrees.
                    vm.Unknowns = vm.Unknowns.Replace("Skipped", "Will skip");

                    if (!await DisplayAlert("Continue?", vm.Unknowns, "Yes", "No"))
                    {
                        // A non-empty result sends the flow to the Failed branch, which shows this
                        // text.
                        importResult = "Import cancelled due to missing defintions.";
                        break;
                    }

                    ignoreUnknowns = true;
                }

                // Done! show statistics
                vm.CurrentTable = "Complete";

                // The error text from a helper, or the cancel message above, ends up here.
                if (importResult != String.Empty)
                {
                    // Over!
                    vm.CurrentTable = "Failed";
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DisplayAlert("Error creating data", importResult, "OK");
                    });
                    return;
                }

                // On successful import of Roster and Classes, save off Week/WeekKey as Dashboard uses it
                if (vm.FileTypeSelected == 1 || vm.FileTypeSelected == 2)
                {
                    Application.Current.Properties["WEEK"] = vm.WeekName;
                    Application.Current.Properties["WEEKKEY"] = vm.Week;
                    // Properties are only kept in memory until saved. Without this call, the week
                    // may not survive an app restart.
                    await Application.Current.SavePropertiesAsync();
                }

                vm.OnViewChanged();

                // Over!
                Device.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("Statistics:", vm.Statistics, "OK");
                });
            }
            catch (Exception ex)
            {
                App.LogMsg(ex.ToString());
                Utilities.DisplayOk(ex.ToString(), "");
            }
            finally
            {
                // Enable save button callbacks.
                vm.NotBusy = true;
                vm.ViewChanged("NotBusy");
            }
        }

        private async void OnCancelClicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
