/*
 * Loads one advancement when it is built: its requirement rows, the scout records linked to it,
 * and each scout's requirement records. It then exposes these to a grid page through
 * INotifyPropertyChanged. Every App.Database call is waited on through Result, so the object is
 * fully populated once the constructor returns. The view and progress flags are plain properties
 * that raise nothing when set. A caller changes them and then calls OnViewChanged or
 * OnProgressChanged to refresh bindings.
 */
using CampTrack.Helpers;
using CampTrack.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;

namespace CampTrack.ViewModels
{
    public class AdvancementGridVM : INotifyPropertyChanged
    {
        public HeaderModel HeaderModel { get; set; }

        // database models
        private ProgramAreaAdvancementJoin _model;
        private Advancement _advancement;
        private List<AdvancementRequirement> _advancementRequirements;
        private List<ScoutAdvancementJoin> _scoutAdvancements;
        /// <summary>
        /// Holds one inner list per entry of _scoutAdvancements, in the same order, so index i of
        /// both refers to the same scout's record for this advancement.
        /// </summary>
        private List<List<ScoutAdvancementRequirement>> _scoutAdvancementRequirements;

        public bool IsBusy { get; set; }
        private bool _showProgress = true;

        #region GRID_DATA
        /// <summary>
        /// Every lookup uses the model's Advancement value as its key. The loop runs one query per
        /// ScoutAdvancementJoin. When there are none, the outer list stays empty.
        /// </summary>
        public AdvancementGridVM(ProgramAreaAdvancementJoin model)
        {
            HeaderModel = new HeaderModel((App)Xamarin.Forms.Application.Current);
            // save model
            _model = model;
            ShowGrid = true;
            ShowSelect = false;
            string key = _model.Advancement;
            _advancement = App.Database.FetchAdvancementAsync(key).Result;
            _advancementRequirements = App.Database.GetAdvancementRequirementsGrid(key).Result;
            _scoutAdvancements = App.Database.GetScoutAdvancementListAdvancement(key).Result;
            _scoutAdvancementRequirements = new List<List<ScoutAdvancementRequirement>>();
            foreach (ScoutAdvancementJoin item in _scoutAdvancements)
            {
                List<ScoutAdvancementRequirement> reqs = App.Database.GetScoutAdvancementRequirementsGrid(item.Id).Result;
                _scoutAdvancementRequirements.Add(reqs);
            }
        }

        /// <summary>
        /// Name and AdvancementName return the same value. These getters, like the key and id
        /// getters, turn null into an empty string so bindings never receive null.
        /// </summary>
        public string Name { get { return _model.AdvancementName ?? string.Empty; } }
        public Advancement Advancement { get { return _advancement; } }
        public string AdvancementName { get { return _model.AdvancementName ?? string.Empty; } }
        public string AdvancementKey { get { return _model.Advancement ?? string.Empty; } }
        public string ProgramAreaAdvancement { get { return _model.Id ?? string.Empty; } }

        public bool ShowProgress
        {
            get { return _showProgress; }
            // Assigning raises no event. Call OnProgressChanged afterwards so that both this value
            // and its inverse, HideProgress, are re-read.
            set
            {
                _showProgress = value;
            }
        }
        public bool HideProgress
        {
            get
            {
                return !_showProgress;
            }
        }

        public void OnProgressChanged()
        {
            ViewChanged("ShowProgress");
            ViewChanged("HideProgress");
        }
        #region NOTIFICATION

        /// <summary>
        /// With the default empty name, PropertyChanged tells listeners that all properties of the
        /// object may have changed.
        /// </summary>
        public void ViewChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        #endregion

        public bool ShowGrid { get; set; }
        public bool ShowSelect { get; set; }
        public bool InRollup { get; set; }
        public List<int> NonGroupCols { get; set; }
        public List<AdvancementRequirement> AdvancementRequirements { get { return _advancementRequirements; } }
        public List<ScoutAdvancementJoin> ScoutAdvancements { get { return _scoutAdvancements; } }
        public List<List<ScoutAdvancementRequirement>> ScoutAdvancementRequirements
        {
            get { return _scoutAdvancementRequirements; }
        }
        public int TotalRows { get; set; }
        public int TotalCols { get; set; }
        public Label[,] gridLabels { get; set; }
        public Boolean CondensedMode { get; set; }

        #region NOTIFICATION
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnViewChanged()
        {
            ViewChanged("ShowSelect");
            ViewChanged("ShowGrid");
        }
        #endregion
        public bool CanSave
        {
            // Each permission getter asks PermissionHelper again on every read, passing the enum
            // member's name as a string, so the result is never cached here.
            get { return PermissionHelper.HasPermission(ReqPermission.Program_Area_Requirement_Complete_Set.ToString()); }
        }
        public bool CanEnroll
        {
            get { return PermissionHelper.HasPermission(ReqPermission.Program_Area_Class_Enrollment.ToString()); }
        }
        public bool CanUnSave
        {
            get { return PermissionHelper.HasPermission(ReqPermission.Program_Area_Requirement_Complete_Unset.ToString()); }
        }

    }
}
