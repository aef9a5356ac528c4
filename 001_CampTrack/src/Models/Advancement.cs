/*
 * SQLite row for an advancement, keyed by Id, with a fee flag, revision text, audit times and an
 * Active flag.
 */
using System;
using SQLite;
using Xamarin.Forms;
using CampTrack.Common;

namespace CampTrack.Models
{
    public class Advancement
    {
        [PrimaryKey]
        public string Id { get; set; }

        /// <summary>
        /// Inverse of Active; Ignore keeps it out of the table.
        /// </summary>
        [Ignore]
        public bool Deleted { get { return !Active; } }

        public string Name { get; set; } // SearchKey1

        public string Revision { get; set; }

        public bool HasFee { get; set; }

        public DateTime LastUpdateTime { get; set; }

        public string LastUpdateUser { get; set; }

        public DateTime ServerUpdateTime { get; set; }

        public bool Active { get; set; }

        /// <summary>
        /// Copies the name verbatim into Id.
        /// </summary>
        public void SetKey(string name)
        {
            this.Id = name;
        }
    }
}
