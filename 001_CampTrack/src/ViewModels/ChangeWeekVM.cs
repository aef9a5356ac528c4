/*
 * Lets the user pick one of the active weeks and stores that choice as the app's current week. The
 * constructor loads the active weeks, builds a name list in the same order, and finds the picker
 * index of the week key already stored. The picker index setter copies the week id and name from
 * that index. ProcessSave then writes both into the application properties and closes the page.
 */
using System.Collections.Generic;
using CampTrack.Common;
using CampTrack.Helpers;
using CampTrack.Models;
using Xamarin.Forms;

namespace CampTrack.ViewModels
{
    class ChangeWeekVM : BaseViewModel
    {
        /// <summary>
        /// _weeks and _weekNames are filled in the same order, so a single picker index points to
        /// the same week in both lists.
        /// </summary>
        private List<Week> _weeks;
        private List<string> _weekNames;
        private string _weekKey;
        private string _weekName = string.Empty;
        private int _weekSelectedIndex;

        public HeaderModel HeaderModel { get; set; }

        public ChangeWeekVM()
        {
            HeaderModel = new HeaderModel((App)App.Current);
            _weekKey = App.GetWeekKey();

            // Blocks until the active-week query returns its list.
            _weeks = App.Database.GetWeekList(FetchType.Active).Result;
            _weekNames = new List<string>();
            foreach (Week item in _weeks)
            {
                _weekNames.Add(item.Name);
            }
            // FindIndex gives -1 when the stored key matches no active week, so the picker opens
            // with nothing selected.
            _weekSelectedIndex = _weeks.FindIndex(p => p.Id == Week);

            _weekKey = App.GetWeekKey();
            if (Application.Current.Properties.ContainsKey("WEEK"))
            {
                // Only the display name is read from "WEEK". The key comes from App.GetWeekKey
                // above.
                _weekName = (string)Application.Current.Properties["WEEK"];
            }
        }

        public List<string> Weeks
        {
            get
            {
                return _weekNames;
            }
        }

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
                // Only a real change updates the key and name. Both are taken from the parallel
                // lists at the new index, so they always describe the same week.
                if (_weekSelectedIndex != value)
                {
                    _weekSelectedIndex = value;
                    Week = _weeks[_weekSelectedIndex].Id;
                    WeekName = _weekNames[_weekSelectedIndex];
                }
            }
        }

        public bool CanSave
        {
            get
            {
                return PermissionHelper.HasPermission(ReqPermission.Admin_Change_Week.ToString());
            }
        }

        /// <summary>
        /// If Week is null, a message is shown and the page stays open. Otherwise the name is
        /// stored under "WEEK" and the key under "WEEKKEY", the properties are saved without
        /// awaiting, and the page is popped.
        /// </summary>
        public override void ProcessSave()
        {
            if (this.Week == null)
            {
                Utilities.DisplayOk("Week is required", "");
            }
            else
            {
                Application.Current.Properties["WEEK"] = this.WeekName;
                Application.Current.Properties["WEEKKEY"] = this.Week;
                Application.Current.SavePropertiesAsync();
                Utilities.PopAsync();
            }
        }
    }
}
