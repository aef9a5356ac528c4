/*
 * Edits one scout record for a form with a troop picker. A new scout starts active and is stamped
 * with the current time and staff name. ConstructorInit loads the active troops for the current
 * week key, builds a matching name list and finds the record's troop index. ProcessSave checks the
 * names and troop and capitalises the names. It fills an empty registered unit from the troop
 * name, then inserts under a key from SetKey when there is no id, or saves otherwise, and then
 * closes the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using CampTrack.Common;
using CampTrack.Models;
using CampTrack.Helpers;
using Xamarin.Forms;

namespace CampTrack.ViewModels
{
    public class ScoutVM : BaseViewModel
    {

        /// <summary>
        /// Unlike the advancement form, ProcessSave stamps and saves this same object.
        /// </summary>
        Scout _model;

        public HeaderModel HeaderModel { get; set; }

        /// <summary>
        /// The name list is built from _troops in the same order, so one index serves both; the
        /// index is -1 when the scout's troop is not active for the week.
        /// </summary>
        List<Troop> _troops;
        List<string> _troopNames;
        int _troopSelectedIndex;

        public List<string> Troops
        {
            get => _troopNames;
        }



        public ScoutVM()
        {
            HeaderModel = new HeaderModel((App)Application.Current);

            _model = new Scout();
            _model.LastUpdateTime = DateTime.Now;
            _model.LastUpdateUser = HeaderModel.StaffName;
            _model.Active = true;

            ConstructorInit();
        }


        public ScoutVM(Scout model)
        {
            HeaderModel = new HeaderModel((App)Application.Current);

            _model = model;
            ConstructorInit();
        }



        void ConstructorInit()
        {
            var key = App.GetWeekKey();
            _troops = App.Database.GetTroopList(key, FetchType.Active).Result;
            _troopNames = _troops.Select(item => item.Name).ToList();
            // Troop reads as an empty string when the model's troop is null, so a new scout
            // usually starts at -1.
            _troopSelectedIndex = _troops.FindIndex(p => p.Id == Troop);
    }

        public Scout Scout
        {
            get => _model;
        }

        public bool Deleted
        {
            // Deleted is simply the inverse of Active.
            get => !_model.Active;
        }

        public string Id
        {
            get => _model.Id;
        }

        public string Name
        {
            get => _model.Name ?? string.Empty;
            set
            {
                _model.Name = value;
            }
        }

        public string FirstName
        {
            get => _model.FirstName ?? string.Empty;
            set
            {
                _model.FirstName = value;
            }
        }

        public string LastName
        {
            get => _model.LastName ?? string.Empty;
            set
            {
                _model.LastName = value;
            }
        }

        public string RegisteredUnit
        {
            get => _model.RegisteredUnit ?? string.Empty;
            set
            {
                _model.RegisteredUnit = value;
            }
        }

        public string Troop
        {
            get => _model.Troop ?? string.Empty;
            set
            {
                _model.Troop = value;
            }
        }

        public string TroopName
        {
            get
            {
                // The name comes from the picker list rather than the model, so a troop not in the
                // active list gives an empty string.
                if (_troopSelectedIndex != -1)
                {
                    return _troopNames[_troopSelectedIndex];
                }
                return "";
            }
        }


        public int TroopSelectedIndex
        {
            get => _troopSelectedIndex;
            set
            {
                if(_troopSelectedIndex != value)
                {
                    _troopSelectedIndex = value;
                    // The value must be a valid index into _troops.
                    Troop = _troops[_troopSelectedIndex].Id;
                }
            }
        }


        public string LastUpdateTime
        {
            get => _model.LastUpdateTime.ToString("MM/dd/yy hh:mm tt");
        }

        public string LastUpdateUser
        {
            get => _model.LastUpdateUser ?? string.Empty;
        }

        public bool Active
        {
            get => _model.Active;
        }

        public bool CanSave
        {
            get => PermissionHelper.HasPermission(ReqPermission.Scout_Save.ToString());
        }

        public override void ProcessSave()
        {
            var scout = Scout;
            // Both names must be non-empty, but Troop only needs to be non-null, so an empty troop
            // id passes.
            if (string.IsNullOrEmpty(scout.FirstName))
            {
                Utilities.DisplayOk("First Name is required", "");
                return;
            }
            if (string.IsNullOrEmpty(scout.LastName))
            {
                Utilities.DisplayOk("Last Name is required", "");
                return;
            }
            if (scout.Troop == null)
            {
                Utilities.DisplayOk("Troop is required", "");
                return;
            }
            if (string.IsNullOrEmpty(scout.RegisteredUnit))
            {
                // With no troop match this falls back to an empty string.
                scout.RegisteredUnit = TroopName;
            }

            // Only the first character is upper-cased, and the rest is kept: "ann" and "lee"
            // become "Ann" and "Lee", and Name becomes "Ann Lee" from the trimmed parts.
            scout.FirstName = scout.FirstName.Substring(0, 1).ToUpper() + scout.FirstName.Substring(1);
            scout.LastName = scout.LastName.Substring(0, 1).ToUpper() + scout.LastName.Substring(1);
            scout.Name = scout.FirstName.Trim() + " " + scout.LastName.Trim();
            scout.LastUpdateTime = DateTime.Now;
            scout.LastUpdateUser = (string)Application.Current.Properties["STAFF"];
            // Active is set true on every save, so saving a deleted scout makes it active again.
            scout.Active = true;
            if (Device.RuntimePlatform == "UWP")
            {
                scout.ServerUpdateTime = scout.LastUpdateTime;
            }
            // An empty or null Id marks a new scout, which gets its key from SetKey using the
            // troop id and the full name before insertion.
            if (string.IsNullOrEmpty(scout.Id))
            {
                scout.SetKey(scout.Troop, scout.Name);
                try
                {
                    // InsertAsync waits, so a duplicate-key failure lands in the catch.
                    App.Database.InsertAsync(scout);
                }
                catch
                {
                    Utilities.DisplayOk("Duplicate scout cannot be added", "");
                    return;
                }
            }
            else
            {
                // Existing scouts go through SaveAsync without the duplicate handling used for
                // inserts.
                App.Database.SaveAsync(scout);
            }
            // The page is popped after the save call is made.
            Utilities.PopAsync();
        }
    }
}
