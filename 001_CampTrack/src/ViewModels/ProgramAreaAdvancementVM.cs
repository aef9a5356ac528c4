using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using CampTrack.Models;
using CampTrack.Common;
using CampTrack.Helpers;

namespace CampTrack.ViewModels
{
    /// <summary>
    /// Editor for one link that offers an advancement in a program area.
    /// </summary>
    public class ProgramAreaAdvancementVM : BaseViewModel
    {
        #region Private Variables

        /// <summary>
        /// The model for this viewmodel
        /// </summary>
        private ProgramAreaAdvancement _model;

        private List<ProgramAreaJoin> _programAreas;
        private List<string> _programAreaNames;
        private List<Advancement> _advancements;
        private List<string> _advancementNames;
        private int _programAreaSelectedIndex;
        private int _advancementSelectedIndex;

        /// <summary>
        /// Flag to indicate that this is a new link
        /// </summary>
        private bool _isNew;
        #endregion Private Variables

        #region Constructor Methods

        /// <summary>
        /// Constructor; a new link starts in the current program area
        /// </summary>
        public ProgramAreaAdvancementVM()
        {
            // Set Header ViewModel
            HeaderModel = new HeaderModel((App)Application.Current);

            _model = new ProgramAreaAdvancement();

            // Init Values in Model
            _model.ProgramArea = App.GetProdgramAreaKey();
            _model.LastUpdateTime = DateTime.Now;
            _model.LastUpdateUser = HeaderModel.StaffName;
            _model.Active = true;

            _isNew = true;
            ConstructorInit();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="model">Model.ProgramAreaAdvancementJoin</param>
        public ProgramAreaAdvancementVM(ProgramAreaAdvancementJoin model)
        {
            // Set Header ViewModel
            HeaderModel = new HeaderModel((App)Application.Current);

            // The join type has no table, so the stored row is loaded for saving.
            _model = App.Database.FetchProgramAreaAdvancementAsync(model.Advancement, model.ProgramArea).Result;

            _isNew = false;
            ConstructorInit();
        }

        /// <summary>
        /// Constructor completion method
        /// </summary>
        private void ConstructorInit()
        {
            _programAreas = App.Database.GetProgramAreaList(FetchType.Active).Result;
            _programAreaNames = _programAreas.Select(p => p.CampName + " " + p.Name).ToList();
            _programAreaSelectedIndex = _programAreas.FindIndex(p => p.Id == _model.ProgramArea);

            _advancements = App.Database.GetAdvancementList(FetchType.Active).Result;
            _advancementNames = _advancements.Select(a => a.Name).ToList();
            _advancementSelectedIndex = _advancements.FindIndex(a => a.Id == _model.Advancement);
        }
        #endregion Constructor Methods

        #region Public Properties
        /// <summary>
        /// The Model ProgramAreaAdvancement
        /// </summary>
        public ProgramAreaAdvancement ProgramAreaAdvancement
        {
            get { return _model; }
        }

        /// <summary>
        /// Header ViewModel
        /// </summary>
        public HeaderModel HeaderModel { get; set; }

        /// <summary>
        /// Link Id
        /// </summary>
        public string Id
        {
            get { return _model.Id; }
        }

        /// <summary>
        /// Program Areas (as string)
        /// </summary>
        public List<string> ProgramAreas
        {
            get { return _programAreaNames; }
        }

        /// <summary>
        /// Program Areas Selected Index for binding to ProgramArea
        /// </summary>
        public int ProgramAreaSelectedIndex
        {
            get { return _programAreaSelectedIndex; }
            set
            {
                if (_programAreaSelectedIndex != value)
                {
                    _programAreaSelectedIndex = value;
                    _model.ProgramArea = _programAreas[value].Id;
                }
            }
        }

        /// <summary>
        /// Advancements (as string)
        /// </summary>
        public List<string> Advancements
        {
            get { return _advancementNames; }
        }

        /// <summary>
        /// Advancements Selected Index for binding to Advancement
        /// </summary>
        public int AdvancementSelectedIndex
        {
            get { return _advancementSelectedIndex; }
            set
            {
                if (_advancementSelectedIndex != value)
                {
                    _advancementSelectedIndex = value;
                    _model.Advancement = _advancements[value].Id;
                }
            }
        }

        /// <summary>
        /// Last Update Time
        /// </summary>
        public string LastUpdateTime
        {
            get { return _model.LastUpdateTime.ToString("MM/dd/yy hh:mm tt"); }
        }

        /// <summary>
        /// Last Update User
        /// </summary>
        public string LastUpdateUser
        {
            get { return _model.LastUpdateUser ?? string.Empty; }
        }

        /// <summary>
        /// Save Button enabled
        /// </summary>
        public bool CanSave
        {
            get { return PermissionHelper.HasPermission(ReqPermission.Setup_Program_Area_Advancement_Save.ToString()); }
        }

        /// <summary>
        /// Delete Button Enabled
        /// </summary>
        public bool CanDelete
        {
            get { return CanSave && !_isNew; }
        }
        #endregion Public Properties

        #region Public Methods
        /// <summary>
        /// Process Save
        /// </summary>
        public override void ProcessSave()
        {
            ProgramAreaAdvancement paa = this.ProgramAreaAdvancement;

            // Validation
            if (string.IsNullOrEmpty(paa.ProgramArea))
            {
                Utilities.DisplayOk("Program Area is required", string.Empty);
                return;
            }
            if (string.IsNullOrEmpty(paa.Advancement))
            {
                Utilities.DisplayOk("Advancement is required", string.Empty);
                return;
            }

            paa.LastUpdateTime = DateTime.Now;
            paa.LastUpdateUser = (string)Application.Current.Properties["STAFF"];
            paa.Active = true;

            // If this is from the Office, make sure update time gets updated
            if (Device.RuntimePlatform == "UWP")
            {
                paa.ServerUpdateTime = paa.LastUpdateTime;
            }

            try
            {
                if (_isNew)
                {
                    // As in ImportHelper.ImportClasses: area Id, a space, advancement Id.
                    paa.SetKey(paa.ProgramArea, paa.Advancement);
                    App.Database.InsertAsync(paa);
                }
                else
                {
                    App.Database.SaveAsync(paa);
                }
            }
            catch
            {
                Utilities.DisplayOk("Advancement is already offered by this Program Area", string.Empty);
                return;
            }

            Utilities.PopAsync();
        }

        /// <summary>
        /// Process Delete
        /// </summary>
        public override void ProcessDelete()
        {
            // Soft delete: Active is cleared and the row is kept.
            ProgramAreaAdvancement paa = this.ProgramAreaAdvancement;
            paa.LastUpdateTime = DateTime.Now;
            paa.LastUpdateUser = (string)Application.Current.Properties["STAFF"];
            paa.Active = false;

            // If this is from the Office, make sure update time gets updated
            if (Device.RuntimePlatform == "UWP")
            {
                paa.ServerUpdateTime = paa.LastUpdateTime;
            }

            App.Database.SaveAsync(paa);

            Utilities.PopAsync();
        }
        #endregion Public Methods
    }
}
