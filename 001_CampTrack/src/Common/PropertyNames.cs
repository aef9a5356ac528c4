/*
 * Key strings for entries in Application.Current.Properties; SetSignonProperties stores the staff
 * member's full name, short name and permission level under the STAFF, NICK and LEVEL keys.
 */
namespace CampTrack.Common
{
    public static class PropertyNames
    {
        public const string StaffFullName = "STAFF";
        public const string StaffName = "NICK";
        public const string AreaName = "AREA";
        public const string WeekName = "WEEK";
        public const string CampKey = "CAMPKEY";
        public const string AreaKey = "AREAKEY";
        public const string WeekKey = "WEEKKEY";
        public const string UserPermissionLevel = "LEVEL";
        public const string IpAddress = "IPADDRESS";
        public const string LastServerUpdate = "LASTSERVERUPDATE";

    }
    
}
