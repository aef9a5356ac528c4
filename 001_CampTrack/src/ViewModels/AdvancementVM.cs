/*
 * Wraps an Advancement for an edit page where HasFee is the only writable field, while the name,
 * revision and update stamps are read-only. A new advancement starts active and is stamped with
 * the current staff name. An existing one is edited in place, because the constructor keeps the
 * instance it is given. ProcessSave stamps the time and user, copies the time to ServerUpdateTime
 * on UWP, saves and pops the page.
 */
using System;
using CampTrack.Common;
using CampTrack.Helpers;
using CampTrack.Models;
using Xamarin.Forms;

namespace CampTrack.ViewModels
{
    /// <summary>
    /// Editor for an advancement; only the fee flag is editable here.
    /// </summary>
    public class AdvancementVM : BaseViewModel
    {
        Advancement _model;

        public HeaderModel HeaderModel { get; set; }

        public AdvancementVM()
        {
            HeaderModel = new HeaderModel((App)Application.Current);
            _model = new Advancement();
            _model.LastUpdateTime = DateTime.Now;
            _model.LastUpdateUser = HeaderModel.StaffName;
            _model.Active = true;
        }

        public AdvancementVM(Advancement model)
        {
            HeaderModel = new HeaderModel((App)Application.Current);
            // The caller's instance is kept as it is and not reloaded, so toggling HasFee changes
            // that object even before a save.
            _model = model;
        }

        public Advancement Advancement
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
        }

        public string Revision
        {
            get => _model.Revision ?? string.Empty;
        }

        public bool HasFee
        {
            get => _model.HasFee;
            set => _model.HasFee = value;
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
            // Save is enabled only when the user holds the permission named by this ReqPermission
            // member.
            get => PermissionHelper.HasPermission(ReqPermission.Setup_Camp_Advancement_Save.ToString());
        }

        public override void ProcessSave()
        {
            var adv = Advancement;
            adv.LastUpdateTime = DateTime.Now;
            // The user comes from the "STAFF" application property, so a save overwrites the name
            // set in the constructor.
            adv.LastUpdateUser = (string)Application.Current.Properties["STAFF"];
            if (Device.RuntimePlatform == "UWP")
            {
                adv.ServerUpdateTime = adv.LastUpdateTime;
            }
            App.Database.SaveAsync(adv);
            Utilities.PopAsync();
        }
    }
}
