using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using CampTrack.Models;
using CampTrack.Common;
using CampTrack.Helpers;

namespace CampTrack.ViewModels
{
    /// <summary>
    /// Editor for a program area class: name, area, advancement and up to five meeting slots of
    /// day, start and end time.
    /// </summary>
    public class ProgramAreaClassVM : BaseViewModel
    {
        #region Private Variables

        /// <summary>
        /// The model for this viewmodel
        /// </summary>
        private ProgramAreaClass _model;

        private List<ProgramAreaJoin> _programAreas;
        private List<string> _programAreaNames;
        private List<Advancement> _advancements;
        private List<string> _advancementNames;
        private int _programAreaSelectedIndex;
        private int _advancementSelectedIndex;

        /// <summary>
        /// Flag to indicate that this is a new class
        /// </summary>
        private bool _isNew;

        /// <summary>
        /// Day picker: a blank for an unused slot, then the short day names the import stores
        /// </summary>
        private static readonly List<string> _days = new List<string> { string.Empty }.Concat(CultureInfo.InvariantCulture.DateTimeFormat.AbbreviatedDayNames).ToList();
        private static readonly List<string> _hours = Enumerable.Range(0, 24).Select(h => h.ToString("00")).ToList();
        private static readonly List<string> _minutes = Enumerable.Range(0, 12).Select(m => (m * 5).ToString("00")).ToList();
        #endregion Private Variables

        #region Constructor Methods

        /// <summary>
        /// Constructor; a new class starts in the current program area
        /// </summary>
        public ProgramAreaClassVM()
        {
            // Set Header ViewModel
            HeaderModel = new HeaderModel((App)Application.Current);

            _model = new ProgramAreaClass();

            // Init Values in Model
            _model.ProgramArea = App.GetProdgramAreaKey();
            _model.LastUpdateTime = DateTime.Now;
            _model.LastUpdateUser = HeaderModel.StaffName;
            _model.Active = true;

            _isNew = true;
            ConstructorInit();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="model">Model.ProgramAreaClassJoin</param>
        public ProgramAreaClassVM(ProgramAreaClassJoin model)
        {
            // Set Header ViewModel
            HeaderModel = new HeaderModel((App)Application.Current);

            // The join type has no table, so the stored row is loaded for saving.
            _model = App.Database.FetchProgramAreaClassAsync(model.Id).Result;

            _isNew = false;
            ConstructorInit();
        }

        /// <summary>
        /// Constructor completion method
        /// </summary>
        private void ConstructorInit()
        {
            _programAreas = App.Database.GetProgramAreaList(FetchType.Active).Result;
            _programAreaNames = _programAreas.Select(p => p.CampName + " " + p.Name).ToList();
            _programAreaSelectedIndex = _programAreas.FindIndex(p => p.Id == _model.ProgramArea);

            _advancements = App.Database.GetAdvancementList(FetchType.Active).Result;
            _advancementNames = _advancements.Select(a => a.Name).ToList();
            _advancementSelectedIndex = _advancements.FindIndex(a => a.Id == _model.Advancement);
        }
        #endregion Constructor Methods

        #region Public Properties
        /// <summary>
        /// The Model ProgramAreaClass
        /// </summary>
        public ProgramAreaClass ProgramAreaClass
        {
            get { return _model; }
        }

        /// <summary>
        /// Header ViewModel
        /// </summary>
        public HeaderModel HeaderModel { get; set; }

        /// <summary>
        /// Class Id
        /// </summary>
        public string Id
        {
            get { return _model.Id; }
        }

        /// <summary>
        /// Class Name
        /// </summary>
        public string Name
        {
            get { return _model.Name ?? string.Empty; }
            set { _model.Name = value; }
        }

        /// <summary>
        /// Program Areas (as string)
        /// </summary>
        public List<string> ProgramAreas
        {
            get { return _programAreaNames; }
        }

        /// <summary>
        /// Program Areas Selected Index for binding to ProgramArea
        /// </summary>
        public int ProgramAreaSelectedIndex
        {
            get { return _programAreaSelectedIndex; }
            set
            {
                if (_programAreaSelectedIndex != value)
                {
                    _programAreaSelectedIndex = value;
                    _model.ProgramArea = _programAreas[value].Id;
                }
            }
        }

        /// <summary>
        /// Advancements (as string)
        /// </summary>
        public List<string> Advancements
        {
            get { return _advancementNames; }
        }

        /// <summary>
        /// Advancements Selected Index for binding to Advancement
        /// </summary>
        public int AdvancementSelectedIndex
        {
            get { return _advancementSelectedIndex; }
            set
            {
                if (_advancementSelectedIndex != value)
                {
                    _advancementSelectedIndex = value;
                    _model.Advancement = _advancements[value].Id;
                }
            }
        }

        public List<string> Days { get => _days; }
        public List<string> Hours { get => _hours; }
        public List<string> Minutes { get => _minutes; }

        /// <summary>
        /// Slot pickers: TimeNDay holds a day name (null when blank), TimeNStart/End a time on
        /// 1/1/0001 as ImportHelper.ImportClasses stores it; minutes go in steps of 5.
        /// </summary>
        public int Day1SelectedIndex { get => DayIndex(_model.Time1Day); set => _model.Time1Day = DayAt(value); }
        public int Day2SelectedIndex { get => DayIndex(_model.Time2Day); set => _model.Time2Day = DayAt(value); }
        public int Day3SelectedIndex { get => DayIndex(_model.Time3Day); set => _model.Time3Day = DayAt(value); }
        public int Day4SelectedIndex { get => DayIndex(_model.Time4Day); set => _model.Time4Day = DayAt(value); }
        public int Day5SelectedIndex { get => DayIndex(_model.Time5Day); set => _model.Time5Day = DayAt(value); }

        public int Time1StartHHSelectedIndex { get => _model.Time1Start.Hour; set => _model.Time1Start = At(value, _model.Time1Start.Minute); }
        public int Time1StartMMSelectedIndex { get => _model.Time1Start.Minute / 5; set => _model.Time1Start = At(_model.Time1Start.Hour, value * 5); }
        public int Time1EndHHSelectedIndex { get => _model.Time1End.Hour; set => _model.Time1End = At(value, _model.Time1End.Minute); }
        public int Time1EndMMSelectedIndex { get => _model.Time1End.Minute / 5; set => _model.Time1End = At(_model.Time1End.Hour, value * 5); }
        public int Time2StartHHSelectedIndex { get => _model.Time2Start.Hour; set => _model.Time2Start = At(value, _model.Time2Start.Minute); }
        public int Time2StartMMSelectedIndex { get => _model.Time2Start.Minute / 5; set => _model.Time2Start = At(_model.Time2Start.Hour, value * 5); }
        public int Time2EndHHSelectedIndex { get => _model.Time2End.Hour; set => _model.Time2End = At(value, _model.Time2End.Minute); }
        public int Time2EndMMSelectedIndex { get => _model.Time2End.Minute / 5; set => _model.Time2End = At(_model.Time2End.Hour, value * 5); }
        public int Time3StartHHSelectedIndex { get => _model.Time3Start.Hour; set => _model.Time3Start = At(value, _model.Time3Start.Minute); }
        public int Time3StartMMSelectedIndex { get => _model.Time3Start.Minute / 5; set => _model.Time3Start = At(_model.Time3Start.Hour, value * 5); }
        public int Time3EndHHSelectedIndex { get => _model.Time3End.Hour; set => _model.Time3End = At(value, _model.Time3End.Minute); }
        public int Time3EndMMSelectedIndex { get => _model.Time3End.Minute / 5; set => _model.Time3End = At(_model.Time3End.Hour, value * 5); }
        public int Time4StartHHSelectedIndex { get => _model.Time4Start.Hour; set => _model.Time4Start = At(value, _model.Time4Start.Minute); }
        public int Time4StartMMSelectedIndex { get => _model.Time4Start.Minute / 5; set => _model.Time4Start = At(_model.Time4Start.Hour, value * 5); }
        public int Time4EndHHSelectedIndex { get => _model.Time4End.Hour; set => _model.Time4End = At(value, _model.Time4End.Minute); }
        public int Time4EndMMSelectedIndex { get => _model.Time4End.Minute / 5; set => _model.Time4End = At(_model.Time4End.Hour, value * 5); }
        public int Time5StartHHSelectedIndex { get => _model.Time5Start.Hour; set => _model.Time5Start = At(value, _model.Time5Start.Minute); }
        public int Time5StartMMSelectedIndex { get => _model.Time5Start.Minute / 5; set => _model.Time5Start = At(_model.Time5Start.Hour, value * 5); }
        public int Time5EndHHSelectedIndex { get => _model.Time5End.Hour; set => _model.Time5End = At(value, _model.Time5End.Minute); }
        public int Time5EndMMSelectedIndex { get => _model.Time5End.Minute / 5; set => _model.Time5End = At(_model.Time5End.Hour, value * 5); }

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
            get { return PermissionHelper.HasPermission(ReqPermission.Setup_Program_Area_Class_Save.ToString()); }
        }

        /// <summary>
        /// Delete Button Enabled
        /// </summary>
        public bool CanDelete
        {
            get { return CanSave && !_isNew; }
        }
        #endregion Public Properties

        #region Public Methods
        /// <summary>
        /// Process Save
        /// </summary>
        public override void ProcessSave()
        {
            ProgramAreaClass pc = this.ProgramAreaClass;

            // Validation
            string msg = string.Empty;
            if (string.IsNullOrEmpty(pc.Name) || pc.Name.Length < 2)
            {
                msg = "Name is required and must be at least 2 characters";
            }
            else if (string.IsNullOrEmpty(pc.ProgramArea))
            {
                msg = "Program Area is required";
            }
            else if (string.IsNullOrEmpty(pc.Advancement))
            {
                msg = "Advancement is required";
            }

            if (msg != string.Empty)
            {
                Utilities.DisplayOk(msg, string.Empty);
                return;
            }

            pc.LastUpdateTime = DateTime.Now;
            pc.LastUpdateUser = (string)Application.Current.Properties["STAFF"];
            pc.Active = true;

            // If this is from the Office, make sure update time gets updated
            if (Device.RuntimePlatform == "UWP")
            {
                pc.ServerUpdateTime = pc.LastUpdateTime;
            }

            try
            {
                if (_isNew)
                {
                    // As in ImportHelper.ImportClasses, the class name is the key.
                    pc.SetKey(pc.Name);
                    App.Database.InsertAsync(pc);
                }
                else
                {
                    App.Database.SaveAsync(pc);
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
            ProgramAreaClass pc = this.ProgramAreaClass;
            pc.LastUpdateTime = DateTime.Now;
            pc.LastUpdateUser = (string)Application.Current.Properties["STAFF"];
            pc.Active = false;

            // If this is from the Office, make sure update time gets updated
            if (Device.RuntimePlatform == "UWP")
            {
                pc.ServerUpdateTime = pc.LastUpdateTime;
            }

            App.Database.SaveAsync(pc);

            Utilities.PopAsync();
        }
        #endregion Public Methods

        #region Private Methods
        private static int DayIndex(string day) => _days.IndexOf(day ?? string.Empty);

        private static string DayAt(int index) => index > 0 ? _days[index] : null;

        private static DateTime At(int hour, int minute) => new DateTime(1, 1, 1, hour, minute, 0);
        #endregion Private Methods
    }
}
