using System;
using System.Linq;
using CampTrack.Models;
using Xamarin.Forms;
using CampTrack.Common;
using CampTrack.Helpers;

namespace CampTrack.ViewModels
{
    /// <summary>
    /// Editor for a camp week with a name and a date range.
    /// </summary>
    public class WeekVM : BaseViewModel
    {
        #region Private Variables

        /// <summary>
        /// The model for this viewmodel
        /// </summary>
        private Week _model;

        /// <summary>
        /// Flag to indicate that this is a new Week
        /// </summary>
        private bool _isNew;

        #endregion Private Variables

        #region Constructor Methods

        /// <summary>
        /// Constructor
        /// </summary>
        public WeekVM()
        {
            // Set Header ViewModel
            HeaderModel = new HeaderModel((App)Application.Current);

            // Id stays empty until save, marking the week as new.
            _model = new Week();

            // Init Values in Model
            _model.LastUpdateTime = DateTime.Now;
            _model.LastUpdateUser = HeaderModel.StaffName;
            _model.Active = true;
            
            _isNew = true; // Determine if this is a New Week
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="model">Model.Week</param>
        public WeekVM(Week model)
        {
            // Set Header ViewModel
            HeaderModel = new HeaderModel((App)Application.Current);

            // Init Values in Model
            _model = model;

            _isNew = false; // Determine if this is a New Week
        }
        #endregion Constructor Methods

        #region Public Properties
        /// <summary>
        /// The Model Week 
        /// </summary>
        public Week Week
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
        /// Week Id
        /// </summary>
        public string Id
        {
            get { return _model.Id; }
        }

        /// <summary>
        /// Week Name
        /// </summary>
        public string Name
        {
            get { return _model.Name ?? string.Empty; }
            set { _model.Name = value; }
        }

        /// <summary>
        /// Week StartDate
        /// </summary>
        public DateTime StartDate
        {
            get { return _model.StartDate; }
            set { _model.StartDate = value; }
        }

        /// <summary>
        /// Week EndDate
        /// </summary>
        public DateTime EndDate
        {
            get { return _model.EndDate; }
            set { _model.EndDate = value; }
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
            get { return PermissionHelper.HasPermission(ReqPermission.Setup_Camp_Week_Save.ToString()); }
        }

        /// <summary>
        /// Delete Button Enabled
        /// </summary>
        public bool CanDelete
        {
            get
            {
                if (!PermissionHelper.HasPermission(ReqPermission.Setup_Camp_Week_Save.ToString()))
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
            Week week = this.Week;

            // Validation
            string msg = string.Empty;
            // Outside the Office build only existing weeks can be edited.
            if (Device.RuntimePlatform != "UWP" && string.IsNullOrEmpty(week.Id))
            {
                msg = "Weeks must be added from Office";
            }

            // Equal start and end dates are allowed.
            if (week.EndDate < week.StartDate)
            {
                msg = "Date Range must be ascending";
            }
            
            // Later checks overwrite msg, so only the last failing rule is shown.
            if (string.IsNullOrEmpty(week.Name) || week.Name.Length < 2)
            {
                msg = "Name is required and must be at least 2 characters";
            }
            else
            {
                // Save name with first letter uppercase
                week.Name = week.Name.Substring(0, 1).ToUpper() + week.Name.Substring(1);
            }

            var weeks = App.Database.GetWeekList(FetchType.Active, default(DateTime)).Result;
            // Duplicate names are checked only for new weeks, against active weeks.
            if (string.IsNullOrEmpty(week.Id) && msg == string.Empty && weeks.Any(t => t.Name == week.Name))
            {
                msg = "Duplicate Name";
            }

            // Error check, continue if all required info capture
            if (msg != string.Empty)
            {
                Utilities.DisplayOk(msg, string.Empty);
                return;
            }
            
            week.LastUpdateTime = DateTime.Now;
            week.LastUpdateUser = (string)Application.Current.Properties["STAFF"];
            week.Active = true;

            // If this is from the Office, make sure update time gets updated
            if (Device.RuntimePlatform == "UWP")
            {
                week.ServerUpdateTime = week.LastUpdateTime;
            }

            try
            {
                if (string.IsNullOrEmpty(week.Id))
                {
                    // The week name becomes the key, so renaming later leaves the key unchanged.
                    week.SetKey(week.Name);
                    // InsertAsync waits, so a duplicate-key failure lands in the catch.
                    App.Database.InsertAsync(week);
                }
                else
                { 
                    App.Database.SaveAsync(week);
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
            // Soft delete: Active is cleared and the row is kept.
            Week week = this.Week;
            week.LastUpdateTime = DateTime.Now;
            week.LastUpdateUser = (string)Application.Current.Properties["STAFF"];
            week.Active = false;

            // If this is from the Office, make sure update time gets updated
            if (Device.RuntimePlatform == "UWP")
            {
                week.ServerUpdateTime = week.LastUpdateTime;
            }

            App.Database.SaveAsync(week);

            Utilities.PopAsync();
        }
        #endregion Public Methods
    }
}
