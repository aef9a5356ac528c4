/*
 * Extends a class row with the advancement, camp and program area names for display.
 */
using SQLite;

namespace CampTrack.Models
{
    public class ProgramAreaClassJoin : ProgramAreaClass
    {
        public string AdvancementName { get; set; }
        public string CampName { get; set; }
        public string ProgramAreaName { get; set; }
    }
}
