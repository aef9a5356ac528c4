/*
 * Ranks user levels by number, Camp_Director 50 down to CIT 25, with Signed_Off at 0; the values
 * are spaced, not consecutive.
 */
namespace CampTrack
{
    public enum UserType
    {
        [Header("Camp Director")]
        Camp_Director = 50,
        [Header("Program Area Director")]
        Program_Area_Director = 40,
        [Header("Senior Staff")]
        Senior_Staff = 35,
        [Header("Junior Staff")]
        Junior_Staff = 30,
        [Header("CIT")]
        CIT = 25,
        [Header("Signed Off")]
        Signed_Off = 00
    };

}
