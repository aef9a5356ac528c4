using System;

using SQLite;

namespace CampTrack.Models
{
    /// <summary>
    /// Has no Active flag or SetKey. The caller assigns Id directly and the row can't be
    /// soft-deleted.
    /// </summary>
    public class Reservation
    {
        [PrimaryKey]
        public string Id { get; set; }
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
        public string ClassTimes { get; set; }
        public string Options { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public string LastUpdateUser { get; set; }
        public DateTime ServerUpdateTime { get; set; }
    }
}
