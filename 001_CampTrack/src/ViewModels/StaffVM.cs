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
    /// Editor for a staff member, including password entry and permission level, limited by the
    /// editing user's own level.
    /// </summary>
    public class StaffVM : BaseViewModel
    {
        #region Private Variables

        /// <summary>
        /// The model for this viewmodel
        /// </summary>
        private Staff _model;

        /// <summary>
        /// List of Program Areas
        /// </summary>
        private List<ProgramAreaJoin> _programAreas;

        /// <summary>
        /// List of Program Areas (as string)
        /// </summary>
        private List<string> _programAreaNames;

        /// <summary>
        /// List of Permission Levels (as number)
        /// </summary>
        private List<int> _permissionLevelNumbers;

        /// <summary>
        /// List of Permission Levels (as string)
        /// </summary>
        private List<string> _permissionLevelNames;

        /// <summary>
        /// Re-entry of password for verification
        /// </summary>
        private string _reEnter;

        /// <summary>
        /// Flag to indicate that this is a new Staff
        /// </summary>
        private bool _isNew;

        /// <summary>
        /// Program Area Selected Index
        /// </summary>
        private int _programAreaSelectedIndex;

        /// <summary>
        /// Permission Level Selected Index
        /// </summary>
        private int _permissionLevelSelectedIndex;
        #endregion Private Variables

        #region Constructor Methods

        /// <summary>
        /// Constructor
        /// </summary>
        public StaffVM()
        {
            // Set Header ViewModel
            HeaderModel = new HeaderModel((App)Application.Current);

            _model = new Staff();

            // Init Values in Model
            _model.LastUpdateTime = DateTime.Now;
            _model.LastUpdateUser = HeaderModel.StaffName;
            _model.Active = true;
            // Level 0 for a new record, so the raise check compares against 0.
            OriginalPermissionLevel = 0;
            ConstructorInit();
            // No level is preselected for a new staff member.
            _permissionLevelSelectedIndex = -1;
            this.PreviousPassword = string.Empty;
            _isNew = true; // Determine if this is a New Staff
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="model">Model.Staff</param>
        public StaffVM(Staff model)
        {
            // Set Header ViewModel
            HeaderModel = new HeaderModel((App)Application.Current);

            // Init Values in Model
            _model = model;

            // Must run before the IndexOf below, which needs _permissionLevelNumbers filled.
            ConstructorInit();
            _permissionLevelSelectedIndex = _permissionLevelNumbers.IndexOf(model.PermissionLevel);
            // Starting the re-entry with the stored value lets a save pass the match check when
            // the password is left alone.
            this._reEnter = model.Password;

            // The stored value is kept to see whether the password changed, so only a new entry is
            // hashed again.
            this.PreviousPassword = model.Password;
            OriginalPermissionLevel = model.PermissionLevel;
            _isNew = false; // Determine if this is a New Staff
        }

        /// <summary>
        /// Constructor completion method
        /// </summary>
        private void ConstructorInit()
        {
            // Initialized with all program areas
            _programAreas = App.Database.GetProgramAreaList(FetchType.Active, default(DateTime)).Result;

            _programAreaNames = new List<string>();
            foreach (ProgramAreaJoin p in _programAreas)
            {
                // Display text is camp name, a space, then area name; the order matches
                // _programAreas so indexes line up.
                _programAreaNames.Add(p.CampName + " " + p.Name);
            }

            _programAreaSelectedIndex = _programAreas.FindIndex(p => p.Id == this.ProgramArea);
            
            _permissionLevelNames = Enum.GetNames(typeof(UserType)).ToList<string>();
            // Names and values both follow enum declaration order, so the same index gives a name
            // and its number.
            _permissionLevelNumbers = ((int[])Enum.GetValues(typeof(UserType))).Cast<int>().ToList<int>();

            // The enum for the permission levels includes a underscore "_" that replaces space from the display names,
            // so replace them with a space instead.
            for (int i = 0; i< _permissionLevelNames.Count; i++)
            {
                _permissionLevelNames[i] = _permissionLevelNames[i].Replace("_", " ");
            }
        }
        #endregion Constructor Methods

        #region Public Properties
        /// <summary>
        /// The Model Staff 
        /// </summary>
        public Staff Staff
        {
            get { return _model; }
        }

        /// <summary>
        /// Level the record had when opened; used to tell a raise from an unchanged level.
        /// </summary>
        public int OriginalPermissionLevel { get; set; }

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
        /// Staff Id
        /// </summary>
        public string Id
        {
            get { return _model.Id; }
        }

        /// <summary>
        /// Staff Name
        /// </summary>
        public string Name
        {
            get { return _model.Name ?? string.Empty; }
            set { _model.Name = value; }
        }

        /// <summary>
        /// Staff FirstName
        /// </summary>
        public string FirstName
        {
            get { return _model.FirstName ?? string.Empty; }
            set { _model.FirstName = value; }
        }

        /// <summary>
        /// Staff LastName
        /// </summary>
        public string LastName
        {
            get { return _model.LastName ?? string.Empty; }
            set { _model.LastName = value; }
        }

        /// <summary>
        /// Program Area
        /// </summary>
        public string ProgramArea
        {
            get { return _model.ProgramArea ?? string.Empty; }
            set { _model.ProgramArea = value; }
        }
            
        /// <summary>
        /// Program Areas non selected property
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
                    // Load selected program area
                    ProgramArea = _programAreas[_programAreaSelectedIndex].Id;
                }
            }
        }

        /// <summary>
        /// Staff Password
        /// </summary>
        public string Password
        {
            get { return _model.Password ?? string.Empty; }
            set { _model.Password = value; }
        }

        /// <summary>
        /// Staff Re-enter
        /// </summary>
        public string ReEnter
        {
            get { return _reEnter ?? string.Empty; }
            set { _reEnter = value; }
        }

        /// <summary>
        /// Staff PermissionLevel 
        /// </summary>
        public int PermissionLevel
        {
            get { return _model.PermissionLevel; }
            set { _model.PermissionLevel = value; }
        }

        /// <summary>
        /// Permission Levels non selected property
        /// </summary>
        public List<string> PermissionLevels
        {
            get { return _permissionLevelNames; }
        }

        /// <summary>
        /// Permission Levels Selected Index for binding to PermissionLevel
        /// </summary>
        public int PermissionLevelSelectedIndex
        {
            get { return _permissionLevelSelectedIndex; }
            set
            {
                if (_permissionLevelSelectedIndex != value)
                {
                    _permissionLevelSelectedIndex = value;
                    // Load selected permission level
                    PermissionLevel = _permissionLevelNumbers[_permissionLevelSelectedIndex];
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
        /// Stored password when opened; compared on save to decide whether to hash.
        /// </summary>
        public string PreviousPassword { get; set; }

        /// <summary>
        /// Save Button enabled
        /// </summary>
        public bool CanSave
        {
            get { return PermissionHelper.HasPermission(ReqPermission.Setup_Camp_Staff_Save.ToString()); }
        }

        /// <summary>
        /// Allow Change Permission Level
        /// </summary>
        public bool CanChangePermissionLevel
        {
            get { return PermissionHelper.HasPermission(ReqPermission.Setup_Camp_Staff_Save.ToString()); }
        }

        /// <summary>
        /// Delete Button Enabled
        /// </summary>
        public bool CanDelete
        {
            get
            {
                if (!PermissionHelper.HasPermission(ReqPermission.Setup_Camp_Staff_Save.ToString()))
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
            Staff s = this.Staff;
            // Validation
            string msg = string.Empty;
            if (Device.RuntimePlatform != "UWP" && string.IsNullOrEmpty(s.Id))
            {
                msg = "Staff must be added from Office";
            }

            // Later checks overwrite msg, so only the last failing rule is shown.
            if (string.IsNullOrEmpty(s.Name) || s.Name.Length < 2)
            {
                msg = "Name is required and must be at least 2 characters";
            }
            else
            {
                // Save name with first letter uppercase
                s.Name = s.Name.Substring(0, 1).ToUpper() + s.Name.Substring(1);
            }

            if (string.IsNullOrEmpty(s.FirstName))
            {
                msg = "First Name is required";
            }

            if (string.IsNullOrEmpty(s.LastName))
            {
                msg = "Last Name is required";
            }

            // Only null is caught here; an empty password is caught separately after the other
            // checks.
            if (null == s.Password)
            {
                msg = "Password is required";
            }

            // Error check, continue if all required info capture
            if (msg != string.Empty)
            {
                Utilities.DisplayOk(msg, string.Empty);
                return;
            }

            if (string.IsNullOrEmpty(s.Password))
            {
                Utilities.DisplayOk("Password is required", string.Empty);
                return;
            }

            if (s.Password != this.ReEnter)
            {
                Utilities.DisplayOk("Passwords do not match", string.Empty);
                return;
            }

            // Check for proper permission level
            int usersPermissionLevel = (int)Application.Current.Properties["LEVEL"];   // User permission
            int originalPermissionLevel = this.OriginalPermissionLevel;                 // Record being updated permission

            // Blocks raising a record to a level higher than the editor's own.
            if (s.PermissionLevel > originalPermissionLevel && s.PermissionLevel > usersPermissionLevel)
            {
                Utilities.DisplayOk("You cannot raise premission level above your own", string.Empty);
                return;
            }

            // Also blocks editing any record whose stored level is above the editor's, even when
            // the edit lowers it.
            if (originalPermissionLevel > usersPermissionLevel)
            {
                Utilities.DisplayOk("Your permission level is not high enough to update this entry", string.Empty);
                return;
            }

            // Hash password if changed
            if (s.Password != this.PreviousPassword)
            {
                s.Password = CampTrack.Common.Utilities.GenerateHash(s.Password);
            }

            // Save first and last name with first letter uppercase
            if (s.FirstName.Length > 1)
                s.FirstName = s.FirstName.Substring(0, 1).ToUpper() + s.FirstName.Substring(1);
            if (s.LastName.Length > 1)
                s.LastName = s.LastName.Substring(0, 1).ToUpper() + s.LastName.Substring(1);

            s.LastUpdateTime = DateTime.Now;
            s.LastUpdateUser = (string)Application.Current.Properties["STAFF"];
            s.Active = true;

            // If this is from the Office, make sure update time gets updated
            if (Device.RuntimePlatform == "UWP")
            {
                s.ServerUpdateTime = s.LastUpdateTime;
            }

            try
            {
                // SaveAsync waits, so a unique-name failure lands in the catch.
                App.Database.SaveAsync(s);
            }
            catch 
            {
                // Undo the new Id and the hash, so the next Save inserts the row again.
                if (_isNew) s.Id = null;
                s.Password = this.ReEnter;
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
            // Soft delete: Active is cleared and the row is kept.
            Staff staff = this.Staff;
            staff.LastUpdateTime = DateTime.Now;
            staff.LastUpdateUser = (string)Application.Current.Properties["STAFF"];
            staff.Active = false;

            // If this is from the Office, make sure update time gets updated
            if (Device.RuntimePlatform == "UWP")
            {
                staff.ServerUpdateTime = staff.LastUpdateTime;
            }

            App.Database.SaveAsync(staff);
            Utilities.PopAsync();
        }
        #endregion Public Methods
    }
}
