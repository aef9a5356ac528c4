/*
 * Links a program area to an advancement under a composite string key, with sync stamps and soft
 * deletion through Active. The Join subclass adds display names for the advancement, the camp and
 * the program area.
 */
using System;

using SQLite;

namespace CampTrack.Models
{
    public class ProgramAreaAdvancement
    {
        [PrimaryKey]
        public string Id { get; set; }
        /// <summary>
        /// Not a stored column. It is derived from Active, so clearing Active marks the row as
        /// deleted.
        /// </summary>
        [Ignore]
        public bool Deleted { get { return !Active; } }
        [Ignore]
        public string Name { get; set; }
        public string ProgramArea { get; set; }
        public string Advancement { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public string LastUpdateUser { get; set; }
        public DateTime ServerUpdateTime { get; set; }  // used to catch server-generated updates, and also to bump server-unknown updates
        public bool Active { get; set; }


        /// <summary>
        /// The key is the two ids joined by a single space; for example, "A" and "B" give "A B".
        /// </summary>
        public void SetKey(string programAreaId, string weekId)
        {
            this.Id = programAreaId + " " + weekId;
        }
    }


    public class ProgramAreaAdvancementJoin : ProgramAreaAdvancement
    {
        public string AdvancementName { get; set; }
        public string CampName { get; set; }
        public string ProgramAreaName { get; set; }
    }
}
