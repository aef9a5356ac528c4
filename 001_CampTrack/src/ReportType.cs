/*
 * Six report kinds numbered 0 to 5, Advancement through Class_Rosters, each with a Header label.
 */
namespace CampTrack
{
    public enum ReportType
    {
        [Header("Advancement Report")]
        Advancement = 0,
        [Header("Advancements w/Reqs")]
        Advancement_With_Requirements,
        [Header("Attendance Report")]
        Attendance,
        [Header("Trail Blazer Report")]
        TrailBlazer,
        [Header("Scout Schedules")]
        Scout_Schedules,
        [Header("Class Rosters")]
        Class_Rosters
    };

}
