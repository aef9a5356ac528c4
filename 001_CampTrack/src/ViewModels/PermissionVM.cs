/*
 * Wraps a Permission for a page that picks the required user level from the members of UserType.
 * The constructor builds parallel lists of level names, with underscores shown as spaces, and
 * their int values, so that choosing an index writes the matching int into LevelRequired.
 * ProcessSave turns the displayed Id back into the stored key, stamps the time and user, saves and
 * pops the page.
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
    /// Editor for the level a permission requires. The Id comes in as displayed, with spaces for
    /// the underscores of the stored key.
    /// </summary>
    public class PermissionVM : BaseViewModel
    {
        Permission _model;
        List<int> _permissionLevelNumbers;
        List<string> _permissionLevelNames;
        int _permissionLevelSelectedIndex;

        public HeaderModel HeaderModel { get; set; }

        public PermissionVM(Permission model)
        {
            HeaderModel = new HeaderModel((App)Application.Current);
            _model = model;
            // Names and values follow enum declaration order, so one index gives both.
            _permissionLevelNames = Enum.GetNames(typeof(UserType)).Select(n => n.Replace("_", " ")).ToList();
            // These are the integer values of the same members, in the same order as the names
            // above.
            _permissionLevelNumbers = ((int[])Enum.GetValues(typeof(UserType))).ToList();
            // The result is -1 when LevelRequired is not a declared UserType value, and the picker
            // then shows no selection.
            _permissionLevelSelectedIndex = _permissionLevelNumbers.IndexOf(model.LevelRequired);
        }

        public Permission Permission
        {
            get => _model;
        }

        public string Id
        {
            get => _model.Id;
        }

        public List<string> PermissionLevels
        {
            get => _permissionLevelNames;
        }

        public int PermissionLevelSelectedIndex
        {
            get => _permissionLevelSelectedIndex;
            set
            {
                if (_permissionLevelSelectedIndex != value)
                {
                    _permissionLevelSelectedIndex = value;
                    // Picking index 2, for example, stores the third declared UserType value.
                    _model.LevelRequired = _permissionLevelNumbers[_permissionLevelSelectedIndex];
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
            get => PermissionHelper.HasPermission(ReqPermission.Setup_Camp_Permission_Save.ToString());
        }

        public override void ProcessSave()
        {
            var p = Permission;
            // Back to the stored key, which is the ReqPermission name.
            p.Id = p.Id.Replace(" ", "_");
            p.LastUpdateTime = DateTime.Now;
            p.LastUpdateUser = (string)Application.Current.Properties["STAFF"];
            if (Device.RuntimePlatform == "UWP")
            {
                // ServerUpdateTime follows LastUpdateTime only on the UWP platform.
                p.ServerUpdateTime = p.LastUpdateTime;
            }
            App.Database.SaveAsync(p);
            Utilities.PopAsync();
        }
    }
}
