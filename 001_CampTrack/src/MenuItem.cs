/*
 * Internal string constants holding menu entry texts: administrative and setup items, tablet
 * initialization and loading, troop, scout and advancement screens, import, synchronize, backup
 * and restore, reporting, sign on and off, area and week changes, and progress entry and
 * reporting. Any code comparing a chosen label with these sees the quoted text, which for several
 * members differs from the member name.
 */
using System;
using System.Collections.Generic;

namespace CampTrack
{
    internal static class MenuItem
    {
        public const string AdminMenu = "Administrative";
        public const string Setup = "Setup";
        public const string Reservation = "Reservation";
        public const string Camps = "Camps";
        public const string Areas = "Areas";
        public const string AreaSynch = "Area Synch Status";
        public const string AreaAdvancement = "Advancements offered by Area";
        public const string Weeks = "Weeks";
        public const string Staff = "Staff";


        public const string Requirements = "Requirements";
        /// <summary>
        /// The text is "Advancements", not the member name, and OrderBy.ScoutAdvancement holds the
        /// same string.
        /// </summary>
        public const string MeritBadges = "Advancements";
        public const string Classes = "Classes";
        public const string PermissionLevels = "Permission Levels";
        public const string InitializeTablet = "Initialize Tablet";
        public const string LoadTabletForWeek = "Load Tablet for Week";
        public const string Troops = "Troops";
        /// <summary>
        /// Holds "All Scouts"; a comparison against "Scouts" would not match it.
        /// </summary>
        public const string Scouts = "All Scouts";
        public const string ClassRegistration = "Class Registration";
        public const string Import = "Import";
        /// <summary>
        /// PullPartials reads "Process Partials" while PullUnit reads "Pull Unit".
        /// </summary>
        public const string PullPartials = "Process Partials";
        public const string PullUnit = "Pull Unit";
        public const string Synchronize = "Synchronize";
        public const string Backup = "Backup";
        public const string Restore = "Restore";
        public const string Reporting = "Reporting";
        public const string ProgramAreas = "Program Areas";
        public const string Signon = "Sign On";
        public const string Signoff = "Sign Off";
        /// <summary>
        /// ChangeArea's text says "Change Program Area", while ProgramAreas holds "Program Areas".
        /// </summary>
        public const string ChangeArea = "Change Program Area";
        public const string ChangeWeek = "Change Week";
        public const string ClassAdvancement = "Class Advancement";
        public const string IndividualAdvancement = "Individual Advancement";
        public const string AttendanceAdvancement = "Attendance Advancement";
        public const string ScoutsMenu = "Troops, Scouts, Advancements";
        public const string ScoutAdvancement = "Scout Advancements";
        public const string ClassTimes = "Class Times";
        public const string ScoutAdvancementList = "Scout Advancement List";
        public const string ViewErrorLog = "View Error Log";
        public const string ProgressEntryGrid = "Progress Entry Grid";
        public const string GoalEntry = "Goal Entry";
        public const string ProgressReporting = "Progress Reporting";
    }
}
