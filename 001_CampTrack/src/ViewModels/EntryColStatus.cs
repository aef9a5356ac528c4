/*
 * Four entry column states, Today 0 to Fill 3; Fill's Header reads "Prior Week".
 */
using CampTrack.Common;
using CampTrack.Models;
using Xamarin.Forms;

namespace CampTrack.ViewModels
{
    public enum EntryColStatus
    {
        [Header("Today")]
        Today = 0,
        [Header("Prior Day")]
        Prior1 = 1,
        [Header("Day Before")]
        Prior2 = 2,
        [Header("Prior Week")]
        Fill = 3
    }
}
