/*
 * Runs the office's file jobs end to end by driving the device process through DeviceScreen. Each
 * test gets a fresh storage folder and an office start signed on as setup. It imports some leading
 * part of the three CSV constants through the picker, in the order Setup, Roster, Classes, then
 * walks the screens and checks the screen text or the files written to that folder. Some tests
 * change a constant with a string replacement to set up their case. Steps run in sequence, so each
 * command depends on the screen the one before left open.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace CampTrack.Tests
{
    /// <summary>
    /// The file jobs from the office start: the three imports through the file picker, reports on
    /// screen and written to file, the error log and backup pages, and two harmless mistakes.
    /// </summary>
    public class FileJobsTests
    {
        /// <summary>
        /// Several tables in one file: each starts with a "Table,..." line naming its columns, and
        /// its rows follow. The file also has a leading "*" line, a blank line after the staff
        /// rows, and requirement lines ending in "\r\n" among "\n" lines. IsOfferedAtCamp is given
        /// as both "1" and "true". The two requirement titles are a quoted cell holding a comma and
        /// doubled quotes, and a plain cell holding a bare quote; the first Setup test reads both
        /// back.
        /// </summary>
        const string SetupCsv = "* CampTrack setup import\n" +
            "Table,Staff,Name,FirstName,LastName,Role,Password\n" +
            "Staff,ID:kim,kim,Kim,Lee,Camp Director,kimpw\n" +
            "Staff,,al,Al,Ng,Program Area Director,alpw\n\n" +
            "Table,Camp,Name,Director\nCamp,ID:north,North,ID:kim\n" +
            "Table,Reservation,Name,Council,Address1,City,State,PostalCode,Phone\n" +
            "Reservation,,Camp Lakeside,Pathway,1 Lake Rd,Lakeside,IL,60000,555-0199\n" +
            "Table,Week,Name,StartDate,EndDate\nWeek,,Week 1,2024-06-02,2024-06-08\nWeek,,Week 2,2024-06-09,2024-06-15\n" +
            "Table,ProgramArea,Name,Camp\nProgramArea,,Archery,ID:north\nProgramArea,,Nature,ID:north\n" +
            "Table,Advancement,Name,Revision,HasFee\nAdvancement,,Archery,2024,0\n" +
            "Table,AdvancementRequirement,Name,Advancement,IsOfferedAtCamp,NumberNeeded,Title\r\n" +
            "AdvancementRequirement,,1,Archery,1,0,\"Safety, \"\"range\"\" rules\"\r\n" +
            "AdvancementRequirement,,2,Archery,true,0,Shoot at 48\" target\r\n";

        /// <summary>
        /// Four Week 1 rows for troops 12 and 7, and one Week 2 row for troop 99. Import picks Week
        /// 1, so the tests expect troop 99 to be absent. Ann Smith's Youth cell is Adult, and the
        /// tests expect her to be left out of the scouts list. Troop 12's email appears only on its
        /// first row.
        /// </summary>
        const string RosterCsv = "Week,Camp,Troop,Troop Email,Council,Unit Type,Last Name,First Name,Youth\n" +
            "1,North,12,lead@t12.org,North East Illinois,Troop,Smith,Ann,Adult\n" +
            "1,North,12,,North East Illinois,Troop,Jones,Bob,Youth\n" +
            "1,North,12,,North East Illinois,Troop,O'Neil,Cara,Youth\n" +
            "1,North,7,t7@x.org,Pathway to Adventure,Troop,Diaz,Dan,Youth\n" +
            "2,North,99,t99@x.org,Pathway to Adventure,Troop,Other,Week,Youth\n";

        /// <summary>
        /// Basketweaving is not an advancement in SetupCsv, which brings up the "Continue?" prompt.
        /// Bob Jones's H2 row is cancelled and should not appear as a class. Dan Diaz has two block
        /// B rows in different areas.
        /// </summary>
        const string ClassesCsv = "Week,Camp,Troop,Council,Last Name,First Name,Block,Area,Badge,Status\n" +
            "1,North,12,North East Illinois,Jones,Bob,A,Archery,Archery,approved\n" +
            "1,North,12,North East Illinois,O'Neil,Cara,H1,Archery,Archery,confirmed\n" +
            "1,North,7,Pathway to Adventure,Diaz,Dan,B,Nature,Basketweaving,approved\n" +
            "1,North,7,Pathway to Adventure,Diaz,Dan,B,Archery,Archery,approved\n" +
            "1,North,12,North East Illinois,Jones,Bob,H2,Archery,Archery,cancelled\n";

        /// <summary>Office start signed on as setup, with the given files imported in turn; ends on the main menu.</summary>
        static DeviceScreen Office(out string dir, params string[] csvs)
        {
            // Types are matched to the CSVs by position, so callers must pass them in this order.
            // A fourth CSV would index past the array.
            string[] types = { "Setup", "Roster", "Classes" };
            // A new temp folder means a new database, since Program puts the database in the
            // storage folder. The folder is passed back so tests can write import files there or
            // read reports from it.
            dir = DeviceScreen.NewStorage();
            return DeviceScreen.Office(dir, csvs.Select((csv, i) => (types[i], csv)).ToArray());
        }

        [Fact]
        public void Setup_import_fills_the_setup_screens_and_its_staff_sign_on_at_their_role_level()
        {
            using var office = Office(out _, SetupCsv);
            office.Do("tap Setup");
            // The camp row added by the Setup file shows on the Camps list.
            Assert.Contains("Row 0: North", office.Do("tap Camps"));
            office.Do("back");
            // The ISO dates from the file show as MM/dd/yyyy: 2024-06-09 becomes 06/09/2024.
            Assert.Contains("Row 1: Week 2 | 06/09/2024 | 06/15/2024", office.Do("tap Weeks"));
            office.Do("back");
            Assert.Contains("Row 1: Nature | North", office.Do("tap Areas"));
            office.Do("back");
            Assert.Contains("kim | Kim | Lee", office.Do("tap Staff"));
            office.Do("back");
            office.Do("tap Advancements");
            // A quoted cell keeps its comma and doubled quotes; a quote inside a plain cell is kept.
            string adv = office.Do("tap Archery");
            Assert.Contains("Row 0: 1 | Safety, \"range\" rules", adv);
            Assert.Contains("Row 1: 2 | Shoot at 48\" target", adv);
            office.Do("back");
            office.Do("back");
            office.Do("back");
            // Signs off, then signs on as the imported Camp Director; the header shows the
            // signed-on name.
            office.Do("tap Sign Off");
            office.Do("tap Sign On");
            Assert.Contains("Header: kim", office.SignOn("kim", "kimpw"));
            // At Camp Director level the Administrative page offers Backup.
            Assert.Contains("Button: Backup", office.Do("tap Administrative"));
            office.Do("back");
            office.Do("tap Sign Off");
            office.Do("tap Sign On");
            office.SignOn("al", "alpw");
            // Program Area Director is level 40, below Backup's 50.
            Assert.DoesNotContain("Button: Backup", office.Do("tap Administrative"));
        }

        [Fact]
        public void Roster_import_adds_the_weeks_troops_and_youth_and_makes_it_the_current_week()
        {
            // DeviceScreen.Office returns on the main menu, so Last is the menu screen. Its header
            // shows that the roster import made Week 1 the current week.
            using var office = Office(out _, SetupCsv, RosterCsv);
            Assert.Contains("Header: Setup | Week 1", office.Last);
            office.Do("tap Troops, Scouts, Advancements");
            string troops = office.Do("tap Troops");
            // A troop label is the troop number plus its council's initials: 12 with North East
            // Illinois gives "12 NEI", and 7 with Pathway to Adventure gives "7 PtA".
            Assert.Contains("Row 0: 12 NEI", troops);
            Assert.Contains("Row 1: 7 PtA", troops);
            // Troop 99 is only in the Week 2 row, which the Week 1 import leaves out.
            Assert.DoesNotContain("99", troops);
            office.Do("back");
            string scouts = office.Do("tap All Scouts");
            Assert.Contains("12 NEI | Cara O'Neil", scouts);
            Assert.Contains("7 PtA | Dan Diaz", scouts);
            // The Adult row is not listed as a scout.
            Assert.DoesNotContain("Ann Smith", scouts);
        }

        [Fact]
        public void Classes_import_asks_about_an_unknown_badge_and_Yes_imports_the_rest()
        {
            // Only Setup and Roster are imported here, so the Classes import can be run by hand
            // and its prompt checked, instead of DeviceScreen.Office answering Yes to it.
            using var office = Office(out string dir, SetupCsv, RosterCsv);
            office.Do("tap Setup");
            office.Do("tap Import");
            // The unknown badge is named in the prompt before anything is stored.
            Assert.Contains("Alert: Continue? | Will skip unknown advancements: Basketweaving.", office.Import(dir, "Classes", ClassesCsv));
            // After Yes, the statistics alert gives the counts.
            Assert.Contains("3 Advancements\n6 Advancement Requirements", office.Do("answer Yes"));
            office.Do("answer OK");
            office.Do("back");
            string classes = office.Do("tap Classes");
            // Class names join camp, area, badge and block: North, Archery, Archery and A give
            // "North Archery Archery A".
            Assert.Contains("North | Archery | Archery | North Archery Archery A", classes);
            Assert.Contains("North Archery Archery B", classes);
            // The cancelled H2 row made no class.
            Assert.DoesNotContain("H2", classes);
            office.Do("back");
            Assert.Contains("Row 0: North | Archery | Archery", office.Do("tap Advancements offered by Area"));
        }

        [Fact]
        public void Roster_import_without_the_optional_Council_column_keys_the_troops_by_number()
        {
            // A six-column roster with no Council column; the troop label is then just "12", with
            // no initials.
            using var office = Office(out _, SetupCsv, "Week,Camp,Troop,Troop Email,Last Name,First Name\n1,North,12,a@t12.org,Jones,Bob\n");
            office.Do("tap Troops, Scouts, Advancements");
            Assert.Contains("Row 0: 12 | Bob Jones", office.Do("tap All Scouts"));
        }

        [Fact]
        public void Report_needs_count_only_the_children_of_a_counted_requirement_not_requirement_10()
        {
            // Climbing's requirement 1 needs two of its children, 1.a and 1.b. Enumerable.Range(2,
            // 9) adds the top-level requirements 2 through 10.
            string climbing = "Table,Advancement,Name,Revision,HasFee\nAdvancement,,Climbing,2024,0\n" +
                "Table,AdvancementRequirement,Name,Advancement,IsOfferedAtCamp,NumberNeeded,Title\n" +
                "AdvancementRequirement,,1,Climbing,1,2,Do two\nAdvancementRequirement,,1.a,Climbing,1,0,Knots\nAdvancementRequirement,,1.b,Climbing,1,0,Belay\n" +
                string.Concat(Enumerable.Range(2, 9).Select(n => "AdvancementRequirement,," + n + ",Climbing,1,0,Step " + n + "\n"));
            // Dan Diaz's Basketweaving row becomes a Climbing row in the Archery area, so every
            // badge in the classes file is now known.
            using var office = Office(out _, SetupCsv + climbing, RosterCsv, ClassesCsv.Replace("B,Nature,Basketweaving", "B,Archery,Climbing"));
            office.Do("tap Troops, Scouts, Advancements");
            office.Do("tap Scout Advancements");
            office.Do("tap Climbing");
            // The regex finds the id of the switch on the 1.a line, and toggling it marks 1.a.
            office.Do("toggle " + Regex.Match(office.Last, @"1\.a \| Knots .*\[(\d+)\] Switch").Groups[1].Value);
            office.Do("back");
            office.Do("back");
            office.Do("tap Reporting");
            // Expected: 1.a done; still needed are 1.b (the other child of 1), 10 (kept apart from
            // requirement 1's children even though it starts with "1"), and 2-9 run together as a
            // range.
            Assert.Contains("7 PtA | Dan Diaz | Climbing | 1.a | 1.b,10,2-9 |", office.Do("tap Produce Report"));
        }

        [Fact]
        public void Reports_show_on_screen_for_all_troops_or_one_and_a_row_opens_the_scouts_advancement()
        {
            using var office = Office(out _, SetupCsv, RosterCsv, ClassesCsv);
            office.Do("tap Administrative");
            office.Do("tap Reporting");
            string all = office.Do("tap Produce Report");
            // Default report, all troops: troop, scout, badge, then None and All, then the class.
            Assert.Contains("12 NEI | Bob Jones | Archery | None | All | North Archery Archery A", all);
            Assert.Contains("7 PtA | Dan Diaz | Archery", all);
            // Tapping a report row opens that scout's advancement page, with the Picker Scout set
            // to that scout.
            Assert.Contains("Picker Scout: Bob Jones | Cara O'Neil | Dan Diaz -> Cara O'Neil", office.Do("tap Cara O'Neil"));
            office.Do("back");
            office.Do("back");
            // Switching to a single troop and picking 7 PtA limits the next report to that troop.
            office.Do("toggle " + office.Id("Switch Single Troop"));
            office.Do("pick " + office.Id("Picker Troop") + " 7 PtA");
            string one = office.Do("tap Produce Report");
            Assert.Contains("7 PtA | Dan Diaz", one);
            Assert.DoesNotContain("Bob Jones", one);
            office.Do("back");
            // The Class_Rosters report lists class, then scout, then troop.
            office.Do("pick " + office.Id("Picker Report Type") + " Class_Rosters");
            Assert.Contains("North Archery Archery H1 | Cara O'Neil | 12 NEI", office.Do("tap Produce Report"));
        }

        [Fact]
        public void Class_advancement_moves_a_scout_from_the_other_class_and_stamps_the_move()
        {
            using var office = Office(out _, SetupCsv, RosterCsv, ClassesCsv);
            // Choosing North Archery as the current area makes Class Advancement list that area's
            // classes.
            office.ChangeProgramArea("North Archery");
            office.Do("tap Class Advancement");
            office.Do("tap North Archery Archery B");
            office.Do("tap Add Scout");
            // Bob Jones was imported into the block A class; adding him to block B moves him.
            Assert.Contains("Bob Jones", office.Do("tap Bob Jones"));
            office.Do("back");
            office.Do("back");
            office.Do("back");
            office.Do("tap Troops, Scouts, Advancements");
            office.Do("tap Scout Advancements");
            // His advancement page now names the block B class.
            Assert.Contains("-> North Archery Archery B", office.Do("tap Bob Jones"));
            // The move is stamped with the signed-on user's name.
            Assert.Contains("Label: Setup User", office.Last);
        }

        [Fact]
        public void Csv_and_rtf_reports_are_written_in_the_storage_folder()
        {
            using var office = Office(out string dir, SetupCsv, RosterCsv, ClassesCsv);
            // The area's camp director, with a name longer than the class roster's columns.
            office.ChangeProgramArea("North Archery");
            office.Do("back");
            office.Do("tap Setup");
            office.Do("tap Staff");
            office.Do("tap kim");
            // Type looks up the LastName entry on the current staff page and fills it in.
            office.Type("Entry LastName:", "Featherstonehaugh-Worthington");
            office.Do("tap Save");
            office.Do("back");
            office.Do("back");
            office.Do("tap Administrative");
            office.Do("tap Reporting");
            // Csv output writes Advancement.csv into the storage folder, not to the screen.
            office.Do("pick " + office.Id("Picker Output Type") + " Csv");
            office.Do("tap Produce Report");
            // The None and All cells are written quoted, each with a leading space.
            Assert.Contains("12 NEI,Bob Jones,Archery,\" None\",\" All\",North Archery Archery A", File.ReadAllText(Path.Combine(dir, "Advancement.csv")));
            office.Do("pick " + office.Id("Picker Output Type") + " Rtf");
            office.Do("pick " + office.Id("Picker Report Type") + " Class_Rosters");
            office.Do("tap Produce Report");
            // Rtf output of Class_Rosters writes ClassRosters.rtf to the same folder.
            string rtf = File.ReadAllText(Path.Combine(dir, "ClassRosters.rtf"));
            Assert.StartsWith(@"{\rtf1", rtf);
            Assert.Contains("Camp Lakeside", rtf);
            // " +" allows the padding spaces between the class column and the scout column.
            Assert.Matches("North Archery Archery B +Dan Diaz", rtf);
            // The long last name appears whole after the Camp Director label.
            Assert.Contains("Camp Director: Kim Featherstonehaugh-Worthington", rtf);
        }

        [Fact]
        public void Error_log_lists_the_newest_entry_first_and_backup_shows_the_database_path()
        {
            string dir = DeviceScreen.NewStorage();
            // An error log written before the device starts. Each entry begins with a date stamp
            // and a colon. The second entry runs onto an indented "at" line.
            File.WriteAllText(Path.Combine(dir, "RtTrace.txt"), "06/01/2024 09:00:00: older\n06/02/2024 10:00:00: System.Exception: newer\n   at Somewhere\n");
            // Started directly instead of through DeviceScreen.Office, so nothing is imported and
            // only the seeded setup user exists.
            using var office = new DeviceScreen(dir, "UWP");
            office.Do("tap Sign On");
            office.SignOn("setup", "setup");
            office.Do("tap Administrative");
            string log = office.Do("tap View Error Log");
            // Newest entry first: the 06/02 entry is row 0.
            Assert.Contains("Row 0: 06/02/2024 10:00:00 | System.Exception: newer", log);
            Assert.Contains("Row 1: 06/01/2024 09:00:00 | older", log);
            // The detail view joins the continuation line onto the message.
            Assert.Contains("newer at Somewhere", office.Do("tap " + office.Id("06/02/2024")));
            office.Do("back");
            office.Do("back");
            // The backup page names the database file in the storage folder, where Program points
            // the documents folder.
            Assert.Contains(Path.Combine(dir, "CampTrackSQLite.db3"), office.Do("tap Backup"));
        }

        [Fact]
        public void Import_without_a_file_or_with_an_unknown_camp_says_so_and_keeps_nothing()
        {
            using var office = Office(out string dir, SetupCsv);
            office.Do("tap Setup");
            office.Do("tap Import");
            // Tapping Import Data before any file is picked brings up this alert.
            Assert.Contains("Alert: File Selection is required", office.Do("tap Import Data"));
            office.Do("answer OK");
            // South is not a camp in SetupCsv, and the import ends in this error alert.
            Assert.Contains("Alert: Error creating data | Object reference not set to an instance of an object.",
                office.Import(dir, "Roster", RosterCsv.Replace(",North,", ",South,")));
            office.Do("answer OK");
            // Nothing of the failed roster was kept: the right file imports without a duplicate.
            Assert.Contains("2 Troops\n3 Scouts", office.Import(dir, "Roster", RosterCsv));
            // Picking again and cancelling leaves no file chosen.
            office.Do("answer OK");
            office.Do("tap Select File");
            // "cancel" answers the path prompt with Cancel, so PickFile returns null.
            office.Do("cancel");
            // The file picked for the last import is no longer kept.
            Assert.Contains("Alert: File Selection is required", office.Do("tap Import Data"));
        }
    }
}
