/*
 * Requirement row extended with the advancement's name, a list of days and two lesson-plan index
 * values; it adds no mapping attributes.
 */
using System.Collections.Generic;

namespace CampTrack.Models
{
    public class AdvancementRequirementJoin : AdvancementRequirement
    {
        public string AdvancementName { get; set; }

        public List<string> Days { get; set; }

        public int LessonPlanHourDayIndex { get; set; }

        public int LessonPlanBlockDayIndex { get; set; }
    }
}
