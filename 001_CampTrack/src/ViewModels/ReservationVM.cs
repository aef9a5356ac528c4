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
    /// Editor for a reservation; it has no delete or validation and saves whatever was entered.
    /// </summary>
    public class ReservationVM : BaseViewModel
    {
        #region Private Variables

        /// <summary>
        /// The model for this viewmodel
        /// </summary>
        private Reservation _model;
        /// <summary>
        /// List of Staff
        /// </summary>
        private List<Staff> _staffs;

        /// <summary>
        /// List of Staff (as string)
        /// </summary>
        private List<string> _staffNames;

        /// <summary>
        /// Staffs Selected Index
        /// </summary>
        private int _staffSelectedIndex;        
        #endregion Private Variables

        #region Constructor Methods

        /// <summary>
        /// Constructor
        /// </summary>
        public ReservationVM()
        {
            // Set Header ViewModel
            HeaderModel = new HeaderModel((App)Application.Current);

            _model = new Reservation();

            // Init Values in Model
            _model.LastUpdateTime = DateTime.Now;
            _model.LastUpdateUser = HeaderModel.StaffName;
            // Starts the comma separated lists empty rather than null.
            _model.ClassTimes = string.Empty;
            _model.Options = string.Empty;
            ConstructorInit();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="model">Model.Reservation</param>
        public ReservationVM(Reservation model)
        {
            // Set Header ViewModel
            HeaderModel = new HeaderModel((App)Xamarin.Forms.Application.Current);

            // Init Values in Model
            _model = model;

            // Uses the passed model directly, so edits change that object even if the user leaves
            // without saving.
            ConstructorInit();
        }

        /// <summary>
        /// Constructor completion method
        /// </summary>
        private void ConstructorInit()
        {
            // Only active staff can be picked as director; an inactive director gives index -1.
            _staffs = App.Database.GetStaffList(FetchType.Active, default(DateTime)).Result;

            _staffNames = _staffs
                .Select(item => item.Name)
                .ToList<string>();

            _staffSelectedIndex = _staffs.FindIndex(p => p.Id == this.Director);
        }
        #endregion Constructor Methods

        #region Public Properties
        /// <summary>
        /// The Model Reservation 
        /// </summary>
        public Reservation Reservation
        {
            get { return _model; }
        }

        /// <summary>
        /// Header ViewModel
        /// </summary>
        public HeaderModel HeaderModel { get; set; }

        /// <summary>
        /// Staffs non selected property
        /// </summary>
        public List<string> Staffs
        {
            get { return _staffNames; }
        }

        /// <summary>
        /// Staffs Selected Index for binding to Director
        /// </summary>
        public int StaffSelectedIndex
        {
            get { return _staffSelectedIndex; }
            set
            {
                if (_staffSelectedIndex != value)
                {
                    _staffSelectedIndex = value;
                    // Load selected director
                    Director = _staffs[_staffSelectedIndex].Id;
                }
            }
        }

        /// <summary>
        /// Reservation Id
        /// </summary>
        public string Id
        {
            get { return _model.Id; }
        }

        /// <summary>
        /// Reservation Name
        /// </summary>
        public string Name
        {
            get { return _model.Name ?? string.Empty; }
            set { _model.Name = value; }
        }

        /// <summary>
        /// Council
        /// </summary>
        public string Council
        {
            get { return _model.Council ?? string.Empty; }
            set { _model.Council = value; }
        }

        /// <summary>
        /// Address1
        /// </summary>
        public string Address1
        {
            get { return _model.Address1 ?? string.Empty; }
            set { _model.Address1 = value; }
        }

        /// <summary>
        /// Address2
        /// </summary>
        public string Address2
        {
            get { return _model.Address2 ?? string.Empty; }
            set { _model.Address2 = value; }
        }

        /// <summary>
        /// City
        /// </summary>
        public string City
        {
            get { return _model.City ?? string.Empty; }
            set { _model.City = value; }
        }

        /// <summary>
        /// State
        /// </summary>
        public string State
        {
            get { return _model.State ?? string.Empty; }
            set { _model.State = value; }
        }

        /// <summary>
        /// PostalCode
        /// </summary>
        public string PostalCode
        {
            get { return _model.PostalCode ?? string.Empty; }
            set { _model.PostalCode = value; }
        }

        /// <summary>  
        /// Phone
        /// </summary>
        public string Phone
        {
            get { return _model.Phone ?? string.Empty; }
            set { _model.Phone = value; }
        }

        /// <summary>
        /// Email
        /// </summary>
        public string Email
        {
            get { return _model.Email ?? string.Empty; }
            set { _model.Email = value; }
        }

        /// <summary>
        /// Director
        /// </summary>
        public string Director
        {
            get { return _model.Director ?? string.Empty; }
            set { _model.Director = value; }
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
            get { return PermissionHelper.HasPermission(ReqPermission.Setup_Camp_Reservation_Save.ToString()); }
        }
        #endregion Public Properties

        #region Public Methods
        /// <summary>
        /// Process Save
        /// </summary>
        public override void ProcessSave()
        {
            Reservation reservation = this.Reservation;

            reservation.LastUpdateTime = DateTime.Now;
            // Assumes "STAFF" is set in application properties at login.
            reservation.LastUpdateUser = (string)Application.Current.Properties["STAFF"];

            // If this is from the Office, make sure update time gets updated
            if (Device.RuntimePlatform == "UWP")
            {
                reservation.ServerUpdateTime = reservation.LastUpdateTime;
            }

            // Not awaited; the page is popped without waiting for the save to finish.
            App.Database.SaveAsync(reservation);
            Utilities.PopAsync();
        }
        #endregion Public Methods
    }
}
