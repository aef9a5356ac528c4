namespace CampTrack.Models
{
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
}
