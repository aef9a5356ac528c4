/*
 * Loads one program-area class for a requirement grid. It fetches the advancement, the
 * advancement's requirements, the enrolled scouts and each scout's requirement list, blocking on
 * each database call in the constructor. ScoutAdvancementRequirements holds one inner list per
 * scout, in ScoutAdvancements order, and DropScout removes both entries together so rows stay
 * matched. Only OnProgressChanged and OnViewChanged raise PropertyChanged, so the caller invokes
 * them after setting ShowProgress, ShowGrid or ShowSelect.
 */
using CampTrack.Common;
using CampTrack.Helpers;
using CampTrack.Models;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;

namespace CampTrack.ViewModels
{
    public class ClassGridVM : INotifyPropertyChanged
    {
        public HeaderModel HeaderModel { get; set; }

        public bool IsBusy { get; set; } = false;

        /// <summary>
        /// Its Advancement key and Id drive the constructor's queries.
        /// </summary>
        ProgramAreaClassJoin _model;
        Advancement _advancement = null;
        List<AdvancementRequirement> _advancementRequirements = null;
        List<ScoutAdvancementJoin> _scoutAdvancements;
        List<List<ScoutAdvancementRequirement>> _scoutAdvancementRequirements;

        bool _showProgress = true;

        public ClassGridVM(ProgramAreaClassJoin model)
        {
            HeaderModel = new HeaderModel((App)Application.Current);
            _model = model;

            // The grid is shown first and the select view is hidden.
            ShowGrid = true;
            ShowSelect = false;

            var advKey = _model.Advancement;
            var pgmKey = _model.Id;
            // .Result waits for each query, so all lists are complete when the constructor
            // returns.
            _advancement = App.Database.FetchAdvancementAsync(advKey).Result;
            _advancementRequirements = App.Database.GetAdvancementRequirementsGrid(advKey).Result;

            _scoutAdvancements = App.Database.GetScoutAdvancementListClass(pgmKey).Result;
            _scoutAdvancementRequirements = new List<List<ScoutAdvancementRequirement>>();
            // One query per scout, appended in order, so index i of both lists refers to the same
            // scout.
            foreach (var sa in _scoutAdvancements)
            {
                List<ScoutAdvancementRequirement> saRequirements = App.Database.GetScoutAdvancementRequirementsGrid(sa.Id).Result;
                _scoutAdvancementRequirements.Add(saRequirements);
            }

        }
        public string Name
        {
            get
            {
                // A null class name becomes an empty string, so bindings never see null.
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
        /// <summary>
        /// Derived from _showProgress and raises nothing on its own; OnProgressChanged announces
        /// both properties together.
        /// </summary>
        public bool HideProgress { get { return !_showProgress; } }
        public void OnProgressChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowProgress)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HideProgress)));
        }

        public bool ShowGrid { get; set; }
        public bool ShowSelect { get; set; }

        public bool InRollup { get; set; }

        public List<int> NonGroupCols { get; set; }

        public List<AdvancementRequirement> AdvancementRequirements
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
        public List<List<ScoutAdvancementRequirement>> ScoutAdvancementRequirements
        {
            get
            {
                return _scoutAdvancementRequirements;
            }
        }

        /// <summary>
        /// Nothing in this class sets these counts, so they stay 0 until assigned from outside.
        /// </summary>
        public int TotalRows { get; set; }
        public int TotalCols { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnViewChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowSelect)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowGrid)));
        }

        public void DropScout(ScoutAdvancementJoin saj)
        {
            // The filter matches by Id, while IndexOf and Remove below work on saj itself.
            foreach (var sal in ScoutAdvancements.Where((sal) => sal.Id == saj.Id))
            {
                // Returning right after Remove keeps the enumerator from advancing over the
                // changed list, which would throw. The scout's requirement list goes too, so the
                // lists stay in step with the grid rows.
                ScoutAdvancementRequirements.RemoveAt(ScoutAdvancements.IndexOf(saj));
                ScoutAdvancements.Remove(saj);
                return;
            }

        }
        // Permission properties
        public bool CanSave { get { return PermissionHelper.HasPermission(ReqPermission.Program_Area_Requirement_Complete_Set.ToString()); } }
        /// <summary>
        /// Permission checks run on every read rather than being cached.
        /// </summary>
        public bool CanEnroll { get { return PermissionHelper.HasPermission(ReqPermission.Program_Area_Class_Enrollment.ToString()); } }
        public bool CanUnSave { get { return PermissionHelper.HasPermission(ReqPermission.Program_Area_Requirement_Complete_Unset.ToString()); } }
    }
}
