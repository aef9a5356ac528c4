/*
 * Numbers measurement kinds from YesNo 0 to Other 6, and maps progress grid codes onto those
 * numbers.
 */
namespace CampTrack.Models
{
    public enum ObjectiveMeasurementType
    {
        [Header("Yes/No")]
        YesNo = 0,
        [Header("Percent")]
        Percent,
        [Header("Proficiency")]
        Proficiency,
        [Header("Times")]
        Times,
        [Header("Minutes")]
        Minutes,
        [Header("Hours")]
        Hours,
        [Header("Other")]
        Other
    }

    /// <summary>
    /// Progress grid codes, stored in Objective's int fields as the enum's values.
    /// </summary>
    public static class MeasurementType
    {
        /// <summary>
        /// Count is Times, 3; Percent is 1; Persons is YesNo, 0; Point_Scale is Proficiency, 2.
        /// Minutes, Hours and Other have no code here.
        /// </summary>
        public const int Count = (int)ObjectiveMeasurementType.Times;
        public const int Percent = (int)ObjectiveMeasurementType.Percent;
        public const int Persons = (int)ObjectiveMeasurementType.YesNo;
        public const int Point_Scale = (int)ObjectiveMeasurementType.Proficiency;
    }
}
