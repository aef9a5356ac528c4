/*
 * Numbers the eighteen local tables from DatabaseVersion 0 to AttendanceScout 17; EnumCount, 18,
 * equals the member count before it, so it can bound per-table loops.
 */
namespace CampTrack
{
    public enum DbTable
    {
        DatabaseVersion = 0,
        Reservation = 1,
        Camp = 2,
        Week = 3,
        Permission = 4,
        Advancement = 5,
        AdvancementRequirement = 6,
        ProgramArea = 7,
        Staff = 8,
        ProgramAreaAdvancement = 9,
        ProgramAreaClass = 10,
        Troop = 11,
        Scout = 12,
        ScoutAdvancement = 13,
        ScoutAdvancementRequirement = 14,
        Attendance = 15,
        AttendanceRequirement = 16,
        AttendanceScout = 17,
        EnumCount = 18,
    }
}
