/*
 * Plain shape of a key and two timestamps, with no SQLite mapping attributes.
 */
using System;

namespace CampTrack.Models
{
    public class CommonColumns
    {
        public string Id { get; set; }

        public DateTime LastUpdateTime { get; set; }

        public DateTime ServerUpdateTime { get; set; }
    }
}
