/*
 * Holds the choices for a report page: report type, output type, week, and troop, with an option
 * to limit the report to a single troop. The constructor builds the enum-backed picker lists,
 * loads the active weeks, and loads the troops of the stored week. Changing the week reloads the
 * troop list. Each selection setter clears CurrentTable and calls OnViewChanged so bound controls
 * refresh. LimitSingleTroop ties the single-troop option to the chosen report and output types.
 * The report data lists are plain holders filled and read by the page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using CampTrack.Models;
using CampTrack.Helpers;

namespace CampTrack.ViewModels
{
    class ReportVM : INotifyPropertyChanged
    {
        public HeaderModel HeaderModel { get; set; }
        public bool IsBusy { get; set; }

        public ReportVM()
        {
            HeaderModel = new HeaderModel((App)App.Current);

            // Both pickers start at index 0. ReportTypeSelected and OutputTypeSelected keep their
            // default of 0 until a picker actually changes.
            _reportTypeSelectedIndex = 0;
            _reportTypeNames = Enum.GetNames(typeof(ReportType)).ToList();
            _reportTypeNumbers = ((int[])Enum.GetValues(typeof(ReportType))).ToList();

            _outputTypeSelectedIndex = 0;
            _outputTypeNames = Enum.GetNames(typeof(OutputType)).ToList();
            // On any platform other than UWP, the second output type is removed from both the
            // names and the numbers, so the two lists stay aligned. For example, values 0,1,2
            // become 0,2, and picker index 1 then maps to value 2.
            if (Xamarin.Forms.Device.RuntimePlatform != "UWP")
            {
                _outputTypeNames.RemoveAt(1);
            }
            _outputTypeNumbers = ((int[])Enum.GetValues(typeof(OutputType))).ToList();
            if (Xamarin.Forms.Device.RuntimePlatform != "UWP")
            {
                _outputTypeNumbers.RemoveAt(1);
            }

            // Week is set before the lookups so both the FindIndex and the troop query use the
            // stored week key.
            this.Week = App.GetWeekKey();
            _weeks = App.Database.GetWeekList(FetchType.Active).Result;
            _weekNames = _weeks.Select(item => item.Name).ToList();
            _weekSelectedIndex = _weeks.FindIndex(p => p.Id == Week);

            _troops = App.Database.GetTroopList(Week, FetchType.Active).Result;
            _troopNames = _troops.Select(item => item.Name).ToList();
            // When the week has troops, the first one is preselected. Otherwise Troop stays null
            // and the index stays at its default of 0.
            if (_troops.Count > 0)
            {
                _troopSelectedIndex = 0;
                this.Troop = _troops[_troopSelectedIndex].Id;
            }

            EnableSingleTroop = true;
        }

        private bool _notBusy = true;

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

        public bool ExportToFile { get; set; }

        public string FileToExport { get; set; }

        public string CurrentTable { get; set; }

        public string FilePath { get; set; }

        public string PageTitle { get; set; }

        public List<ReportAdvancement> ReportAdvancements { get; set; }

        public Dictionary<string, string> RequirementDescriptions { get; set; }

        public List<ReportRequirementDescription> ReportRequirementDescriptions { get; set; }

        public List<ReportAttendance> AttendanceList { get; set; }

        public List<ReportTrailblazer> BlazeList { get; set; }

        public List<Tuple<string, string, string, string>> StudentList { get; set; }

        private bool _singleTroop;
        /// <summary>
        /// Every assignment raises the full set of notifications, including the one made from
        /// LimitSingleTroop.
        /// </summary>
        public bool SingleTroop
        {
            get
            {
                return _singleTroop;
            }
            set
            {
                _singleTroop = value;
                OnViewChanged();
            }
        }

        private bool _showReqDesc;
        public bool ShowReqDesc
        {
            get
            {
                return _showReqDesc;
            }
            set
            {
                _showReqDesc = value;
                OnViewChanged();
            }
        }

        public bool CanSave
        {
            get
            {
                return PermissionHelper.HasPermission(ReqPermission.Admin_Report.ToString());
            }
        }

        private List<string> _reportTypeNames;
        public List<string> ReportTypes
        {
            get
            {
                return _reportTypeNames;
            }
        }

        private List<int> _reportTypeNumbers;
        private List<string> _outputTypeNames;
        public List<string> OutputTypes
        {
            get
            {
                return _outputTypeNames;
            }
        }
        private List<int> _outputTypeNumbers;

        private List<Week> _weeks;
        private List<string> _weekNames;
        private List<Troop> _troops;
        private List<string> _troopNames;

        public List<string> Weeks
        {
            get
            {
                return _weekNames;
            }
        }

        public List<string> Troops
        {
            get
            {
                return _troopNames;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnViewChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CurrentTable"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("FileToExport"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ExportToFile"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SingleTroop"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Troops"));
            // "CurrentTable" is raised both first and last.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("EnableSingleTroop"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CurrentTable"));
        }

        public void ViewChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        public Plugin.FilePicker.Abstractions.IFilePicker CrossFileData { get; set; }

        public Plugin.FilePicker.Abstractions.FileData Filedata { get; set; }

        public string Statistics { get; set; }

        public int ReportTypeSelected { get; set; }

        private int _reportTypeSelectedIndex;
        public int ReportTypeSelectedIndex
        {
            get
            {
                return _reportTypeSelectedIndex;
            }
            set
            {
                if (_reportTypeSelectedIndex != value)
                {
                    // ReportTypeSelected is updated before LimitSingleTroop runs, so the check
                    // sees the new report type.
                    _reportTypeSelectedIndex = value;
                    ReportTypeSelected = _reportTypeNumbers[_reportTypeSelectedIndex];
                    LimitSingleTroop();
                    CurrentTable = string.Empty;
                    OnViewChanged();
                }
            }
        }

        /// <summary>
        /// Output type 0 combined with report type 1 forces the single-troop option on and disables
        /// its switch. Any other combination re-enables the switch but leaves SingleTroop as it
        /// was.
        /// </summary>
        public void LimitSingleTroop()
        {
            if (OutputTypeSelected == 0 && ReportTypeSelected == 1)
            {
                SingleTroop = true;
                EnableSingleTroop = false;
            }
            else
            {
                EnableSingleTroop = true;
            }
        }

        public bool EnableSingleTroop { get; set; }

        public int OutputTypeSelected { get; set; }

        private int _outputTypeSelectedIndex;
        public int OutputTypeSelectedIndex
        {
            get
            {
                return _outputTypeSelectedIndex;
            }
            set
            {
                if (_outputTypeSelectedIndex != value)
                {
                    _outputTypeSelectedIndex = value;
                    OutputTypeSelected = _outputTypeNumbers[_outputTypeSelectedIndex];
                    // Output type 0 means no file export. Every other value sets ExportToFile.
                    if (OutputTypeSelected == 0)
                    {
                        this.ExportToFile = false;
                    }
                    else
                    {
                        this.ExportToFile = true;
                    }
                    CurrentTable = string.Empty;
                    // OutputTypeSelected is already updated here, so LimitSingleTroop sees the new
                    // output type.
                    LimitSingleTroop();
                    OnViewChanged();
                }
            }
        }

        public string Week { get; set; }

        private int _weekSelectedIndex;
        public int WeekSelectedIndex
        {
            get
            {
                return _weekSelectedIndex;
            }
            set
            {
                if (_weekSelectedIndex != value)
                {
                    _weekSelectedIndex = value;
                    Week = _weeks[_weekSelectedIndex].Id;
                    // A new week reloads its troops and resets the troop index to 0. When the week
                    // has no troops, Troop keeps its previous value.
                    _troops = App.Database.GetTroopList(Week, FetchType.Active).Result;
                    _troopNames = _troops.Select(item => item.Name).ToList();
                    _troopSelectedIndex = 0;
                    if (_troops.Count > 0)
                    {
                        this.Troop = _troops[_troopSelectedIndex].Id;
                    }

                    CurrentTable = string.Empty;

                    OnViewChanged();
                }
            }
        }

        public string Troop { get; set; }
        public string TroopName
        {
            get
            {
                // Guards both -1 and an index past the end, for example index 0 with an empty
                // troop list after a week change. Either case returns an empty name.
                if (_troopSelectedIndex != -1 && _troopSelectedIndex < _troopNames.Count)
                {
                    return _troopNames[_troopSelectedIndex];
                }
                else
                {
                    return "";
                }
            }
        }

        private int _troopSelectedIndex;

        public int TroopSelectedIndex
        {
            get
            {
                return _troopSelectedIndex;
            }
            set
            {
                if (_troopSelectedIndex != value)
                {
                    _troopSelectedIndex = value;
                    // -1 means the picker was cleared, which gives an empty Troop id.
                    this.Troop = (_troopSelectedIndex == -1) ? "" : _troops[_troopSelectedIndex].Id;
                    CurrentTable = string.Empty;

                    OnViewChanged();
                }
            }
        }
    }
}
