/*
 * Holds the state of an import page: the chosen file type, the column layout that type expects,
 * and, for types that need one, the active week the rows belong to. Picker indexes map to enum
 * values or week records through lists built in the constructor. Each selection change clears
 * CurrentTable and calls OnViewChanged so the bound controls refresh. FilePath, Filedata,
 * Statistics and the other plain properties raise no notification of their own; ViewChanged raises
 * one named property when asked.
 */
using CampTrack.Helpers;
using CampTrack.Models;
using Plugin.FilePicker.Abstractions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace CampTrack.ViewModels
{
    public class ImportVM : INotifyPropertyChanged
    {
        public HeaderModel HeaderModel { get; set; }
        public bool IsBusy;

        public ImportVM()
        {
            HeaderModel = new HeaderModel((App)App.Current);

            PreviewData = false;

            // -1 means no file type has been chosen yet, so the first picker selection counts as a
            // change, even index 0.
            _fileTypeSelectedIndex = -1;
            // Enum.GetNames and Enum.GetValues list members in the same order, so index i of the
            // names list and of the numbers list describes the same member.
            _fileTypeNames = Enum.GetNames(typeof(FileType)).ToList();
            _fileTypeNumbers = ((int[])Enum.GetValues(typeof(FileType))).ToList();
            for (int i = 0; i < _fileTypeNames.Count; i++)
            {
                // Underscores become spaces for display. For example, a name "A_B" is shown as "A
                // B".
                _fileTypeNames[i] = _fileTypeNames[i].Replace("_", " ");
            }

            // Blocks on the query. Week has not been assigned yet at this point, so the FindIndex
            // runs against a null key.
            _weeks = App.Database.GetWeekList(FetchType.Active).Result;
            _weekNames = _weeks.Select(item => item.Name).ToList();
            _weekSelectedIndex = _weeks.FindIndex(p => p.Id == Week);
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

        private List<string> _fileTypeNames;
        public List<string> FileTypes
        {
            get
            {
                return _fileTypeNames;
            }
        }

        private List<int> _fileTypeNumbers;

        private List<Week> _weeks;
        private List<string> _weekNames;

        public List<string> Weeks
        {
            get
            {
                return _weekNames;
            }
        }

        public string ExpectedFormat { get; set; }

        public string FileToImport { get; set; }

        public string CurrentTable { get; set; }

        public string FilePath { get; set; }

        public bool PreviewData { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnViewChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CurrentTable"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("FileToImport"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ExpectedFormat"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NeedWeek"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Weeks"));
        }

        public void ViewChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        public bool CanSave
        {
            get
            {
                return PermissionHelper.HasPermission(ReqPermission.Admin_Import.ToString());
            }
        }

        public Plugin.FilePicker.Abstractions.IFilePicker CrossFileData { get; set; }

        public FileData Filedata { get; set; }

        public string Statistics { get; set; }

        public string Unknowns { get; set; }

        public int FileTypeSelected { get; set; }

        private int _fileTypeSelectedIndex;
        public int FileTypeSelectedIndex
        {
            get
            {
                return _fileTypeSelectedIndex;
            }
            // Only a real change remaps FileTypeSelected and clears CurrentTable. The format text,
            // NeedWeek and the notifications are recomputed on every assignment, even an equal
            // one.
            set
            {
                if (_fileTypeSelectedIndex != value)
                {
                    _fileTypeSelectedIndex = value;
                    FileTypeSelected = _fileTypeNumbers[_fileTypeSelectedIndex];
                    CurrentTable = string.Empty;
                }

                // Type 0 is the app's own format. Types 1 and 2 each describe their expected
                // columns. Any other value leaves ExpectedFormat unchanged.
                if (this.FileTypeSelected == 1)
                {
                    ExpectedFormat = "Week, Camp, Troop, Council, Last Name, First Name, and Youth columns expected.";
                }

                if (this.FileTypeSelected == 2)
                {
                    ExpectedFormat = "Week, Camp, Troop, Council, Last Name, First Name, Block (A/B/H1/H2/H3), Area, Badge, and Status (approved) columns expected.";
                }

                if (this.FileTypeSelected == 0)
                {
                    ExpectedFormat = "Camp Track format.";
                }

                NeedWeek = false;
                // Only types 1 and 2 need a week. For example, type 2 sets NeedWeek true, while
                // type 0 leaves it false.
                if (this.FileTypeSelected == 2 || this.FileTypeSelected == 1)
                {
                    NeedWeek = true;
                }

                if (NeedWeek)
                {
                    // The week list is reloaded only when it is empty. The new names reach the
                    // picker through the "Weeks" notification raised by OnViewChanged.
                    if (_weeks.Count == 0)
                    {
                        _weeks = App.Database.GetWeekList(FetchType.Active).Result;
                        _weekNames = _weeks.Select(item => item.Name).ToList();
                        _weekSelectedIndex = _weeks.FindIndex(p => p.Id == Week);
                    }
                }

                OnViewChanged();
            }
        }

        public bool NeedWeek { get; set; }

        public string Week { get; set; }
        public string WeekName { get; set; }

        private int _weekSelectedIndex;
        public int WeekSelectedIndex
        {
            get
            {
                return _weekSelectedIndex;
            }
            set
            {
                // Picking a different week stores its id and name from the same record in _weeks,
                // then clears CurrentTable so stale results are not shown.
                if (_weekSelectedIndex != value)
                {
                    _weekSelectedIndex = value;
                    Week = _weeks[_weekSelectedIndex].Id;
                    WeekName = _weeks[_weekSelectedIndex].Name;
                    CurrentTable = string.Empty;
                    OnViewChanged();
                }
            }
        }
    }
}
