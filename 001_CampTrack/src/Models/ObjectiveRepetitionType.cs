/*
 * Numbers repetition kinds from Once 0 to WeekAttempts 7 and maps progress grid codes onto them
 * through the RepetitionType constants.
 */
namespace CampTrack.Models
{
    public enum ObjectiveRepetitionType 
    {
        [Header("Once")]
        Once = 0,
        [Header("Average")]
        Average,
        [Header("Percent of the time")]
        PercentOfTheTime,
        [Header("Consecutive days")]
        ConsecutiveDays,
        [Header("Consecutive weeks")]
        ConsecutiveWeeks,
        [Header("Attempts")]
        Attempts,
        [Header("Attempts in a day")]
        DayAttempts,
        [Header("Attempts in a week")]
        WeekAttempts
    }

    /// <summary>
    /// Progress grid codes, stored in Objective's int fields as the enum's values.
    /// </summary>
    public static class RepetitionType
    {
        /// <summary>
        /// Daily is DayAttempts, 6; Tot_Per_Session is Once, 0.
        /// </summary>
        public const int Daily = (int)ObjectiveRepetitionType.DayAttempts;
        /// <summary>
        /// Minimum and maximum days per week both equal WeekAttempts, 7, so a stored 7 alone cannot
        /// tell which was meant.
        /// </summary>
        public const int Minimum_days_per_week = (int)ObjectiveRepetitionType.WeekAttempts;
        public const int Maximum_days_per_week = (int)ObjectiveRepetitionType.WeekAttempts;
        public const int Tot_Per_Session = (int)ObjectiveRepetitionType.Once;
    }
}
