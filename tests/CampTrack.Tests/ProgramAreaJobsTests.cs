/*
 * Drives the tablet's program-area screens through DeviceScreen text commands ("tap", "toggle",
 * "pick", "answer", "back") and asserts on the rendered screen text. An office storage folder is
 * built once from three CSV imports and then copied into a new folder for every test. Each test
 * therefore starts from the same week and area, and its writes stay in its own copy. Ids and Row
 * read the last rendered line holding a given text. Ids pulls the bracketed control ids from that
 * line in screen order, and the tests index them to reach a grid cell.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using SQLite;
using Xunit;

namespace CampTrack.Tests
{
    /// <summary>
    /// The program-area jobs on the tablet start, on an office database made once with the office
    /// screens and imports (week "Week 1", area "North Shooting Sports") and copied for each test.
    /// </summary>
    public class ProgramAreaJobsTests
    {
        /// <summary>
        /// Lazy runs BuildOffice on first access, and every later access returns the same path, so
        /// the imports run at most once for all tests in the class.
        /// </summary>
        static readonly Lazy<string> Office = new Lazy<string>(BuildOffice);

        /// <summary>
        /// Each "Table" line names the columns of the "Data" lines after it, and the header repeats
        /// before each advancement's rows. The tests depend on these values: Archery requirement 1
        /// needs two of 1.a–1.c, 1.a and 2 carry lesson-plan day Mon, Rifle Shooting is the only
        /// advancement with a fee, and Shotgun Shooting is in no class.
        /// </summary>
        const string SetupCsv = """
            Table,Camp,Name,Director
            Data,,North,Setup
            Table,Week,Name,StartDate,EndDate
            Data,,Week 1,2024-07-01,2024-07-06
            Table,ProgramArea,Name,Camp
            Data,,Shooting Sports,North
            Table,Staff,Name,FirstName,LastName,Password,Role,ProgramArea
            Data,,cora,Cora,Cit,cit1,CIT,North Shooting Sports
            Table,Advancement,Name,Revision,HasFee
            Data,,Archery,2024,0
            Table,AdvancementRequirement,Name,Advancement,IsOfferedAtCamp,NumberNeeded,Title,Description,LessonPlanBlockDay
            Data,,1,Archery,1,2,Do two,Do two of the following,N/A
            Data,,1.a,Archery,1,0,Safety,Explain the safety rules,Mon
            Data,,1.b,Archery,1,0,Parts,Name the parts of a bow,Wed
            Data,,1.c,Archery,1,0,Care,Care for a bow,Fri
            Data,,2,Archery,1,0,Shoot,Shoot a round,Mon
            Table,Advancement,Name,Revision,HasFee
            Data,,Rifle Shooting,2024,1
            Table,AdvancementRequirement,Name,Advancement,IsOfferedAtCamp,NumberNeeded,Title,Description
            Data,,1,Rifle Shooting,1,0,Safety,Explain range safety
            Data,,2,Rifle Shooting,1,0,Shoot,Shoot a target
            Table,Advancement,Name,Revision,HasFee
            Data,,Shotgun Shooting,2024,0
            Table,AdvancementRequirement,Name,Advancement,IsOfferedAtCamp,NumberNeeded,Title,Description
            Data,,1,Shotgun Shooting,1,0,Safety,Explain gun safety
            Data,,2,Shotgun Shooting,1,0,Shoot,Break five targets
            """;

        /// <summary>
        /// Five youths, four from one troop and one from another; the tablet shows a troop as its
        /// number plus a short council form, such as "12 NEI". The fourth youth of troop 12 has no
        /// class row, so he is the one the tests add with Add Scout.
        /// </summary>
        const string RosterCsv = """
            Week,Camp,Council,Troop,Last Name,First Name,Troop Email,Youth
            1,North,North East Illinois,12,Adams,Amy,t12@example.org,Youth
            1,North,North East Illinois,12,Brown,Ben,t12@example.org,Youth
            1,North,North East Illinois,12,Clark,Cal,t12@example.org,Youth
            1,North,North East Illinois,12,Davis,Dan,t12@example.org,Youth
            1,North,North East Illinois,7,Allen,Abe,t7@example.org,Youth
            """;

        /// <summary>
        /// Two scouts are in Archery block A and three in Rifle Shooting block B, with one scout in
        /// both. The classes show later under full names such as "North Shooting Sports Rifle
        /// Shooting B".
        /// </summary>
        const string ClassesCsv = """
            Week,Camp,Council,Troop,Last Name,First Name,Block,Area,Badge
            1,North,North East Illinois,12,Adams,Amy,A,Shooting Sports,Archery
            1,North,North East Illinois,12,Brown,Ben,A,Shooting Sports,Archery
            1,North,North East Illinois,12,Adams,Amy,B,Shooting Sports,Rifle Shooting
            1,North,North East Illinois,12,Clark,Cal,B,Shooting Sports,Rifle Shooting
            1,North,North East Illinois,7,Allen,Abe,B,Shooting Sports,Rifle Shooting
            """;

        /// <summary>Office start: sign on, import setup, roster and classes, pick the area.</summary>
        static string BuildOffice()
        {
            // Each NewStorage call gives an empty folder, so the office data lives apart from
            // every tablet copy.
            string storage = DeviceScreen.NewStorage();
            // Each CSV is passed under its import name. `using var` disposes the office screen
            // when the method ends, which is after the return value is taken but before the caller
            // copies the folder.
            using var office = DeviceScreen.Office(storage, ("Setup", SetupCsv), ("Roster", RosterCsv), ("Classes", ClassesCsv));
            // The header text confirms the week and area that every tablet copy starts in.
            Assert.Contains("Header: Setup | Week 1 | North Shooting Sports", office.ChangeProgramArea("North Shooting Sports"));
            return storage;
        }

        /// <summary>A fresh copy of the office storage folder.</summary>
        static string Storage()
        {
            string storage = DeviceScreen.NewStorage();
            // Directory.GetFiles lists only top-level files, so subfolders are not copied. A new
            // folder per test keeps one test's writes out of the shared office folder and out of
            // the other tests.
            foreach (string file in Directory.GetFiles(Office.Value))
                File.Copy(file, Path.Combine(storage, Path.GetFileName(file)));
            return storage;
        }

        /// <summary>The control ids on the last screen line holding the text (a grid row's cells).</summary>
        static string[] Ids(DeviceScreen d, string text) =>
            Regex.Matches(d.Last.Split('\n').Last(l => l.Contains(text)), @"\[(\d+)\]").Select(m => m.Groups[1].Value).ToArray();

        /// <summary>
        /// Like Ids, this takes the last line containing the text. It throws
        /// InvalidOperationException when no line holds the text, so a missing row fails the test.
        /// </summary>
        static string Row(DeviceScreen d, string text) => d.Last.Split('\n').Last(l => l.Contains(text));

        [Fact]
        public void Class_grid_ticks_roll_up_to_the_parent_and_badge_and_the_fee_holds_completion()
        {
            using var tablet = new DeviceScreen(Storage());
            tablet.Do("tap Class Advancement");
            tablet.Do("tap Archery");
            // In the Archery grid a scout's cell ids run 1.a, 1.b, 1.c, 2, as the Everyone toggle
            // below confirms; index 0 ticks 1.a.
            tablet.Do("tap " + Ids(tablet, "Amy Adams")[0]);
            // Two of 1.a-1.c complete parent 1 (NumberNeeded 2); then 2 completes the badge.
            Assert.Contains("Amy Adams | ✓ | ", tablet.Do("tap " + Ids(tablet, "Amy Adams")[1]));
            // Index 3 is requirement 2. With parent 1 already complete, the badge completes and
            // the name gains the star.
            Assert.Contains("Amy Adams* | ✓", tablet.Do("tap " + Ids(tablet, "Amy Adams")[3]));
            // Unticking within 5 minutes needs no prompt.
            Assert.Contains("Amy Adams | ✓ | ", tablet.Do("tap " + Ids(tablet, "Amy Adams")[3]));
            // Tapping a column header shows that requirement's number and description as an alert,
            // which must be answered before the next command.
            Assert.Contains("Alert: 1.a | Explain the safety rules", tablet.Do("tap 1.a: Safety"));
            tablet.Do("answer OK");
            // Everyone's index 3 is requirement 2's column; answering Yes applies it to every
            // scout in the class.
            tablet.Do("toggle " + Ids(tablet, "Everyone")[3]);
            tablet.Do("answer Yes");
            Assert.Contains("Amy Adams* |", tablet.Last);
            // The other scout ends with only the last cell ticked, so the column toggle set
            // requirement 2 and left the first three cells as they were.
            Assert.Matches(@"Ben Brown \| (\[\d+\] ☐ \(tap\) \| ){3}\[\d+\] ☑", Row(tablet, "Ben Brown"));
            tablet.Do("back");
            // Reopening the class from the list shows the ticks were stored, not only drawn.
            Assert.Contains("Amy Adams* | ✓", tablet.Do("tap Archery"));
            tablet.Do("back");
            tablet.Do("tap Rifle Shooting");
            tablet.Do("tap " + Ids(tablet, "Amy Adams")[0]);
            // With both Rifle requirements ticked there is still no star, because the fee is
            // unpaid.
            Assert.Contains("Amy Adams | ", tablet.Do("tap " + Ids(tablet, "Amy Adams")[1]));
            // Index 2 is the fee cell, and paying it completes the badge.
            Assert.Contains("Amy Adams* | ", tablet.Do("tap " + Ids(tablet, "Amy Adams")[2]));
            Assert.Contains("$ (tap)", Row(tablet, "Amy Adams"));
            // Everyone on a badge with a fee: fee cells carry their row number, which matched column 1.
            tablet.Do("toggle " + Ids(tablet, "Everyone")[0]);
            tablet.Do("answer Yes");
            Assert.DoesNotContain("Alert:", tablet.Last);
            // ◯ is an unpaid fee cell: the column toggle ticked requirement 1 and left this
            // scout's fee open.
            Assert.Matches(@"Abe Allen \| \[\d+\] ☑ \(tap\) \| \[\d+\] ☐ \(tap\) \| \[\d+\] ◯", Row(tablet, "Abe Allen"));
        }

        [Fact]
        public void Class_grid_enrols_a_new_scout_refuses_one_in_class_and_drops_after_the_prompt()
        {
            using var tablet = new DeviceScreen(Storage());
            tablet.Do("tap Class Advancement");
            tablet.Do("tap Archery");
            tablet.Do("tap Add Scout");
            // The add list still offers scouts already in the class, but picking one is refused
            // with an alert rather than adding a second row.
            Assert.Contains("Alert: Scout is already in class", tablet.Do("tap Amy Adams"));
            tablet.Do("answer OK");
            tablet.Do("tap Define New Scout");
            // The lower-case entries come back capitalised in the grid below.
            tablet.Type("Entry First Name:", "eve");
            tablet.Type("Entry Last Name:", "evans");
            tablet.Do("pick " + tablet.Id("Picker Troop") + " 12 NEI");
            tablet.Do("tap Save");
            Assert.Contains("Row 3: Eve Evans |", tablet.Do("tap Eve Evans"));
            // Tapping a first name in the grid starts the drop, and nothing is removed until the
            // prompt is answered Yes.
            Assert.Contains("Alert: Are you sure? | Ben will be dropped from the class", tablet.Do("tap Ben"));
            Assert.DoesNotContain("Ben Brown", tablet.Do("answer Yes"));
            // A scout added after a drop gets his own requirement records.
            tablet.Do("tap Add Scout");
            tablet.Do("tap Dan Davis");
            // Ticks the first requirement of the scout added after the drop, then reopens the
            // class to read what was stored.
            tablet.Do("tap " + Ids(tablet, "Dan Davis")[0]);
            tablet.Do("back");
            tablet.Do("tap Archery");
            Assert.Contains("☑", Row(tablet, "Dan Davis"));
            Assert.DoesNotContain("☑", Row(tablet, "Eve Evans"));
            Assert.DoesNotContain("Ben Brown", tablet.Last);
        }

        [Fact]
        public void Individual_advancement_adds_a_scout_and_links_another_advancement_to_the_area()
        {
            using var tablet = new DeviceScreen(Storage());
            tablet.Do("tap Individual Advancement");
            tablet.Do("tap Archery");
            tablet.Do("tap Add Scout");
            // A scout picked under Individual Advancement joins the badge grid as in class
            // advancement.
            Assert.Contains("Row 3: Cal Clark | ", tablet.Do("tap Cal Clark"));
            tablet.Do("back");
            tablet.Do("tap Add Area Adv.");
            // Shotgun Shooting has no class, so only this link puts it in the area's list.
            tablet.Do("pick " + tablet.Id("Picker Advancement") + " Shotgun Shooting");
            tablet.Do("tap Save");
            tablet.Do("tap Shotgun Shooting");
            tablet.Do("tap Add Scout");
            tablet.Do("tap Dan Davis");
            tablet.Do("tap " + Ids(tablet, "Dan Davis")[0]);
            // Shotgun Shooting has no fee, so ticking both requirements gives the star at once,
            // unlike Rifle Shooting.
            Assert.Contains("Dan Davis* |", tablet.Do("tap " + Ids(tablet, "Dan Davis")[1]));
        }

        [Fact]
        public void Attendance_applies_the_session_requirements_to_the_scouts_present()
        {
            using var tablet = new DeviceScreen(Storage());
            tablet.Do("tap Attendance Advancement");
            // The session entry opens on Mon for this class.
            Assert.Contains("Entry: Mon", tablet.Do("tap Archery"));
            // Apply checks requirements before scouts, so with neither chosen the requirement
            // message comes first.
            Assert.Contains("Alert: At least one requirement must be marked as completed", tablet.Do("tap Apply"));
            tablet.Do("answer OK");
            // Set LP turns on the requirements whose lesson-plan day is the session's (1.a and 2).
            tablet.Do("tap Set LP");
            Assert.Contains("Switch: on", Row(tablet, "2: Shoot"));
            Assert.Contains("Alert: At least one scout must be marked as attending", tablet.Do("tap Apply"));
            tablet.Do("answer OK");
            // Index 0 on a scout's row is the attending toggle.
            tablet.Do("toggle " + Ids(tablet, "Amy Adams")[0]);
            // Adds 1.b by hand to the Mon requirements, so the session carries 1.a, 1.b and 2.
            tablet.Do("toggle " + Ids(tablet, "1.b: Parts")[1]);
            Assert.Contains("Alert: Are you sure?", tablet.Do("tap Apply"));
            Assert.Contains("Selected requirements marked complete", tablet.Do("answer Yes"));
            // The second Yes leads on to the class grid, which is checked next.
            tablet.Do("answer Yes");
            Assert.Contains("[ClassGrid]", tablet.Last);
            // 1.a and 1.b are two of three, so parent 1 shows ✓. 1.c stays open, and requirement 2
            // completes the badge star.
            Assert.Matches(@"Amy Adams\* \| ✓ \| \[\d+\] ☑ \(tap\) \| \[\d+\] ☑ \(tap\) \| \[\d+\] ☐ \(tap\) \| \[\d+\] ☑", Row(tablet, "Amy Adams"));
            // Scouts not marked attending get none of the session's requirements.
            Assert.DoesNotContain("☑", Row(tablet, "Ben Brown"));
        }

        [Fact]
        public void Dropping_a_scout_leaves_the_fee_cells_below_on_their_own_scouts()
        {
            using var tablet = new DeviceScreen(Storage());
            tablet.Do("tap Class Advancement");
            tablet.Do("tap Rifle Shooting");
            // Dropping the troop-7 scout removes a row, so the ids read afterwards must still
            // belong to each row's own scout.
            tablet.Do("tap Abe");
            tablet.Do("answer Yes");
            tablet.Do("tap " + Ids(tablet, "Cal Clark")[2]);
            // The fee tap landed on the intended scout after the rows shifted.
            Assert.Contains("$ (tap)", Row(tablet, "Cal Clark"));
            tablet.Do("back");
            tablet.Do("back");
            tablet.Do("tap Attendance Advancement");
            tablet.Do("tap Rifle Shooting");
            // A second drop, this time from the attendance screen.
            tablet.Do("tap Amy");
            tablet.Do("answer Yes");
            tablet.Do("tap " + Ids(tablet, "Cal Clark")[1]);
            Assert.DoesNotContain("Alert:", tablet.Last);
            // The tapped cell on that row ends as ◯ with no alert, so after both drops the tap
            // still reached that scout's own cell.
            Assert.Contains("◯ (tap)", Row(tablet, "Cal Clark"));
        }

        [Fact]
        public void Scout_advancement_list_sorts_edits_speaks_and_adds()
        {
            using var tablet = new DeviceScreen(Storage());
            // The list opens sorted with troop 12 first, and tapping a column header re-sorts it
            // by that column.
            Assert.Contains("[6] Row 0: 12 NEI | Amy Adams | Archery", tablet.Do("tap Scout Advancement List"));
            Assert.Contains("[6] Row 0: 7 NEI | Abe Allen", tablet.Do("tap Scout"));
            Assert.Contains("Row 1: 12 NEI | Ben Brown | Archery", tablet.Do("tap Advancement"));
            tablet.Do("tap Cal Clark");
            // The Paid switch belongs to the Rifle Shooting record, the only badge with a fee.
            Assert.Contains("Switch Paid?: on", tablet.Do("toggle " + tablet.Id("Switch Paid?")));
            tablet.Do("tap Safety");
            // Speak reads the requirement as number, title and description.
            Assert.Contains("[speaking] 1. Safety. Explain range safety", tablet.Do("tap Speak"));
            tablet.Do("toggle " + tablet.Id("Switch Completed?"));
            tablet.Do("tap Save");
            tablet.Do("tap Shoot");
            tablet.Do("toggle " + tablet.Id("Switch Completed?"));
            // Once both requirements are saved complete, the record shows the check image, and the
            // list row shows it too after going back.
            Assert.Contains("Completed? | Image: check.png", tablet.Do("tap Save"));
            Assert.Contains("Cal Clark | Rifle Shooting | Image: check.png", tablet.Do("back"));
            tablet.Do("tap Add Adv.");
            tablet.Do("pick " + tablet.Id("Picker Scout") + " Dan Davis");
            tablet.Do("pick " + tablet.Id("Picker Advancement") + " Rifle Shooting");
            // Add Adv. links another scout to Rifle Shooting, and the new pair appears in the
            // list.
            Assert.Contains("Dan Davis | Rifle Shooting", tablet.Do("tap Save"));
            // A link whose class was flagged deleted is refused with a message.
            tablet.Do("back");
            tablet.Do("tap Setup");
            tablet.Do("tap Classes");
            tablet.Do("tap North Shooting Sports Rifle Shooting B");
            // Flagging the Rifle class deleted through Setup makes the next save of a Rifle record
            // end in the alert below.
            tablet.Do("tap Flag this Class as Deleted");
            tablet.Do("back");
            tablet.Do("back");
            tablet.Do("tap Scout Advancement List");
            tablet.Do("tap Cal Clark");
            Assert.Contains("Alert: Selected class is for wrong advancement", tablet.Do("tap Save"));
            tablet.Do("answer OK");
            tablet.Do("tap Cancel");
            // Cora (CIT) may not save advancements: her tick is turned back and nothing is stored.
            tablet.Do("back");
            tablet.Do("tap Sign Off/On");
            // From here on the list runs under the CIT account.
            tablet.SignOn("cora", "cit1");
            tablet.Do("tap Scout Advancement List");
            tablet.Do("tap Ben Brown");
            // Toggles the last control on the Safety row.
            tablet.Do("toggle " + Ids(tablet, "Safety").Last());
            tablet.Do("back");
            tablet.Do("tap Ben Brown");
            Assert.DoesNotContain("Cora", Row(tablet, "Safety"));
        }

        [Fact]
        public void Class_times_edit_a_class_of_the_area()
        {
            using var tablet = new DeviceScreen(Storage());
            // Each class line shows its advancement and full class name.
            Assert.Contains("Archery | North Shooting Sports Archery A", tablet.Do("tap Class Times"));
            tablet.Do("tap Rifle Shooting");
            // Day 3's row holds pickers for day, start hour, start minute, end hour and end
            // minute, in that order. Zip stops at the shorter sequence, so exactly five picks are
            // made even if the row has more ids.
            var day3 = Ids(tablet, "Day 3 |");
            foreach (var (id, value) in day3.Zip(new[] { "Sat", "13", "30", "14", "45" }))
                tablet.Do("pick " + id + " " + value);
            tablet.Do("tap Save");
            tablet.Do("tap Rifle Shooting");
            // After the save and reopen, each picker shows its chosen value after "->".
            Assert.Matches(@"Day 3 \|.*-> Sat \|.*-> 13 \|.*-> 30 \|.*-> 14 \|.*-> 45$", Row(tablet, "Day 3 |"));
        }

        [Fact]
        public void Tablet_setup_opens_its_lists_and_refuses_new_areas_and_staff()
        {
            using var tablet = new DeviceScreen(Storage());
            tablet.Do("tap Setup");
            tablet.Do("tap Areas");
            tablet.Do("tap Add Area");
            tablet.Type("Entry Name:", "Range");
            tablet.Do("pick " + tablet.Id("Picker Camp") + " North");
            // Adding a program area on the tablet is refused even with every field filled.
            Assert.Contains("Alert: Program Areas must be added from Office", tablet.Do("tap Save"));
            tablet.Do("answer OK");
            tablet.Do("back");
            tablet.Do("back");
            Assert.Contains("cora | Cora | Cit", tablet.Do("tap Staff"));
            tablet.Do("tap Add Staff");
            tablet.Type("Entry Name:", "jim");
            tablet.Type("Entry FirstName:", "Jim");
            tablet.Type("Entry LastName:", "Junior");
            tablet.Type("Entry Password:", "pw");
            tablet.Type("Entry Re-Enter:", "pw");
            tablet.Do("pick " + tablet.Id("Picker Permission Level") + " CIT");
            // Adding staff is refused the same way once the full form is filled.
            Assert.Contains("Alert: Staff must be added from Office", tablet.Do("tap Save"));
            tablet.Do("answer OK");
            tablet.Do("back");
            tablet.Do("back");
            tablet.Do("tap Advancements");
            Assert.Contains("1.a | Safety", tablet.Do("tap Archery"));
            tablet.Do("back");
            tablet.Do("back");
            Assert.Contains("North Shooting Sports Rifle Shooting B", tablet.Do("tap Classes"));
            tablet.Do("back");
            // Lists the area's offered advancements as camp, area and advancement.
            Assert.Contains("North | Shooting Sports | Archery", tablet.Do("tap Advancements offered by Area"));
        }

        [Fact]
        public void A_cit_ticks_but_cannot_untick_after_five_minutes_or_save_a_scout_advancement()
        {
            // Both screens share one storage folder, so the second sees the first one's data and
            // sign-on.
            string storage = Storage();
            // The first screen is disposed at the end of the block, before the direct database
            // update below.
            using (var tablet = new DeviceScreen(storage))
            {
                tablet.Do("tap Sign Off/On");
                tablet.SignOn("cora", "cit1");
                tablet.Do("tap Class Advancement");
                tablet.Do("tap Archery");
                Assert.Contains("☑", tablet.Do("tap " + Ids(tablet, "Amy Adams")[0]));
            }
            // Data preparation only: the tick is made 10 minutes old, as if the CIT came back later.
            using (var db = new SQLiteConnection(Path.Combine(storage, "CampTrackSQLite.db3")))
                Assert.Equal(1, db.Execute("UPDATE ScoutAdvancementRequirement SET LastUpdateTime = ? WHERE IsComplete = ?", DateTime.Now.AddMinutes(-10), true));
            // This screen has no sign-on step, yet the refusals below show it runs as the CIT, so
            // the sign-on carries over with the storage folder.
            using var again = new DeviceScreen(storage);
            again.Do("tap Class Advancement");
            again.Do("tap Archery");
            // With the tick older than five minutes, the CIT cannot untick it.
            Assert.Contains("Alert: You do not have permission to UnSet", again.Do("tap " + Ids(again, "Amy Adams")[0]));
            again.Do("answer OK");
            again.Do("back");
            again.Do("back");
            again.Do("tap Scout Advancement List");
            // The CIT sees no Save on an advancement record, and the Paid switch is shown
            // disabled.
            Assert.DoesNotContain("Toolbar: Save", again.Do("tap Cal Clark"));
            Assert.Contains("Switch Paid?: off (disabled)", again.Last);
            Assert.DoesNotContain("Toolbar: Save", again.Do("tap Safety"));
        }
    }
}
