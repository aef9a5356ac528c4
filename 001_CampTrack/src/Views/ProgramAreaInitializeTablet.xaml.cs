/*
 * Wipes and reloads the tablet's local database from a sync server at an address the user enters.
 * OnButtonClick picks save or cancel from the pressed button's caption, guarded by the view
 * model's IsBusy flag. The save path validates and stores the address, asks for confirmation,
 * probes the server, then pulls eight tables in turn, truncating and refilling each local table
 * from JSON rows. On success it records the update time, signs off, reports row counts and elapsed
 * time, and replaces itself with a sign-on page. The InitializeTabletVM in BindingContext carries
 * the busy flags and the progress text shown during the run.
 */
namespace CampTrack.Views
{
    using System;
    using System.Diagnostics;
    using System.Net.Http;
    using System.Threading.Tasks;
    using CampTrack.Common;
    using CampTrack.Helpers;
    using CampTrack.ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgramAreaInitializeTablet : ContentPage
    {
        public ProgramAreaInitializeTablet()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Set focus when Appearing
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            ViewHelpers.SetFocus(this.Content);
            await Task.Yield();
        }

        /// <summary>
        /// Handle button presses for SaveButton and CancelButton
        /// </summary>
        /// <param name="sender">unused</param>
        /// <param name="e">unused</param>
        public async void OnButtonClick(object sender, EventArgs e)
        {
            // BindingContext must be an InitializeTabletVM; any other type makes this cast throw
            // before the try block, so the catch below does not report it.
            var vm = (InitializeTabletVM)this.BindingContext;
            // A second press while a previous one is still marked busy is ignored.
            if (vm.IsBusy)
            {
                return;
            }

            vm.IsBusy = true;
            try
            {
                // The caption's first three letters choose the action: "Con..." runs the save path
                // and "Can..." the cancel path, while any other caption does nothing. A caption
                // shorter than three characters makes Substring throw, which the catch reports.
                string controlName = ((Button)sender).Text;
                if (controlName.Substring(0, 3) == "Con")
                {
                    // OnSaveClicked is async void, so this call returns at its first await; that
                    // method catches its own errors and signals progress through NotBusy.
                    this.OnSaveClicked(sender, e);
                }

                if (controlName.Substring(0, 3) == "Can")
                {
                    this.OnCancelClicked(sender, e);
                }

                await Task.Yield();
                return;
            }
            catch (Exception ex)
            {
                App.LogMsg(ex.ToString());
                Utilities.DisplayOk(ex.ToString(), string.Empty);
            }
            finally
            {
                // Clearing the flag in finally reopens the guard even after an exception.
                vm.IsBusy = false;
            }
        }

        /// <summary>
        /// Initialize tablet from server
        /// </summary>
        /// <param name="sender">unused</param>
        /// <param name="e">unused</param>
        private async void OnSaveClicked(object sender, EventArgs e)
        {
            var vm = (InitializeTabletVM)this.BindingContext;
            // NotBusy is raised by name so bindings refresh; the outer finally restores it on
            // every exit, including the early returns.
            vm.NotBusy = false;
            vm.ViewChanged("NotBusy");

            try
            {
                // The helper returns either a message starting with "Error: " or a normalized
                // address, and the normalized form replaces what the user typed.
                string valResult = WebServiceHelper.ValidateIpAddress(vm.IpAddress);
                if (valResult.StartsWith("Error: "))
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        this.DisplayAlert(valResult, string.Empty, "OK");
                    });

                    return;
                }

                vm.IpAddress = valResult;
                // Kept under IPADDRESS and written to storage by the SavePropertiesAsync call
                // further down.
                Application.Current.Properties["IPADDRESS"] = vm.IpAddress;

                bool isOk = await this.DisplayAlert(
                    "Are you sure?",
                    "All existing data will be replaced",
                    "Yes",
                    "Cancel");
                // Choosing Cancel returns before any server call, leaving local data untouched.
                if (isOk == false)
                {
                    return;
                }

                // Times the run from the server probe through saving properties, for the summary
                // message.
                var sw = new Stopwatch();
                sw.Start();
                // Per-table row counts are appended to this text as each table loads.
                var finalMsg = "Tablet initialization complete: ";
                try
                {
                    vm.HasStarted = true;
                    vm.CurrentTable = "Checking for server available";
                    vm.OnViewChanged();

                    using (var httpClient = new HttpClient())
                    {
                       // Probes the server on port 8129; a connection failure throws
                       // HttpRequestException, which the handler below turns into an alert.
                       HttpResponseMessage response = await httpClient.GetAsync("http://" + vm.IpAddress + ":8129/AreYouThere");

                        vm.CurrentTable = "Validated Server";
                        vm.OnViewChanged();

                        string serviceResponse;
                        // A non-success status yields an empty string, so the check below fails.
                        if (response.IsSuccessStatusCode == false)
                        {
                            serviceResponse = string.Empty;
                        }
                        else
                        {
                            serviceResponse = await response.Content.ReadAsStringAsync();
                        }

                        // The body must be exactly the JSON for a list holding one list with the
                        // single string "Yes"; anything else stops before any table is touched.
                        if (!serviceResponse.Equals("[[\"Yes\"]]"))
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                this.DisplayAlert(
                                "Setup call to server failed",
                                "Correct IP address?  SynchServiceHost.exe Started?  Wifi enabled?",
                                "OK");
                            });
                            return;
                        }

                        // Numbers 1 through 8 are cast to DbTable; the number goes into the
                        // request path, and the enum name serves as the local table name.
                        for (int tabIx = 1; tabIx <= 8; tabIx++)
                        {
                            DbTable eTable = (DbTable)tabIx;
                            string tableName = eTable.ToString();
                            string displayTable = Utilities.ReadableString(tableName);
                            vm.CurrentTable = displayTable;
                            vm.OnViewChanged();
                            // Reset so a failed request can't leave the previous table's response
                            // in place.
                            response = null;
                            try
                            {
                                response = await httpClient.GetAsync("http://" + vm.IpAddress + ":8129/Pull/" + tabIx.ToString() + "/week/programArea/afterTime");
                            }
                            catch
                            {
                                response = null;
                            }

                            // A failure midway alerts and pops the page, but tables already
                            // reloaded in earlier passes stay replaced.
                            if (response == null ||
                                response.IsSuccessStatusCode == false)
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                   this.DisplayAlert(
                                    "Setup call to server failed",
                                    "Correct IP address?  SynchServiceHost.exe Started?  Wifi enabled?",
                                    "OK");
                                });

                                await Navigation.PopAsync();
                                return;
                            }

                            // The body is read as a list of rows, each row a list of strings.
                            var serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(System.Collections.Generic.List<System.Collections.Generic.List<string>>));
                            System.IO.Stream data = await response.Content.ReadAsStreamAsync();
                            var genericList = (
                                System.Collections.Generic.List<System.Collections.Generic.List<string>>)serializer.ReadObject(data);

                            // An empty result only warns: the local table keeps its rows, is left
                            // out of the summary, and the loop moves on.
                            if (genericList.Count == 0)
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    this.DisplayAlert(
                                        "Setup unexpected results",
                                        "No rows found for " + tableName,
                                        "OK");
                                });
                            }
                            else
                            {
                                // Clear table
                                await App.Database.TruncateTable(tableName);

                                // Each row becomes an entity of the current table's type through
                                // TransformHelper and is inserted.
                                foreach (var row in genericList)
                                {
                                    // Load to local SQLite
                                    var armsLengthObj = TransformHelper.BuildObjFromList(eTable, row, null);
                                    App.Database.InsertAsync(armsLengthObj);
                                }

                                if (genericList.Count != 0)
                                {
                                    // Turning every period into a comma joins entries, e.g.
                                    // "...\n4 As. " becomes "...\n4 As, " before "\n7 Bs. " is
                                    // added.
                                    finalMsg = finalMsg.Replace(".", ",");
                                    finalMsg = finalMsg + "\n" + genericList.Count.ToString() + " " + displayTable + "s. ";
                                    // A name ending in "ss" gets a doubled plural, so "Class" plus
                                    // "s" becomes "Classs. ", which is rewritten to "Classes. ".
                                    if (finalMsg.EndsWith("sss. "))
                                    {
                                        finalMsg = finalMsg.Replace("sss. ", "sses. ");
                                    }
                                }
                            }
                        }
                    }

                    // save local last update
                    Application.Current.Properties["LASTSERVERUPDATE"] = DateTime.Now.ToString();
                    // Persists both IPADDRESS and LASTSERVERUPDATE.
                    await Application.Current.SavePropertiesAsync();
                    sw.Stop();
                    // Formats hours, minutes and seconds as two digits each, so 75 seconds reads
                    // "00:01:15".
                    finalMsg = finalMsg + "\nElapsed time: " + string.Format("{0:00}:{1:00}:{2:00}", sw.Elapsed.Hours, sw.Elapsed.Minutes, sw.Elapsed.Seconds);
                }
                catch (HttpRequestException)
                {
                    // HttpRequestException from a request not wrapped in its own catch, such as
                    // the server probe, ends here with the same alert.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        this.DisplayAlert(
                        "Setup call to server failed",
                        "Correct IP address?  SynchServiceHost.exe Started?  Wifi enabled?",
                        "OK");
                    });

                    return;
                }
                catch (Exception ex)
                {
                    // Other failures, such as a body that doesn't deserialize, show the exception
                    // message.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        this.DisplayAlert(
                            "Tablet Initialization failed: ",
                            ex.Message,
                            "OK");
                    });

                    return;
                }

                // do signoff
                SignoffHelper.Signoff(vm.HeaderModel);

                Device.BeginInvokeOnMainThread(() =>
                {
                    this.DisplayAlert(
                        "Tablet Initialization Complete",
                        finalMsg + "\nSignon again and proceed to Load Tablet for Week",
                        "OK");
                });

                // The Signon page gets a view model built with "Init"; removing this page
                // afterwards keeps Back from returning to it.
                var mmsPage = new Signon { BindingContext = new SignonVM("Init") };
                await Navigation.PushAsync(mmsPage);
                Navigation.RemovePage(this);
                return;
            }
            catch (Exception ex2)
            {
                // Catches errors outside the inner try, such as validation, confirmation or
                // navigation failures.
                App.LogMsg(ex2.ToString());
                Utilities.DisplayOk(ex2.ToString(), string.Empty);
            }
            finally
            {
                vm.NotBusy = true;
                vm.ViewChanged("NotBusy");
            }
        }

        /// <summary>
        /// Pop page
        /// </summary>
        /// <param name="sender">unused</param>
        /// <param name="e">unused</param>
        private async void OnCancelClicked(object sender, EventArgs e)
        {
            // Cancel leaves without changing any data or stored properties.
            await Navigation.PopAsync();
        }
    }
}
