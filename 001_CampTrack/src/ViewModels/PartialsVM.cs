/*
 * Supplies the partials page with the list of active weeks and tracks which one is selected. The
 * constructor loads the active weeks from the app database, builds a matching list of their names
 * for the picker, and finds the index of the week whose Id equals the stored week key. Setting
 * WeekSelectedIndex moves Week and WeekName with it, so the key, the name and the index stay in
 * step. CanSave reports whether the current user holds the permission for pulling partials.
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
    public class PartialsVM : CampVMBase
    {
        private List<Week> _weeks;
        /// <summary>
        /// Holds the names in the same order as _weeks, so one index addresses both lists.
        /// </summary>
        private List<string> _weekNames;
        private string _weekKey;
        private string _weekName = string.Empty;
        private int _weekSelectedIndex;

        public HeaderModel HeaderModel { get; set; }

        public PartialsVM()
        {
            HeaderModel = new HeaderModel((App)App.Current);

            _weekKey = App.GetWeekKey();

            // Waits on the database task through Result, because a constructor cannot await.
            _weeks = App.Database.GetWeekList(FetchType.Active).Result;
            _weekNames = new List<string>();
            foreach (Week item in _weeks)
            {
                _weekNames.Add(item.Name);
            }
            // FindIndex yields -1 when no active week has the stored key, for example when the
            // saved week is no longer active.
            _weekSelectedIndex = _weeks.FindIndex(p => p.Id == Week);

            _weekKey = App.GetWeekKey();
            // The display name comes from the app's persisted properties under "WEEK" and stays
            // empty if none was saved.
            if (Application.Current.Properties.ContainsKey("WEEK"))
            {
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

        public string CurrentTable { get; set; }

        public bool ButtonsEnabled { get; set; }

        public string Statistics { get; set; }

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
                // Only a changed index updates the key and the name. The value must be a valid
                // index into both lists, or the lookups below throw.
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
                return PermissionHelper.HasPermission(ReqPermission.Admin_Pull_Partial.ToString());
            }
        }
    }
}
