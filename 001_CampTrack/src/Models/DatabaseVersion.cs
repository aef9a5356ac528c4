/*
 * SQLite row holding a decimal Version value under a string primary key.
 */
using System;
using SQLite;

namespace CampTrack.Models
{
    public class DatabaseVersion
    {
        [PrimaryKey]
        public string Id { get; set; }
        public decimal Version { get; set; }
    }
}
