/*
 * Stores the access level that each permission Id requires, along with the local and server update
 * stamps used for sync.
 */
using System;

using SQLite;

namespace CampTrack.Models
{
    public class Permission
    {
        [PrimaryKey]
        public string Id { get; set; }
        public int LevelRequired { get; set; }

        // For sync:
        public DateTime LastUpdateTime { get; set; }
        public string LastUpdateUser { get; set; }
        public DateTime ServerUpdateTime { get; set; }
    }
}
