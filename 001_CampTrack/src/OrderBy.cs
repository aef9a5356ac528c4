/*
 * Internal sort-order keys as strings; ScoutAdvancement holds "Advancements", not its member name.
 */
namespace CampTrack
{
    internal static class OrderBy
    {
        public const string Troops = "Troops";
        public const string Scouts = "Scouts";
        public const string ScoutAdvancement = "Advancements";
        public const string LastName = "LastName";

    }
}
