/*
 * Code-behind for a page that edits one goal and builds its list of objectives. Its BindingContext
 * is a GoalItemVM that holds the goal and a working objective (ObjModel) tied to the entry fields.
 * Three labels act as radio buttons for the objectives type. The type can change only while no
 * objective has been added, and it decides whether the target date shows and how the list below is
 * built. Add and Update validate the working objective, copy it into ObjList and redraw the list.
 * Selecting a row copies that objective back into the working one and switches the page to edit
 * mode, and Save validates the goal and pops the page.
 */
using CampTrack.Models;
using CampTrack.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GoalItem : ContentPage
    {
        /// <summary>
        /// One recognizer is shared by all three radio labels, and Tapper tells them apart by
        /// sender. Being non-null also shows that OnAppearing has already run, so the labels get
        /// their handler only once.
        /// </summary>
        TapGestureRecognizer _tapgr;
        public GoalItem()
        {
            InitializeComponent();
        }
        protected async override void OnAppearing()
        {
			base.OnAppearing();
			// Set up once; coming back from another page keeps the type and objectives chosen.
			if (_tapgr != null)
			{
				return;
			}

			// The cast assumes BindingContext was set to a GoalItemVM before the page appears; any
			// other type throws InvalidCastException here.
			var model = (GoalItemVM)BindingContext;

			_tapgr = new TapGestureRecognizer();
			_tapgr.Tapped += Tapper;

			// A new page starts as Single with the list entry controls off; Tapper turns AddMode
			// on for Related or Progressive.
			model.AddMode = false;
			model.ViewChanged("AddMode");
			model.ObjType = ObjectivesType.Single;

			// The filled circle marks the selected option and the hollow one an unselected option.
			// Tapper and OnObjectiveAdd compare these exact strings, so a change of glyph here
			// must be made there too.
			RadioSingle.Text = "⦿";
			RadioSingle.FontSize = 24;
			RadioSingle.GestureRecognizers.Add(_tapgr);

			RadioRelated.Text = "⚪";
			RadioRelated.FontSize = 24;
			// On UWP unselected circles use the smaller size 16, while the selected one stays at
			// 24.
			if (Device.RuntimePlatform == Device.UWP)
			{
				RadioRelated.FontSize = 16;
			}
			RadioRelated.GestureRecognizers.Add(_tapgr);

			RadioProgressive.Text = "⚪";
			RadioProgressive.FontSize = 24;
			if (Device.RuntimePlatform == Device.UWP)
			{
				RadioProgressive.FontSize = 16;
			}
			RadioProgressive.GestureRecognizers.Add(_tapgr); ;                                                 // Radio options

			await Task.Yield();
		}

		/// <summary>
		/// Handles taps on any of the three radio labels. Only a label showing the hollow circle
		/// reacts, so a tap on the selected option, or on a label blanked by OnObjectiveAdd, does
		/// nothing.
		/// </summary>
		void Tapper(object sender, EventArgs e)
		{
			GoalItemVM model = (GoalItemVM)this.BindingContext;
			// IsBusy stops a second tap from being handled while one is in progress. The finally
			// block clears it on every path, including the early return when objectives already
			// exist.
			if (model.IsBusy)
			{
				return;
			}
			model.IsBusy = true;
			try
			{
				var label = (Label)sender;
				if (label.Text == "⚪")
				{   // can only change when objectives list is empty
					if (model.HaveObjectives)
					{
						return;
					}
					// reset old value
					RadioSingle.Text = "⚪";
					RadioRelated.Text = "⚪";
					RadioProgressive.Text = "⚪";
					// On UWP every hollow circle drops to 16 before the chosen label is set back
					// to 24 below.
					if (Device.RuntimePlatform == Device.UWP)
					{
						RadioSingle.FontSize = 16;
					}
					if (Device.RuntimePlatform == Device.UWP)
					{
						RadioRelated.FontSize = 16;
					}
					if (Device.RuntimePlatform == Device.UWP)
					{
						RadioProgressive.FontSize = 16;
					}
					// set new value
					label.FontSize = 24;
					label.Text = "⦿";
					// Each label's ClassId must be the exact name of an ObjectivesType member,
					// e.g. "Related". Any other text makes Enum.Parse throw, and the catch logs
					// the error and shows it to the user.
					model.ObjType = (ObjectivesType)Enum.Parse(typeof(ObjectivesType), label.ClassId);
					// The goal record keeps the type as its integer value.
					model.Model.GoaObjectivesType = (int)model.ObjType;

					// Related and Progressive goals collect several objectives into a list, so
					// their add controls are shown. A Single goal's objective is checked straight
					// from the form at save time.
					if ((model.ObjType == ObjectivesType.Progressive) || (model.ObjType == ObjectivesType.Related))
					{
						model.AddMode = true;
					}
					else
					{
						model.AddMode = false;
					}
					// The target date is hidden for Single, optional for Related and required for
					// Progressive. The note text is set only when the date is shown.
					if (model.ObjType == ObjectivesType.Single)
					{
						model.ShowTargetDate = false;
					}
					if (model.ObjType == ObjectivesType.Related)
					{
						model.ShowTargetDate = true;
						model.TargetDateComment = "(optional)";
					}
					if (model.ObjType == ObjectivesType.Progressive)
					{
						model.ShowTargetDate = true;
						model.TargetDateComment = "(required)";
					}
					// The mastery clause is rebuilt after the type changes. The ViewChanged calls
					// then push the new AddMode, date visibility and note to the bound controls.
					model.RebuildMastery();
					model.ViewChanged("AddMode");
					model.ViewChanged("ShowTargetDate");
					model.ViewChanged("TargetDateComment");
				}
			}
			catch (Exception ex)
			{
				App.LogMsg(ex.ToString());
				Common.Utilities.DisplayOk(ex.ToString(), "");
			}
			finally
			{
				model.IsBusy = false;
			}
		}

		/// <summary>
		/// Leaves the page only when GoalSave returns true. On failure GoalSave has already queued
		/// an alert, and the user stays on the page with their input intact.
		/// </summary>
		private async void OnSaveClicked(object sender, EventArgs e)
        {
            var goal = ((GoalItemVM)this.BindingContext).Goal;
            // will validate before saving - only save if all is ok
            if (GoalSave(goal))
            {
                await Navigation.PopAsync();
            }
            else
            {
                await Task.Yield();
            }
        }

        private async void OnCancelClicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        /// <summary>
        /// Checks the objectives, then the goal description, and returns true only if no message
        /// was set. The description check runs last, so its message replaces an objectives message
        /// when both fail; one problem is reported per attempt.
        /// </summary>
        private bool GoalSave(Goal goal)
        {
            string errMsg = string.Empty;

            var model = (GoalItemVM)this.BindingContext;

            //  Validate that we have at least one objective.
            if (model.ObjType == ObjectivesType.Single)
            {
                errMsg = ValidateObjective();       // ok so have model to validate
            }
            else
            {
                // Related and Progressive goals depend on HaveObjectives, which BuildBottomList
                // sets once the list has been built.
                if (!model.HaveObjectives)
                {
                    errMsg = "The goal must have at least one Objective - use 'Add this Objective to List'";
                }
            }

            // make sure we have the required fields - goal Description
            if (string.IsNullOrEmpty(goal.GoaDescription) ||
                goal.GoaDescription.Length < 2)
            {
                errMsg = "Goal Description is required and must be at least 2 characters";
            }
            else
            {   // capitalize the 1st character
                // On success the first letter is upper-cased on the goal itself, e.g. "hike"
                // becomes "Hike"; the rest stays as typed.
                goal.GoaDescription = goal.GoaDescription.Substring(0, 1).ToUpper() + goal.GoaDescription.Substring(1);
            }
            
            if (errMsg != string.Empty)
            {
                // The alert is posted to the main thread and not awaited, so false returns at once
                // without waiting for the user to close it.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert(errMsg, "", "OK");
                });
                return false;
            }

            return true;

        }

        /// <summary>
        /// Returns an empty string when the working objective (vm.ObjModel) passes, otherwise one
        /// message. The checks run in sequence and each failure overwrites errorMsg, so the last
        /// failing check is reported; a missing title and a missing description report only the
        /// title. editMode leaves out the objective being edited, matched by ObjNumber, so saving
        /// it unchanged does not clash with itself.
        /// </summary>
        private string ValidateObjective(bool editMode = false)
        {


            var vm = (GoalItemVM)this.BindingContext;
            string errorMsg = string.Empty;

            // RebuildMastery returns false when the clause cannot be built, and a built clause
            // that still contains "..." has a part left unfilled. In either case the range checks
            // below are skipped.
            if (!vm.RebuildMastery())
            {
                errorMsg = "Objective Mastery clause is incomplete";
            }
            else if (vm.ObjModel.BuildMastery(vm.Model).Contains("..."))
            {
                errorMsg = "Objective Mastery clause is incomplete";
            }
            else
            {
            // sanity checking -- make sure duration and repetition are appropriate
            // Duration bounds are OK
            if (vm.DurationListSelectedIndex == 2 ||
                vm.DurationListSelectedIndex == 1 ||
                vm.DurationListSelectedIndex == 0)
            {
                // For duration picker indexes 0 to 2 the code requires N1 to be no greater than
                // N2; e.g. N1 = 5 and N2 = 3 fails.
                if (vm.ObjModel.ObjDurationN1 > vm.ObjModel.ObjDurationN2)
                {
                    errorMsg = "Duration N1 cannot be greater than Duration N2";
                }
            }
            // Repetition bounds are OK
            if (vm.RepetitionListSelectedIndex == 5 ||
                vm.RepetitionListSelectedIndex == 6 ||
                vm.RepetitionListSelectedIndex == 7)
            {
                // The same ordering rule applies to N1 and N2 for repetition picker indexes 5 to
                // 7.
                if (vm.ObjModel.ObjRepetitionN1 > vm.ObjModel.ObjRepetitionN2)
                {
                    errorMsg = "Repetition N1 cannot be greater than Repetition N2";
                }
            }

            if (vm.ObjectiveMeasurementTypeSelectedIndex == 2)
            {   // Proficiency
                // Proficiency values are picker indexes. Index 0 with comparator 3 and index 4
                // with comparator 1 are rejected, as the notes beside them describe.
                if (vm.ObjModel.ObjMeasurementNN == 0 && vm.ObjModel.ObjComparator == 3) //  Not Less Than Minimum
                {
                    errorMsg = "Proficiency cannot be less than the minimum.";
                }
                if (vm.ObjModel.ObjMeasurementNN == 4 && vm.ObjModel.ObjComparator == 1) // Not Greater Than Maximum
                {
                    errorMsg = "Proficiency cannot be more than the maximum.";
                }
            }
            else
            {
                if (vm.ObjModel.ObjMeasurementNN == 0 && vm.ObjModel.ObjComparator == 3) //  Not Less Than Zero
                {
                    errorMsg = "Mastery value cannot be less than zero.";
                }
                    if (vm.ObjectiveMeasurementTypeSelectedIndex == 1) //  Score
                    {
                        if (vm.ObjModel.ObjMeasurementNN == 100 && vm.ObjModel.ObjComparator == 1) // Not Greater Than 100
                        {
                            errorMsg = "Mastery value cannot be more than 100.";
                        }
                        // For a Score, any value above 100 fails, and exactly 100 fails only with
                        // comparator 1; e.g. 100 with another comparator passes.
                        if (vm.ObjModel.ObjMeasurementNN > 100) // greater than 100
                        {
                            errorMsg = "Mastery value cannot be more than 100.";
                        }
                    }
                    // (0) = Mastered
                    // (1) = Number of times 
                    // (2) = % of time
                    // (3) = Number of attempts 
                    // (4) = for a duration of 
                    // (5) = consecutive times
                    if (vm.ObjModel.ObjRepetitionType == 2 && vm.ObjModel.ObjRepetitionN1 > 100) // % of time
                    {
                        // For repetition type 2, N1 is a percentage, so 101 or more fails.
                        errorMsg = "Repetition percent of the time value cannot be more than 100.";
                    }
                    // Every repetition type except 0 and 1 needs a nonzero N1.
                    if ((vm.ObjModel.ObjRepetitionType != 0) && (vm.ObjModel.ObjRepetitionType != 1) &&   // Mastered, Number of times
                         (vm.ObjModel.ObjRepetitionN1 == 0))
                    {
                        errorMsg = "Repetition value cannot be zero.";
                    }
                    // Repetition types 1 and 2 also need a nonzero duration N1.
                    if ((vm.ObjModel.ObjRepetitionType == 1) || (vm.ObjModel.ObjRepetitionType == 2))
                    {
                        if (vm.ObjModel.ObjDurationN1 == 0)
                        {
                            errorMsg = "Duration value cannot be zero.";
                        }
                    }
            }
            }

            // make sure we have the required fields - objective description
            if (string.IsNullOrEmpty(vm.ObjModel.ObjDescription))
            {
                errorMsg = "Objective Description is required";
            }
            // and objective Title if required
            if (string.IsNullOrEmpty(vm.ObjModel.ObjTitle))
            {
                errorMsg = "Objective Title is required";
            }

            // if we are in edit mode we only consider the other items in the list
            if (editMode)
            {
                // Related objectives are listed and found again by title, so title and description
                // must each be unique. OnListItemSelected relies on this to pick the right entry.
                if (vm.ObjType == ObjectivesType.Related)
                {   // title must be unique
                    if (vm.ObjList.Any(s => s.ObjTitle == vm.ObjModel.ObjTitle && s.ObjNumber != vm.ObjModel.ObjNumber))
                    {
                        errorMsg = "Objective Title must be unique";
                    }
                    if (vm.ObjList.Any(s => s.ObjDescription == vm.ObjModel.ObjDescription && s.ObjNumber != vm.ObjModel.ObjNumber))
                    {
                        errorMsg = "Objective Description must be unique";
                    }
                }
                // Progressive objectives are listed by their mastery clause, so two with the same
                // clause could not be told apart. Both sides are built against the same goal
                // model.
                if (vm.ObjType == ObjectivesType.Progressive)
                {   // Mastery string must be unique
                    if (vm.ObjList.Any(s => s.BuildMastery(vm.Model) == vm.ObjModel.BuildMastery(vm.Model) && s.ObjNumber != vm.ObjModel.ObjNumber))
                    {
                        errorMsg = "Objective Mastery clause must be unique";
                    }
                }
                // Edit mode returns here, so the unfiltered checks below, which would match the
                // entry against itself, do not run.
                return errorMsg;
            }

            // Add mode compares the new objective with every existing entry. No uniqueness rule
            // applies to Single.
            if (vm.ObjType == ObjectivesType.Related)
            {   // title must be unique
                if (vm.ObjList.Any(s => s.ObjTitle == vm.ObjModel.ObjTitle))
                {
                    errorMsg = "Objective Title must be unique";
                }
                if (vm.ObjList.Any(s => s.ObjDescription == vm.ObjModel.ObjDescription))
                {
                    errorMsg = "Objective Description must be unique";
                }
            }
            if (vm.ObjType == ObjectivesType.Progressive)
            {   // Mastery string must be unique
                if (vm.ObjList.Any(s => s.BuildMastery(vm.Model) == vm.ObjModel.BuildMastery(vm.Model)))
                {
                    errorMsg = "Objective Mastery clause must be unique";
                }
            }

            return errorMsg;
        }

        /// <summary>
        /// Leaves edit mode without copying the form back into the list, so the selected objective
        /// keeps its stored values. Clearing CurrObjNumber drops the link to that entry, and
        /// BuildBottomList clears the list's selection.
        /// </summary>
        private async void OnObjectiveCancel(object sender, EventArgs e)
        {
			var vm = (GoalItemVM)this.BindingContext;

			vm.CurrObjNumber = string.Empty;
			vm.AddMode = true;
			vm.EditMode = false;
            vm.ViewChanged("AddMode");
            vm.ViewChanged("EditMode");
            BuildBottomList(vm);
            await Task.Yield();
        }

        private async void OnObjectiveUpdate(object sender, EventArgs e)
        {
            var vm = (GoalItemVM)this.BindingContext;

			// ensure entry is valid and unique in edit mode
			string uniqueMsg = ValidateObjective(editMode: true);
            if (uniqueMsg != string.Empty)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Goal Entry", uniqueMsg, "OK");
                });
                return;
            }

			// CurrObjNumber was set by OnListItemSelected when the row was chosen. ObjNumber is
			// not copied below, so the entry keeps its order label.
			var objt = vm.ObjList.Find(s => s.ObjNumber == vm.CurrObjNumber);
            // Fields are copied onto the existing list object instead of replacing it, so its keys
            // and prior values stay as loaded.
            objt.ObjComparator = vm.ObjModel.ObjComparator;
            objt.ObjDescription = vm.ObjModel.ObjDescription;
            objt.ObjTargetDate = vm.ObjModel.ObjTargetDate;
            objt.ObjDurationN1 = vm.ObjModel.ObjDurationN1;
            objt.ObjDurationN2 = vm.ObjModel.ObjDurationN2;
            objt.ObjDurationType = vm.ObjModel.ObjDurationType;
            objt.ObjMasteredFlag = vm.ObjModel.ObjMasteredFlag;
            objt.ObjMeasurementNN = vm.ObjModel.ObjMeasurementNN;
            objt.ObjMeasurementOther = vm.ObjModel.ObjMeasurementOther;
            objt.ObjMeasurementType = vm.ObjModel.ObjMeasurementType;
            objt.ObjRepetitionN1 = vm.ObjModel.ObjRepetitionN1;
            objt.ObjRepetitionN2 = vm.ObjModel.ObjRepetitionN2;
            objt.ObjRepetitionType = vm.ObjModel.ObjRepetitionType;
            objt.ObjTitle = vm.ObjModel.ObjTitle;
			// update mastery clauses
			objt.FinalizeValues();

			// new state is add (remove update and cancel buttons)
			vm.AddMode = true;
			vm.EditMode = false;
            vm.ViewChanged("AddMode");
            vm.ViewChanged("EditMode");
            // The list is rebuilt so the row shows the new title, description or mastery clause.
            BuildBottomList(vm);
            await Task.Yield();
        }

        /// <summary>
        /// Validates the working objective, appends a copy of it to ObjList and redraws the list.
        /// The copy into a new Objective keeps the list entry apart from ObjModel, so later edits
        /// in the form do not change an objective already added.
        /// </summary>
        private async void OnObjectiveAdd(object sender, EventArgs e)
        {
			var vm = (GoalItemVM)this.BindingContext;

			string uniqueMsg = ValidateObjective();
            if (uniqueMsg != string.Empty)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Goal Entry", uniqueMsg, "OK");
                });
                return;
            }

            Objective objt = new Objective();
            objt.ObjComparator = vm.ObjModel.ObjComparator;
            objt.ObjDescription = vm.ObjModel.ObjDescription;
            objt.ObjTargetDate = vm.ObjModel.ObjTargetDate;
            objt.ObjDurationN1 = vm.ObjModel.ObjDurationN1;
            objt.ObjDurationN2 = vm.ObjModel.ObjDurationN2;
            objt.ObjDurationType = vm.ObjModel.ObjDurationType;
            objt.ObjMasteredFlag = vm.ObjModel.ObjMasteredFlag;
            objt.ObjMeasurementNN = vm.ObjModel.ObjMeasurementNN;
            objt.ObjMeasurementOther = vm.ObjModel.ObjMeasurementOther;
            objt.ObjMeasurementType = vm.ObjModel.ObjMeasurementType;
            objt.ObjRepetitionN1 = vm.ObjModel.ObjRepetitionN1;
            objt.ObjRepetitionN2 = vm.ObjModel.ObjRepetitionN2;
            objt.ObjRepetitionType = vm.ObjModel.ObjRepetitionType;
            objt.ObjTitle = vm.ObjModel.ObjTitle;
			// update mastery clauses
			objt.FinalizeValues();
			// update objective number
			objt.ObjNumber = (vm.ObjList.Count + 1).ToString();
            // The number is the 1-based position with an English suffix: an empty list gives "1ST"
            // and three entries give "4TH". Progressive rows show this label, and
            // OnListItemSelected matches on it.
            switch (objt.ObjNumber)
            {
                case "1":
                    objt.ObjNumber += "ST";
                    break;
                case "2":
                    objt.ObjNumber += "ND";
                    break;
                case "3":
                    objt.ObjNumber += "RD";
                    break;
                default:
                    objt.ObjNumber += "TH";
                    break;
            }

            vm.ObjList.Add(objt);
            // BuildBottomList sets HaveObjectives. From then on Tapper blocks type changes, and
            // GoalSave's list check passes.
            BuildBottomList(vm);
            // column headers are reset based on objective type
            if (vm.ObjType == ObjectivesType.Related)
            {
                vm.Col1Header = "Objective Title";
                vm.Col2Header = "Description";
            }
            else
            {   // same for single & progressive
                vm.Col1Header = "Objective Order";
                vm.Col2Header = "Mastery Clause";
            }
            vm.ViewChanged("Col1Header");
            vm.ViewChanged("Col2Header");
            vm.ViewChanged("NotProgressive");

            // disable the ability to change the goal type - 
            // can only change when objectives list is empty
            if (RadioSingle.Text == "⚪")
            {
                // Unselected labels are blanked, not disabled. Tapper reacts only to the hollow
                // circle, so blank labels ignore taps, and the selected label stays visible as the
                // chosen type.
                RadioSingle.Text = string.Empty;
            }
            if (RadioRelated.Text == "⚪")
            {
				RadioRelated.Text = string.Empty;
            }
            if (RadioProgressive.Text == "⚪")
            {
				RadioProgressive.Text = string.Empty ;
            }                                  // Radio options

			await Task.Yield();
        }
        /// <summary>
        /// Rebuilds the list from ObjList as (key, text) pairs: title and description for Related,
        /// order label and mastery clause for Progressive. Item1 is the value OnListItemSelected
        /// uses to find the objective again.
        /// </summary>
        private void BuildBottomList(GoalItemVM vm)
        {
            var tupList = new List<Tuple<string, string>>();
            foreach (Objective lineItem in vm.ObjList)
            {
                Tuple<string, string> tup = null;
                if (vm.ObjType == ObjectivesType.Related)
                {
                    tup = new Tuple<string, string>(lineItem.ObjTitle, lineItem.ObjDescription);
                }
                if (vm.ObjType == ObjectivesType.Progressive)
                {
                    tup = new Tuple<string, string>(lineItem.ObjNumber, lineItem.BuildMastery(vm.Model));
                }
                tupList.Add(tup);
            }
            // determine height for list
            objList.HeightRequest = tupList.Count * 60 + 40;    // 60 is row height - 40 is for column headers
            // set data
            objList.ItemsSource = tupList;
            // clear out the previous selection
            objList.SelectedItem = null;

            // HaveObjectives is set true on every rebuild, whatever the list's length.
            vm.HaveObjectives = true;
            vm.ViewChanged("HaveObjectives");

        }

        /// <summary>
        /// Loads a tapped row into the form for editing. The objective is copied into a new
        /// ObjModel, so changes in the form stay off the list entry until OnObjectiveUpdate copies
        /// them back, and Cancel can discard them.
        /// </summary>
        private async void OnListItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // convert control from Tuple to Objective
            var vm = (GoalItemVM)this.BindingContext;
            if (e.SelectedItem != null)
            {
                Tuple<string, string> tup = (Tuple<string, string>)e.SelectedItem;

                // The match key follows BuildBottomList: ObjNumber for Progressive and ObjTitle
                // for Related. The first match wins, which is why Related titles must be unique.
                Objective objt = null;
                // find the correlating Objective and populate fields
                foreach (Objective item in vm.ObjList)
				{
                    // depending on type Objective is based on ObjNumber or ObjTitle
                    if ((vm.ObjType == ObjectivesType.Progressive && item.ObjNumber == tup.Item1) ||
                        (vm.ObjType == ObjectivesType.Related && item.ObjTitle == tup.Item1))
					{
                        objt = item;
                        break;
					}
                }
                vm.ObjModel = new Objective();
                vm.ObjModel.ObjComparator = objt.ObjComparator;
                vm.ObjModel.ObjDescription = objt.ObjDescription;
                vm.ObjModel.ObjTargetDate = objt.ObjTargetDate;
                vm.ObjModel.ObjDurationN1 = objt.ObjDurationN1;
                vm.ObjModel.ObjDurationN2 = objt.ObjDurationN2;
                vm.ObjModel.ObjDurationType = objt.ObjDurationType;
                // Keys, number and prior values are copied too, so the working copy mirrors the
                // stored entry field for field.
                vm.ObjModel.ObjGoaKey = objt.ObjGoaKey;
                vm.ObjModel.ObjKey = objt.ObjKey;
                vm.ObjModel.ObjMasteredFlag = objt.ObjMasteredFlag;
                vm.ObjModel.ObjMeasurementNN = objt.ObjMeasurementNN;
                vm.ObjModel.ObjMeasurementOther = objt.ObjMeasurementOther;
                vm.ObjModel.ObjMeasurementType = objt.ObjMeasurementType;
                vm.ObjModel.ObjNumber = objt.ObjNumber;
                vm.ObjModel.ObjPrior1 = objt.ObjPrior1;
                vm.ObjModel.ObjPrior2 = objt.ObjPrior2;
                vm.ObjModel.ObjRepetitionN1 = objt.ObjRepetitionN1;
                vm.ObjModel.ObjRepetitionN2 = objt.ObjRepetitionN2;
                vm.ObjModel.ObjRepetitionType = objt.ObjRepetitionType;
                vm.ObjModel.ObjTitle = objt.ObjTitle;

				// if measurement value is not used we get a -1 from the model -- entry control will convert to empty string
				vm.ObjDurN1 = objt.ObjDurationN1.ToString().Replace("-1", "");
                // e.g. a stored -1 becomes an empty box, and 12 shows as "12".
                vm.ObjDurN2 = objt.ObjDurationN2.ToString().Replace("-1", "");
                vm.ObjMeasurementOther = objt.ObjMeasurementOther;
                vm.ObjMeasurementNN = objt.ObjMeasurementNN.ToString().Replace("-1", "");
                vm.ObjRepN1 = objt.ObjRepetitionN1.ToString().Replace("-1", "");
                vm.ObjRepN2 = objt.ObjRepetitionN2.ToString().Replace("-1", "");

				vm.CurrObjNumber = objt.ObjNumber;// need to know which we are editing

				// set the pickers to the values from objt - this will

				// ObjectiveMeasurementType clear ObjMeasumentOther field as appropriate
				vm.ObjectiveMeasurementTypeSelectedIndex = objt.ObjMeasurementType;
                vm.ViewChanged("ObjectiveMeasurementTypeSelectedIndex");

                // As with the measurement type above, each picker index equals the integer code
                // stored on the objective, so the stored value selects the matching picker entry
                // directly.
                vm.ComparatorListSelectedIndex = objt.ObjComparator;
                vm.ViewChanged("ComparatorListSelectedIndex");

                vm.RepetitionListSelectedIndex = objt.ObjRepetitionType;
                vm.ViewChanged("RepetitionListSelectedIndex");

                vm.DurationListSelectedIndex = objt.ObjDurationType;
                vm.ViewChanged("DurationListSelectedIndex");

                // Measurement value - convert a value to something to be displayed
                if (vm.ObjModel.ObjMeasurementType == 0) // Yes/No
                {
                    // Yes/No and Proficiency values are picker choices, so their stored number is
                    // also a picker index. Other measurement types use the text entries set above.
                    vm.YesNoListSelectedIndex = objt.ObjMeasurementNN;
                }
                if (vm.ObjModel.ObjMeasurementType == 2) // Proficiency
                {
                    vm.ProficiencyListSelectedIndex = objt.ObjMeasurementNN;
                }

                // new state is edit (display update and cancel buttons)
                vm.AddMode = false;
                vm.EditMode = true;
                // Every changed property is announced, so the bound controls redraw with the
                // selected objective's values.
                vm.ViewChanged("ObjTitle");
                vm.ViewChanged("ObjDescription");
                vm.ViewChanged("ObjDurN1");
                vm.ViewChanged("ObjDurN2");
                vm.ViewChanged("ObjMeasurementOther");
                vm.ViewChanged("ObjMeasurementNN");
                vm.ViewChanged("ObjRepN1");
                vm.ViewChanged("ObjRepN2");
                vm.ViewChanged("YesNoListSelectedIndex");
                vm.ViewChanged("ProficiencyListSelectedIndex");
                vm.ViewChanged("AddMode");
                vm.ViewChanged("EditMode");
                await Task.Yield();
            }
            await Task.Yield();
        }

        /// <summary>
        /// Shows fixed help text in an alert posted to the main thread.
        /// </summary>
        private async void OnGoalItemHelp(object sender, EventArgs e)
        {

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("The Goal information page lets you add or update goals and objectives.");
            sb.AppendLine("We will capitalize titles and descriptions.");
            sb.AppendLine("The icons on the upper right allow you to save your changes, cancel, give feedback, or view this help information.");

            Device.BeginInvokeOnMainThread(async () =>
            {
                await DisplayAlert("Goal Entry", sb.ToString(), "OK");
            });
            await Task.Yield();
        }

        /// <summary>
        /// Opens the feedback page and tags its view model with this page's name as the source.
        /// </summary>
        private async void OnComment(object sender, EventArgs e)
        {
            FeedbackItem commentPage = new FeedbackItem
            {
                BindingContext = new FeedbackItemVM { FeeSourcePage = "Goal Item" }
            };
            await Navigation.PushAsync(commentPage);
        }
        /// <summary>
        /// TextChanged handler shared by the numeric entries. Text that is not an integer is put
        /// back to the previous text and nothing is stored. An empty box stores -1, the same marker
        /// OnListItemSelected turns back into an empty box. The entry's ClassId picks which
        /// ObjModel field gets the value; an unknown ClassId updates no field but still rebuilds
        /// the mastery clause.
        /// </summary>
        protected virtual void ValidateIntegerEntry(object sender, TextChangedEventArgs e)
        {
            int result = -1;
            if (!string.IsNullOrEmpty(e.NewTextValue))
            {
                // e.g. typing "1a" restores the old text, while "15" stores 15.
                if (!int.TryParse(e.NewTextValue, out result))
                {
                    ((Entry)sender).Text = e.OldTextValue;
                    return;
                }
            }
            // update objective based on entry field
            var vm = (GoalItemVM)this.BindingContext;
            switch (((Entry)sender).ClassId)
            {
                case "ObjMeasurementNN":
                    vm.ObjModel.ObjMeasurementNN = result;
                    break;
                case "ObjRepN1":
                    vm.ObjModel.ObjRepetitionN1 = result;
                    break;
                case "ObjRepN2":
                    vm.ObjModel.ObjRepetitionN2 = result;
                    break;
                case "ObjDurN1":
                    vm.ObjModel.ObjDurationN1 = result;
                    break;
                case "ObjDurN2":
                    vm.ObjModel.ObjDurationN2 = result;
                    break;
            }
            // need to reset mastery clause
            RebuildMastery(sender, e);
        }

        /// <summary>
        /// Event-handler form of the view model's RebuildMastery, so it can be called with a sender
        /// and event args, as ValidateIntegerEntry does after storing a value.
        /// </summary>
        private async void RebuildMastery(object sender, EventArgs e)
        {
            var vm = ((GoalItemVM)this.BindingContext);
            vm.RebuildMastery();
            await Task.Yield();
        }
    }
}
