/*
 * Builds and runs a class roster for one advancement, using a header grid (hG), a data grid (dG)
 * with one row per enrolled scout and one column per requirement, and a footer grid (fG).
 * OnAppearing lays out the columns once from the view model's requirements and then calls BuildRow
 * for each scout; later appearances only reload the scout picker list. Each cell marks its role
 * through its Text, ClassId and BindingContext. One shared tap recognizer reads those values to
 * flip a requirement or a fee, save the change and recompute completion. The handlers share the
 * view model's IsBusy flag to keep actions from overlapping, and the ShowGrid and ShowSelect flags
 * switch between the grid and the picker list when a scout is enrolled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CampTrack.Models;
using CampTrack.ViewModels;
using CampTrack.Helpers;

namespace CampTrack.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ClassGrid : ContentPage
	{
		#region properties

		/// <summary>
		/// One recognizer is shared by requirement headers, requirement cells and fee cells;
		/// OnAppearing replaces it with one wired to Tapper before any cell is built, and Tapper
		/// tells the cells apart by the tapped label's Text.
		/// </summary>
		TapGestureRecognizer _tapgr = new TapGestureRecognizer();
		/// <summary>
		/// Height of every data row in dG, including the top "Everyone" row that holds the column
		/// switches.
		/// </summary>
		const int _rowHeight = 40;
		/// <summary>
		/// Left and right margin of 5 for the per-column Switch controls.
		/// </summary>
		Thickness _m5050 = new Thickness(5, 0, 5, 0);
		#endregion

		public ClassGrid()
		{
			InitializeComponent();
		}


		/// <summary>
		/// The three grids line up because the name column is 90 wide in each, and every
		/// requirement then adds a 65-wide column to hG, dG and fG in the same order.
		/// </summary>
		protected override async void OnAppearing()
		{
			base.OnAppearing();
			// Only the build below fills hG, so a non-empty header means the page is already
			// built, for example on return from the pushed ScoutItem page; then only the picker
			// list is reloaded in troop order, so newly defined scouts show up.
			if (hG.Children.Count > 0)
			{
				string vWeek = App.GetWeekKey();
				listView.ItemsSource = App.Database.GetScoutList(vWeek, "Troops").Result;
				return;
			}

			var fG = new Grid();

			var vm = (ClassGridVM)BindingContext;
			// The bar moves to 0.1 and 0.15 during layout, then to the fraction of rows built.
			vm.ShowProgress = true;
			double vPerc = 0.1;
			await xamlProgressBar.ProgressTo(vPerc, 0, Easing.Linear);

			//Header
			_tapgr = new TapGestureRecognizer();
			_tapgr.Tapped += Tapper;

			// An 80-tall header row leaves room for the two-line "Name:\nTitle" labels.
			hG.RowDefinitions.Add(new RowDefinition { Height = new GridLength(80, GridUnitType.Absolute) });
			//Data grid, vert scroll
			dG.RowDefinitions.Add(new RowDefinition { Height = new GridLength(_rowHeight, GridUnitType.Absolute) });
			

			fG.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute) });
			fG.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10, GridUnitType.Absolute) });


			hG.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90, GridUnitType.Absolute) });
			dG.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90, GridUnitType.Absolute) });
			fG.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90, GridUnitType.Absolute) });



			var btnAdd = new Button
			{
				Text = "Add Scout",
				FontSize = 12,
				BackgroundColor = (Color)Application.Current.Resources["NavBarTextColor"],
				BorderColor=(Color)Application.Current.Resources["DarkBlue"],
				CornerRadius = 15,
				BorderWidth = 3,
				TextColor = (Color)Application.Current.Resources["DarkBlue"],
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Start,
			};

			//top left corner
			//at startup, you can not add unless vm canenroll is true
			btnAdd.Clicked += AddScoutOnClick;
			// Without CanEnroll the Add Scout button stays disabled, and BuildRow disables every
			// drop button the same way.
			if (! vm.CanEnroll )
			{
				btnAdd.IsEnabled = false;
			}
			hG.Children.Add(btnAdd, 0, 0);

			//Footnote
			var fL = new Label
			{
				Text = "*Complete",
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Start
			};
			fG.Children.Add(fL, 0, 0);

			vPerc = 0.15;
			await xamlProgressBar.ProgressTo(vPerc, 0, Easing.Linear);

			//headers
			vm.NonGroupCols = new List<int>();
			// TotalCols counts the columns placed so far, starting at 1 for the name column, so
			// each requirement lands at column TotalCols and the cell ClassIds set in BuildRow
			// match it.
			vm.TotalCols = 1;
			foreach (AdvancementRequirement ar in vm.AdvancementRequirements)
			{
				dG.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(65, GridUnitType.Absolute) });
				hG.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(65, GridUnitType.Absolute) });
				fG.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(65, GridUnitType.Absolute) });

				var hLb = new Label
				{
					LineBreakMode = LineBreakMode.WordWrap,
					Rotation = 0,
					Text = ar.Name + ":\n" + ar.Title,
					VerticalTextAlignment = TextAlignment.Start,
					HorizontalTextAlignment = TextAlignment.Start
				};
				// Only requirement headers get the recognizer; Tapper splits this text back into
				// the requirement name to show its description.
				hLb.GestureRecognizers.Add(_tapgr);

				hLb.SetValue(Grid.ColumnProperty, vm.TotalCols);
				hG.Children.Add(hLb);
				//foot remarks
				var fLb = new Label
				{
					LineBreakMode = LineBreakMode.WordWrap,
					Rotation = 0,
					Text = ar.Name,
					VerticalOptions = LayoutOptions.Start,
					HorizontalOptions = LayoutOptions.Center

				};
				fG.Children.Add(fLb, vm.TotalCols, 0);

				// Only requirements with NumberNeeded of zero get a Switch in row 0 and an entry
				// in NonGroupCols; BuildRow shows read-only summary marks in the other columns.
				if (ar.NumberNeeded == 0)
				{
					// The switch's BindingContext is its column index, which WrappedToggleCol
					// reads to find the cells to tick.
					var toggle = new Switch
					{
						// Setting a custom On Color.
						OnColor = Color.Green,
						IsToggled = false,
						BindingContext = vm.TotalCols,
						Margin= _m5050
					};
					toggle.Toggled += OnToggleCol;
					if (! vm.CanSave)
					{
						toggle.IsEnabled = false;
					}
					dG.Children.Add(toggle, vm.TotalCols, 0);
					vm.NonGroupCols.Add(vm.TotalCols);
				}
				vm.TotalCols += 1;
			}

			// Worked example: with 3 requirements and a fee, TotalCols ends at 6, giving
			// requirements 1–3, the fee at 4 (TotalCols − 2) and drop at 5 (TotalCols − 1);
			// without a fee it ends at 5 and drop is at 4.
			if (vm.Advancement.HasFee)
			{
				dG.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(65, GridUnitType.Absolute) });
				vm.TotalCols += 1;
				var hLb = new Label
				{
					LineBreakMode = LineBreakMode.WordWrap,
					Text = "\nFee Paid",
					VerticalOptions = LayoutOptions.Start,
					HorizontalOptions = LayoutOptions.Start,
				};
				hG.Children.Add(hLb, vm.TotalCols - 1, 0);
			}

			//need to add drop column so data rows binds with it
			dG.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90, GridUnitType.Absolute) });
			vm.TotalCols += 1;
			//Drop Header
			var dLb = new Label
			{
				LineBreakMode = LineBreakMode.WordWrap,
				Text = "\nDrop Scout",
				VerticalTextAlignment = TextAlignment.Start,
				HorizontalTextAlignment = TextAlignment.Start
			};
			hG.Children.Add(dLb, vm.TotalCols - 1, 0);

			//define complete text
			var fL1 = new Label
			{
				Text = "Everyone",
				FontAttributes = FontAttributes.Bold,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Start
			};
			// The "Everyone" label has no BindingContext of its own, so it inherits the page's
			// view model.
			dG.Children.Add(fL1, 0, 0);

			//rows
			vm.TotalRows = 1;
			// TotalRows starts at 1 because row 0 holds the switches, and BuildRow advances it.
			// With 4 scouts the bar steps through 0.25, 0.5, 0.75 and 1.0.
			foreach (ScoutAdvancementJoin sa in vm.ScoutAdvancements)
			{
				vPerc = (double)vm.TotalRows / (double)vm.ScoutAdvancements.Count;
				await xamlProgressBar.ProgressTo(vPerc, 0, Easing.Linear);
				BuildRow(sa, vm);
			}

			GridStack.Children.Add(fG);

			vm.ShowProgress = false;
			// Hides the progress bar and notifies the view that progress state changed.
			vm.OnProgressChanged();

			await Task.Yield();
		}

        /// <summary>
        /// Appends one scout row at row TotalRows and then advances TotalRows; the row's
        /// requirement states come from ScoutAdvancementRequirements[TotalRows − 1], so that list
        /// needs one entry per row, in row order, before this is called.
        /// </summary>
        public void BuildRow(ScoutAdvancementJoin sa, ClassGridVM vm)
		{
			dG.RowDefinitions.Add(new RowDefinition { Height = new GridLength(_rowHeight, GridUnitType.Absolute) });


			string scoutName = sa.ScoutName;
			// The asterisk matches the "*Complete" footnote; OnFeeButtonTap strips it and adds it
			// back after a rollup.
			if (sa.IsComplete)
			{
				scoutName += "*";
			}
			// The name label gets no BindingContext, so it inherits the ClassGridVM;
			// OnFeeButtonTap relies on that to find this row's name label among dG.Children.
			var nameLabel = new Label
			{
				Text = scoutName,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Start
			};
			dG.Children.Add(nameLabel,0, vm.TotalRows);

			// The drop button shows the text up to the first space, so "Sam Lee" becomes "Sam"; a
			// name with no space is used whole.
			string fName = sa.ScoutName;
			int idx = fName.IndexOf(" ");
			if (idx != -1)
			{
				fName =  sa.ScoutName.Substring(0, idx);
			}

			var removeButton = new Button
			{
				Text =  fName,
				FontSize = 10,
				BackgroundColor= (Color)Application.Current.Resources["NavBarTextColor"],
				BorderColor= (Color)Application.Current.Resources["DarkBlue"],
				CornerRadius = 15,
				BorderWidth = 3,
				TextColor = (Color)Application.Current.Resources["DarkBlue"],
	
				VerticalOptions = LayoutOptions.Center,
				BindingContext = sa,
				//Name the button. Reference the row that it was pressed on later
				ClassId = "R" + vm.TotalRows.ToString()
			};
			// The "R" prefix lets WrappedToggleCol skip these buttons and lets the drop handlers
			// parse the row number after it.
			removeButton.Clicked += DropScoutOnClick;
			//add every SAR
			int reqCol = 1;
			foreach (ScoutAdvancementRequirement sar in vm.ScoutAdvancementRequirements[vm.TotalRows -1])
			{
				Label l = new Label
				{
					Text = "☐",
					BackgroundColor = Color.Transparent,
					ClassId = reqCol.ToString(),
					BindingContext = sar,
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalTextAlignment = TextAlignment.Center
				};
				// A checked box is drawn at size 16 and an unchecked one at 24; OnSarButtonTap
				// keeps the same sizes when it flips a cell.
				if (sar.IsComplete)
				{
					l.Text = "☑";
					//smaller box
					l.FontSize = 16;
				}
				else
				{
					//larger unchecked
					l.FontSize = 24;
				}
				// Cells are tappable only with CanSave; without it they are display only.
				if (vm.CanSave)
				{
					l.GestureRecognizers.Add(_tapgr);
				}

				//summary version for grouped requirements
				Label l2 = new Label
				{
					Text = "☐",
					BackgroundColor = Color.Transparent,
					ClassId = reqCol.ToString(),
					BindingContext = sar,
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalTextAlignment = TextAlignment.Center,
					FontSize = 20
				};

				if (sar.IsComplete)
				{
					l2.Text = "☑";
				}

				// Switch columns get the tappable checkbox. Grouped columns get l2 as a tick or
				// blank with no recognizer, so those cells change only through the rollup.
				if (vm.NonGroupCols.Contains(reqCol))
				{
					//column is not associated with a requirement group
					dG.Children.Add(l, reqCol, vm.TotalRows);
				}
				else
				{
					if (sar.IsComplete)
					{
						l2.Text = "✓";
					}
					else
					{
						l2.Text = String.Empty;
					}
					dG.Children.Add(l2, reqCol, vm.TotalRows);
				}
				reqCol++;
			}

			//Fee cell
			if (vm.Advancement.HasFee)
			{
				// The fee cell's ClassId is its row number, not a column, and its BindingContext
				// is the scout's join record; OnFeeButtonTap parses that row number and
				// WrappedDropScout renumbers it.
				Label fefo = new Label
				{
					Text = "◯",
					BackgroundColor = Color.Transparent,
					ClassId = vm.TotalRows.ToString(),
					BindingContext = sa,
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalTextAlignment = TextAlignment.Center,
					FontSize = 18
				};
				if (sa.IsPaid)
				{
					fefo.FontSize = 20;
					fefo.Text = "$";
				}
				if (vm.CanSave)
				{
					fefo.GestureRecognizers.Add(_tapgr);
				}
				
				// The fee column sits just before the drop column, at TotalCols − 2.
				dG.Children.Add(fefo, vm.TotalCols - 2, vm.TotalRows);
			}
			//put this last after the rollup for fee
			if (!vm.CanEnroll)
			{
				removeButton.IsEnabled = false;
			}
			dG.Children.Add(removeButton, vm.TotalCols - 1, vm.TotalRows);
			vm.TotalRows += 1;
		}

		/// <summary>
		/// Chooses an action by the tapped label's text: "✓" is ignored, checkbox glyphs mean a
		/// requirement cell, "$" or "◯" mean a fee cell, and anything else is read as a header.
		/// IsBusy is set here and cleared in finally, so the tap methods called from here run
		/// inside the same busy window.
		/// </summary>
		private async void Tapper(object sender, EventArgs e)
		{
			//check permissions
			var tvm = (ClassGridVM)BindingContext;
			if (tvm.IsBusy)
			{
				return;
			}
			tvm.IsBusy = true;
			try
			{
				var cell = (BindableObject)sender;
				Label l = (Label)cell;
				var reqNo = l.Text;



                if (reqNo == "✓")
				{
					//don't allow tap on summary cell
					return;
				}

				//single-cell sar clicked
				if (reqNo == "☐" || reqNo == "☑")
				{
					ScoutAdvancementRequirement sar = (ScoutAdvancementRequirement)cell.BindingContext;

					// Unchecking within 5 minutes of the last update needs only CanSave, while an
					// older tick needs CanUnSave and a confirmation; for example, 3 minutes asks
					// nothing more and 10 minutes prompts. Checking an empty box passes straight
					// through, and all of these checks are skipped while InRollup is set.
					if (reqNo == "☑" && ! tvm.InRollup)
					{
						int vMinutes = Common.Utilities.MinutesSinceLastUpdate(sar.LastUpdateTime);
						if (vMinutes > 5)
						{
							if (! tvm.CanUnSave)
							{
								await DisplayAlert("You do not have permission to UnSet", "", "OK");
								return;
							}
							//ask if you really want to unset this
							var acc = await DisplayAlert("Are you sure?", "Requirement will be flagged incomplete", "Yes", "Cancel");
							if (!acc)
							{
								return;
							}
						}
						else
						{
							if (! tvm.CanSave)
							{
								await DisplayAlert("You do not have permission to Set", "", "OK");
								return;
							}
						}
					}
					OnSarButtonTap(sender, e);
					return;
				}

				//fee cell
				if (reqNo == "$" || reqNo == "◯")
				{
					ScoutAdvancement s = (ScoutAdvancement)cell.BindingContext;
					// Fee cells follow the same rule with a 1-minute window: unmarking an older
					// payment needs CanUnSave and a confirmation.
					if (reqNo == "$")
					{
						int vMinutes = Common.Utilities.MinutesSinceLastUpdate(s.LastUpdateTime);
						if (vMinutes > 1)
						{
							if (!tvm.CanUnSave)
							{
								await DisplayAlert("You do not have permission to UnSet", "", "OK");
								return;
							}
							//ask if you really want to unset this
							var acc = await DisplayAlert("Are you sure?", "Fee will be flagged unpaid", "Yes", "Cancel");
							if (!acc)
							{
								return;
							}
						}
						else
						{
							if (!tvm.CanSave)
							{
								await DisplayAlert("You do not have permission to Set", "", "OK");
								return;
							}
						}
					}
					OnFeeButtonTap(sender, e);
					return;
				}

				//it is a header from a column
				//strip out new lines from the end
				if (reqNo.Contains("\n"))
				{
					string[] split = reqNo.Split(new Char[] { '\n' });
					reqNo = split[0].TrimEnd(new Char[] { ':' });
				}

				// Takes the first requirement with that name; when nothing matches, nothing is
				// shown.
				var ar1 = tvm.AdvancementRequirements.FirstOrDefault(a => a.Name == reqNo);
				if (ar1 != null)
				{
					Device.BeginInvokeOnMainThread(async () =>
					{
						await DisplayAlert(reqNo, ar1.Description, "OK");
					});
				}

			}
            catch (Exception ex)
            {
				// Errors are logged and shown to the user, and the finally block still clears
				// IsBusy.
				App.LogMsg(ex.ToString());
				Common.Utilities.DisplayOk(ex.ToString(), "");

            }
			finally
			{
				tvm.IsBusy = false;
			}

			return;
		}

		/// <summary>
		/// Flips the fee state shown by the label's glyph, stamps and saves the record, then
		/// recomputes the row's completion from its requirement list.
		/// </summary>
		public void OnFeeButtonTap(object sender, EventArgs e)
		{
			var vm = (ClassGridVM)BindingContext;
			var b = (BindableObject)sender;
			var l = (Label)b;
			var sa = (ScoutAdvancement)b.BindingContext;
			if (l.Text == "$")
			{
				//turn fee off
				sa.IsPaid = false;
				l.Text = "◯";
				l.FontSize = 18;
			}
			else
			{
				//turn fee on
				sa.IsPaid = true;
				l.Text = "$";
				l.FontSize = 20;
			}
			sa.LastUpdateTime = DateTime.Now;
			// The staff name is read from the application properties under "STAFF" and cast to
			// string.
			sa.LastUpdateUser = (string)Application.Current.Properties["STAFF"];
			//also set server time so sync will pick it up
			if (Device.RuntimePlatform == "UWP")
			{
				sa.ServerUpdateTime = sa.LastUpdateTime;
			}
			// BindingContext is the join record set in BuildRow; the result of Disinherit is
			// saved, not the join itself. SaveAsync is not awaited, so the screen updates before
			// the write finishes.
			var localsa = ((ScoutAdvancementJoin)sa).Disinherit();
			App.Database.SaveAsync(localsa);

			var cell = (BindableObject)sender;
			Label vL = (Label)cell;

			// The row number indexes the requirement lists one lower; for example, row 3 reads
			// index 2.
			int row = int.Parse(vL.ClassId);
			//rollup only for toggling Complete row
			bool rollup = RollupHelper.PlumbersRollup(vm.ScoutAdvancementRequirements[row - 1]);

			//we've changed a row, remove the asterix of incomplete in the name on that row
			var objList = dG.Children;
            var sarIdx = objList.IndexOf(vL);

            // Walks back from the fee cell to the nearest earlier child whose BindingContext is
            // ClassGridVM. That child is the row's name label, the only such child BuildRow adds,
            // and it is added first in each row.
            Label n = null;
            for (int i = sarIdx; i > 0; i--)
            {
                var o = objList[i];
                if (o.BindingContext.GetType() == typeof(ClassGridVM))
                {
                    n = (Label)objList[i];
                    break;
                }
            }
            // Stripping first and adding back only on success keeps at most one asterisk, with
            // IsComplete set to match.
            n.Text = n.Text.TrimEnd(new Char[] { '*' });
            sa.IsComplete = false;

			if (rollup)
			{
				n.Text += "*";
				sa.IsComplete = true;
			}

		}

		/// <summary>
		/// Flips one requirement cell, stamps and saves it, then passes the cell's index in
		/// dG.Children to RollupHelper.Rollup together with the grid. WrappedToggleCol also calls
		/// this for each unchecked cell in a column.
		/// </summary>
		public void OnSarButtonTap(object sender, EventArgs e)
		{
			var vm = (ClassGridVM)BindingContext;
			var b = (BindableObject)sender;
			var l = (Label)b;
			var sar = (ScoutAdvancementRequirement)b.BindingContext;
			if (l.Text == "☑")
			{
				//turn requirement off
				sar.IsComplete = false;
				l.Text = "☐";
				l.FontSize = 24;
			}
			else
			{
				//turn requirement on
				sar.IsComplete = true;
				l.Text = "☑";
				l.FontSize = 16;
			}
			sar.LastUpdateTime = DateTime.Now;
			sar.LastUpdateUser = (string)Application.Current.Properties["STAFF"];
			//also set server time so sync will pick it up
			if (Device.RuntimePlatform == "UWP")
			{
				sar.ServerUpdateTime = sar.LastUpdateTime;
			}
			App.Database.SaveAsync(sar);

			var cell = (BindableObject)sender;
			Label vL = (Label)cell;

			//we've changed a row
			//rollup all
			var objList = dG.Children;

			var sarIdx = objList.IndexOf(vL);

			// InRollup stays true for the length of the Rollup call, and Tapper skips its uncheck
			// permission checks while it is set.
			vm.InRollup = true;
			bool rollup = RollupHelper.Rollup(dG, sarIdx,vm.AdvancementRequirements, vm.Advancement);
			if (!rollup)
            {
                // The failure alert is queued on the main thread, and InRollup is reset either
                // way.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Requirements Rollup failed", "", "OK");
                });
            }
			vm.InRollup = false;
		}



		/// <summary>
		/// Switches from the grid to the picker list. Each click adds a "Define New Scout" toolbar
		/// item, which RemoveDefineNewScout takes away on selection or cancel.
		/// </summary>
		public void AddScoutOnClick(object sender, EventArgs e)
		{
			ToolbarItem tbi = new ToolbarItem()
			{
				Text = "Define New Scout",
				Icon = "add.png"
			};
			tbi.Clicked += OnItemAdded;
			base.ToolbarItems.Add(tbi);

			// The button has no BindingContext of its own, so it inherits the page's view model.
			var vm = (ClassGridVM)((Button)sender).BindingContext;
			vm.ShowGrid = false;
			//fetch all scouts
			string vWeek = App.GetWeekKey();
			// Result blocks until the scout list has loaded.
			listView.ItemsSource = App.Database.GetScoutList(vWeek, "Troops").Result;
			vm.ShowSelect = true;
			vm.OnViewChanged();
		}

		/// <summary>
		/// Asks for confirmation using the button's first-name text, then hands off to
		/// WrappedDropScout.
		/// </summary>
		private async void DropScoutOnClick(object sender, EventArgs e)
		{
			//check permissions
			var tvm = (ClassGridVM)BindingContext;
			if (tvm.IsBusy)
			{
				return;
			}
			tvm.IsBusy = true;
			try
			{
				var b = (Button)sender;
				var p = (ClassGridVM)b.Parent.BindingContext;
				var dropRow = int.Parse(b.ClassId.Substring(1));

				//ask if you really want to drop this scout
				var acc = await DisplayAlert("Are you sure?", b.Text + " will be dropped from the class", "Yes", "Cancel");
				if (!acc)
				{
					return;
				}
				WrappedDropScout(sender, e);
			}
			catch (Exception ex)
            {
				App.LogMsg(ex.ToString());
				Common.Utilities.DisplayOk(ex.ToString(), "");
			}
			finally
			{
				tvm.IsBusy = false;
			}
		}

		/// <summary>
		/// Unassigns the scout from this class in the database, then removes the row from dG and
		/// closes the gap.
		/// </summary>
		public void WrappedDropScout(object sender, EventArgs e)
		{
			var b = (BindableObject)sender;
			var btn = (Button)b;
			var p = (ClassGridVM)btn.Parent.BindingContext;
			var dropRow = int.Parse(btn.ClassId.Substring(1));
			//get the scoutjoin that was selected
			var sa = (ScoutAdvancementJoin)b.BindingContext;
			//find the scoutadv the hardway
			var joinsa = App.Database.FetchScoutAdvancementAsync(sa.Scout, sa.Advancement);
			var dropsa = joinsa.Result;
			// Clearing ProgramAreaClass detaches the record from this class; the advancement
			// record itself is kept and saved.
			dropsa.ProgramAreaClass = null;
			//and an extra time for cheap measure
			dropsa.ProgramAreaClass = null;
			//update sync pulse
			dropsa.LastUpdateTime = DateTime.Now;
			dropsa.LastUpdateUser = (string)Application.Current.Properties["STAFF"];
			//put this back in the version we got from the db
			dropsa.ServerUpdateTime = sa.ServerUpdateTime;
			if (Device.RuntimePlatform == "UWP")
			{
				dropsa.ServerUpdateTime = dropsa.LastUpdateTime;
			}
			App.Database.SaveAsync(dropsa);

			//remove cells from dropped row
			var children = dG.Children.ToList();
			foreach (Xamarin.Forms.View child in children.Where(child => Grid.GetRow(child) == dropRow))
				dG.Children.Remove(child);

			//Move rows below up
			foreach (Xamarin.Forms.View child in children.Where(child => Grid.GetRow(child) > dropRow))
			{
				// Example: dropping row 2 of 4 moves row 3 to 2 and row 4 to 3, turns "R3" into
				// "R2" and a fee ClassId "4" into "3". Requirement cell ClassIds are column
				// numbers, so they stay as they are.
				int rNo = Grid.GetRow(child);
				Grid.SetRow(child, rNo - 1);
				if (child.ClassId != null)
				{
					if (child.ClassId.StartsWith("R"))
					{
						child.ClassId = "R" + (int.Parse(child.ClassId.Substring(1)) - 1).ToString();
					}
					else if (child.BindingContext is ScoutAdvancement)
					{
						// The fee cell's ClassId is its row, read by OnFeeButtonTap.
						child.ClassId = (rNo - 1).ToString();
					}
				}
			}


			//reduce the row count
			dG.RowDefinitions.Remove(
				dG.RowDefinitions[
					dG.RowDefinitions.Count - 1]
					);

			// TotalRows drops by one, for example from 5 to 4, so the next BuildRow appends at the
			// new last row.
			p.DropScout(sa);
			p.TotalRows -= 1;
		}

		/// <summary>
		/// Turning a column switch on asks whether to mark that requirement complete for every
		/// scout. The switch is always set back to off, so it works like a button.
		/// </summary>
		private async void OnToggleCol(object sender, ToggledEventArgs e)
		{

			//check permissions
			var tvm = (ClassGridVM)BindingContext;
			if (tvm.IsBusy)
			{
				return;
			}
			tvm.IsBusy = true;
			try
			{
				//toggle is a header cell which will cause all cells in column to be flipped
				var b = (BindableObject)sender;
				var toggledSwitch = (Switch)b;
				// Events with the switch turned off do nothing, including the one raised when the
				// switch is reset below.
				if (!e.Value)
				{
					//do nothing
					return;
				}

				//ask if you really want to complete the requirement for all
				bool acc = await DisplayAlert("Are you sure?", "Requirement will be flagged complete for all scouts", "Yes", "Cancel");
				// Resetting raises Toggled again while IsBusy is still true, so that nested call
				// returns at the busy check.
				toggledSwitch.IsToggled = false;
				if (!acc)
				{
					return;
				}

				WrappedToggleCol(sender, e);
			}
			catch (Exception ex)
            {
				App.LogMsg(ex.ToString());
				Common.Utilities.DisplayOk(ex.ToString(), "");
			}
			finally
			{
				tvm.IsBusy = false;
			}
		}

		/// <summary>
		/// Takes the column from the switch's BindingContext and taps each unchecked requirement
		/// cell whose ClassId matches it, so each one is saved and rolled up. Checked cells are
		/// skipped, so this never unchecks anything.
		/// </summary>
		public void WrappedToggleCol(object sender, ToggledEventArgs e)
        {
			var b = (BindableObject)sender;
			int vCol = (int)b.BindingContext;

			//loop through all scout Columns

			foreach (Xamarin.Forms.View v in dG.Children)
			{
				// Name labels, the "Everyone" label and the switches have no ClassId and are
				// passed over.
				if (v.ClassId != null)
				{
					if (v.ClassId.StartsWith("R"))
					{
						continue;
					}
					int id = int.Parse(v.ClassId);
					if (id == vCol)
					{
						//sarRequirement cell
						var l = (Label)v;

						// Fee cells carry their row as ClassId, so only requirement cells are tapped.
						if (l.Text != "☑" && l.BindingContext is ScoutAdvancementRequirement)
						{
							OnSarButtonTap(l, e);
						}
					}
				}
			}
        }

		/// <summary>
		/// The first letter of the button text picks the order: "T" for troops, "S" for scouts, "L"
		/// for last name. Any other letter leaves the list unchanged.
		/// </summary>
		private async void SortClickedCol(object sender, EventArgs e)
		{

			//check permissions
			var tvm = (ClassGridVM)BindingContext;
			if (tvm.IsBusy)
			{
				return;
			}
			tvm.IsBusy = true;
			try
			{
				string week = App.GetWeekKey();
                string hdr = ((Button)sender).Text.Substring(0, 1);

                if (hdr == "T")
                {
                    listView.ItemsSource = App.Database.GetScoutList(week, "Troops").Result;
                }
				if (hdr == "S")
				{
					listView.ItemsSource = App.Database.GetScoutList(week, "Scouts").Result;
				}
				if (hdr == "L")
				{
					listView.ItemsSource = App.Database.GetScoutList(week, "LastName").Result;
				}

				await Task.Yield();
			}
            catch (Exception ex)
            {
				App.LogMsg(ex.ToString());
				Common.Utilities.DisplayOk(ex.ToString(), "");

			}
			finally
			{
				tvm.IsBusy = false;
			}

		}

		/// <summary>
		/// Works only while the picker list is shown; the pushed ScoutItem page starts with an
		/// empty ScoutVM, and OnAppearing reloads the list on return.
		/// </summary>
		private async void OnItemAdded(object sender, EventArgs e)
		{
			//verify setting add properties
			var viewModel = (ClassGridVM)BindingContext;
			if (!viewModel.ShowSelect)
			{
				await DisplayAlert("You can only create a Scout when reviewing the scout list; click Add Scout first.", "", "OK");
				return;
			}

			await Navigation.PushAsync(
				new ScoutItem
				{
					BindingContext = new ScoutVM()
				});
		}

		/// <summary>
		/// Guards against overlapping actions with IsBusy and turns errors into a logged message
		/// and an alert.
		/// </summary>
		private void OnListItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			//check permissions
			var tvm = (ClassGridVM)BindingContext;
			if (tvm.IsBusy)
			{
				return;
			}
			tvm.IsBusy = true;
			try
			{
				WrappedListItemSelected(sender, e);
			}
			catch (Exception ex)
            {
				App.LogMsg(ex.ToString());
				Common.Utilities.DisplayOk(ex.ToString(), "");
			}
			finally
			{
				tvm.IsBusy = false;
			}
		}

		private void WrappedListItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			// SelectedItem is null when the selection is cleared, and then nothing happens.
			if (e.SelectedItem != null)
			{
				var joinItem = (ScoutJoin)e.SelectedItem;

				//check if the scout already exists in this class, and show warning if so
				var cev = (ClassGridVM)((ListView)sender).BindingContext;
				// A scout already in the class is recognised by matching its join record's Scout
				// key against the picked item's Id.
				if (cev.ScoutAdvancements.Any(s => s.Scout == joinItem.Id))
				{
					Device.BeginInvokeOnMainThread(async () =>
					{
						await DisplayAlert("Scout is already in class", "", "OK");
					});
					return;
				}

				// brandNew decides whether the requirement list is built fresh or loaded from the
				// database.
				bool brandNew = true;

				//check if the scout already has this advancement, possibly in another class
				ScoutAdvancement saEx = App.Database.FetchScoutAdvancementAsync(
					joinItem.Id, cev.AdvancementKey).Result;

				try
				{
					App.Database.BeginTransaction();
				


					// An existing record, possibly from another class, is moved to this class, and
					// its recorded requirement progress is loaded below instead of being rebuilt.
					if (saEx != null)
					{
						//move scout over from previous class
						saEx.ProgramAreaClass = cev.ProgramAreaClass;
						saEx.LastUpdateTime = DateTime.Now;
						saEx.LastUpdateUser = (string)Application.Current.Properties["STAFF"];
						if (Device.RuntimePlatform == "UWP")
						{
							saEx.ServerUpdateTime = saEx.LastUpdateTime;
						}
						//we know the scout is in this scout advancement already
						brandNew = false;
						App.Database.SaveAsync(saEx);
					}
					else
					{

						saEx = new ScoutAdvancement
						{
							LastUpdateTime = DateTime.Now,
							LastUpdateUser = (string)Application.Current.Properties["STAFF"],
							Advancement = cev.AdvancementKey,
							IsComplete = false,
							ProgramAreaClass = cev.ProgramAreaClass,
							Scout = joinItem.Id
						};

						// A new record is tagged with the current week key.
						var vWeek = App.GetWeekKey();
						saEx.Week = vWeek;

						if (Device.RuntimePlatform == "UWP")
						{
							saEx.ServerUpdateTime = saEx.LastUpdateTime;
						}
						App.Database.SaveAsync(saEx);



					}



					//populate the ScoutAdvancementJoinCache, ScoutAdvancementRequirementsGridCache, and add the row.
					var sajoin = new ScoutAdvancementJoin
					{
						LastUpdateTime = saEx.LastUpdateTime,
						LastUpdateUser = saEx.LastUpdateUser,
						Advancement = saEx.Advancement,
						IsComplete = saEx.IsComplete,
						ProgramAreaClass = saEx.ProgramAreaClass,
						ScoutName = joinItem.Name,
						Scout = saEx.Scout,
						Id = saEx.Id,
						Week = saEx.Week,
						ServerUpdateTime = saEx.ServerUpdateTime
					};
					// ScoutAdvancements and ScoutAdvancementRequirements are both appended before
					// BuildRow, which reads the new requirement list at TotalRows − 1.
					cev.ScoutAdvancements.Add(sajoin);


					string vId = saEx.Id;
					List<ScoutAdvancementRequirement> outSars;

					if (brandNew)
					{
						outSars = RollupHelper.BuildSars(vId, cev.AdvancementRequirements);
					}
					else
					{
						var sarTask = App.Database.GetScoutAdvancementRequirementsGrid(vId);
						outSars = sarTask.Result;
					}
					cev.ScoutAdvancementRequirements.Add(outSars);


					BuildRow(sajoin, cev);


					// The commit comes after the row is built. Any exception rolls back and is
					// swallowed, and the view still returns to the grid below.
					App.Database.CommitTransaction();
				}
				catch
				{
					App.Database.RollbackTransaction();
                }

				cev.ShowGrid = true;
				cev.ShowSelect = false;
				//remove the addnewscout tool bar item
				ViewHelpers.RemoveDefineNewScout(base.ToolbarItems);
				cev.OnViewChanged();
			}
		}


		/// <summary>
		/// Leaves the picker without enrolling anyone, with the same view switch and toolbar
		/// cleanup as a selection.
		/// </summary>
		private void OnCancelClicked(object sender, EventArgs e)
		{
			var cev = (ClassGridVM)((Button)sender).BindingContext;
			cev.ShowGrid = true;
			cev.ShowSelect = false;
			//remove the addnewscout tool bar item
			ViewHelpers.RemoveDefineNewScout(base.ToolbarItems);
			cev.OnViewChanged();
		}



	}
}
