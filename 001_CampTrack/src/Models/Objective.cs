/*
 * Holds one objective of a goal as plain integer and date fields and turns them into a readable
 * mastery sentence. The integer fields hold enum values for comparator, measurement, repetition
 * and duration, and the methods cast them back to their enum types. FinalizeValues sets the
 * repetition and duration numbers that the chosen repetition type does not use to -1 or None.
 * BuildMastery prints any -1 count as "...", so unset or unused numbers show as placeholders.
 * BuildMastery reads a Goal only to decide whether to append the target date.
 */
using System;

using Xamarin.Forms;

namespace CampTrack.Models
{
    public class Objective
    {
        public int ObjKey { get; set; }
        public int ObjGoaKey { get; set; }
        public string ObjNumber { get; set; }
        public string ObjTitle { get; set; }
        public string ObjDescription { get; set; }
        /// <summary>
        /// Index into the comparator wording in BuildMastery: 0 at least, 1 more than, 2 at most, 3
        /// less than, 4 exactly. Any other value throws IndexOutOfRangeException there.
        /// </summary>
        public int ObjComparator { get; set; }
        public int ObjMeasurementType { get; set; }
        /// <summary>
        /// Target number, printed as "..." when -1. For Proficiency it indexes the five level words
        /// (0 to 4). For YesNo, 1 and 0 select the Yes and No wording.
        /// </summary>
        public int ObjMeasurementNN { get; set; }
        public string ObjMeasurementOther { get; set; }
        public int ObjRepetitionType { get; set; }
        /// <summary>
        /// First count in the repetition phrase. N2 is the "out of" total and is kept only for
        /// Attempts, DayAttempts and WeekAttempts.
        /// </summary>
        public int ObjRepetitionN1 { get; set; }
        public int ObjRepetitionN2 { get; set; }
        public int ObjDurationType { get; set; }
        public int ObjDurationN1 { get; set; }
        public int ObjDurationN2 { get; set; }
        public DateTime ObjTargetDate { get; set; }
        public bool ObjMasteredFlag { get; set; }
        public int ObjPrior1 { get; set; }
        public int ObjPrior2 { get; set; }


        /// <summary>
        /// Resets fields that don't apply to the chosen repetition type to -1 or None. This
        /// stops stale numbers from being stored or shown. Call it before saving.
        /// </summary>
        public void FinalizeValues()
        {
            // Only the three "N1 out of N2" repetition types use a second number, so every other
            // type has it cleared.
            if (ObjRepetitionType != (int)ObjectiveRepetitionType.Attempts
                && ObjRepetitionType != (int)ObjectiveRepetitionType.DayAttempts
                && ObjRepetitionType != (int)ObjectiveRepetitionType.WeekAttempts)
            {
                ObjRepetitionN2 = -1;
            }

            // A duration clause only follows DayAttempts or WeekAttempts, the same two types for
            // which BuildMastery appends it, so for every other type the whole duration is reset.
            if (ObjRepetitionType != (int)ObjectiveRepetitionType.DayAttempts
                && ObjRepetitionType != (int)ObjectiveRepetitionType.WeekAttempts)
            {
                ObjDurationType = (int)ObjectiveDurationType.None;
                ObjDurationN1 = -1;
                ObjDurationN2 = -1;
            } else {
                // Consecutive weeks or months need only a count, so the second duration number is
                // cleared and N1 is kept.
                if ((ObjectiveDurationType)ObjDurationType == ObjectiveDurationType.ConsecutiveWeeks
                    || (ObjectiveDurationType)ObjDurationType == ObjectiveDurationType.ConsecutiveMonths)
                {
                    ObjDurationN2 = -1;
                }
            }
        }


        /// <summary>
        /// Builds the sentence in a fixed order: measurement target, repetition phrase, optional
        /// duration phrase, optional target date, then a period. Example: ObjComparator 0, NN 8,
        /// type Other with "steps", Attempts with 4 and 5, and a null goal give "Mastery will occur
        /// when progress reaches at least 8 steps in 4 out of 5 attempts."
        /// </summary>
        public string BuildMastery(Goal goal)
        {
            ObjectiveMeasurementType measurementType = (ObjectiveMeasurementType)ObjMeasurementType;
            ObjectiveRepetitionType repetitionType = (ObjectiveRepetitionType)ObjRepetitionType;
            ObjectiveDurationType durationType = (ObjectiveDurationType)ObjDurationType;

            string masteryForm = "Mastery will occur when progress";
            // For YesNo, NN is 1 for Yes and 0 for No. Any other NN value falls through to the
            // numeric wording.
            if (measurementType == ObjectiveMeasurementType.YesNo && ObjMeasurementNN == 1)
            {
                masteryForm += " is marked as Yes";
            }
            else if (measurementType == ObjectiveMeasurementType.YesNo && ObjMeasurementNN == 0)
            {
                masteryForm += " is marked as No";
            }
            else
            {
                masteryForm += " reaches ";

                string[] comparatorForm = new string[] { "at least", "more than", "at most", "less than", "exactly" };
                masteryForm += comparatorForm[ObjComparator];

                if (measurementType == ObjectiveMeasurementType.Proficiency)
                {
                    string[] textForms = new string[] { "\"unacceptable\"", "\"needs improvement\"", "\"approaching proficiency\"", "\"proficient\"", "\"mastered\"" };
                    masteryForm += " " + textForms[ObjMeasurementNN];
                }
                else
                {
                    masteryForm += " " + (ObjMeasurementNN == -1 ? "..." : ObjMeasurementNN.ToString());
                }

                if (measurementType == ObjectiveMeasurementType.Other)
                {
                    masteryForm += " " + ObjMeasurementOther;
                }
                else
                {
                    // The enum name is lowercased and "proficiency" becomes "level", so
                    // Proficiency reads as the quoted level word followed by "level".
                    masteryForm += " " + measurementType.ToString().ToLower().Replace("proficiency", "level");
                }
            }

            string attempts = string.Empty;
            // A repetition type without a case leaves this phrase empty.
            switch (repetitionType)
            {
                case ObjectiveRepetitionType.Average:
                    attempts = " on average";
                    break;

                case ObjectiveRepetitionType.PercentOfTheTime:
                    attempts = " " + ObjRepetitionN1.ToString() + "% of the time";
                    break;

                case ObjectiveRepetitionType.Attempts:
                    attempts = " in " + ObjRepetitionN1.ToString() + " out of " + ObjRepetitionN2.ToString() + " attempts";
                    break;

                case ObjectiveRepetitionType.DayAttempts:
                    attempts = " in " + ObjRepetitionN1.ToString() + " out of " + ObjRepetitionN2.ToString() + " days";
                    break;

                case ObjectiveRepetitionType.WeekAttempts:
                    attempts = " in " + ObjRepetitionN1.ToString() + " out of " + ObjRepetitionN2.ToString() + " weeks";
                    break;

                case ObjectiveRepetitionType.ConsecutiveDays:
                    attempts = " for " + ObjRepetitionN1.ToString() + " consecutive days";
                    break;

                case ObjectiveRepetitionType.ConsecutiveWeeks:
                    attempts = " for " + ObjRepetitionN1.ToString() + " consecutive weeks";
                    break;
            }
            // Counts stored as -1 appear as "...". For example, Attempts with N1 4 and N2 -1 gives
            // " in 4 out of ... attempts".
            attempts = attempts.Replace("-1", "...");
            masteryForm += attempts;

            if (ObjRepetitionType == (int)ObjectiveRepetitionType.DayAttempts
                || ObjRepetitionType == (int)ObjectiveRepetitionType.WeekAttempts)
            {
                string duration = string.Empty;
                switch (durationType)
                {
                    case ObjectiveDurationType.ConsecutiveWeeks:
                        duration = " for " + ObjDurationN1.ToString() + " consecutive weeks";
                        break;

                    case ObjectiveDurationType.ConsecutiveMonths:
                        duration = " for " + ObjDurationN1.ToString() + " consecutive months";
                        break;

                    case ObjectiveDurationType.WeekAttempts:
                        duration = " in " + ObjDurationN1.ToString() + " out of " + ObjDurationN2.ToString() + " weeks";
                        break;

                    case ObjectiveDurationType.MonthAttempts:
                        duration = " in " + ObjDurationN1.ToString() + " out of " + ObjDurationN2.ToString() + " months";
                        break;

                    case ObjectiveDurationType.Attempts:
                        duration = " in " + ObjDurationN1.ToString() + " out of " + ObjDurationN2.ToString() + " attempts";
                        break;
                }
                duration = duration.Replace("-1", "...");
                masteryForm += duration;
            }


            // A null goal adds no date. Otherwise the date is shown unless the goal's objectives
            // type is Single and this date equals its GoaEndDate.
            if (goal != null)
            {
                if (goal.GoaObjectivesType != (int)ObjectivesType.Single
                    || this.ObjTargetDate != goal.GoaEndDate)
                {
                    // Written as a two-digit month, a two-digit day and a four-digit year.
                    masteryForm += "; target date is " + this.ObjTargetDate.ToString("MM/dd/yyyy");
                }
            }

            masteryForm += ".";

            return masteryForm;
        }
    }
}
