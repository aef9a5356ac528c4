/*
 * Backs the page for adding or editing a goal and composing one objective's mastery criteria. Each
 * constructor stores the Goal or Student it was given and then runs CommonInstan. CommonInstan
 * builds the display lists from enums and fixed phrases, creates a new Goal when none was passed,
 * and fills a fresh Objective with defaults. Picker index properties copy each selection into
 * ObjModel, switch the Show flags that decide which inputs are visible, and call RebuildMastery to
 * refresh ObjPreview from Objective.BuildMastery. Because the Show flags and most other values are
 * auto-properties, the setters raise change events by name through ViewChanged so bound views
 * update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CampTrack.Models;

namespace CampTrack.ViewModels
{
    /// <summary>
    /// Overrides none of BaseViewModel's Process methods, so its Save, Delete and Other commands
    /// run the empty base bodies and Cancel pops the page.
    /// </summary>
    internal class GoalItemVM : BaseViewModel
    {
        #region Private Variables
        /// <summary>
        /// Goal being edited; CommonInstan replaces null with a new Goal, so the properties that
        /// read it assume it is set.
        /// </summary>
        private Goal _model;
        private Student _stuModel;
        /// <summary>
        /// Objective being composed; created fresh in CommonInstan and written by the picker
        /// setters.
        /// </summary>
        private Objective _objModel;
        private string _name;
        private List<Objective> objList;
        /// <summary>
        /// Display text for the pickers, produced from enum names in CommonInstan; the list index,
        /// not the text, is what gets stored on the Objective.
        /// </summary>
        private List<string> _measurementList;
        private List<string> _yesNoList;
        private List<string> _proficiencyList;
        private List<string> _comparatorList;
        /// <summary>
        /// Backing indexes for the picker properties; each setter writes its value through to
        /// ObjModel under its own rules.
        /// </summary>
        int _objectiveProficiencyTypeSelectedIndex;
        int _objectiveYesNoTypeSelectedIndex;
        int _objectiveComparatorTypeSelectedIndex;
        int _objectiveMeasurementTypeSelectedIndex;
        int _repetitionListSelectedIndex;
        int _durationListSelectedIndex;
        #endregion

        #region Properties
        #region Header
        public HeaderModel HeaderModel { get; set; }
        #endregion
        #endregion

        public Goal Model
        {
            get { return _model; }
            set { _model = value; }
        }

        /// <summary>
        /// NotProgressive reads this list.
        /// </summary>
        public List<Objective> ObjList = new List<Objective>();

        #region Constructors
        public GoalItemVM()
        {
            CommonInstan();
        }
        /// <summary>
        /// Wraps an existing goal; CommonInstan then leaves its dates and values untouched and only
        /// adds a new blank objective.
        /// </summary>
        public GoalItemVM(Goal model)
        {
            _model = model;
            CommonInstan();
        }

        /// <summary>
        /// StuFirstName is set before CommonInstan runs because CommonInstan builds ObjPrefix from
        /// it.
        /// </summary>
        public GoalItemVM(Student stuModel)
        {
            _stuModel = stuModel;
            StuFirstName = _stuModel.StuFirstName;
            CommonInstan();
        }

        /// <summary>
        /// Shared setup for every constructor. It must run after _model and StuFirstName are
        /// assigned, because it tests _model for null and builds ObjPrefix from StuFirstName.
        /// </summary>
        private void CommonInstan()
        {
            // Enum.GetNames returns names sorted by underlying value, so the indexes tested
            // elsewhere (0, 2, 6) depend on the enum's declared values.
            _measurementList = Enum.GetNames(typeof(ObjectiveMeasurementType)).ToList();
            for (int i = 0; i < _measurementList.Count; i++)
            {
                // Replace works on substrings, so a name such as YesNo becomes "Yes / No"; names
                // without these fragments pass through unchanged.
                _measurementList[i] = _measurementList[i].Replace("YesNo", "Yes / No");
                _measurementList[i] = _measurementList[i].Replace("Percent", "Percent Score");
                _measurementList[i] = _measurementList[i].Replace("Proficiency", "Proficiency Level");
            }

            HeaderModel = new HeaderModel(App.Current as App);
            // Only a missing goal gets defaults: the created and updated stamps share one instant,
            // and the end date is December 31 of the creation year.
            if (_model == null)
            {
                _model = new Goal();
                _name = "Add Goal";
                _model.GoaCreatedWhen = System.DateTime.Now;
                _model.GoaUpdatedWhen = _model.GoaCreatedWhen;
                _model.GoaEndDate = new System.DateTime(_model.GoaCreatedWhen.Year, 12, 31);
                objList = new List<Objective>();
            }
            _objModel = new Objective();

            if (string.IsNullOrEmpty(StuFirstName))
                StuFirstName = "Student";
            // With no name supplied the prefix reads "Student will".
            ObjPrefix = StuFirstName + " will";

            _yesNoList = Enum.GetNames(typeof(ObjectiveYesNoLevel)).ToList();
            // These picker setters already call RebuildMastery while _objModel has only its
            // constructed values. With the measurement index still 0, this setter also writes
            // ObjMeasurementNN, and the comparator setter writes ObjComparator 0; both values are
            // overwritten below.
            YesNoListSelectedIndex = _yesNoList.Count - 1;     // enum contains one at end for NA

            _comparatorList = Enum.GetNames(typeof(ObjectiveComparatorType)).ToList();
            for (int i = 0; i < _comparatorList.Count; i++)
            {
                // Underscores in enum names become spaces for display only.
                _comparatorList[i] = _comparatorList[i].Replace("_", " ");
            }
            ComparatorListSelectedIndex = 0;

            _proficiencyList = Enum.GetNames(typeof(ObjectiveProficiencyLevel)).ToList();
            for (int i = 0; i < _proficiencyList.Count; i++)
            {
                _proficiencyList[i] = _proficiencyList[i].Replace("_", " ");
            }
            ProficiencyListSelectedIndex = _proficiencyList.Count - 1;     // enum contains one at end for NA

            // Eight repetition phrases whose positions match cases 0 to 7 in
            // RepetitionListSelectedIndex; NN and N1/N2 mark where the user's numbers go.
            string[] z = new string[] { "once",
                                        "on average",
                                        "NN% of the time",
                                            "for NN consecutive days",
                                            "for NN consecutive weeks",
                                            "in N1 out of N2 attempts",
                                            "in N1 out of N2 days",
                                            "in N1 out of N2 weeks"
            };

            RepetitionList = z.ToList();
            var zz = new string[] {
                                      "in N1 out of N2 attempts",
                                      "in N1 out of N2 weeks",
                                      "in N1 out of N2 months",
                                      "for NN consecutive weeks",
                                      "for NN consecutive months"
            };

            DurationList = zz.ToList();
            // Index 5 is past the five duration entries, and the setter returns on it. As a
            // result, _durationListSelectedIndex stays 0 and no duration type is written here,
            // while ShowDuration keeps the list hidden.
            DurationListSelectedIndex = 5;
            ShowDuration = false;

            CurrObjNumber = string.Empty;
            
            _objModel.ObjComparator = 4;     // UI index of "Equal To"
            _objModel.ObjMeasurementType = 0;     // yes/no
            _objModel.ObjMeasurementNN = 1;     // yes
            _objModel.ObjRepetitionType = 0;     // once
            // -1 is the same value the measurement setter writes when it clears NN.
            _objModel.ObjRepetitionN1 = -1;
            _objModel.ObjRepetitionN2 = -1;
            _objModel.ObjDurationN1 = -1;
            _objModel.ObjDurationN2 = -1;
            _objModel.ObjTargetDate = _model.GoaEndDate;     // goal end date as default

            // Rebuilt once more so the preview reflects the defaults just assigned rather than the
            // state left by the setters above.
            RebuildMastery();

            AddMode = true;
        }
        #endregion

        #region Public Properties
        public Goal Goal
        {
            get { return _model; }
        }

        public List<string> MeasurementList
        {
            get { return _measurementList; }
        }

        public Objective ObjModel
        {
            get { return _objModel; }
            set { _objModel = value; }
        }

        public int GoaKey
        {
            get { return _model.GoaKey; }
        }

        public List<string> ComparatorList
        {
            get { return _comparatorList; }
        }

        public List<string> ProficiencyList
        {
            get { return _proficiencyList; }
        }

        public List<string> YesNoList
        {
            get { return _yesNoList; }
        }

        public string StuFirstName { get; set; }

        /// <summary>
        /// Set once in CommonInstan to the student name followed by "will"; later changes to
        /// StuFirstName do not update it.
        /// </summary>
        public string ObjPrefix { get; set; }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string GoaDescription
        {
            get { return _model.GoaDescription ?? string.Empty; }
            set { _model.GoaDescription = value; }
        }

        public int GoaObjectivesType                     // can only have one type per goal
        {
            get { return _model.GoaObjectivesType; }
            set { _model.GoaObjectivesType = value; }
        }

        public System.DateTime GoaEndDate
        {
            get { return _model.GoaEndDate; }
            set { _model.GoaEndDate = value; }
        }

        /// <summary>
        /// False only when ObjList has at least one objective and ObjType is Progressive; a null or
        /// empty list gives true whatever ObjType is.
        /// </summary>
        public bool NotProgressive
        {
            get
            {
                if ((ObjList != null) &&
                    (ObjList.Count > 0) &&
                    (ObjType == ObjectivesType.Progressive))
                {
                    return false;
                }
                return true;
            }
        }
        // Flag for SaveCommand to signal objs present
        public bool HaveObjectives { get; set; }

        // For detecting type of goal's objectives
        // Is dependent on the following logic:
        //  **  There can be *ONLY* one selection-type active among objs in this Goal
        //      - if objective panel is empty, then first objective defines goal's type
        public ObjectivesType ObjType { get; set; }

        // Summary table's column headers
        public string Col1Header { get; set; }
        public string Col2Header { get; set; }

        public bool CanSave { get; set; }

        public bool AddMode { get; set; }
        public bool EditMode { get; set; }
        #endregion
        //=======================
        // Objectives
        public string ObjTitle
        {
            get { return _objModel.ObjTitle; }
            set { _objModel.ObjTitle = value; }
        }

        public string ObjDescription
        {
            get { return _objModel.ObjDescription; }
            set { _objModel.ObjDescription = value; }
        }

        // Objective Target Date
        public System.DateTime ObjTargetDate
        {
            get { return _objModel.ObjTargetDate; }
            // Each new date triggers RebuildMastery, which updates ObjPreview.
            set { _objModel.ObjTargetDate = value; RebuildMastery(); }
        }

        public string TargetDateComment { get; set; }
        // Default to hidden
        public bool ShowTargetDate { get; set; }

        //=======================
        // Mastery Levels
        // N for Comparator, Measurement and Repetition, and N1/N2 for Repetition and Duration
        public string ObjMeasurementNN { get; set; }
        public string ObjMeasurementOther
        {
            get { return _objModel.ObjMeasurementOther; }
            set { _objModel.ObjMeasurementOther = value; }
        }

        // Mastery Level
        public string ObjPreview { get; set; }

        public string CurrObjNumber { get; set; }

        #region Mastery
        public bool ShowComparatorLabel { get; set; }
        public bool ShowComparatorList { get; set; }
        public bool ShowProficiencyList { get; set; }
        public bool ShowYesNoList { get; set; }
        public bool ShowMasteryEntry { get; set; }
        public bool ShowMasteryOther { get; set; }
        #endregion

        #region Picker Properties
        /// <summary>
        /// Writes to ObjMeasurementNN only while measurement type 2 (Proficiency) is selected;
        /// under any other type, moving this picker changes only the stored index and the preview.
        /// </summary>
        public int ProficiencyListSelectedIndex
        {
            get
            { return _objectiveProficiencyTypeSelectedIndex; }
            set
            {
                _objectiveProficiencyTypeSelectedIndex = value;
                if (ObjectiveMeasurementTypeSelectedIndex == 2)
                    ObjModel.ObjMeasurementNN = value;
                RebuildMastery();
            }
        }

        /// <summary>
        /// Same rule for yes/no: NN follows this picker only while the measurement type is 0.
        /// </summary>
        public int YesNoListSelectedIndex
        {
            get
            { return _objectiveYesNoTypeSelectedIndex; }
            set
            {
                _objectiveYesNoTypeSelectedIndex = value;
                if (ObjectiveMeasurementTypeSelectedIndex == 0)
                    ObjModel.ObjMeasurementNN = value;
                RebuildMastery();
            }
        }

        public int ComparatorListSelectedIndex
        {
            get
            { return _objectiveComparatorTypeSelectedIndex; }
            set
            {
                // Unlike the other pickers, the comparator index always goes to the model,
                // whatever measurement type is active.
                _objectiveComparatorTypeSelectedIndex = value;
                ObjModel.ObjComparator = value;
                RebuildMastery();
            }
        }

        public int ObjectiveMeasurementTypeSelectedIndex
        {
            get
            {
                return _objectiveMeasurementTypeSelectedIndex;
            }
            set
            {
                // If moving from Yes/No or Proficiency to something else, clear previous N value
                //      This clears any artifacts of a previous setting
                if ((_objectiveMeasurementTypeSelectedIndex == 0) ||
                    (_objectiveMeasurementTypeSelectedIndex == 2))
                {
                    // Example: going from yes/no (0) to a numeric type such as 3 sets NN to -1 and
                    // blanks the text entry. Going from 0 to 2 keeps NN here, and case 2 below
                    // then replaces it with ProficiencyListSelectedIndex.
                    switch (value)
                    {
                        case 0:     // YesNo - do not clear
                        case 2:     // Proficiency - do not clear
                            break;
                        default:
                            // Clear any previous UI setting; it will be set below
                            ObjModel.ObjMeasurementNN = -1;
                            this.ObjMeasurementNN = string.Empty;
                            break;
                    }
                }

                // set the type of the mastery measurement
                if (_objectiveMeasurementTypeSelectedIndex != value)
                {
                    _objectiveMeasurementTypeSelectedIndex = value;
                }

                // save the type selection to the data model
                ObjModel.ObjMeasurementType = _objectiveMeasurementTypeSelectedIndex;

                // set UI components visibility
                switch (_objectiveMeasurementTypeSelectedIndex)
                {
                    // Every case sets all six Show flags, so no flag from an earlier type
                    // survives; only yes/no and Proficiency load NN from their picker.
                    case 0:     // yes/no
                        this.ShowComparatorList = false;
                        this.ShowComparatorLabel = true;
                        this.ShowYesNoList = true;
                        this.ShowProficiencyList = false;
                        this.ShowMasteryEntry = false;
                        this.ShowMasteryOther = false;
                        ObjModel.ObjMeasurementNN = YesNoListSelectedIndex;
                        break;

                    case 2:     // Proficiency Level
                        this.ShowComparatorList = true;
                        this.ShowComparatorLabel = false;
                        this.ShowYesNoList = false;
                        this.ShowProficiencyList = true;
                        this.ShowMasteryEntry = false;
                        this.ShowMasteryOther = false;
                        ObjModel.ObjMeasurementNN = ProficiencyListSelectedIndex;
                        break;

                    // Other (6) shows both the numeric entry and the free-text field;
                    // RebuildMastery returns false until ObjMeasurementOther has text.
                    case 6:     // other
                        this.ShowComparatorList = true;
                        this.ShowComparatorLabel = false;
                        this.ShowYesNoList = false;
                        this.ShowProficiencyList = false;
                        this.ShowMasteryEntry = true;
                        this.ShowMasteryOther = true;
                        break;

                    // Every remaining index uses the comparator list and the numeric entry without
                    // the free-text field.
                    default:
                        this.ShowComparatorList = true;
                        this.ShowComparatorLabel = false;
                        this.ShowYesNoList = false;
                        this.ShowProficiencyList = false;
                        this.ShowMasteryEntry = true;
                        this.ShowMasteryOther = false;
                        break;
                }
                RebuildMastery();

                // The Show flags are auto-properties that raise nothing, so views learn of the
                // change only through these explicit ViewChanged calls.
                ViewChanged("ShowYesNoList");
                ViewChanged("ShowComparatorList");
                ViewChanged("ShowProficiencyList");
                ViewChanged("ShowMasteryEntry");
                ViewChanged("ShowMasteryOther");
                ViewChanged("ObjMeasurementNN");
            }
        }
        #endregion

        //=======================
        // Mastery of Behavior - Repetition and Duration Levels
        public string ObjRepN1 { get; set; }
        public string ObjRepN2 { get; set; }

        // default to hidden
        public bool ShowRepNN { get; set; }
        public bool ShowRepN1 { get; set; }
        public bool ShowRepN2 { get; set; }
        public List<string> RepetitionList { get; set; }

        public int RepetitionListSelectedIndex
        {
            get
            {
                return _repetitionListSelectedIndex;
            }
            set
            {
                if (_repetitionListSelectedIndex != value)
                {
                    _repetitionListSelectedIndex = value;
                }
                // save the type selection to the data model
                ObjModel.ObjRepetitionType = _repetitionListSelectedIndex;
                if (this.DurationListSelectedIndex == -1)
                    this.DurationListSelectedIndex = 5;     // "NA"             
                // Duration is hidden unless the index is 1 (on average) or 2 (NN%).
                this.ShowDuration = false;

                if ((_repetitionListSelectedIndex == 1) ||
                    (_repetitionListSelectedIndex == 2))
                {
                    this.ShowDuration = true;
                }

                // set the UI components' visibility
                switch (_repetitionListSelectedIndex)
                {
                    case 0:     // once
                    case 1:     // on ave.
                        // hide everything
                        this.ShowRepNN = this.ShowRepN1 = this.ShowRepN2 = false;
                        break;

                    // Cases 2 to 4 need one number (NN) and cases 5 to 7 need two (N1 and N2); an
                    // index outside 0 to 7 matches no case and leaves the flags as they were.
                    case 2:     // NN%
                    case 3:     // N reps for NN consec. days
                    case 4:     // N reps for NN consec. weeks
                        this.ShowRepNN = true;
                        this.ShowRepN1 = this.ShowRepN2 = false;
                        break;

                    case 5:     // in N1 of N2 attempts
                    case 6:     // in N1 of N2 days
                    case 7:     // n1 of n2 weeks
                        this.ShowRepNN = false;
                        this.ShowRepN1 = this.ShowRepN2 = true;
                        break;
                }
                RebuildMastery();

                // Raised by name for the same reason as in the measurement setter: these
                // properties do not notify on their own.
                ViewChanged("ShowDuration");
                ViewChanged("DurationListSelectedIndex");
                ViewChanged("ShowRepNN");
                ViewChanged("ShowRepN1");
                ViewChanged("ShowRepN2");
                ViewChanged("ObjRepNN");
                ViewChanged("ObjRepN1");
            }
        }

        //=======================
        // Mastery of Behavior - Duration Levels
        // default to hidden
        public bool ShowDuration { get; set; }
        public string ObjDurN1 { get; set; }
        public string ObjDurN2 { get; set; }
        public bool ShowDurNN { get; set; }
        public bool ShowDurN1 { get; set; }
        public bool ShowDurN2 { get; set; }

        public List<string> DurationList { get; set; }

        public int DurationListSelectedIndex
        {
            get
            {
                return _durationListSelectedIndex;
            }
            set
            {
                // Ignore hidden UI setting
                if (value == 5)     // "NA"
                    return;

                if (_durationListSelectedIndex != value)
                {
                    _durationListSelectedIndex = value;
                }
                // save the type selection to the data model
                ObjModel.ObjDurationType = _durationListSelectedIndex;

                // set the UI elements' visiblity
                switch (_durationListSelectedIndex)
                {
                    // Cases 0 to 2 take a pair of counts and cases 3 and 4 a single count,
                    // matching the phrases in DurationList.
                    case 0:     // N1 of N2 attempts
                    case 1:     // n1 of n2 weeks
                    case 2:     // n1 of n2 months
                        this.ShowDurNN = false;
                        this.ShowDurN1 = this.ShowDurN2 = true;
                        break;

                    case 3:     // NN consec weeks
                    case 4:     // NN consec months
                        this.ShowDurNN = true;
                        this.ShowDurN1 = this.ShowDurN2 = false;
                        break;
                }
                RebuildMastery();

                ViewChanged("ShowDurNN");
                ViewChanged("ShowDurN1");
                ViewChanged("ShowDurN2");
                ViewChanged("ObjDurNN");
                ViewChanged("ObjDurN1");
            }
        }
        //=======================
        // Mastery Level
        public bool RebuildMastery()
        {
            try
            {
                // The preview is cleared and announced first, so an early return or an exception
                // from BuildMastery leaves an empty preview rather than a stale one.
                this.ObjPreview = string.Empty;
                ViewChanged("ObjPreview");
                // "Other" measurement needs its text before a preview can be built
                if ((_objModel.ObjMeasurementType == 6) && (string.IsNullOrEmpty(_objModel.ObjMeasurementOther)))
                {
                    return false;       // not ready for save yet
                }

                // BuildMastery receives the goal as well as the objective; any exception it throws
                // is caught below and reported only as false.
                this.ObjPreview = _objModel.BuildMastery(this._model);
                ViewChanged("ObjPreview");

                return true;        // ready for save
            }
            catch
            {
                return false;
            }
        }
    }
}
