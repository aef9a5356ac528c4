/*
 * Describes a program area class tied to one advancement. It has up to five meeting slots, each a
 * day string with start and end times. It is keyed by its name and soft-deleted through Active.
 */
using System;

using SQLite;

namespace CampTrack.Models
{
    public class ProgramAreaClass
    {
        [PrimaryKey]
        public string Id { get; set; }
        [Ignore]
        public bool Deleted { get { return !Active; } }
        public string Name { get; set; }
        public string ProgramArea { get; set; }
        public string Advancement { get; set; }

        /// <summary>
        /// The five slots are separate columns rather than a list, so a class can hold at most five
        /// meetings.
        /// </summary>
        public string Time1Day { get; set; }
        public DateTime Time1Start { get; set; }
        public DateTime Time1End { get; set; }
        public string Time2Day { get; set; }
        public DateTime Time2Start { get; set; }
        public DateTime Time2End { get; set; }
        public string Time3Day { get; set; }
        public DateTime Time3Start { get; set; }
        public DateTime Time3End { get; set; }
        public string Time4Day { get; set; }
        public DateTime Time4Start { get; set; }
        public DateTime Time4End { get; set; }
        public string Time5Day { get; set; }
        public DateTime Time5Start { get; set; }
        public DateTime Time5End { get; set; }

        public DateTime LastUpdateTime { get; set; }
        public string LastUpdateUser { get; set; }
        public DateTime ServerUpdateTime { get; set; }  // used to catch server-generated updates, and also to bump server-unknown updates
        public bool Active { get; set; }


        /// <summary>
        /// The Id is simply the name, so two classes with the same name share one key.
        /// </summary>
        public void SetKey(string name)
        {
            this.Id = name;
        }
    }
}
