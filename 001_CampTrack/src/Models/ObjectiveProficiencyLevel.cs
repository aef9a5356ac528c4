/*
 * Five ordered proficiency levels, Inadequate 0 through Mastered 4, each with a Header text.
 */
namespace CampTrack.Models
{
    public enum ObjectiveProficiencyLevel
    {
        [Header("Inadequate")]
        Inadequate = 0,
        [Header("Needs Improvement")]
        Needs_Improvement,
        [Header("Approaching Proficient")]
        Approaching_Proficient,
        [Header("Proficient")]
        Proficient,
        [Header("Mastered")]
        Mastered
    }
}
