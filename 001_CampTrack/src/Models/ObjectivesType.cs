/*
 * Three objective kinds numbered from 0: Single, Related and Progressive.
 */
using System;

namespace CampTrack.Models
{
    public enum ObjectivesType
    {
        [Header("Single")]
        Single = 0,
        [Header("Related")]
        Related,
        [Header("Progressive")]
        Progressive
    }
  
}
