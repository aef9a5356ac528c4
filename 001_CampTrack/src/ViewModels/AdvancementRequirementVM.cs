/*
 * Wraps one AdvancementRequirement row for an edit page and maps each picker index to the value
 * the row stores. A constructor either starts a new row, stamped with the current staff name, or
 * reloads the stored row by Id; either way ConstructorInit then loads the active advancements so
 * the picker index and the model's Advancement Id stay in step. NumberNeeded is stored as the
 * picker index itself, and each day picker stores a name from Days. ProcessSave stamps the update
 * time and user, saves the row and pops the page, while ProcessOther reads the name, title and
 * description aloud.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CampTrack.Common;
using CampTrack.Helpers;
using CampTrack.Models;
using Xamarin.Forms;

namespace CampTrack.ViewModels
{
    /// <summary>
    /// Editor for a requirement: offered at camp, lesson plan hour and block days, and title.
    /// </summary>
    public class AdvancementRequirementVM : BaseViewModel
    {
        /// <summary>
        /// The row being edited; every property reads and writes this object directly, and
        /// ProcessSave saves this same instance.
        /// </summary>
        AdvancementRequirement _model;
        /// <summary>
        /// Kept in the same order as _advancementNames, so one picker index gives both the shown
        /// name and the Id to store.
        /// </summary>
        List<Advancement> _advancements;
        List<string> _advancementNames;
        int _advancementSelectedIndex;

        public HeaderModel HeaderModel { get; set; }

        public AdvancementRequirementVM()
        {
            // Its StaffName seeds LastUpdateUser on a new row; ProcessSave later overwrites it
            // from the "STAFF" property.
            HeaderModel = new HeaderModel((App)Application.Current);
            _model = new AdvancementRequirement();
            _model.LastUpdateTime = DateTime.Now;
            _model.LastUpdateUser = HeaderModel.StaffName;
            ConstructorInit();
        }

        public AdvancementRequirementVM(AdvancementRequirement model)
        {
            HeaderModel = new HeaderModel((App)Application.Current);
            // The list hands in AdvancementRequirementJoin rows, which SaveAsync cannot store, so
            // the plain row is reloaded by Id.
            _model = App.Database.FetchAdvancementRequirementAsync(model.Id).Result;
            ConstructorInit();
        }

        void ConstructorInit()
        {
            // Only active advancements are offered, and .Result waits for the list so the picker
            // has its items before binding.
            _advancements = App.Database.GetAdvancementList(FetchType.Active).Result;
            _advancementNames = _advancements.Select(item => item.Name).ToList();
            // FindIndex gives -1 when the row's Advancement is not among the active ones, for
            // example on a new row, and the picker then starts with nothing selected.
            _advancementSelectedIndex = _advancements.FindIndex(p => p.Id == _model.Advancement);
        }

        public AdvancementRequirement AdvancementRequirement
        {
            get => _model;
        }

        public string Id
        {
            get => _model.Id;
        }

        public string Name
        {
            get => _model.Name ?? string.Empty;
        }

        public List<string> Advancements
        {
            get => _advancementNames;
        }

        public int AdvancementSelectedIndex
        {
            get => _advancementSelectedIndex;
            set
            {
                // Only a real change rewrites the model, and the value must be a valid index from
                // 0 to Count - 1, because it is used directly to look up the Id.
                if (_advancementSelectedIndex != value)
                {
                    _advancementSelectedIndex = value;
                    _model.Advancement = _advancements[_advancementSelectedIndex].Id;
                }
            }
        }

        public bool IsOfferedAtCamp
        {
            get => _model.IsOfferedAtCamp;
            set => _model.IsOfferedAtCamp = value;
        }

        /// <summary>
        /// The index in this list is the number needed; it always reaches the stored value.
        /// </summary>
        public List<string> NumberNeededs
        {
            // A stored 3 gives "0" to "20" (21 entries), and a stored 25 gives "0" to "25" (26
            // entries), so the getter below can use the stored value itself as the index.
            get => Enumerable.Range(0, Math.Max(_model.NumberNeeded, 20) + 1).Select(n => n.ToString()).ToList();
        }

        public int NumberNeededSelectedIndex
        {
            // The index equals the number because the list starts at 0 and steps by 1.
            get => _model.NumberNeeded;
            set => _model.NumberNeeded = value;
        }

        /// <summary>
        /// Same day names as the AdvancementItem steppers; "N/A" (index 0) is stored for no day.
        /// </summary>
        public List<string> Days { get; } = new List<string> { "N/A", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Sun" };

        public int HourDaySelectedIndex
        {
            // A null day is read as "N/A", index 0, while a stored name that is not in Days gives
            // -1.
            get => Days.IndexOf(_model.LessonPlanHourDay ?? "N/A");
            // The setter stores the name itself, so choosing index 0 stores the text "N/A" and not
            // null.
            set => _model.LessonPlanHourDay = Days[value];
        }

        public int BlockDaySelectedIndex
        {
            get => Days.IndexOf(_model.LessonPlanBlockDay ?? "N/A");
            set => _model.LessonPlanBlockDay = Days[value];
        }

        public string Title
        {
            get => _model.Title ?? string.Empty;
            set => _model.Title = value;
        }

        public string Description
        {
            get => _model.Description ?? string.Empty;
        }

        public string LastUpdateTime
        {
            // Shows a two-digit month, day and year and a 12-hour time with an AM/PM marker.
            get => _model.LastUpdateTime.ToString("MM/dd/yy hh:mm tt");
        }

        public string LastUpdateUser
        {
            get => _model.LastUpdateUser ?? string.Empty;
        }

        public bool CanSave
        {
            get => PermissionHelper.HasPermission(ReqPermission.Setup_Camp_Advancement_Requirement_Save.ToString());
        }

        public override void ProcessSave()
        {
            var ar = AdvancementRequirement;
            ar.LastUpdateTime = DateTime.Now;
            // The user comes from the "STAFF" application property and not from HeaderModel.
            ar.LastUpdateUser = (string)Application.Current.Properties["STAFF"];
            // ServerUpdateTime is copied from LastUpdateTime only on the UWP platform; other
            // platforms leave it as it was loaded.
            if (Device.RuntimePlatform == "UWP")
            {
                ar.ServerUpdateTime = ar.LastUpdateTime;
            }
            App.Database.SaveAsync(ar);
            Utilities.PopAsync();
        }

        public override void ProcessOther()
        {
            // Null parts come through the properties as empty strings, so the spoken text still
            // has its ". " separators.
            DependencyService.Get<ITextToSpeech>().Speak(Name + ". " + Title + ". " + Description);
        }
    }
}
