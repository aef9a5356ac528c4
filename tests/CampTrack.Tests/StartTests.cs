/*
 * Tests drive a simulated device through text commands and check the screen text each command
 * returns. Each test starts a DeviceScreen over storage from NewStorage, so every test opens on a
 * first start. The device starts are covered by one default start and one office start ("UWP").
 * The remembered-sign-on test deliberately reuses one storage folder across two starts. Every
 * alert must be dismissed with "answer OK" before the next step.
 */
using System.IO;
using Xunit;

namespace CampTrack.Tests
{
    /// <summary>
    /// The device start, sign-on, sign-off and password change (the start issue's jobs).
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void First_start_seeds_the_database_and_shows_the_program_areas_menu()
        {
            // A fresh folder means the database file can only exist because this first start
            // created it.
            string storage = DeviceScreen.NewStorage();
            using var tablet = new DeviceScreen(storage);
            Assert.Contains("[ProgramAreasMenu]", tablet.Last);
            Assert.Contains("You are not signed on.", tablet.Last);
            Assert.True(File.Exists(Path.Combine(storage, "CampTrackSQLite.db3")));
        }

        [Fact]
        public void Sign_on_refuses_bad_input_then_signs_on_the_setup_user()
        {
            using var tablet = new DeviceScreen(DeviceScreen.NewStorage());
            tablet.Do("tap Sign Off/On");
            // With nothing typed, the name check fires first; the later attempts fill both fields
            // through SignOn.
            Assert.Contains("Alert: Name is required", tablet.Do("tap Continue"));
            tablet.Do("answer OK");
            // A known name with a bad password gives the mismatch alert, while an unknown name
            // gives "Name not found" instead.
            Assert.Contains("Alert: Password does not match", tablet.SignOn("setup", "wrong"));
            tablet.Do("answer OK");
            Assert.Contains("Alert: Name not found", tablet.SignOn("nobody", "setup"));
            tablet.Do("answer OK");
            // "SETUP" in capitals still signs on, and the header shows the stored name "Setup", so
            // the name lookup ignores letter case.
            string menu = tablet.SignOn("SETUP", "setup");
            Assert.Contains("[ProgramAreasMenu]", menu);
            Assert.Contains("Header: Setup", menu);
            Assert.DoesNotContain("You are not signed on.", menu);
        }

        [Fact]
        public void Sign_off_then_change_password_and_sign_on_with_the_new_one()
        {
            using var tablet = new DeviceScreen(DeviceScreen.NewStorage());
            tablet.Do("tap Sign Off/On");
            tablet.SignOn("setup", "setup");
            // Sign off: the header is cleared and the sign-on page opens.
            string signon = tablet.Do("tap Sign Off/On");
            Assert.Contains("[Signon] (modal)", signon);
            Assert.DoesNotContain("Header: Setup", signon);
            // Change Password takes the old name and password plus the new one typed twice, then
            // signs on as shown by the header.
            tablet.Type("Entry Name:", "setup");
            tablet.Type("Entry Password:", "setup");
            tablet.Type("Entry New Password:", "camp2");
            tablet.Type("Entry Re-Enter:", "camp2");
            Assert.Contains("Header: Setup", tablet.Do("tap Change Password"));
            tablet.Do("tap Sign Off/On");
            // After the change the old password is refused, proving the new one replaced it.
            Assert.Contains("Alert: Password does not match", tablet.SignOn("setup", "setup"));
            tablet.Do("answer OK");
            Assert.Contains("Header: Setup", tablet.SignOn("setup", "camp2"));
        }

        [Fact]
        public void A_second_start_remembers_the_sign_on()
        {
            string storage = DeviceScreen.NewStorage();
            // The using block disposes the first device before the second starts, so the second
            // start reads only what the first left in the shared storage.
            using (var tablet = new DeviceScreen(storage))
            {
                tablet.Do("tap Sign Off/On");
                tablet.SignOn("setup", "setup");
            }
            using var again = new DeviceScreen(storage);
            Assert.Contains("Header: Setup", again.Last);
        }

        [Fact]
        public void Office_start_shows_the_main_menu_with_the_setup_user_note()
        {
            // The second argument selects the office start, which opens the main menu instead of
            // the program-areas menu.
            using var office = new DeviceScreen(DeviceScreen.NewStorage(), "UWP");
            Assert.Contains("[MainMenuPage]", office.Last);
            Assert.Contains("Database contains a setup user.", office.Last);
            Assert.Contains("Button: Sign On", office.Last);
        }
    }
}
