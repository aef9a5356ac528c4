namespace CampTrack.Models
{
    /// <summary>
    /// Values are implicit: At_Least 0, More_Than 1, At_Most 2, Less_Than 3, Exactly 4. Reordering
    /// members changes the stored codes.
    /// </summary>
    public enum ObjectiveComparatorType
    {
        [Header("At least and/or more than")]
        At_Least = 0,
        [Header("More than")]
        More_Than,
        [Header("At most and/or less than")]
        At_Most,
        [Header("Less than")]
        Less_Than,
        [Header("Exactly")]
        Exactly
    }

    /// <summary>
    /// Progress grid codes, stored in Objective's int fields as the enum's values.
    /// </summary>
    public static class Comparator
    {
        /// <summary>
        /// EqualTo and Yes_No both store 4, so the stored code cannot tell them apart.
        /// </summary>
        public const int EqualTo = (int)ObjectiveComparatorType.Exactly;
        public const int No_Greater_Than = (int)ObjectiveComparatorType.At_Most;
        public const int Yes_No = (int)ObjectiveComparatorType.Exactly;
    }
}
