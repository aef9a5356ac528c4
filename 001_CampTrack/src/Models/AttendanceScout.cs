/*
 * Link row pairing an attendance with a scout, keyed by its own Id.
 */
using SQLite;

namespace CampTrack.Models
{
    public class AttendanceScout
    {
        [PrimaryKey]
        public string Id { get; set; }
        
        public string Attendance { get; set; }

        public string Scout { get; set; }
    }
}
