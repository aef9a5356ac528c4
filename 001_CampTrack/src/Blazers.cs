/*
 * Holds the display names of eight advancement items as string constants; two texts contain an
 * apostrophe where the member names carry an underscore.
 */
namespace CampTrack
{
    public static class Blazers
    {
        public const string Aquatics = "Aquatics";
        public const string BasicKnots = "Basic Knots";
        public const string Firem_nChit = "Firem'n Chit";
        public const string FirstAid = "First Aid";
        public const string Service = "Service";
        public const string Totin_Chip = "Totin' Chip";
        public const string Lashings = "Lashings";
        public const string NatureHike = "Nature Hike";
    }
}
