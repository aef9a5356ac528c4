/*
 * Builds a scout advancement tracker. A header grid (hG), a data grid (dG) and a footer grid (fG)
 * share one column per requirement, and dG holds a top "Everyone" row plus one row per scout.
 * OnAppearing lays out the columns once and then calls BuildRow for each scout. Tapping a cell
 * toggles requirement completion or fee payment, saves the record and rolls the status up into the
 * scout's name label. The handlers share layout counters and lookup tables on the view model
 * (TotalCols, TotalRows, NonGroupCols, gridLabels), and most of them are serialized by its IsBusy
 * flag. A cell's glyph text is its only visible state and is compared directly in several places.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CampTrack.Common;
using CampTrack.Helpers;
using CampTrack.Models;
using CampTrack.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdvancementGrid
    {
        private const int _rowHeight = 40;
        private const int nameWidth = 90;
        private const int switchWidth = 65;
        /// <summary>
        /// Above this many scouts, the Everyone row is collapsed to height 0 and no per-column
        /// switches are created.
        /// </summary>
        private const int maxForGroupSwitch = 9999;

        /// <summary>
        /// Margin of 5 on the left and right, applied to each column switch.
        /// </summary>
        private Thickness _m5050 = new Thickness(5, 0, 5, 0);

        /// <summary>
        /// One recognizer is shared by every tappable label. Tapper decides what to do from the
        /// tapped label's text.
        /// </summary>
        private TapGestureRecognizer _tapgr = new TapGestureRecognizer();

        /// <summary>
        /// Footer grid built entirely in code. Its first row repeats each requirement name, and it
        /// is appended to GridStack only after every scout row exists.
        /// </summary>
        private Grid fG = new Grid();

        public AdvancementGrid()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            var vm = (AdvancementGridVM)BindingContext;

            // The header grid already has children only if an earlier appearance built the grid.
            // In that case only the scout list is refreshed, so columns and rows are not added a
            // second time.
            if (hG.Children.Count > 0)
            {
                string week = App.GetWeekKey();
                listView.ItemsSource = App.Database.GetScoutList(week, "Troops").Result;
                return;
            }

            // Recreated before building so that every label in this build shares one recognizer
            // wired to Tapper.
            _tapgr = new TapGestureRecognizer();
            _tapgr.Tapped += Tapper;

            // Show Progress
            vm.ShowProgress = true; // Triggers progress bar
            var newProgress = 0.0;
            // A duration of 0 resets the bar to empty without animating.
            await xamlProgressBar.ProgressTo(newProgress, 0, Easing.Linear);

            hG.RowDefinitions.Add(new RowDefinition { Height = 80 });
            // rd is the Everyone row at the top of dG. It is kept in a variable so its height can
            // be set to 0 below.
            var rd = new RowDefinition { Height = 40 };
            dG.RowDefinitions.Add(rd);
            fG.RowDefinitions.Add(new RowDefinition { Height = 20 });          // Header
            fG.RowDefinitions.Add(new RowDefinition { Height = 10 });          // Functions

            // Column 0 of all three grids holds the scout name.
            hG.ColumnDefinitions.Add(new ColumnDefinition { Width = nameWidth });
            dG.ColumnDefinitions.Add(new ColumnDefinition { Width = nameWidth });
            fG.ColumnDefinitions.Add(new ColumnDefinition { Width = nameWidth });


            var addButton = new Button
            {
                Text                  = "Add Scout",
                FontSize              = 12,
                BackgroundColor       = (Color)Application.Current.Resources["NavBarTextColor"],
                TextColor             = (Color)Application.Current.Resources["DarkBlue"],
                HorizontalOptions     = LayoutOptions.Center,
                VerticalOptions       = LayoutOptions.Start,
                BorderColor           = (Color)Application.Current.Resources["DarkBlue"],
                CornerRadius          = 15,
                BorderWidth           = 3
            };
            addButton.Clicked += AddScoutOnClick;
            // The button stays visible without enroll permission but cannot be pressed.
            if (!vm.CanEnroll) { addButton.IsEnabled = false; }
            hG.Children.Add(addButton, 0, 0);

            var completeLabel = new Label
            {
                Text               = "*Complete",
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };

            fG.Children.Add(completeLabel, 0, 0);
            // TotalCols counts grid columns, and column 0 is the name, so the first requirement
            // lands in column 1. NonGroupCols collects the columns of requirements whose
            // NumberNeeded is 0; these get a tappable checkbox per scout.
            vm.NonGroupCols = new List<int>();
            vm.TotalCols = 1;              // Account for Scout Name

            foreach (var ar in vm.AdvancementRequirements)           // Header Row
            {
                var cw = switchWidth;
                // In condensed mode, a requirement with NumberNeeded 0 whose name contains a dot
                // gets width 0. It stays hidden until a "+" to its left expands it.
                if (vm.CondensedMode && ar.NumberNeeded == 0 && ar.Name.IndexOf('.') != -1)
                {
                    cw = 0;
                }

                // All three grids get the same width so that header, data and footer columns line
                // up.
                dG.ColumnDefinitions.Add(new ColumnDefinition { Width = cw });
                hG.ColumnDefinitions.Add(new ColumnDefinition { Width = cw });
                fG.ColumnDefinitions.Add(new ColumnDefinition { Width = cw });

                var hl = new Label
                {
                    LineBreakMode = LineBreakMode.WordWrap,
                    Rotation      = 0,
                    Text = ar.Name + ":\n" + ar.Title,
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Start
                };

                // Tapping a header shows the requirement's description; Tapper recovers the name
                // from the text before ":\n".
                hl.GestureRecognizers.Add(_tapgr);
                hG.Children.Add(hl, vm.TotalCols, 0);

                var fl = new Label
                {
                    LineBreakMode = LineBreakMode.WordWrap,
                    Rotation      = 0,
                    Text          = ar.Name,
                    VerticalTextAlignment = TextAlignment.Start,
                    HorizontalTextAlignment = TextAlignment.Center
                };

                fG.Children.Add(fl, vm.TotalCols, 0);


                if (ar.NumberNeeded == 0)
                {
                    // The switch's BindingContext is its column number, which WrappedToggleCol
                    // reads back to find that column's cells.
                    if (vm.ScoutAdvancements.Count <= maxForGroupSwitch)
                    {
                        var tSwitch = new Switch
                                      {
                                          OnColor         = Color.Green,
                                          BindingContext  = vm.TotalCols,
                                          Margin          = _m5050,
                                          IsToggled       = false
                                      };
                        if (!vm.CanSave) { tSwitch.IsEnabled = false;}
                        tSwitch.Toggled += OnToggleCol;
                        dG.Children.Add(tSwitch, vm.TotalCols, 0);
                    }

                    // Recorded whether or not a switch was created, because BuildRow and
                    // OnDrillButtonClick depend on this list.
                    vm.NonGroupCols.Add(vm.TotalCols);
                }
                else if (vm.CondensedMode && vm.TotalCols < vm.AdvancementRequirements.Count && vm.AdvancementRequirements[vm.TotalCols].NumberNeeded==0)
                {
                    // A column with nonzero NumberNeeded that is followed by a NumberNeeded 0
                    // requirement gets a "+" in the Everyone row. Because TotalCols is one ahead
                    // of the list index, AdvancementRequirements[TotalCols] is the next
                    // requirement: the requirement at index 2 sits in column 3, and index 3 is the
                    // one after it. ClassId stores the column so expansion knows where to start.
                    var l = new Label
                    {
                        Text = "+",
                        ClassId = vm.TotalCols.ToString()
                    };
                    l.GestureRecognizers.Add(_tapgr);
                    dG.Children.Add(l, vm.TotalCols, 0);
                }

                vm.TotalCols += 1;
            }

            if (vm.Advancement.HasFee)
            {
                // The fee column definition is added to dG only. Its header label goes at
                // TotalCols - 1, which is the column just counted.
                var pw = switchWidth;
                dG.ColumnDefinitions.Add(new ColumnDefinition {Width = pw});
                vm.TotalCols +=1;

                var hl = new Label
                {
                    Text = "\nFee Paid",
                    LineBreakMode = LineBreakMode.WordWrap,
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Start
                };
                hG.Children.Add(hl, vm.TotalCols - 1, 0);
 
            }
            // A trailing first-name column closes the layout: name, requirements, optional fee,
            // first name. BuildRow relies on the fee being at TotalCols - 2 and the first name at
            // TotalCols - 1.
            hG.ColumnDefinitions.Add(new ColumnDefinition { Width = nameWidth });
            fG.ColumnDefinitions.Add(new ColumnDefinition { Width = nameWidth });
            dG.ColumnDefinitions.Add(new ColumnDefinition { Width = nameWidth });
            vm.TotalCols += 1;
            
            var everyoneLabel = new Label
            {
                FontAttributes      = FontAttributes.Bold,
                Text                = "Everyone",
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };
            dG.Children.Add(everyoneLabel, 0, 0); // Name

            // Row 0 is the Everyone row, so scout rows start at 1. BuildRow advances TotalRows
            // after each row.
            vm.TotalRows = 1;

            if (vm.ScoutAdvancements.Count > maxForGroupSwitch)
            {
                everyoneLabel.IsVisible = false;
                rd.Height = 0;
            }

            // Sized as one row per scout plus row 0, by every grid column. BuildRow fills it only
            // in condensed mode, and OnDrillButtonClick reads it.
            vm.gridLabels = new Label[vm.ScoutAdvancements.Count + 1, vm.TotalCols];

            foreach (var sa in vm.ScoutAdvancements)
            {
                // With 10 scouts, TotalRows starts at 1, so the bar shows 0.1 before the first row
                // and 1.0 before the last.
                newProgress = (double) vm.TotalRows / vm.ScoutAdvancements.Count;
                await xamlProgressBar.ProgressTo(newProgress, 0, Easing.Linear);

                BuildRow(sa,vm);
            }

            GridStack.Children.Add(fG);

            // Take down Progress
            vm.ShowProgress = false;
            // Only ShowProgress is assigned here; OnProgressChanged is what makes the bar hide.
            vm.OnProgressChanged(); // Triggers progress bar hide
            await System.Threading.Tasks.Task.Yield();

        }
        /// <summary>
        /// Appends one scout row at index TotalRows. The column setup in OnAppearing must already
        /// have run so that NonGroupCols, TotalCols and gridLabels exist.
        /// ScoutAdvancementRequirements must already hold this scout's list at index TotalRows - 1.
        /// </summary>
        public void BuildRow(ScoutAdvancementJoin sa, AdvancementGridVM vm)
        {
            var td = new RowDefinition { Height = 40 };
            dG.RowDefinitions.Add(td);

            string sn = sa.ScoutName;
            // The trailing asterisk marks a complete advancement; OnFeeButtonTap trims it and
            // re-adds it after a rollup.
            if (sa.IsComplete) { sn += "*"; }

            var l = new Label
                {
                    Text = sn,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Start
                };
            dG.Children.Add(l, 0, vm.TotalRows); // Name

            string fn = sa.ScoutName;
            // Keeps the text before the first space, so "Alex Kim" gives "Alex"; a name without a
            // space is kept whole.
            var sp = fn.IndexOf(" ");
            if (sp != -1) { fn = sa.ScoutName.Substring(0, sp); }

            l = new Label
            {
                Text = fn,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };

            // colNo starts at 1, so the n-th requirement record goes into the n-th requirement
            // column. This depends on the scout's list being in the same order as
            // AdvancementRequirements.
            var colNo = 1;
            foreach (var sar in vm.ScoutAdvancementRequirements[vm.TotalRows-1])    
            {
                if (vm.NonGroupCols.Contains(colNo))
                {
                    var ll = new Label
                    {
                        Text              = "☐",
                        BackgroundColor   = Color.Transparent,
                        ClassId           = colNo.ToString(),
                        BindingContext    = sar,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center
                        };

                    // The checked and unchecked glyphs use the same font sizes, 16 and 24, that
                    // OnSarButtonTap applies when it flips a cell.
                    if (sar.IsComplete)
                    {
                        ll.Text = "☑";
                        ll.FontSize = 16;
                    }
                    else
                    {
                        ll.FontSize = 24;
                    }

                    // Without save permission these cells are shown but ignore taps.
                    if (vm.CanSave)
                    {
                        ll.GestureRecognizers.Add(_tapgr);
                    }

                    if (vm.CondensedMode)
                    {
                        vm.gridLabels[vm.TotalRows, colNo] = ll;
                    }
                    // Zero-width columns hidden in condensed mode get no child yet.
                    // OnDrillButtonClick adds the stored label when the column is expanded.
                    if (dG.ColumnDefinitions[colNo].Width.Value != 0) {dG.Children.Add(ll, colNo, vm.TotalRows); };

                }
                else
                {
                    // Cells for requirements with nonzero NumberNeeded are display only. After the
                    // checks below they read ✓ when complete and are blank otherwise, and Tapper
                    // ignores both of those texts.
                    var ll = new Label
                    {
                        Text = "☐",
                        BackgroundColor = Color.Transparent,
                        ClassId = colNo.ToString(),
                        BindingContext = sar,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        FontSize = 20

                    };

                    if (sar.IsComplete)
                    {
                        ll.Text = "☑";
                    }
                    
                    if (!vm.NonGroupCols.Contains(colNo)) { 
                        if (sar.IsComplete)
                        {
                            ll.Text = "✓";
                        }
                        else
                        {
                            ll.Text = string.Empty;
                        }
                    }

                    dG.Children.Add(ll, colNo, vm.TotalRows);
                }

                colNo += 1;
            }

            if (vm.Advancement.HasFee)
            {
                // The fee cell's ClassId is the row number, not a column, so OnFeeButtonTap can
                // find the scout's requirement list. Its BindingContext is the scout's advancement
                // join.
                var ll = new Label
                {
                    Text              = "◯",
                    BackgroundColor   = Color.Transparent,
                    ClassId           = vm.TotalRows.ToString(),
                    BindingContext    = sa,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = 18

                };

                if (sa.IsPaid)
                {
                    ll.FontSize = 20;
                    ll.Text = "$";
                }

                if (vm.CanSave)
                {
                    ll.GestureRecognizers.Add(_tapgr);
                }

                dG.Children.Add(ll, vm.TotalCols - 2, vm.TotalRows);
            }
            // The first-name label goes in the last column, after the fee cell when there is one.
            dG.Children.Add(l, vm.TotalCols - 1, vm.TotalRows);

            vm.TotalRows += 1;

        }
        /// <summary>
        /// Routes every tap on a shared-recognizer label by its text. "+" expands columns,
        /// checkboxes go to OnSarButtonTap, "$" and "◯" go to OnFeeButtonTap, and header or footer
        /// text shows a description. Permission checks and confirmations happen here, before the
        /// toggling methods run.
        /// </summary>
        private async void Tapper(object sender, EventArgs e)
        {
            var tvm = (AdvancementGridVM) BindingContext;
            // Taps are dropped while another handler holds IsBusy. The finally block clears the
            // flag on every return path.
            if (tvm.IsBusy) { return; }
            tvm.IsBusy = true;
            try
            {
                var c = (BindableObject)sender;
                var l = (Label)c;
                string reqNo = l.Text;
                if (reqNo == "✓") { return; }
                if (reqNo == string.Empty) { return; } // Used to create space
                if (reqNo == "+") { OnDrillButtonClick(sender, e);}
                if ((reqNo == "☐") || (reqNo == "☑"))
                {
                    var sar = (ScoutAdvancementRequirement) c.BindingContext;

                    // Clearing a check last updated more than 5 minutes ago needs CanUnSave and a
                    // confirmation. A more recent check can be cleared with CanSave alone. While
                    // InRollup is set, none of these checks apply.
                    if ((reqNo == "☑") && (!tvm.InRollup)) // Don't allow UnSet During Rollup
                    {
                        if (Utilities.MinutesSinceLastUpdate(sar.LastUpdateTime) > 5)
                        {
                            if (!tvm.CanUnSave)
                            {
                                await DisplayAlert("You do not have permission to UnSet",
                                    "", "OK");
                                return;
                            }

                            if (!await DisplayAlert("Are you sure?",
                                "Requirement will be flagged incomplete", "Yes", "Cancel"))
                                return;
                        }
                        else
                        {
                            if (!tvm.CanSave)
                            {
                                await DisplayAlert("You do not have permission to Set",
                                    "", "OK");
                                return;
                            }
                        }
                    }
                    OnSarButtonTap(sender, e);
                    return;
                }

                if ((reqNo == "$") || (reqNo == "◯"))
                {
                    var sa = (ScoutAdvancement)c.BindingContext;

                    if (reqNo == "$")
                    {
                        // Same rule as for requirements, but the window for clearing a paid fee
                        // without unset permission is 1 minute.
                        if (Utilities.MinutesSinceLastUpdate(sa.LastUpdateTime) > 1)
                        {
                            if (!tvm.CanUnSave)
                            {
                                await DisplayAlert("You do not have permission to UnSet",
                                    "", "OK");
                                return;
                            }
                            if (!await DisplayAlert("Are you sure?",
                                    "Fee will be flagged unpaid", "Yes", "Cancel")) return;
                        }
                        else
                        {
                            if (!tvm.CanSave)
                            {
                                await DisplayAlert("You do not have permission to Set",
                                    "", "OK");
                                return;
                            }
                        }
                    }

                    OnFeeButtonTap(sender,e);
                    return;
                }
                // Header labels hold "Name:\nTitle", so a header reading "4a:\nSwim" yields "4a".
                // Footer labels hold the bare name and match as they are.
                if (reqNo.Contains("\n")) { reqNo = reqNo.Split('\n')[0].TrimEnd(':');}
                // Display hover text of requirement description
                var ar = tvm.AdvancementRequirements.FirstOrDefault(a => a.Name == reqNo);
                if (ar != null)
                {
                    // Need to do this or only works once.....
                    Device.BeginInvokeOnMainThread(() => { DisplayAlert(reqNo, ar.Description, "OK"); });
                }

                return;
            }
            catch (Exception ex)
            {
                // Errors are logged and shown to the user rather than rethrown from this async
                // void handler.
                App.LogMsg(ex.ToString());
                Utilities.DisplayOk(ex.ToString(), "");
            }
            finally
            {
                tvm.IsBusy = false;
            }
        }

        /// <summary>
        /// Starts at the column right of the "+" and walks right while columns are in NonGroupCols,
        /// stopping at the first that is not. Each such column gets its stored labels added and is
        /// widened to switchWidth in all three grids. Clearing the "+" text makes Tapper ignore
        /// later taps on it.
        /// </summary>
        public void OnDrillButtonClick(object sender, EventArgs e)
        {
            var vm = (AdvancementGridVM) BindingContext;
            var l    = (Label)((BindableObject)sender);

            for (int i = int.Parse(l.ClassId) + 1; i < vm.TotalCols; i++)
            {
                if (!vm.NonGroupCols.Contains(i)) break;

                // Row 0 never has a stored label, so the null check skips it.
                for (int j = 0; j < vm.TotalRows; j++)
                {
                    if (vm.gridLabels[j, i] != null)
                    {
                        dG.Children.Add(vm.gridLabels[j, i], i, j);
                    }
                }

                hG.ColumnDefinitions[i].Width = switchWidth;
                dG.ColumnDefinitions[i].Width = switchWidth;
                fG.ColumnDefinitions[i].Width = switchWidth;

            }
            l.Text = string.Empty;

        }

        /// <summary>
        /// Flips the fee state of the scout behind the tapped cell, saves it, and then recomputes
        /// whether the scout is complete from the requirement records.
        /// </summary>
        public void OnFeeButtonTap(object sender, EventArgs e)
        {
            var vm = (AdvancementGridVM)BindingContext;

            var c = (BindableObject) sender;
            var l = (Label)c;
            var sa = (ScoutAdvancement)c.BindingContext;

            if (l.Text == "$")
            {
                sa.IsPaid = false;
                l.Text = "◯";
                l.FontSize = 18;
            }
            else
            {
                sa.IsPaid = true;
                l.Text = "$";
                l.FontSize = 20;
            }

            // On UWP, ServerUpdateTime is set to the same moment as LastUpdateTime right away.
            sa.LastUpdateTime = DateTime.Now;
            sa.LastUpdateUser = (string)Application.Current.Properties["STAFF"];
            if (Device.RuntimePlatform == "UWP") // Update server time now
            {
                sa.ServerUpdateTime = sa.LastUpdateTime;
            }

            // The BindingContext set in BuildRow is a join, which allows this cast. The object
            // returned by Disinherit is what gets saved.
            var na = ((ScoutAdvancementJoin)sa).Disinherit();
            App.Database.SaveAsync(na);

            // The fee cell's ClassId is its row number, and row r's requirement list is at index r
            // - 1 because row 0 is the Everyone row.
            var col = int.Parse(l.ClassId);

            // Look up the list

            var roll = RollupHelper.PlumbersRollup(vm.ScoutAdvancementRequirements[col-1]);

            // Update the name (place SA in SAR)

            var index = dG.Children.IndexOf((View)l);
            // Searches backward from the fee cell for the nearest child bound to the page's view
            // model. The requirement cells carry their own records, so the search passes over them
            // and reaches this row's column-0 name label, which has no BindingContext of its own.
            Label sl = null;
            for (int i = index; i > 0; i--)
            {
                var type = ((BindableObject)dG.Children[i]).BindingContext.GetType();
                if (type != typeof(AdvancementGridVM)) continue;
                sl = (Label)dG.Children[i];
                break;
            }

            // For example, "Alex Kim*" is trimmed to "Alex Kim" and gets its asterisk back only if
            // the rollup reports complete.
            sl.Text = sl.Text.TrimEnd('*');
            sa.IsComplete = false;
            if (roll == true)
            {
                sl.Text += "*";
                sa.IsComplete = true;
            }
        }

        /// <summary>
        /// Flips one requirement cell between ☑ and ☐, stamps and saves the record, and then has
        /// RollupHelper.Rollup recompute the scout's advancement from the cell's position in dG.
        /// </summary>
        public void OnSarButtonTap(object sender, EventArgs e)
        {
            var vm = (AdvancementGridVM)BindingContext;

            var c = (BindableObject) sender;
            var l = (Label)c;

            var sar = (ScoutAdvancementRequirement)c.BindingContext;
            
            if (l.Text == "☑")  // UnSet
            {
                sar.IsComplete = false;
                l.Text         = "☐";
                l.FontSize     = 24;
            }
            else                // Set
            {
                sar.IsComplete = true;
                l.Text         = "☑";
                l.FontSize     = 16;
            }

            sar.LastUpdateTime = DateTime.Now;
            sar.LastUpdateUser = (string)Application.Current.Properties["STAFF"];
            if (Device.RuntimePlatform == "UWP") // Update server time now
            {
                sar.ServerUpdateTime = sar.LastUpdateTime;
            }
            App.Database.SaveAsync(sar);

            // Look up the scout and rollup requirement status into the advancement
            var index = dG.Children.IndexOf((View)l);

            // InRollup is true only while Rollup runs. Tapper skips its unset permission checks
            // while this flag is set.
            vm.InRollup = true;
            if (!RollupHelper.Rollup(dG, index,vm.AdvancementRequirements, vm.Advancement))
            {
                // A failed rollup is only reported; the requirement change has already been saved.
                Device.BeginInvokeOnMainThread(() => { DisplayAlert("Requirements Rollup failed",
                    "", "OK"); });
            }
            vm.InRollup = false;

        }
        /// <summary>
        /// Switches from the grid to the scout picker. It adds a toolbar item for defining a new
        /// scout and loads the list sorted by troop; OnCancelClicked or a selection hides the
        /// picker again.
        /// </summary>
        public void AddScoutOnClick(object sender, EventArgs e)
        {
            var tb = new ToolbarItem();
            tb.Text = "Define New Scout";
            tb.Icon = "add.png";
            tb.Clicked += OnItemAdded;
            ToolbarItems.Add(tb);

            // The button has no BindingContext of its own, so it inherits the page's view model.
            var vm = (AdvancementGridVM)((BindableObject)sender).BindingContext;

            vm.ShowGrid = false;
            string week = App.GetWeekKey();
            listView.ItemsSource = App.Database.GetScoutList(week, "Troops").Result;
            vm.ShowSelect = true;
            vm.OnViewChanged();

        }

        /// <summary>
        /// A switch being turned on asks once to mark the whole column complete for every scout.
        /// </summary>
        private async void OnToggleCol(object sender, ToggledEventArgs e)
        {
            var tvm = (AdvancementGridVM)BindingContext;
            if (tvm.IsBusy) { return; }
            tvm.IsBusy = true;
            try
            {
                var c = (BindableObject)sender;
                var toggledSwitch = (Switch)c;

                // Turning the switch back off raises Toggled again. That second event returns at
                // the IsBusy guard or at this check.
                if (!e.Value) { return; } // Presumably this happens when reacting to a toggle here

                var confirmed = await DisplayAlert("Are you sure?", "Requirement will be flagged complete for all scouts", "Yes", "Cancel");
                // The switch is turned back off whatever the answer, so it acts as a one-shot
                // trigger and never keeps an on state.
                toggledSwitch.IsToggled = false;
                if (!confirmed)
                {
                    return;
                }
                WrappedToggleCol(sender, e);
                return;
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
        /// Walks every dG child and selects cells whose ClassId equals the switch's column and
        /// whose BindingContext is a requirement record. Already-checked cells are skipped, so this
        /// only ever sets requirements; each remaining cell is passed to OnSarButtonTap as if it
        /// had been tapped.
        /// </summary>
        public void WrappedToggleCol(object sender, ToggledEventArgs e)
        {
            // March down all cells, look for cells with this column

            var col = (int)((BindableObject)sender).BindingContext;
            foreach (var v in dG.Children)
            {

                // Children without a ClassId, such as name labels, are skipped before parsing. Fee
                // cells have numeric ClassIds too, but the BindingContext check below excludes
                // them.
                if ((v.ClassId == null) || (int.Parse(v.ClassId) != col))
                {
                    continue;
                }

                if (!(v.BindingContext is ScoutAdvancementRequirement))
                {
                    continue;
                }

                var l = (Label)v;
                if (l.Text == "☑")
                {
                    continue;
                }

                OnSarButtonTap(l, e);
            }
        }

        /// <summary>
        /// The first letter of the button text picks the sort: T for troops, S for scouts, L for
        /// last name. Any other letter leaves the list unchanged.
        /// </summary>
        private async void SortClickedCol(object sender, EventArgs e)
        {
            var tvm = (AdvancementGridVM)BindingContext;
            if (tvm.IsBusy) { return; }
            tvm.IsBusy = true;
            try {

                string week = App.GetWeekKey();
                string what = ((Button) sender).Text.Substring(0, 1);

                if (what == "T")
                    listView.ItemsSource = App.Database.GetScoutList(week, "Troops").Result;
                if (what == "S")
                    listView.ItemsSource = App.Database.GetScoutList(week, "Scouts").Result;
                if (what == "L")
                    listView.ItemsSource = App.Database.GetScoutList(week, "LastName").Result;
                // Double Tapping provokes an error later, so await here.
                await System.Threading.Tasks.Task.Yield();
                return;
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
            var vm        = (AdvancementGridVM)BindingContext;

            // Defining a scout is allowed only while the picker from AddScoutOnClick is showing.
            if (!vm.ShowSelect)
            {
                await DisplayAlert("You can only create a Scout when reviewing the scout list; click Add Scout first.", "", "OK");
                return;
            }

            var newMember = new ScoutVM();

            var pi = new ScoutItem
            {
                BindingContext = newMember
            };

            await Navigation.PushAsync(pi);
            return;
        }


        /// <summary>
        /// Same IsBusy guard and error reporting as the other handlers, wrapped around
        /// WrappedListItemSelected.
        /// </summary>
        private void OnListItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var tvm = (AdvancementGridVM)BindingContext;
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
        /// Enrolls the selected scout in this advancement and appends their grid row, then returns
        /// to the grid. A null selection does nothing.
        /// </summary>
        private void WrappedListItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                var joinItem = (ScoutJoin)e.SelectedItem;

                var tvm = (AdvancementGridVM)((BindableObject)sender).BindingContext;

                // A scout already in the advancement is refused with an alert.
                if (tvm.ScoutAdvancements.Any(s => s.Scout == joinItem.Id))
                {
                    Device.BeginInvokeOnMainThread(() => { DisplayAlert("Scout is already in advancement", "", "OK"); });
                    return;
                }
                // This is not right for condensed view; number of columns could have changed if new Scout
                // has non-satisfied requirement

                if (tvm.CondensedMode) { DisplayAlert("This needs work because the label array needs resizing","","OK");}
                // Add to Database

                try
                {
                    
                    // The advancement record and the grid updates share one transaction. It is
                    // rolled back if any step throws.
                    App.Database.BeginTransaction();

                    var nsa = new ScoutAdvancement
                    {
                        LastUpdateTime    = DateTime.Now,
                        LastUpdateUser    = (string)Application.Current.Properties["STAFF"],
                        Advancement       = tvm.AdvancementKey,
                        IsComplete        = false,
                        Scout             = joinItem.Id
                    };            // New record will have nulls

                    // The week is always taken from App.GetWeekKey.
                    nsa.Week = App.GetWeekKey(); // this function should now be the only way to set week during synch
                    if (Device.RuntimePlatform == "UWP") // Update server time now
                    {
                        nsa.ServerUpdateTime = nsa.LastUpdateTime;
                    }

                    App.Database.SaveAsync(nsa);

                    // Create a new join object

                    var ssaj                 = new ScoutAdvancementJoin
                    {
                        LastUpdateTime = nsa.LastUpdateTime,
                        LastUpdateUser = nsa.LastUpdateUser,
                        Advancement = nsa.Advancement,
                        IsComplete = nsa.IsComplete,
                        Scout = nsa.Scout,
                        Id = nsa.Id,
                        Week = nsa.Week,
                        ServerUpdateTime = nsa.ServerUpdateTime,
                        ScoutName = joinItem.Name
                    };

                    // Add object to list

                    tvm.ScoutAdvancements.Add(ssaj);

                    // Create new SARs

                    var sara = RollupHelper.BuildSars(nsa.Id, tvm.AdvancementRequirements);
                    // Appended at the same position as the new join, so BuildRow finds it at index
                    // TotalRows - 1.
                    tvm.ScoutAdvancementRequirements.Add(sara);
                    
                    BuildRow(ssaj, tvm);

                    App.Database.CommitTransaction();
                }
                catch (Exception ex)
                {
                    App.LogMsg(ex.ToString());
                    App.Database.RollbackTransaction();
                }

                // The view returns to the grid whether the add committed or was rolled back.
                tvm.ShowGrid   = true;
                tvm.ShowSelect = false;
                ViewHelpers.RemoveDefineNewScout(ToolbarItems);
                tvm.OnViewChanged();
            }
        }

        /// <summary>
        /// Leaves the picker without changes, restoring the grid and removing the define-scout
        /// toolbar item.
        /// </summary>
        private void OnCancelClicked(object sender, EventArgs e)
        {
            var vm = (AdvancementGridVM)((BindableObject) sender).BindingContext;
            vm.ShowGrid = true;
            vm.ShowSelect = false;

            ViewHelpers.RemoveDefineNewScout(ToolbarItems);
            vm.OnViewChanged();
        }
    }
}
