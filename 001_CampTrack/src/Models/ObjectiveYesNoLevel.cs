/*
 * No is 0 and Yes is 1, each with a Header text.
 */
namespace CampTrack.Models
{
    public enum ObjectiveYesNoLevel
    {
        [Header("No")]
        No = 0,
        [Header("Yes")]
        Yes,
    }
}
