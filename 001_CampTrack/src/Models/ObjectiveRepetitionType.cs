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
}
