/*
 * Converts rows of the tables named by DbTable to and from flat lists of strings, one entry per
 * column in a fixed order. BuildListFromObj writes each field as text with ToString, and
 * BuildObjFromList reads the same positions back with Boolean, int and DateTime Parse. The two
 * switch arms for a table must therefore list columns in the same order, or values land in the
 * wrong property or parsing throws. BuildObjFromList can also pass the Id and the two update times
 * out through an optional CommonColumns via SaveCommon, so a caller can compare times without
 * casting to the concrete model type.
 */
using CampTrack.Models;
using System;
using System.Collections.Generic;

namespace CampTrack.Helpers
{
    /// <summary>
    /// All members are static and keep no fields, so calls share no state and can be made in any
    /// order.
    /// </summary>
    public class TransformHelper
    {
        /// <summary>
        /// dbTable picks both the cast and the column layout, so objIn must be that table's model
        /// type or the cast throws InvalidCastException. A new list is built on each call. Any
        /// DbTable value without a case below yields null rather than a list.
        /// </summary>
        public static List<string> BuildListFromObj(DbTable dbTable, object objIn)
        {
            List<string> list = new List<string>();

            // Each case fills the list and returns, so cases never fall through. The obj1 to obj18
            // names are only locals.
            switch (dbTable)
            {
                // Advancement has 8 columns: index 0 is Id, 3 is HasFee as text, and 7 is Active.
                // BuildObjFromList reads them back in this order.
                case DbTable.Advancement:
                    Advancement obj1 = (Advancement)objIn;
                    list.Add(obj1.Id);
                    list.Add(obj1.Name);
                    list.Add(obj1.Revision);
                    // A bool's ToString gives "True" or "False", which Boolean.Parse reads back.
                    list.Add(obj1.HasFee.ToString());
                    // DateTime.ToString with no format uses the current culture's general pattern.
                    // DateTime.Parse on the reading side also uses the current culture, so the
                    // text reads back when both ends share culture settings. That pattern has no
                    // fractional seconds, so sub-second precision does not survive a round trip.
                    list.Add(obj1.LastUpdateTime.ToString());
                    list.Add(obj1.LastUpdateUser);
                    list.Add(obj1.ServerUpdateTime.ToString());
                    list.Add(obj1.Active.ToString());
                    return (list);

                // AdvancementRequirement has 12 columns. NumberNeeded is the count that
                // RollupHelper.RollupPhase2 compares, through Roll.NumNeeded, against the
                // completed direct sub-requirements.
                case DbTable.AdvancementRequirement:
                    AdvancementRequirement obj2 = (AdvancementRequirement)objIn;
                    list.Add(obj2.Id);
                    list.Add(obj2.Name);
                    list.Add(obj2.Advancement);
                    list.Add(obj2.IsOfferedAtCamp.ToString());
                    // The int is written as decimal text and read back with int.Parse.
                    list.Add(obj2.NumberNeeded.ToString());
                    list.Add(obj2.Title);
                    list.Add(obj2.Description);
                    list.Add(obj2.LessonPlanBlockDay);
                    list.Add(obj2.LessonPlanHourDay);
                    list.Add(obj2.LastUpdateTime.ToString());
                    list.Add(obj2.LastUpdateUser);
                    list.Add(obj2.ServerUpdateTime.ToString());
                    return (list);

                // Attendance has 10 columns and carries two timestamps of its own: CreatedTime
                // comes before Applied, and LastUpdateTime comes after it.
                case DbTable.Attendance:
                    Attendance obj3 = (Attendance)objIn;
                    list.Add(obj3.Id);
                    list.Add(obj3.Name);
                    list.Add(obj3.ProgramAreaClass);
                    list.Add(obj3.Week);
                    list.Add(obj3.CreatedTime.ToString());
                    list.Add(obj3.CreatedUser);
                    list.Add(obj3.Applied.ToString());
                    list.Add(obj3.LastUpdateTime.ToString());
                    list.Add(obj3.LastUpdateUser);
                    list.Add(obj3.ServerUpdateTime.ToString());
                    return (list);

                // AttendanceRequirement has only four string columns and no timestamps, so
                // BuildObjFromList reports DateTime.MinValue for both times to CommonColumns.
                case DbTable.AttendanceRequirement:
                    AttendanceRequirement obj4 = (AttendanceRequirement)objIn;
                    list.Add(obj4.Id);
                    list.Add(obj4.Name);
                    list.Add(obj4.Attendance);
                    list.Add(obj4.Requirement);
                    return (list);

                // AttendanceScout has three string columns and follows the same no-timestamp rule
                // as AttendanceRequirement.
                case DbTable.AttendanceScout:
                    AttendanceScout obj5 = (AttendanceScout)objIn;
                    list.Add(obj5.Id);
                    list.Add(obj5.Attendance);
                    list.Add(obj5.Scout);
                    return (list);

                // Camp has 7 columns: three strings, then LastUpdateTime, LastUpdateUser,
                // ServerUpdateTime and Active.
                case DbTable.Camp:
                    Camp obj6 = (Camp)objIn;
                    list.Add(obj6.Id);
                    list.Add(obj6.Name);
                    list.Add(obj6.Director);
                    list.Add(obj6.LastUpdateTime.ToString());
                    list.Add(obj6.LastUpdateUser);
                    list.Add(obj6.ServerUpdateTime.ToString());
                    list.Add(obj6.Active.ToString());
                    return (list);

                // Week has 8 columns. StartDate and EndDate go out as culture-formatted text, just
                // like the update times.
                case DbTable.Week:
                    Week obj7 = (Week)objIn;
                    list.Add(obj7.Id);
                    list.Add(obj7.Name);
                    list.Add(obj7.StartDate.ToString());
                    list.Add(obj7.EndDate.ToString());
                    list.Add(obj7.LastUpdateTime.ToString());
                    list.Add(obj7.LastUpdateUser);
                    list.Add(obj7.ServerUpdateTime.ToString());
                    list.Add(obj7.Active.ToString());
                    return (list);

                // Permission has no Name column. Its 5 columns are Id, LevelRequired as an int,
                // and the three update columns.
                case DbTable.Permission:
                    Permission obj8 = (Permission)objIn;
                    list.Add(obj8.Id);
                    list.Add(obj8.LevelRequired.ToString());
                    list.Add(obj8.LastUpdateTime.ToString());
                    list.Add(obj8.LastUpdateUser);
                    list.Add(obj8.ServerUpdateTime.ToString());
                    return (list);

                // ProgramArea has 8 columns. LastSynchTime comes before LastUpdateTime, and the
                // reading side keeps that order.
                case DbTable.ProgramArea:
                    ProgramArea obj9 = (ProgramArea)objIn;
                    list.Add(obj9.Id);
                    list.Add(obj9.Name);
                    list.Add(obj9.Camp);
                    list.Add(obj9.LastSynchTime.ToString());
                    list.Add(obj9.LastUpdateTime.ToString());
                    list.Add(obj9.LastUpdateUser);
                    list.Add(obj9.ServerUpdateTime.ToString());
                    list.Add(obj9.Active.ToString());
                    return (list);

                // ProgramAreaAdvancement has 7 columns: Id, the two link strings, and then the
                // four update and active columns.
                case DbTable.ProgramAreaAdvancement:
                    ProgramAreaAdvancement obj10 = (ProgramAreaAdvancement)objIn;
                    list.Add(obj10.Id);
                    list.Add(obj10.ProgramArea);
                    list.Add(obj10.Advancement);
                    list.Add(obj10.LastUpdateTime.ToString());
                    list.Add(obj10.LastUpdateUser);
                    list.Add(obj10.ServerUpdateTime.ToString());
                    list.Add(obj10.Active.ToString());
                    return (list);

                // ProgramAreaClass has 23 columns: four strings, five day/start/end triples, then
                // LastUpdateTime, LastUpdateUser, ServerUpdateTime and Active. Every triple is
                // written whatever it holds, so the list is always 23 long.
                case DbTable.ProgramAreaClass:
                    ProgramAreaClass obj11 = (ProgramAreaClass)objIn;
                    list.Add(obj11.Id);
                    list.Add(obj11.Name);
                    list.Add(obj11.ProgramArea);
                    list.Add(obj11.Advancement);
                    list.Add(obj11.Time1Day);
                    list.Add(obj11.Time1Start.ToString());
                    list.Add(obj11.Time1End.ToString());
                    list.Add(obj11.Time2Day);
                    list.Add(obj11.Time2Start.ToString());
                    list.Add(obj11.Time2End.ToString());
                    list.Add(obj11.Time3Day);
                    list.Add(obj11.Time3Start.ToString());
                    list.Add(obj11.Time3End.ToString());
                    list.Add(obj11.Time4Day);
                    list.Add(obj11.Time4Start.ToString());
                    list.Add(obj11.Time4End.ToString());
                    list.Add(obj11.Time5Day);
                    list.Add(obj11.Time5Start.ToString());
                    list.Add(obj11.Time5End.ToString());
                    list.Add(obj11.LastUpdateTime.ToString());
                    list.Add(obj11.LastUpdateUser);
                    list.Add(obj11.ServerUpdateTime.ToString());
                    list.Add(obj11.Active.ToString());
                    return (list);

                // Reservation has 16 columns, and all except the two times are strings passed
                // through as they are. It has no Active column.
                case DbTable.Reservation:
                    Reservation obj12 = (Reservation)objIn;
                    list.Add(obj12.Id);
                    list.Add(obj12.Name);
                    list.Add(obj12.Council);
                    list.Add(obj12.Address1);
                    list.Add(obj12.Address2);
                    list.Add(obj12.City);
                    list.Add(obj12.State);
                    list.Add(obj12.PostalCode);
                    list.Add(obj12.Phone);
                    list.Add(obj12.Email);
                    list.Add(obj12.Director);
                    list.Add(obj12.ClassTimes);
                    list.Add(obj12.Options);
                    list.Add(obj12.LastUpdateTime.ToString());
                    list.Add(obj12.LastUpdateUser);
                    list.Add(obj12.ServerUpdateTime.ToString());
                    return (list);

                // Scout has 11 columns. ReplacedBy sits between RegisteredUnit and the update
                // columns.
                case DbTable.Scout:
                    Scout obj13 = (Scout)objIn;

                    list.Add(obj13.Id);
                    list.Add(obj13.Name);
                    list.Add(obj13.FirstName);
                    list.Add(obj13.LastName);
                    list.Add(obj13.Troop);
                    list.Add(obj13.RegisteredUnit);
                    list.Add(obj13.ReplacedBy);
                    list.Add(obj13.LastUpdateTime.ToString());
                    list.Add(obj13.LastUpdateUser);
                    list.Add(obj13.ServerUpdateTime.ToString());
                    list.Add(obj13.Active.ToString());
                    return (list);

                // ScoutAdvancement has 10 columns. IsPaid and IsComplete are the flags
                // RollupHelper checks: when the advancement has a fee and IsPaid is false,
                // IsComplete is forced to false.
                case DbTable.ScoutAdvancement:
                    ScoutAdvancement obj14 = (ScoutAdvancement)objIn;
                    list.Add(obj14.Id);
                    list.Add(obj14.Scout);
                    list.Add(obj14.Advancement);
                    list.Add(obj14.ProgramAreaClass);
                    list.Add(obj14.Week);
                    list.Add(obj14.IsPaid.ToString());
                    list.Add(obj14.IsComplete.ToString());
                    list.Add(obj14.LastUpdateTime.ToString());
                    list.Add(obj14.LastUpdateUser);
                    list.Add(obj14.ServerUpdateTime.ToString());
                    return (list);

                // ScoutAdvancementRequirement has only 5 columns, and it needs no separate link
                // columns. RollupHelper.BuildSars forms Id as the scout-advancement key, a colon
                // and the requirement name, and rollup code takes the first 32 characters of Id as
                // the ScoutAdvancement key.
                case DbTable.ScoutAdvancementRequirement:
                    ScoutAdvancementRequirement obj16 = (ScoutAdvancementRequirement)objIn;
                    {
                        list.Add(obj16.Id);
                        list.Add(obj16.IsComplete.ToString());
                        list.Add(obj16.LastUpdateTime.ToString());
                        list.Add(obj16.LastUpdateUser);
                        list.Add(obj16.ServerUpdateTime.ToString());
                        return (list);
                    }

                // Staff has 11 columns. PermissionLevel is written as int text and read back with
                // int.Parse.
                case DbTable.Staff:
                    Staff obj17 = (Staff)objIn;
                    list.Add(obj17.Id);
                    list.Add(obj17.Name);
                    list.Add(obj17.FirstName);
                    list.Add(obj17.LastName);
                    list.Add(obj17.ProgramArea);
                    list.Add(obj17.Password);
                    list.Add(obj17.PermissionLevel.ToString());
                    list.Add(obj17.LastUpdateTime.ToString());
                    list.Add(obj17.LastUpdateUser);
                    list.Add(obj17.ServerUpdateTime.ToString());
                    list.Add(obj17.Active.ToString());
                    return (list);

                // Troop has 12 columns: eight strings, then the three update columns and Active.
                case DbTable.Troop:
                    Troop obj18 = (Troop)objIn;
                    list.Add(obj18.Id);
                    list.Add(obj18.Name);
                    list.Add(obj18.FullName);
                    list.Add(obj18.Camp);
                    list.Add(obj18.Week);
                    list.Add(obj18.Campsite);
                    list.Add(obj18.AdvancementLead);
                    list.Add(obj18.EmailAddresses);
                    list.Add(obj18.LastUpdateTime.ToString());
                    list.Add(obj18.LastUpdateUser);
                    list.Add(obj18.ServerUpdateTime.ToString());
                    list.Add(obj18.Active.ToString());
                    return (list);
            }
            // This is reached only when dbTable matches no case, so callers get null instead of a
            // list.
            return (null);
        }

        /// <summary>
        /// Rebuilds a model from a list in the column order used by BuildListFromObj. A list
        /// shorter than the table's column count throws ArgumentOutOfRangeException, and extra
        /// entries are ignored. Text the Parse calls reject throws FormatException, and null text
        /// given to a Parse throws ArgumentNullException. Nothing is caught here. The result is
        /// typed Object, so the caller casts it based on dbTable.
        /// </summary>
        public static Object BuildObjFromList(DbTable dbTable, List<String> item, CommonColumns comCols = null)
        {
            // One cursor moves through the whole row, and each read advances it by one. Inserting
            // a column anywhere shifts every later read, so both methods must change together.
            int j = 0;
            // Each case sits in its own block so that its local variables do not clash. Every case
            // returns.
            switch (dbTable)
            {
                case DbTable.Advancement:
                    {
                        Advancement obj1 = new Advancement();

                        // With an 8-entry Advancement list, j goes from 0 through 7 and ends at 8.
                        // A 7-entry list parses seven fields and then throws on the Active read.
                        obj1.Id = item[j++];
                        obj1.Name = item[j++];
                        obj1.Revision = item[j++];
                        // Boolean.Parse accepts "True" or "False" in any case, ignoring
                        // surrounding whitespace. Any other text throws FormatException.
                        obj1.HasFee = Boolean.Parse(item[j++]);
                        obj1.LastUpdateTime = DateTime.Parse(item[j++]);
                        obj1.LastUpdateUser = item[j++];
                        obj1.ServerUpdateTime = DateTime.Parse(item[j++]);
                        obj1.Active = Boolean.Parse(item[j++]);
                        // SaveCommon runs only after every field has parsed. If a read throws,
                        // comCols keeps whatever it held before.
                        SaveCommon(comCols, obj1.Id, obj1.LastUpdateTime, obj1.ServerUpdateTime);
                        return obj1;
                    }

                case DbTable.AdvancementRequirement:
                    {
                        AdvancementRequirement obj2 = new AdvancementRequirement();

                        obj2.Id = item[j++];
                        obj2.Name = item[j++];
                        obj2.Advancement = item[j++];
                        obj2.IsOfferedAtCamp = Boolean.Parse(item[j++]);
                        // int.Parse throws on empty or non-numeric text, so NumberNeeded must
                        // always hold a number.
                        obj2.NumberNeeded = int.Parse(item[j++]);
                        obj2.Title = item[j++];
                        obj2.Description = item[j++];
                        obj2.LessonPlanBlockDay = item[j++];
                        obj2.LessonPlanHourDay = item[j++];
                        obj2.LastUpdateTime = DateTime.Parse(item[j++]);
                        obj2.LastUpdateUser = item[j++];
                        obj2.ServerUpdateTime = DateTime.Parse(item[j++]);
                        SaveCommon(comCols, obj2.Id, obj2.LastUpdateTime, obj2.ServerUpdateTime);
                        return obj2;
                     }

                case DbTable.Attendance:
                    {
                        Models.Attendance obj3 = new Models.Attendance();

                        obj3.Id = item[j++];
                        obj3.Name = item[j++];
                        obj3.ProgramAreaClass = item[j++];
                        obj3.Week = item[j++];
                        obj3.CreatedTime = DateTime.Parse(item[j++]);
                        obj3.CreatedUser = item[j++];
                        obj3.Applied = Boolean.Parse(item[j++]);
                        obj3.LastUpdateTime = DateTime.Parse(item[j++]);
                        obj3.LastUpdateUser = item[j++];
                        obj3.ServerUpdateTime = DateTime.Parse(item[j++]);
                        // Only LastUpdateTime goes to CommonColumns. CreatedTime is not reported
                        // there.
                        SaveCommon(comCols, obj3.Id, obj3.LastUpdateTime, obj3.ServerUpdateTime);
                        return obj3;
                    }

                case DbTable.AttendanceRequirement:
                    {
                        AttendanceRequirement obj4 = new AttendanceRequirement();

                        obj4.Id = item[j++];
                        obj4.Name = item[j++];
                        obj4.Attendance = item[j++];
                        obj4.Requirement = item[j++];
                        // There are no timestamp columns here, so MinValue is passed. This resets
                        // the times in comCols instead of leaving them from an earlier row.
                        SaveCommon(comCols, obj4.Id, DateTime.MinValue, DateTime.MinValue);
                        return obj4;
                    }

                case DbTable.AttendanceScout:
                    {
                        AttendanceScout obj5 = new AttendanceScout();

                        obj5.Id = item[j++];
                        obj5.Attendance = item[j++];
                        obj5.Scout = item[j++];
                        // Same as AttendanceRequirement: only Id is meaningful in comCols, and
                        // both times become MinValue.
                        SaveCommon(comCols, obj5.Id, DateTime.MinValue, DateTime.MinValue);
                        return obj5;
                    }

                case DbTable.Camp:
                    {
                        Camp obj6 = new Camp();

                        obj6.Id = item[j++];
                        obj6.Name = item[j++];
                        obj6.Director = item[j++];
                        obj6.LastUpdateTime = DateTime.Parse(item[j++]);
                        obj6.LastUpdateUser = item[j++];
                        obj6.ServerUpdateTime = DateTime.Parse(item[j++]);
                        obj6.Active = Boolean.Parse(item[j++]);
                        SaveCommon(comCols, obj6.Id, obj6.LastUpdateTime, obj6.ServerUpdateTime);
                        return obj6;
                    }

                case DbTable.Week:
                    {
                        Week obj7 = new Week();

                        obj7.Id = item[j++];
                        obj7.Name = item[j++];
                        // StartDate and EndDate are parsed with the same culture rules as the
                        // update times.
                        obj7.StartDate = DateTime.Parse(item[j++]);
                        obj7.EndDate = DateTime.Parse(item[j++]);
                        obj7.LastUpdateTime = DateTime.Parse(item[j++]);
                        obj7.LastUpdateUser = item[j++];
                        obj7.ServerUpdateTime = DateTime.Parse(item[j++]);
                        obj7.Active = Boolean.Parse(item[j++]);
                        SaveCommon(comCols, obj7.Id, obj7.LastUpdateTime, obj7.ServerUpdateTime);
                        return obj7;
                    }

                case DbTable.Permission:
                    {
                        Permission obj8 = new Permission();

                        obj8.Id = item[j++];
                        // LevelRequired must be int text. A blank or non-numeric value throws
                        // FormatException.
                        obj8.LevelRequired = int.Parse(item[j++]);
                        obj8.LastUpdateTime = DateTime.Parse(item[j++]);
                        obj8.LastUpdateUser = item[j++];
                        obj8.ServerUpdateTime = DateTime.Parse(item[j++]);
                        SaveCommon(comCols, obj8.Id, obj8.LastUpdateTime, obj8.ServerUpdateTime);
                        return obj8;
                    }

                case DbTable.ProgramArea:
                    {
                        ProgramArea obj9 = new ProgramArea();

                        obj9.Id = item[j++];
                        obj9.Name = item[j++];
                        obj9.Camp = item[j++];
                        // LastSynchTime is read before LastUpdateTime, matching the order the
                        // writer uses.
                        obj9.LastSynchTime = DateTime.Parse(item[j++]);
                        obj9.LastUpdateTime = DateTime.Parse(item[j++]);
                        obj9.LastUpdateUser = item[j++];
                        obj9.ServerUpdateTime = DateTime.Parse(item[j++]);
                        obj9.Active = Boolean.Parse(item[j++]);
                        SaveCommon(comCols, obj9.Id, obj9.LastUpdateTime, obj9.ServerUpdateTime);
                        return obj9;
                    }

                case DbTable.ProgramAreaAdvancement:
                    {
                        ProgramAreaAdvancement obj10 = new ProgramAreaAdvancement();

                        obj10.Id = item[j++];
                        obj10.ProgramArea = item[j++];
                        obj10.Advancement = item[j++];
                        obj10.LastUpdateTime = DateTime.Parse(item[j++]);
                        obj10.LastUpdateUser = item[j++];
                        obj10.ServerUpdateTime = DateTime.Parse(item[j++]);
                        obj10.Active = Boolean.Parse(item[j++]);
                        SaveCommon(comCols, obj10.Id, obj10.LastUpdateTime, obj10.ServerUpdateTime);
                        return obj10;
                    }

                case DbTable.ProgramAreaClass:
                    {
                        ProgramAreaClass obj11 = new ProgramAreaClass();

                        // There are 23 reads, so j ends at 23, and each TimeNStart and TimeNEnd
                        // must hold parseable date text.
                        obj11.Id = item[j++];
                        obj11.Name = item[j++];
                        obj11.ProgramArea = item[j++];
                        obj11.Advancement = item[j++];
                        obj11.Time1Day = item[j++];
                        obj11.Time1Start = DateTime.Parse(item[j++]);
                        obj11.Time1End = DateTime.Parse(item[j++]);
                        obj11.Time2Day = item[j++];
                        obj11.Time2Start = DateTime.Parse(item[j++]);
                        obj11.Time2End = DateTime.Parse(item[j++]);
                        obj11.Time3Day = item[j++];
                        obj11.Time3Start = DateTime.Parse(item[j++]);
                        obj11.Time3End = DateTime.Parse(item[j++]);
                        obj11.Time4Day = item[j++];
                        obj11.Time4Start = DateTime.Parse(item[j++]);
                        obj11.Time4End = DateTime.Parse(item[j++]);
                        obj11.Time5Day = item[j++];
                        obj11.Time5Start = DateTime.Parse(item[j++]);
                        obj11.Time5End = DateTime.Parse(item[j++]);
                        obj11.LastUpdateTime = DateTime.Parse(item[j++]);
                        obj11.LastUpdateUser = item[j++];
                        obj11.ServerUpdateTime = DateTime.Parse(item[j++]);
                        obj11.Active = Boolean.Parse(item[j++]);
                        SaveCommon(comCols, obj11.Id, obj11.LastUpdateTime, obj11.ServerUpdateTime);
                        return obj11;
                    }

                case DbTable.Reservation:
                    {
                        Reservation obj12 = new Reservation();

                        // Thirteen strings are copied as they are, then the two times and the user
                        // are read. Reservation has no Active column, so j ends at 16.
                        obj12.Id = item[j++];
                        obj12.Name = item[j++];
                        obj12.Council = item[j++];
                        obj12.Address1 = item[j++];
                        obj12.Address2 = item[j++];
                        obj12.City = item[j++];
                        obj12.State = item[j++];
                        obj12.PostalCode = item[j++];
                        obj12.Phone = item[j++];
                        obj12.Email = item[j++];
                        obj12.Director = item[j++];
                        obj12.ClassTimes = item[j++];
                        obj12.Options = item[j++];
                        obj12.LastUpdateTime = DateTime.Parse(item[j++]);
                        obj12.LastUpdateUser = item[j++];
                        obj12.ServerUpdateTime = DateTime.Parse(item[j++]);
                        SaveCommon(comCols, obj12.Id, obj12.LastUpdateTime, obj12.ServerUpdateTime);
                        return obj12;
                    }

                case DbTable.Scout:
                    {
                        Scout obj13 = new Scout();

                        obj13.Id = item[j++];
                        obj13.Name = item[j++];
                        obj13.FirstName = item[j++];
                        obj13.LastName = item[j++];
                        obj13.Troop = item[j++];
                        obj13.RegisteredUnit = item[j++];
                        obj13.ReplacedBy = item[j++];
                        obj13.LastUpdateTime = DateTime.Parse(item[j++]);
                        obj13.LastUpdateUser = item[j++];
                        obj13.ServerUpdateTime = DateTime.Parse(item[j++]);
                        obj13.Active = Boolean.Parse(item[j++]);
                        SaveCommon(comCols, obj13.Id, obj13.LastUpdateTime, obj13.ServerUpdateTime);
                        return obj13;
                    }

                case DbTable.ScoutAdvancement:
                    {
                        ScoutAdvancement obj14 = new ScoutAdvancement();

                        // The ten reads mirror the writer. IsPaid is read before IsComplete, and
                        // swapping them would turn the paid flag into the completion flag.
                        obj14.Id = item[j++];
                        obj14.Scout = item[j++];
                        obj14.Advancement = item[j++];
                        obj14.ProgramAreaClass = item[j++];
                        obj14.Week = item[j++];
                        obj14.IsPaid = Boolean.Parse(item[j++]);
                        obj14.IsComplete = Boolean.Parse(item[j++]);
                        obj14.LastUpdateTime = DateTime.Parse(item[j++]);
                        obj14.LastUpdateUser = item[j++];
                        obj14.ServerUpdateTime = DateTime.Parse(item[j++]);
                        SaveCommon(comCols, obj14.Id, obj14.LastUpdateTime, obj14.ServerUpdateTime);
                        return obj14;
                    }

                case DbTable.ScoutAdvancementRequirement:
                    {
                        ScoutAdvancementRequirement obj16 = new ScoutAdvancementRequirement();

                        // Id carries the composed key that RollupHelper splits with Substring.
                        // Only the completion state and the update columns follow it.
                        obj16.Id = item[j++];
                        obj16.IsComplete = Boolean.Parse(item[j++]);
                        obj16.LastUpdateTime = DateTime.Parse(item[j++]);
                        obj16.LastUpdateUser = item[j++];
                        obj16.ServerUpdateTime = DateTime.Parse(item[j++]);
                        SaveCommon(comCols, obj16.Id, obj16.LastUpdateTime, obj16.ServerUpdateTime);
                        return obj16;
                    }

                case DbTable.Staff:
                    {
                        Staff obj17 = new Staff();

                        obj17.Id = item[j++];
                        obj17.Name = item[j++];
                        obj17.FirstName = item[j++];
                        obj17.LastName = item[j++];
                        obj17.ProgramArea = item[j++];
                        obj17.Password = item[j++];
                        // PermissionLevel is read with int.Parse, so a blank value throws.
                        obj17.PermissionLevel = int.Parse(item[j++]);
                        obj17.LastUpdateTime = DateTime.Parse(item[j++]);
                        obj17.LastUpdateUser = item[j++];
                        obj17.ServerUpdateTime = DateTime.Parse(item[j++]);
                        obj17.Active = Boolean.Parse(item[j++]);
                        SaveCommon(comCols, obj17.Id, obj17.LastUpdateTime, obj17.ServerUpdateTime);
                        return obj17;
                    }

                case DbTable.Troop:
                    {
                        Troop obj18 = new Troop();

                        // Troop's eight string columns come first. Active, at index 11, is read
                        // last.
                        obj18.Id = item[j++];
                        obj18.Name = item[j++];
                        obj18.FullName = item[j++];
                        obj18.Camp = item[j++];
                        obj18.Week = item[j++];
                        obj18.Campsite = item[j++];
                        obj18.AdvancementLead = item[j++];
                        obj18.EmailAddresses = item[j++];
                        obj18.LastUpdateTime = DateTime.Parse(item[j++]);
                        obj18.LastUpdateUser = item[j++];
                        obj18.ServerUpdateTime = DateTime.Parse(item[j++]);
                        obj18.Active = Boolean.Parse(item[j++]);
                        SaveCommon(comCols, obj18.Id, obj18.LastUpdateTime, obj18.ServerUpdateTime);
                        return obj18;
                    }
            }
            // When no case matches, SaveCommon does not run and comCols is left untouched.
            return null;
        }

        /// <summary>
        /// SaveCommon copies the three columns every model here shares into a caller-supplied
        /// holder. It overwrites all three on each call, so a holder reused across rows reflects
        /// only the latest row.
        /// </summary>
        static void SaveCommon(CommonColumns comCols, string Id, DateTime lastUpdateTime, DateTime serverUpdateTime)
        {
            // comCols defaults to null in BuildObjFromList, and this check lets callers that don't
            // need the shared columns omit it.
            if (comCols == null)
                return;

            comCols.Id = Id;
            comCols.LastUpdateTime = lastUpdateTime;
            comCols.ServerUpdateTime = serverUpdateTime;
        }
    }
}
