/*
 * Edits one scout-advancement join record through a picker-based form. Both constructors choose
 * the record: a fresh one stamped with the current time and staff name, or an existing one. Both
 * then run ConstructorInit, which loads the active advancements, the scouts for the current week
 * key, the classes and the weeks. For each it keeps a name list for a picker and the index of the
 * record's current id. The selected-index setters write the chosen item's Id back into the record.
 * ProcessSave checks required fields and the class/advancement match, saves, hands new records'
 * requirement grids to RollupHelper.BuildSars, and closes the page.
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
    public class ScoutAdvancementVM : BaseViewModel
    {
        /// <summary>
        /// The record every property reads and writes; setters change it in place, so edits stay
        /// here until ProcessSave.
        /// </summary>
        ScoutAdvancementJoin _model;

        public HeaderModel HeaderModel { get; set; }

        /// <summary>
        /// Each entity list and its name list come from the same query in the same order, so a
        /// picker index into the names also indexes the entities.
        /// </summary>
        List<Advancement> _advancements;
        List<string> _advancementNames;

        List<Scout> _scouts;
        List<string> _scoutNames;

        List<ProgramAreaClassJoin> _programAreaClasses;
        List<string> _programAreaClassNames;

        List<Week> _weeks;
        List<string> _weekNames;

        /// <summary>
        /// Each index is -1 when FindIndex finds no active item with the record's id, for example
        /// when the id is not in the active list.
        /// </summary>
        int _advancementSelectedIndex;
        int _weekSelectedIndex;
        int _scoutSelectedIndex;
        int _programAreaClassSelectedIndex;

        public List<string> Advancements
        {
            get => _advancementNames;
        }

        public List<string> Scouts
        {
            get => _scoutNames;
        }

        public List<string> ProgramAreaClasses
        {
            get => _programAreaClassNames;
        }

        public List<string> Weeks
        {
            get => _weekNames;
        }

        public ScoutAdvancementVM()
        {
            HeaderModel = new HeaderModel((App)Application.Current);

            // ConstructorInit must run after _model is set, because it reads the record's ids
            // through the properties.
            _model = new ScoutAdvancementJoin();
            _model.LastUpdateTime = DateTime.Now;
            _model.LastUpdateUser = HeaderModel.StaffName;
            IsNew = true;
            ConstructorInit();
        }

        public ScoutAdvancementVM(ScoutAdvancementJoin model)
        {
            HeaderModel = new HeaderModel((App)Application.Current);

            _model = model;
            IsNew = false;
            ConstructorInit();
        }

        void ConstructorInit()
        {
            // .Result blocks the calling thread until each database task completes.
            _advancements = App.Database.GetAdvancementList(FetchType.Active).Result;
            _advancementNames = _advancements.Select(item => item.Name).ToList();
            _advancementSelectedIndex = _advancements.FindIndex(p => p.Id == Advancement);
            // The fee flag is only taken from the list when the record's advancement is active;
            // otherwise it keeps its default of false.
            if (_advancementSelectedIndex != -1)
            {
                AdvancementHasFee = _advancements[_advancementSelectedIndex].HasFee;
            }
            if (!CanSave) // Staff cannot edit Advancements
            {
                AdvancementHasFee = false;
            }

            var key = App.GetWeekKey();
            // Only the scout list is filtered by the week key from App.GetWeekKey; the other lists
            // take all active items.
            _scouts = App.Database.GetScoutList(key, FetchType.Active).Result;
            _scoutNames = _scouts.Select(item => item.Name).ToList();
            _scoutSelectedIndex = _scouts.FindIndex(p => p.Id == Scout);

            _programAreaClasses = App.Database.GetProgramAreaClassList(FetchType.Active).Result;
            _programAreaClassNames = _programAreaClasses.Select(item => item.Name).ToList();
            _programAreaClassSelectedIndex = _programAreaClasses.FindIndex(p => p.Id == ProgramAreaClass);

            _weeks = App.Database.GetWeekList(FetchType.Active).Result;
            _weekNames = _weeks.Select(item => item.Name).ToList();
            _weekSelectedIndex = _weeks.FindIndex(p => p.Id == _model.Week);
        }

        public ScoutAdvancementJoin ScoutAdvancement
        {
            get => _model;
        }

        public string Id
        {
            get => _model.Id;
        }

        public bool IsPaid
        {
            get => _model.IsPaid;
            set
            {
                _model.IsPaid = value;
            }
        }

        public bool IsComplete
        {
            get => _model.IsComplete;
            set
            {
                _model.IsComplete = value;
            }
        }

        public string Advancement
        {
            // A null id reads as an empty string for binding, but ProcessSave checks the model's
            // raw null, so this getter does not satisfy validation.
            get => _model.Advancement ?? string.Empty;
            set
            {
                _model.Advancement = value;
            }
        }

        public bool AdvancementHasFee { get; set; }

        public int AdvancementSelectedIndex
        {
            get => _advancementSelectedIndex;
            set
            {
                // Re-selecting the same index does nothing; a new value must be a valid index into
                // _advancements, or the lookups below throw.
                if(_advancementSelectedIndex != value)
                {
                    _advancementSelectedIndex = value;
                    Advancement = _advancements[_advancementSelectedIndex].Id;
                    AdvancementHasFee = _advancements[_advancementSelectedIndex].HasFee;
                    // Besides the fee flag, this also raises notices for IsComplete and
                    // WeekSelectedIndex.
                    OnCompleteChanged();
                }
            }
        }

        public string Week
        {
            get => _model.Week ?? string.Empty;
            set
            {
                _model.Week = value;
                // The null check lets the setter run before the week list is loaded; afterwards it
                // keeps the index in step with the id, with -1 for an id not in the list.
                if (_weeks != null )
                {
                    _weekSelectedIndex = _weeks.FindIndex(p => p.Id == _model.Week);
                }
            }
        }

        public int WeekSelectedIndex
        {
            get => _weekSelectedIndex;
            set
            {
                if (_weekSelectedIndex != value)
                {
                    _weekSelectedIndex = value;
                    // Going through the Week setter recomputes _weekSelectedIndex from the new id;
                    // with unique ids this gives back the same index.
                    Week = _weeks[_weekSelectedIndex].Id;
                }
            }
        }

        public string Scout
        {
            get => _model.Scout ?? string.Empty;
            set
            {
                _model.Scout = value;
            }
        }

        public int ScoutSelectedIndex
        {
            get => _scoutSelectedIndex;
            set
            {
                if (_scoutSelectedIndex != value)
                {
                    _scoutSelectedIndex = value;
                    // The value must index _scouts, which holds only the current week's scouts.
                    Scout = _scouts[_scoutSelectedIndex].Id;
                }
            }
        }

        public string ProgramAreaClass
        {
            get => _model.ProgramAreaClass ?? string.Empty;
            set
            {
                _model.ProgramAreaClass = value;
            }
        }

        public int ProgramAreaClassSelectedIndex
        {
            get => _programAreaClassSelectedIndex;
            set
            {
                if (_programAreaClassSelectedIndex != value)
                {
                    _programAreaClassSelectedIndex = value;
                    // Only the class id is stored; whether it belongs to the chosen advancement is
                    // checked later in ProcessSave.
                    ProgramAreaClass = _programAreaClasses[_programAreaClassSelectedIndex].Id;
                }
            }
        }

        // Not saved - used for list selection
        public string Name { get; set; }

        public string TroopName
        {
            get => _model.TroopName ?? string.Empty;
        }

        public string ScoutName
        {
            get => _model.ScoutName ?? string.Empty;
        }

        public string AdvancementName
        {
            get => _model.AdvancementName ?? string.Empty;
        }


        public string LastUpdateTime
        {
            // Shown with two-digit fields, a 12-hour clock and an AM/PM marker.
            get => _model.LastUpdateTime.ToString("MM/dd/yy hh:mm tt");
        }

        public string LastUpdateUser
        {
            get => _model.LastUpdateUser ?? string.Empty;
        }


        /// <summary>
        /// Looks the key up only among the active classes loaded in ConstructorInit, and returns
        /// that class's advancement id.
        /// </summary>
        public string GetClassAdvancement(string classKey)
        {
            // An unknown class key (not an active class) gives null, which matches no advancement.
            return _programAreaClasses.FirstOrDefault(c => c.Id == classKey)?.Advancement;
        }



        public bool IsNew { get; set; }
        public bool CanSave
        {
            // Checked again on every read, so the result follows the current permission state.
            get => PermissionHelper.HasPermission(ReqPermission.Scout_Advancement_Save.ToString());
        }

        public void OnCompleteChanged()
        {
            // Notices are raised by name, so these strings must match the property names exactly.
            ViewChanged("IsComplete");
            ViewChanged("WeekSelectedIndex");
            ViewChanged("AdvancementHasFee");
        }


        public override void ProcessSave()
        {
            // Each check below shows one message and returns, leaving the page open. Only null
            // fails, so an empty-string id passes.
            var sak = ScoutAdvancement;

            if (sak.Scout == null)
            {
                Utilities.DisplayOk("Scout is required", "");
                return;
            }
            if (sak.Advancement == null)
            {
                Utilities.DisplayOk("Advancement is required", "");
                return;
            }
            if (sak.Week == null)
            {
                Utilities.DisplayOk("Week is required", "");
                return;
            }

            if (sak.ProgramAreaClass != null)
            {
                // The class is optional, but when set its advancement must equal the record's.
                // Example: a class for advancement "A1" on a record for "A2" is rejected, and so
                // is an inactive class key, because it yields null.
                if( GetClassAdvancement(sak.ProgramAreaClass) != sak.Advancement)
                {
                    Utilities.DisplayOk("Selected class is for wrong advancement", "");
                    return;
                }
            }

            // The object returned by Disinherit, not sak, is what gets stamped and saved.
            var model = sak.Disinherit();
            model.LastUpdateTime = DateTime.Now;
            model.LastUpdateUser = (string)Application.Current.Properties["STAFF"];
            // On UWP, ServerUpdateTime is set equal to LastUpdateTime.
            if (Device.RuntimePlatform == "UWP")
            {
                model.ServerUpdateTime = model.LastUpdateTime;
            }

           App.Database.SaveAsync(model);
            // A new record is detected by sak.Id being null; the requirement grid for its
            // advancement is fetched and passed with model.Id to BuildSars.
            if (sak.Id == null)
            {
                // New scoutAdvancement needs to have Sars created
                var requirements = App.Database.GetAdvancementRequirementsGrid(sak.Advancement).Result;

                RollupHelper.BuildSars(model.Id, requirements);
            }
            // The page is popped after the save calls are made.
            Utilities.PopAsync();
        }
    }
}
