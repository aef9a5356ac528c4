/*
 * Plain record of a student: first and last names, school key, grade, and the IEP date and next
 * evaluation date.
 */
using System;

using Xamarin.Forms;

namespace CampTrack.Models
{
    public class Student
    {
        public int StuKey { get; set; }
        public string StuFirstName { get; set; }
        public string StuLastName { get; set; }
        public int StuSchKey { get; set; }
        public int StuGrade { get; set; }
        public DateTime StuIepDate { get; set; }
        public DateTime StuIepNextEvalDate { get; set; }
    }
}
