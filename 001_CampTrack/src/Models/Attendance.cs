using System;
using SQLite;

namespace CampTrack.Models
{
    /// <summary>
    /// Stored class attendance record keyed by a generated string.
    /// </summary>
    public class Attendance
    {
        [PrimaryKey]
        // We're generating it ourselves for consistent relationship between records, so not marking this Identity
        public string Id { get; set; }

        /// <summary>
        /// Not stored; the inverse of Applied for binding.
        /// </summary>
        [Ignore]
        public bool NotApplied { get { return !Applied; } }

        public string Name { get; set; } // SearchKey1

        public string ProgramAreaClass { get; set; } // SearchKey2

        public string Week { get; set; } // SearchKey3

        public DateTime CreatedTime { get; set; }

        public string CreatedUser { get; set; }

        public bool Applied { get; set; }

        public DateTime LastUpdateTime { get; set; }

        public string LastUpdateUser { get; set; }

        public DateTime ServerUpdateTime { get; set; }        
    }
}
