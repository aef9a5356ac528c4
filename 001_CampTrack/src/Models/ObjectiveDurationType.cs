namespace CampTrack.Models
{
    /// <summary>
    /// Values are explicit, so reordering members keeps the codes stable.
    /// </summary>
    public enum ObjectiveDurationType
    {
        [Header("Attempts")]
        Attempts = 0,
        [Header("Attempts in a week")]
        WeekAttempts = 1,
        [Header("Attempts in a month")]
        MonthAttempts = 2,
        [Header("Consecutive weeks")]
        ConsecutiveWeeks = 3,
        [Header("Consecutive months")]
        ConsecutiveMonths = 4,
        [Header("None")]
        None = 5
    }

    /// <summary>
    /// Progress grid codes, stored in Objective's int fields as the enum's values.
    /// </summary>
    public static class DurationType
    {
        /// <summary>
        /// Stores 5, the same code as None.
        /// </summary>
        public const int Duration_Minutes_to_Complete = (int)ObjectiveDurationType.None;
    }
}
