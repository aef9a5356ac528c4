/*
 * Record of a comment and its response, each with an integer user and a date; no property is
 * marked as a primary key.
 */
using System;
using SQLite;

namespace CampTrack.Models
{
    public class Feedback
    {
        public int FeeKey { get; set; }
        public string FeeSourcePage { get; set; }
        public string FeeComment { get; set; }
        public int FeeCommentUser { get; set; }
        public DateTime FeeCommentDate { get; set; }
        public string FeeResponse { get; set; }
        public int FeeResponseUser { get; set; }
        public DateTime FeeResponseDate { get; set; }
    }
}
