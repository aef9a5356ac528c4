/*
 * Tests exercise tablet initialization, the week load and two-phase synchronization against a real
 * camp-server process. The server runs over the office's own database file. Office() imports the
 * data, then starts that process and keeps it in the server field for Dispose to stop. Office()
 * must run before a tablet taps Continue, because the tablet contacts the server as soon as it
 * confirms. The helpers chain in order: InitializePage signs on the setup user and types the
 * address, Load initializes and loads a week, and Synchronize runs both phases. LoadAndSynchronize
 * runs them together.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace CampTrack.Tests
{
    /// <summary>
    /// Initialize Tablet, Load Tablet for Week and Synchronize between an office start, the camp
    /// server (stubs/CampServer, on 127.0.0.1:8129: only this class uses that port) and a tablet.
    /// </summary>
    public class SyncTests : IDisposable
    {
        /// <summary>
        /// Only Office() sets this, so it stays null in the bad-address test and Dispose skips it
        /// there.
        /// </summary>
        Process server;

        /// <summary>
        /// The office signs on and imports a camp, week, area, staff member Robin (password arrow),
        /// advancement, requirements, class and area link, then a roster and class enrolments;
        /// the camp server is started over its database.
        /// </summary>
        DeviceScreen Office()
        {
            string storage = DeviceScreen.NewStorage();
            // Each "Table" line lists a table's columns, and the "Row" lines after it fill them.
            // Later steps refer to the Main camp's Archery area as "Main Archery". The two
            // requirement rows are why the week load counts 2 scouts × 2 requirements = 4 scout
            // requirements.
            string setup = "Table,Camp,Name,Director\nRow,,Main,Jane\n" +
                "Table,Week,Name,StartDate,EndDate\nRow,,Week 1,2025-06-01,2025-06-07\nTable,ProgramArea,Name,Camp\nRow,,Archery,Main\n" +
                "Table,Staff,Name,FirstName,LastName,Password,Role\nRow,,Robin,Robin,Hood,arrow,Program Area Director\n" +
                "Table,Advancement,Name,Revision,HasFee\nRow,,Archery,2024,0\n" +
                "Table,AdvancementRequirement,Name,Advancement,IsOfferedAtCamp,NumberNeeded,Title\nRow,,1,Archery,1,0,Safety\nRow,,2,Archery,1,0,Shooting\n" +
                "Table,ProgramAreaClass,Name,ProgramArea,Advancement,Time1Day\nRow,,Main Archery Archery A,Main Archery,Archery,Mon\n" +
                "Table,ProgramAreaAdvancement,ProgramArea,Advancement\nRow,,Main Archery,Archery\n";
            // Two youths in the same troop 101 give the load's "1 Troops" and "2 Scouts".
            string roster = "Week,Camp,Troop,Council,Troop Email,Last Name,First Name,Youth\n" +
                "1,Main,101,Blue Lake,a@b.org,Smith,Sam,Youth\n1,Main,101,Blue Lake,a@b.org,Jones,Jo,Youth\n";
            // Both scouts take Archery in block A, which yields the two scout advancements counted
            // by the week load.
            string classes = "Week,Camp,Troop,Council,Last Name,First Name,Block,Area,Badge\n" +
                "1,Main,101,Blue Lake,Smith,Sam,A,Archery,Archery\n1,Main,101,Blue Lake,Jones,Jo,A,Archery,Archery\n";
            var office = DeviceScreen.Office(storage, ("Setup", setup), ("Roster", roster), ("Classes", classes));
            server = DeviceScreen.Run(Path.Combine(DeviceScreen.Root, "stubs/CampServer/bin", DeviceScreen.Configuration,
                "net10.0/CampServer.dll"), "--db", Path.Combine(storage, "CampTrackSQLite.db3"));
            // Blocking on the first output line means tablets connect only once the server reports
            // that it is listening.
            Assert.Contains("listening", server.StandardOutput.ReadLine());
            // The rest of the redirected output keeps being read in the background so a full pipe
            // cannot stall the server.
            _ = server.StandardOutput.ReadToEndAsync();
            return office;
        }

        /// <summary>A new tablet whose setup user opens Setup → Initialize Tablet and types the address.</summary>
        static DeviceScreen InitializePage(string ip)
        {
            var tablet = new DeviceScreen(DeviceScreen.NewStorage());
            tablet.Do("tap Sign Off/On");
            tablet.SignOn("setup", "setup");
            tablet.Do("tap Setup");
            tablet.Do("tap Initialize Tablet");
            // Continue is left to the caller so the address test can see the refusal of a bad
            // address.
            tablet.Type("Entry IP Address:", ip);
            return tablet;
        }

        /// <summary>Initialize, Robin signs on, and Load Tablet for Week for Main Archery, Week 1.</summary>
        static string Load(DeviceScreen tablet)
        {
            // Continue, Yes to confirm and OK to close the completion alert. Initialization signs
            // the setup user off, so Robin must sign on next.
            tablet.Do("tap Continue");
            tablet.Do("answer Yes");
            tablet.Do("answer OK");
            tablet.SignOn("Robin", "arrow");
            tablet.Do("pick " + tablet.Id("Picker Program Area") + " Main Archery");
            tablet.Do("pick " + tablet.Id("Picker Week") + " Week 1");
            tablet.Do("tap Continue");
            // Returns the week-load completion screen; callers on the synch path still have to
            // close its alert.
            return tablet.Do("answer Yes");
        }

        static string Synchronize(DeviceScreen tablet)
        {
            tablet.Do("tap Synchronize");
            // Phase 1's result appears after Continue and phase 2's after OK. They are joined so
            // callers can check both, and split on "Phase 2" when needed.
            string phase1 = tablet.Do("tap Continue");
            return phase1 + tablet.Do("answer OK");
        }

        /// <summary>Load, back on the program-area menu, and Synchronize: the two phases' screens.</summary>
        static string LoadAndSynchronize(DeviceScreen tablet)
        {
            Load(tablet);
            // Closes the week-load alert and goes back to the program-area menu, where Synchronize
            // is.
            tablet.Do("answer OK");
            tablet.Do("back");
            return Synchronize(tablet);
        }

        [Fact]
        public void Initialize_tablet_takes_the_office_setup_then_signs_off_for_the_load()
        {
            using var office = Office();
            using var tablet = InitializePage("127.0.0.1");
            tablet.Do("tap Continue");
            string done = tablet.Do("answer Yes");
            Assert.Contains("Alert: Tablet Initialization Complete", done);
            Assert.Contains("1 Program Areas, \n4 Staffs.", done.Replace("\r", ""));
            Assert.Contains("[Signon]", done);
            // An empty header on the sign-on page shows the setup user was signed off by
            // initialization.
            Assert.Contains("[1] Header: \n", done.Replace("\r", ""));
            tablet.Do("answer OK");
            string load = tablet.SignOn("Robin", "arrow");
            Assert.Contains("[LoadTabletForWeek]", load);
            Assert.Contains("Picker Program Area: Main Archery", load);
            Assert.Contains("Picker Week: Week 1", load);
        }

        [Fact]
        public void Load_tablet_for_week_brings_troops_scouts_and_enrolments()
        {
            using var office = Office();
            using var tablet = InitializePage("127.0.0.1");
            string done = Load(tablet);
            Assert.Contains("Alert: Week load complete.", done);
            // Two enrolments give 2 scout advancements, and each has the 2 imported requirements,
            // giving 4.
            Assert.Contains("1 Troops, \n2 Scouts, \n2 Scout Advancements, \n4 Scout Advancement Requirements.", done.Replace("\r", ""));
            Assert.Contains("Header: Robin | Week 1 | Main Archery", done);
        }

        [Fact]
        public void Synchronize_brings_the_classes_and_office_changes_and_sends_a_ticked_requirement()
        {
            using var office = Office();
            using var tablet = InitializePage("127.0.0.1");
            // Only the first synch brings classes: the single class and area link rows arrive in
            // phase 1.
            Assert.Contains("1 Program Area Advancements, \n1 Program Area Classes.", LoadAndSynchronize(tablet).Replace("\r", ""));
            tablet.Do("answer OK");
            // The tablet ticks Sam's Safety; the office ticks Jo's Shooting.
            tablet.Do("tap Class Advancement");
            tablet.Do("tap Main Archery Archery A");
            // The capture takes the first bracketed number in Sam's row and taps it.
            tablet.Do("tap " + Regex.Match(tablet.Last, @"Sam Smith \| \[(\d+)\]").Groups[1].Value);
            tablet.Do("back");
            tablet.Do("back");
            office.Do("tap Troops, Scouts, Advancements");
            office.Do("tap Scout Advancements");
            office.Do("tap Jo Jones");
            office.Do("toggle " + office.Id("Switch: off"));
            // The office saves before the tablet synchronizes, so its change is on the server for
            // phase 1 to pull.
            office.Do("tap Save");
            string sync = Synchronize(tablet);
            // Looking only before "Phase 2" proves the office's requirement change came down in
            // the pull, not the push.
            Assert.Contains("Scout Advancement Requirements", sync.Substring(0, sync.IndexOf("Phase 2")));
            Assert.Contains("Phase 2 (push updates to server) complete: \n1 Scout Advancement Requirements.", sync.Replace("\r", ""));
            tablet.Do("answer OK");
            tablet.Do("tap Class Advancement");
            // Jo's row now shows the office's tick on the second box, while the first box is still
            // open.
            Assert.Matches(@"Row 1: Jo Jones \| \[\d+\] ☐ \(tap\) \| \[\d+\] ☑", tablet.Do("tap Main Archery Archery A"));
            office.Do("tap Sam Smith");
            // The office sees requirement 1 ticked by Robin Hood, which could only have come from
            // the tablet's push.
            Assert.Matches(@"1 \| Safety \| [^|]+ \| Robin Hood \| Image: check.png", office.Last);
            // A Synchronize left unfinished at phase 1 must not hide a new tablet's load: its synch brings the class.
            tablet.Do("back");
            tablet.Do("back");
            // Leaving after Continue without answering OK stops the synch after phase 1.
            tablet.Do("tap Synchronize");
            tablet.Do("tap Continue");
            using var next = InitializePage("127.0.0.1");
            Assert.Contains("1 Program Area Classes.", LoadAndSynchronize(next));
            next.Do("answer OK");
            next.Do("tap Class Advancement");
            // The new tablet shows Sam's tick that the first tablet pushed earlier.
            Assert.Matches(@"Row 2: Sam Smith \| \[\d+\] ☑", next.Do("tap Main Archery Archery A"));
        }

        [Fact]
        public void A_push_the_server_refuses_is_reported_and_sent_again_by_the_next_synchronize()
        {
            using var office = Office();
            using var tablet = InitializePage("127.0.0.1");
            LoadAndSynchronize(tablet);
            tablet.Do("answer OK");
            // The tablet renames Robin to Casey; between the phases the office adds its own Casey.
            tablet.Do("tap Setup");
            tablet.Do("tap Staff");
            tablet.Do("tap Robin");
            tablet.Type("Entry Name:", "Casey");
            tablet.Do("tap Save");
            tablet.Do("back");
            tablet.Do("back");
            // The last-synch line is captured before the failing synch so it can be compared
            // afterwards.
            string lastSynch = Regex.Match(tablet.Do("tap Synchronize"), @"Last Synch \| .*").Value;
            tablet.Do("tap Continue");
            office.Do("tap Setup");
            office.Do("tap Staff");
            office.Do("tap Add Staff");
            // The same text goes into every entry, so the password and its re-entry match.
            foreach (string entry in new[] { "Name:", "FirstName:", "LastName:", "Password:", "Re-Enter:" })
                office.Type("Entry " + entry, "Casey");
            office.Do("pick " + office.Id("Picker Permission Level") + " CIT");
            office.Do("tap Save");
            // With the office's own Casey saved between the phases, the server refuses the
            // tablet's rename, and phase 2 reports the failed post.
            Assert.Contains("Alert: Tablet Synchronization failed: | Post failed: Internal Server Error", tablet.Do("answer OK"));
            // The last-synch line is unchanged, so a failed push does not move the synch point
            // forward.
            Assert.Contains(lastSynch, tablet.Do("answer OK"));
            // Renamed once more, the staff member goes with the next synch.
            tablet.Do("tap Cancel");
            tablet.Do("tap Setup");
            tablet.Do("tap Staff");
            tablet.Do("tap Casey");
            tablet.Type("Entry Name:", "Robbie");
            tablet.Do("tap Save");
            tablet.Do("back");
            tablet.Do("back");
            // The refused change is sent again together with the new rename, and both count as one
            // staff row.
            Assert.Contains("Phase 2 (push updates to server) complete: \n1 Staffs.", Synchronize(tablet).Replace("\r", ""));
        }

        [Fact]
        public void A_three_part_address_and_a_stopped_server_only_give_alerts()
        {
            // Office() is never called here, so nothing listens. The three-part address is refused
            // before any contact.
            using var tablet = InitializePage("127.0.0");
            Assert.Contains("Alert: Error: Wrong number of dots in IP address", tablet.Do("tap Continue"));
            tablet.Do("answer OK");
            tablet.Type("Entry IP Address:", "127.0.0.1");
            tablet.Do("tap Continue");
            // With a valid address, the call fails only after Yes confirms the initialization.
            Assert.Contains("Alert: Setup call to server failed | Correct IP address?  SynchServiceHost.exe Started?", tablet.Do("answer Yes"));
            tablet.Do("answer OK");
            // Nothing was replaced: the setup user is still signed on and can leave the page.
            Assert.Contains("Header: Setup", tablet.Do("tap Cancel"));
            Assert.Contains("[SetupPage]", tablet.Last);
        }

        public void Dispose()
        {
            // Tests without Office() have no process to stop.
            if (server == null)
                return;
            // Waiting for exit after Kill makes sure the process has ended before its handle is
            // disposed.
            server.Kill();
            server.WaitForExit();
            server.Dispose();
        }
    }
}
