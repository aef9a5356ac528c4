/*
 * Builds and runs a session attendance sheet for one class. OnAppearing lays out four grids in
 * code: hG gets the session names and column labels, dG gets one row per enrolled scout, fG gets
 * one row per camp-offered requirement, and aG gets the Apply and Set LP buttons. It also appends
 * a fresh editable session column whenever every stored session is already applied. Switch toggles
 * write AttendanceScout and AttendanceRequirement records at once, keyed to a session header that
 * GetAttendanceHeader saves on first use, and ApplyOnClick then locks the newest session and marks
 * each attending scout's selected requirements complete through RollupHelper. Row position links
 * widgets to data: for dG row n, a fee or prerequisite label's ClassId and index n of
 * ScoutAdvancementRequirements refer to the same scout, so adding a scout appends to the lists and
 * dropping one renumbers rows and ClassIds. Handlers share the view model's IsBusy flag to drop
 * re-entrant events.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CampTrack.Models;
using CampTrack.Common;
using CampTrack.ViewModels;
using CampTrack.Helpers;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttendanceGrid : ContentPage
    {        
        /// <summary>
        /// One recognizer is shared by every fee, prerequisite and footer requirement label.
        /// OnAppearing replaces this instance with one wired to Tapper before any label is built,
        /// and Tapper tells the sources apart by the tapped label's text.
        /// </summary>
        private TapGestureRecognizer _tapgr = new TapGestureRecognizer();
        /// <summary>
        /// ClassId prefix for drop buttons, e.g. "D3" for row 3; WrappedDropScout uses it to tell
        /// these buttons from fee and prerequisite labels, whose ClassId is the bare row number.
        /// </summary>
        private const string dropPrefix = "D";

        public AttendanceGrid()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Builds the whole page once. Columns are assigned left to right while building: column 0
        /// for names, one per session, then optional fee and prerequisite columns, then the drop
        /// column. The resulting positions are stored on the view model for BuildRow,
        /// BuildFooterGrid and the handlers.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // A non-empty hG means the grids were built on an earlier appearance; rebuilding would
            // stack duplicate column and row definitions, so only the scout picker list is
            // reloaded.
            if (hG.Children.Count > 0)
            {
                // back nav from Chosen_Scout generates OnAppearing, need to refresh the Scout List in case
                // chosen scout was just created...
                var week = App.GetWeekKey();
                listView.ItemsSource = App.Database.GetScoutList(week, "Troops").Result;
                return;
            }

            // The view model must already be set as BindingContext before the page appears; its
            // Attendances, ScoutAdvancements and requirement lists drive every grid built below.
            var vm = (AttendanceGridVM)BindingContext;

            vm.ShowProgress = true;

            // Zero duration snaps the bar back to empty before the per-row progress updates.
            await xamlProgressBar.ProgressTo(0, 0, Easing.Linear);

            this._tapgr = new TapGestureRecognizer();
            _tapgr.Tapped += Tapper;
            // The All, Apply and Set LP buttons are kept on the view model so the handlers and
            // ApplyOnClick can reach, hide or remove them later; they are placed in the grids only
            // when an unapplied session column is built.
            var selectAllCheck = new Button { Text = "All", FontSize = 12, BorderColor = (Color)Application.Current.Resources["DarkBlue"], CornerRadius = 15, BorderWidth = 3, BackgroundColor = (Color)Application.Current.Resources["NavBarTextColor"], TextColor = (Color)Application.Current.Resources["DarkBlue"], VerticalOptions = LayoutOptions.End, HorizontalOptions = LayoutOptions.Start, Padding = 0 };
            vm.All = selectAllCheck;
            vm.All.Clicked += AllOnClick;

            var selectApply = new Button { Text = "Apply", FontSize = 12, BorderColor = (Color)Application.Current.Resources["DarkBlue"], CornerRadius = 15, BorderWidth = 3, BackgroundColor = (Color)Application.Current.Resources["NavBarTextColor"], TextColor = (Color)Application.Current.Resources["DarkBlue"], VerticalOptions = LayoutOptions.Start, Padding = 0, Margin = 0 };
            vm.Apply = selectApply;
            vm.Apply.Clicked += ApplyOnClick;
            // Without save permission the button is still placed but cannot be pressed.
            if (!vm.CanSave)
            {
                vm.Apply.IsEnabled = false;
            }

            // Set LP starts hidden; BuildFooterGrid and DayNameChanged show it only while the
            // session name begins with some requirement's lesson plan day.
            var setLP = new Button { Text = "Set LP", FontSize = 12, BorderColor = (Color)Application.Current.Resources["DarkBlue"], CornerRadius = 15, BorderWidth = 3, BackgroundColor = (Color)Application.Current.Resources["NavBarTextColor"], TextColor = (Color)Application.Current.Resources["DarkBlue"], VerticalOptions = LayoutOptions.Start, Padding = 0, Margin = 0, IsVisible = false };
            vm.SetLP = setLP;
            vm.SetLP.Clicked += SetLpOnClick;
            if (!vm.CanSave)
            {
                vm.SetLP.IsEnabled = false;
            }

            // hG gets its first 40-unit row here and a second one after the column labels; aG has
            // a single star-sized row.
            hG.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
            aG.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            // Apart from enroll command (toolbaritems), this is the first column you can see when scrolling right
            hG.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(170, GridUnitType.Absolute) });
            // Column 0 has the same 170-unit width in all four grids; the session and drop columns
            // below are also added to all four, with equal widths except the header's editable
            // session column.
            dG.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(170, GridUnitType.Absolute) });
            fG.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(170, GridUnitType.Absolute) });
            aG.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(170, GridUnitType.Absolute) });

            var addScoutButton = new Button { Text = "Add Scout", FontSize = 12, BorderColor = (Color)Application.Current.Resources["DarkBlue"], CornerRadius = 15, BorderWidth = 2, BackgroundColor = (Color)Application.Current.Resources["NavBarTextColor"], TextColor = (Color)Application.Current.Resources["DarkBlue"], HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Start, Padding = 0, Margin = 0 };
            {
                // Add Scout swaps the grid for the scout picker; without enroll permission it is
                // disabled, not hidden.
                addScoutButton.Clicked += AddScoutOnClick;
                hG.Children.Add(addScoutButton, 0, 0);
                if (!vm.CanEnroll) { addScoutButton.IsEnabled = false; }
            }

            // new Day column if todays date not in Attendances                         
            // watch out for unsaved brand new attendance with no attendees yet!!!
            if (vm.Attendances.All(a => a.Applied))
            {
                // All() is true on an empty list, so a class with no sessions always gets one
                // here, and Attendances is never empty after this block; BuildFooterGrid,
                // ApplyOnClick and GetAttendanceHeader all index its last element.
                var newAtt = new Attendance();
                newAtt.ProgramAreaClass = vm.ProgramAreaClass;
                var pac = App.Database.FetchProgramAreaClassAsync(newAtt.ProgramAreaClass).Result;
                // The very first session is named after the class's Time1Day; later ones use
                // today's abbreviated weekday from the "ddd" format under the current culture.
                if (vm.Attendances.Count == 0)
                {
                    newAtt.Name = pac.Time1Day;
                }
                else
                {
                    newAtt.Name = DateTime.Now.ToString("ddd");
                }                
                newAtt.Week = App.GetWeekKey();
                // Duplicate names within the week get a numeric suffix starting at 2. If "Mon" and
                // "Mon2" already exist for this class and week, the loop tries "Mon2" and then
                // settles on "Mon3". The check runs against the stored attendances for the week,
                // not against vm.Attendances.
                var baseName = newAtt.Name;
                int counter = 1;
                var thisWeeksAttendances = App.Database.GetAttendance(newAtt.ProgramAreaClass, newAtt.Week).Result;
                var exists = thisWeeksAttendances.Any(a => a.Name == newAtt.Name);
                while (exists)
                {                    
                    counter += 1;
                    newAtt.Name = baseName + counter.ToString();
                    exists = thisWeeksAttendances.Any(a => a.Name == newAtt.Name);
                }
                // The new session is not saved here; GetAttendanceHeader stores it when its Id is
                // null, on the first switch toggle.
                vm.Attendances.Add(newAtt);
            }

            // One column for each attendance; an attendance with applied = false starts in edit mode
            vm.TotalCols = 1;    
            // TotalCols is the next free column; it starts at 1 because column 0 holds names.
            foreach (var currAtt in vm.Attendances)
            {
                // The editable session column is 10 units wider in hG only, to fit the name Entry;
                // the other grids use 55 for every session.
                var colWidth = (currAtt.Applied == true) ? 55 : 65;
                hG.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(colWidth, GridUnitType.Absolute) });
                dG.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(55, GridUnitType.Absolute) });
                fG.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(55, GridUnitType.Absolute) });
                aG.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(55, GridUnitType.Absolute) });

                // Applied sessions show a fixed label; an unapplied one gets a name Entry plus the
                // All, Apply and Set LP buttons placed relative to its column.
                if (currAtt.Applied == true)
                {
                    var dayLabel = new Label { LineBreakMode = LineBreakMode.WordWrap, Text = currAtt.Name, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };
                    {
                        hG.Children.Add(dayLabel, vm.TotalCols, 0);
                    }                    
                }
                else
                {
                    // ThisSessionEntry is assigned per unapplied column, so it ends up as the
                    // Entry of the last unapplied session; DayNameChanged, SetLpOnClick,
                    // ApplyOnClick and GetAttendanceHeader all read the session name from it.
                    vm.ThisSessionEntry = new Entry { BindingContext = currAtt, Text = currAtt.Name, VerticalOptions = LayoutOptions.Fill, HorizontalOptions = LayoutOptions.Fill };
                    vm.ThisSessionEntry.TextChanged += DayNameChanged;
                    hG.Children.Add(vm.ThisSessionEntry, vm.TotalCols, 0);
                    aG.Children.Add(vm.Apply, vm.TotalCols, 0);
                    // Set LP goes one column to the right of Apply, in the next column of aG.
                    aG.Children.Add(vm.SetLP, vm.TotalCols + 1, 0);
                    hG.Children.Add(vm.All, vm.TotalCols, 1);
                }                
                vm.TotalCols += 1;                
            }

            vm.TotalAttCols = vm.TotalCols - 1;  // TotalCols changes after adding each day so we set this before adding the right-most columns

            // PostLabelCol is the first column after the sessions. fG never gets fee or
            // prerequisite column definitions, so in fG this index lands in the 90-unit column
            // added below.
            vm.PostLabelCol = vm.TotalCols;
            // Fee and prerequisite columns are added to hG and dG only. Worked example with 3
            // sessions, a fee and no prerequisites: TotalCols is 4 after the loop, TotalAttCols 3,
            // PostLabelCol 4 and FeeCol 4, then DropCol 5, and TotalCols ends at 6.
            if (vm.Advancement.HasFee)
            {                
                hG.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(55, GridUnitType.Absolute) });
                dG.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(55, GridUnitType.Absolute) });
                vm.FeeCol = vm.TotalCols;
                vm.TotalCols += 1;
                var col3Label = new Label { Text = "Fee\nPaid", LineBreakMode = LineBreakMode.WordWrap, VerticalTextAlignment = TextAlignment.Start, HorizontalTextAlignment = TextAlignment.Start };
                hG.Children.Add(col3Label, vm.FeeCol, 1);
            }
            if (vm.HasPreReqs)
            {
                hG.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(55, GridUnitType.Absolute) });
                dG.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(55, GridUnitType.Absolute) });
                vm.PreReqCol = vm.TotalCols;
                vm.TotalCols += 1;
                var col4Label = new Label { Text = "Pre\nReqs", LineBreakMode = LineBreakMode.WordWrap, VerticalTextAlignment = TextAlignment.Start, HorizontalTextAlignment = TextAlignment.Start };
                hG.Children.Add(col4Label, vm.PreReqCol, 1);
            }

            // The 90-unit drop column is added to all four grids, and DropCol equals TotalCols - 1
            // from here on, which BuildRow uses to place each drop button.
            hG.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90, GridUnitType.Absolute) });
            dG.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90, GridUnitType.Absolute) });
            fG.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90, GridUnitType.Absolute) });
            aG.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90, GridUnitType.Absolute) });
            vm.DropCol = vm.TotalCols;
            vm.TotalCols += 1;
            var dropLabel = new Label { Text = "\nDrop Scout", VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Start };            
            hG.Children.Add(dropLabel, vm.TotalCols - 1, 1);

            // The All button and the Fee, Pre Reqs and Drop Scout labels were already placed at hG
            // row 1 above; this definition gives that row its height.
            hG.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
            {
                // The braces here only scope the locals; they add the column 0 captions, each with
                // a one-unit black rule beneath.
                var layout1 = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0 };   
                var scoutCellLabel = new Label {LineBreakMode = LineBreakMode.WordWrap, Text = "\nAttendance", VerticalOptions = LayoutOptions.End, HorizontalOptions = LayoutOptions.Start};
                layout1.Children.Add(scoutCellLabel);
                var separator = new BoxView { HeightRequest = 1, Color = Color.Black, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.EndAndExpand };
                layout1.Children.Add(separator);
                hG.Children.Add(layout1, 0, 1); 


                var layout2 = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0 };
                var bottomScoutCell = new Label { LineBreakMode = LineBreakMode.WordWrap, Text = "Requirements\nCompleted", VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.Start };
                layout2.Children.Add(bottomScoutCell);
                separator = new BoxView { HeightRequest = 1, Color = Color.Black, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.EndAndExpand };
                layout2.Children.Add(separator);
                aG.Children.Add(layout2, 0, 0);
            }            

            // Create the Scout Advancement rows
            vm.TotalRows = 0;
            // Rows are built in ScoutAdvancements order, so row n and
            // ScoutAdvancementRequirements[n] both refer to scout n.
            foreach (var sa in vm.ScoutAdvancements)
            {
                // BuildRow increments TotalRows, so progress runs from 0 to just under 0.8; with 5
                // scouts it steps 0, 0.16, 0.32, 0.48, 0.64. The count is at least 1 inside the
                // loop, so there is no division by zero.
                var progress = ((double)vm.TotalRows / (double)vm.ScoutAdvancements.Count) * .80;
                await xamlProgressBar.ProgressTo(progress, 0, Easing.Linear);
                BuildRow(sa, vm);
            }
            
            // The footer needs TotalAttCols and PostLabelCol, and its lesson plan matching may
            // turn on the Set LP button created above.
            BuildFooterGrid(vm);

            vm.ShowProgress = false;
            vm.OnProgressChanged();
            await Task.Yield();  // apparently without awaiting something, there's no opportunity for ProgressTo to kick off?
        }
        /// <summary>
        /// Appends one scout row at index vm.TotalRows to dG and then advances TotalRows. It runs
        /// both during the initial build and when a scout is added from the picker, and
        /// ScoutAdvancementRequirements[vm.TotalRows] must already be sa's requirement list.
        /// </summary>
        public void BuildRow(ScoutAdvancementJoin sa, AttendanceGridVM vm)
        {                        
            dG.RowDefinitions.Add(new RowDefinition { Height = new GridLength(44, GridUnitType.Absolute) });
            // Scouts Column
            
            var scoutString = sa.ScoutName;
            // A trailing asterisk marks a completed advancement; WrappedFeeButton and
            // WrappedPreReqButton strip it and add it again.
            if (sa.IsComplete) { scoutString += "*"; }
                       
            var scoutLabel = new Label { Text = scoutString, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start };            
            dG.Children.Add(scoutLabel, 0, vm.TotalRows);
  
            // Attendance Data Cells
            for (int i = 1; i < vm.TotalAttCols + 1; i++)
            {
                // Column i shows session i - 1, and AttendanceScouts[i - 1] holds that session's
                // scout records.
                var attendId = vm.Attendances[i - 1].Id;
                if (vm.Attendances[i - 1].Applied == false)
                {
                    AttendanceScout existingRec = null;
                    // The Count guard covers a new session whose list is created only by the first
                    // toggle-on in WrappedToggleScout.
                    if (vm.AttendanceScouts.Count > 0 && vm.AttendanceScouts.Count > i-1)
                    {
                        existingRec = vm.AttendanceScouts[i - 1].FirstOrDefault(item => item.Attendance == attendId && item.Scout == sa.Scout);
                    }
                    Switch attSwitch = null;
                    // The switch's binding context records its state: an AttendanceScout when on,
                    // the scout's ScoutAdvancementJoin when off. WrappedToggleScout chooses
                    // between delete and insert by this type and swaps the context after each
                    // toggle.
                    if (existingRec != null)
                    {
                        attSwitch = new Switch { OnColor = Color.Green, IsToggled = true, BindingContext = existingRec, VerticalOptions = LayoutOptions.Center };
                    }
                    else
                    {
                        attSwitch = new Switch { OnColor = Color.Green, IsToggled = false, BindingContext = sa, VerticalOptions = LayoutOptions.Center };
                    }                    
                    // Without save permission the switch still shows attendance but cannot be
                    // changed.
                    if (!vm.CanSave) { attSwitch.IsEnabled = false; }
                    attSwitch.Toggled += OnToggleScout;
                    dG.Children.Add(attSwitch, i, vm.TotalRows);
                }
                else if (vm.AttendanceScouts.Count > 0 && vm.AttendanceScouts.Count > i - 1 && vm.AttendanceScouts[i-1].Any(item => item.Attendance == attendId && item.Scout == sa.Scout))
                {
                    // Applied sessions are read-only: a check image for attendees, nothing for the
                    // others.
                    var check = new Image { Source = "check.png", VerticalOptions = LayoutOptions.Center };
                    dG.Children.Add(check, i, vm.TotalRows);
                }                               
            }

            // Fee Column 
            if (vm.FeeCol != -1)
            {
                // The fee cell is a tappable label whose text is both the display and the state
                // that Tapper and WrappedFeeButton switch on: "$" paid, "◯" unpaid. ClassId holds
                // the row index for the requirement lookup.
                var feeLabel = new Label { Text = "◯" };
                feeLabel.BackgroundColor = Color.Transparent;
                feeLabel.ClassId = vm.TotalRows.ToString();
                feeLabel.BindingContext = sa;
                feeLabel.HorizontalTextAlignment = TextAlignment.Center;
                feeLabel.VerticalTextAlignment = TextAlignment.Center;
                feeLabel.FontSize = 18;
                if (sa.IsPaid)
                {
                    feeLabel.Text = "$";
                    feeLabel.FontSize = 20;
                }
                if (vm.CanSave)
                {
                    // The label responds to taps only with save permission.
                    feeLabel.GestureRecognizers.Add(this._tapgr);
                }
                dG.Children.Add(feeLabel, vm.FeeCol, vm.TotalRows);
            }

            // PreReq column
            if (vm.PreReqCol != -1) {

                // PreReqs: checked box means complete, unchecked box means incomplete
                bool scoutAdvCompleted = false;
                // scoutAdvCompleted is set true when any requirement not offered at camp is still
                // incomplete for this scout, and then the empty box is shown. If all such
                // requirements are complete, or there are none, the checked box stays. Index t
                // pairs requirement t with entry t of the scout's list.
                for (int t = 0; t < vm.AdvancementRequirements.Count; t++)
                {
                    if (!vm.AdvancementRequirements[t].IsOfferedAtCamp)
                    {
                        // vm.TotalRows indexes this scout's requirement list, so that list must
                        // already be appended for the row being built.
                        var sar = vm.ScoutAdvancementRequirements[vm.TotalRows][t];
                        if (!sar.IsComplete) { scoutAdvCompleted = true; }
                    }
                }

                // ClassId carries the row so Tapper and WrappedPreReqButton can reach this scout's
                // entry in ScoutAdvancementRequirements.
                var preReqLabel = new Label { Text = "☑" };
                preReqLabel.BackgroundColor = Color.Transparent;
                preReqLabel.ClassId = vm.TotalRows.ToString();
                preReqLabel.BindingContext = sa;
                preReqLabel.HorizontalTextAlignment = TextAlignment.Center;
                preReqLabel.VerticalTextAlignment = TextAlignment.Center;

                if (scoutAdvCompleted) {
                    preReqLabel.Text = "☐";
                    preReqLabel.FontSize = 24; 
                } else {
                    preReqLabel.FontSize = 16;
                }
                if (vm.CanSave)
                {
                    preReqLabel.GestureRecognizers.Add(this._tapgr);
                }                                                                     
                dG.Children.Add(preReqLabel, vm.PreReqCol, vm.TotalRows);
            }            

            // Drop Scout Column
            var nameString = sa.ScoutName;
            // Only the text before the first space is shown: "First Last" in row 3 gives a button
            // "First" with ClassId "D3".
            var spaceIndex = nameString.IndexOf(" ");  // show just the first name on the button
            if (spaceIndex != -1)
            {
                nameString = sa.ScoutName.Substring(0, spaceIndex);
            }
            var dropButton = new Button { Text = nameString, FontSize = 10, BorderColor = (Color)Application.Current.Resources["DarkBlue"], CornerRadius = 15, BorderWidth = 3, BackgroundColor = (Color)Application.Current.Resources["NavBarTextColor"], TextColor = (Color)Application.Current.Resources["DarkBlue"], VerticalOptions = LayoutOptions.Center, BindingContext = sa, ClassId = dropPrefix + vm.TotalRows.ToString(), Margin = new Thickness(0, 1, 0, 1) };
            {                
                dropButton.Clicked += DropScoutOnClick;
                if (!vm.CanEnroll) { dropButton.IsEnabled = false; }
                // TotalCols - 1 equals DropCol once OnAppearing has finished.
                dG.Children.Add(dropButton, vm.TotalCols - 1, vm.TotalRows);
            }
            
            // Incremented last, so every cell above used the same row index.
            vm.TotalRows += 1;
        }
        /// <summary>
        /// Adds one fG row for each requirement that is offered at camp and has NumberNeeded of 0,
        /// skipping all others. Each row gets a label in column 0, a switch or check per session,
        /// and the requirement name again at PostLabelCol; FooterRows counts the rows added.
        /// </summary>
        private void BuildFooterGrid(AttendanceGridVM vm)
        {                        
            vm.FooterRows = 0;
            var tAtt = vm.Attendances[vm.Attendances.Count - 1].Name;   // requirements get defaulted to this current attendance

            // Attendances has at least one element here, since OnAppearing adds a session when
            // none exists.
            foreach (var ar in vm.AdvancementRequirements)
            {
                var grayLine = string.Empty;
                if (ar.NumberNeeded == 0 && ar.IsOfferedAtCamp) {                    

                    fG.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
                    var reqLabel = new Label { LineBreakMode = LineBreakMode.WordWrap, Text = ar.Name + ": " + ar.Title, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start, };
                    // CheckHourly picks which lesson plan day applies. A null one leaves the label
                    // without an LP tag and its switches with an empty ClassId, so Set LP and
                    // DayNameChanged ignore them.
                    var thisReqLP = vm.CheckHourly ? ar.LessonPlanHourDay : ar.LessonPlanBlockDay;                                                                                        
                    if (thisReqLP != null)
                    {
                        // The "LP:" prefix tags both the label and its switches; DayNameChanged
                        // and SetLpOnClick find them by it and strip the first three characters to
                        // recover the day.
                        grayLine = "LP:" + thisReqLP;
                        reqLabel.ClassId = grayLine;
                        // Case-insensitive prefix match: lesson plan day "tue" matches session
                        // "Tue2".
                        if (tAtt.ToUpper().StartsWith(thisReqLP.ToUpper()))
                        {
                            vm.SetLP.IsVisible = true;
                            reqLabel.TextDecorations = TextDecorations.Underline;
                        }
                    }            
                    // Every requirement label gets the tap handler regardless of save permission,
                    // since tapping it only shows the description.
                    reqLabel.GestureRecognizers.Add(this._tapgr);
                    fG.Children.Add(reqLabel, 0, vm.FooterRows);

                    for (int i = 1; i < vm.TotalAttCols + 1; i++)
                    {
                        var attId = vm.Attendances[i - 1].Id;
                        if (vm.Attendances[i - 1].Applied == false)
                        {
                            AttendanceRequirement existingRec = null;
                            // Same column mapping and guard as BuildRow: AttendanceRequirements[i
                            // - 1] belongs to session i - 1 and may not exist yet for a new
                            // session.
                            if (vm.AttendanceRequirements.Count > 0 && vm.AttendanceRequirements.Count > i - 1)
                            {
                                existingRec = vm.AttendanceRequirements[i - 1].FirstOrDefault(item => item.Attendance == attId && item.Requirement == ar.Id);
                            }
                            Switch attSwitch = null;
                            // Bound to the AttendanceRequirement when on and to the
                            // AdvancementRequirement when off; WrappedToggleRequirement switches
                            // on this type.
                            if (existingRec != null)
                            {
                                attSwitch = new Switch { OnColor = Color.Green, IsToggled = true, BindingContext = existingRec, VerticalOptions = LayoutOptions.Start, ClassId = grayLine };
                            }
                            else
                            {
                                attSwitch = new Switch { OnColor = Color.Green, IsToggled = false, BindingContext = ar, VerticalOptions = LayoutOptions.Start, ClassId = grayLine };
                            }
                            if (!vm.CanSave) { attSwitch.IsEnabled = false; }
                            attSwitch.Toggled += OnToggleRequirement;
                            fG.Children.Add(attSwitch, i, vm.FooterRows);
                        }
                        else if (vm.AttendanceRequirements.Count > 0 && vm.AttendanceRequirements.Count > i - 1 && vm.AttendanceRequirements[i-1].Any(item => item.Attendance == attId && item.Requirement == ar.Id))
                        {
                            var check = new Image { Source = "check.png", VerticalOptions = LayoutOptions.Center };
                            fG.Children.Add(check, i, vm.FooterRows);
                        }                        
                    }

                    // Repeats the requirement name at PostLabelCol, to the right of the session
                    // columns.
                    var footerLabel = new Label { LineBreakMode = LineBreakMode.WordWrap, Text = ar.Name, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };
                    fG.Children.Add(footerLabel, vm.PostLabelCol, vm.FooterRows);
                    
                    vm.FooterRows += 1;
                }
            }
        }
        
        /// <summary>
        /// Runs on every text change in the session Entry. It hides Set LP, clears every LP
        /// underline in fG, then underlines the labels whose lesson plan day prefixes the new name
        /// and shows Set LP if any matched.
        /// </summary>
        public void DayNameChanged(object sender, EventArgs e)
        {            
            // underline the lesson plan requirements matching the session name
            var vm = (AttendanceGridVM)BindingContext;            
            
            vm.SetLP.IsVisible = false;

            var t1 = typeof(Label);
            vm.SetLP.IsVisible = false;
            foreach (var c in fG.Children)
            {
                // Only labels count here; the switches carry the same LP ClassId but are handled
                // by SetLpOnClick.
                if (c.GetType() == t1 && c.ClassId != null && c.ClassId.StartsWith("LP:"))
                {
                    var requirementLabel = (Label)c;
                    requirementLabel.TextDecorations = TextDecorations.None;
                    if (vm.ThisSessionEntry.Text.ToUpper().StartsWith(c.ClassId.Substring(3).ToUpper()))
                    {
                        vm.SetLP.IsVisible = true;
                        requirementLabel.TextDecorations = TextDecorations.Underline;
                    }
                }
            }
        }        
        /// <summary>
        /// Single tap handler for fee, prerequisite and footer requirement labels, dispatching on
        /// the label's text. The early returns inside try still run finally, which clears IsBusy.
        /// </summary>
        private async void Tapper(object sender, EventArgs e)
        {
            var tvm = (AttendanceGridVM)BindingContext;
            if (tvm.IsBusy) { return; }
            tvm.IsBusy = true;
            try
            {
                var vb = (BindableObject)sender;                
                var tLabel = (Label)vb;
                var reqNo = tLabel.Text;
                if (reqNo == "$" || reqNo == "◯")
                {
                    // the package of changes to be written out to the db at the next save are pointed to by the context                    
                    var td = (ScoutAdvancement)vb.BindingContext;          
                    if (reqNo == "$")
                    {
                        // Unsetting a fee whose last update Utilities.MinutesSinceLastUpdate puts
                        // at no more than 1 minute goes straight through; an older one needs
                        // CanUnSave and a confirmation.
                        if (Utilities.MinutesSinceLastUpdate(td.LastUpdateTime) > 1)
                        {                            
                            if (!tvm.CanUnSave) { await DisplayAlert("You do not have permission to UnSet", "", "OK"); return; }
                            var confirm = await DisplayAlert("Are you sure?", "Fee will be flagged unpaid", "Yes", "Cancel");
                            if (!confirm) { return; }
                        }
                    }
                    WrappedFeeButton(sender, e);
                }
                else if (reqNo == "☐")
                {
                    // Setting unmet prerequisites needs no permission check or confirmation.
                    WrappedPreReqButton(sender, e);
                } else if (reqNo == "☑")
                {
                    // For the checked box, the loop keeps the record of the last requirement not
                    // offered at camp in this scout's row, and that record's update time alone
                    // decides whether confirmation is asked.
                    int tRow = int.Parse(tLabel.ClassId);                    
                    ScoutAdvancementRequirement existingSar = null;
                    for (int i = 0; i < tvm.AdvancementRequirements.Count; i++)  // find the last prerequisite
                    {
                        if (!tvm.AdvancementRequirements[i].IsOfferedAtCamp)
                        {
                            existingSar = tvm.ScoutAdvancementRequirements[tRow][i];
                        }
                    }
                    if (existingSar != null)
                    {
                        if (Utilities.MinutesSinceLastUpdate(existingSar.LastUpdateTime) > 1)
                        {
                            if (!tvm.CanUnSave) { await DisplayAlert("You do not have permission to UnSet.", "", "OK"); return; }
                            var confirm = await DisplayAlert("Are you sure?", "All prerequisites will be flagged incomplete.", "Yes", "Cancel");
                            if (!confirm) { return; }
                        }
                    }
                    WrappedPreReqButton(sender, e);
                }
                else
                {                                                                    
                    // Shows the full requirement from the click in the left-hand column of the footer grid
                    if (reqNo.Contains(":"))
                    {
                        // Footer labels read "Name: Title"; the part before the first colon is the
                        // requirement Name used for the lookup.
                        reqNo = reqNo.Split(':')[0];
                    }
                    var ar = tvm.AdvancementRequirements.FirstOrDefault(a => a.Name == reqNo);
                    if (ar != null)
                    {
                        // The alert is queued on the main thread and not awaited, so IsBusy is
                        // cleared while it may still be open.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            DisplayAlert(reqNo, ar.Description, "OK");
                        });
                    }           
                }
            }                
            catch (Exception ex)
            {
                // Any failure is logged and shown with the full exception text.
                App.LogMsg(ex.ToString());
                Utilities.DisplayOk(ex.ToString(), "");
            }
            finally
            {
                tvm.IsBusy = false;
            }
        }
        /// <summary>
        /// Flips the fee flag shown by the tapped label, saves the advancement record and refreshes
        /// the completion asterisk for that row.
        /// </summary>
        public void WrappedFeeButton(object sender, EventArgs e)
        {
            var vm = (AttendanceGridVM)BindingContext;
            var vb = (BindableObject)sender;
            var tLabel = (Label)vb;
            var td = (ScoutAdvancement)vb.BindingContext;
            
            if (tLabel.Text == "$")
            {
                td.IsPaid = false;  // flag for later writing out to db
                tLabel.Text = "◯";
                tLabel.FontSize = 18;
            }
            else
            {
                td.IsPaid = true;
                tLabel.Text = "$";
                tLabel.FontSize = 20;
            }
            td.LastUpdateTime = DateTime.Now;
            td.LastUpdateUser = (string)Application.Current.Properties["STAFF"];
            // On UWP the server update time is also stamped with the local time.
            if (Device.RuntimePlatform == "UWP") { td.ServerUpdateTime = td.LastUpdateTime; }
            // The save uses the result of Disinherit rather than the join object itself, and is
            // not awaited.
            var sa = ((ScoutAdvancementJoin)td).Disinherit();
            App.Database.SaveAsync(sa);  // have to save Id, has to be the real record

            // ClassId is the row index, kept in step by WrappedDropScout, so it selects this
            // scout's requirement list.
            int tRow = int.Parse(tLabel.ClassId);
            // PlumbersRollup over the row's requirement records decides the completion flag; the
            // asterisk is trimmed first so it never doubles.
            bool scoutAdvCompleted = RollupHelper.PlumbersRollup(vm.ScoutAdvancementRequirements[tRow]);

            // update Complete label in left hand column
            var tLabelLeft = (Label)GetNameLabel(tRow);
            tLabelLeft.Text = tLabelLeft.Text.TrimEnd('*');
            td.IsComplete = false;
            if (scoutAdvCompleted)
            {
                tLabelLeft.Text += "*";
                td.IsComplete = true;                
            }
        }
        /// <summary>
        /// Sets every requirement not offered at camp in the tapped row to the new box state:
        /// checked means complete, empty means incomplete. Each record is stamped and saved, then
        /// the row's completion asterisk is recomputed as in WrappedFeeButton.
        /// </summary>
        public void WrappedPreReqButton(object sender, EventArgs e)
        {
            var vm = (AttendanceGridVM)BindingContext;
            var tvb = (BindableObject)sender;                    
            var tLabel = (Label)tvb;            
            var td = (ScoutAdvancement)tvb.BindingContext;
            int tRow = int.Parse(tLabel.ClassId);
            bool currStatus;

            // currStatus holds the state after the tap, not before it.
            if (tLabel.Text == "☑")
            {                
                currStatus = false;
                tLabel.Text = "☐";
                tLabel.FontSize = 24;                
            }
            else
            {                
                currStatus = true;
                tLabel.Text = "☑";
                tLabel.FontSize = 16;                
            }

            for (int t = 0; t < vm.AdvancementRequirements.Count; t++)  // only write out for reqs NOT offered at camp
            {
                if (!vm.AdvancementRequirements[t].IsOfferedAtCamp)
                {
                    var sar = vm.ScoutAdvancementRequirements[tRow][t];
                    sar.IsComplete = currStatus;
                    sar.LastUpdateTime = DateTime.Now;
                    sar.LastUpdateUser = (string)Application.Current.Properties["STAFF"];
                    if (Device.RuntimePlatform == "UWP") { sar.ServerUpdateTime = sar.LastUpdateTime; }
                    App.Database.SaveAsync(sar);
                }
            }

            var scoutAdvCompleted = RollupHelper.PlumbersRollup(vm.ScoutAdvancementRequirements[tRow]);            

            // update Complete label in left hand column
            var tLabelLeft = (Label)GetNameLabel(tRow);            
            tLabelLeft.Text = tLabelLeft.Text.TrimEnd('*');
            td.IsComplete = false;
            if (scoutAdvCompleted)
            {
                tLabelLeft.Text += "*";
                td.IsComplete = true;
            }
        }
        /// <summary>
        /// Scans dG for the column 0 element in the given row, which BuildRow fills with the name
        /// label. It returns null when no child is there, and callers cast and use the result
        /// directly.
        /// </summary>
        public View GetNameLabel(int row)
        {
            foreach (View v in dG.Children)
            {
                if (Grid.GetColumn(v) == 0 && Grid.GetRow(v) == row)
                {
                    return v;
                }
            }
            return null;
        }
        /// <summary>
        /// Turns on every dG switch still bound to something other than an AttendanceScout, which
        /// is every scout not yet marked present. Each change raises the switch's Toggled event and
        /// runs OnToggleScout; with a true value that handler has no await before its work, so it
        /// finishes and clears IsBusy before the next switch is set.
        /// </summary>
        public async void AllOnClick(object sender, EventArgs e)
        {
            // toggle every switch in scoutdata 
            {
                foreach (var c in dG.Children)
                {
                    var t = typeof(Switch);
                    if (c.GetType() == t)
                    {
                        var cSwitch = (Switch)c;
                        if (cSwitch.BindingContext.GetType() != typeof(AttendanceScout))
                        {
                            cSwitch.IsToggled = true;
                        }   
                    }
                }
            }
            // doesn't matter what's in the binding context, just don't want to write out these 
            // records one at a time using the toggles; instead, heading to the Apply button
            // click where everything gets written out at once.            
            var vm = (ViewModels.AttendanceGridVM)BindingContext;
            // LastAllClick lets OnToggleScout skip its confirmation for switches turned off within
            // a minute after this click.
            vm.LastAllClick = DateTime.Now;

            await Task.Yield();
        }
        /// <summary>
        /// Turns on each fG switch whose LP tag prefixes the current session name,
        /// case-insensitively, which runs OnToggleRequirement for each, then hides the button
        /// again.
        /// </summary>
        public async void SetLpOnClick(object sender, EventArgs e)
        {
            var tvm = (AttendanceGridVM)((BindableObject)sender).BindingContext;
            var t = typeof(Switch);
            {
                foreach (var c in fG.Children)
                {                    
                    if (c.GetType() == t && c.ClassId != null && c.ClassId.StartsWith("LP:") && tvm.ThisSessionEntry.Text.ToUpper().StartsWith(c.ClassId.Substring(3).ToUpper()))
                    {
                        var cSwitch = (Switch)c;
                        cSwitch.IsToggled = true;                        
                    }
                }
            }
            tvm.SetLP.IsVisible = false;

            await Task.Yield();
        }
        /// <summary>
        /// Locks the newest session. It checks for a name, at least one requirement and one scout
        /// in the last column, and a name unique within the week. It then marks the session
        /// applied, disables its controls and marks each attending scout's selected requirements
        /// complete.
        /// </summary>
        public async void ApplyOnClick(object sender, EventArgs e)
        {
            var vb = (BindableObject)sender;
            var vm = (AttendanceGridVM)vb.BindingContext;
            // The newest session is the last in Attendances and the only one these checks concern.
            var thisAttendance = vm.Attendances[vm.Attendances.Count - 1];

            if (string.IsNullOrEmpty(vm.ThisSessionEntry.Text))
            {
                await DisplayAlert("The session Name is required", "", "OK");
                return;
            }
            // AttendanceRequirements gains one list per session once a requirement is toggled on
            // for it, and TotalAttCols is the session count; with 3 sessions the check needs 3
            // lists and a non-empty third one. TotalAttCols is at least 1, so an empty list fails
            // the first test and the index is never evaluated.
            if (vm.AttendanceRequirements.Count != vm.TotalAttCols || vm.AttendanceRequirements[vm.AttendanceRequirements.Count-1].Count == 0)
            {
                await DisplayAlert("At least one requirement must be marked as completed", "", "OK");
                return;
            }
            if (vm.AttendanceScouts.Count != vm.TotalAttCols || vm.AttendanceScouts[vm.AttendanceScouts.Count - 1].Count == 0)
            {
                await DisplayAlert("At least one scout must be marked as attending", "", "OK");
                return;
            }

            thisAttendance.Name = vm.ThisSessionEntry.Text;
            var thisWeeksAttendances = App.Database.GetAttendance(thisAttendance.ProgramAreaClass, thisAttendance.Week).Result; 
            // The stored session with the same Id is excluded so the session is not compared with
            // itself.
            var exists = thisWeeksAttendances.Any(a => a.Name == thisAttendance.Name && a.Id != thisAttendance.Id);                        
            if (exists)
            {
                await DisplayAlert("The session Name is must be unique", "", "OK");
                return;
            }
            var confirm = await DisplayAlert("Are you sure?", "Attendance and requirements will be locked, and scout advancements will be flagged complete.", "Yes", "Cancel");
            if (!confirm) { return; }
            
            // it's only a bypass; can't save to the DB until this has a nonblank name and reqs
            thisAttendance.Applied = true;
            App.Database.SaveAsync(thisAttendance);  // write out for candidates not in Att, they need something to tie to          
            // The session-specific buttons are removed rather than disabled, and every switch in
            // dG and fG is disabled, leaving the column read-only until the page is rebuilt with
            // check images.
            aG.Children.Remove(vm.Apply);
            aG.Children.Remove(vm.SetLP);
            hG.Children.Remove(vm.All);
            // hG.Children[1] is the second element added to hG, right after the Add Scout button.
            hG.Children[1].IsEnabled = false;          

            foreach (var c in dG.Children)
            {
                var t = typeof(Switch);
                if (c.GetType() == t)
                {
                    c.IsEnabled = false;
                }
            }
            foreach (var c in fG.Children)
            {
                var t = typeof(Switch);
                if (c.GetType() == t)
                {
                    c.IsEnabled = false;
                }
            }
            vm.ThisSessionEntry.IsEnabled = false;
            vm.OnViewChanged();

            // roll SA attendance up into class grid
            var rolls = new List<RollupHelper.Roll>();            
            // One Roll per AdvancementRequirement in the same order, so roll r pairs with entry r
            // of each scout's requirement list.
            foreach (var ar in vm.AdvancementRequirements)
            {
                var r = new RollupHelper.Roll();
                r.ReqNum = ar.Name;
                r.NumNeeded = ar.NumberNeeded;
                rolls.Add(r);
            }            

            foreach (var attScout in vm.AttendanceScouts[vm.Attendances.Count - 1])   // one SA for each switch on                
            {
                // ix is the scout's row in ScoutAdvancements and indexes
                // ScoutAdvancementRequirements; the rolls are repointed to that row before the
                // scout's requirements are processed.
                var ix = vm.ScoutAdvancements.IndexOf(vm.ScoutAdvancements.Where(a => a.Scout == attScout.Scout).FirstOrDefault());
                for (int r = 0; r < rolls.Count; r++){ rolls[r].Sar = vm.ScoutAdvancementRequirements[ix][r]; }                
                
                foreach (var attReq in vm.AttendanceRequirements[vm.Attendances.Count - 1])
                {
                    // jx is the requirement's position in AdvancementRequirements, which is also
                    // the index of its Roll.
                    var jx = vm.AdvancementRequirements.IndexOf(vm.AdvancementRequirements.Where(a => a.Id == attReq.Requirement).FirstOrDefault());                    
                    var sar = rolls[jx].Sar;
                    sar.IsComplete = true;
                    sar.LastUpdateTime = DateTime.Now;
                    sar.LastUpdateUser = (string)Application.Current.Properties["STAFF"];
                    if (Device.RuntimePlatform == "UWP") { sar.ServerUpdateTime = sar.LastUpdateTime; }
                    App.Database.SaveAsync(sar);
                    // A false result stops the loop with an alert; the session has already been
                    // saved as applied, and completions saved before it stay saved.
                    if (!RollupHelper.RollupPhase2(rolls, jx, null, vm.Advancement))  // SAR arrays sent back to vm as output
                    {
                        await DisplayAlert("Error in requirement rollup - review class advancement", "", "OK");
                        return;
                    }
                }
            }

            var answer = await DisplayAlert("Selected requirements marked complete for scouts in attendance", "Do you want to view the class advancement grid?", "Yes", "No");
            if (!answer) { return; }

            // The class grid is opened with a new ProgramAreaClassJoin carrying the class and
            // advancement keys and names.
            var pacj = new ProgramAreaClassJoin();
            pacj.Advancement = vm.AdvancementKey;
            pacj.AdvancementName = vm.AdvancementName;
            pacj.Id = vm.ProgramAreaClass;
            pacj.Name = vm.Name;            
            await Navigation.PushAsync(new ClassGrid { BindingContext = new ClassGridVM(pacj) });
            // Removing this page after the push means Back from the class grid skips the now
            // locked sheet.
            Navigation.RemovePage(this);
        }
        /// <summary>
        /// Guards with IsBusy and asks before a requirement is turned off. On cancel it turns the
        /// switch back on; that raises Toggled again, but IsBusy is still set, so the nested call
        /// returns at once and nothing is written.
        /// </summary>
        public async void OnToggleRequirement(object sender, ToggledEventArgs e)
        {
            AttendanceGridVM tvm = (AttendanceGridVM)BindingContext;
            if (tvm.IsBusy) { return; }
            tvm.IsBusy = true;
            try
            {
                var tvb = (BindableObject)sender;
                var toggledSwitch = (Switch)tvb;
                if (e.Value == false)
                {
                    var confirm = await DisplayAlert("Are you sure?", "This requirement will be removed from the list of items completed in this session.", "Yes", "Cancel");
                    if (!confirm) { toggledSwitch.IsToggled = true; return; }
                }
                WrappedToggleRequirement(sender, e);
                                
            }
            catch (Exception ex)
            {
                App.LogMsg(ex.ToString());
                Utilities.DisplayOk(ex.ToString(), "");
            }
            finally
            {
                tvm.IsBusy = false;
            }
        }
        /// <summary>
        /// Writes the change for one requirement switch in the current session, choosing delete or
        /// insert by the switch's binding context type, and keeps AttendanceRequirements in step
        /// with the database.
        /// </summary>
        public void WrappedToggleRequirement(object sender, ToggledEventArgs e)
        {
            var vm = (AttendanceGridVM)BindingContext;
            var tvb = (BindableObject)sender;
            var toggledSwitch = (Switch)tvb;

            var thisAttendance = GetAttendanceHeader(vm);  // store the attendance and get the PK back
            // The header is saved again with update stamps after GetAttendanceHeader's own save.
            thisAttendance.LastUpdateTime = DateTime.Now;
            thisAttendance.LastUpdateUser = (string)Application.Current.Properties["STAFF"];
            if (Device.RuntimePlatform == "UWP") { thisAttendance.ServerUpdateTime = thisAttendance.LastUpdateTime; }
            App.Database.SaveAsync(thisAttendance);

            // columnIndex is the session's position in Attendances, matching its index in
            // AttendanceRequirements.
            int columnIndex = vm.Attendances.IndexOf(vm.Attendances.Where(p => p.Id == thisAttendance.Id).FirstOrDefault());

            if (tvb.BindingContext.GetType() == typeof(AttendanceRequirement))  // latest version has the requirement here
            {
                var attRec = (AttendanceRequirement)tvb.BindingContext;
                App.Database.DeleteAsync(attRec);
                vm.AttendanceRequirements[columnIndex].Remove(attRec);
                // A lightweight requirement with only Id and Title is enough for the next toggle-on
                // to rebuild a record.
                var adv = new AdvancementRequirement {Id = attRec.Requirement, Title = attRec.Name };  // coming in the other way thru AdvancementRequirement                
                tvb.BindingContext = adv;
            }
            else
            {
                var adv = (AdvancementRequirement)tvb.BindingContext;
                // The record links the session Id to the requirement, and the switch rebinds to it
                // so the next toggle takes the delete branch.
                var attRec = new AttendanceRequirement { Attendance = thisAttendance.Id, Requirement = adv.Id, Name = adv.Title };
                App.Database.SaveAsync(attRec);
                tvb.BindingContext = attRec;
                // Lists are appended in session order. With two older sessions at index 0 and 1,
                // the first requirement turned on for the new session finds Count 2 equal to
                // columnIndex 2 and adds its list.
                if (columnIndex == vm.AttendanceRequirements.Count)  // first entry for a new attendance column
                {
                    vm.AttendanceRequirements.Add(new List<AttendanceRequirement>());
                }
                vm.AttendanceRequirements[columnIndex].Add(attRec);
            }            
        }
        /// <summary>
        /// Returns the newest session after saving it. An Id of null means it was never stored, so
        /// name, week, creator and class are filled in first; otherwise only the name is refreshed
        /// from the Entry.
        /// </summary>
        private Attendance GetAttendanceHeader(AttendanceGridVM vm)
        {
            var thisAttendance = vm.Attendances[vm.Attendances.Count - 1];
            if (thisAttendance.Id == null)
            {
                thisAttendance.Name = vm.ThisSessionEntry.Text;
                thisAttendance.Week = (string)Application.Current.Properties["WEEKKEY"];
                thisAttendance.CreatedTime = DateTime.Now;
                thisAttendance.CreatedUser = (string)Application.Current.Properties["STAFF"];
                thisAttendance.ProgramAreaClass = vm.ProgramAreaClass;
                App.Database.SaveAsync(thisAttendance);  // this will become the parent record for requirements                
            }
            else
            {
                // change name if it's been updated
                thisAttendance.Name = vm.ThisSessionEntry.Text;
                App.Database.SaveAsync(thisAttendance);
            }
            return thisAttendance;
        }
        /// <summary>
        /// Works like OnToggleRequirement, but the confirmation for turning a scout off is skipped
        /// within a minute of the last All click.
        /// </summary>
        public async void OnToggleScout(object sender, ToggledEventArgs e)
        {
            AttendanceGridVM tvm = (AttendanceGridVM)BindingContext;
            if (tvm.IsBusy) { return; }
            tvm.IsBusy = true;
            try {

                AttendanceGridVM vm = (AttendanceGridVM)BindingContext;
                var tvb = (BindableObject)sender;
                var toggledSwitch = (Switch)tvb;

                // Are you sure? Candidate will be removed from attendance.
                if (e.Value == false && Utilities.MinutesSinceLastUpdate(vm.LastAllClick) > 1)
                {
                    var confirm = await DisplayAlert("Are you sure?", "This scout will be marked not present for this session.", "Yes", "Cancel");
                    if (!confirm) { toggledSwitch.IsToggled = true; return; }
                }
                WrappedToggleScout(sender, e);
      
            }
            catch (Exception ex)
            {
                App.LogMsg(ex.ToString());
                Utilities.DisplayOk(ex.ToString(), "");
            }
            finally
            {
                tvm.IsBusy = false;
            }
        }
        /// <summary>
        /// Mirror of WrappedToggleRequirement for scout switches. It either removes the
        /// AttendanceScout and rebinds to a ScoutAdvancement holding only the Scout key, or inserts
        /// a new AttendanceScout and appends a list to AttendanceScouts for a new session.
        /// </summary>
        public void WrappedToggleScout(object sender, ToggledEventArgs e)
        {
            var vm = (AttendanceGridVM)BindingContext;
            var tvb = (BindableObject)sender;                        
            var toggledSwitch = (Switch)tvb;
            var thisAttendance = GetAttendanceHeader(vm);  // store the attendance and get the PK back

            thisAttendance.LastUpdateTime = DateTime.Now;
            thisAttendance.LastUpdateUser = (string)Application.Current.Properties["STAFF"];
            if (Device.RuntimePlatform == "UWP") { thisAttendance.ServerUpdateTime = thisAttendance.LastUpdateTime; }
            App.Database.SaveAsync(thisAttendance);

            int columnIndex = vm.Attendances.IndexOf(vm.Attendances.Where(p => p.Id == thisAttendance.Id).FirstOrDefault());

            if (tvb.BindingContext.GetType() == typeof(AttendanceScout))  // latest version has the attendance record here
            {
                var attRec = (AttendanceScout)tvb.BindingContext;
                App.Database.DeleteAsync(attRec);
                vm.AttendanceScouts[columnIndex].Remove(attRec);
                var adv = new ScoutAdvancement { Scout = attRec.Scout };  // coming in the other way thru ScoutAdvancement                
                tvb.BindingContext = adv;
            }
            else
            {
                var adv = (ScoutAdvancement)tvb.BindingContext;
                // The new record links the saved session Id to the scout, and the switch then
                // binds to it so the next toggle deletes it.
                var attRec = new AttendanceScout { Attendance = thisAttendance.Id, Scout = adv.Scout };
                App.Database.SaveAsync(attRec);
                tvb.BindingContext = attRec;                                
                if (columnIndex == vm.AttendanceScouts.Count)  // first entry for a new attendance column
                {
                    vm.AttendanceScouts.Add(new List<AttendanceScout>());
                }
                vm.AttendanceScouts[columnIndex].Add(attRec);
            }
        }
        /// <summary>
        /// Reloads the scout picker sorted by the key named by the first letter of the clicked
        /// button: T troops, S scouts, L last name. Any other letter leaves the list unchanged.
        /// </summary>
        private async void SortClickedCol(object sender, EventArgs e)
        {
            AttendanceGridVM tvm = (AttendanceGridVM)BindingContext;
            if (tvm.IsBusy) { return; }
            tvm.IsBusy = true;
            try
            {
                var week = App.GetWeekKey();
                var tButton = (Button)sender;
                var c1 = tButton.Text.Substring(0, 1);
                if (c1 == "T")
                {
                    listView.ItemsSource = App.Database.GetScoutList(week, "Troops").Result;
                }
                if (c1 == "S")
                {
                    listView.ItemsSource = App.Database.GetScoutList(week, "Scouts").Result;
                }
                if (c1 == "L")
                {
                    listView.ItemsSource = App.Database.GetScoutList(week, "LastName").Result;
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
                tvm.IsBusy = false;
            }
        }
        private async void OnItemAdded(object sender, EventArgs e)
        {
            var tvm = (AttendanceGridVM)BindingContext;
            // Defining a new scout is allowed only while the picker is visible; coming back from
            // ScoutItem makes this page appear again, and OnAppearing then reloads the picker
            // list.
            if (!tvm.ShowSelect) { await DisplayAlert("You can only create a Scout when reviewing the scout list; click Add Scout first.", "", "OK"); return; }

            await Navigation.PushAsync(new ScoutItem { BindingContext = new ScoutVM() });
        }
        private void OnListItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            AttendanceGridVM tvm = (AttendanceGridVM)BindingContext;
            if (tvm.IsBusy) { return; }
            tvm.IsBusy = true;
            try
            {
                WrappedListItemSelected(sender, e);
            }
            catch (Exception ex)
            {
                App.LogMsg(ex.ToString());
                Utilities.DisplayOk(ex.ToString(), "");
            }
            finally
            {
                tvm.IsBusy = false;
            }
        }
        /// <summary>
        /// Enrolls the picked scout. It rejects one already in the class, reuses a stored
        /// ScoutAdvancement for this scout and advancement if one exists or else creates one, then
        /// appends it and its requirement records to the view model and builds its row.
        /// </summary>
        private void WrappedListItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                var joinItem = (ScoutJoin)e.SelectedItem;
                var vm = (AttendanceGridVM)((BindableObject)sender).BindingContext;
                var hasItem = vm.ScoutAdvancements.Any(s => s.Scout == joinItem.Id);
                if (hasItem)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DisplayAlert("Scout is already in class", "", "OK");
                    });                    
                    return;
                }

                // We either will re-add this existing rec, or need
                // to create a fresh ScoutAdvancement for this scout.
                bool isnew = true;
                // A stored record means the scout was enrolled and dropped earlier;
                // WrappedDropScout only clears its ProgramAreaClass, so setting it back restores
                // the enrollment along with its saved requirement records.
                var sadvancement = App.Database.FetchScoutAdvancementAsync(joinItem.Id, vm.AdvancementKey).Result;
                try
                {
                    App.Database.BeginTransaction();
                    if (sadvancement != null)
                    {
                        // already added once before for this scout but then 
                        // dropped, need to re-add this record and cascades
                        sadvancement.ProgramAreaClass = vm.ProgramAreaClass;
                        // isnew false makes the requirement records load from the database below
                        // instead of being built fresh.
                        isnew = false;
                        App.Database.SaveAsync(sadvancement);
                    }
                    else
                    {
                        // build ScoutAdvancement and cascade entities
                        sadvancement = new ScoutAdvancement
                        {
                            LastUpdateTime = DateTime.Now,
                            LastUpdateUser = (string)Application.Current.Properties["STAFF"],
                            
                            // issue #204: restored scout added to program area not appearing in past sessions between camps
                            Advancement = vm.AdvancementKey,    // the PAC may be from a past year
                            IsComplete = false,
                            ProgramAreaClass = vm.ProgramAreaClass,
                            Scout = joinItem.Id
                        };
                        sadvancement.Week = App.GetWeekKey();
                        if (Device.RuntimePlatform == "UWP") { sadvancement.ServerUpdateTime = sadvancement.LastUpdateTime; }
                        App.Database.SaveAsync(sadvancement);
                    }
                    // The join copies the stored fields plus the scout's display name, in the
                    // shape BuildRow and the handlers expect.
                    var sajoin = new ScoutAdvancementJoin
                    {
                        LastUpdateTime = sadvancement.LastUpdateTime,
                        LastUpdateUser = sadvancement.LastUpdateUser,
                        Advancement = sadvancement.Advancement,
                        IsComplete = sadvancement.IsComplete,
                        ProgramAreaClass = sadvancement.ProgramAreaClass,
                        Scout = sadvancement.Scout,
                        Id = sadvancement.Id,
                        Week = sadvancement.Week,
                        ServerUpdateTime = sadvancement.ServerUpdateTime,
                        ScoutName = joinItem.Name
                    };
                    // Appending to ScoutAdvancements and ScoutAdvancementRequirements together,
                    // then calling BuildRow at TotalRows, keeps list index and grid row the same
                    // for this scout.
                    vm.ScoutAdvancements.Add(sajoin);

                    var skey = sadvancement.Id;
                    List<ScoutAdvancementRequirement> sars;
                    if (isnew)
                    {
                        // A new enrollment gets fresh requirement records from BuildSars; a
                        // returning one reloads its saved records.
                        sars = RollupHelper.BuildSars(skey, vm.AdvancementRequirements);
                    } else
                    {
                        sars = App.Database.GetScoutAdvancementRequirementsGrid(skey).Result;
                    }
                    vm.ScoutAdvancementRequirements.Add(sars);

                    BuildRow(sajoin, vm);

                    App.Database.CommitTransaction();
                }
                catch
                {
                    // Any failure rolls back the transaction without a message, and the page still
                    // switches back to the grid below.
                    App.Database.RollbackTransaction();
                }
                // Leaving the picker: show the grid again and remove the Define New Scout toolbar
                // item.
                vm.ShowGrid = true;
                vm.ShowSelect = false;
                ViewHelpers.RemoveDefineNewScout(this.ToolbarItems);
                vm.OnViewChanged();
            }
        }
        private void OnCancelClicked(object sender, EventArgs e)
        {
            var vm = (AttendanceGridVM)((BindableObject)sender).BindingContext;
            vm.ShowGrid = true;
            vm.ShowSelect = false;
            ViewHelpers.RemoveDefineNewScout(this.ToolbarItems);
            vm.OnViewChanged();
        }
        /// <summary>
        /// Opens the scout picker: adds a Define New Scout toolbar item, hides the grid and loads
        /// the week's scouts sorted by troop.
        /// </summary>
        public void AddScoutOnClick(object sender, EventArgs e)
        {
            var addItem = new ToolbarItem
            {
                Text = "Define New Scout",
                Icon = "add.png"
            };
            addItem.Clicked += OnItemAdded;
            ToolbarItems.Add(addItem);

            var vm = (AttendanceGridVM)((BindableObject)sender).BindingContext;            
            vm.ShowGrid = false;
            var week = App.GetWeekKey();
            listView.ItemsSource = App.Database.GetScoutList(week, "Troops").Result;
            vm.ShowSelect = true;

            vm.OnViewChanged();
        }
        /// <summary>
        /// Asks for confirmation, using the button's first-name text, before dropping;
        /// WrappedDropScout parses the row again.
        /// </summary>
        private async void DropScoutOnClick(object sender, EventArgs e)
        {
            AttendanceGridVM tvm = (AttendanceGridVM)BindingContext;
            if (tvm.IsBusy) { return; }
            tvm.IsBusy = true;
            try
            {
                var vb = (BindableObject)sender;
                var tButton = (Button)vb;
                var vm = (AttendanceGridVM)((BindableObject)tButton.Parent).BindingContext;
                var dropRow = int.Parse(tButton.ClassId.Substring(1));
                var name = tButton.Text;
                var confirm = await DisplayAlert("Are you sure?", name + " will be dropped from the class", "Yes", "Cancel");
                if (!confirm) { return; }
                WrappedDropScout(sender, e);
            }
            catch (Exception ex)
            {
                App.LogMsg(ex.ToString());
                Utilities.DisplayOk(ex.ToString(), "");
            }
            finally
            {
                tvm.IsBusy = false;
            }
        }
        /// <summary>
        /// Un-enrolls a scout by clearing ProgramAreaClass on its stored ScoutAdvancement, keeping
        /// the record and its requirements for a later re-add. It then removes the row from dG and
        /// renumbers every row below it.
        /// </summary>
        public void WrappedDropScout(object sender, EventArgs e)
        {
            var vb = (BindableObject)sender;
            var tButton = (Button)vb;
            // The button's parent is dG, whose binding context gives the view model.
            var vm = (AttendanceGridVM)((BindableObject)tButton.Parent).BindingContext;
            // ClassId "D3" yields row 3.
            var dropRow = int.Parse(tButton.ClassId.Substring(1));
            
            var sa = (ScoutAdvancementJoin)vb.BindingContext;
            var areaScout = App.Database.FetchScoutAdvancementAsync(sa.Scout, sa.Advancement).Result;
            // needed to keep reqs, but hide scout from grid; reqs will go up under scout again at next enroll
            
            // risky for the Group and Bottom grids (need the ProgramAreaClass), but not scoutgrid since looking at all pacs            
            areaScout.ProgramAreaClass = null;

            // issue #204: restored scout added to program area not appearing in past sessions between camps
            areaScout.ProgramAreaClass = null;
            
            areaScout.LastUpdateTime = DateTime.Now;
            areaScout.LastUpdateUser = (string)Application.Current.Properties["STAFF"];
            // ServerUpdateTime is carried over from the join and replaced with the local time on
            // UWP; the save is not awaited.
            areaScout.ServerUpdateTime = sa.ServerUpdateTime;
            if (Device.RuntimePlatform == "UWP") { areaScout.ServerUpdateTime = areaScout.LastUpdateTime; }
            App.Database.SaveAsync(areaScout);

            // Remove the row from the grid

            var gridChildrenCopy = dG.Children.ToList();

            foreach (var child in gridChildrenCopy.Where(child => Grid.GetRow(child) == dropRow))
            {
                // removal will modify the collection of grid view children, so iterate over a copy
                dG.Children.Remove(child);
            }
            
            // Rows below shift up by one, and their ClassIds with them. Dropping row 1 of 4 turns
            // old rows 2 and 3 into 1 and 2, button "D2" into "D1", and a fee label's ClassId "2"
            // into "1".
            foreach (var child in gridChildrenCopy.Where(child => Grid.GetRow(child) > dropRow))
            {
                Grid.SetRow(child, Grid.GetRow(child) - 1);     // shows up as going down when removing a row but "down" is 0 (top)
                if (child.ClassId != null && child.ClassId.StartsWith(dropPrefix))
                {
                    child.ClassId = dropPrefix + (int.Parse(child.ClassId.Substring(1)) - 1).ToString();
                }
                else if (child.ClassId != null)
                {
                    // Fee and Pre Reqs cells carry their row as ClassId for the tap handlers.
                    child.ClassId = Grid.GetRow(child).ToString();
                }
            }
            // Every dG row is 44 units high, so removing the last definition has the same effect
            // as removing the dropped one.
            dG.RowDefinitions.Remove(dG.RowDefinitions[dG.RowDefinitions.Count - 1]);
            // TotalRows is lowered afterwards so the next scout added from the picker gets the
            // freed last row index.
            vm.DropScout(sa);

            // Remove this scout from all Requirements and Attendance
            // Don't need to do any of this, this method is only
            // covering this grid so we remove it from the grid
            // and if user goes out this page, everything will
            // get rebuilt from the db with no rec written for drop
            vm.TotalRows -= 1;
        }
    }
}
