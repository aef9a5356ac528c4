/*
 * SQLite row for one requirement of an advancement, keyed by Id, with lesson-plan text and audit
 * times for local and server updates.
 */
using System;
using SQLite;

namespace CampTrack.Models
{
    public class AdvancementRequirement
    {
        [PrimaryKey]
        public string Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Plain string column; no foreign key is declared, so the link to an advancement is kept
        /// only by the code that fills it.
        /// </summary>
        public string Advancement { get; set; }

        public bool IsOfferedAtCamp { get; set; }

        public int NumberNeeded { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string LessonPlanHourDay { get; set; }

        public string LessonPlanBlockDay { get; set; }
        
        public DateTime LastUpdateTime { get; set; }

        public string LastUpdateUser { get; set; }

        public DateTime ServerUpdateTime { get; set; }
    }
}
