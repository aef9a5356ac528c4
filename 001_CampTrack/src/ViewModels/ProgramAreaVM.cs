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
    /// Editor state for one program area; new entries start active, and delete only clears Active
    /// so the record is kept.
    /// </summary>
    public class ProgramAreaVM : BaseViewModel
    {
        #region Private Variables

        /// <summary>
        /// The model for this viewmodel
        /// </summary>
        private ProgramArea _model;
        /// <summary>
        /// List of Camps
        /// </summary>
        private List<Camp> _camps;

        /// <summary>
        /// List of Camps (as string)
        /// </summary>
        private List<string> _campNames;
        /// <summary>
        /// Flag to indicate that this is a new entry
        /// </summary>
        private bool _isNew;

        /// <summary>
        /// Camps Selected Index
        /// </summary>
        private int _campSelectedIndex;
        #endregion Private Variables

        #region Constructor Methods

        /// <summary>
        /// Constructor
        /// </summary>
        public ProgramAreaVM()
        {
            // Set Header ViewModel
            HeaderModel = new HeaderModel((App)Application.Current);

            // Id stays empty until save, which is how ProcessSave tells an insert from an update.
            _model = new ProgramArea();

            // Init Values in Model
            _model.LastUpdateTime = DateTime.Now;
            _model.LastUpdateUser = HeaderModel.StaffName;
            // MinValue marks an entry that has never been synchronised.
            _model.LastSynchTime = DateTime.MinValue;
            _model.Active = true;

            _isNew = true;
            ConstructorInit();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="model">Model.ProgramArea</param>
        public ProgramAreaVM(ProgramArea model)
        {
            // Set Header ViewModel
            HeaderModel = new HeaderModel((App)Application.Current);

            // Init Values in Model
            _model = App.Database.FetchProgramAreaAsync(model.Id).Result;

            // The record is reloaded from the database by Id, so edits start from the stored copy
            // rather than the passed-in object.
            _isNew = false;
            ConstructorInit();
        }

        /// <summary>
        /// Constructor completion method
        /// </summary>
        private void ConstructorInit()
        {
            // Only active camps are listed, so a program area tied to an inactive camp gets index
            // -1 and no selection in the picker.
            _camps = App.Database.GetCampList(FetchType.Active, default(DateTime)).Result;

            _campNames = _camps
                .Select(item => item.Name)
                .ToList<string>();

            // Must run after _model is set, since Camp reads the model; gives -1 when no camp
            // matches.
            _campSelectedIndex = _camps.FindIndex(p => p.Id == this.Camp);
        }
        #endregion Constructor Methods

        #region Public Properties
        /// <summary>
        /// The Model ProgramArea 
        /// </summary>
        public ProgramArea ProgramArea
        {
            get { return _model; }
        }

        /// <summary>
        /// Flag to mark as deleted
        /// </summary>
        public bool Deleted
        {
            get { return !_model.Active; }
        }

        /// <summary>
        /// Header ViewModel
        /// </summary>
        public HeaderModel HeaderModel { get; set; }

        /// <summary>
        /// ProgramArea Id
        /// </summary>
        public string Id
        {
            get { return _model.Id; }
        }

        /// <summary>
        /// Program Area Name
        /// </summary>
        public string Name
        {
            get { return _model.Name ?? string.Empty; }
            set { _model.Name = value; }
        }
        
        /// <summary>
        /// Camps non selected property
        /// </summary>
        public List<string> Camps
        {
            get { return _campNames; }
        }

        /// <summary>
        /// Camps selected property
        /// </summary>
        public string Camp
        {
            get { return _model.Camp ?? string.Empty; }
            set { _model.Camp = value; }
        }

        /// <summary>
        /// Last Synch Time
        /// </summary>
        public string LastSynchTime
        {
            get { return _model.LastSynchTime.ToString("MM/dd/yy hh:mm tt"); }
        }

        /// <summary>
        /// Camps Selected Index for binding to Camp
        /// </summary>
        public int CampSelectedIndex
        {
            get { return _campSelectedIndex; }
            set
            {
                if (_campSelectedIndex != value)
                {
                    _campSelectedIndex = value;
                    // Load selected camp
                    Camp = _camps[_campSelectedIndex].Id;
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
        /// Active
        /// </summary>
        public bool Active
        {
            get { return _model.Active; }
        }

        /// <summary>
        /// Save Button enabled
        /// </summary>
        public bool CanSave
        {
            get { return PermissionHelper.HasPermission(ReqPermission.Setup_Camp_Area_Save.ToString()); }
        }

        /// <summary>
        /// Delete Button Enabled
        /// </summary>
        public bool CanDelete
        {
            get
            {
                if (!PermissionHelper.HasPermission(ReqPermission.Setup_Camp_Area_Save.ToString()))
                {
                    return false;
                }

                if (_isNew)
                {
                    return false;
                }

                return true;
            }
        }
        #endregion Public Properties

        #region Public Methods
        /// <summary>
        /// Process Save
        /// </summary>
        public override void ProcessSave()
        {
            ProgramArea pa = this.ProgramArea;

            // Validation
            string msg = string.Empty;
            // Outside the Office (UWP) build only existing records can be edited, never new ones
            // added.
            if (Device.RuntimePlatform != "UWP" && string.IsNullOrEmpty(pa.Id))
            {
                msg = "Program Areas must be added from Office";
            }
            
            // Later checks overwrite msg, so only the last failing rule is shown to the user.
            if (string.IsNullOrEmpty(pa.Name) || pa.Name.Length < 2)
            {
                msg = "Name is required and must be at least 2 characters";
            }
            else
            {
                // Save name with first letter uppercase
                pa.Name = pa.Name.Substring(0, 1).ToUpper() + pa.Name.Substring(1);
            }

            var items = App.Database.GetProgramAreaList(FetchType.Active, default(DateTime)).Result;
            // Duplicates are checked only for new entries and only within the same camp, against
            // active areas.
            if (string.IsNullOrEmpty(pa.Id) && msg == string.Empty && items.Any(t => t.Name == pa.Name && t.Camp == pa.Camp))
            {
                msg = "Duplicate Name";
            }

            // Error check, continue if all required info capture
            if (msg != string.Empty)
            {
                Utilities.DisplayOk(msg, string.Empty);
                return;
            }
            
            // Save name with first letter uppercase
            pa.Name = pa.Name.Substring(0, 1).ToUpper() + pa.Name.Substring(1);

            pa.LastUpdateTime = DateTime.Now;
            // Assumes the logged-in staff name was stored under "STAFF" in application properties.
            pa.LastUpdateUser = (string)Application.Current.Properties["STAFF"];
            pa.Active = true;

            // If this is from the Office, make sure update time gets updated
            if (Device.RuntimePlatform == "UWP")
            {
                // On the Office build the server time tracks the local edit time.
                pa.ServerUpdateTime = pa.LastUpdateTime;
            }

            try
            {
                if (string.IsNullOrEmpty(pa.Id))
                {
                    // The key is camp Id followed by name, e.g. camp "C1" and name "Archery" give
                    // "C1Archery", so renaming never changes the key.
                    pa.SetKey(pa.Camp, pa.Name);
                    // InsertAsync waits, so a duplicate-key failure lands in the catch below.
                    App.Database.InsertAsync(pa);
                }
                else
                { 
                    App.Database.SaveAsync(pa);
                }
            }
            catch
            {
                Utilities.DisplayOk("Name already in use; Names must be unique", string.Empty);
                return;
            }

            Utilities.PopAsync();
        }

        /// <summary>
        /// Process Delete
        /// </summary>
        public override void ProcessDelete()
        {
            // Soft delete: the row is saved with Active false instead of being removed.
            ProgramArea pa = this.ProgramArea;
            pa.LastUpdateTime = DateTime.Now;
            pa.LastUpdateUser = (string)Application.Current.Properties["STAFF"];
            pa.Active = false;

            // If this is from the Office, make sure update time gets updated
            if (Device.RuntimePlatform == "UWP")
            {
                pa.ServerUpdateTime = pa.LastUpdateTime;
            }

            App.Database.SaveAsync(pa);

            Utilities.PopAsync();
        }
        #endregion Public Methods
    }
}
