using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using CampTrack.Models;

namespace CampTrack.Helpers
{
    /// <summary>
    /// Rolls requirement check-offs up through parent requirements to the whole award, saving each
    /// record whose completion state changes.
    /// </summary>
    public class RollupHelper
    {
        /// <summary>
        /// One requirement row of a grid block: its record, its on-screen toggle, and the
        /// requirement name and count copied from the requirement list by position.
        /// </summary>
        public class Roll
        {
            public ScoutAdvancementRequirement Sar;
            public object Toggle;           // some kind of form control to be checked or unchecked
            public string ReqNum;
            public int NumNeeded;

            public Roll() {}
        }

        /*  The algorithm for rolling up checkoffs goes like this:

        1.  Find the first label in the requirement grid with the trigger Id.
        2.  Count backward over all the labels that have the same prefix, to find the start.
        3.  Count forward and getting all the labels with the same prefix as the start.
        4.  Add each of these labels to a list.
        5.  Call Phase2 with the list, and the start label number, and the datagrid up in which
            the check boxes or labels live.

        Phase 2:

        1.  While True 
        2.      Get the prefix length of the start label
            If no prefix, the start label is a top-level thing, count only those labels, set done
        3.      Count forward getting all the labels with the same prefix as the start.
        4.      If the parent's state already matches, stop; otherwise set that label complete or not,
                update the UI, save it, set startIx to the parent, go to 1
        */
        public static bool Rollup(Grid dG, int triggerIx, List<AdvancementRequirement> reqList, Advancement adv)
        {
            try
            {
                // The first 32 characters of a requirement Id identify the camper's award record;
                // every row of the same award shares them, so they are the grouping key.
                string searchKey = ( (ScoutAdvancementRequirement) dG.Children[triggerIx].BindingContext).Id.Substring(0, 32);
                int i = 0, startIx = -1;

                // Walks backward while rows carry the same key, counting them into startIx.
                // Starting at -1, startIx ends as the trigger's offset within the block, so the
                // forward loop's list can be indexed by it. The loop stops at index 1, so index 0
                // is never examined.
                for (i = triggerIx; i > 0; i--)
                {
                    if (dG.Children[i].GetType() != typeof(Label))
                        break;

                    Label candLbl = (Label)dG.Children[i];

                    if (candLbl.BindingContext == null ||
                        candLbl.BindingContext.GetType() != typeof(ScoutAdvancementRequirement) ||
                        ((ScoutAdvancementRequirement)candLbl.BindingContext).Id.Substring(0, 32) != searchKey)
                        break;

                    startIx++;
                }

                // The backward loop leaves i on the first non-matching row, or on 0; stepping
                // forward gives the first row of the block.
                i++;
                int reqIx = 0;
                List<Roll> rolls = new List<Roll>();

                // Collects the block in grid order and pairs each row with reqList by position, so
                // reqList must hold the award's requirements in the same order as the grid rows,
                // or names and counts land on the wrong rows.
                for (i = i; i < dG.Children.Count; i++)
                {
                    if (dG.Children[i].GetType() != typeof(Label))
                        break;

                    Label candLbl = (Label)dG.Children[i];

                    if (candLbl.BindingContext == null ||
                        candLbl.BindingContext.GetType() != typeof(ScoutAdvancementRequirement) ||
                        ((ScoutAdvancementRequirement)candLbl.BindingContext).Id.Substring(0, 32) != searchKey)
                        break;

                    Roll jr = new Roll()
                    {
                        Sar = (ScoutAdvancementRequirement) dG.Children[i].BindingContext,
                        Toggle = dG.Children[i],
                        NumNeeded = reqList[reqIx].NumberNeeded,
                        ReqNum = reqList[reqIx].Name
                    };
                    rolls.Add(jr);
                    reqIx++;
                }
                // Any failure, including a bad cast or an index past reqList, is logged and
                // reported as false rather than thrown to the UI.
                return(RollupPhase2(rolls, startIx, dG, adv));
           }
            catch (Exception ex)
            {
                App.LogMsg(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Climbs from the requirement at startIx to its parent, grandparent and so on, by dotted
        /// name: "3.b.ii" has parent "3.b", whose parent is "3", whose parent is the award. Stops
        /// as soon as a parent's state already matches its children, so unaffected ancestors are
        /// never rewritten. dG may be null in batch mode, in which case only records are updated.
        /// </summary>
        public static bool RollupPhase2(List<Roll> rolls, int startIx, Grid dG, Advancement adv)
        {
            try
            {
                while (true)
                {
                    int ix = -1;
                    string searchKey = rolls[startIx].ReqNum;

                    int dotPos = searchKey.LastIndexOf(".");
                    // A name without a dot is top level, so the next level up is the award itself.
                    if (dotPos == -1)
                        searchKey = string.Empty;
                    else
                    {
                        searchKey = searchKey.Substring(0, dotPos);

                        // Searches backward for the parent row; parents precede their children in
                        // the list. If no row matches, ix ends at -1 and the later rolls[ix]
                        // access throws, which the catch turns into false.
                        for (ix = startIx; ix >= 0; ix--)
                        {
                            if (rolls[ix].ReqNum == searchKey)
                                break;
                        }
                    }

                    int found = 0;

                    if (searchKey == string.Empty)
                    {
                        int totalCount = 0;

                        // The award is complete only when every top-level requirement is complete;
                        // dotted sub-requirements are not counted directly. With no top-level
                        // rows, found and totalCount are both 0, so the block counts as done.
                        for (int i = ix + 1; i < rolls.Count; i++)
                        {
                            if (rolls[i].ReqNum.IndexOf(".") == -1)
                            {
                                totalCount++;
                                if (rolls[i].Sar.IsComplete)
                                    found++;
                            }
                        }

                        bool allDone = found == totalCount;

                        // Blocks on the asynchronous fetch with .Result; the award record is keyed
                        // by the first 32 characters of any row's Id.
                        ScoutAdvancement sa = App.Database.FetchScoutAdvancementAsync(rolls[0].Sar.Id.Substring(0, 32)).Result;

                        // If the ScoutAdvancement has a fee and it's not been paid,
                        // make sure it's set to incomplete.

                        if (adv.HasFee && !sa.IsPaid)
                            allDone = false;

                        // Saves only on a real change, so timestamps and the staff name move only
                        // when completion flips.
                        if (sa.IsComplete != allDone)
                        {
                            sa.IsComplete = allDone;
                            sa.LastUpdateTime = DateTime.Now;
                            sa.LastUpdateUser = (string) Application.Current.Properties["STAFF"];
                            // On UWP the server time is stamped equal to the local update time;
                            // other platforms leave it as it was.
                            if (Device.RuntimePlatform == "UWP")
                                sa.ServerUpdateTime = sa.LastUpdateTime;

                            // The save is not awaited, so the method carries on before the write
                            // finishes.
                            App.Database.SaveAsync(sa);

                            if (dG != null)  // null in batch mode
                            {
                                Label jr = (Label)rolls[0].Toggle;
                                // The award's marker label sits immediately before the first
                                // requirement label in the grid; a trailing "*" on it shows
                                // completion and is removed before being re-added so it never
                                // doubles.
                                int x = dG.Children.IndexOf(jr) - 1;
                                Label boxLbl = (Label)dG.Children[x];
                                boxLbl.Text = boxLbl.Text.TrimEnd('*');
                                if (sa.IsComplete)
                                    boxLbl.Text += "*";
                            }
                        }

                        return true;
                    }
                    else
                    {
                        // Counts only direct children: for parent "3", "3.a" counts but "3.a.i"
                        // does not, since the text after "3." must contain no further dot.
                        int testLength = searchKey.Length + 1;
                        for (int i = ix + 1; i < rolls.Count; i++)
                        {
                            if (rolls[i].ReqNum == searchKey)
                                continue;

                            if (rolls[i].ReqNum.StartsWith(searchKey + ".") &&
                                  rolls[i].ReqNum.Substring(testLength).Contains(".") == false &&  // It really is a direct sub
                                  rolls[i].Sar.IsComplete) 
                                found++;
                        }

                        // A parent is done once at least NumNeeded of its direct children are
                        // complete; a NumNeeded of 0 marks it done even with none checked.
                        bool done = found >= rolls[ix].NumNeeded;

                        // Unchanged parent means nothing above it can change either, so the climb
                        // ends here.
                        if (rolls[ix].Sar.IsComplete == done)
                            return true;

                        rolls[ix].Sar.IsComplete = done;

                        if (dG != null)   // null in batch mode
                        {
                            Label lbl = (Label)rolls[ix].Toggle;
                            if (done)
                                lbl.Text = "✓";
                            else
                                lbl.Text = string.Empty;
                        } 

                        rolls[ix].Sar.LastUpdateTime = DateTime.Now;
                        rolls[ix].Sar.LastUpdateUser = (string) Application.Current.Properties["STAFF"];
                        if (Device.RuntimePlatform == "UWP")
                            rolls[ix].Sar.ServerUpdateTime = rolls[ix].Sar.LastUpdateTime;

                        App.Database.SaveAsync(rolls[ix].Sar);

                        // The updated parent becomes the new starting point, and the loop repeats
                        // one level higher.
                        startIx = ix;
                    }
                }
            } 
            catch (Exception ex)
            {
                App.LogMsg(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Batch form of the award roll-up from a camper's requirement records alone: the award is
        /// complete when every record without a dot in its name part is complete and any fee has
        /// been paid. Returns the resulting completion state.
        /// </summary>
        public static bool PlumbersRollup(List<ScoutAdvancementRequirement> sarList)
        { 
            // Search for any uncompleted non-option entries

            bool isComplete = true;
            foreach (ScoutAdvancementRequirement sar in sarList)
            {
                // Characters from offset 34 onward are treated as the requirement name; a dot
                // there marks a sub-requirement, which is not checked here.
                if (!sar.Id.Substring(34).Contains(".") &&
                    !sar.IsComplete)
                    isComplete = false;
            }

            // Update the top level requirement

            ScoutAdvancement sa = App.Database.FetchScoutAdvancementAsync(sarList[0].Id.Substring(0, 32)).Result;
            // sarList must not be empty; its first record supplies the award key, and the fee flag
            // comes from the award definition.
            Advancement adv = App.Database.FetchAdvancementAsync(sa.Advancement).Result;

            // If the ScoutAdvancement has a fee and it's not been paid,
            // make sure it's set to incomplete.

            if (adv.HasFee && !sa.IsPaid)
                isComplete = false;

            // Writes back only when the state differs, so unchanged awards keep their timestamps.
            if (isComplete != sa.IsComplete)
            {
                sa.IsComplete = isComplete;
                sa.LastUpdateTime = DateTime.Now;
                sa.LastUpdateUser = (string)Application.Current.Properties["STAFF"];
                if (Device.RuntimePlatform == "UWP")
                    sa.ServerUpdateTime = sa.LastUpdateTime;
                App.Database.SaveAsync(sa);
            }

            return isComplete;
        }

        /// <summary>
        /// Creates one incomplete requirement record per requirement in arList for the camper's
        /// award saKey, inserting each without awaiting the insert, and returns them in arList
        /// order. An empty arList yields an empty list and no inserts.
        /// </summary>
        public static List<ScoutAdvancementRequirement> BuildSars(string saKey, List<AdvancementRequirement> arList)
        {
            List<ScoutAdvancementRequirement> list = new List<ScoutAdvancementRequirement>();

            foreach (AdvancementRequirement ar in arList)
            {
                ScoutAdvancementRequirement sar = new ScoutAdvancementRequirement() 
                {
                    Id = saKey + ":" + ar.Name,
                    IsComplete = false,
                    LastUpdateTime = DateTime.Now,
                    LastUpdateUser = "Enrolled"
                };
                sar.SetKey(saKey, ar.Name);
                if (Device.RuntimePlatform == "UWP")
                    sar.ServerUpdateTime = sar.LastUpdateTime;
                App.Database.InsertAsync(sar);
                list.Add(sar);
            }
            return list;
        }
    }
}
