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
}
