/*
 * Wraps one scout requirement record for a detail page: it exposes the record's fields, lets
 * IsComplete be toggled, saves the change, and can read the requirement aloud. ProcessSave copies
 * Id, IsComplete and ServerUpdateTime into a new ScoutAdvancementRequirement, stamps it with the
 * current time and staff name, and saves it. It then reruns the rollup over the requirement list
 * keyed by the first 32 characters of that Id, and pops the page.
 */
using CampTrack.Common;
using CampTrack.Helpers;
using CampTrack.Models;
using System;
using Xamarin.Forms;

namespace CampTrack.ViewModels
{
    public class ScoutAdvancementRequirementVM : BaseViewModel
    {
        ScoutAdvancementRequirementJoin _model;

        public HeaderModel HeaderModel { get; set; }

        public ScoutAdvancementRequirementVM()
        {
            HeaderModel = new HeaderModel((App)Application.Current);
            // A new record starts stamped with the current time and the header's staff name.
            _model = new ScoutAdvancementRequirementJoin();
            _model.LastUpdateTime = DateTime.Now;
            _model.LastUpdateUser = HeaderModel.StaffName;
            ConstructorInit();
        }

        public ScoutAdvancementRequirementVM(ScoutAdvancementRequirementJoin model)
        {
            HeaderModel = new HeaderModel((App)Application.Current);
            _model = model;
            ConstructorInit();
        }

        private void ConstructorInit()
        {
        }

        public ScoutAdvancementRequirementJoin ScoutAdvancementRequirement
        {
            get
            {
                return _model;
            }
        }

        public string Id
        {
            get
            {
                return _model.Id;
            }
        }

        public string Name
        {
            get
            {
                return _model.Name;
            }
        }
        public string Title
        {
            get
            {
                return _model.Title;
            }
        }
        public string Description
        {
            get
            {
                return _model.Description;
            }
        }

        public bool IsComplete
        {
            get
            {
                return _model.IsComplete;
            }

            set
            {
                // Only the wrapped model changes here; nothing is stored until ProcessSave.
                _model.IsComplete = value;
            }
        }

        public string LastUpdateTime
        {
            get
            {
                // Shown as two-digit month, day and year with a 12-hour clock and AM/PM marker.
                return _model.LastUpdateTime.ToString("MM/dd/yy hh:mm tt");
            }
        }

        public string LastUpdateUser
        {
            get
            {
                return (_model.LastUpdateUser == null) ? string.Empty : _model.LastUpdateUser;
            }
        }

        // Permission properties
        public bool CanSave { get { return PermissionHelper.HasPermission(ReqPermission.Scout_Requirement_Save.ToString()); } }

        public override void ProcessSave()
        {
            var vm = ScoutAdvancementRequirement;
            ScoutAdvancementRequirement sar = new ScoutAdvancementRequirement()
            {
                Id = vm.Id,
                IsComplete = vm.IsComplete,
                ServerUpdateTime = vm.ServerUpdateTime
            };
            sar.LastUpdateTime = DateTime.Now;  //Will overwrite once off the wire
            sar.LastUpdateUser = (string)Application.Current.Properties["STAFF"];  //Will overwrite once off the wire
            if (Device.RuntimePlatform == "UWP")  // UWP will overwrite once off the wire
            {
                sar.ServerUpdateTime = sar.LastUpdateTime;
            }
            App.Database.SaveAsync(sar);
            // The Id must have at least 32 characters for Substring. The rollup receives the full
            // requirement list for that prefix, which includes the record just saved.
            RollupHelper.PlumbersRollup(App.Database.GetScoutAdvancementRequirementsGrid(sar.Id.Substring(0, 32)).Result);
            Utilities.PopAsync();
        }
        public override void ProcessOther()
        {
            
            ScoutAdvancementRequirementVM vm = this;
            // Joins name, title and description with ". " so they are spoken as separate sentences
            // through the platform speech service from DependencyService.
            DependencyService.Get<ITextToSpeech>().Speak(vm.Name + ". " + vm.Title + ". " + vm.Description);
        }

    }
}
