/*
 * Wraps a Camp for an edit page, with a name and a director picked from the active staff.
 * ProcessSave checks the name's length, capitalises its first letter, rejects a new camp whose
 * name an active camp already has, and then either inserts the camp with its name as the key or
 * saves the existing one. ProcessDelete only clears Active and saves. Both paths call Stamp first
 * and pop the page when they succeed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CampTrack.Common;
using CampTrack.Helpers;
using CampTrack.Models;
using Xamarin.Forms;

namespace CampTrack.ViewModels
{
    /// <summary>
    /// Editor for a camp: name and director; delete only clears Active.
    /// </summary>
    public class CampVM : BaseViewModel
    {
        Camp _model;
        /// <summary>
        /// Kept in the same order as _staffNames, so the picker index selects the Director Id.
        /// </summary>
        List<Staff> _staffs;
        List<string> _staffNames;
        int _staffSelectedIndex;

        public HeaderModel HeaderModel { get; set; }

        public CampVM()
        {
            HeaderModel = new HeaderModel((App)Application.Current);
            _model = new Camp();
            _model.LastUpdateTime = DateTime.Now;
            _model.LastUpdateUser = HeaderModel.StaffName;
            _model.Active = true;
            ConstructorInit();
        }

        public CampVM(Camp model)
        {
            HeaderModel = new HeaderModel((App)Application.Current);
            _model = model;
            ConstructorInit();
        }

        void ConstructorInit()
        {
            _staffs = App.Database.GetStaffList(FetchType.Active).Result;
            _staffNames = _staffs.Select(item => item.Name).ToList();
            // The result is -1 when there is no director or the director is not an active staff
            // member.
            _staffSelectedIndex = _staffs.FindIndex(p => p.Id == _model.Director);
        }

        public Camp Camp
        {
            get => _model;
        }

        public string Id
        {
            get => _model.Id;
        }

        public string Name
        {
            get => _model.Name ?? string.Empty;
            set => _model.Name = value;
        }

        public List<string> Staffs
        {
            get => _staffNames;
        }

        public int StaffSelectedIndex
        {
            get => _staffSelectedIndex;
            set
            {
                // The value must be a valid index into _staffs, because it is used directly to
                // read the Id stored in Director.
                if (_staffSelectedIndex != value)
                {
                    _staffSelectedIndex = value;
                    _model.Director = _staffs[_staffSelectedIndex].Id;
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

        public bool CanSave
        {
            get => PermissionHelper.HasPermission(ReqPermission.Setup_Camp_Save.ToString());
        }

        public bool CanDelete
        {
            // A camp that has not been saved has no Id, so it cannot be deleted.
            get => !string.IsNullOrEmpty(_model.Id) && CanSave;
        }

        public override void ProcessSave()
        {
            var camp = Camp;
            // A name such as "a" is rejected before any database work is done.
            if (string.IsNullOrEmpty(camp.Name) || camp.Name.Length < 2)
            {
                Utilities.DisplayOk("Name is required and must be at least 2 characters", string.Empty);
                return;
            }
            // Only the first character changes, so "lakeside" becomes "Lakeside" and "lAKE"
            // becomes "LAKE".
            camp.Name = camp.Name.Substring(0, 1).ToUpper() + camp.Name.Substring(1);
            // Duplicate names are checked only for new camps, against active camps.
            if (string.IsNullOrEmpty(camp.Id) && App.Database.GetCampList(FetchType.Active).Result.Any(t => t.Name == camp.Name))
            {
                Utilities.DisplayOk("Duplicate Name", string.Empty);
                return;
            }
            // Saving always marks the camp active, even if it was inactive before.
            camp.Active = true;
            Stamp();
            try
            {
                if (string.IsNullOrEmpty(camp.Id))
                {
                    // The camp name becomes the key, so renaming later leaves the key unchanged.
                    camp.SetKey(camp.Name);
                    // The insert failing lands in the catch below.
                    App.Database.InsertAsync(camp);
                }
                else
                {
                    App.Database.SaveAsync(camp);
                }
            }
            catch
            {
                // A deleted camp can still hold the name as its key.
                camp.Id = null;
                // The camp stays on the page with its Id cleared, so the next save tries an insert
                // again under whatever name is then entered.
                Utilities.DisplayOk("Name already in use; Names must be unique", string.Empty);
                return;
            }
            Utilities.PopAsync();
        }

        public override void ProcessDelete()
        {
            // The row stays stored and only Active changes, so its name key remains in use.
            _model.Active = false;
            Stamp();
            App.Database.SaveAsync(_model);
            Utilities.PopAsync();
        }

        /// <summary>
        /// Shared by save and delete, so both paths write the same time, user and UWP server stamp.
        /// </summary>
        void Stamp()
        {
            _model.LastUpdateTime = DateTime.Now;
            _model.LastUpdateUser = (string)Application.Current.Properties["STAFF"];
            if (Device.RuntimePlatform == "UWP")
            {
                _model.ServerUpdateTime = _model.LastUpdateTime;
            }
        }
    }
}
