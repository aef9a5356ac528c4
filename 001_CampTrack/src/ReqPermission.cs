/*
 * Lists each permission-checked action as a numbered enum with a Header path label, in groups for
 * setup, program area work, scout and troop saves, and administration. Only the first member has
 * an explicit value, so inserting a member renumbers every one after it.
 */
namespace CampTrack
{
    public enum ReqPermission
    {

        [Header("Setup/Camp/Reservation - Save")]
        Setup_Camp_Reservation_Save = 0,

        [Header("Setup/Camp - Save")]
        Setup_Camp_Save,

        [Header("Setup/Camp/Week - Save")]
        Setup_Camp_Week_Save,

        [Header("Setup/Camp/Area - Save")]
        Setup_Camp_Area_Save,

        [Header("Setup/Camp/Permission - Save")]
        Setup_Camp_Permission_Save,

        [Header("Setup/Camp/Staff - Save")]
        Setup_Camp_Staff_Save,

        [Header("Setup/Camp/Advancement - Save")]
        Setup_Camp_Advancement_Save,

        [Header("Setup/Camp/Advancement/Requirement - Save")]
        Setup_Camp_Advancement_Requirement_Save,

        [Header("Setup/Program Area/Class - Save")]
        Setup_Program_Area_Class_Save,

        [Header("Setup/Program Area/Advancement - Save")]
        Setup_Program_Area_Advancement_Save,

        [Header("Setup/Program Area/Initialize Tablet")]
        Setup_Program_Area_Initialize_Tablet,

        [Header("Setup/Program Area/Load Tablet")]
        Setup_Program_Area_Load_Tablet,


        /// <summary>
        /// Program area actions run 12 to 17, following the twelve setup actions numbered 0 to 11.
        /// </summary>
        [Header("Program Area/Requirement - Mark Complete")]
        Program_Area_Requirement_Complete_Set,

        [Header("Program Area/Requirement - Unmark Complete")]
        Program_Area_Requirement_Complete_Unset,

        [Header("Program Area/Class - Add/Remove Scouts")]
        Program_Area_Class_Enrollment,

        [Header("Program Area - Program Area Change")]
        Program_Area_Change,

        [Header("Program Area - Synchronize")]
        Program_Area_Sync,

        /// <summary>
        /// This Synchronize Down action, 17, is separate from Program_Area_Sync, 16, and from
        /// Admin_SD_Sync, 25.
        /// </summary>
        [Header("Program Area - Synchronize Down")]
        Program_Area_SD_Sync,


        /// <summary>
        /// Scout saves take 18 to 20, and Troop_Save is 21.
        /// </summary>
        [Header("Scout - Save")]
        Scout_Save,

        [Header("Scout - Advancement Save")]
        Scout_Advancement_Save,

        [Header("Scout - Requirement Save")]
        Scout_Requirement_Save,

        [Header("Troop - Save")]
        Troop_Save,


        /// <summary>
        /// Administrative actions take 22 to 27, ending with Admin_Change_Week at 27.
        /// </summary>
        [Header("Admin - Import")]
        Admin_Import,

        [Header("Admin - Reporting")]
        Admin_Report,

        [Header("Admin - Pull Partials")]
        Admin_Pull_Partial,

        [Header("Admin - Synchronize Down")]
        Admin_SD_Sync,

        [Header("Admin - Backup")]
        Admin_Backup,

        [Header("Admin - Change Week")]
        Admin_Change_Week

    }
}
