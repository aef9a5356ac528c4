/*
 * Records one scout's enrollment in an advancement for a class and a week, with paid and complete
 * flags and sync stamps. The Join subclass carries names for display and can turn itself back into
 * a plain record.
 */
using System;

using SQLite;

namespace CampTrack.Models
{
    public class ScoutAdvancement
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string Scout { get; set; }
        public string Advancement { get; set; }
        public string ProgramAreaClass { get; set; }
        public string Week { get; set; }
        public bool IsPaid { get; set; }
        public bool IsComplete { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public string LastUpdateUser { get; set; }
        public DateTime ServerUpdateTime { get; set; }  // used to catch server-generated updates, and also to bump server-unknown updates
    }


    public class ScoutAdvancementJoin : ScoutAdvancement
    {
        /// <summary>
        /// Copies all ten stored fields into a new base ScoutAdvancement and drops the five name
        /// fields. The result holds only what the base type declares, and later property changes on
        /// either object leave the other unchanged.
        /// </summary>
        public ScoutAdvancement Disinherit()
        {
            return new ScoutAdvancement()
            {
                Id = this.Id,
                Scout = this.Scout,
                Advancement = this.Advancement,
                ProgramAreaClass = this.ProgramAreaClass,
                Week = this.Week,
                IsPaid = this.IsPaid,
                IsComplete = this.IsComplete,
                LastUpdateTime = this.LastUpdateTime,
                LastUpdateUser = this.LastUpdateUser,
                ServerUpdateTime = this.ServerUpdateTime
            };
        }

        public string ScoutName { get; set; }
        public string AdvancementName { get; set; }
        public string ProgramAreaClassName { get; set; }
        public string TroopName { get; set; }
        public string TroopId { get; set; }
    }
}
