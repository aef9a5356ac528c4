/*
 * Backs the troop editing page. Each constructor fills _model and then loads the active camps and
 * weeks into picker lists. A new troop gets the current week key, the staff name and an update
 * stamp, while an existing one is used as given. Text properties read and write the model directly
 * and turn null into an empty string, and the two index setters copy the chosen camp's or week's
 * Id into it. ProcessSave checks Name and Week, stamps the update, inserts a new troop under its
 * built key or saves an existing one, and closes the page.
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
    /// Editor for a troop, with pickers over the active camps and weeks; the week can be chosen
    /// only while the troop is new, since it is part of the key.
    /// </summary>
    public class TroopVM : BaseViewModel
    {
        /// <summary>
        /// The one troop being edited. Every property reads it and the setters write into it, so
        /// the caller sees edits through Troop without a copy.
        /// </summary>
        Troop _model;
        List<Camp> _camps;
        List<string> _campNames;
        /// <summary>
        /// An index into _camps, or -1 when the troop's camp is not among the active camps, in
        /// which case the picker shows nothing chosen.
        /// </summary>
        int _campSelectedIndex;
        List<Week> _weeks;
        List<string> _weekNames;
        int _weekSelectedIndex;

        public HeaderModel HeaderModel { get; set; }

        public TroopVM()
        {
            // HeaderModel is built before the model because its StaffName is the new troop's first
            // LastUpdateUser.
            HeaderModel = new HeaderModel((App)Application.Current);
            _model = new Troop();
            _model.LastUpdateTime = DateTime.Now;
            _model.LastUpdateUser = HeaderModel.StaffName;
            _model.Active = true;
            // A new troop starts in the current week, so ConstructorInit can preselect that week
            // in the picker.
            _model.Week = App.GetWeekKey();
            ConstructorInit();
        }

        public TroopVM(Troop model)
        {
            HeaderModel = new HeaderModel((App)Application.Current);
            _model = model;
            ConstructorInit();
        }

        void ConstructorInit()
        {
            // .Result blocks until the list is loaded, so both lists and both indexes are ready
            // when the constructor returns.
            _camps = App.Database.GetCampList(FetchType.Active).Result;
            // Camps and _camps keep the same order, so a picker index chosen from the names also
            // picks the matching entry in _camps.
            _campNames = _camps.Select(item => item.Name).ToList();
            _campSelectedIndex = _camps.FindIndex(p => p.Id == _model.Camp);
            _weeks = App.Database.GetWeekList(FetchType.Active).Result;
            _weekNames = _weeks.Select(item => item.Name).ToList();
            _weekSelectedIndex = _weeks.FindIndex(p => p.Id == _model.Week);
        }

        public Troop Troop
        {
            get => _model;
        }

        public bool IsNew
        {
            get => string.IsNullOrEmpty(_model.Id);
        }

        public string Id
        {
            get => _model.Id;
        }

        public string Name
        {
            get => _model.Name ?? string.Empty;
            set => _model.Name = value;
        }

        public string FullName
        {
            get => _model.FullName ?? string.Empty;
            set => _model.FullName = value;
        }

        public string Campsite
        {
            get => _model.Campsite ?? string.Empty;
            set => _model.Campsite = value;
        }

        public string AdvancementLead
        {
            get => _model.AdvancementLead ?? string.Empty;
            set => _model.AdvancementLead = value;
        }

        public string EmailAddresses
        {
            get => _model.EmailAddresses ?? string.Empty;
            set => _model.EmailAddresses = value;
        }

        public List<string> Camps
        {
            get => _campNames;
        }

        public int CampSelectedIndex
        {
            get => _campSelectedIndex;
            set
            {
                // Setting the same index again is ignored, so the model is written only when the
                // choice really changes.
                if (_campSelectedIndex != value)
                {
                    _campSelectedIndex = value;
                    _model.Camp = _camps[_campSelectedIndex].Id;
                }
            }
        }

        public List<string> Weeks
        {
            get => _weekNames;
        }

        public int WeekSelectedIndex
        {
            get => _weekSelectedIndex;
            set
            {
                if (_weekSelectedIndex != value)
                {
                    _weekSelectedIndex = value;
                    // The week is written as its Id, which ProcessSave later uses in the troop's
                    // key.
                    _model.Week = _weeks[_weekSelectedIndex].Id;
                }
            }
        }

        public string LastUpdateTime
        {
            // A two-digit month, day and year, then a 12-hour time with an AM or PM marker.
            get => _model.LastUpdateTime.ToString("MM/dd/yy hh:mm tt");
        }

        public string LastUpdateUser
        {
            get => _model.LastUpdateUser ?? string.Empty;
        }

        public bool CanSave
        {
            get => PermissionHelper.HasPermission(ReqPermission.Troop_Save.ToString());
        }

        public override void ProcessSave()
        {
            var troop = Troop;
            // The troop's Name is what the user sees as its number, hence the message.
            if (string.IsNullOrEmpty(troop.Name))
            {
                Utilities.DisplayOk("Number is required", "");
                return;
            }
            if (string.IsNullOrEmpty(troop.Week))
            {
                Utilities.DisplayOk("Week is required", "");
                return;
            }
            troop.LastUpdateTime = DateTime.Now;
            // The saving user comes from the app's STAFF property at the time of saving, not from
            // HeaderModel.
            troop.LastUpdateUser = (string)Application.Current.Properties["STAFF"];
            troop.Active = true;
            // Only on UWP is ServerUpdateTime stamped, and then with the same time as
            // LastUpdateTime.
            if (Device.RuntimePlatform == "UWP")
            {
                troop.ServerUpdateTime = troop.LastUpdateTime;
            }
            if (IsNew)
            {
                // Same key as the roster import builds: name, a space, then the week key.
                troop.SetKey(troop.Name, troop.Week);
                try
                {
                    App.Database.InsertAsync(troop);
                }
                catch
                {
                    // Clearing Id keeps IsNew true, so a second save attempt builds the key and
                    // inserts again.
                    troop.Id = null;
                    Utilities.DisplayOk("Duplicate troop cannot be added", "");
                    return;
                }
            }
            else
            {
                App.Database.SaveAsync(troop);
            }
            // The page closes only after a save; a failed check or a duplicate leaves it open for
            // correction.
            Utilities.PopAsync();
        }
    }
}
