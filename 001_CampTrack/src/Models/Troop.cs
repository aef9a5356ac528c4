/*
 * Represents a troop's stay at a camp for one week, with campsite, advancement lead and email
 * addresses. It is soft-deleted through Active and carries sync stamps.
 */
using System;

using SQLite;

namespace CampTrack.Models
{
    public class Troop
    {
        [PrimaryKey]
        public string Id { get; set; }
        [Ignore]
        public bool Deleted { get { return !Active; } }
        public string Name { get; set; }
        public string FullName { get; set; }
        public string Camp { get; set; }
        public string Week { get; set; }
        public string Campsite { get; set; }
        public string AdvancementLead { get; set; }
        public string EmailAddresses { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public string LastUpdateUser { get; set; }
        public DateTime ServerUpdateTime { get; set; }  // used to catch server-generated updates, and also to bump server-unknown updates
        public bool Active { get; set; }


        /// <summary>
        /// The Id joins the troop name and the week with a space, so one troop gets a separate row
        /// for each week.
        /// </summary>
        public void SetKey(string troopName, string week)
        {
            this.Id = troopName + " " + week;
        }
    }
}
