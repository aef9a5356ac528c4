/*
 * Code-behind for a page that shows one scout advancement and its requirement rows, and lets staff
 * mark the fee paid or a requirement complete. Each toggle builds a stored record from the bound
 * join object, stamps it with the current time and the "STAFF" application property, and hands it
 * to App.Database.SaveAsync. The bound ScoutAdvancementVM must be set before the page appears,
 * because every handler casts BindingContext to it. Its IsBusy flag is shared by the toggle
 * handlers to block re-entry, and its OnCompleteChanged call refreshes the completion display
 * after each change.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CampTrack.Models;
using CampTrack.ViewModels;
using CampTrack.Common;

namespace CampTrack.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScoutAdvancementItem : ContentPage {
        public ScoutAdvancementItem() {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the requirement list and syncs completion state from the database; the .Result
        /// calls block the UI thread until each query finishes.
        /// </summary>
        protected override async void OnAppearing() {
            base.OnAppearing();

            ScoutAdvancementJoin sa = ((ScoutAdvancementVM)this.BindingContext).ScoutAdvancement;
            listView.ItemsSource = App.Database.GetScoutAdvancementRequirementListScout(sa.Id).Result;
            ScoutAdvancementVM item = (ScoutAdvancementVM)BindingContext;
            if (!item.CanSave) {
                ViewHelpers.RemoveSave(this.ToolbarItems);
            }

            // A stored record's IsComplete replaces the in-memory value; when none exists yet, the
            // advancement is given the current week key instead.
            ScoutAdvancement sac = App.Database.FetchScoutAdvancementAsync(item.ScoutAdvancement.Id).Result;
            if (sac != null) {
                item.ScoutAdvancement.IsComplete = sac.IsComplete;
            } else {
                item.Week = App.GetWeekKey();
            }
            item.OnCompleteChanged();

            await Task.Yield();
        }

        /// <summary>
        /// Wraps FeeChange so that overlapping toggles are dropped and any exception is logged and
        /// shown in a dialog rather than escaping the event handler.
        /// </summary>
        public void OnFeeChange(object sender, ToggledEventArgs e) {
            ScoutAdvancementVM item = (ScoutAdvancementVM)BindingContext;
            if (item.IsBusy)
                return;

            item.IsBusy = true;
            try {
                FeeChange(sender, e);
            } catch (Exception ex) {
                App.LogMsg(ex.ToString());
                Utilities.DisplayOk(ex.ToString(), "");
            } finally {
                item.IsBusy = false;
            }
        }

        public async void OnFlagComplete(object sender, ToggledEventArgs e) {
            ScoutAdvancementVM item = (ScoutAdvancementVM)BindingContext;
            // Staff who cannot save get the switch turned back off, and nothing is saved.
            if (!item.CanSave) {
                ((Switch)sender).IsToggled = false;
                return;
            }
            // IsBusy stops re-entry while a toggle is being saved; the Toggled that the reset above
            // raises returns at the permission check.
            if (item.IsBusy)
                return;

            item.IsBusy = true;
            try {
                await Switch_Toggled_Requirement(sender, e);
            } catch (Exception ex) {
                App.LogMsg(ex.ToString());
                Utilities.DisplayOk(ex.ToString(), "");
            } finally {
                item.IsBusy = false;
            }
        }

        /// <summary>
        /// Saves the paid flag, then recomputes completion from the requirement rows.
        /// </summary>
        public void FeeChange(object sender, ToggledEventArgs e) {
            ScoutAdvancementVM svm = (ScoutAdvancementVM)this.BindingContext;
            ScoutAdvancementJoin sa = svm.ScoutAdvancement;
            Switch s = (Switch)sender;

            sa.IsPaid = e.Value;

            // Disinherit yields the storable ScoutAdvancement, which receives the update stamps;
            // on UWP the server time is set to the same local time.
            ScoutAdvancement s1 = sa.Disinherit();
            s1.LastUpdateTime = DateTime.Now;
            s1.LastUpdateUser = (string)Application.Current.Properties["STAFF"];
            if (Device.RuntimePlatform == "UWP") {
                s1.ServerUpdateTime = s1.LastUpdateTime;
            }
            // The returned task is not awaited, so the rollup below runs while the save may still
            // be pending.
            App.Database.SaveAsync(s1);

            if (sa.Id != null) {
                // Requirements are looked up by the first 32 characters of the advancement Id; an
                // Id shorter than 32 characters throws here, and OnFeeChange reports it.
                List<ScoutAdvancementRequirement> lsar = App.Database.GetScoutAdvancementRequirementsGrid(sa.Id.Substring(0, 32)).Result;
                sa.IsComplete = Helpers.RollupHelper.PlumbersRollup(lsar);
            }

            svm.OnCompleteChanged();
        }

        /// <summary>
        /// Opens the requirement detail page for a tapped row that has an Id, wrapping the row in a
        /// new ScoutAdvancementRequirementVM.
        /// </summary>
        private async void OnListItemSelected(object sender, SelectedItemChangedEventArgs e) {
            if (e.SelectedItem != null) {
                ScoutAdvancementRequirementJoin sar = (ScoutAdvancementRequirementJoin)e.SelectedItem;
                if (sar.Id != null) {
                    var scoutAdvancementRequirementPage = new ScoutAdvancementRequirementItem {
                        BindingContext = new ScoutAdvancementRequirementVM(sar)
                    };
                    await Navigation.PushAsync(scoutAdvancementRequirementPage);
                }
            }
        }

        /// <summary>
        /// The switch's BindingContext is the requirement row it sits in, not the page's view
        /// model, so the record saved is that row's requirement.
        /// </summary>
        private async Task Switch_Toggled_Requirement(object sender, ToggledEventArgs e) {
            bool isToggled = e.Value;
            Switch s = (Switch)sender;
            ScoutAdvancementRequirementJoin sarj = (ScoutAdvancementRequirementJoin)s.BindingContext;
            if (sarj == null) {
                return;
            }
            // Only Id, completion and server time are copied from the row; the other fields of the
            // new record keep their defaults.
            ScoutAdvancementRequirement sar = new ScoutAdvancementRequirement {
                Id = sarj.Id,
                IsComplete = isToggled,
                ServerUpdateTime = sarj.ServerUpdateTime
            };
            sar.LastUpdateTime = DateTime.Now;
            sar.LastUpdateUser = (string)Application.Current.Properties["STAFF"];
            if (Device.RuntimePlatform == "UWP") {
                sar.ServerUpdateTime = sar.LastUpdateTime;
            }
            App.Database.SaveAsync(sar);
            ((ScoutAdvancementRequirement)s.BindingContext).IsComplete = isToggled;
            sarj.OnCompleteChanged();

            await Task.Yield();
        }
        /// <summary>
        /// Same save pattern for the advancement itself, copying Advancement, ProgramAreaClass and
        /// Scout so the stored record keeps its links.
        /// </summary>
        private void Switch_Toggled_Advancement(object sender, ToggledEventArgs e) {
            bool isToggled = e.Value;
            Switch s = (Switch)sender;
            ScoutAdvancementVM svm = (ScoutAdvancementVM)s.BindingContext;
            ScoutAdvancementJoin sarj = svm.ScoutAdvancement;
            if (sarj == null) {
                return;
            }
            ScoutAdvancement sar = new ScoutAdvancement {
                Id = sarj.Id,
                IsComplete = isToggled,
                ServerUpdateTime = sarj.ServerUpdateTime,
                Advancement = sarj.Advancement,
                ProgramAreaClass = sarj.ProgramAreaClass,
                Scout = sarj.Scout
            };
            sar.LastUpdateTime = DateTime.Now;
            sar.LastUpdateUser = (string)Application.Current.Properties["STAFF"];
            if (Device.RuntimePlatform == "UWP") {
                sar.ServerUpdateTime = sar.LastUpdateTime;
            }
            App.Database.SaveAsync(sar);
            sarj.IsComplete = isToggled;
            svm.OnCompleteChanged();
        }
    }
}
