/*
 * Represents a scout in a troop, keyed by the troop and the scout's name, with sync stamps and
 * soft deletion through Active. ScoutJoin adds the troop's name.
 */
using System;

using SQLite;

namespace CampTrack.Models
{
    public class Scout
    {
        [PrimaryKey]
        public string Id { get; set; }
        [Ignore]
        public bool Deleted { get { return !Active; } }
        public string Name { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Troop { get; set; }
        public string RegisteredUnit { get; set; }
        public string ReplacedBy { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public string LastUpdateUser { get; set; }
        public DateTime ServerUpdateTime { get; set; }  // used to catch server-generated updates, and also to bump server-unknown updates
        public bool Active { get; set; }


        /// <summary>
        /// The Id is the troop and the scout name joined by one space; for example, "T" and "N"
        /// give "T N". The same name in another troop gets a separate key.
        /// </summary>
        public void SetKey(string troop, string scoutName)
        {
            this.Id = troop + " " + scoutName;
        }
    }


    public class ScoutJoin : Scout
    {
        public string TroopName { get; set; }
    }
}
