using CampTrack.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using X = CampTrack.ViewModels.PartialsVM;
namespace CampTrack.ViewModels
{
    public class PartialsVM : CampVMBase
    {
        public PartialsVM()
        {
        }
        public IList<KeyValuePair<string, DateTime>> WeekDates => Common.CacheStore.WeekDates;
        /// <summary>
        /// Built from WeekDates in the same order, so a picker index is also a WeekDates index.
        /// </summary>
        public List<string> Weeks => WeekDates.Select(w => w.Key).ToList();
        public DateTime WeekDate => WeekDates[WeekSelectedIndex].Value;
        public string WeekAsString => Weeks[WeekSelectedIndex];
        /// <summary>
        /// The default index is 9, so WeekDates needs at least ten entries or the week getters
        /// throw.
        /// </summary>
        public int WeekSelectedIndex { get; set; } = 9;
        public ProgramWeek Week
        {
            get
            {
                return WeekDates[WeekSelectedIndex].Key;
            }
        }
        public string CurrentTable { get; set; } = "NotBusy";
        public bool ButtonsEnabled { get; set; }
        public string Statistics { get; set; }
    }
}
