/*
 * SQLite row describing a reservation with address, contact, director and attendance counts;
 * Deleted mirrors the inverse of Active, and Selected exists only in memory.
 */
using System;
using SQLite;

namespace CampTrack.Models
{
    public class Reservation
    {
        [PrimaryKey]
        public string Id { get; set; } // SearchKey1

        [Ignore]
        public bool Deleted { get { return !Active; } }

        /// <summary>
        /// Not persisted, so the flag starts false on every row read back from the table.
        /// </summary>
        [Ignore]
        public bool Selected { get; set; }

        public string Name { get; set; }

        public string Council { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string PostalCode { get; set; }

        public string Phone { get; set; }

        public string Email { get; set; }

        public string Director { get; set; }

        public int YearsConducted { get; set; }

        public int TroopsAttended { get; set; }

        public int ScoutsAttended { get; set; }

        /// <summary>
        /// Only this text is stored, so any parsed time or option lists must be rebuilt from it
        /// after a load.
        /// </summary>
        public string ClassTimes { get; set; } // all the original time definitions in a comma separated format

        public string Options { get; set; } // all the original option definitions in a comma separated format

        public DateTime LastUpdateTime { get; set; }

        public string LastUpdateUser { get; set; }

        public DateTime ServerUpdateTime { get; set; }

        public bool Active { get; set; }

        /// <summary>
        /// Uses the name verbatim as Id, so two reservations with the same name would collide on
        /// the primary key.
        /// </summary>
        public void SetKey(string name)
        {
            this.Id = name;
        }
    }
}
