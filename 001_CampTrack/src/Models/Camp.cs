using System;
using SQLite;

namespace CampTrack.Models
{
    /// <summary>
    /// Represents entry in camp history
    /// </summary>
    [Table("Camp")]
    public class Camp
    {
        /// <summary>
        /// Index
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int CampID { get; set; }
        private DateTime _Date;
        /// <summary>
        /// Date of entry
        /// </summary>
        public DateTime Date 
        { 
            get { return _Date; }
            set { _Date = value.Date; } 
        }
        /// <summary>
        /// Name of camp
        /// </summary>
        public string Name { get; set; }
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
