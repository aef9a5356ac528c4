/*
 * Record of a description with an integer key and type, creating and updating user numbers and
 * times, and an end date; no SQLite attributes are applied.
 */
using System;
using SQLite;

namespace CampTrack.Models
{
    public class Goal
    {
        public int GoaKey { get; set; }

        public int GoaObjectivesType { get; set; }

        public string GoaDescription { get; set; }

        public int GoaCreatedBy { get; set; }

        public DateTime GoaCreatedWhen { get; set; }

        public int GoaUpdatedBy { get; set; }

        public DateTime GoaUpdatedWhen { get; set; }

        public DateTime GoaEndDate { get; set; }
    }
}
