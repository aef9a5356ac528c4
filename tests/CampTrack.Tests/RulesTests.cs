/*
 * Checks three helpers without the app: the password hash used at sign-on, the check on a typed
 * server IP address, and the string-list form each synced table travels in. The round-trip test
 * fills every writable property of each model with a distinct value. It turns the model into a
 * list, reads it back and requires the same list again, so a column read into the wrong field
 * fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CampTrack;
using CampTrack.Common;
using CampTrack.Helpers;
using CampTrack.Models;
using Xunit;

namespace CampTrack.Tests
{
    /// <summary>
    /// Rules that sign-on and the server jobs rest on, tested without a running app.
    /// </summary>
    public class RulesTests
    {
        [Fact]
        public void GenerateHash_is_the_seed_plus_the_character_codes()
        {
            // The seeded Setup user's stored password is the hash of "setup".
            Assert.Equal("2086", Utilities.GenerateHash("setup"));
            // An empty string gives the seed alone, 1525; "setup" adds its character codes
            // 115+101+116+117+112 = 561, giving 2086.
            Assert.Equal("1525", Utilities.GenerateHash(""));
            // Changing the last letter by one raises the sum by one, so the two hashes differ.
            Assert.NotEqual(Utilities.GenerateHash("setup"), Utilities.GenerateHash("setuq"));
        }

        /// <summary>
        /// Errors follow the order of the checks: empty entry, a dot count other than three, then a
        /// part that is empty or not a number. A valid address comes back without its surrounding
        /// spaces.
        /// </summary>
        [Theory]
        [InlineData("", "Error: IP Address is required")]
        [InlineData("127.0.1", "Error: Wrong number of dots in IP address; IP Address format is n.n.n.n")]
        [InlineData("127.0..1", "Error: IP address not numeric; IP Address format is n.n.n.n")]
        [InlineData("127.0.x.1", "Error: IP address not numeric; IP Address format is n.n.n.n")]
        [InlineData(" 127.0.0.1 ", "127.0.0.1")]
        public void ValidateIpAddress_gives_the_address_or_its_error(string typed, string expected)
        {
            Assert.Equal(expected, WebServiceHelper.ValidateIpAddress(typed));
        }

        /// <summary>
        /// Every synced table travels as a string list and must come back field for field.
        /// </summary>
        [Fact]
        public void TransformHelper_round_trips_every_synced_table()
        {
            // Each entry is one table the loop round-trips, paired with the model type it is read
            // into.
            var types = new Dictionary<DbTable, Type>
            {
                [DbTable.Reservation] = typeof(Reservation), [DbTable.Camp] = typeof(Camp), [DbTable.Week] = typeof(Week),
                [DbTable.Permission] = typeof(Permission), [DbTable.Advancement] = typeof(Advancement),
                [DbTable.AdvancementRequirement] = typeof(AdvancementRequirement), [DbTable.ProgramArea] = typeof(ProgramArea),
                [DbTable.Staff] = typeof(Staff), [DbTable.ProgramAreaAdvancement] = typeof(ProgramAreaAdvancement),
                [DbTable.ProgramAreaClass] = typeof(ProgramAreaClass), [DbTable.Troop] = typeof(Troop), [DbTable.Scout] = typeof(Scout),
                [DbTable.ScoutAdvancement] = typeof(ScoutAdvancement), [DbTable.ScoutAdvancementRequirement] = typeof(ScoutAdvancementRequirement),
                [DbTable.Attendance] = typeof(Attendance), [DbTable.AttendanceRequirement] = typeof(AttendanceRequirement),
                [DbTable.AttendanceScout] = typeof(AttendanceScout),
            };
            foreach (var pair in types)
            {
                // Activator.CreateInstance needs each model to have a public parameterless
                // constructor.
                object original = Activator.CreateInstance(pair.Value);
                var sent = TransformHelper.BuildListFromObj(pair.Key, Fill(original));
                var common = new CommonColumns();
                object received = TransformHelper.BuildObjFromList(pair.Key, sent, common);
                // Every filled value is distinct, so a column read into the wrong field shows up.
                Assert.Equal(sent.Count, sent.Where(v => v != "True" && v != "False").Distinct().Count() + sent.Count(v => v == "True" || v == "False"));
                Assert.Equal(sent, TransformHelper.BuildListFromObj(pair.Key, received));
                // BuildObjFromList also fills the shared columns object, whose Id must equal the
                // first list entry.
                Assert.Equal(sent[0], common.Id);
            }
        }

        static object Fill(object o)
        {
            // n is raised before use, so the first writable property gets 2 and each later one the
            // next number. Strings get their property name plus n, ints get n, and DateTimes get n
            // as the second. A second above 59 throws, so this works for up to 58 writable
            // properties, and other types keep their default.
            int n = 1;
            foreach (var p in o.GetType().GetProperties().Where(p => p.CanWrite))
            {
                n++;
                if (p.PropertyType == typeof(string)) p.SetValue(o, p.Name + n);
                else if (p.PropertyType == typeof(int)) p.SetValue(o, n);
                else if (p.PropertyType == typeof(DateTime)) p.SetValue(o, new DateTime(2024, 7, 4, 14, 5, n));
            }
            return o;
        }
    }
}
