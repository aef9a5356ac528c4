/*
 * Backs a page that sets a tablet up for one program area and week. Field initializers read the
 * stored week, area and camp keys before the constructor runs. The constructor then loads the
 * active program areas and weeks, builds display lists in matching order, finds the picker indexes
 * of the stored keys, and reads the saved display names from application properties. Picker index
 * setters copy ids and names from the loaded lists. CanSave combines a started flag, the page mode
 * and the user's permissions.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using CampTrack.Models;
using Xamarin.Forms;
using CampTrack.Helpers;

namespace CampTrack.ViewModels
{
    class InitializeTabletVM : INotifyPropertyChanged
    {
        private List<ProgramAreaJoin> _programAreas;
        private List<string> _programAreaNames;
        private List<Week> _weeks;
        private List<string> _weekNames;

        /// <summary>
        /// Field initializers run before the constructor body, so the FindIndex calls there already
        /// see these stored keys.
        /// </summary>
        private string _weekKey = App.GetWeekKey();
        private string _areaKey = App.GetProdgramAreaKey();
        private string _campKey = App.GetCampKey();
        private string _weekName;
        private int _weekSelectedIndex;
        private string _areaName;
        private int _programAreaSelectedIndex;
        public HeaderModel HeaderModel { get; set; }

        public InitializeTabletVM()
        {
            HeaderModel = new HeaderModel((App)App.Current);

            NeedSignon = false;

            // A sign-on is needed when "NICK" is missing or holds an empty string.
            if (!Application.Current.Properties.ContainsKey("NICK") ||
                string.IsNullOrEmpty((string)Application.Current.Properties["NICK"]))
            {
                NeedSignon = true;
            }

            _programAreas = App.Database.GetProgramAreaList(FetchType.Active).Result;
            _programAreaNames = new List<string>();
            foreach (ProgramAreaJoin item in _programAreas)
            {
                // Each entry shows the camp name, a space, then the area name. For example, camp
                // "North" and area "Archery" give "North Archery".
                _programAreaNames.Add(item.CampName + " " + item.Name);
            }
            // -1 when the stored area key is not among the active areas, which leaves the picker
            // unselected.
            _programAreaSelectedIndex = _programAreas.FindIndex(p => p.Id == ProgramArea);

            _weeks = App.Database.GetWeekList(FetchType.Active).Result;
            _weekNames = new List<string>();
            foreach (Week item in _weeks)
            {
                _weekNames.Add(item.Name);
            }
            _weekSelectedIndex = _weeks.FindIndex(p => p.Id == Week);

            _areaName = string.Empty;
            // The stored display names are used as they are and are not re-derived from the loaded
            // lists, so they show even when the picker index is -1.
            if (Application.Current.Properties.ContainsKey("AREA"))
            {
                _areaName = (string)Application.Current.Properties["AREA"];
            }

            _weekName = string.Empty;
            if (Application.Current.Properties.ContainsKey("WEEK"))
            {
                _weekName = (string)Application.Current.Properties["WEEK"];
            }
        }

        /// <summary>
        /// While this is true, CanSave returns false whatever the permissions.
        /// </summary>
        public bool HasStarted { get; set; }

        public bool IsInitializePage { get; set; }

        private bool _notBusy = true;

        public bool IsBusy { get; set; }

        public bool NotBusy
        {
            get
            {
                return _notBusy;
            }
            set
            {
                _notBusy = value;
            }
        }

        public bool NeedSignon { get; set; }

        public List<string> ProgramAreas
        {
            get
            {
                return _programAreaNames;
            }
        }

        public List<string> Weeks
        {
            get
            {
                return _weekNames;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnViewChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CurrentTable"));
            // Raising "CanSave" makes the bound save control read it again after HasStarted or
            // IsInitializePage changes.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CanSave"));
        }

        public void ViewChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        public string IpAddress { get; set; }

        public string CurrentTable { get; set; }

        public bool Append { get; set; }

        public string Week
        {
            get
            {
                return _weekKey;
            }
            set
            {
                _weekKey = value;
            }
        }

        public string WeekName
        {
            get
            {
                return _weekName;
            }
            set
            {
                _weekName = value;
            }
        }

        public int WeekSelectedIndex
        {
            get
            {
                return _weekSelectedIndex;
            }
            set
            {
                // Only a real change updates the key and name, taken together from the parallel
                // week lists.
                if (_weekSelectedIndex != value)
                {
                    _weekSelectedIndex = value;
                    Week = _weeks[_weekSelectedIndex].Id;
                    WeekName = _weekNames[_weekSelectedIndex];
                }
            }
        }
        public string ProgramArea
        {
            get
            {
                return _areaKey;
            }
            set
            {
                _areaKey = value;
            }
        }

        public string CampKey
        {
            get
            {
                return _campKey;
            }
            set
            {
                _campKey = value;
            }
        }

        public string ProgramAreaName
        {
            get
            {
                return _areaName;
            }
            set
            {
                _areaName = value;
            }
        }

        public int ProgramAreaSelectedIndex
        {
            get
            {
                return _programAreaSelectedIndex;
            }
            set
            {
                // The area id, display name and camp key all come from the same index, so they
                // always describe one program area.
                if (_programAreaSelectedIndex != value)
                {
                    _programAreaSelectedIndex = value;
                    ProgramArea = _programAreas[_programAreaSelectedIndex].Id;
                    ProgramAreaName = _programAreaNames[_programAreaSelectedIndex];
                    CampKey = _programAreas[_programAreaSelectedIndex].Camp;
                }
            }
        }

        public bool CanSave
        {
            get
            {
                // Once a run has started, saving is blocked. Otherwise the initialize page checks
                // the initialize-tablet permission and any other page checks the load-tablet
                // permission.
                if (HasStarted)
                {
                    return false;
                }

                if (IsInitializePage)
                {
                    return PermissionHelper.HasPermission(ReqPermission.Setup_Program_Area_Initialize_Tablet.ToString());
                }
                else
                {
                    return PermissionHelper.HasPermission(ReqPermission.Setup_Program_Area_Load_Tablet.ToString());
                }
            }
        }
    }
}
