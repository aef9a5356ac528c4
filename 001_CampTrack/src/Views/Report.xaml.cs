/*
 * Builds camp reports (advancement status, attendance, Trailblazer records, scout schedules and
 * class rosters) from the bound ReportVM's choices, either as an on-screen list page or as RTF or
 * CSV text saved through the platform IFileHelper. OnButtonClick routes a press to OnSaveClicked,
 * which checks the selections and starts an RTF prolog when needed. A background task then loads
 * the data into the view model. Afterwards the Build*Rtf or Build*Csv helpers append to one shared
 * StringBuilder, or a list page is pushed with the same view model. The RTF builders call
 * BuildRtfHeader, which caches the director line in _director for the life of the page.
 */
using System;

using Xamarin.Forms;
using CampTrack.Common;
using CampTrack.Models;
using CampTrack.ViewModels;
using CampTrack.Helpers;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Text;
using System.Linq;

namespace CampTrack.Views
{
	public partial class Report : ContentPage
	{
        /// <summary>
        /// Director label for the RTF header. It stays null until BuildRtfHeader first runs and
        /// then holds the resolved text, possibly empty, so the staff lookups run once per page
        /// instance.
        /// </summary>
        string _director;

        public Report ()
		{
			InitializeComponent ();

            // The view model is created here and set as the binding context; every handler below
            // gets it back by casting BindingContext.
            ReportVM vm = new ReportVM();
            vm.FilePath = string.Empty;

            this.BindingContext = vm;
		}

        public async void OnButtonClick(object sender, EventArgs e)
        {
            ReportVM vm = (ReportVM)this.BindingContext;
            // IsBusy drops a second press that arrives while the first one is still being
            // dispatched.
            if (vm.IsBusy)
                return;

            vm.IsBusy = true;

            try
            {
                // The handler is chosen by the first three characters of the button's caption:
                // "Pro" starts report generation and "Can" leaves the page. If the caption is
                // shorter than three characters, Substring throws, and the catch below logs and
                // shows the error.
                string buttonTxt = ((Button)sender).Text.Substring(0, 3);
                // OnSaveClicked is async void, so this call returns at its first await and does
                // not wait for the report to finish. The report's own busy state is kept in
                // NotBusy.
                if (buttonTxt == "Pro")
                    OnSaveClicked(sender, e);
                if (buttonTxt == "Can")
                    OnCancelClicked(sender, e);
                await Task.Yield();

                return;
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

        #region private methods

        /// <summary>
        /// RTF control words used by the builders. pb and nl have no trailing space; every use is
        /// followed by a backslash or by the line break that AppendLine adds, and either one ends
        /// the control word. The underline words carry their own delimiting space.
        /// </summary>
        const string pb = @"\page";
        const string nl = @"\line";
        const string ulOn = @"\ul ";
        const string ulOnWords = @"\ulw ";
        const string ulOff = @"\ul0 ";

        private async void OnSaveClicked(object sender, EventArgs e)
        {
            ReportVM vm = (ReportVM)this.BindingContext;

            try
            {
    
                // NotBusy is cleared before validation, and the finally block restores it on every
                // path, including the early returns.
                vm.NotBusy = false;
                vm.ViewChanged(nameof(ReportVM.NotBusy));

                // Every check runs, and each failing one overwrites errmsg, so only the last
                // failing message is shown. For example, with no report type and no week selected,
                // the alert reads "Week is required".
                string errmsg = string.Empty;
                if (vm.ReportTypeSelectedIndex == -1)
                    errmsg = "Report Type is required";
                if (vm.OutputTypeSelectedIndex == -1)
                    errmsg = "Output Type is required";
                if (vm.WeekSelectedIndex == -1)
                    errmsg = "Week is required";
                if ((vm.SingleTroop) && (vm.TroopSelectedIndex == -1))
                    errmsg = "Troop is required for single troop";
                if (!string.IsNullOrEmpty(errmsg))
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DisplayAlert(errmsg, "", "OK");
                    });
                    return;
                }

                vm.CurrentTable = "";
                vm.OnViewChanged();
                // Report type 1 is the advancement report with requirement descriptions; type 0
                // uses the same path without them.
                if (vm.ReportTypeSelected == 1)
                    vm.ShowReqDesc = true;
                else vm.ShowReqDesc = false;

                StringBuilder sb = new StringBuilder();
                // Output type 2 is RTF. The group opened here stays open while the builders
                // append, and a closing "}" is added just before each RTF save.
                if (vm.OutputTypeSelected == 2)
                {
                    sb.AppendLine(@"{\rtf1\ansi\");
                    sb.AppendLine(@"\deff0 {\fonttbl {\f0 Consolas;}}");
                    // Paper sizes are in twips (1440 per inch). 12240 by 15840 is 8.5 by 11
                    // inches, portrait for schedules and rosters, and the landscape branch swaps
                    // them. A margin of 720 is half an inch.
                    switch (vm.ReportTypeSelected)
                    {
                        case 4:
                        case 5:
                            {
                                sb.AppendLine(@"\portrait");
                                sb.AppendLine(@"\paperw12240\paperh15840\margl720\margr720\margt720\margb720");
                                break;
                            }
                        default:
                            {
                                sb.AppendLine(@"\landscape");
                                sb.AppendLine(@"\paperw15840\paperh12240\margl720\margr720\margt720\margb720");
                                break;
                            }
                    }
                    // Consolas is monospaced, so the PadRight column alignment used by the RTF
                    // builders holds on the page. \fs20 sets 10-point type, since the unit is
                    // half-points.
                    sb.AppendLine(@"\f0\fs20"+" ");
                }

                string exportResult = string.Empty;
                // Data loading runs off the UI thread. Database calls are blocked on with .Result
                // inside the task. Any exception thrown here comes back through the await and
                // reaches the catch below.
                await Task.Run(() =>
                {
                    vm.Statistics = string.Empty;
                    Stopwatch sw = new Stopwatch();
                    sw.Start();
                    List<ReportAdvancement> reportAdvancements = null;
                    vm.StudentList = new List<Tuple<string, string, string, string>>();
                    switch (vm.ReportTypeSelected)
                    {
                        case 4:
                        case 5:    // class roster or sched
                            {
                                var pal = App.Database.GetProgramAreaClassList(FetchType.Active).Result;
                                foreach (var pa in pal)
                                {
                                    var sl = App.Database.GetScoutAdvancementListReport(pa.Id).Result;
                                    foreach (var s in sl)
                                    {
                                        // Item4 is the text after the last space of the
                                        // program-area name. With no space, LastIndexOf gives -1,
                                        // the +1 makes it 0, and the whole name is kept.
                                        int li = pa.Name.LastIndexOf(' ');
                                        li += 1;
                                        string s1 = pa.Name.Substring(li);
                                        Tuple<string, string, string, string> li1 = new Tuple<string, string, string, string>(pa.Name, s.TroopName, s.ScoutName, s1);
                                        // The single-troop filter applies only to scout schedules
                                        // (type 4). A class roster (type 5) always lists every
                                        // troop.
                                        if ( !(vm.SingleTroop && s.TroopName != vm.TroopName && vm.ReportTypeSelected == 4))
                                            vm.StudentList.Add(li1);
                                    }
                                }
                                // LINQ OrderBy is stable, so in these chains the last key is the
                                // primary sort and the earlier keys act as tie-breakers. Schedules
                                // sort by troop, then scout, then the name suffix; rosters sort by
                                // class, then scout, then troop.
                                if (vm.ReportTypeSelected == 4)
                                    vm.StudentList = vm.StudentList.OrderBy(d => d.Item4).OrderBy(d => d.Item3).OrderBy(d => d.Item2).ToList();
                                else
                                    vm.StudentList = vm.StudentList.OrderBy(d => d.Item2).OrderBy(d => d.Item3).OrderBy(d => d.Item1).ToList();
                                var um = (ReportType)vm.ReportTypeSelected;
                                // The page title is the ReportType enum name with underscores
                                // shown as spaces.
                                vm.PageTitle = um.ToString().Replace("_", " ");
                                break;
                            }
                        case 0:    //Fetch by Troop, then each advancement
                        case 1:
                            {
                                var s = App.Database.GetScoutAdvancementList(vm.Week, "Troops", null).Result;
                                // Troops are taken from the distinct troop ids in the week's
                                // advancement rows and processed in the order they first appear.
                                var pal = s.Select(x => x.TroopId).Distinct().ToList();
                                int troopCount = 0;
                                var allAdvancements = new List<ReportAdvancement>();
                                foreach (string troopId in pal)
                                {
                                    if ( !(vm.SingleTroop && troopId != vm.Troop) )
                                    {
                                        ++troopCount;
                                        // troopCount counts only the troops that pass the
                                        // single-troop filter. It is compared with the total
                                        // further down to decide whether a page break follows.
                                        string troopName = s.FirstOrDefault(t => t.TroopId == troopId).TroopName;
                                        Dictionary<string,string> requirementDescriptions = new Dictionary<string, string>();
                                        // A non-empty exportResult is an error message. The break
                                        // leaves the troop loop, and the message is shown once the
                                        // task completes.
                                        exportResult = ReportHelper.GenerateAdvancementReport(troopId, troopName, vm.ShowReqDesc, out reportAdvancements, out requirementDescriptions);
                                        if (exportResult != string.Empty)
                                            break;


                                        // The stable OrderBy chain sorts by troop, then scout,
                                        // then advancement.
                                        vm.ReportAdvancements = reportAdvancements.OrderBy(d => d.Advancement).OrderBy(d => d.Scout).OrderBy(d => d.Troop).ToList();
                                        vm.RequirementDescriptions = requirementDescriptions;

                                        // This turns the troop's description dictionary into the
                                        // sorted ReportRequirementDescriptions list that the
                                        // builders read.
                                        GenerateNeededReqList(vm);
                                        if (vm.OutputTypeSelected == 2)
                                        {
                                            BuildAdvancementRtf(vm.ReportAdvancements, vm.ReportRequirementDescriptions, vm.ShowReqDesc, sb);
                                            // A page break goes between troops but not after the
                                            // last one, and never in single-troop mode.
                                            if ((troopCount != pal.Count) && (!vm.SingleTroop))
                                                sb.AppendLine(Report.pb);
                                        }
                                        else if (vm.OutputTypeSelected == 1)
                                        {
                                            BuildAdvancementCsv(vm.ReportAdvancements, vm.ReportRequirementDescriptions, vm.ShowReqDesc, sb);
                                        }
                                        else
                                        {
                                            // Only the on-screen output gathers all troops. For
                                            // the file outputs, allAdvancements stays empty and
                                            // ends up as vm.ReportAdvancements.
                                            allAdvancements = allAdvancements.Concat(vm.ReportAdvancements).ToList();
                                        }

                                        // Shows which troop has just been processed while the
                                        // report runs.
                                        vm.CurrentTable = "Troop " + troopId;
                                        vm.OnViewChanged();
                                    }

                                }
                                vm.ReportAdvancements = allAdvancements;
                                break;
                            }
                        case 2:   //Attendance
                            {
                                List<ReportAttendance> reportAttendances = null;
                                // A null troop filter asks the helper for every troop.
                                string troopFilter = (vm.SingleTroop ? vm.Troop : null);
                                exportResult = ReportHelper.GenerateAttendanceReport(troopFilter, out reportAttendances);
                                vm.AttendanceList = reportAttendances;
                                break;
                            }
                        case 3:  //Blazer
                            {
                                List<ReportTrailblazer> reportBlazers = null;
                                string troopFilter = (vm.SingleTroop ? vm.Troop : null);
                                exportResult = ReportHelper.GenerateTrailblazerReport(troopFilter, out reportBlazers);
                                vm.BlazeList = reportBlazers;
                                break;
                            }

                    } //switch
                    sw.Stop();
                    // Appends the elapsed time as hh:mm:ss. For example, 75 seconds shows as
                    // 00:01:15.
                    vm.Statistics += "\nElapsed time: " + string.Format("{0:00}:{1:00}:{2:00}", sw.Elapsed.Hours, sw.Elapsed.Minutes, sw.Elapsed.Seconds);
                });
                if (exportResult != string.Empty)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DisplayAlert("Error creating data", exportResult, "OK");
                    });
                    return;
                }
                vm.CurrentTable = "Complete";
                vm.OnViewChanged();

                string fileNameSuffix = ".rtf";

                // Output type 1 is CSV. Anything else keeps the .rtf suffix, which only matters
                // for saved files.
                if (vm.OutputTypeSelected == 1)
                    fileNameSuffix = ".csv";
                // In single-troop mode, the troop name with its spaces removed goes before the
                // extension. For example, "Troop 12" with CSV output gives AttendanceTroop12.csv.
                if (vm.SingleTroop)
                    fileNameSuffix = vm.TroopName.Replace(" ", "") + fileNameSuffix;

                if (vm.ReportTypeSelected == 2)
                {
                    if (vm.OutputTypeSelected == 2)
                    {
                        BuildAttendRtf(vm.AttendanceList, sb);
                        sb.Append("}");
                        await DependencyService.Get<IFileHelper>().SaveFile(sb.ToString(), "Attendance" + fileNameSuffix);
                    }
                    else if (vm.OutputTypeSelected == 1)
                    {
                        BuildAttendCsv(vm.AttendanceList, sb);
                        await DependencyService.Get<IFileHelper>().SaveFile(sb.ToString(), "Attendance" + fileNameSuffix);
                    }
                    else
                    {
                        await Navigation.PushAsync(new ReportAttendanceList()
                        {
                            BindingContext = vm
                        });
                    }
                }
                else if ((vm.ReportTypeSelected == 4) || (vm.ReportTypeSelected == 5))
                {
                    var fn = "ClassRosters";
                    // Report type 4 is saved as ScoutSchedules and type 5 as ClassRosters. The
                    // bool passed to the builders is true only for the roster.
                    if (vm.ReportTypeSelected == 4)
                        fn = "ScoutSchedules";
                    if (vm.OutputTypeSelected == 2)
                    {
                        BuildClassRtf(vm.StudentList, sb, vm.ReportTypeSelected == 5);
                        sb.Append("}");
                        await DependencyService.Get<IFileHelper>().SaveFile(sb.ToString(), fn + fileNameSuffix);
                    }
                    else if (vm.OutputTypeSelected == 1)
                    {
                        BuildClassCsv(vm.StudentList, sb, vm.ReportTypeSelected == 5);
                        await DependencyService.Get<IFileHelper>().SaveFile(sb.ToString(), fn + fileNameSuffix);
                    }
                    else
                    {
                        await Navigation.PushAsync(new ReportClassList()
                        {
                            BindingContext = vm
                        });
                    }
                }
                else if (vm.ReportTypeSelected == 3)
                {
                    if (vm.OutputTypeSelected == 2)
                    {
                        BuildBlazerRtf(vm.BlazeList, sb);
                        sb.Append("}");
                        await DependencyService.Get<IFileHelper>().SaveFile(sb.ToString(), "TrailBlazer" + fileNameSuffix);
                    }
                    else if (vm.OutputTypeSelected == 1)
                    {
                        BuildBlazerCsv(vm.BlazeList, sb);
                        await DependencyService.Get<IFileHelper>().SaveFile(sb.ToString(), "TrailBlazer" + fileNameSuffix);
                    }
                    else
                    {
                        await Navigation.PushAsync(new ReportBlazerList()
                        {
                            BindingContext = vm
                        });
                    }
                }
                else 
                {
                    if (vm.OutputTypeSelected == 2)
                    {
                        sb.Append("}");
                        await DependencyService.Get<IFileHelper>().SaveFile(sb.ToString(), "Advancement" + fileNameSuffix);
                    }
                    // These are separate ifs rather than else-ifs, but OutputTypeSelected matches
                    // at most one of 0, 1 and 2.
                    if (vm.OutputTypeSelected == 1)
                    {
                        await DependencyService.Get<IFileHelper>().SaveFile(sb.ToString(), "Advancement" + fileNameSuffix);
                    }
                    if (vm.OutputTypeSelected == 0)
                    {
                        // This rebuilds the description list from vm.RequirementDescriptions,
                        // which still holds the last troop processed, before the list page opens.
                        GenerateNeededReqList(vm);
                        await Navigation.PushAsync(new ReportDataList()
                        {
                            BindingContext = vm
                        });
                    }
                }
                return;

            }
            catch (Exception ex)
            {
                App.LogMsg(ex.ToString());
                Utilities.DisplayOk(ex.ToString(), "");
            }
            finally
            {
                vm.NotBusy = true;
                vm.ViewChanged(nameof(ReportVM.NotBusy));
            }
        }
        /// <summary>
        /// Writes one advancement table as fixed-width RTF lines, with columns sized to the longest
        /// value. A second line under an advancement lists what is still needed. When showReqDesc
        /// is set, a new page follows with the requirement descriptions, word-wrapped to fit 120
        /// characters.
        /// </summary>
        void BuildAdvancementRtf(List<ReportAdvancement> reportAdvancements, List<ReportRequirementDescription> reportRequirementDescriptions,
                                bool showReqDesc, StringBuilder sb)
        {
            // The starting widths are the lengths of the column headings ("Troop", "Scout",
            // "Advancement", "Completed"), so a heading is never cut off.
            int troopLen = 5;
            int scoutLen = 5;
            int advLen = 11;
            int reqLen = 9;// "Completed".Length;


            foreach (ReportAdvancement ra in reportAdvancements)
            {
                if (ra.Troop.Length > troopLen)
                    troopLen = ra.Troop.Length;
                if (ra.Scout.Length > scoutLen)
                    scoutLen = ra.Scout.Length;
                if (ra.Advancement.Length > advLen)
                    advLen = ra.Advancement.Length;
                if (ra.Completed.Length > reqLen)
                    reqLen = ra.Completed.Length;
                if (ra.Needs.Length > reqLen)
                    reqLen = ra.Needs.Length;

            }
            // Two spaces of gap are added after each column.
            troopLen += 2;
            scoutLen += 2;
            advLen += 2;
            reqLen += 2;
            reqLen += "Completed: ".Length;

            int linelen = troopLen + scoutLen + advLen + reqLen;
            // The header and description layout use a fixed 120-character line.
            linelen = 120;

            BuildRtfHeader(sb, linelen);

            sb.AppendLine(String.Empty + nl);

            sb.AppendLine(@"\ul Scout Advancement Status\ul0 \line");
            String s1 = ulOnWords + "Troop".PadRight(troopLen) + "Scout".PadRight(scoutLen) + "Advancement".PadRight(advLen) + ulOff;
            sb.AppendLine(s1 + nl);

            foreach (ReportAdvancement ra in reportAdvancements)
            {
                s1 = ra.Troop.PadRight(troopLen) + ra.Scout.PadRight(scoutLen) + ra.Advancement.PadRight(advLen) + "Completed: " + ra.Completed;
                sb.AppendLine(s1 + nl);
                // The Needs line is left out when nothing is needed or when Needs is "All".
                if ((ra.Needs != string.Empty) && (ra.Needs != "All"))
                {
                    // "Needs:     " is padded to the length of "Completed: ", so the values of the
                    // two lines start in the same column.
                    s1 = ("").PadRight(troopLen) + ("").PadRight(scoutLen) + ("").PadRight(advLen) + "Needs:     " + ra.Needs;
                    sb.AppendLine(s1 + nl);
                }
            }

            int advDescLen = 11;
            int advReqLen = 4;
            int reqDescLen = 11;

            foreach (ReportRequirementDescription r in reportRequirementDescriptions)
            {
                if (r.Advancement.Length > advDescLen)
                    advDescLen = r.Advancement.Length;
                if (r.Id.Length > advReqLen)
                    advReqLen = r.Id.Length;
                if (r.Description.Length > reqDescLen)
                    reqDescLen = r.Description.Length;
            }

            // The descriptions page is written only when requested.
            if (!showReqDesc)
                return;

            advDescLen += 2;
            advReqLen += 2;
            // The description column takes whatever is left of the 120 characters. With the
            // minimum widths (11+2 and 4+2), that leaves 120 - 13 - 6 = 101 characters.
            reqDescLen = linelen - advDescLen - advReqLen;

            sb.AppendLine(Report.pb + String.Empty + nl);
            sb.AppendLine(@"\ul Descriptions of Needed Requirements\ul0 \line");

            foreach (ReportRequirementDescription r in reportRequirementDescriptions)
            {
                if (r.Description.Length <= reqDescLen)
                {
                    s1 = r.Advancement.PadRight(advDescLen) + r.Id.PadRight(advReqLen) + r.Description;
                    sb.AppendLine(s1 + nl);
                }
                else
                {
                    bool first = true;

                    string rest = r.Description;
                    // The wrap looks backwards from the column width for a space and cuts there.
                    // If no space is found before index 0, it cuts hard at the width. Leading
                    // spaces of the remainder are trimmed, so the next line starts with a word.
                    while (rest.Length>reqDescLen)
                    {
                        var len = reqDescLen;
                        for (len = len; len > 0; len--)
                            if (rest.Substring(len, 1) == " ")
                                break;
 
                        if (len == 0)
                            len = reqDescLen;
                        var curr = rest.Substring(0, len);
                        rest = rest.Substring(len).TrimStart();
                        // Only the first wrapped line shows the advancement and requirement id;
                        // the continuation lines are indented under the description column.
                        if (first)
                        {
                            first = false;
                            s1 = r.Advancement.PadRight(advDescLen) + r.Id.PadRight(advReqLen) + curr;
                        }
                        else
                        {
                            s1 = ("").PadRight(advDescLen) + ("").PadRight(advReqLen) + curr;
                        }
                        sb.AppendLine(s1 + nl);
                    }
                    s1 = ("").PadRight(advDescLen) + ("").PadRight(advReqLen) + rest;
                    sb.AppendLine(s1 + nl);
                }
            }
           
        }
        /// <summary>
        /// Appends one troop's advancement rows as CSV, then its requirement descriptions when
        /// asked. Completed and Needs are quoted, with a space after each comma inside them.
        /// </summary>
        void BuildAdvancementCsv(List<ReportAdvancement> reportAdvancements, List<ReportRequirementDescription> reportRequirementDescriptions,
                bool showReqDesc, StringBuilder sb)
        {

            string s1 = "Troop,Scout,Advancement,Completed,Needs,Class";
            // The heading row is written when the builder is still empty, which is the first
            // troop. With descriptions on, it is repeated for every troop, because each troop's
            // description table comes between the advancement tables.
            if ((sb.Length == 0) | showReqDesc)    //only put this line out for first table
              sb.AppendLine(s1);


            foreach (ReportAdvancement ra in reportAdvancements)
            {
                s1 = ra.Troop + "," + ra.Scout +
                    "," + ra.Advancement + ",\" " + ra.Completed.Replace(",", ", ")+
                    "\",\" "+ra.Needs.Replace(",", ", ")+ "\"," + ra.ProgramAreaClass;
                sb.AppendLine(s1);
            }
            if (!showReqDesc)
                return;

            // No description heading is written when the troop has no descriptions.
            if (reportRequirementDescriptions.Count == 0)
                return;
            s1 = "Advancement,Requirement,Description";
            sb.AppendLine(s1);

            foreach (ReportRequirementDescription r in reportRequirementDescriptions)
            {
                // Embedded quotes are doubled, the usual CSV escape, so the quoted description
                // stays one field.
                s1 = r.Advancement + "," + r.Id + ",\"" + r.Description.Replace("\"", "\"\"") + "\"";
                sb.AppendLine(s1);
            }
        }

        /// <summary>
        /// Writes attendance as fixed-width RTF. Each change of troop name starts a new page with
        /// its own header and headings. Rows of one troop must be adjacent, because a troop that
        /// reappears later gets another page.
        /// </summary>
        void BuildAttendRtf(List<ReportAttendance> reportAttendances, StringBuilder sb)
        {
            int troopLen = 5;
            int scoutLen = 5;
            int classLen = 5;
            int reqLen = 9;// "Completed".Length;
            // The starting widths again match the heading words, so each heading fits its column.
            int attendLen = 7;   // "Session".Length

            foreach (ReportAttendance ra in reportAttendances)
            {
                if (ra.TroopName.Length > troopLen)
                    troopLen = ra.TroopName.Length;
                if (ra.ScoutName.Length > scoutLen)
                    scoutLen = ra.ScoutName.Length;
                if (ra.Class.Length > classLen)
                    classLen = ra.Class.Length;
                if (ra.Requirement.Length > reqLen)
                    reqLen = ra.Requirement.Length;
                if (ra.AttendanceName.Length > attendLen)
                    attendLen = ra.AttendanceName.Length;

            } 
            troopLen += 2;
            scoutLen += 2;
            classLen += 2;
            attendLen += 2;
            reqLen += 2;

           int linelen = troopLen + scoutLen + classLen+attendLen + reqLen;
           linelen = 120;

            string lastTroop = string.Empty;

            foreach (ReportAttendance ra in reportAttendances)
            {
                if (ra.TroopName != lastTroop)
                {
                    // No page break comes before the first troop.
                    if (lastTroop != string.Empty)
                        sb.AppendLine(Report.pb + String.Empty + nl);
                    lastTroop = ra.TroopName;
                    BuildRtfHeader(sb, linelen);

                    sb.AppendLine(String.Empty + nl);
                    sb.AppendLine(@"\ul Scout Attendance\ul0 \line");

                    String s1 = ulOnWords + "Troop".PadRight(troopLen) + "Scout".PadRight(scoutLen) + 
                                                "Class".PadRight(classLen) + "Session".PadRight(attendLen) +
                                                "Completed".PadRight(reqLen) + ulOff;
                    sb.AppendLine(s1 + nl);

                }

                String s2 = ra.TroopName.PadRight(troopLen) + ra.ScoutName.PadRight(scoutLen) + 
                                                 ra.Class.PadRight(classLen) + ra.AttendanceName.PadRight(attendLen)
                                                  + ra.Requirement;
                sb.AppendLine(s2 + nl);

            }
        }
        void BuildAttendCsv(List<ReportAttendance> reportAttendances, StringBuilder sb)
        {

            string s1 = "Troop,Scout,Class,Session,Completed";

            sb.AppendLine(s1);

            foreach (ReportAttendance ra in reportAttendances)
            {
                s1 = ra.TroopName + "," + ra.ScoutName +
                    "," + ra.Class + "," + ra.AttendanceName + ",\" " + ra.Requirement.Replace(",", ", ") + " \"";
                sb.AppendLine(s1);
            }

        }
        /// <summary>
        /// Writes the class tuples as CSV in roster order (class, scout, troop) or schedule order
        /// (troop, scout, class). The tuple items are Item1 class, Item2 troop and Item3 scout.
        /// </summary>
        void BuildClassCsv(List<Tuple<string, string, string, string>> tuples, StringBuilder sb, bool isClassRoster)
        {

            string s1;
            if (isClassRoster)
                s1 = "Class,Scout,Troop";
            else
                s1 = "Troop,Scout,Class";
            sb.AppendLine(s1);
            foreach (Tuple<string, string, string, string> ra in tuples)
            {
                if (isClassRoster)
                    s1 = ra.Item1 + "," + ra.Item3 + "," + ra.Item2;
                else
                    s1 = ra.Item2 + "," + ra.Item3 + "," + ra.Item1;
                sb.AppendLine(s1);

            }

        }
        /// <summary>
        /// Writes a roster or a set of schedules as fixed-width RTF, relying on the sort order set
        /// in OnSaveClicked. A repeated group value is left blank, and each new group starts a new
        /// page with the headings repeated.
        /// </summary>
        void BuildClassRtf(List<Tuple<string, string, string, string>> tuples, StringBuilder sb, bool isClassRoster)
        {
            int troopLen = 5;
            int scoutLen = 5;
            int classLen = 5;

            foreach (Tuple<string, string, string, string> ra in tuples)
            {
                if (ra.Item2.Length > troopLen)
                    troopLen = ra.Item2.Length;
                if (ra.Item3.Length > scoutLen)
                    scoutLen = ra.Item3.Length;
                if (ra.Item1.Length > classLen)
                    classLen = ra.Item1.Length;

            }
            troopLen += 2;
            scoutLen += 2;
            classLen += 2;

            // As in the other RTF reports, the header is padded to 120 characters, so the
            // director and phone always fit.
            int linelen = troopLen + scoutLen + classLen;
            linelen = 120;

            BuildRtfHeader(sb, linelen);
            int lineCtr = 0;

            sb.AppendLine(String.Empty + nl);
            string h1 = "";
            string h2 = "";
            if (isClassRoster)
            {
                h1 = @"\ul Class Roster\ul0 \line";
                h2 = ulOnWords + "Class".PadRight(classLen) + "Scout".PadRight(scoutLen) + "Troop".PadRight(troopLen) + ulOff;
            }
            else
            {
                h1 = @"\ul Scout Schedules\ul0 \line";
                h2 = ulOnWords + "Troop".PadRight(troopLen) + "Scout".PadRight(scoutLen) + "Class".PadRight(classLen) + ulOff;
            }
            sb.AppendLine(h1);
            sb.AppendLine(h2 + nl);

            string lastClass = string.Empty;
            string lastTroop = string.Empty;
            string lastScout1 = string.Empty;
            string lastScout2 = string.Empty;
            string prtItem1;
            string prtItem2;
            string prtItem3;
            string line;

            foreach (Tuple<string, string, string, string> ra in tuples)
            {
                // lineCtr keeps a page break from going in front of the first group.
                lineCtr += 1;
                if (isClassRoster)
                {
                    prtItem3 = ra.Item3;
                    prtItem2 = ra.Item2;
                    // In a roster, the class name is printed only on its first row, and every
                    // later class begins on a new page.
                    prtItem1 = ra.Item1 == lastClass ? string.Empty : ra.Item1;
                    lastClass = ra.Item1;
                    lastTroop = ra.Item2;
                    if ((prtItem1 != string.Empty) && (lineCtr != 1))
                        sb.AppendLine(Report.pb + String.Empty + nl + h1 + h2 + nl);
                    line = prtItem1.PadRight(classLen) + prtItem3.PadRight(scoutLen) + prtItem2.PadRight(troopLen);
                }
                else
                {
                    prtItem2 = ra.Item1;
                    // In a schedule, the troop is printed only when it changes, and so is the
                    // scout name. For example, the rows (Swim,T1,Ann), (Knots,T1,Ann),
                    // (Swim,T1,Bob) print "T1 Ann Swim", then "Knots" indented, then a blank line
                    // and "Bob Swim" indented.
                    prtItem1 = ra.Item2 == lastScout1 ? string.Empty : ra.Item2;
                    prtItem3 = ra.Item3 == lastScout2 ? string.Empty : ra.Item3;
                    lastScout2 = ra.Item3;
                    lastScout1 = ra.Item2;
                    if ((prtItem1 != string.Empty) && (lineCtr != 1))
                        sb.AppendLine(Report.pb + String.Empty + nl + h1 + h2 + nl);

                    // A blank line separates scouts within one troop; a troop change already
                    // starts a new page.
                    if ((prtItem3 != string.Empty) && (prtItem1 == string.Empty))
                        sb.AppendLine(nl);
                    line = prtItem1.PadRight(troopLen) + prtItem3.PadRight(scoutLen) + prtItem2.PadRight(classLen);

                }

                sb.AppendLine(line + nl);
            }

        }

        /// <summary>
        /// Writes Trailblazer records as fixed-width RTF, one page per troop. The troop and scout
        /// columns are sized to their data. The eight requirement columns have fixed widths, each a
        /// little wider than its heading.
        /// </summary>
        void BuildBlazerRtf(List<ReportTrailblazer> reportBlazers, StringBuilder sb)
        {
            int troopLen = 5;
            int scoutLen = 5;

            int aquaticsLen = 10;
            int basicKnotsLen = 13;
            int firemChitLen = 14;
            int firstLen = 11;
            int serviceLen = 9;
            int totinLen = 13;
            int lashingsLen = 10;
            int natureLen = 12;

            foreach (ReportTrailblazer ra in reportBlazers)
            {
                if (ra.TroopName.Length > troopLen)
                    troopLen = ra.TroopName.Length;
                if (ra.ScoutName.Length > scoutLen)
                    scoutLen = ra.ScoutName.Length;
            }
            troopLen += 2;
            scoutLen += 2;

            int linelen = troopLen + scoutLen + aquaticsLen + basicKnotsLen + firemChitLen + firstLen +
                            serviceLen + totinLen + lashingsLen + natureLen;

            linelen = 120;

            string lastTroop = string.Empty;
            string week = string.Empty;
            // The week shown in the title comes from the application's "WEEK" property and is left
            // empty if that key is absent.
            if (Application.Current.Properties.ContainsKey("WEEK"))
                week = (string)Application.Current.Properties["WEEK"];

            foreach (ReportTrailblazer ra in reportBlazers)
            {
                if (ra.TroopName != lastTroop)
                {
                    if (lastTroop != string.Empty)
                        sb.AppendLine(Report.pb + String.Empty + nl);
                    lastTroop = ra.TroopName;
                    BuildRtfHeader(sb, linelen);

                    sb.AppendLine(String.Empty + nl);
                    sb.AppendLine(@"\ul Trailblazer Records " + week + ulOff+ @"\line");

                    String s1 = ulOnWords + "Troop".PadRight(troopLen) + "Scout".PadRight(scoutLen) + "Aquatics".PadRight(aquaticsLen) +
                                     "Basic Knots".PadRight(basicKnotsLen) + "Firem'n Chit".PadRight(firemChitLen) + "First Aid".PadRight(firstLen) +
                                     "Service".PadRight(serviceLen) + "Totin' Chip".PadRight(totinLen) + "Lashings".PadRight(lashingsLen) + "Nature Hike".PadRight(natureLen) + ulOff;
                    sb.AppendLine(s1 + nl);

                }

                String s2 = ra.TroopName.PadRight(troopLen) + ra.ScoutName.PadRight(scoutLen) + ra.Aquatics.PadRight(aquaticsLen) +
                                 ra.BasicKnots.PadRight(basicKnotsLen) + ra.Firem_nChit.PadRight(firemChitLen) + ra.FirstAid.PadRight(firstLen) +
                                 ra.Service.PadRight(serviceLen) + ra.Totin_Chip.PadRight(totinLen) + ra.Lashings.PadRight(lashingsLen) + ra.NatureHike.PadRight(natureLen);
                sb.AppendLine(s2 + nl);

            }
        }

        void BuildBlazerCsv(List<ReportTrailblazer> reportBlazers, StringBuilder sb)
        {

            string s1 = "Troop,Scout,Aquatics,Basic Knots,Firem'n Chit,First Aid,Service,Totin' Chip,Lashings,Nature Hike";

            sb.AppendLine(s1);

            foreach (ReportTrailblazer ra in reportBlazers)
            {
                // The fields are joined without quoting, so a value containing a comma would shift
                // the columns after it.
                s1 = ra.TroopName + "," + ra.ScoutName + "," + ra.Aquatics + "," + ra.BasicKnots + "," + ra.Firem_nChit + "," +
                        ra.FirstAid + "," + ra.Service + "," + ra.Totin_Chip + "," + ra.Lashings + "," + ra.NatureHike ;
                sb.AppendLine(s1);
            }

        }

        /// <summary>
        /// Appends three header lines, each with left text and right text padded to lineLen:
        /// reservation name and the current time, council and director, address and phone.
        /// </summary>
        void BuildRtfHeader(StringBuilder sb, int lineLen)
        {
            Reservation res = App.Database.FetchReservationAsync().Result;
            // The timestamp is always 16 characters, so with a 120-character line the reservation
            // name is padded to 104.
            String datetime = DateTime.Now.ToString("MM/dd/yyyy HH:mm");
            String sv = res.Name.PadRight(lineLen - datetime.Length) + datetime;

            sb.AppendLine(sv + nl);

            // The director is looked up once. It is the program area's camp director if one is
            // found, otherwise the reservation's director, and an empty string if neither
            // resolves. Each lookup is blocked on with .Result.
            if (_director == null)
            {
                _director = string.Empty;
                Camp location=null;
                List<Staff> staffInfo=null;
                ProgramArea pa = App.Database.FetchProgramAreaAsync(App.GetProdgramAreaKey()).Result;
                if ((pa != null) && (pa.Camp != null))
                {
                     location = App.Database.FetchCampAsync(pa.Camp).Result;
                }
                if ((location != null) && (location.Director != null))
                {
                    staffInfo = App.Database.FetchStaffAsync(location.Director, true).Result;
                }
                if ((staffInfo != null) && (staffInfo.Count != 0))
                {
                    _director = "Camp Director: " + staffInfo[0].FirstName + " " + staffInfo[0].LastName;
                }
                else if (res.Director != null)
                {
                    staffInfo = App.Database.FetchStaffAsync(res.Director, true).Result;
                    if ((staffInfo != null) && (staffInfo.Count != 0))
                    {
                        _director = "Reservation Director: " + staffInfo[0].FirstName + " " + staffInfo[0].LastName;
                    }
                }
            }
            datetime = string.Empty;
            // The datetime variable is reused here to hold the director text for the right side of
            // the line.
            datetime = _director;
            sv = res.Council.PadRight(lineLen - datetime.Length) + datetime;
            sb.AppendLine(sv + nl);

            string svA = res.Address1;
            // Address2 is added only when it is present. City, state and postal code follow, with
            // two spaces before the postal code.
            if (!string.IsNullOrEmpty(res.Address2))
                svA += ", " + res.Address2;
            svA += ", " + res.City + ", " + res.State + "  " + res.PostalCode;

            datetime = res.Phone;
            sv = svA.PadRight(lineLen - datetime.Length) + datetime;
            sb.AppendLine(sv + nl);

        }

        /// <summary>
        /// Turns vm.RequirementDescriptions, whose keys look like "advancement:id", into a list
        /// sorted by key. If the dictionary is null, the result is an empty list.
        /// </summary>
        void GenerateNeededReqList(ReportVM vm)
        {
            var reportRequirementDescriptions = new List<ReportRequirementDescription>();
            if (vm.RequirementDescriptions == null)
            {
                vm.ReportRequirementDescriptions = reportRequirementDescriptions;
                return;
            }

            string lastReq = string.Empty;
            List<string> l1 = new List<string>();
            foreach (KeyValuePair<string, string> kvp in vm.RequirementDescriptions)
                l1.Add(kvp.Key);
            l1 = l1.OrderBy(k => k).ToList();
            foreach (string s2 in l1)
            {
                ReportRequirementDescription r1 = new ReportRequirementDescription();
                // Every key must contain a ':'; without one, req[1] is out of range.
                string[] req = s2.Split(':');
                r1.Advancement = req[0];
                r1.Id = req[1];
                r1.Description = vm.RequirementDescriptions[s2];
                // A repeated advancement name is blanked so it shows once per group. For example,
                // the keys "Swimming:1a" and "Swimming:2" give "Swimming" on the first row and an
                // empty name on the second.
                if (r1.Advancement == lastReq)
                {
                    r1.Advancement = string.Empty;
                }
                else
                    lastReq = r1.Advancement;

                reportRequirementDescriptions.Add(r1);
            }
            vm.ReportRequirementDescriptions = reportRequirementDescriptions;

        }

        async void OnCancelClicked(object sender, EventArgs e)
        {
            // Cancel goes back to the previous page.
            await Navigation.PopAsync();
        }

        async void OnListItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ScoutAdvancementJoin scoutAdvInfo = (ScoutAdvancementJoin)e.SelectedItem;
                // A selection with a null Id does not open the detail page.
                if (scoutAdvInfo.Id != null)
                    await Navigation.PushAsync(new ScoutAdvancementItem()
                    {
                        BindingContext = new ScoutAdvancementVM(scoutAdvInfo)
                    });
            }
        }

    }
    #endregion

}
