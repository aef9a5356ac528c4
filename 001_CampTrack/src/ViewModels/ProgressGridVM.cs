/*
 * Builds a progress-grid view model whose column dates, students and objectives are all set in the
 * constructor from literal values. The three date strings mark today's entry column and two
 * earlier columns, and EntryColStatus starts at Today. Students and Objectives are filled with
 * fixed records, while StudentObjectives starts empty and Student unset. All properties are plain
 * auto-properties that raise nothing on assignment. After replacing the lists or changing
 * GridIsReady or ShowProgress, a caller invokes OnViewChanged so the page re-reads them.
 */
using CampTrack.Helpers;
using CampTrack.Models;
using CampTrack.Views;
using static CampTrack.Views.ViewHelpers;
/// <summary>
/// ProgressGridViewModel - an instance for displaying the Page for ProgressGridPage Model
/// </summary>

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;

namespace CampTrack.ViewModels
{
    public class ProgressGridVM : INotifyPropertyChanged
    {
        public HeaderModel HeaderModel { get; set; }
        /// <summary>
        /// The lists are created before any Add call, because adding to a null list would throw
        /// NullReferenceException.
        /// </summary>
        public ProgressGridVM(int claKey)
        {
            EntryColStatus = EntryColStatus.Today;

            // Each date is recomputed from DateTime.Now and formatted as yyyy/MM/dd. In a .NET
            // custom format, '/' is the current culture's date separator, so the text may show '-'
            // or '.' instead. AddDays(+0) leaves the date unchanged, so DateToday and DateValue
            // start equal.
            DateTime newDate = DateTime.Now;
            newDate = newDate.AddDays(+0);
            DateToday = newDate.ToString("yyyy/MM/dd");

            newDate = DateTime.Now;
            newDate = newDate.AddDays(+0);
            DateValue = newDate.ToString("yyyy/MM/dd");

            // DatePrior1 lies two days before today and DatePrior2 four days before. On day 3 of a
            // month, for example, DatePrior1 is day 1 and DatePrior2 rolls back to the
            // second-to-last day of the previous month.
            newDate = DateTime.Now;
            newDate = newDate.AddDays(-2);
            DatePrior1 = newDate.ToString("yyyy/MM/dd");

            newDate = DateTime.Now;
            newDate = newDate.AddDays(-4);
            DatePrior2 = newDate.ToString("yyyy/MM/dd");
            // The cast to App throws InvalidCastException if Application.Current is some other
            // Application type.
            HeaderModel = new HeaderModel((App)Xamarin.Forms.Application.Current);
            // StudentObjectives is created empty, and nothing in this constructor adds to it.
            Objectives = new List<Objective>();
            Students = new List<Student>();
            StudentObjectives = new List<Objective>();
            // Twelve students with StuKey 1 to 12 in list order. All share grade 3, school key 1
            // and the same two IEP dates, so besides the names only StuKey tells them apart.
            Students.Add(new Student { StuFirstName = "Alice", StuLastName = "Baker", StuGrade = 3, StuIepDate = new DateTime(2018, 10, 1), StuIepNextEvalDate = new DateTime(2019, 4, 1), StuKey = 1, StuSchKey = 1 });
            Students.Add(new Student { StuFirstName = "Bill", StuLastName = "Carlson", StuGrade = 3, StuIepDate = new DateTime(2018, 10, 1), StuIepNextEvalDate = new DateTime(2019, 4, 1), StuKey = 2, StuSchKey = 1 });
            Students.Add(new Student { StuFirstName = "Cindy", StuLastName = "Dillon", StuGrade = 3, StuIepDate = new DateTime(2018, 10, 1), StuIepNextEvalDate = new DateTime(2019, 4, 1), StuKey = 3, StuSchKey = 1 });
            Students.Add(new Student { StuFirstName = "Donald", StuLastName = "Egnar", StuGrade = 3, StuIepDate = new DateTime(2018, 10, 1), StuIepNextEvalDate = new DateTime(2019, 4, 1), StuKey = 4, StuSchKey = 1 });
            Students.Add(new Student { StuFirstName = "Edward", StuLastName = "Franklin", StuGrade = 3, StuIepDate = new DateTime(2018, 10, 1), StuIepNextEvalDate = new DateTime(2019, 4, 1), StuKey = 5, StuSchKey = 1 });
            Students.Add(new Student { StuFirstName = "Frank", StuLastName = "Grant", StuGrade = 3, StuIepDate = new DateTime(2018, 10, 1), StuIepNextEvalDate = new DateTime(2019, 4, 1), StuKey = 6, StuSchKey = 1 });
            Students.Add(new Student { StuFirstName = "Gina", StuLastName = "Hollister", StuGrade = 3, StuIepDate = new DateTime(2018, 10, 1), StuIepNextEvalDate = new DateTime(2019, 4, 1), StuKey = 7, StuSchKey = 1 });
            Students.Add(new Student { StuFirstName = "Harold", StuLastName = "Iverson", StuGrade = 3, StuIepDate = new DateTime(2018, 10, 1), StuIepNextEvalDate = new DateTime(2019, 4, 1), StuKey = 8, StuSchKey = 1 });
            Students.Add(new Student { StuFirstName = "Ingrid", StuLastName = "James", StuGrade = 3, StuIepDate = new DateTime(2018, 10, 1), StuIepNextEvalDate = new DateTime(2019, 4, 1), StuKey = 9, StuSchKey = 1 });
            Students.Add(new Student { StuFirstName = "John", StuLastName = "Koch", StuGrade = 3, StuIepDate = new DateTime(2018, 10, 1), StuIepNextEvalDate = new DateTime(2019, 4, 1), StuKey = 10, StuSchKey = 1 });
            Students.Add(new Student { StuFirstName = "Kurt", StuLastName = "Lincoln", StuGrade = 3, StuIepDate = new DateTime(2018, 10, 1), StuIepNextEvalDate = new DateTime(2019, 4, 1), StuKey = 11, StuSchKey = 1 });
            Students.Add(new Student { StuFirstName = "Linda", StuLastName = "Merker", StuGrade = 3, StuIepDate = new DateTime(2018, 10, 1), StuIepNextEvalDate = new DateTime(2019, 4, 1), StuKey = 12, StuSchKey = 1 });

            // In all 25 objectives ObjGoaKey equals ObjKey, running 1 to 25 in list order, so list
            // index i holds key i+1. This first one sets no ObjComparator and keeps the Objective
            // default, with a level of 90 and repetition values 3 and 4.
            Objectives.Add(
                new Objective
                {
                    ObjGoaKey = 1,
                    ObjKey = 1,
                    ObjTitle = "Reading idea, details % accuracy",
                    ObjDescription = "will, when given a grade-level nonfiction passage, identify the main idea and provide at least three details related to the main idea with 90% accuracy.",
                    ObjMeasurementType = 1,
                    ObjMeasurementNN = 90,
                    ObjRepetitionN1 = 3,
                    ObjRepetitionN2 = 4,
                    ObjTargetDate = new DateTime(2019, 6, 1),
                    ObjPrior1 = 79,           // auto-calc
                    ObjPrior2 = 82            // auto-calc
                });
            // Objective 2 repeats objective 1's level and repetition numbers but sets
            // ObjComparator to EqualTo explicitly.
            Objectives.Add(
                new Objective
                {
                    ObjGoaKey = 2,
                    ObjKey = 2,
                    ObjTitle = "Reading idea % accuracy",
                    ObjDescription = "will, when given a grade-level nonfiction passage, identify the main idea with 90% accuracy.",
                    ObjComparator = Comparator.EqualTo,
                    ObjMeasurementType = 1,
                    ObjMeasurementNN = 90,
                    ObjRepetitionN1 = 3,
                    ObjRepetitionN2 = 4,
                    ObjTargetDate = new DateTime(2019, 6, 1),
                    ObjPrior1 = 75,           // editable (Free Entry)
                    ObjPrior2 = 80            // editable (Free Entry)
                });
            // Objective 3 sets neither repetition numbers nor prior readings, so those fields keep
            // their Objective defaults.
            Objectives.Add(
                new Objective
                {
                    ObjGoaKey = 3,
                    ObjKey = 3,
                    ObjTitle = "Decoding % accuracy",
                    ObjDescription = "be able to decode grade-level words with 90% accuracy.",
                    ObjComparator = Comparator.EqualTo,
                    ObjMeasurementType = 1,
                    ObjMeasurementNN = 90,
                    ObjTargetDate = new DateTime(2019, 6, 1),
                });
            // Objective 4 matches objective 3 field for field except for its two keys.
            Objectives.Add(
                new Objective
                {
                    ObjGoaKey = 4,
                    ObjKey = 4,
                    ObjTitle = "Decoding % accuracy",
                    ObjDescription = "be able to decode grade-level words with 90% accuracy.",
                    ObjComparator = Comparator.EqualTo,
                    ObjMeasurementType = 1,
                    ObjMeasurementNN = 90,
                    ObjTargetDate = new DateTime(2019, 6, 1),
                });
            // Objective 5 is the first of a pair sharing title and description. The pair differs
            // only in level, 90 here against 95 in objective 6, and in prior readings.
            Objectives.Add(
                new Objective
                {
                    ObjGoaKey = 5,
                    ObjKey = 5,
                    ObjTitle = "Addition % accuracy",
                    ObjDescription = "be able to determine the correct sum for double-digit addition problems.",
                    ObjComparator = Comparator.EqualTo,
                    ObjMeasurementType = 1,
                    ObjMeasurementNN = 90,
                    ObjTargetDate = new DateTime(2019, 6, 1),
                    ObjPrior1 = 73,           // auto-calc
                    ObjPrior2 = 83            // auto-calc
                });
            // Objectives 1 to 8 assign ObjMeasurementType the literal 1 and never set
            // ObjRepetitionType.
            Objectives.Add(
                new Objective
                {
                    ObjGoaKey = 6,
                    ObjKey = 6,
                    ObjTitle = "Addition % accuracy",
                    ObjDescription = "be able to determine the correct sum for double-digit addition problems.",
                    ObjComparator = Comparator.EqualTo,
                    ObjMeasurementType = 1,
                    ObjMeasurementNN = 95,
                    ObjTargetDate = new DateTime(2019, 6, 1),
                    ObjPrior1 = 70,           // editable (Free Entry)
                    ObjPrior2 = 80            // editable (Free Entry)
                });
            // Objectives 7 and 8 form another pair, with a level of 100 here and 90 in objective
            // 8.
            Objectives.Add(
                new Objective
                {
                    ObjGoaKey = 7,
                    ObjKey = 7,
                    ObjTitle = "Multiply % accuracy",
                    ObjDescription = "be able to determine the correct sum for double-digit multiplication problems.",
                    ObjComparator = Comparator.EqualTo,
                    ObjMeasurementType = 1,
                    ObjMeasurementNN = 100,
                    ObjTargetDate = new DateTime(2019, 6, 1),
                    ObjPrior1 = 65,           // auto-calc
                    ObjPrior2 = 68            // auto-calc
                });
            Objectives.Add(
                new Objective
                {
                    ObjGoaKey = 8,
                    ObjKey = 8,
                    ObjTitle = "Multiply % accuracy",
                    ObjDescription = "be able to determine the correct sum for double-digit multiplication problems.",
                    ObjComparator = Comparator.EqualTo,
                    ObjMeasurementType = 1,
                    ObjMeasurementNN = 90,
                    ObjTargetDate = new DateTime(2019, 6, 1),
                    ObjPrior1 = 77,           // editable (Free Entry)
                    ObjPrior2 = 81            // editable (Free Entry)
                });
            // From objective 9 onward every objective sets ObjMeasurementType through the
            // MeasurementType names and also sets ObjRepetitionType. This one pairs Yes_No with
            // Persons, a level of 1 and Daily repetition, with both prior readings at 0.
            Objectives.Add(
                new Objective
                {
                    ObjGoaKey = 9,
                    ObjKey = 9,
                    ObjTitle = "Write sentence",
                    ObjDescription = "be able to write a sentence which contains a verb, noun, and adjective.",
                    ObjComparator = Comparator.Yes_No,
                    ObjMeasurementType = MeasurementType.Persons,
                    ObjMeasurementNN = 1,
                    ObjRepetitionType = RepetitionType.Daily,
                    ObjPrior1 = 0,
                    ObjPrior2 = 0
                });
            // Objective 10 is one of only two objectives, with objective 16, that set
            // ObjMasteredFlag. The rest keep its default.
            Objectives.Add(
                new Objective
                {
                    ObjGoaKey = 10,
                    ObjKey = 10,
                    ObjTitle = "Write paragraph",
                    ObjDescription = "be able to write a paragraph containing 3 related sentences.",
                    ObjComparator = Comparator.Yes_No,
                    ObjMeasurementType = MeasurementType.Persons,
                    ObjMeasurementNN = 1,
                    ObjRepetitionType = RepetitionType.Daily,
                    ObjPrior1 = 0,
                    ObjPrior2 = 1,
                    ObjMasteredFlag = true
                });
            // Each Goal local gets an objectives type, a description and an end date. Across the
            // seven goals built here, GoaObjectivesType takes the values 0, 1 and 2.
            Goal attentionGoal = new Goal()
            {
                GoaObjectivesType = 1,
                GoaDescription = "Be proficient in requesting attention / assistance",
                GoaEndDate = new DateTime(2019, 6, 1)
            };
            // Objectives 11 to 14 share a point scale, an EqualTo comparator, a level of 3 and
            // Daily repetition. Their prior readings climb from 0 and 1 here to 3 and 3 in
            // objective 14.
            Objectives.Add(
                new Objective
                {
                    ObjGoaKey = 11,
                    ObjKey = 11,
                    ObjTitle = "Eye contact",
                    ObjDescription = "make / maintain eye contact.",
                    ObjComparator = Comparator.EqualTo,
                    ObjMeasurementType = MeasurementType.Point_Scale,
                    ObjMeasurementNN = 3,
                    ObjRepetitionType = RepetitionType.Daily,
                    ObjTargetDate = new DateTime(2018, 10, 1),
                    ObjPrior1 = 0,
                    ObjPrior2 = 1
                });
            // Objective 12 continues the point-scale group with prior readings 1 and 2.
            Objectives.Add(
                new Objective
                {
                    ObjGoaKey = 12,
                    ObjKey = 12,
                    ObjTitle = "Name Response",
                    ObjDescription = "respond when name is called.",
                    ObjComparator = Comparator.EqualTo,
                    ObjMeasurementType = MeasurementType.Point_Scale,
                    ObjMeasurementNN = 3,
                    ObjRepetitionType = RepetitionType.Daily,
                    ObjTargetDate = new DateTime(2018, 12, 1),
                    ObjPrior1 = 1,
                    ObjPrior2 = 2
                });
            // Objective 13 holds prior readings 2 and 3, the second already at its level of 3.
            Objectives.Add(
                new Objective
                {
                    ObjGoaKey = 13,
                    ObjKey = 13,
                    ObjTitle = "Converse pause",
                    ObjDescription = "wait for a pause in conversation before attempting to gain attention.",
                    ObjComparator = Comparator.EqualTo,
                    ObjMeasurementType = MeasurementType.Point_Scale,
                    ObjMeasurementNN = 3,
                    ObjRepetitionType = RepetitionType.Daily,
                    ObjTargetDate = new DateTime(2019, 2, 1),
                    ObjPrior1 = 2,
                    ObjPrior2 = 3
                });
            // Objective 14 has both prior readings at 3, equal to its level.
            Objectives.Add(
                new Objective
                {
                    ObjGoaKey = 14,
                    ObjKey = 14,
                    ObjTitle = "Polite phrases",
                    ObjDescription = "use polite phrases, e.g., thank you, excuse me.",
                    ObjComparator = Comparator.EqualTo,
                    ObjMeasurementType = MeasurementType.Point_Scale,
                    ObjMeasurementNN = 3,
                    ObjRepetitionType = RepetitionType.Daily,
                    ObjTargetDate = new DateTime(2019, 6, 1),
                    ObjPrior1 = 3,
                    ObjPrior2 = 3
                });
            // This goal and the attention goal above both use objectives type 1.
            Goal informationGoal = new Goal()
            {
                GoaObjectivesType = 1,
                GoaDescription = "Give information by using words/pictures/sign 3 out of 4 opportunities.",
                GoaEndDate = new DateTime(2019, 6, 1)
            };
            // Objectives 15 to 17 ask for a Yes_No result counted in Persons, with a minimum
            // number of days per week and repetition values 3 and 4.
            Objectives.Add(
                new Objective
                {
                    ObjGoaKey = 15,
                    ObjKey = 15,
                    ObjTitle = "Indicate age",
                    ObjDescription = "indicate age by using words/pictures/sign.",
                    ObjComparator = Comparator.Yes_No,
                    ObjMeasurementType = MeasurementType.Persons,
                    ObjMeasurementNN = 1,
                    ObjRepetitionType = RepetitionType.Minimum_days_per_week,
                    ObjRepetitionN1 = 3,
                    ObjRepetitionN2 = 4,
                    ObjTargetDate = new DateTime(2019, 6, 1),
                    ObjPrior1 = 0,
                    ObjPrior2 = 0
                });
            // Objective 16 sets ObjMasteredFlag along with prior readings of 1 and 1.
            Objectives.Add(
                new Objective
                {
                    ObjGoaKey = 16,
                    ObjKey = 16,
                    ObjTitle = "Indicate birthday",
                    ObjDescription = "indicate birthday by using words/pictures/sign.",
                    ObjComparator = Comparator.Yes_No,
                    ObjMeasurementType = MeasurementType.Persons,
                    ObjMeasurementNN = 1,
                    ObjRepetitionType = RepetitionType.Minimum_days_per_week,
                    ObjRepetitionN1 = 3,
                    ObjRepetitionN2 = 4,
                    ObjTargetDate = new DateTime(2019, 6, 1),
                    ObjPrior1 = 1,
                    ObjPrior2 = 1,
                    ObjMasteredFlag = true
                });
            // Objective 17 differs from 15 and 16 only in text and in prior readings of 1 then 0.
            Objectives.Add(
                new Objective
                {
                    ObjGoaKey = 17,
                    ObjKey = 17,
                    ObjTitle = "Indicate phone number",
                    ObjDescription = "indicate phone number by using words/pictures/sign.",
                    ObjComparator = Comparator.Yes_No,
                    ObjMeasurementType = MeasurementType.Persons,
                    ObjMeasurementNN = 1,
                    ObjRepetitionType = RepetitionType.Minimum_days_per_week,
                    ObjRepetitionN1 = 3,
                    ObjRepetitionN2 = 4,
                    ObjTargetDate = new DateTime(2019, 6, 1),
                    ObjPrior1 = 1,
                    ObjPrior2 = 0
                });
            // The behavior and reading goals are the two goals with objectives type 2.
            Goal behaviorGoal = new Goal()
            {
                GoaObjectivesType = 2,
                GoaDescription = "Decrease unsafe and disruptive behaviors.",
                GoaEndDate = new DateTime(2019, 6, 1)
            };
            // Objectives 18 and 19 are the only ones with No_Greater_Than. They count occurrences
            // against a ceiling of 3 over a maximum of 4 days per week.
            Objectives.Add(
                new Objective
                {
                    ObjGoaKey = 18,
                    ObjKey = 18,
                    ObjTitle = "Disruptive behaviors count",
                    ObjDescription = "decrease unsafe and disruptive behaviors by increasing use of coping skills.",
                    ObjComparator = Comparator.No_Greater_Than,
                    ObjMeasurementType = MeasurementType.Count,
                    ObjMeasurementNN = 3,
                    ObjRepetitionType = RepetitionType.Maximum_days_per_week,
                    ObjRepetitionN1 = 4,
                    ObjPrior1 = 0,
                    ObjPrior2 = 1
                });
            // Objective 19 tightens the ceiling to 2 over a maximum of 3 days per week, with prior
            // readings 1 then 0.
            Objectives.Add(
                new Objective
                {
                    ObjGoaKey = 19,
                    ObjKey = 19,
                    ObjTitle = "Disruptive behaviors count",
                    ObjDescription = "decrease unsafe and disruptive behaviors by increasing use of coping skills.",
                    ObjComparator = Comparator.No_Greater_Than,
                    ObjMeasurementType = MeasurementType.Count,
                    ObjMeasurementNN = 2,
                    ObjRepetitionType = RepetitionType.Maximum_days_per_week,
                    ObjRepetitionN1 = 3,
                    ObjPrior1 = 1,
                    ObjPrior2 = 0
                });
            // Safety, regulation and language goals use objectives type 0.
            Goal safetyGoal = new Goal()
            {
                GoaObjectivesType = 0,
                GoaDescription = "demonstrate safe behavior while receiving support.",
                GoaEndDate = new DateTime(2019, 6, 1)
            };
            // Objective 20 is one of two objectives, with objective 25, that set a duration type.
            // Here ObjDurationN1 is 3 and the per-session repetition value is 90.
            Objectives.Add(
                new Objective
                {
                    ObjGoaKey = 20,
                    ObjKey = 20,
                    ObjTitle = "Safe support",
                    ObjDescription = "demonstrate safe behavior while receiving support.",
                    ObjComparator = Comparator.EqualTo,
                    ObjMeasurementType = MeasurementType.Persons,
                    ObjMeasurementNN = 1,
                    ObjRepetitionType = RepetitionType.Tot_Per_Session,
                    ObjRepetitionN1 = 90,
                    ObjDurationType = DurationType.Duration_Minutes_to_Complete,
                    ObjDurationN1 = 3,
                    ObjTargetDate = new DateTime(2018, 12, 31),
                    ObjPrior1 = 0,
                    ObjPrior2 = 1
               });
            Goal regulationGoal = new Goal()
            {
                GoaObjectivesType = 0,
                GoaDescription = "Improve regulation skills.",
                GoaEndDate = new DateTime(2019, 6, 1)
            };
            // Objective 21 pairs Count with EqualTo rather than No_Greater_Than, with a level of
            // 2, a maximum of 10 days per week and both prior readings at 0.
            Objectives.Add(
                new Objective
                {
                    ObjGoaKey = 21,
                    ObjKey = 21,
                    ObjTitle = "Regulation tool",
                    ObjDescription = "improve regulation skills by using a tool to aid self in requlating to an expected state.",
                    ObjComparator = Comparator.EqualTo,
                    ObjMeasurementType = MeasurementType.Count,
                    ObjMeasurementNN = 2,
                    ObjRepetitionType = RepetitionType.Maximum_days_per_week,
                    ObjRepetitionN1 = 10,
                    ObjPrior1 = 0,
                    ObjPrior2 = 0
                });
            Goal readingGoal = new Goal()
            {
                GoaObjectivesType = 2,
                GoaDescription = "Improve reading comprehension.",
                GoaEndDate = new DateTime(2019, 6, 1)
            };
            // Objectives 22 to 24 raise the percent level from 60 to 70 to 80 and ObjRepetitionN1
            // from 4 to 5 to 6, out of ObjRepetitionN2 9. These are the same figures their titles
            // show, and all three start from prior readings 50 and 60.
            Objectives.Add(
                new Objective
                {
                    ObjGoaKey = 22,
                    ObjKey = 22,
                    ObjTitle = "Comprehension 60% 4/9",
                    ObjDescription = "answer comprehension questions in a grade-level text she reads independently with 60% accuracy.",
                    ObjComparator = Comparator.EqualTo,
                    ObjMeasurementType = MeasurementType.Percent,
                    ObjMeasurementNN = 60,
                    ObjRepetitionType = RepetitionType.Minimum_days_per_week,
                    ObjRepetitionN1 = 4,
                    ObjRepetitionN2 = 9,
                    ObjPrior1 = 50,
                    ObjPrior2 = 60
                });
            // Objective 23 is the middle step, at 70 percent on 5 of 9.
            Objectives.Add(
                new Objective
                {
                    ObjGoaKey = 23,
                    ObjKey = 23,
                    ObjTitle = "Comprehension 70% 5/9",
                    ObjDescription = "answer comprehension questions in a grade-level text she reads independently with 70% accuracy.",
                    ObjComparator = Comparator.EqualTo,
                    ObjMeasurementType = MeasurementType.Percent,
                    ObjMeasurementNN = 70,
                    ObjRepetitionType = RepetitionType.Minimum_days_per_week,
                    ObjRepetitionN1 = 5,
                    ObjRepetitionN2 = 9,
                    ObjPrior1 = 50,
                    ObjPrior2 = 60
                });
            // Objective 24 is the last step, at 80 percent on 6 of 9.
            Objectives.Add(
                new Objective
                {
                    ObjGoaKey = 24,
                    ObjKey = 24,
                    ObjTitle = "Comprehension 80% 6/9",
                    ObjDescription = "answer comprehension questions in a grade-level text she reads independently with 80% accuracy.",
                    ObjComparator = Comparator.EqualTo,
                    ObjMeasurementType = MeasurementType.Percent,
                    ObjMeasurementNN = 80,
                    ObjRepetitionType = RepetitionType.Minimum_days_per_week,
                    ObjRepetitionN1 = 6,
                    ObjRepetitionN2 = 9,
                    ObjPrior1 = 50,
                    ObjPrior2 = 60
                });
            Goal languageGoal = new Goal()
            {
                GoaObjectivesType = 0,
                GoaDescription = "Refrain from using profanity and use alternative word choices while interacting with others on school campus.",
                GoaEndDate = new DateTime(2019, 6, 1)
            };
            // Objective 25 mirrors objective 20's per-session and duration settings but uses
            // Yes_No and a repetition value of 95.
            Objectives.Add(
                new Objective
                {
                    ObjGoaKey = 25,
                    ObjKey = 25,
                    ObjTitle = "Profanity",
                    ObjDescription = "refrain from using profanity and use alternative word choices while interacting with others.",
                    ObjComparator = Comparator.Yes_No,
                    ObjMeasurementType = MeasurementType.Persons,
                    ObjMeasurementNN = 1,
                    ObjRepetitionType = RepetitionType.Tot_Per_Session,
                    ObjRepetitionN1 = 95,
                    ObjDurationType = DurationType.Duration_Minutes_to_Complete,
                    ObjDurationN1 = 3,
                    ObjTargetDate = new DateTime(2018, 12, 31),
                    ObjPrior1 = 0,
                    ObjPrior2 = 1
                 });

        }
        /// <summary>
        /// ShowProgress and GridIsReady are plain flags. Assigning them has no visible effect until
        /// OnViewChanged runs.
        /// </summary>
        public Boolean ShowProgress { get; set; }
        public Boolean GridIsReady { get; set; }
        public List<Objective> StudentObjectives { get; set; }
        public List<Objective> Objectives { get; set; }
        public List<Student> Students { get; set; }
        /// <summary>
        /// Student starts null, and the constructor never selects an entry from Students.
        /// </summary>
        public Student Student { get; set; }
        /// <summary>
        /// ValueDatePicker and DateButton hold page controls and stay null until something assigns
        /// them.
        /// </summary>
        public MyDatePicker ValueDatePicker { get; set; }
        public Button DateButton { get; set; }
        /// <summary>
        /// The constructor sets this to Today before any other field.
        /// </summary>
        public EntryColStatus EntryColStatus { get; set; }
        /// <summary>
        /// These hold the column date strings formatted in the constructor. DateValue starts equal
        /// to DateToday but can be set on its own.
        /// </summary>
        public string DatePrior1 { get; set; }
        public string DatePrior2 { get; set; }
        public string DateValue { get; set; }
        public string DateToday { get; set; }

        #region NOTIFICATION
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises events for Students, Objectives, GridIsReady and ShowProgress, in that order, so
        /// a handler reacting to GridIsReady already sees the current lists. StudentObjectives,
        /// Student and the date strings are not announced.
        /// </summary>
        public void OnViewChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Students"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Objectives"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("GridIsReady"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ShowProgress"));
        }
        #endregion

    }
}
