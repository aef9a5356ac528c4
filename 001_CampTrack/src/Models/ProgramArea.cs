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

        public DateTime LastUpdateTime { get; set; }

        public string LastUpdateUser { get; set; }

        public DateTime LastSynchTime { get; set; }

        public DateTime ServerUpdateTime { get; set; }

        public bool Active { get; set; }
        
        /// <summary>
        /// Key is camp then name joined with no separator.
        /// </summary>
        public void SetKey(string camp, string name)
        {
            this.Id = camp + name;
        }
    }
}
