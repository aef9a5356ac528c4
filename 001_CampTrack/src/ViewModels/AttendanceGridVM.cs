/*
 * Builds the data behind an attendance grid for one program-area class. The constructor blocks on
 * each database call to load the advancement and its requirements, every scout enrolled in the
 * class with that scout's requirement list, and this week's attendance records with their
 * requirement and scout lists. Each nested list is kept parallel to its parent by index, so
 * ScoutAdvancementRequirements[i] belongs to ScoutAdvancements[i] and AttendanceScouts[i] belongs
 * to Attendances[i]. Visibility flags and layout numbers are plain settable properties that raise
 * nothing themselves, so after changing them the caller must call OnProgressChanged or
 * OnViewChanged for the view to see it.
 */
using CampTrack.Common;
using CampTrack.Helpers;
using CampTrack.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;

namespace CampTrack.ViewModels
{
    public class AttendanceGridVM : INotifyPropertyChanged
    {
        public HeaderModel HeaderModel { get; set; }

        public bool IsBusy { get; set; } = false;

        /// <summary>
        /// Class join record whose Advancement key and Id feed every query the constructor makes.
        /// </summary>
        ProgramAreaClassJoin _model;
        Advancement _advancement = null;
        List<AdvancementRequirement> _advancementRequirements = null;
        List<ScoutAdvancementJoin> _scoutAdvancements;
        /// <summary>
        /// One inner list per entry of _scoutAdvancements, added in the same order.
        /// </summary>
        List<List<ScoutAdvancementRequirement>> _scoutAdvancementRequirements;
        List<Attendance> _attendances;
        /// <summary>
        /// One inner list per entry of _attendances, in the same order; the code treats the last
        /// entry as the current attendance record.
        /// </summary>
        List<List<AttendanceScout>> _attendanceScouts;
        List<List<AttendanceRequirement>> _attendanceRequirements;

        /// <summary>
        /// Holds "Name: Title" strings only for requirements whose NumberNeeded is 0, so it can be
        /// shorter than _advancementRequirements.
        /// </summary>
        List<string> _requirementNames;
        public List<String> Requirements { get { return _requirementNames; } }
        AdvancementRequirement _selectedAdvancementRequirement;
        /// <summary>
        /// -1 means no requirement has been picked yet.
        /// </summary>
        int _requirementSelectedIndex;

        bool _showProgress = true;

        public AttendanceGridVM(ProgramAreaClassJoin model)
        {
            HeaderModel = new HeaderModel((App)Application.Current);
            _model = model;

            ShowGrid = true;
            ShowSelect = false;

            // -1 marks the pre-requisite and fee columns as not yet placed.
            PreReqCol = -1;
            FeeCol = -1;

            var advKey = _model.Advancement;
            var pgmKey = _model.Id;
            // .Result waits for each query, so every list is filled before the constructor returns
            // and the view binds to it.
            _advancement = App.Database.FetchAdvancementAsync(advKey).Result;
            _advancementRequirements = App.Database.GetAdvancementRequirementsGrid(advKey).Result;

            _scoutAdvancements = App.Database.GetScoutAdvancementListClass(pgmKey).Result;
            _scoutAdvancementRequirements = new List<List<ScoutAdvancementRequirement>>();
            foreach (var sa in _scoutAdvancements)
            {
                // Queries run one scout at a time and are appended in order, which keeps the inner
                // lists aligned with _scoutAdvancements.
                List<ScoutAdvancementRequirement> saRequirements = App.Database.GetScoutAdvancementRequirementsGrid(sa.Id).Result;
                _scoutAdvancementRequirements.Add(saRequirements);
            }

            // Only attendance for the current week key is loaded.
            _attendances = App.Database.GetAttendance(pgmKey, App.GetWeekKey()).Result;
            _attendanceRequirements = new List<List<AttendanceRequirement>>();
            _attendanceScouts = new List<List<AttendanceScout>>();
            foreach (var a in _attendances)
            {
                List<AttendanceRequirement> ar = App.Database.GetAttendanceRequirement(a.Id).Result;
                _attendanceRequirements.Add(ar);
                List<AttendanceScout> ascouts = App.Database.GetAttendanceScout(a.Id).Result;
                _attendanceScouts.Add(ascouts);
            }
            // Only a latest attendance record that is not yet Applied is rechecked. A scout whose
            // advancement now has a null ProgramAreaClass or a different class is removed from
            // that record's list and deleted from the database. For example, a scout moved to
            // another class fails the pgmKey check and is dropped.
            if (_attendances.Count > 0 && !_attendances[_attendances.Count - 1].Applied)
            {
                //fix scouts that dropped that were on not attending columns
                List<AttendanceScout> asdropped = new List<AttendanceScout>();
                var scoutsList = _attendanceScouts[_attendances.Count - 1];
                foreach (var asc in scoutsList)
                {
                    var sa = App.Database.FetchScoutAdvancementAsync(asc.Scout, advKey).Result;
                    if (sa.ProgramAreaClass == null || sa.ProgramAreaClass != pgmKey)
                        asdropped.Add(asc);
                }
                // Removal happens in a second loop because removing inside the first foreach would
                // change the list being enumerated and throw.
                foreach (var asc in asdropped)
                {
                    _attendanceScouts[_attendances.Count - 1].Remove(asc);
                    App.Database.DeleteAsync(asc);
                }
            }


            _requirementNames = new List<string>();
            HasPreReqs = false;
            // HasPreReqs turns true if even one requirement is not offered at camp.
            foreach (var r in _advancementRequirements)
            {
                if (!r.IsOfferedAtCamp)
                    HasPreReqs = true;
                if (r.NumberNeeded == 0)
                    _requirementNames.Add(r.Name + ": " + r.Title);
            }
            _requirementSelectedIndex = -1;

            // Name never returns null, so these suffix checks are safe to run. "… H2" sets
            // CheckHourly and "… B" sets CheckBlock; both flags stay false for any other ending.
            if (Name.EndsWith("H1") || Name.EndsWith("H2") || Name.EndsWith("H3"))
                CheckHourly = true;

            if (Name.EndsWith("A") || Name.EndsWith("B"))
                CheckBlock = true;
        }

        public bool CheckHourly { get; set; }
        public bool CheckBlock { get; set; }

        public Button All { get; set; }
        public DateTime LastAllClick { get; set; }
        public Button Apply { get; set; }
        public Button SetLP { get; set; }
        public Entry ThisSessionEntry { get; set; }

        public string Name {
            get
            {
                return (_model.Name == null) ? string.Empty : _model.Name;
            }
        }
        public Advancement Advancement
        {
            get
            {
                return _advancement;
            }
        }
        public string AdvancementName
        {
            get
            {
                return (_model.AdvancementName == null) ? string.Empty : _model.AdvancementName;
            }
        }

        public string AdvancementKey
        {
            get
            {
                return (_model.Advancement == null) ? string.Empty : _model.Advancement;
            }
        }

        public string ProgramAreaClass
        {
            get
            {
                 return (_model.Id == null) ? string.Empty : _model.Id;
            }
        }

        public bool HasPreReqs { get; set; }

        public bool ShowGrid { get; set; }
        public bool ShowSelect { get; set; }

        public bool InRollup { get; set; }

        public List<int> NonGroupCols { get; set; }


        public List <AdvancementRequirement> AdvancementRequirements
        {
            get
            {
                return _advancementRequirements;
            }
        }
        public List<ScoutAdvancementJoin> ScoutAdvancements
        {
            get
            {
                return _scoutAdvancements;
            }
        }
        public List<List<ScoutAdvancementRequirement>>  ScoutAdvancementRequirements
        {
            get
            {
                return _scoutAdvancementRequirements;
            }
        }
        public List<Attendance> Attendances
        {
            get
            {
                return _attendances;
            }
        }

        public List<List<AttendanceScout>> AttendanceScouts
        {
            get
            {
                return _attendanceScouts;
            }
        }

        public List<List<AttendanceRequirement>> AttendanceRequirements
        {
            get
            {
                return _attendanceRequirements;
            }
        }

        public bool ShowProgress
        {
            get
            {
                return _showProgress;
            }
            set
            {
                _showProgress = value;
            }
        }
        public bool HideProgress { get { return !_showProgress; } }
        public void OnProgressChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowProgress)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HideProgress)));
        }

        public int TotalRows { get; set; }
        public int FooterRows { get; set; }
        public int TotalCols { get; set; }
        public int TotalAttCols { get; set; }

        public int FeeCol { get; set; }
        public int PreReqCol { get; set; }
        public int DropCol { get; set; }

        public int PostLabelCol { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnViewChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowSelect)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowGrid)));
        }

        /// <summary>
        /// Removes the scout's row and its requirement list. If the latest attendance record exists
        /// and has an Id, it also deletes that scout's first AttendanceScout entry there, both from
        /// the database and from the in-memory list.
        /// </summary>
        public void DropScout(ScoutAdvancementJoin saj)
        {
            int index = -1;
            foreach (var sal in ScoutAdvancements.Where((sal) => sal.Id == saj.Id))
            {
                index = ScoutAdvancements.IndexOf(saj);

                for(var i = 0; i < ScoutAdvancementRequirements.Count; i++)
                {
                    // The requirement list is located by its first entry's Id starting with the
                    // scout advancement Id, not by position, so each inner list needs at least one
                    // entry here.
                    if (ScoutAdvancementRequirements[i][0].Id.StartsWith(saj.Id))
                    {
                        ScoutAdvancementRequirements.RemoveAt(i);
                        break;
                    }
                }
            }
            ScoutAdvancements.RemoveAt(index);

            //remove from AttendanceScouts if existing
            if (Attendances.Count == 0 || Attendances[Attendances.Count - 1].Id == null)
                return;

            var iA = _attendanceScouts.Count - 1; //last one
            var iAS = -1;
            // Only the first matching entry is taken; the break stops the loop before the list is
            // modified.
            foreach (var attScout in _attendanceScouts[iA].Where((attScout) => attScout.Scout == saj.Scout))
            {
                iAS = _attendanceScouts[iA].IndexOf(attScout);
                break;
            }
            if (iAS == -1)
                return;
            AttendanceScout as1 = _attendanceScouts[iA][iAS];
            // The deleted record is read before RemoveAt so it can still be passed to the
            // database.
            App.Database.DeleteAsync(as1);
            _attendanceScouts[iA].RemoveAt(iAS);
        }
        public int RequirementSelectedIndex
        {
            get
            {
                return _requirementSelectedIndex;
            }
            set
            {
                // Assigning the current value does nothing. A new value indexes the full
                // _advancementRequirements list, so it must be a valid index there.
                if (_requirementSelectedIndex != value)
                {
                    _requirementSelectedIndex = value;
                    _selectedAdvancementRequirement = _advancementRequirements[_requirementSelectedIndex];
                }
            }
        }

        // Permission properties
        public bool CanSave { get { return PermissionHelper.HasPermission(ReqPermission.Program_Area_Requirement_Complete_Set.ToString()); } }
        /// <summary>
        /// Each permission property is evaluated on every read, so a change in permissions shows up
        /// without rebuilding the view model.
        /// </summary>
        public bool CanEnroll { get { return PermissionHelper.HasPermission(ReqPermission.Program_Area_Class_Enrollment.ToString()); } } 
        public bool CanUnSave { get { return PermissionHelper.HasPermission(ReqPermission.Program_Area_Requirement_Complete_Unset.ToString()); } }

    }
}
