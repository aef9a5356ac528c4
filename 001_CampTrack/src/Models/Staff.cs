using System;
using SQLite;

namespace CampTrack.Models
{
    /// <summary>
    /// Stored staff record; Password holds a hash once saved through StaffVM.
    /// </summary>
    public class Staff
    {
        /// <summary>
        /// Primary key.
        /// </summary>
        [PrimaryKey]
        public string Id { get; set; } // SearchKey1

        [Ignore]
        public bool Deleted { get { return !Active; } }

        /// <summary>
        /// A unique index: inserting a second staff member with the same Name fails with a SQLite
        /// constraint error.
        /// </summary>
        [Indexed(Name = "NameIndex", Order = 1, Unique = true)]
        public string Name { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        /// <summary>
        /// Compared numerically against the editor's level when saving.
        /// </summary>
        public int PermissionLevel { get; set; } // SearchKey2

        public string ProgramArea { get; set; }

        public string Password { get; set; }

        [Ignore]
        public string Role { get; set; }    // Read from the RoleLevel table. No need to persist.

        public DateTime LastUpdateTime { get; set; }

        public string LastUpdateUser { get; set; }

        public DateTime ServerUpdateTime { get; set; }  // used to catch server-generated updates, and also to bump server-unknown updates

        public bool Active { get; set; }
    }
}
