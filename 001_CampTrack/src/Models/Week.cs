/*
 * Represents a named camp week with start and end dates. It is keyed by its name and soft-deleted
 * through Active.
 */
using System;

using SQLite;

namespace CampTrack.Models
{
    public class Week
    {
        [PrimaryKey]
        public string Id { get; set; }
        [Ignore]
        public bool Deleted { get { return !Active; } }
        public string Name { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public string LastUpdateUser { get; set; }
        public DateTime ServerUpdateTime { get; set; }  // used to catch server-generated updates, and also to bump server-unknown updates
        public bool Active { get; set; }


        /// <summary>
        /// The Id is set to the name, so weeks with the same name share one key.
        /// </summary>
        public void SetKey(string name)
        {
            this.Id = name;
        }
    }
}
