using System;
using SQLite;

namespace CampTrack.Models
{
    /// <summary>
    /// Stored camp record; deletion is shown by Active being false. It also holds the fields
    /// of an entry in camp history.
    /// </summary>
    [Table("Camp")]
    public class Camp
    {
        /// <summary>
        /// Primary key.
        /// </summary>
        [PrimaryKey]
        public string Id { get; set; }

        /// <summary>
        /// Not mapped to a column; always the inverse of Active, so a deleted record is one stored
        /// with Active false.
        /// </summary>
        [Ignore]
        public bool Deleted { get { return !Active; } }

        public string Name { get; set; }  // SearchKey1

        public string Director { get; set; }

        public DateTime LastUpdateTime { get; set; }

        public string LastUpdateUser { get; set; }

        public DateTime ServerUpdateTime { get; set; }

        public bool Active { get; set; }
        
        /// <summary>
        /// The name is used directly as the key.
        /// </summary>
        public void SetKey(string name)
        {
            // Because Id is the primary key, two camps with the same name share one key and cannot
            // be stored as separate rows.
            this.Id = name;
        }

        /// <summary>
        /// Index of the camp history entry
        /// </summary>
        public int CampID { get; set; }
        private DateTime _Date;
        /// <summary>
        /// Date of entry
        /// </summary>
        public DateTime Date 
        { 
            get { return _Date; }
            // Only the day is kept: a value with time 14:30 is stored as 00:00 of the same day, so
            // comparisons on Date ignore time.
            set { _Date = value.Date; } 
        }
        /// <summary>
        /// Street address line 1
        /// </summary>
        public string Address1 { get; set; }
        /// <summary>
        /// Street address line 2
        /// </summary>
        public string Address2 { get; set; }
        /// <summary>
        /// City
        /// </summary>
        public string City { get; set; }
        /// <summary>
        /// State
        /// </summary>
        public string State { get; set; }
        /// <summary>
        /// Zip code
        /// </summary>
        public string Zip { get; set; }
        /// <summary>
        /// Author or source of entry
        /// </summary>
        public string Source { get; set; }
        /// <summary>
        /// URL or text page address
        /// </summary>
        public string URL { get; set; }
        /// <summary>
        /// Notes
        /// </summary>
        public string Notes { get; set; }
    }
}
