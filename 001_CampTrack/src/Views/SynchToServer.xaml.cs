/*
 * Runs a two-phase synchronization between the tablet's local database and a server reached by IP
 * address on port 8129, driven by a page whose binding context is a SynchVM. The save handler
 * first validates the address and the stored area, week and last-synch settings, then asks the
 * server to negotiate a last-synch time. In phase 1 it pulls each of 17 tables from the server and
 * merges each row into the local database, resolving conflicts by update time. In phase 2 it sends
 * locally changed rows for each table through SendRowsToServer, stopping sends at the first
 * failure, and finally records a new synch time on both the server and the tablet.
 * SendRowsToServer and the phase 1 loop both add per-table row counts to a summary message shown
 * to the user.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CampTrack.ViewModels;
using CampTrack.Common;
using CampTrack.Models;
using CampTrack.Helpers;
using System.Diagnostics;

namespace CampTrack.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SynchToServer : ContentPage
{
    public SynchToServer()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Sets focus inside the page's content each time the page is shown, then yields so the rest of
    /// the method resumes asynchronously.
    /// </summary>
    protected override async void OnAppearing()
    {
        base.OnAppearing();

        ViewHelpers.SetFocus(Content);
        await Task.Yield();
    }

    /// <summary>
    /// Only shows a message through Utilities.DisplayOk; the cast binding context is read but not
    /// used afterwards.
    /// </summary>
    private void OnFlashClicked(object sender, EventArgs e)
    {
        Utilities.DisplayOk("Feature under developement", "");
        var data = (SynchVM)BindingContext;
    }

    /// <summary>
    /// Runs the whole synchronization: validation, negotiation, pull (phase 1) and push (phase 2).
    /// Every early return inside the outer try still passes through the finally block, so NotBusy
    /// is always restored whichever step stops the run.
    /// </summary>
    private async void OnSaveClicked(object sender, EventArgs e)
    {
        var vm = (SynchVM)BindingContext;
        // NotBusy is cleared and announced before any work so the view can reflect that a
        // synchronization is in progress until the finally block sets it back.
        vm.NotBusy = false;
        vm.ViewChanged("NotBusy");

        try
        {
            string validationResult = "";

            // ValidateIpAddress returns either a message starting with "Error: " or the address to
            // use; only the latter replaces vm.IpAddress and clears the result. The checks below
            // may overwrite an error message, so when several checks fail the last one's message
            // is shown.
            validationResult = WebServiceHelper.ValidateIpAddress(vm.IpAddress);
            if (!validationResult.StartsWith("Error: "))
            {
                vm.IpAddress = validationResult;
                validationResult = string.Empty;
            }
            if (!Application.Current!.Properties.ContainsKey("LASTSERVERUPDATE"))
            {
                validationResult = "No 'Last Synch Time' found - tablet has not been initialized";
            }
            // The non-short-circuit | evaluates both ContainsKey calls; the outcome is the same as
            // with ||.
            if (!Application.Current!.Properties.ContainsKey("AREAKEY") | !Application.Current!.Properties.ContainsKey("WEEKKEY"))
            {
                validationResult = "Program area and week must be set";
            }
            // Any non-empty message here stops the synchronization before any network call is
            // made.
            if (validationResult != string.Empty)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert(validationResult, "", "OK");
                });
                return;
            }

            var areaKey = (string)Application.Current!.Properties["AREAKEY"];
            var weekKey = (string)Application.Current!.Properties["WEEKKEY"];


            // The validated address is stored in the application properties here, but it is
            // written to disk only by the SavePropertiesAsync call after a fully successful run.
            Application.Current!.Properties["IPADDRESS"] = vm.IpAddress;

            FetchType fetchType = FetchType.AfterUserUpdate;
            // lastTime is the tablet's own last synch time; it is later used to decide whether a
            // local row was edited since then, while negotiatedLastTime drives what the server
            // sends.
            DateTime lastTime = DateTime.Parse(vm.LastSynchTime);

            DateTime negotiatedLastTime = lastTime;

            string finalMsg = "Phase 1 (pull updates from server) complete: ";
            string jsonResult = string.Empty;
            List<List<string>> result = new();
            string conflicts = string.Empty;

            try
            {
                Stopwatch stopwatch = new();
                stopwatch.Start();

                using (var client = new HttpClient())
                {
                    vm.CurrentTable = "Checking for server available...";
                    vm.OnViewChanged();
                    // Timestamps in URLs are formatted month-day-year with a 12-hour clock and an
                    // AM/PM designator under the invariant culture, so the format does not depend
                    // on the tablet's regional settings.
                    var response = await client.GetAsync(@"http://" + vm.IpAddress + ":8129/NegotiateLastSynch/" + areaKey + "/" + lastTime.ToString("MM-dd-yyyy hh:mm:ss tt", CultureInfo.InvariantCulture));
                    vm.CurrentTable = "Validated Server";
                    vm.OnViewChanged();
                    if (response.IsSuccessStatusCode)
                    {
                        jsonResult = await response.Content.ReadAsStringAsync();
                        // The server answers with a nested JSON list holding one value; stripping
                        // the outer brackets and quotes leaves the bare timestamp. When it parses,
                        // jsonResult is replaced with the "Yes" marker so one comparison below
                        // covers both a failed request and an unparsable reply.
                        jsonResult = jsonResult.Replace(@"""]]", "").Replace(@"[[""", "");
                        if (DateTime.TryParse(jsonResult, CultureInfo.InvariantCulture, DateTimeStyles.None, out negotiatedLastTime))
                        {
                            jsonResult = @"[[""Yes""]]";
                        }
                    }
                    else
                    {
                        jsonResult = string.Empty;
                    }

                    // If parsing failed, TryParse leaves negotiatedLastTime at DateTime.MinValue,
                    // but this check returns first so that value is never used.
                    if (jsonResult != @"[[""Yes""]]")
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            DisplayAlert("Setup call to server failed", "Correct IP address?  SynchServiceHost.exe Started?  Wifi enabled?", "OK");
                        });
                        return;
                    }


                    // Table numbers 1 through 17 are cast to DbTable; the enum name is used both
                    // for the progress text and, through tabIx, as the table number in the Pull
                    // URL.
                    for (int tabIx = 1; tabIx < 18; ++tabIx)
                    {
                        var eTable = (DbTable)tabIx;
                        var table = eTable.ToString();
                        var displayTable = Utilities.ReadableString(table);
                        vm.CurrentTable = displayTable;
                        vm.OnViewChanged();

                        HttpResponseMessage? response2 = null;
                        try
                        {
                            response2 = await client.GetAsync(
                                @"http://" + vm.IpAddress + ":8129/Pull/" + tabIx.ToString() + "/" + weekKey + "/" + areaKey + "/" + negotiatedLastTime.ToString("MM-dd-yyyy hh:mm:ss tt", CultureInfo.InvariantCulture));
                        }
                        catch
                        {
                            response2 = null;
                        }
                        // A failed pull for any single table stops the whole synchronization and
                        // leaves the page, so a partial phase 1 never proceeds to phase 2.
                        if (response2 == null || !response2.IsSuccessStatusCode)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                DisplayAlert("Setup call to server failed", "Correct IP address?  SynchServiceHost.exe Started?  Wifi enabled?", "OK");
                            });
                            await Navigation.PopAsync();
                            return;


                        }

                        DataContractJsonSerializer serializer = new(typeof(List<List<string>>));
                        Stream stream = await response2.Content.ReadAsStreamAsync();
                        // Each inner list is one server row whose strings are its column values,
                        // in the order TransformHelper.BuildObjFromList expects for this table.
                        result = (List<List<string>>)serializer.ReadObject(stream);

                        int ix = 0;
                        vm.CurrentTable = displayTable;
                        vm.OnViewChanged();
                        foreach (List<string> s in result)
                        {
                            ix++;
                            // Progress is refreshed only every 100 rows (100, 200, ...) so large
                            // tables do not update the view for every row.
                            if (ix % 100 == 0)
                            {
                                vm.CurrentTable = displayTable + " " + ix.ToString() + " rows";
                                vm.OnViewChanged();
                            }
                            var commonColumns = new CommonColumns();
                            // The same commonColumns instance passed to BuildObjFromList is then
                            // used to look up the tablet's copy of the row and, below, as the
                            // server row's update time.
                            var workRow = TransformHelper.BuildObjFromList(eTable, s, commonColumns);

                            var tabletRow = App.Database!.FetchAsync(eTable, commonColumns);
                            if (tabletRow == null)
                            {

                                switch (tabIx)
                                {
                                    case ((int)DbTable.ProgramArea):
                                        // A server program area missing on the tablet is skipped;
                                        // program areas that already exist locally still go
                                        // through the update and conflict branches.
                                        continue;  // program areas are not inserted on the tablet
                                    default:
                                        break;
                                }
                                App.Database.InsertAsync(workRow);
                            }
                            else if (tabletRow.LastUpdateTime > lastTime) // conflict
                            {
                                var conflict = tabletRow.Id;
                                switch (tabIx)
                                {
                                    // find a simple description to put in failed synch list
                                    case ((int)DbTable.ScoutAdvancement):
                                        var sa = (ScoutAdvancement)workRow;
                                        conflict = sa.Scout + ":" + sa.Advancement;
                                        break;
                                    case ((int)DbTable.ScoutAdvancementRequirement):
                                        var sar = (ScoutAdvancementRequirement)workRow;
                                        // A ScoutAdvancementRequirement Id begins with its
                                        // 32-character ScoutAdvancement Id, which is used to fetch
                                        // the parent for a readable scout and advancement label;
                                        // the rest of the Id is appended. An Id shorter than 32
                                        // characters throws and is reported by the catch below.
                                        var sar2 = App.Database.FetchScoutAdvancementAsync(sar.Id.Substring(0, 32)).Result;
                                        conflict = sar2.Scout + ":" + sar2.Advancement + sar.Id.Substring(32);
                                        break;
                                    case ((int)DbTable.Staff):
                                        conflict = ((Staff)workRow).Name;
                                        break;
                                    default:
                                        break;
                                }
                                if (tabletRow.LastUpdateTime > commonColumns.LastUpdateTime)
                                {
                                    conflicts += "\n" + displayTable + ":" + conflict + "; kept tablet values";
                                }
                                else
                                {
                                    conflicts += "\n" + displayTable + ":" + conflict + "; used server values";
                                    App.Database.SaveAsync(workRow);
                                }
                            }
                            else
                            {
                                // No local edit since the last synch, so the server row simply
                                // replaces the tablet row.
                                App.Database.SaveAsync(workRow);
                            }
                        }
                        // Counts are added to the summary only for tables that returned rows. Each
                        // addition first turns earlier periods into commas, giving for example
                        // "\n12 Camps, \n3 Weeks. ".
                        if (result.Count > 0)
                        {
                            finalMsg = finalMsg.Replace(".", ",");
                            finalMsg += "\n" + result.Count + " " + displayTable + "s. ";
                            // Names already ending in "s" get "s. " appended, e.g. "Class" becomes
                            // "Classs. ", which this replacement turns into "Classes. ".
                            if (finalMsg.EndsWith("sss. "))
                            {
                                finalMsg = finalMsg.Replace("sss. ", "sses. ");
                            }
                        }
                    }

                }
                stopwatch.Stop();
                // Hours, minutes and seconds are each padded to two digits, e.g. 1 hour 2 minutes
                // 5 seconds shows as 01:02:05.
                finalMsg += "\nElapsed time: " + string.Format("{0:00}:{1:00}:{2:00}",
                    stopwatch.Elapsed.Hours,
                    stopwatch.Elapsed.Minutes,
                    stopwatch.Elapsed.Seconds);

                if (conflicts == string.Empty)
                {
                    finalMsg += "\nNo conflicts found.";
                }
                else
                {
                    finalMsg += "\nPossible conflicts found:" + conflicts;
                    App.LogMsg("Possible Synchronization conflicts found:" + conflicts);
                }

            }
            catch (HttpRequestException)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("Setup call to server failed", "Correct IP address?  SynchServiceHost.exe Started?  Wifi enabled?", "OK");
                });
                return;

            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("Tablet Synchronization failed:", ex.Message, "OK");
                });
                return;
            }

            // Awaiting the alert means phase 2 starts only after the user dismisses the phase 1
            // summary.
            await DisplayAlert("Synchronization Phase 1 complete.", finalMsg, "OK");

            // Push to server

            fetchType = FetchType.AfterUserUpdate;
            // Phase 2 sends rows changed since the negotiated time, not since the tablet's own
            // last synch time.
            lastTime = negotiatedLastTime;

            string sendRetCode = string.Empty;
            List<List<string>> resultRows = new();

            vm.FinalMessage = "Phase 2 (push updates to server) complete: ";

            try
            {
                Stopwatch stopwatch = new();
                stopwatch.Start();

                // Each query result is read with .Result, blocking until the local database
                // returns the changed rows for that table.
                var columns = App.Database!.GetAdvancementList(fetchType, lastTime).Result;
                foreach (Advancement x in columns)
                {
                    resultRows.Add(TransformHelper.BuildListFromObj(DbTable.Advancement, x));
                }
                // Once sendRetCode holds an error, later tables are still read from the database
                // but no more rows are sent; the error is reported once all tables have been read.
                if (sendRetCode == string.Empty && resultRows.Count > 0)
                {
                    sendRetCode = SendRowsToServer(vm, vm.IpAddress, resultRows, DbTable.Advancement);
                }

                resultRows = new();
                var columns2 = App.Database.GetAdvancementRequirementList(fetchType, lastTime).Result;
                foreach (AdvancementRequirement x in columns2)
                {
                    resultRows.Add(TransformHelper.BuildListFromObj(DbTable.AdvancementRequirement, x));
                }
                if (sendRetCode == string.Empty && resultRows.Count > 0)
                {
                    sendRetCode = SendRowsToServer(vm, vm.IpAddress, resultRows, DbTable.AdvancementRequirement);
                }


                resultRows = new();
                // Attendance, scout advancement and related tables are filtered by week and area,
                // Scout and Troop only by week, and the remaining tables by time alone.
                var columns3 = App.Database.GetAttendanceList(weekKey, areaKey, fetchType, lastTime).Result;
                foreach (Attendance x in columns3)
                {
                    resultRows.Add(TransformHelper.BuildListFromObj(DbTable.Attendance, x));
                }
                if (sendRetCode == string.Empty && resultRows.Count > 0)
                {
                    sendRetCode = SendRowsToServer(vm, vm.IpAddress, resultRows, DbTable.Attendance);
                }


                resultRows = new();
                var columns4 = App.Database.GetAttendanceRequirementList(weekKey, areaKey, fetchType, lastTime).Result;
                foreach (AttendanceRequirement x in columns4)
                {
                    resultRows.Add(TransformHelper.BuildListFromObj(DbTable.AttendanceRequirement, x));
                }
                if (sendRetCode == string.Empty && resultRows.Count > 0)
                {
                    sendRetCode = SendRowsToServer(vm, vm.IpAddress, resultRows, DbTable.AttendanceRequirement);
                }


                resultRows = new();
                var columns5 = App.Database.GetAttendanceScoutList(weekKey, areaKey, fetchType, lastTime).Result;
                foreach (AttendanceScout x in columns5)
                {
                    resultRows.Add(TransformHelper.BuildListFromObj(DbTable.AttendanceScout, x));
                }
                if (sendRetCode == string.Empty && resultRows.Count > 0)
                {
                    sendRetCode = SendRowsToServer(vm, vm.IpAddress, resultRows, DbTable.AttendanceScout);
                }

                resultRows = new();
                var columns6 = App.Database.GetCampList(fetchType, lastTime).Result;
                foreach (Camp x in columns6)
                {
                    resultRows.Add(TransformHelper.BuildListFromObj(DbTable.Camp, x));
                }
                if (sendRetCode == string.Empty && resultRows.Count > 0)
                {
                    sendRetCode = SendRowsToServer(vm, vm.IpAddress, resultRows, DbTable.Camp);
                }

                resultRows = new();
                var columns7 = App.Database.GetWeekList(fetchType, lastTime).Result;
                foreach (Week x in columns7)
                {
                    resultRows.Add(TransformHelper.BuildListFromObj(DbTable.Week, x));
                }
                if (sendRetCode == string.Empty && resultRows.Count > 0)
                {
                    sendRetCode = SendRowsToServer(vm, vm.IpAddress, resultRows, DbTable.Week);
                }

                resultRows = new();
                var columns8 = App.Database.GetPermissionList(fetchType, lastTime).Result;
                foreach (Permission x in columns8)
                {
                    resultRows.Add(TransformHelper.BuildListFromObj(DbTable.Permission, x));
                }
                if (sendRetCode == string.Empty && resultRows.Count > 0)
                {
                    sendRetCode = SendRowsToServer(vm, vm.IpAddress, resultRows, DbTable.Permission);
                }

                resultRows = new();
                var columns9 = App.Database.GetProgramAreaSync(fetchType, lastTime).Result;
                foreach (ProgramArea x in columns9)
                {
                    resultRows.Add(TransformHelper.BuildListFromObj(DbTable.ProgramArea, x));
                }
                if (sendRetCode == string.Empty && resultRows.Count > 0)
                {
                    sendRetCode = SendRowsToServer(vm, vm.IpAddress, resultRows, DbTable.ProgramArea);
                }

                resultRows = new();
                var columns10 = App.Database.GetProgramAreaAdvancementSync(fetchType, lastTime).Result;
                foreach (ProgramAreaAdvancement x in columns10)
                {
                    resultRows.Add(TransformHelper.BuildListFromObj(DbTable.ProgramAreaAdvancement, x));
                }
                if (sendRetCode == string.Empty && resultRows.Count > 0)
                {
                    sendRetCode = SendRowsToServer(vm, vm.IpAddress, resultRows, DbTable.ProgramAreaAdvancement);
                }

                resultRows = new();
                var columns11 = App.Database.GetProgramAreaClassSync(fetchType, lastTime).Result;
                foreach (ProgramAreaClass x in columns11)
                {
                    resultRows.Add(TransformHelper.BuildListFromObj(DbTable.ProgramAreaClass, x));
                }
                if (sendRetCode == string.Empty && resultRows.Count > 0)
                {
                    sendRetCode = SendRowsToServer(vm, vm.IpAddress, resultRows, DbTable.ProgramAreaClass);
                }

                resultRows = new();
                var columns12 = App.Database.GetReservationList(fetchType, lastTime).Result;
                foreach (Reservation x in columns12)
                {
                    resultRows.Add(TransformHelper.BuildListFromObj(DbTable.Reservation, x));
                }
                if (sendRetCode == string.Empty && resultRows.Count > 0)
                {
                    sendRetCode = SendRowsToServer(vm, vm.IpAddress, resultRows, DbTable.Reservation);
                }

                resultRows = new();
                var columns13 = App.Database.GetScoutList(weekKey, fetchType, lastTime).Result;
                foreach (Scout x in columns13)
                {
                    resultRows.Add(TransformHelper.BuildListFromObj(DbTable.Scout, x));
                }
                if (sendRetCode == string.Empty && resultRows.Count > 0)
                {
                    sendRetCode = SendRowsToServer(vm, vm.IpAddress, resultRows, DbTable.Scout);
                }

                resultRows = new();
                var columns14 = App.Database.GetScoutAdvancementList(weekKey, areaKey, fetchType, lastTime).Result;
                foreach (ScoutAdvancement x in columns14)
                {
                    resultRows.Add(TransformHelper.BuildListFromObj(DbTable.ScoutAdvancement, x));
                }
                if (sendRetCode == string.Empty && resultRows.Count > 0)
                {
                    sendRetCode = SendRowsToServer(vm, vm.IpAddress, resultRows, DbTable.ScoutAdvancement);
                }

                resultRows = new();
                var columns15 = App.Database.GetScoutAdvancementRequirementList(weekKey, areaKey, fetchType, lastTime).Result;
                foreach (ScoutAdvancementRequirement x in columns15)
                {
                    resultRows.Add(TransformHelper.BuildListFromObj(DbTable.ScoutAdvancementRequirement, x));
                }
                if (sendRetCode == string.Empty && resultRows.Count > 0)
                {
                    sendRetCode = SendRowsToServer(vm, vm.IpAddress, resultRows, DbTable.ScoutAdvancementRequirement);
                }


                resultRows = new();
                var columns16 = App.Database.GetStaffList(fetchType, lastTime).Result;
                foreach (Staff x in columns16)
                {
                    resultRows.Add(TransformHelper.BuildListFromObj(DbTable.Staff, x));
                }
                if (sendRetCode == string.Empty && resultRows.Count > 0)
                {
                    sendRetCode = SendRowsToServer(vm, vm.IpAddress, resultRows, DbTable.Staff);
                }

                resultRows = new();
                var columns17 = App.Database.GetTroopList(weekKey, fetchType, lastTime).Result;
                foreach (Troop x in columns17)
                {
                    resultRows.Add(TransformHelper.BuildListFromObj(DbTable.Troop, x));
                }
                if (sendRetCode == string.Empty && resultRows.Count > 0)
                {
                    sendRetCode = SendRowsToServer(vm, vm.IpAddress, resultRows, DbTable.Troop);
                }

                // A failed push leaves the last synch time as it was, so the next synch sends the
                // rows again.
                if (sendRetCode != string.Empty)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DisplayAlert("Tablet Synchronization failed:", sendRetCode, "OK");
                    });
                    return;
                }

                // The new synch time is taken only after every table was sent without error, so
                // rows changed during the push are sent again on the next run.
                DateTime newLastTime = DateTime.Now;
                string jsonResult2 = string.Empty;

                using var client2 = new HttpClient();
                var response = await client2.GetAsync(@"http://" + vm.IpAddress + ":8129/SetLastSynch/" + areaKey + "/" + newLastTime.ToString("MM-dd-yyyy hh:mm:ss tt", CultureInfo.InvariantCulture));
                if (response.IsSuccessStatusCode)
                {
                    jsonResult2 = await response.Content.ReadAsStringAsync();
                }
                else
                {
                    jsonResult2 = string.Empty;
                }

                // The server must confirm with the same nested "Yes" list as during negotiation;
                // otherwise the tablet keeps its old synch time and the user is told to repeat the
                // synchronization.
                if (jsonResult2 != @"[[""Yes""]]")
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DisplayAlert("Final timestamp call to server failed", "Repeat synchronization suggested.", "OK");
                    });

                }
                else
                // update synch date time on tablet
                {
                    // The time is stored with the current culture's ToString, which matches how
                    // DateTime.Parse reads vm.LastSynchTime at the start of a run.
                    Application.Current!.Properties["LASTSERVERUPDATE"] = newLastTime.ToString();
                    await Application.Current!.SavePropertiesAsync();
                }
                stopwatch.Stop();

                vm.FinalMessage += "\nElapsed time: " + string.Format("{0:00}:{1:00}:{2:00}",
                    stopwatch.Elapsed.Hours,
                    stopwatch.Elapsed.Minutes,
                    stopwatch.Elapsed.Seconds);

            }
            catch (HttpRequestException)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("Synchronization call to server failed", "Correct IP address?  SynchServiceHost.exe Started?  Wifi enabled?", "OK");
                });
                return;

            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("Tablet Synchronization failed:", ex.Message, "OK");
                });
                return;
            }

            // The phase 2 summary is queued on the main thread while the page is popped, so the
            // alert appears after navigation has begun.
            Device.BeginInvokeOnMainThread(() =>
            {
                DisplayAlert("Synchronization Phase 2 complete.", vm.FinalMessage, "OK");
            });
            await Navigation.PopAsync();
        }
        catch (Exception ex)
        {
            App.LogMsg(ex.ToString());
            Utilities.DisplayOk(ex.ToString(), "");

        }
        finally
        {
            // Runs on every exit path, including the early returns after failed checks or failed
            // server calls.
            vm.NotBusy = true;
            vm.ViewChanged("NotBusy");

        }
    }


    private async void OnCancelClicked(object sender, EventArgs e)
    {
        await Navigation.PopAsync();
    }

    /// <summary>
    /// Sends one table's rows to the server's SynchUp endpoint and returns an empty string on
    /// success or error text otherwise; the caller treats any non-empty result as the end of phase
    /// 2. Exceptions inside the try are returned as text rather than thrown. On success it adds
    /// this table's row count to vm.FinalMessage in the same way phase 1 builds its summary.
    /// </summary>
    private string SendRowsToServer(SynchVM vm, string ipAddress, List<List<string>> result, DbTable dbTable)
    {
        vm.CurrentTable = Utilities.ReadableString(dbTable.ToString());
        vm.OnViewChanged();

        using var client = new HttpClient();
        try
        {
            string jsonPath = @"http://" + ipAddress + ":8129/SynchUp/" + (int)dbTable;

            DataContractJsonSerializer serializer = new(typeof(List<List<string>>));
            MemoryStream stream = new();
            // The rows are serialized into a memory stream, which is rewound and copied into a
            // byte array so it can be decoded as UTF-8 text for the request body.
            serializer.WriteObject(stream, result);
            stream.Position = 0;
            byte[] buffer = new byte[stream.Length];
            stream.Read(buffer, 0, (int)stream.Length);

            var jsonContent = new StringContent(Encoding.UTF8.GetString(buffer, 0, (int)stream.Length), Encoding.UTF8, "application/json");
            jsonContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            // The POST is made synchronously through .Result, so this method finishes the whole
            // request before the caller moves to the next table.
            var response = client.PostAsync(jsonPath, jsonContent).Result;

            if (!response.IsSuccessStatusCode)
            {
                var fail = "Post failed: " + response.ReasonPhrase;
                return fail;
            }

            // The response body is a JSON string; an empty string means the server accepted the
            // rows, and any other text is its error message.
            var strMessage = (string)new DataContractJsonSerializer(typeof(string)).ReadObject(response.Content.ReadAsStreamAsync().Result);
            if (strMessage != string.Empty)
            {
                var fail = "Post failed: " + strMessage;
                return fail;
            }

            // Uses the same comma and plural handling as the phase 1 summary, with
            // vm.CurrentTable, set at the top of this method, as the table name.
            vm.FinalMessage = vm.FinalMessage.Replace(".", ",");
            vm.FinalMessage += "\n" + result.Count + " " + vm.CurrentTable + "s. ";
            if (vm.FinalMessage.EndsWith("sss. "))
            {
                vm.FinalMessage = vm.FinalMessage.Replace("sss. ", "sses. ");
            }

            return string.Empty;
        }
        catch (Exception e)
        {
            return e.ToString();

        }
    }
}
