/*
 * Link row pairing an attendance with a requirement as strings; SetKey copies the given name
 * straight into the primary key Id.
 */
using SQLite;

namespace CampTrack.Models
{
    public class AttendanceRequirement
    {
        [PrimaryKey]
        public string Id { get; set; }

        public string Name { get; set; }

        public string Attendance { get; set; }

        public string Requirement { get; set; }

        public void SetKey(string name)
        {
            this.Id = name;
        }
    }
}
