/*
 * Tracks completion of one requirement within a scout's advancement, keyed by the advancement key
 * and the requirement name. The Join subclass adds requirement details and raises change notices
 * for data binding.
 */
using System;
using System.ComponentModel;

using SQLite;
using Xamarin.Forms;

namespace CampTrack.Models
{
    public class ScoutAdvancementRequirement
    {
        [PrimaryKey]
        public string Id { get; set; }
        public bool IsComplete { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public string LastUpdateUser { get; set; }
        public DateTime ServerUpdateTime { get; set; }

        /// <summary>
        /// The Id is the scout-advancement key, a colon, then the requirement name; for example,
        /// "K" and "1a" give "K:1a".
        /// </summary>
        public void SetKey(string saKey, string reqName)
        {
            this.Id = saKey + ":" + reqName;
        }
    }

    public class ScoutAdvancementRequirementJoin : ScoutAdvancementRequirement, INotifyPropertyChanged
    {
        public string Name { get; set; }    // needed for sorting by requirement name
        public int NumberNeeded { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The IsComplete setter raises no event, so callers must call this after changing it. It
        /// notifies for both IsComplete and its derived inverse, IsIncomplete.
        /// </summary>
        public void OnCompleteChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsComplete"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsIncomplete"));
        }

        public bool IsIncomplete => !IsComplete;
    }
}
