/*
 * Loads one program area's week of data from a sync server into the tablet's local database. The
 * button handler picks the save path or the cancel path from the button's text. The save path
 * checks the view model's IP address and selections and copies them into application properties.
 * It then pings the server, requests each table in the DbTable range from Troop through Attendance
 * and inserts the returned rows. Finally it asks the server to record a last-sync time and stores
 * that time locally. The view model's IsBusy and NotBusy flags block repeat clicks and drive the
 * progress display.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using CampTrack.Helpers;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CampTrack.Models;
using CampTrack.ViewModels;
using System.Diagnostics;
using CampTrack.Common;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadTabletForWeek : ContentPage
    {
        public LoadTabletForWeek()
		{
			InitializeComponent();
		}

        /// <summary>
        /// Task.Yield makes the method give control back to its caller before it completes, after
        /// focus has been set on the page content.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            ViewHelpers.SetFocus(Content);
            await Task.Yield();
        }

        /// <summary>
        /// Routes by the first three characters of the button text: "Con" goes to save, "Can" to
        /// cancel, and any other text does nothing. Text shorter than three characters makes
        /// Substring throw, and the catch logs and displays that. OnSaveClicked is async void and
        /// is not awaited, so IsBusy is cleared once the save path reaches its first await.
        /// </summary>
        public async void OnButtonClick(object sender, EventArgs e)
        {
            var vm = (InitializeTabletVM)BindingContext;
            if (vm.IsBusy)
                return;
            vm.IsBusy = true;
            try
            {
                string start = ((Button)sender).Text.Substring(0, 3);
                if (start == "Con") OnSaveClicked(sender, e);
                if (start == "Can") OnCancelClicked(sender, e);
                await Task.Yield();
            }
            catch (Exception ex)
            {
                App.LogMsg(ex.ToString());
                Utilities.DisplayOk(ex.ToString(), "");
            }
            finally
            {
                vm.IsBusy = false;
            }

        }
        private async void OnSaveClicked(object sender, EventArgs e)
        {
            var vm = (InitializeTabletVM)BindingContext;
            vm.NotBusy = false;
            vm.ViewChanged("NotBusy");

            try
            {
                // ValidateIpAddress returns either a message beginning with "Error: " or the
                // address to use, and that address replaces vm.IpAddress below.
                string valResult = WebServiceHelper.ValidateIpAddress(vm.IpAddress);
                if (valResult.StartsWith("Error: "))
                {
                    Device.BeginInvokeOnMainThread(() => { DisplayAlert(valResult, "", "OK"); });
                    return;
                }
                if (String.IsNullOrEmpty(vm.Week) || String.IsNullOrEmpty(vm.ProgramArea))
                {
                    Device.BeginInvokeOnMainThread(() => { DisplayAlert("Program area and week must be selected", "", "OK"); });
                    return;
                }
                vm.IpAddress = valResult;
                Application.Current.Properties["IPADDRESS"] = vm.IpAddress;
                // Replace mode truncates tables before inserting, so the user must confirm first.
                // Append mode skips the prompt.
                if (vm.Append == false)
                {
                    bool answer = await DisplayAlert("Are you sure?", "All Troop, Scout, and Advancement information will be replaced", "Yes", "Cancel");
                    if (answer == false) 
                        return;
                }

                // These selections are written to storage explicitly only by SavePropertiesAsync,
                // and only after the timestamp call succeeds.
                Application.Current.Properties["WEEKKEY"] = vm.Week;
                Application.Current.Properties["WEEK"] = vm.WeekName;
                Application.Current.Properties["AREAKEY"] = vm.ProgramArea;
                Application.Current.Properties["CAMPKEY"] = vm.CampKey;
                Application.Current.Properties["AREA"] = vm.ProgramAreaName;
                string areaKey 	= (string)Application.Current.Properties["AREAKEY"];
				string weekKey 	= (string)Application.Current.Properties["WEEKKEY"];

                string finalMsg = "Week load complete: ";
                try
                {
                    Stopwatch sw = new Stopwatch();
                    sw.Start();
                    using (var client = new HttpClient())
                    {
                        vm.HasStarted = true;
                        vm.CurrentTable = "Checking for server available...";
                        vm.OnViewChanged();
						// The server on port 8129 must answer with the JSON text [["Yes"]]. A
						// non-success status leaves result empty, so the check fails.
						var response = await client.GetAsync("http://" + vm.IpAddress + ":8129/AreYouThere");
                        vm.CurrentTable = "Validated Server";
                        vm.OnViewChanged();
                        string result;
                        if (!response.IsSuccessStatusCode)
                            result = string.Empty;
                        else
                            result = await response.Content.ReadAsStringAsync();
                        if (result != "[[\"Yes\"]]")
                        {
                            Device.BeginInvokeOnMainThread(() => { DisplayAlert("Setup call to server failed", "Correct IP address?  SynchServiceHost.exe Started?  Wifi enabled?", "OK"); });
                            return;
                        }

                        // Depends on enum order: every DbTable value numerically between Troop and
                        // Attendance is requested, and its integer value is the table id in the
                        // Pull URL.
                        for (int tabIx = (int)DbTable.Troop;
                            tabIx <= (int)DbTable.Attendance; tabIx++)
                        {
                            var eTable = (DbTable)tabIx;
                            string tableName = eTable.ToString();
                            string displayTable = Utilities.ReadableString(tableName);
                            vm.CurrentTable = displayTable;
                            vm.OnViewChanged();
                            // A request exception leaves response null, which is handled as a
                            // failure below. That path pops the page and returns, and any tables
                            // already loaded keep their new rows.
                            response = null;
                            try
                            {
                                response = await client.GetAsync("http://" + vm.IpAddress + ":8129/Pull/" + tabIx.ToString() + "/" + weekKey + "/" + areaKey + "/afterTime");
                            }
                            catch
                            {
                                response = null;
                            }
                            if (response == null || !response.IsSuccessStatusCode)
                            {
                                Device.BeginInvokeOnMainThread(() => { DisplayAlert("Setup call to server failed", "Correct IP address?  SynchServiceHost.exe Started?  Wifi enabled?", "OK"); });
                                await Navigation.PopAsync();
                                return;
                            }
                            // In append mode, Troop and Scout are still requested, so the server
                            // must answer, but their rows are neither parsed nor inserted.
                            if (vm.Append && eTable == DbTable.Troop) continue;
                            if (vm.Append && eTable == DbTable.Scout) continue;

                            // The body is a JSON array of rows, each a list of strings.
                            // BuildObjFromList turns each row into a model object for its table.
                            var serializer = new DataContractJsonSerializer(typeof(List<List<String>>));
                            Stream stream = await response.Content.ReadAsStreamAsync();
                            var sl = (List<List<String>>)serializer.ReadObject(stream);
                            // An empty result for any table other than Attendance warns and moves
                            // on without truncating, so that table's existing rows stay.
                            if (!tableName.StartsWith("Attendance") && sl.Count == 0)
                            {
                                Device.BeginInvokeOnMainThread(() => { DisplayAlert("Setup unexpected results", "No rows found for " + tableName, "OK"); });
                                continue;
                            }
                            if (vm.Append == false)
                                await App.Database.TruncateTable(tableName);
                            int count = 0;
                            foreach (List<string> x in sl)
                            {
                                count++;
                                // Progress text is refreshed at every hundredth row, for example
                                // at 100 and 200, rather than on every insert.
                                if (count % 100 == 0)
                                {
                                    vm.CurrentTable = displayTable + " " + count + " rows";
                                    vm.OnViewChanged();
                                }

                                var item = TransformHelper.BuildObjFromList(eTable, x);
                                // InsertAsync is not awaited, so the loop moves on without waiting
                                // for each insert to complete.
                                App.Database.InsertAsync(item);
                            }
                            if (sl.Count > 0)
                            {
                                // Each earlier period becomes a comma, so only the newest entry
                                // ends with one. For example, "\n12 Troops. " becomes "\n12
                                // Troops, " before "\n40 Scouts. " is added. A display name ending
                                // in "ss" such as "Class" would give "Classs. ", and the check
                                // below turns that into "Classes. ".
                                finalMsg = finalMsg.Replace(".", ",");
                                finalMsg += "\n" + sl.Count.ToString() + " " + displayTable + "s. ";
                                // special case
                                if (finalMsg.EndsWith("sss. "))
                                    finalMsg = finalMsg.Replace("sss. ", "sses. ");
                            }
                        }

                        DateTime newLastTime = DateTime.Now;
                        result = string.Empty;
                        // The time is sent in month-day-year form with a 12-hour clock and an
                        // AM/PM marker, using invariant culture.
                        response = await client.GetAsync("http://" + vm.IpAddress + ":8129/SetLastSynch/" + areaKey + "/" + newLastTime.ToString("MM-dd-yyyy hh:mm:ss tt", CultureInfo.InvariantCulture));
                        if (!response.IsSuccessStatusCode)
                            result = string.Empty;
                        else
                            result = await response.Content.ReadAsStringAsync();
                        // If this fails, the loaded data stays but LASTSERVERUPDATE keeps its old
                        // value.
                        if (result != "[[\"Yes\"]]")
                        {
                            Device.BeginInvokeOnMainThread(() => { DisplayAlert("Final timestamp call to server failed", "Repeat synchronization suggested.", "OK"); });
                        }
                        else
                        {
                            // Stored with the current culture's default format, not the invariant
                            // format sent to the server.
                            Application.Current.Properties["LASTSERVERUPDATE"] = newLastTime.ToString();
                            await Application.Current.SavePropertiesAsync();
                        }
                    }

                    sw.Stop();
                    // Built from the Hours, Minutes and Seconds components as 00:00:00. Whole days
                    // are not shown.
                    finalMsg += "\nElapsed time: " + String.Format("{0:00}:{1:00}:{2:00}", sw.Elapsed.Hours, sw.Elapsed.Minutes, sw.Elapsed.Seconds);
                }
                catch (HttpRequestException)
                {
                    // Covers HttpRequestException from the availability check and from
                    // SetLastSynch. Pull errors are caught inside the loop.
                    Device.BeginInvokeOnMainThread(() => { DisplayAlert("Setup call to server failed", "Correct IP address?  SynchServiceHost.exe Started?  Wifi enabled?", "OK"); });
                    return;
                }
                catch (Exception ex)
                {
                    // Other failures, such as a JSON parse error, show the message and return
                    // without popping the page.
                    Device.BeginInvokeOnMainThread(() => { DisplayAlert("Tablet Week Load failed:", ex.Message, "OK"); });
                    return;
                }
                Device.BeginInvokeOnMainThread(() => { DisplayAlert("Week load complete.", finalMsg, "OK"); });
            }
            catch (Exception adv)
            {
                // Catches failures outside the load block, such as validation and property
                // updates. Afterwards the page is popped at the end.
                App.LogMsg(adv.ToString());
                Utilities.DisplayOk(adv.ToString(), "");
            }
            finally
            {
                // Runs on every exit, including the early returns, so the view always leaves its
                // busy state.
                vm.NotBusy = true;
                vm.ViewChanged("NotBusy");
            }
            // Reached after a completed load, a failed timestamp call or an outer exception. Every
            // early return skips it.
            await Navigation.PopAsync();

        }

        /// <summary>
        /// Leaves the page without changing data or properties.
        /// </summary>
        private async void OnCancelClicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

    }
}
