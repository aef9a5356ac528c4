/*
 * Lets the user choose an active program area and stores that choice in the app's persistent
 * properties. The constructor loads the active areas and builds "CampName Name" labels in the same
 * order. It then preselects the area whose Id matches the stored program-area key. Picking an
 * index copies that area's Id, label and camp into ProgramArea, ProgramAreaName and CampKey.
 * ProcessSave writes these under "AREA", "AREAKEY" and "CAMPKEY", saves the properties and closes
 * the page.
 */
using CampTrack.Models;
using CampTrack.Helpers;
using System.Collections.Generic;
using Xamarin.Forms;

namespace CampTrack.ViewModels
{
    class ChangeProgramAreaVM : BaseViewModel
    {
        List<ProgramAreaJoin> _programAreas;
        List<string> _programAreaNames;
        int _programAreaSelectedIndex;

        public HeaderModel HeaderModel { get; set; }

        public List<string> ProgramAreas
        {
            get
            {
                return _programAreaNames;
            }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so FindIndex can already compare
        /// against this stored key.
        /// </summary>
        string _programAreeaKey = App.GetProdgramAreaKey();
        string _programAreeaName = string.Empty;

        public ChangeProgramAreaVM()
        {
            HeaderModel = new HeaderModel((App)Application.Current);
            _programAreas = App.Database.GetProgramAreaList(FetchType.Active).Result;
            _programAreaNames = new List<string>();
            foreach (var pa in _programAreas)
            {
                _programAreaNames.Add(pa.CampName + " " + pa.Name);
            }

            // FindIndex gives -1 when no active area matches, which leaves the picker with no
            // selection.
            _programAreaSelectedIndex = _programAreas.FindIndex(p => p.Id == ProgramArea);
            if (Application.Current.Properties.ContainsKey("AREA"))
                _programAreeaName = (string)Application.Current.Properties["AREA"];
        }

        public string ProgramArea
        {
            get
            {
                return _programAreeaKey;
            }
            set
            {
                _programAreeaKey = value;
            }
        }

        public string CampKey
        {
            get { return App.GetCampKey(); }
            // The setter writes directly into Application.Current.Properties, so a new pick
            // changes "CAMPKEY" in memory before ProcessSave runs.
            set { Application.Current.Properties["CAMPKEY"] = value; }
        }

        public string ProgramAreaName
        {
            get
            {
                return _programAreeaName;
            }
            set
            {
                _programAreeaName = value;
            }
        }

        public int ProgramAreaSelectedIndex{
            get
            {
                return _programAreaSelectedIndex;
            }
            set
            {
                if (_programAreaSelectedIndex != value)
                {
                    _programAreaSelectedIndex = value;
                    // All three values come from the same index, so they always describe one area.
                    ProgramArea = _programAreas[_programAreaSelectedIndex].Id;
                    ProgramAreaName = _programAreaNames[_programAreaSelectedIndex];
                    CampKey = _programAreas[_programAreaSelectedIndex].Camp;
                }

            }
        }

        public bool CanSave { get { return PermissionHelper.HasPermission(ReqPermission.Program_Area_Change.ToString()); } }

        public override void ProcessSave()
        {
            ChangeProgramAreaVM vm = this;

            //First some validation
            if (vm.ProgramArea == null)
            {
                Common.Utilities.DisplayOk("Program Area is required", "");
                return;
            }
            // These values reach storage only through the SavePropertiesAsync call below.
            Application.Current.Properties["AREA"] = vm.ProgramAreaName;
            Application.Current.Properties["AREAKEY"] = vm.ProgramArea;
            Application.Current.Properties["CAMPKEY"] = vm.CampKey;
            
            Application.Current.SavePropertiesAsync();

            Common.Utilities.PopAsync();
        }
    }
}
