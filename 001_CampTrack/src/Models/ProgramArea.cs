using System;
using SQLite;

namespace CampTrack.Models
{
    /// <summary>
    /// Stored program area record, belonging to a camp.
    /// </summary>
    public class ProgramArea
    {
        /// <summary>
        /// Primary key.
        /// </summary>
        [PrimaryKey]
        public string Id { get; set; }

        [Ignore]
        public bool Deleted { get { return !Active; } }

        public string Name { get; set; }  // SearchKey1

        public string Camp { get; set; }  // SearchKey2

        public DateTime LastSynchTime { get; set; }    // for whole program area synch function

        public DateTime LastUpdateTime { get; set; }

        public string LastUpdateUser { get; set; }

        public DateTime ServerUpdateTime { get; set; }  // used to catch server-generated updates, and also to bump server-unknown updates

        public bool Active { get; set; }
        
        /// <summary>
        /// The key is the camp id and name joined by a space, e.g. "C1" and "Archery" give "C1
        /// Archery". Renaming an area changes its key.
        /// </summary>
        public void SetKey(string campId, string name)
        {
            this.Id = campId + " " + name;
        }
    }


    /// <summary>
    /// CampName is filled from query results by column name.
    /// </summary>
    public class ProgramAreaJoin : ProgramArea
    {
        public string CampName { get; set; }
    }
}
