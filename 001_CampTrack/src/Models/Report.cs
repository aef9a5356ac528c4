/*
 * Defines the row shapes used by the reports. There is one for advancement status per scout and
 * one for attendance per scout and class. Others hold requirement descriptions and a trailblazer
 * grid with one text column per skill. Only ReportAttendance is public; the other three are
 * internal to the assembly.
 */
using System.ComponentModel;

using SQLite;

namespace CampTrack.Models
{
    internal class ReportAdvancement
    {
        public string Troop { get; set; }
        public string Scout { get; set; }
        public string Advancement { get; set; }
        /// <summary>
        /// Completed and Needs are text columns, not flags or counts.
        /// </summary>
        public string Completed { get; set; }
        public string Needs { get; set; }

        // Used only for query parameters:
        public string ScoutAdvancement { get; set; }
        public string ProgramAreaClass { get; set; }
    }

    public class ReportAttendance
    {
        public string TroopName { get; set; }
        public string ScoutName { get; set; }
        public string ScoutLast { get; set; }
        public string ScoutId { get; set; }
        public string Class { get; set; }
        public string AttendanceName { get; set; }
        public string Attendance { get; set; }
        public string Requirement { get; set; }
        public string RequirementTitle { get; set; }
    }

    internal class ReportRequirementDescription
    {
        public string Advancement { get; set; }
        public string Id { get; set; }
        public string Description { get; set; }
    }

    internal class ReportTrailblazer
    {
        public string TroopName { get; set; }
        public string ScoutName { get; set; }
        public string ScoutId { get; set; }
        public string ScoutLast { get; set; }
        public string Aquatics { get; set; }
        public string BasicKnots { get; set; }
        public string Firem_nChit { get; set; }
        public string FirstAid { get; set; }
        public string Service { get; set; }
        public string Totin_Chip { get; set; }
        public string Lashings { get; set; }
        public string NatureHike { get; set; }

        /// <summary>
        /// Every skill column starts as an empty string rather than null. A scout with no value for
        /// a skill therefore reads as empty without any null check.
        /// </summary>
        public ReportTrailblazer()
        {
            Aquatics = string.Empty;
            BasicKnots = string.Empty;
            Firem_nChit = string.Empty;
            FirstAid = string.Empty;
            Service = string.Empty;
            Totin_Chip = string.Empty;
            Lashings = string.Empty;
            NatureHike = string.Empty;
        }
    }
}
