/*
 * Runs the office setup screens end to end: records are added, edited, refused or flagged deleted.
 * Each test starts a fresh device through Office, and with data it first imports SetupCsv through
 * the Import page. Steps go through Run, which turns each "verb label|value" step into a command
 * with the control's id taken from the screen shown at that moment. Because of this, a label must
 * be on the screen left by the step before it. Several tests sign on as the imported Program Area
 * Directors to check permission limits against the seeded setup user.
 */
using System.IO;
using Xunit;

namespace CampTrack.Tests
{
    /// <summary>
    /// The office setup jobs (issue 5), each from the office start, signed on as setup.
    /// </summary>
    public class OfficeSetupTests
    {
        /// <summary>A camp, an area synched once, a week, two advancements and two level-40 staff.</summary>
        const string SetupCsv = @"Table,Camp,Name,Director
Row,,Pine Hill,Setup
Table,ProgramArea,Name,Camp,LastSynchTime
Row,,Aquatics,Pine Hill,2026-06-15 16:30
Table,Week,Name,StartDate,EndDate
Row,,Week 1,2026-06-14,2026-06-20
Table,Advancement,Name,Revision,HasFee
Row,,Swimming,2024,0
Table,AdvancementRequirement,Name,Advancement,IsOfferedAtCamp,NumberNeeded,Title,Description
Row,,1,Swimming,1,0,Safety,Explain safe swim defense
Table,Advancement,Name,Revision,HasFee
Row,,Archery,2023,0
Table,AdvancementRequirement,Name,Advancement,IsOfferedAtCamp,NumberNeeded,Title,Description
Row,,1,Archery,1,0,Rules,State the range rules
Table,Staff,Name,FirstName,LastName,Password,Role
Row,,Morgan,Morgan,Lee,pw1,Program Area Director
Row,,Alex,Alex,Kim,pw2,Program Area Director
";

        /// <summary>
        /// Starts the office signed on as setup; with data, Import → Setup loads SetupCsv first.
        /// Ends on the main menu.
        /// </summary>
        static DeviceScreen Office(bool data = false, string storage = null)
        {
            // A caller passes its own folder only to reuse one database across two starts.
            storage ??= DeviceScreen.NewStorage();
            // With no files, DeviceScreen.Office signs on as setup and returns on the main menu.
            var office = DeviceScreen.Office(storage);
            if (data)
            {
                Run(office, "tap Setup", "tap Import");
                // "2 Staffs" in the statistics confirms both staff rows were read. The Setup type
                // skips the week picker.
                Assert.Contains("2 Staffs", office.Import(storage, "Setup", SetupCsv));
                // OK closes the statistics alert, Cancel leaves the Import page, and back leaves
                // Setup, which ends on the main menu.
                Run(office, "answer OK", "tap Cancel", "back");
            }
            return office;
        }

        /// <summary>
        /// Runs screen commands. In "verb label|value" the label is replaced by the id of its
        /// control on the screen at that moment.
        /// </summary>
        static string Run(DeviceScreen screen, params string[] steps)
        {
            foreach (string step in steps)
            {
                // For "type Entry Name:|lakeside", space is 4 and bar is 16. The label step[5..16]
                // is "Entry Name:", and the command sent is "type <id> lakeside". A step with no
                // bar is sent unchanged.
                int bar = step.IndexOf('|'), space = step.IndexOf(' ');
                // The label runs from the first space up to the first bar, and everything after
                // the bar is the value, spaces included.
                screen.Do(bar < 0 ? step : step[..space] + " " + screen.Id(step[(space + 1)..bar]) + " " + step[(bar + 1)..]);
            }
            // The screen after the final step, so a test can check it straight away.
            return screen.Last;
        }

        [Fact]
        public void Camps_are_added_edited_and_flagged_deleted()
        {
            using var office = Office();
            // The name typed as "lakeside" is listed as "Lakeside", and later names in this file
            // show the same capitalisation.
            Assert.Contains("Row 0: Lakeside", Run(office, "tap Setup", "tap Camps", "tap Add Camp", "type Entry Name:|lakeside", "pick Picker Director:|Setup", "tap Save"));
            string camp = Run(office, "tap Lakeside", "type Entry Name:|Lakeside Camp", "pick Picker Director:|Welvavel", "tap Save", "tap Lakeside Camp");
            // A picker line lists its options, then "->" and the chosen one.
            Assert.Contains("Picker Director: Welvavel | Setup -> Welvavel", camp);
            Assert.Contains("Label: Lakeside:", camp);
            // A camp flagged as deleted stays on the list, marked with the deleted image.
            Assert.Contains("Row 0: Lakeside Camp | Image: deleted.png", office.Do("tap Flag this Camp as Deleted"));
        }

        [Fact]
        public void Weeks_refuse_an_end_before_the_start_and_a_duplicate_name()
        {
            using var office = Office();
            // An end date before the start date.
            Run(office, "tap Setup", "tap Weeks", "tap Add Week", "type Entry Name:|week 1", "date DatePicker Start:|2026-06-14", "date DatePicker End:|2026-06-10", "tap Save");
            Assert.Contains("Alert: Date Range must be ascending", office.Last);
            // The first week typed as "week 1" saved as "Week 1", so a new "Week 1" is refused as
            // a duplicate.
            Run(office, "answer OK", "date DatePicker End:|2026-06-20", "tap Save", "tap Add Week", "type Entry Name:|Week 1", "tap Save");
            Assert.Contains("Alert: Duplicate Name", office.Last);
            // After OK the same form stays open; renaming it and giving it new dates saves it as a
            // second week.
            string weeks = Run(office, "answer OK", "type Entry Name:|Week 2", "date DatePicker Start:|2026-06-21", "date DatePicker End:|2026-06-27", "tap Save");
            Assert.Contains("Row 0: Week 1 | 06/14/2026 | 06/20/2026", weeks);
            Assert.Contains("Row 1: Week 2 | 06/21/2026 | 06/27/2026", weeks);
        }

        [Fact]
        public void Areas_are_keyed_by_camp_and_name_and_refuse_a_short_name()
        {
            // Data is needed for the Pine Hill camp.
            using var office = Office(true);
            // A one-letter name is below the two-character minimum.
            Run(office, "tap Setup", "tap Areas", "tap Add Area", "type Entry Name:|A", "pick Picker Camp:|Pine Hill", "tap Save");
            Assert.Contains("Alert: Name is required and must be at least 2 characters", office.Last);
            // The camp picked before the refusal is still set when the corrected name is saved.
            Assert.Contains("Scoutcraft | Pine Hill", Run(office, "answer OK", "type Entry Name:|scoutcraft", "tap Save"));
            // The area's label joins the camp name and the area name.
            Assert.Contains("Label: Pine Hill Scoutcraft:", office.Do("tap Scoutcraft"));
        }

        [Fact]
        public void Staff_are_added_and_edited_within_the_level_and_the_Setup_user_is_retired()
        {
            // No import: only the seeded setup user exists.
            using var office = Office();
            // The seeded Setup holds the name; the corrected name then saves.
            Run(office, "tap Setup", "tap Staff", "tap Add Staff", "type Entry Name:|setup", "type Entry FirstName:|alex", "type Entry LastName:|kim",
                "type Entry Password:|pw2", "type Entry Re-Enter:|pw2", "pick Picker Permission Level:|Program Area Director", "tap Save");
            Assert.Contains("Alert: Name already in use", office.Last);
            // After the rename the new staff row saves; editing it, the typed "kimura" is listed
            // as "Kimura".
            Run(office, "answer OK", "type Entry Name:|Alex", "tap Save", "tap Alex", "type Entry LastName:|kimura", "tap Save");
            Assert.Contains("Row 0: Alex | Alex | Kimura", office.Last);
            // Alex (40) may not make a Camp Director (50).
            office.Do("back");
            // Leaves the staff list and signs on as the new Program Area Director.
            office.Do("tap Sign Off/On");
            office.SignOn("Alex", "pw2");
            Run(office, "tap Staff", "tap Add Staff", "type Entry Name:|Casey", "type Entry FirstName:|Casey", "type Entry LastName:|Doe",
                "type Entry Password:|pw3", "type Entry Re-Enter:|pw3", "pick Picker Permission Level:|Camp Director", "tap Save");
            // The alert text is checked exactly as the app shows it.
            Assert.Contains("Alert: You cannot raise premission level above your own", office.Last);
            // Nor lower Setup (50) to his own level and give it his password.
            Run(office, "answer OK", "tap Cancel", "tap Setup", "pick Picker Permission Level:|Program Area Director",
                "type Entry Password:|mine", "type Entry Re-Enter:|mine", "tap Save");
            Assert.Contains("Alert: Your permission level is not high enough to update this entry", office.Last);
            Run(office, "answer OK", "tap Cancel", "back", "tap Sign Off/On");
            office.SignOn("setup", "setup");
            // Setup flags its own record as deleted, and the main menu drops its setup-user
            // notice.
            string menu = Run(office, "tap Staff", "tap Setup", "tap Flag this Staff as Deleted", "back", "back");
            Assert.DoesNotContain("Database contains a setup user", menu);
            Run(office, "tap Sign Off", "tap Sign On");
            // The flagged user can no longer sign on.
            Assert.Contains("Alert: User is flagged as deleted", office.SignOn("setup", "setup"));
        }

        [Fact]
        public void The_seeded_reservation_is_edited_and_saved()
        {
            using var office = Office();
            // No import: the reservation being edited is the seeded one.
            Run(office, "tap Setup", "tap Reservation", "type Entry Name:|Camp Pine", "type Entry Council:|Mountain Council", "type Entry Address1:|1 Lake Rd",
                "pick Picker Director:|Setup", "tap Save");
            string reservation = office.Do("tap Reservation");
            // The page title shows the saved name followed by the page type in brackets.
            Assert.Contains("=== Camp Pine [ReservationItem]", reservation);
            Assert.Contains("Entry Council: Mountain Council", reservation);
            Assert.Contains("Entry Address1: 1 Lake Rd", reservation);
            Assert.Contains("Picker Director: Welvavel | Setup -> Setup", reservation);
        }

        [Fact]
        public void Advancement_fee_and_lesson_days_save_and_Morgan_edits_and_speaks_a_requirement()
        {
            using var office = Office(true);
            Run(office, "tap Setup", "tap Advancements", "tap Swimming");
            // Turns the advancement's fee switch on.
            office.Do("toggle " + office.Id("Switch Has fee?:"));
            // The first stepper's id; the second stepper has the next id.
            int hour = int.Parse(office.Id("Stepper:"));
            Run(office, $"step {hour} 2", $"step {hour + 1} 3", "tap Save");
            string advancement = office.Do("tap Swimming");
            Assert.Contains("Switch Has fee?: on", advancement);
            // Both steppers take 0 to 7. Matching the day list shown later, which starts with N/A
            // then Mon, a value of 2 reads Tue and 3 reads Wed.
            Assert.Matches(@"Safety \| \[\d+\] Stepper: 2 \(0..7\) \| Tue \| \[\d+\] Stepper: 3 \(0..7\) \| Wed", advancement);
            // The setup user's main menu has no Requirements button; the Program Area Director's
            // does.
            Assert.DoesNotContain("Button: Requirements", Run(office, "tap Cancel", "back"));
            office.Do("tap Sign Off/On");
            office.SignOn("Morgan", "pw1");
            Run(office, "tap Requirements", "tap Rules", "pick Picker Hour Plan Day:|Thu", "type Entry Title:|Range rules");
            // Speak prints the requirement's number, its edited title and its description.
            Assert.Contains("[speaking] 1. Range rules. State the range rules", office.Do("tap Speak"));
            // Saving returns to the requirements list, which now shows the new title.
            Assert.Contains("Row 0: Archery | 1 | Range rules", office.Do("tap Save"));
            Assert.Contains("Picker Hour Plan Day: N/A | Mon | Tue | Wed | Thu | Fri | Sat | Sun -> Thu", office.Do("tap Range rules"));
        }

        [Fact]
        public void Classes_are_added_with_time_slots_and_flagged_deleted()
        {
            using var office = Office(true);
            // The day and time pickers come straight after the advancement picker, in id order.
            Run(office, "tap Setup", "tap Classes", "tap Add Class", "type Entry Name:|Swim AM", "pick Picker Program Area:|Pine Hill Aquatics", "pick Picker Advancement:|Swimming");
            int day = int.Parse(office.Id("Picker Advancement:")) + 1;
            // Sets day, hour and the minute picker at day+3 and day+4, leaving id day+2 unchanged.
            Run(office, $"pick {day} Mon", $"pick {day + 1} 09", $"pick {day + 3} 10", $"pick {day + 4} 30", "tap Save");
            Assert.Contains("Row 0: Pine Hill | Aquatics | Swimming | Swim AM", office.Last);
            string slot = office.Do("tap Swim AM");
            // The saved slot replaces the picker defaults Sat, 23 and 55.
            Assert.Contains("Sat -> Mon", slot);
            Assert.Contains("23 -> 09", slot);
            Assert.Contains("55 -> 30", slot);
            // A flagged class stays listed with the deleted image.
            Assert.Contains("Swim AM | Image: deleted.png", office.Do("tap Flag this Class as Deleted"));
        }

        [Fact]
        public void Advancements_are_linked_to_an_area_and_flagged_deleted()
        {
            using var office = Office(true);
            // Links the Swimming advancement to the Aquatics area of Pine Hill.
            Run(office, "tap Setup", "tap Advancements offered by Area", "tap Add Area Adv.", "pick Picker Program Area:|Pine Hill Aquatics", "pick Picker Advancement:|Swimming", "tap Save");
            Assert.Contains("Row 0: Pine Hill | Aquatics | Swimming", office.Last);
            Assert.Contains("Label: Pine Hill Aquatics Swimming:", office.Do("tap Swimming"));
            Assert.Contains("Swimming | Image: deleted.png", office.Do("tap Flag this Area Advancement as Deleted"));
        }

        [Fact]
        public void A_raised_permission_level_refuses_a_lower_user()
        {
            using var office = Office(true);
            // Raises the level required for "Setup Camp Staff Save" to Camp Director.
            Run(office, "tap Setup", "tap Permission Levels", "tap Setup Camp Staff Save", "pick Picker Level Required:|Camp Director", "tap Save");
            Assert.Contains("Setup Camp Staff Save | Camp Director", office.Last);
            Run(office, "back", "tap Sign Off/On");
            office.SignOn("Morgan", "pw1");
            // Morgan (40) no longer gets Save on the staff editor.
            Assert.DoesNotContain("Toolbar: Save", Run(office, "tap Staff", "tap Add Staff"));
        }

        [Fact]
        public void Troops_and_scouts_are_added_for_the_current_week()
        {
            using var office = Office(true);
            // The week is chosen first so that the troop and scout are added for Week 1.
            Run(office, "tap Administrative", "tap Change Week", "pick Picker New Week:|Week 1", "tap Save", "back", "tap Troops, Scouts, Advancements", "tap Troops",
                "tap Add Troop", "type Entry Number:|T101", "type Entry Full Name:|Troop 101", "pick Picker Camp:|Pine Hill", "tap Save");
            Assert.Contains("Row 0: T101", office.Last);
            Run(office, "back", "tap All Scouts", "tap Add Scout", "type Entry First Name:|jamie", "type Entry Last Name:|rivera", "tap Save");
            // A scout without a troop is refused.
            Assert.Contains("Alert: Troop is required", office.Last);
            // The scout row shows the troop, the capitalised full name and the last name.
            Assert.Contains("T101 | Jamie Rivera | Rivera", Run(office, "answer OK", "pick Picker Troop:|T101", "tap Save"));
            Assert.Contains("Label: T101 Week 1 Jamie Rivera:", office.Do("tap Jamie Rivera"));
            // The troop's page lists its scouts.
            Assert.Contains("Row 0: Jamie Rivera", Run(office, "tap Cancel", "back", "tap Troops", "tap T101"));
            // The troop's advancement list opens its own page type.
            Assert.Contains("[ScoutAdvancementListTroop]", office.Do("tap Troop Advancement List"));
        }

        [Fact]
        public void The_chosen_week_and_area_show_in_the_header_and_survive_a_restart()
        {
            string storage = DeviceScreen.NewStorage();
            // Disposing the first device sends quit and waits for it to exit before the second
            // start uses the same storage.
            using (var office = Office(true, storage))
            {
                Run(office, "tap Administrative", "tap Change Week", "pick Picker New Week:|Week 1", "tap Save");
                Assert.Contains("Header: Setup | Week 1", office.Last);
                Run(office, "back", "tap Program Areas", "tap Change Program Area", "pick Picker New Program Area:|Pine Hill Aquatics", "tap Save");
                Assert.Contains("Header: Setup | Week 1 | Pine Hill Aquatics", office.Last);
            }
            using var again = new DeviceScreen(storage, "UWP");
            // The new start opens with the saved week and area already in the header.
            Assert.Contains("Header: Setup | Week 1 | Pine Hill Aquatics", again.Last);
        }

        [Fact]
        public void Area_synch_status_lists_the_areas_with_their_last_synch()
        {
            using var office = Office(true);
            // The file's LastSynchTime 2026-06-15 16:30 shows as "06-15-26 04:30", in a 12-hour
            // form with no AM or PM.
            Assert.Contains("Row 0: Aquatics | Pine Hill | 06-15-26 04:30", Run(office, "tap Administrative", "tap Area Synch Status"));
        }

        [Fact]
        public void Alex_opens_the_progress_grid_and_an_entry_shows_its_value()
        {
            using var office = Office(true);
            // The setup user's main menu has no Progress Entry Grid.
            Assert.DoesNotContain("Progress Entry Grid", office.Last);
            Run(office, "tap Sign Off", "tap Sign On");
            office.SignOn("Alex", "pw2");
            string grid = office.Do("tap Progress Entry Grid");
            // The first grid row ends in an empty entry.
            Assert.Contains("Row 0: Reading idea, details % accuracy | 82 | 79 | [3] Entry: ", grid);
            // The typed value shows in that entry.
            Assert.Contains("Entry: 85", Run(office, "type Entry:|85"));
        }
    }
}
