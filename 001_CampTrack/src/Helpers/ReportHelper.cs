/*
 * Builds three camp reports from the app database, blocking on each asynchronous query through
 * .Result: class attendance with the requirements each class covers, a Trailblazer grid with one
 * column per skill, and completed and needed requirements per scout advancement. The first two
 * merge AttendanceRequirement rows that share an Attendance value into one row, so they rely on
 * those rows arriving grouped by Attendance. Runs of consecutive requirement names such as
 * "3.a,3.b,3.c" are collapsed to "3.a-3.c". The first two return exception text on failure and an
 * empty string on success; the advancement report catches nothing.
 */
using System;
using System.Collections.Generic;
using CampTrack.Models;
using Xamarin.Forms;
using System.Linq;

namespace CampTrack.Helpers
{
    /// <summary>
    /// Holds only static methods; the private nested classes carry intermediate data between the
    /// passes of a single report call.
    /// </summary>
    class ReportHelper
    {
        /// <summary>
        /// Reps maps a heading requirement name to the comma-joined names in its group that are
        /// offered at camp with NumberNeeded 0. The group is the heading and the following
        /// requirements whose names start with it. The attendance report later replaces each such
        /// list with its heading.
        /// </summary>
        private class AttReportInfo
        {
            public Dictionary<string,string> Reps { get; set; }
        }

        /// <summary>
        /// Holds, per advancement, its fee flag and PreReqs, the names of its requirements not
        /// offered at camp; HasPreReqs is true when that list is non-empty.
        /// </summary>
        private class AdvReportInfo
        {
            public bool HasFee { get; set; }
            public bool HasPreReqs { get; set; }
            public List<string> PreReqs { get; set; }
        }

        /// <summary>
        /// Stands for an outstanding requirement in the advancement report. SarIdx is its position
        /// in the scout's requirement list, where the scan for its children starts. IsDeleted marks
        /// entries for the next filter to drop.
        /// </summary>
        private class NotComplete
        {
            public string Description;
            public int SarIdx;
            public int NumberNeeded;
            public string Name;
            public string Title;
            public Boolean IsDeleted;
        }

        /// <summary>
        /// Returns an empty string and fills outList with one row per attending scout whose class
        /// has merged requirements, or returns the exception text if any step throws. outList is
        /// created before the try, so callers always get a list, possibly partly filled.
        /// </summary>
        public static string GenerateAttendanceReport(string troopKey, out List<ReportAttendance> outList)
        { 
            outList = new List<ReportAttendance>();
            try { 
                Dictionary<string, AttReportInfo> reqDict = new Dictionary<string, AttReportInfo>();
                // Builds the heading-to-children replacement table for every active advancement.
                List<Advancement> aList = App.Database.GetAdvancementList(FetchType.Active, default(DateTime)).Result;
                foreach (Advancement adv in aList)
                {
                    AttReportInfo repInfo = new AttReportInfo();
                    List<AdvancementRequirementJoin> reqList = App.Database.GetAdvancementRequirements(adv.Id).Result;
                    // reqList[0] throws on an advancement with no requirements, which ends the
                    // report through the catch. A group runs from a heading to the next name that
                    // does not start with it; with "4","4a","4b","5" all offered at camp and
                    // NumberNeeded 0, the group for "4" collects "4,4a,4b".
                    string keyReq = reqList[0].Name;
                    string reqCmpList = string.Empty;
                    repInfo.Reps = new Dictionary<string, string>();
                    foreach (AdvancementRequirementJoin req in reqList)
                    {
                        if (!req.Name.StartsWith(keyReq))
                        { 
                            // A group is stored only if it gathered something other than the
                            // heading alone, since replacing "5" with "5" would change nothing. A
                            // heading that forms two groups in one advancement makes Add throw.
                            if (keyReq != reqCmpList && reqCmpList != string.Empty)
                            {
                                repInfo.Reps.Add(keyReq, reqCmpList);
                            }
                            keyReq = req.Name;
                            reqCmpList = string.Empty;
                        }
                        if (req.NumberNeeded == 0 && req.IsOfferedAtCamp)
                        {
                            if (reqCmpList != string.Empty)
                            {
                                reqCmpList += ",";
                            }
                            reqCmpList += req.Name;
                        }
                    }
                    // Stores the last group, which no following name closes.
                    if (keyReq != reqCmpList && reqCmpList != string.Empty)
                    {
                        repInfo.Reps.Add(keyReq, reqCmpList);
                    }
                    reqDict.Add(adv.Id, repInfo);
                }

                // Maps each attendance Id to the replacement table of the advancement whose Id is
                // in its ProgramAreaClass. An attendance whose ProgramAreaClass is not an active
                // advancement Id throws KeyNotFoundException, which ends the report.
                Dictionary<string, AttReportInfo> aaList = new Dictionary<string, AttReportInfo>();
                List<Attendance> atList = App.Database.GetAttendanceAdvancements().Result;
                foreach (Attendance att in atList)
                { 
                    AttReportInfo arInfo = reqDict[att.ProgramAreaClass];
                    aaList.Add(att.Id, arInfo);
                }

                Dictionary<string, AttendanceRequirement> newAr = new Dictionary<string, AttendanceRequirement>();
                List<AttendanceRequirement> reqs = App.Database.GetAllAttendanceRequirements().Result;
                // aReq accumulates the rows for the current Attendance value. It starts with an
                // empty Attendance that acts as a sentinel and is never stored. Rows merge only
                // while Attendance stays the same, so an Attendance whose rows are not adjacent is
                // added twice, and Add throws.
                AttendanceRequirement aReq = new AttendanceRequirement();
                AttendanceRequirement aReq2 = null;
                aReq.Attendance = string.Empty;
                foreach (AttendanceRequirement ar in reqs)
                {
                    string name;
                    // Only the text after the first colon is kept; with no colon, IndexOf gives -1
                    // and Substring(0) keeps the whole requirement. For rows "Swimming:4" and
                    // "Swimming:4a" on one attendance, the merged Requirement becomes "4,4a".
                    int index = ar.Requirement.IndexOf(":");
                    if (ar.Attendance == aReq.Attendance)
                    {
                        aReq.Requirement = aReq.Requirement + "," + ar.Requirement.Substring(index + 1);
                        // Commas inside a name become semicolons, so the merged Name keeps one
                        // comma-separated entry per requirement. A row without a name contributes
                        // its requirement text instead.
                        if (ar.Name == null)
                            aReq.Name = aReq.Name + "," + ar.Requirement.Substring(index + 1);
                        else
                        { 
                            name = ar.Name.Replace(",", ";");
                            aReq.Name = aReq.Name + "," + name;
                        }
                    }
                    else
                    {
                        // A new Attendance value closes the previous group; the empty sentinel is
                        // skipped.
                        if (aReq.Attendance != string.Empty)
                        { 
                            newAr.Add(aReq.Attendance, aReq);
                        }
                        aReq2 = new AttendanceRequirement();
                        aReq2.Id = ar.Id;
                        aReq2.Attendance = ar.Attendance;
                        aReq2.Requirement = ar.Requirement.Substring(index + 1);
                        aReq2.Name = ar.Name;
                        aReq = aReq2;
                    }
                }
                // Stores the final group, which no later row closes.
                if (aReq.Attendance != string.Empty)
                {
                    newAr.Add(aReq.Attendance, aReq);
                }
                // Replaces each heading's child list with the heading itself, so "4,4a,4b,6"
                // becomes "4,6". Every merged attendance must have an entry in aaList, or the
                // indexer throws.
                foreach (KeyValuePair<string, AttendanceRequirement> newArList in newAr)
                {
                    AttReportInfo arInfo = aaList[newArList.Key];
                    foreach (KeyValuePair<string, string> kvp in arInfo.Reps)
                    {
                        AttendanceRequirement att = newArList.Value;
                        att.Requirement = att.Requirement.Replace(kvp.Value, kvp.Key);
                    }
                }


                // Consolidate spans.
                foreach (KeyValuePair<string, AttendanceRequirement> newArList in newAr)
                {
                    AttendanceRequirement att = newArList.Value;
                    // Each name is compared with those after it to find a run of consecutive
                    // siblings.
                    List<string> rList = att.Requirement.Split(',').ToList();

                    for (int idx = 0; idx < rList.Count - 1; idx++)
                    {
                        // A run shares the text before the last dot. With no dot, indexDot is -1
                        // and the whole name serves as the suffix.
                        int indexDot = rList[idx].LastIndexOf(".");

                        int iNext = idx + 1;
                        // The run grows while each next name has its last dot at the same
                        // position, the same heading, and a suffix exactly the distance further
                        // on. Numeric suffixes are compared by value and single characters by code
                        // point. "5.a,5.b,5.d" stops after "5.b"; "07,08,09" runs through "09".
                        for (iNext = idx + 1; iNext < rList.Count; iNext++)
                        {
                            if (rList[iNext].LastIndexOf(".") != indexDot)
                            {
                                break;
                            }
                            if (indexDot != -1 && rList[idx].Substring(0, indexDot) != rList[iNext].Substring(0, indexDot))   // Headings don't match
                            {
                                break;
                            }
                            string s1 = rList[idx].Substring(indexDot + 1);
                            string s2 = rList[iNext].Substring(indexDot + 1);
                            if (s1.All(char.IsNumber) && s2.All(char.IsNumber))
                            {
                                if (int.Parse(s2) != int.Parse(s1) + (iNext - idx))
                                {
                                    break;
                                }
                            }
                            else
                            {
                                if (s1.Length != 1 || s2.Length != 1)
                                {
                                    break;
                                }
                                if (s2[0] != (char)((int)(s1[0]) + (iNext - idx)))
                                {
                                    break;
                                }
                            }
                        }
                        // The loop leaves iNext one past the last member of the run, or at the
                        // list end, so this steps back to the last member; iNext equal to idx
                        // means there is no run.
                        iNext--;

                        if (iNext != idx)
                        {
                            // The first entry becomes "first-last" and the others are removed from
                            // the end of the run backwards, so the indices still to remove don't
                            // shift; "5.a,5.b,5.c" becomes "5.a-5.c".
                            rList[idx] = rList[idx] + "-" + rList[iNext];
                            while (iNext != idx)
                            {
                                rList.RemoveAt(iNext--);
                            }
                        }
                    }
                    string newReq = string.Join(",", rList.ToArray());
                    // Drops one zero right after each comma or dash and at the start, so
                    // "07-09,11" becomes "7-9,11"; a zero inside a name such as "10" is kept.
                    newReq = newReq.Replace(",0", ",");
                    newReq = newReq.Replace("-0", "-");
                    if (newReq.StartsWith("0"))
                    {
                        newReq = newReq.Substring(1);
                    }

                    att.Requirement = newReq;
                }

                // Reports only scout attendance rows whose Attendance has merged requirements,
                // each carrying the collapsed requirement text; other rows are dropped.
                List<ReportAttendance> aList2 = App.Database.GetAllAttendanceScouts(troopKey).Result;
                AttendanceRequirement arout = null;
                foreach (ReportAttendance r in aList2)
                {
                    if (newAr.TryGetValue(r.Attendance, out arout) == true)
                    {
                        r.Requirement = arout.Requirement;
                        outList.Add(r);
                    }
                }

            }
            catch (Exception e)
            {
                return e.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds one ReportTrailblazer per scout, filling each skill column with the class that
        /// covers it, a completion weekday, or nothing. Scouts with only ad hoc Trailblazer records
        /// are appended after the attendance-based rows. Returns an empty string, or the exception
        /// text when anything throws, with outList holding the rows added so far.
        /// </summary>
        public static string GenerateTrailblazerReport(string troopKey, out List<ReportTrailblazer> outList)
        {
            outList = new List<ReportTrailblazer>();

            try
            {

                Dictionary<string, AttendanceRequirement> newAr = new Dictionary<string, AttendanceRequirement>();
                List<AttendanceRequirement> reqs = App.Database.GetAllAttendanceRequirements().Result;
                AttendanceRequirement aReq = new AttendanceRequirement();
                aReq.Attendance = string.Empty;
                foreach (AttendanceRequirement ar in reqs)
                {
                    // Only requirements whose text starts with "Trailblazer" take part. They merge
                    // per Attendance as in the attendance report, but names are joined as they
                    // are.
                    if (ar.Requirement.StartsWith("Trailblazer") == true)
                    {
                        int index = ar.Requirement.IndexOf(":");
                        if (ar.Attendance == aReq.Attendance)
                        {
                            aReq.Requirement = aReq.Requirement + "," + ar.Requirement.Substring(index + 1);
                            aReq.Name = aReq.Name + "," + ar.Name;
                        }
                        else
                        {
                            if (aReq.Attendance != string.Empty)
                            {                                    
                                newAr.Add(aReq.Attendance, aReq);
                            }
                            AttendanceRequirement aReq2 = new AttendanceRequirement();
                            aReq2.Id = ar.Id;
                            aReq2.Attendance = ar.Attendance;
                            aReq2.Requirement = ar.Requirement.Substring(index + 1);
                            aReq2.Name = ar.Name;
                            aReq = aReq2;
                        }
                    }
                }
                if (aReq.Attendance != string.Empty)
                {
                    newAr.Add(aReq.Attendance, aReq);
                }

                List<ReportAttendance> aList = App.Database.GetAllAttendanceScouts(troopKey).Result;
                AttendanceRequirement arout = null;

                // rt is the row being filled. It is stored when ScoutId changes, so a scout whose
                // attendance rows are not adjacent gets several rows.
                ReportTrailblazer rt = new ReportTrailblazer();
                List<AdvancementRequirement> tbar = App.Database.GetTrailblazerReqs().Result;
                Dictionary<string, string> tbarXref = new Dictionary<string, string>();

                // Cross-reference identifies pseudo-key to the ScoutAdvancementRequirement.Id
                foreach (AdvancementRequirement a in tbar)
                {
                    // Maps each Trailblazer requirement Id to its Title; FillAdHocTB switches on
                    // these titles. A repeated Id makes Add throw.
                    tbarXref.Add(a.Id, a.Title);
                }

                foreach (ReportAttendance r in aList)
                {
                    if (newAr.TryGetValue(r.Attendance, out arout) == true)
                    {
                        // A different scout closes the current row: its columns are settled from
                        // completion records before it is stored.
                        if (rt.ScoutId != null && rt.ScoutId != r.ScoutId)
                        {
                            // Fill in blanks.
                            FillAdHocTB(rt, tbarXref);
                            outList.Add(rt);

                            rt = new ReportTrailblazer();
                        }

                        rt.TroopName = r.TroopName;
                        rt.ScoutName = r.ScoutName;
                        rt.ScoutLast = r.ScoutLast;
                        rt.ScoutId = r.ScoutId;

                        string repName = r.AttendanceName;
                        // Appends the last word of Class to the attendance name, so Class "Trail
                        // Skills B" makes the cell read AttendanceName followed by "/B". A Class
                        // without an inner space adds nothing.
                        int lastSpace = r.Class.TrimEnd().LastIndexOf(" ");
                        if (lastSpace != -1)
                        {
                            repName += "/" + r.Class.Substring(lastSpace + 1);
                        }

                        // Each skill named by this attendance's merged Names gets the cell text. A
                        // later row for the same scout and skill overwrites it, and unknown names
                        // are ignored.
                        foreach (string s in arout.Name.Split(','))
                        {
                            switch(s)
                            {
                                case "Aquatics": rt.Aquatics = repName; break;
                                case "Basic Knots": rt.BasicKnots = repName; break;
                                case "Firem'n Chit": rt.Firem_nChit = repName; break;
                                case "First Aid": rt.FirstAid = repName; break;
                                case "Nature Hike": rt.NatureHike = repName; break;
                                case "Service": rt.Service = repName; break;
                                case "Totin' Chip": rt.Totin_Chip = repName; break;
                                case "Lashings": rt.Lashings = repName; break;
                                default: break;
                            }
                        }
                    }
                }
                // Stores the last scout's row; ScoutId stays null only when no attendance row
                // matched.
                if (rt.ScoutId != null)
                {
                    FillAdHocTB(rt, tbarXref);
                    outList.Add(rt);
                }

                // Scouts with an ad hoc Trailblazer advancement but no row yet get one filled only
                // from completion records. When troopKey is null every troop is included;
                // otherwise scouts now in another troop are skipped.
                List<ScoutAdvancement> saList = App.Database.GetAdHocTrailblazer().Result;
                foreach (ScoutAdvancement sa in saList)
                {
                    if (outList.Any(lrt => lrt.ScoutId == sa.Scout) == false)
                    {
                        rt = new ReportTrailblazer();
                        rt.ScoutId = sa.Scout;
                        FillAdHocTB(rt, tbarXref);
                        Scout scout = App.Database.FetchScoutAsync(sa.Scout).Result;
                        if (troopKey != null && scout.Troop != troopKey)  // Scout is no longer in our troop.
                        {
                            continue;
                        }
                        // TroopName first gets the troop key and is then replaced by the fetched
                        // troop's Name.
                        rt.TroopName = scout.Troop;
                        rt.ScoutName = scout.Name;
                        rt.ScoutLast = scout.LastName;
                        Troop targT = App.Database.FetchTroopAsync(scout.Troop).Result;
                        rt.TroopName = targT.Name;

                        outList.Add(rt);
                    }
                }

            }
            catch (Exception e)
            {
                return e.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Sets skill columns from the scout's Trailblazer requirement records in returned order.
        /// An incomplete record clears the column, even over a class name from attendance. A
        /// complete record writes a weekday only while the column is empty, so an existing class
        /// name is kept. When one skill has both an incomplete and a complete record, whichever
        /// comes later decides.
        /// </summary>
        static private void FillAdHocTB(ReportTrailblazer rt, Dictionary<string, string> tbarXref)
        {
            // Need to include scouts who have no completed ScoutAdvancementRequirements, but have a SA (an adhoc one).
            List<ScoutAdvancementRequirement> tarSDAR = App.Database.GetScoutTrailblazer(rt.ScoutId).Result;

            foreach (ScoutAdvancementRequirement sar in tarSDAR)
            {
                // The key joins LastUpdateUser with Id from character 32 on and must match a
                // Trailblazer requirement Id; otherwise the indexer throws KeyNotFoundException,
                // which ends the calling report. An Id shorter than 32 characters makes Substring
                // throw.
                string key = sar.LastUpdateUser + sar.Id.Substring(32);
                // A LastUpdateTime on a Wednesday gives "Wed".
                string dow = sar.LastUpdateTime.DayOfWeek.ToString().Substring(0, 3);
                switch (tbarXref[key])
                {
                    case "Aquatics":
                        if (sar.IsComplete == false)
                        {
                            rt.Aquatics = string.Empty;
                        }
                        else if (sar.IsComplete == true && string.IsNullOrEmpty(rt.Aquatics) == true)
                            rt.Aquatics = dow;
                        break;
                    case "Basic Knots":
                        if (sar.IsComplete == false)
                        {
                            rt.BasicKnots = string.Empty;
                        }
                        else if (sar.IsComplete == true && string.IsNullOrEmpty(rt.BasicKnots) == true)
                            rt.BasicKnots = dow;
                        break;
                    case "Firem'n Chit":
                        if (sar.IsComplete == false)
                        {
                            rt.Firem_nChit = string.Empty;
                        }
                        else if (sar.IsComplete == true && string.IsNullOrEmpty(rt.Firem_nChit) == true)
                            rt.Firem_nChit = dow;
                        break;
                    case "First Aid":
                        if (sar.IsComplete == false)
                        {
                            rt.FirstAid = string.Empty;
                        }
                        else if (sar.IsComplete == true && string.IsNullOrEmpty(rt.FirstAid) == true)
                            rt.FirstAid = dow;
                        break;
                    case "Service":
                        if (sar.IsComplete == false)
                        {
                            rt.Service = string.Empty;
                        }
                        else if (sar.IsComplete == true && string.IsNullOrEmpty(rt.Service) == true)
                            rt.Service = dow;
                        break;
                    case "Totin' Chip":
                        if (sar.IsComplete == false)
                        {
                            rt.Totin_Chip = string.Empty;
                        }
                        else if (sar.IsComplete == true && string.IsNullOrEmpty(rt.Totin_Chip) == true)
                            rt.Totin_Chip = dow;
                        break;
                    case "Lashings":
                        if (sar.IsComplete == false)
                        {
                            rt.Lashings = string.Empty;
                        }
                        else if (sar.IsComplete == true && string.IsNullOrEmpty(rt.Lashings) == true)
                            rt.Lashings = dow;
                        break;
                    case "Nature Hike":
                        if (sar.IsComplete == false)
                        {
                            rt.NatureHike = string.Empty;
                        }
                        else if (sar.IsComplete == true && string.IsNullOrEmpty(rt.NatureHike) == true)
                            rt.NatureHike = dow;
                        break;
                    default: break;
                }
            }
        }


        /// <summary>
        /// Builds one ReportAdvancement per scout advancement returned for troop, showing troopName
        /// as the troop. Completed and Needs are comma-separated lists with runs collapsed, plus
        /// "Fee" and "Prereqs" markers. When generateDescList is set, outReqDescList maps
        /// "advancement:requirement" to a description of each needed item. Nothing is caught, so a
        /// failed query or lookup throws to the caller; otherwise the result is an empty string.
        /// </summary>
        public static string GenerateAdvancementReport(string troop, string troopName, bool generateDescList, out List<ReportAdvancement> outList, out Dictionary<string, string> outReqDescList)
        {
            Dictionary<string, AdvReportInfo> areportDict = new Dictionary<string, AdvReportInfo>();
            List<Advancement> aList = App.Database.GetAdvancementList(FetchType.Active, default(DateTime)).Result;
            // Collects, per active advancement, its fee flag and its requirements not offered at
            // camp, which count as prerequisites below.
            foreach (Advancement adv in aList)
            {
                AdvReportInfo repInfo = new AdvReportInfo();
                repInfo.HasFee = adv.HasFee;
                repInfo.PreReqs = new List<string>();
                List<AdvancementRequirementJoin> reql = App.Database.GetAdvancementRequirements(adv.Id).Result;
                foreach (AdvancementRequirementJoin r in reql)
                {
                    if (r.IsOfferedAtCamp == false)
                        repInfo.PreReqs.Add(r.Name);
                }
                if (repInfo.PreReqs.Count > 0)
                    repInfo.HasPreReqs = true;
                areportDict.Add(adv.Id, repInfo);
            }

            Dictionary<string, string> reqDescriptions = new Dictionary<string,string>();
            outList = new List<ReportAdvancement>();
            List<ScoutAdvancementJoin> lsaj = App.Database.GetAdvancementListTroop(troop, "Scouts").Result;
            foreach (ScoutAdvancementJoin j in lsaj)
            {
                ReportAdvancement ar = new ReportAdvancement();
                // The row is added before it is filled, so the early continue statements below
                // still leave it in the report.
                outList.Add(ar);
                ar.Troop = troopName;
                ar.Scout = j.ScoutName;
                ar.Advancement = j.AdvancementName;
                ar.ScoutAdvancement = j.Id;
                if (string.IsNullOrEmpty(j.ProgramAreaClass))
                {
                    ar.ProgramAreaClass = string.Empty;
                }
                else
                {
                    ar.ProgramAreaClass = j.ProgramAreaClass;
                }
                if (j.IsComplete == true)
                {
                    ar.Completed = "All";
                    ar.Needs = string.Empty;
                    continue;
                }
                // areportDict holds only active advancements; an incomplete scout advancement for
                // any other throws KeyNotFoundException here.
                AdvReportInfo repinfo = areportDict[j.Advancement];
                
                List<string> complete = new List<string>();
                List<NotComplete> notcomplete = new List<NotComplete>();
                List<ScoutAdvancementRequirementJoin> sar = App.Database.GetScoutAdvancementRequirementListScout(j.Id).Result;
                // m tracks each record's position in sar, so child scans can start right after
                // their parent.
                int m = -1;
                foreach (ScoutAdvancementRequirementJoin sarr in sar)
                {
                    m++;
                    int indexDot = sarr.Name.LastIndexOf(".");
                    // A completed requirement is listed only if none of its ancestors is already
                    // listed, so a completed parent absorbs its children. With "5" listed, "5.a"
                    // and "5.a.1" are skipped; with nothing listed, "5.a.1" is added after "5.a"
                    // and "5" are checked. This relies on parents coming before their children in
                    // sar.
                    if (sarr.IsComplete == true)
                    {
                        if (indexDot == -1)
                        {
                            complete.Add(sarr.Name);
                        }
                        else
                        {
                            string strCode = sarr.Name.Substring(0, indexDot);
                            if (!complete.Contains(strCode))
                            {
                                int indexPart = sarr.Name.IndexOf(".");
                                if (indexPart == indexDot)
                                {
                                    complete.Add(sarr.Name);
                                }
                                else
                                {
                                    do
                                    {
                                        strCode = sarr.Name.Substring(0, indexPart);
                                        if (complete.Contains(strCode))
                                            break;
                                        indexPart = sarr.Name.IndexOf(".", indexPart + 1);
                                        if (indexPart == indexDot)
                                            complete.Add(sarr.Name);
                                    } while (indexPart != indexDot);
                                }
                            }
                        }
                    }
                    else if (!sarr.Name.Contains("."))
                    {
                        NotComplete notc = new NotComplete();
                        notc.SarIdx = m;
                        notc.Name = sarr.Name;
                        notc.NumberNeeded = sarr.NumberNeeded;
                        notc.Description = sarr.Description;
                        notc.Title = sarr.Title;
                        notcomplete.Add(notc);
                    }
                }

                // With nothing complete, the whole advancement is needed, and no fee or
                // prerequisite marker is added.
                if (complete.Count == 0)
                {
                    ar.Completed = "None";
                    ar.Needs = "All";
                    continue;
                }

                // notcomplete.Count is read on every pass, so children appended by the count rule
                // are examined too, and their own count rules can expand them further.
                for (int i = 0; i < notcomplete.Count; i++)
                {
                    // An item with a count rule looks at its direct children, those named after it
                    // and a dot with no further dot.
                    if (notcomplete[i].NumberNeeded != 0)
                    {
                        string key = notcomplete[i].Name;
                        int len = key.Length + 1;
                        int cnt = 0;
                        bool complt = false;
                        // cnt counts the direct children found after the parent's position in sar;
                        // complt records whether any of them is complete.
                        for (int k = notcomplete[i].SarIdx + 1; k < sar.Count; k++)
                        {
                            if (!sar[k].Name.StartsWith(key + ".") || sar[k].Name.Substring(len).Contains("."))
                            {
                                continue;
                            }
                            cnt++;
                            if (sar[k].IsComplete == false)
                                continue;
                            complt = true;
                        }
                        // Only when the parent has at most NumberNeeded direct children and at
                        // least one is complete is it replaced by its incomplete children. With
                        // NumberNeeded 3 and children "6.a" (complete), "6.b" and "6.c", the
                        // parent "6" is dropped and "6.b" and "6.c" are appended; with six
                        // children it stays listed as "6".
                        if (cnt <= notcomplete[i].NumberNeeded && complt == true)
                        {
                            notcomplete[i].IsDeleted = true;
                            // we found at least one.
                            // Need to re-add remaining elements;
                            for (int k = notcomplete[i].SarIdx + 1; k < sar.Count; k++)
                            {
                                if (!sar[k].Name.StartsWith(key + ".") || sar[k].Name.Substring(len).Contains("."))
                                {
                                    continue;
                                }
                                if (sar[k].IsComplete == false)
                                {
                                    NotComplete notc = new NotComplete();
                                    notc.SarIdx = k;
                                    notc.Name = sar[k].Name;
                                    notc.NumberNeeded = sar[k].NumberNeeded;
                                    notc.Description = sar[k].Description;
                                    notc.Title = sar[k].Title;
                                    notcomplete.Add(notc);
                                }
                            }
                        }
                    }
                }
                // Drops replaced parents and sorts the names as text, so "10" sorts before "2".
                notcomplete = notcomplete.Where(d => d.IsDeleted == false).OrderBy(d => d.Name).ToList();

                bool hasPreReqs = false;
                // The "Prereqs" marker is used only when every prerequisite is still outstanding,
                // matched by an equal needed name or by a needed name it starts with. In that case
                // the exactly matching entries are removed and the marker stands for them. If any
                // prerequisite is done, the remaining ones stay listed one by one. With PreReqs
                // "1","2" and needed "1","2","5", Needs becomes "Prereqs,5".
                if (repinfo.HasPreReqs == true)
                {
                    hasPreReqs = true;
                    foreach (string pr in repinfo.PreReqs)
                    {
                        Boolean found = false;
                        foreach (NotComplete d in notcomplete)
                        {
                            if (d.Name == pr || pr.StartsWith(d.Name))
                            {
                                found = true;
                                break;
                            }
                        }
                        if (found == false)
                        {
                            hasPreReqs = false;
                            break;
                        }
                    }
                    if (hasPreReqs == true)
                    {
                        foreach (NotComplete d in notcomplete)
                        {
                            if (repinfo.PreReqs.Contains(d.Name)) { d.IsDeleted = true; };
                        }
                        notcomplete = notcomplete.Where(d => d.IsDeleted == false).OrderBy(d => d.Name).ToList();
                    }
                }

                // Descriptions are gathered before runs are collapsed, so each key names a single
                // requirement. The dictionary spans all scouts and keeps the first description per
                // key.
                if (generateDescList == true)
                {
                    foreach (NotComplete d in notcomplete)
                    {
                        string key = j.AdvancementName + ":" + d.Name;
                        string desc = d.Description;
                        // A description ending in "the following" gets the Title in front, so
                        // Title "Knots" gives "Knots: Do the following:".
                        if (desc.EndsWith(" the following:") || desc.EndsWith(" the following"))
                        {
                            desc = d.Title + ": " + desc;
                        }
                        if (!reqDescriptions.ContainsKey(key))
                            reqDescriptions.Add(key, desc);
                    }
                }

                // Uses the same run collapse as the attendance report, except that headings split
                // at the first dot. A name with two dots then has a suffix longer than one
                // character and never joins a run: "6.b,6.c" becomes "6.b-6.c", but "5.a.1,5.a.2"
                // stays apart.
                for (int i = 0; i < notcomplete.Count - 1; i++)
                {
                    int indexDot = notcomplete [i].Name.IndexOf(".");

                    int iNext = i + 1;
                    for (iNext = i + 1; iNext < notcomplete.Count; iNext++)
                    {
                        if (notcomplete[iNext].Name.IndexOf(".") != indexDot)
                        {
                            break;
                        }
                        if (indexDot != -1 && notcomplete[i].Name.Substring(0, indexDot) != notcomplete[iNext].Name.Substring(0, indexDot))   // Headings don't match
                        {
                            break;
                        }
                        string s1 = notcomplete[i].Name.Substring(indexDot + 1);
                        string s2 = notcomplete[iNext].Name.Substring(indexDot + 1);
                        if (s1.All(char.IsNumber) && s2.All(char.IsNumber))
                        {
                            if (int.Parse(s2) != int.Parse(s1) + (iNext - i))
                            {
                                break;
                            }
                        }
                        else
                        {
                            if (s1.Length != 1 || s2.Length != 1)
                            {
                                break;
                            }
                            if (s2[0] != (char)((int)(s1[0]) + (iNext - i)))
                            {
                                break;
                            }
                        }
                    }
                    iNext--;

                    if (iNext != i)
                    {
                        notcomplete [i].Name = notcomplete [i].Name + "-" + notcomplete[iNext].Name;
                        while (iNext != i)
                        {
                            notcomplete.RemoveAt(iNext--);
                        }
                    }
                }
                // Completed names split at the last dot, so "5.a.1,5.a.2" does collapse to
                // "5.a.1-5.a.2".
                for (int i = 0; i < complete.Count - 1; i++)
                {
                    int indexDot = complete [i].LastIndexOf(".");

                    int iNext = i + 1;
                    for (iNext = i + 1; iNext < complete.Count; iNext++)
                    {
                        if (complete[iNext].LastIndexOf(".") != indexDot)
                        {
                            break;
                        }
                        if (indexDot != -1 && complete[i].Substring(0, indexDot) != complete[iNext].Substring(0, indexDot))   // Headings don't match
                        {
                            break;
                        }
                        string s1 = complete[i].Substring(indexDot + 1);
                        string s2 = complete[iNext].Substring(indexDot + 1);
                        if (s1.All(char.IsNumber) && s2.All(char.IsNumber))
                        {
                            if (int.Parse(s2) != int.Parse(s1) + (iNext - i))
                            {
                                break;
                            }
                        }
                        else
                        {
                            if (s1.Length != 1 || s2.Length != 1)
                            {
                                break;
                            }
                            if (s2[0] != (char)((int)(s1[0]) + (iNext - i)))
                            {
                                break;
                            }
                        }
                    }
                    iNext--;

                    if (iNext != i)
                    {
                        complete[i] = complete[i] + "-" + complete[iNext];
                        while (iNext != i)
                        {
                            complete.RemoveAt(iNext--);
                        }
                    }
                }

                // Needs and Completed get the same zero stripping as the attendance report, so
                // "07,09-011" becomes "7,9-11".
                string joined = string.Join(",", notcomplete.Select(i => i.Name).ToArray());
                ar.Needs = string.Copy(joined);
                ar.Needs = ar.Needs.Replace(",0", ",");
                ar.Needs = ar.Needs.Replace("-0", "-");

                if (ar.Needs.StartsWith("0"))
                {
                    ar.Needs = ar.Needs.Substring(1);
                }

                joined = string.Join(",", complete.ToArray());
                ar.Completed = string.Copy(joined);

                ar.Completed = ar.Completed.Replace(",0", ",");
                ar.Completed = ar.Completed.Replace("-0", "-");
                if (ar.Completed.StartsWith("0"))
                {
                    ar.Completed = ar.Completed.Substring(1);
                }

                // Markers are added after zero stripping, so they are never altered. Because "Fee"
                // is added last, it ends up ahead of "Prereqs" in Needs; it leads Completed when
                // paid and Needs when unpaid.
                if (hasPreReqs == true)
                {
                    ar.Needs = "Prereqs," + ar.Needs;
                }

                if (repinfo.HasFee == true)
                {
                    if (j.IsPaid == true)
                    {
                        ar.Completed = "Fee," + ar.Completed;
                    }
                    else
                    {
                        ar.Needs = "Fee," + ar.Needs;
                    }
                }
                // An empty needs list leaves a trailing comma after a marker, so "Fee," becomes
                // "Fee".
                if (ar.Needs.EndsWith(","))
                {
                    ar.Needs = ar.Needs.TrimEnd(',');
                }
            }
            // Assigned even when generateDescList is false, and then empty.
            outReqDescList = reqDescriptions;
            return string.Empty;
        }
    }
}
