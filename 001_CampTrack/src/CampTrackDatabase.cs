/*
 * Wraps one SQLite connection for the app's camp data. The constructor opens the connection and,
 * the first time the version check fails, creates every table and seeds it. The class then offers
 * blocking writes and task-returning reads. SaveAsync chooses insert or update from whether the
 * item's string Id is empty, and gives new rows a 32-character hex id that starts with the time
 * and ends with random bytes. Reads use either the typed table API or hand-written SQL mapped onto
 * model or Join types, with aliases putting joined names into extra properties. Most list methods
 * switch on FetchType to pick active, all, locally changed or server-changed rows, and some take
 * the current week or program area from App.
 */
using Xamarin.Forms;
using SQLite;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Text;
using System.Reflection;

using CampTrack.Models;
using CampTrack.Common;

namespace CampTrack
{
    /// <summary>
    /// Class operates all the SQLite database CRUD (really just RUD) functions for both local (std) and server databases (srvr).
    /// NOTE: Insert, Update and Delete are handled by the generic functions SaveASync and DeleteASync.
    /// </summary>
    public class CampTrackDatabase
    {
        /// <summary>
        /// The single connection every method uses; it is assigned only in the constructor and
        /// never replaced.
        /// </summary>
        readonly SQLiteAsyncConnection database;

        /// <summary>
        /// One generator kept for the object's whole life, so the random bytes in successive ids
        /// from GenerateGuid come from one continuing sequence.
        /// </summary>
        Random _rnd = new Random();

        /// <summary>
        /// Opens the database at dbPath and, on first run, builds the schema and seed rows. Every
        /// step blocks with Wait, so construction returns only after that work has finished. Any
        /// exception from opening or seeding is logged through App.LogMsg and not rethrown, so the
        /// caller gets an object back even if setup stopped partway.
        /// </summary>
        public CampTrackDatabase(string dbPath)
        {
            try
            {
                // The second argument is sqlite-net's storeDateTimeAsTicks flag, so DateTime
                // columns hold tick counts. DateTime query parameters are bound the same way,
                // which lets the LastUpdateTime and ServerUpdateTime comparisons below compare
                // like with like.
                database = new SQLiteAsyncConnection(dbPath, true);
                // The version read doubles as the first-run test. If the DatabaseVersion table is
                // missing, the query fails. If the table exists but holds no row, t.Result is null
                // and reading Version throws. Either way control falls into the catch below, which
                // creates and seeds everything.
                try
                {
                    // Blocks on the read so its outcome is known before deciding whether to seed;
                    // Wait wraps a query failure in an AggregateException, which the bare catch
                    // accepts like any other exception.
                    var t = FetchDatabaseVersionAsync();
                    t.Wait();
                    // A stored row with any other version number is rewritten to 1.0 in place;
                    // nothing else in the schema is touched on this path, and no seed rows are
                    // added.
                    if (t.Result.Version != 1.0m)
                    {
                        t.Result.Version = 1.0m;
                        SaveAsync(t.Result);
                    }
                }
                catch
                {
                    // Create 
                    database.CreateTableAsync<Attendance>().Wait();
                    // sqlite-net's CreateTableAsync creates a table from the model's mapped
                    // columns when it is missing and adds missing columns when it exists, so
                    // running this block over a partly built database keeps the rows already
                    // there.
                    database.CreateTableAsync<AttendanceScout>().Wait();
                    database.CreateTableAsync<AttendanceRequirement>().Wait();
                    database.CreateTableAsync<Advancement>().Wait();
                    database.CreateTableAsync<AdvancementRequirement>().Wait();
                    database.CreateTableAsync<Camp>().Wait();
                    database.CreateTableAsync<DatabaseVersion>().Wait();
                    database.CreateTableAsync<Week>().Wait();
                    database.CreateTableAsync<Permission>().Wait();
                    database.CreateTableAsync<ProgramArea>().Wait();
                    database.CreateTableAsync<ProgramAreaAdvancement>().Wait();
                    database.CreateTableAsync<ProgramAreaClass>().Wait();
                    database.CreateTableAsync<Reservation>().Wait();
                    database.CreateTableAsync<Scout>().Wait();
                    database.CreateTableAsync<ScoutAdvancement>().Wait();
                    database.CreateTableAsync<ScoutAdvancementRequirement>().Wait();
                    database.CreateTableAsync<Staff>().Wait();
                    // All tables must exist before the seed writes that follow, since each of them
                    // targets one of these tables.
                    database.CreateTableAsync<Troop>().Wait();

                    // The Id is not set here, so unless the model supplies a default, SaveAsync
                    // takes its insert path and assigns a generated id. The stored row is what
                    // lets the version read succeed on later launches.
                    DatabaseVersion dbVer = new DatabaseVersion
                    {
                        Version = 1.0m
                    };
                    SaveAsync(dbVer);

                    /*****************************/
                    /* Setup initial permissions */
                    /*****************************/
                    var perms = Enum.GetNames(typeof(ReqPermission)).ToList();
                    // Creates one Permission row per name in the ReqPermission enum, keyed by the
                    // name itself. The checks below run in order, and each match overwrites the
                    // level set by earlier ones, so the last matching rule decides the stored
                    // level.
                    foreach (var perm in perms)
                    {
                        // Level 25 is the default kept by any name that none of the following
                        // checks matches.
                        var newPerm = new Permission
                        {
                            LevelRequired = 25,
                            Id = perm
                        };
                        // Order matters because broad prefixes come before narrower ones: a name
                        // beginning Admin_Report is set to 50 by this check and then lowered to 40
                        // by the next one.
                        if (newPerm.Id.StartsWith("Admin"))
                        {
                            newPerm.LevelRequired = 50;
                        }

                        if (newPerm.Id.StartsWith("Admin_Report"))
                        {
                            newPerm.LevelRequired = 40;
                        }

                        // Camp setup follows the same pattern: a name beginning Setup_Camp_Staff
                        // or Setup_Camp_Advance first gets 50 here, then 40 from its own narrower
                        // check further down.
                        if (newPerm.Id.StartsWith("Setup_Camp"))
                        {
                            newPerm.LevelRequired = 50;
                        }

                        if (newPerm.Id.StartsWith("Setup_Camp_Advance"))
                        {
                            newPerm.LevelRequired = 40;
                        }

                        if (newPerm.Id.StartsWith("Setup_Camp_Staff"))
                        {
                            newPerm.LevelRequired = 40;
                        }

                        // Names beginning Setup_Program_Area take 40; the Program_Area check that
                        // follows restates the default 25, since no earlier prefix check matches
                        // those names.
                        if (newPerm.Id.StartsWith("Setup_Program_Area"))
                        {
                            newPerm.LevelRequired = 40;
                        }

                        if (newPerm.Id.StartsWith("Program_Area"))
                        {
                            newPerm.LevelRequired = 25;
                        }

                        // Uses Contains, not StartsWith, so any name with Unset anywhere in it
                        // becomes 30. For example, a name beginning Admin that contains Unset is
                        // set to 50 first and then ends at 30. Only the Scout, Scout_S and Troop
                        // checks after this one can still change it.
                        if (newPerm.Id.Contains("Unset"))
                        {
                            newPerm.LevelRequired = 30;
                        }

                        // Names beginning Scout take 50, except those beginning Scout_S, which the
                        // next check drops back to 25. Because these checks run after the Unset
                        // check, a Scout name containing Unset ends at 50 or 25, never 30.
                        if (newPerm.Id.StartsWith("Scout"))
                        {
                            newPerm.LevelRequired = 50;
                        }

                        if (newPerm.Id.StartsWith("Scout_S"))
                        {
                            newPerm.LevelRequired = 25;
                        }

                        // Troop-prefixed names end at 50 whatever the earlier checks set, since
                        // this is the last rule applied.
                        if (newPerm.Id.StartsWith("Troop"))
                        {
                            newPerm.LevelRequired = 50;
                        }

                        // Uses InsertAsync rather than SaveAsync because the Id is already the
                        // enum name. SaveAsync would take its update path for that non-empty Id
                        // and change no rows, since the row does not exist yet.
                        InsertAsync(newPerm);
                    }

                    /********************************/
                    /* Add one unsaved reservation */
                    /*******************************/
                    SaveAsync(new Reservation());

                    /********************/
                    /* Add initial user */
                    /********************/
                    InsertAsync(new Staff
                    {
                        Active = true,
                        Id = "WELVAVEL",
                        Name = "Welvavel",
                        FirstName = "Welvavel",
                        LastName = "Evnotra",
                        PermissionLevel = 50,
                        Password = Utilities.GenerateHash("Welvavel"),
                        ServerUpdateTime = new DateTime(1, 1, 1, 0, 0, 0),
                        LastUpdateTime = new DateTime(2018, 05, 10, 10, 10, 00),
                        LastUpdateUser = "Welvavel"
                    });

                    /********************/
                    /* Add Setup user   */
                    /********************/
                    InsertAsync(new Staff
                    {
                        Active = true,
                        Id = "Setup",
                        Name = "Setup",
                        FirstName = "Setup",
                        LastName = "User",
                        PermissionLevel = 50,
                        Password = Utilities.GenerateHash("setup"),
                        ServerUpdateTime = new DateTime(1, 1, 1, 0, 0, 0),
                        LastUpdateTime = new DateTime(2018, 05, 10, 10, 10, 00),
                        LastUpdateUser = "Setup"
                    });

                    /*******************************/
                    /* Add Evnotra Technologies user */
                    /*******************************/
                    InsertAsync(new Staff
                    {
                        Active = true,
                        Id = "DalsaTix",
                        Name = "DalsaTix",
                        FirstName = "Evnotra Technologies, Inc.",
                        LastName = "Support",
                        PermissionLevel = 50,
                        Password = Utilities.GenerateHash("<SUPPORT_PASSWORD>"),
                        ServerUpdateTime = new DateTime(1, 1, 1, 0, 0, 0),
                        LastUpdateTime = new DateTime(2018, 05, 10, 10, 10, 00),
                        LastUpdateUser = "Setup"
                    });

                    /********************/
                    /* Clear Properties */
                    /********************/
                    Application.Current.Properties.Clear();

                }
            }
            catch (Exception ex)
            {
                // Logs the full exception text, including failures raised inside the seeding
                // block; the constructor then returns normally with whatever was created so far.
                App.LogMsg(ex.ToString());
            }

        } // End of constructor

        /// <summary>
        /// Builds a 32-character uppercase hex id: 6 bytes of the current UTC millisecond count,
        /// most significant first, then 10 random bytes. The time bytes lead and the hex has fixed
        /// width, so ids made in later milliseconds sort after earlier ones as plain strings. Ids
        /// made in the same millisecond order by their random part. The SUBSTR(...,1,32) joins and
        /// the Id range queries on ScoutAdvancementRequirement rely on this exact length.
        /// </summary>
        private string GenerateGuid()
        {
            // Ten bytes are enough to fill the part of the 16-byte buffer after the six time
            // bytes.
            var random = new byte[10];
            _rnd.NextBytes(random);
            // Dividing Ticks by TicksPerMillisecond gives whole milliseconds since the start of
            // year 1, returned by GetBytes as an 8-byte long.
            var time = BitConverter.GetBytes(DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond);
            // BitConverter yields the host's byte order; reversing on little-endian machines puts
            // the most significant byte first, so the resulting hex reads in time order.
            if (BitConverter.IsLittleEndian) Array.Reverse(time);
            var guid = new byte[16];
            // Skips the two most significant bytes and copies the low six (48 bits) to the front
            // of the id; the current millisecond count fits in those 48 bits, so the discarded
            // bytes are zero.
            Buffer.BlockCopy(time, 2, guid, 0, 6);
            // Fills bytes 6 through 15 with the random bytes, completing the 16-byte id.
            Buffer.BlockCopy(random, 0, guid, 6, 10);

            var builder = new StringBuilder();
            for (int i = 0; i < guid.Length; i++)
            {
                // X2 renders each byte as exactly two uppercase hex digits, so 10 becomes 0A and
                // 255 becomes FF, and 16 bytes always produce 32 characters.
                builder.Append(guid[i].ToString("X2"));
            }

            return builder.ToString();
        }

        /// <summary>
        /// Formats a DateTime as year-month-day hour:minute:second.millisecond with no zero
        /// padding, so hour 9, minute 5, second 0 and millisecond 40 come out as 9:5:0.40.
        /// </summary>
        private string DateTimeSQLite(DateTime datetime)
        {
            return String.Format("{0}-{1}-{2} {3}:{4}:{5}.{6}",
                datetime.Year,
                datetime.Month,
                datetime.Day,
                datetime.Hour,
                datetime.Minute,
                datetime.Second,
                datetime.Millisecond);
        }

        /// <summary>
        /// Inserts or updates by reading the item's Id property through reflection. A null or empty
        /// Id is replaced with a new GenerateGuid value and the row is inserted; otherwise the row
        /// with that Id is updated. The item's own type must declare a string property named Id,
        /// because GetDeclaredProperty does not look at inherited properties and the value is cast
        /// to string. Both branches block until the write finishes, and a generated Id stays on the
        /// caller's object.
        /// </summary>
        public void SaveAsync(Object item)
        {
            PropertyInfo itemType = item.GetType().GetTypeInfo().GetDeclaredProperty("Id");
            // A set Id that matches no stored row takes the update branch, which changes no rows;
            // a new row with a caller-chosen key has to go through InsertAsync instead.
            if (string.IsNullOrEmpty((string)itemType.GetValue(item)))
                {
                    // Writes the Id before inserting, so the stored primary key and the caller's
                    // object carry the same value.
                    itemType.SetValue(item, GenerateGuid());
                    database.InsertAsync(item).Wait();
                }
            else
            {
                database.UpdateAsync(item).Wait();
            }

        } // End of SaveAsync fucntion

        /// <summary>
        /// Looks up one row by Id in the table whose name is dbTable's enum name, mapping only the
        /// columns CommonColumns declares. It returns the first match, or null when nothing
        /// matches. The table name is placed inside square brackets in the SQL text, while the Id
        /// is bound as a parameter. Reading .Result blocks the caller until the query finishes.
        /// </summary>
        public CommonColumns FetchAsync(DbTable dbTable, CommonColumns comCols)
        {
            string table = dbTable.ToString();
            string query = "SELECT * FROM [" + table + "] WHERE Id = ?";
            List<CommonColumns> CommonList = database.QueryAsync<CommonColumns>(query, comCols.Id).Result;
            if (CommonList.Count == 0)
            {
                return null;
            }
            else
            {
                return CommonList[0];
            }

        } // End of FetchAsync fucntion

        /// <summary>
        /// Always inserts and keeps whatever Id the item already carries; this is the path for rows
        /// whose key is chosen by the caller, such as the permission rows seeded in the
        /// constructor.
        /// </summary>
        public void InsertAsync(Object item)
        {
            database.InsertAsync(item).Wait();

        } // End of InsertAsync fucntion

        /// <summary>
        /// Deletes by the item's primary key and blocks until done; an item whose key has no stored
        /// row deletes nothing.
        /// </summary>
        public void DeleteAsync(Object item)
        {
            database.DeleteAsync(item).Wait();

        } // End of DeleteAsync fucntion

        /// <summary>
        /// The task's result is the matching advancement, or null when no row has this id.
        /// </summary>
        public Task<Advancement> FetchAdvancementAsync(string id)
        {
            // Get a specific advancement
            return database.Table<Advancement>().Where(i => i.Id == id).FirstOrDefaultAsync();

        } // End of FetchAdvancementAsync function

        /// <summary>
        /// As with the other single-row fetches, the task yields null when no requirement has this
        /// id.
        /// </summary>
        public Task<AdvancementRequirement> FetchAdvancementRequirementAsync(string id)
        {
            // Get a specific advancement requirement
            return database.Table<AdvancementRequirement>().Where(i => i.Id == id).FirstOrDefaultAsync();

        } // End of FetchAdvancementRequirementAsync function

        /// <summary>
        /// Unlike the neighbouring fetches this uses FindAsync, a primary-key lookup; it likewise
        /// yields null for an unknown id.
        /// </summary>
        public Task<Camp> FetchCampAsync(string id)
        {
            // Get a specific camp
            return database.FindAsync<Camp>(id);

        } // End of FetchCampAsync function

        /// <summary>
        /// Takes the first row without any ordering. The constructor seeds one version row and
        /// later rewrites that same row, so this read returns it.
        /// </summary>
        public Task<DatabaseVersion> FetchDatabaseVersionAsync()
        {
            // Get database versions
            return database.Table<DatabaseVersion>().FirstOrDefaultAsync();

        } // End of FetchDatabaseVersionAsync function

        /// <summary>
        /// Yields the week with this id, or null.
        /// </summary>
        public Task<Week> FetchWeekAsync(string id)
        {
            // Get specific week
            return database.Table<Week>().Where(i => i.Id == id).FirstOrDefaultAsync();

        } // End of FetchWeekAsync function

        /// <summary>
        /// Yields the program area with this id, or null.
        /// </summary>
        public Task<ProgramArea> FetchProgramAreaAsync(string id)
        {
            // Get program area
            return database.Table<ProgramArea>().Where(i => i.Id == id).FirstOrDefaultAsync();

        } // End of FetchProgramAreaAsync function

        /// <summary>
        /// Filters on both the advancement and the program-area keys, so it finds the single link
        /// row between that pair, or null when they are not linked.
        /// </summary>
        public Task<ProgramAreaAdvancement> FetchProgramAreaAdvancementAsync(string advancement, string area)
        {
            // Get program area advancement
            return database.Table<ProgramAreaAdvancement>().Where(i => i.Advancement == advancement).Where(i => i.ProgramArea == area).FirstOrDefaultAsync();

        } // End of FetchProgramAreaAdvancementAsync function

        /// <summary>
        /// Permission ids are the ReqPermission names seeded in the constructor, so the id passed
        /// here is such a name.
        /// </summary>
        public Task<Permission> FetchPermissionAsync(string id)
        {
            // Get permission
            return database.Table<Permission>().Where(i => i.Id == id).FirstOrDefaultAsync();

        } // End of FetchPermissionAsync function

        /// <summary>
        /// Yields the program area class with this id, or null.
        /// </summary>
        public Task<ProgramAreaClass> FetchProgramAreaClassAsync(string id)
        {
            // Get program area class
            return database.Table<ProgramAreaClass>().Where(i => i.Id == id).FirstOrDefaultAsync();

        } // End of FetchProgramAreaClassAsync function

        /// <summary>
        /// No filter: returns whichever reservation row SQLite reads first, which on a fresh
        /// database is the one seeded in the constructor.
        /// </summary>
        public Task<Reservation> FetchReservationAsync()
        {
            // Get reservation
            return database.Table<Reservation>().FirstOrDefaultAsync();

        } // End of FetchReservationAsync function

        /// <summary>
        /// Yields the scout with this id, or null.
        /// </summary>
        public Task<Scout> FetchScoutAsync(string id)
        {
            // Get scout
            return database.Table<Scout>().Where(i => i.Id == id).FirstOrDefaultAsync();

        } // End of FetchScoutAsync function

        /// <summary>
        /// Finds one scout's record for one advancement by matching both keys; null if that scout
        /// has no record for it.
        /// </summary>
        public Task<ScoutAdvancement> FetchScoutAdvancementAsync(string scout, string advancement)
        {
            // Get scout advancement
            return database.Table<ScoutAdvancement>().Where(i => i.Scout == scout).Where(i => i.Advancement == advancement).FirstOrDefaultAsync();

        } // End of FetchScoutAdvancementAsync function

        /// <summary>
        /// Overload that finds the same kind of row by its own generated Id instead of the scout
        /// and advancement pair.
        /// </summary>
        public Task<ScoutAdvancement> FetchScoutAdvancementAsync(string id)
        {
            // Get scout advancement
            return database.Table<ScoutAdvancement>().Where(i => i.Id == id).FirstOrDefaultAsync();

        } // End of FetchScoutAdvancementAsync function

        /// <summary>
        /// Matches case-insensitively by upper-casing both the stored column and the argument, so a
        /// lookup finds a stored name that differs only in letter case. The result is a list
        /// because several rows can match. The name must not be null, since ToUpper is called on it
        /// directly.
        /// </summary>
        public Task<List<Staff>> FetchStaffAsync(string name, bool useIdCol = false)
        {
            // Get staff
            string nameUpper = name.ToUpper();
            string query = "SELECT * FROM [Staff] WHERE UPPER([Name]) = ?";
            // The query text contains Name only once, inside [Name], so the replace yields WHERE
            // UPPER([Id]) = ? and leaves the rest of the statement unchanged.
            if (useIdCol) { query = query.Replace("Name", "Id"); }
            return database.QueryAsync<Staff>(query, nameUpper);

        } // End of FetchStaffAsync function

        /// <summary>
        /// Yields the troop with this id, or null.
        /// </summary>
        public Task<Troop> FetchTroopAsync(string id)
        {
            // Get troop
            return database.Table<Troop>().Where(i => i.Id == id).FirstOrDefaultAsync();

        } // End of FetchTroopAsync function

        /// <summary>
        /// Removes every row of the named table with an unfiltered DELETE. The name is placed into
        /// the SQL text as given, so it must be an existing table name.
        /// </summary>
        public async Task<Boolean> TruncateTable(string tableName)
        {
            // Truncate database table
            await database.ExecuteAsync("DELETE FROM " + tableName + ";");
            // Reached only after the statement succeeds; a failure comes out as an exception from
            // the awaited task, so the method never yields false.
            return true;

        } // End of TruncateTable function

        /// <summary>
        /// Runs caller-built SQL with no bound parameters and, like TruncateTable, reports true
        /// once it completes, with failures coming out as exceptions.
        /// </summary>
        public async Task<Boolean> ExecuteUpdate(string query)
        {
            await database.ExecuteAsync(query);
            return true;

        } // End of ExecuteUpdate method

        /// <summary>
        /// Opens an explicit SQLite transaction on the shared connection and blocks until it has
        /// begun. CommitTransaction or RollbackTransaction must follow. SQLite transactions do not
        /// nest, so a second BEGIN before either of them is rejected.
        /// </summary>
        public void BeginTransaction()
        {
            // Start db (SQLite) transaction
            database.ExecuteAsync("BEGIN TRANSACTION").Wait();

        } // End of BeginTransaction function

        /// <summary>
        /// Makes every write since BeginTransaction permanent and blocks until done; SQLite rejects
        /// COMMIT when no transaction is open.
        /// </summary>
        public void CommitTransaction()
        {
            // End db (SQLite) transaction
            database.ExecuteAsync("COMMIT TRANSACTION").Wait();

        } // End of CommitTransaction function

        /// <summary>
        /// Discards every write since BeginTransaction; like COMMIT, it needs an open transaction
        /// to act on.
        /// </summary>
        public void RollbackTransaction()
        {
            // End db (SQLite) in rollback
            database.ExecuteAsync("ROLLBACK TRANSACTION").Wait();

        } // End of RollbackTransaction function

        /// <summary>
        /// Chooses one of four queries from fetchType and binds onlyAfter to every placeholder.
        /// Active returns active advancements sorted by name, and any value without its own case
        /// returns the whole table.
        /// </summary>
        public Task<List<Advancement>> GetAdvancementList(FetchType fetchType = FetchType.Active, DateTime onlyAfter = default(DateTime))
        {
            // Get collection of all advancements
            string query = string.Empty;
            switch (fetchType)
            {
                // The change filter selects rows edited at or after the cutoff whose server stamp
                // is at or before it. With the cutoff at noon, a row edited at 12:30 and stamped
                // at 09:00 is returned. A row stamped at 12:45 is not.
                case FetchType.AfterUserUpdate:
                    query = "SELECT * FROM [Advancement] WHERE [LastUpdateTime] >= ? AND [ServerUpdateTime] <= ?";
                    break;
                // The server filter selects rows whose ServerUpdateTime is at or after the cutoff,
                // whatever their local edit time.
                case FetchType.AfterServerUpdate:
                    query = "SELECT * FROM [Advancement] WHERE [ServerUpdateTime] >= ?";
                    break;
                case FetchType.Active:
                    query = "SELECT * FROM [Advancement] WHERE [Active] = 1 ORDER BY [Name]";
                    break;
                default:
                    query = "SELECT * FROM [Advancement]";
                    break;
            }

            return database.QueryAsync<Advancement>(query, onlyAfter, onlyAfter);

        } // End of GetAdvancementList function 

        /// <summary>
        /// Returns every requirement with its advancement's name in AdvancementName. The LEFT JOIN
        /// keeps requirements whose advancement row is missing, with a null name. Those rows sort
        /// first, because SQLite places nulls before other values in ascending order.
        /// </summary>
        public Task<List<AdvancementRequirementJoin>> GetAdvancementRequirementList()
        {
            // Get collection of all advancement requirements (advancement reports)
            string query = "SELECT [AdvancementRequirement].*, [Advancement].[Name] AS [AdvancementName] "+
                           "FROM [AdvancementRequirement] "+
                           "LEFT JOIN [Advancement] "+
                           "ON [Advancement].[Id] = [AdvancementRequirement].[Advancement] "+
                           "ORDER BY [Advancement].[Name], [AdvancementRequirement].[Name]";

            return database.QueryAsync<AdvancementRequirementJoin>(query);

        } // End of GetAdvancementRequirementList function

        /// <summary>
        /// Overload that selects bare AdvancementRequirement rows by the same two time filters as
        /// GetAdvancementList; it has cases only for AfterUserUpdate and AfterServerUpdate.
        /// </summary>
        public Task<List<AdvancementRequirement>> GetAdvancementRequirementList(FetchType fetchType = FetchType.Active, DateTime onlyAfter = default(DateTime))
        {
            // Get collection of all advancement requirements (sync)
            string query = string.Empty;
            switch (fetchType)
            {
                case FetchType.AfterUserUpdate:
                    query = "SELECT * FROM [AdvancementRequirement] WHERE [LastUpdateTime] >= ? AND [ServerUpdateTime] <= ?";
                    break;
                case FetchType.AfterServerUpdate:
                    query = "SELECT * FROM [AdvancementRequirement] WHERE [ServerUpdateTime] >= ?";
                    break;
            }

            return database.QueryAsync<AdvancementRequirement>(query, onlyAfter, onlyAfter);

        } // End of GetAdvancementRequirementList function 

        /// <summary>
        /// Requirements of one advancement, each with its advancement's name; the WHERE on
        /// [Advancement].[Id] removes rows with no matching advancement, so this LEFT JOIN returns
        /// the same rows an inner join would.
        /// </summary>
        public Task<List<AdvancementRequirementJoin>> GetAdvancementRequirements(string advancement)
        {
            // Get collection of advancement requirements for a specified advancement
            string query = "SELECT [AdvancementRequirement].*, [Advancement].[Name] AS [AdvancementName] "+
                           "FROM [AdvancementRequirement] "+
                           "LEFT JOIN [Advancement] "+
                           "ON [Advancement].[Id] = [AdvancementRequirement].[Advancement] "+
                           "WHERE [Advancement].[Id] = ? "+
                           "ORDER BY [Advancement].[Name], [AdvancementRequirement].[Name]";

            return database.QueryAsync<AdvancementRequirementJoin>(query, advancement);

        } // End of GetAdvancementRequirements function

        /// <summary>
        /// Reads requirement rows directly through their own Advancement column with no join, so it
        /// returns plain AdvancementRequirement objects ordered by requirement name.
        /// </summary>
        public Task<List<AdvancementRequirement>> GetAdvancementRequirementsGrid(string advancement)
        {
            // Get collection of advancement requirements for a specified advancement
            string query = "SELECT [AdvancementRequirement].* "+
                           "FROM [AdvancementRequirement] "+
                           "WHERE [Advancement] = ? "+
                           "ORDER BY [Name]";

            return database.QueryAsync<AdvancementRequirement>(query, advancement);

        } // End of GetAdvancementRequirementsGrid

        /// <summary>
        /// Returns attendance rows where Applied = 1 in one of two forms. AfterUserUpdate ignores
        /// week and programArea and applies the two-cutoff change filter. AfterServerUpdate narrows
        /// to one week and to classes in one program area, reached through ProgramAreaClass.
        /// </summary>
        public Task<List<Attendance>> GetAttendanceList(string week, string programArea, FetchType fetchType = FetchType.Active, DateTime onlyAfter = default(DateTime))
        {
            // Get collection of attendance
            string query = string.Empty;
            // The default arguments fit the AfterUserUpdate query, whose two placeholders both
            // take the cutoff.
            object[] args = { onlyAfter, onlyAfter };
            switch (fetchType)
            {
                case FetchType.AfterUserUpdate:
                    query = "SELECT [Attendance].* "+
                            "FROM [Attendance] "+
                            "WHERE [Attendance].[Applied] = 1 "+
                            "AND   [Attendance].[LastUpdateTime] >= ? "+
                            "AND   [Attendance].[ServerUpdateTime] <= ?";
                    break;
                case FetchType.AfterServerUpdate:
                    query = "SELECT [Attendance].* " +
                            "FROM [Attendance] " +
                            "JOIN [ProgramAreaClass] " +
                            "on [ProgramAreaClass].[Id] = [Attendance].[ProgramAreaClass] " + 
                            "WHERE [ProgramAreaClass].[ProgramArea] = ? " +
                            "AND [Attendance].[Week] = ? " +
                            "AND [Attendance].[Applied] = 1 " +
                            "AND [Attendance].[ServerUpdateTime] >= ?";
                    // Rebuilt so the values follow the placeholder order of the query above:
                    // program area, then week, then the cutoff.
                    args = new object[] { programArea, week, onlyAfter };
                    break;
            }

            return database.QueryAsync<Attendance>(query, args);
        } // End of GetAttendanceList function 

        /// <summary>
        /// All attendance entries for one class in one week, oldest first by CreatedTime.
        /// </summary>
        public Task<List<Attendance>> GetAttendance(string programAreaClass, string week)
        {
            string query = "SELECT * FROM [Attendance] WHERE [ProgramAreaClass] = ? AND [Week] = ? ORDER BY [CreatedTime]";

            return database.QueryAsync<Attendance>(query, programAreaClass, week);
        } // End of GetAttendance Function

        /// <summary>
        /// Returns scout rows under applied attendance, using the same week, area and time filters
        /// as GetAttendanceList. Those filters are tested on the parent Attendance row, not on the
        /// scout row itself. In the AfterUserUpdate query the conditions sit in the inner join's ON
        /// clause, which filters exactly as a WHERE clause would.
        /// </summary>
        public Task<List<AttendanceScout>> GetAttendanceScoutList(string week, string programArea, FetchType fetchType = FetchType.Active, DateTime onlyAfter = default(DateTime))
        {
            // Get collection of attendance scouts
            string query = string.Empty;
            object[] args = { onlyAfter, onlyAfter };
            switch (fetchType)
            {
                case FetchType.AfterUserUpdate:
                    query = "SELECT [AttendanceScout].* "+
                            "FROM [AttendanceScout] "+
                            "JOIN [Attendance] "+
                            "ON[Attendance].[Id] = [AttendanceScout].[Attendance] " +
                            "AND [Attendance].[Applied] = 1 "+
                            "AND [Attendance].[LastUpdateTime] >= ? "+
                            "AND [Attendance].[ServerUpdateTime] <= ?";
                    break;
                case FetchType.AfterServerUpdate:
                    query = "SELECT [AttendanceScout].* " +
                            "FROM [AttendanceScout] " +
                            "JOIN [Attendance] ON[Attendance].[Id] = [AttendanceScout].[Attendance] "+
                            "JOIN [ProgramAreaClass] on [ProgramAreaClass].[Id] = [Attendance].[ProgramAreaClass] "+
                            "WHERE [ProgramAreaClass].[ProgramArea] = ? "+
                            "AND [Attendance].[Week] = ? "+
                            "AND [Attendance].[Applied] = 1 "+
                            "AND [Attendance].[ServerUpdateTime] >= ?";
                    // Same three-value order as the placeholders: program area, week, cutoff.
                    args = new object[] { programArea, week, onlyAfter };
                    break;
            }

            return database.QueryAsync<AttendanceScout>(query, args);
        } // End of GetAttendanceScoutList function 

        /// <summary>
        /// All scout links for one attendance entry, in no set order.
        /// </summary>
        public Task<List<AttendanceScout>> GetAttendanceScout(string attendance)
        {
            string query = "SELECT [AttendanceScout].* FROM [AttendanceScout] WHERE [AttendanceScout].[Attendance] = ?";
            return database.QueryAsync<AttendanceScout>(query, attendance);

        } // End of GetAttendanceScout function

        /// <summary>
        /// Requirement rows under applied attendance, following the same two cases and argument
        /// order as GetAttendanceScoutList; the concatenation produces JOIN[Attendance] with no
        /// space, which SQLite reads correctly because the bracket ends the keyword.
        /// </summary>
        public Task<List<AttendanceRequirement>> GetAttendanceRequirementList(string week, string programArea, FetchType fetchType = FetchType.Active, DateTime onlyAfter = default(DateTime))
        {
            // Get collection of attendance requirements
            string query = string.Empty;
            object[] args = { onlyAfter, onlyAfter };
            switch (fetchType)
            {
                case FetchType.AfterUserUpdate:
                    query = "SELECT [AttendanceRequirement].* " +
                            "FROM [AttendanceRequirement] " +
                            "JOIN"+
                            "[Attendance] " +
                            "ON[Attendance].[Id] = [AttendanceRequirement].[Attendance] "+
                            "AND [Attendance].[Applied] = 1 "+
                            "AND [Attendance].[LastUpdateTime] >= ? "+
                            "AND [Attendance].[ServerUpdateTime] <= ?";
                    break;
                case FetchType.AfterServerUpdate:
                    // Here the string joins ...[Attendance]JOIN with no space; the closing bracket
                    // separates the tokens, so the statement still parses.
                    query = "SELECT [AttendanceRequirement].* " +
                            "FROM [AttendanceRequirement] " +
                            "JOIN"+
                            "[Attendance] " +
                            "ON[Attendance].[Id] = [AttendanceRequirement].[Attendance]" +
                            "JOIN [ProgramAreaClass] "+
                            "on [ProgramAreaClass].[Id] = [Attendance].[ProgramAreaClass] "+
                            "WHERE [ProgramAreaClass].[ProgramArea] = ? "+
                            "AND [Attendance].[Week] = ? "+
                            "AND [Attendance].[Applied] = 1 "+
                            "AND [Attendance].[ServerUpdateTime] >= ?";
                    // Values in placeholder order: program area, week, cutoff.
                    args = new object[] { programArea, week, onlyAfter };
                    break;
            }

            return database.QueryAsync<AttendanceRequirement>(query, args);
        } // End of GetAttendanceRequirementList function 

        /// <summary>
        /// Reuses the Attendance type to carry a pair per row. The Id is the attendance id, and the
        /// alias puts the class's advancement key into the ProgramAreaClass property. Every other
        /// property keeps its default value.
        /// </summary>
        public Task<List<Attendance>> GetAttendanceAdvancements()
        {
            // Get collection of attendance advacements from program area class
            string query = "SELECT [Attendance].[Id], "+
                                  "[ProgramAreaClass].[Advancement] AS [ProgramAreaClass] "+
                           "FROM [Attendance] "+
                           "JOIN [ProgramAreaClass] "+
                           "on [ProgramAreaClass].[Id] = [Attendance].[ProgramAreaClass] ";

            return database.QueryAsync<Attendance>(query);

        } // End of GetAttendanceAdvancements function 

        /// <summary>
        /// All requirement rows recorded against one attendance entry.
        /// </summary>
        public Task<List<AttendanceRequirement>> GetAttendanceRequirement(string attendance)
        {
            string query = "SELECT * FROM [AttendanceRequirement] WHERE [Attendance] = ?";
            return database.QueryAsync<AttendanceRequirement>(query, attendance);

        } // End of GetAttendanceRequirement function

        /// <summary>
        /// Requirements of every attendance entry in App's current week, grouped by attendance id
        /// and then sorted by requirement within each group.
        /// </summary>
        public Task<List<AttendanceRequirement>> GetAllAttendanceRequirements()
        {
            string currentWeek = App.GetWeekKey();
            string query = "SELECT [AttendanceRequirement].* "+
                           "FROM [AttendanceRequirement] "+
                           "JOIN "+
                           "[Attendance] "+
                           "ON [Attendance].[Id] = [AttendanceRequirement].[Attendance] "+
                           "WHERE [Attendance].[Week] = ? "+
                           "ORDER BY [Attendance].[Id], [AttendanceRequirement].[Requirement]";

            return database.QueryAsync<AttendanceRequirement>(query, currentWeek);

        } // End of GetAllAttendanceRequirements function

        /// <summary>
        /// Builds flat report rows for applied attendance in App's current week: troop, scout and
        /// attendance names through three inner joins. An attendance scout whose scout or troop row
        /// is missing is left out. A non-null troop adds a filter on the scout's troop; with null
        /// that filter is omitted.
        /// </summary>
        public Task<List<ReportAttendance>> GetAllAttendanceScouts(string troop)
        {
            string currentWeek = App.GetWeekKey();
            string query = "SELECT [Troop].[Name] as TroopName, "+
                           "[Scout].[Name] as ScoutName, "+
                           "[Scout].[LastName] as ScoutLast, "+
                           "[Scout].[Id] as ScoutId, "+
                           "[AttendanceScout].[Attendance] as Attendance, " +
                           "[Attendance].[ProgramAreaClass] as Class, " +
                           "[Attendance].[Name] as AttendanceName " +
                           "FROM [AttendanceScout] "+
                           "JOIN [Attendance] "+
                           "ON [Attendance].[Id] = [AttendanceScout].[Attendance] "+
                           "JOIN [Scout] "+
                           "ON [Scout].[Id] = [AttendanceScout].[Scout] "+
                           "JOIN [Troop] "+
                           "ON [Troop].[Id] = [Scout].[Troop] "+
                           "WHERE [Attendance].[Week] = ? "+
                           "AND [Attendance].[Applied] = 1 ";
            if (troop != null)
            {
                query += "AND [Scout].[Troop] = ?";
            }
            // Sorted by troop name, scout name, class, then edit time, so each scout's entries
            // appear together under their troop.
            query += "ORDER BY [Troop].[Name], [Scout].[Name], [Attendance].[ProgramAreaClass], [Attendance].[LastUpdateTime]";

            return database.QueryAsync<ReportAttendance>(query, currentWeek, troop);

        } // End of GetAllAttendanceScouts function

        /// <summary>
        /// All and Active return camps sorted by name. The two change cases apply the same cutoff
        /// rules as GetAdvancementList.
        /// </summary>
        public Task<List<Camp>> GetCampList(FetchType fetchType = FetchType.Active, DateTime onlyAfter = default(DateTime))
        {
            // Get collection of all camps
            string query = string.Empty;
            switch (fetchType)
            {
                case FetchType.All:
                    query = "SELECT * FROM[Camp] ORDER BY [Name]";
                    break;
                case FetchType.Active:
                    query = "SELECT * FROM[Camp] WHERE [Active] = 1 ORDER BY [Name]";
                    break;
                case FetchType.AfterUserUpdate:
                    query = "SELECT * FROM [Camp] WHERE [LastUpdateTime] >= ? AND [ServerUpdateTime] <= ?";
                    break;
                case FetchType.AfterServerUpdate:
                    query = "SELECT * FROM [Camp] WHERE [ServerUpdateTime] >= ?";
                    break;
            }

            return database.QueryAsync<Camp>(query, onlyAfter, onlyAfter);

        } // End of GetCampList function 

        /// <summary>
        /// Weeks follow the same four cases as camps: All and Active sorted by name, plus the two
        /// cutoff filters.
        /// </summary>
        public Task<List<Week>> GetWeekList(FetchType fetchType = FetchType.Active, DateTime onlyAfter = default(DateTime))
        {
            // Get collection of all weeks
            string query = string.Empty;
            switch (fetchType)
            {
                case FetchType.All:
                    query = "SELECT * FROM [Week] ORDER BY [Name]";
                    break;
                case FetchType.Active:
                    query = "SELECT * FROM [Week] WHERE [Active] = 1 ORDER BY [Name]";
                    break;
                case FetchType.AfterUserUpdate:
                    query = "SELECT * FROM [Week] WHERE [LastUpdateTime] >= ? AND [ServerUpdateTime] <= ?";
                    break;
                case FetchType.AfterServerUpdate:
                    query = "SELECT * FROM [Week] WHERE [ServerUpdateTime] >= ?";
                    break;
            }
            return database.QueryAsync<Week>(query, onlyAfter, onlyAfter);

        } // End of GetWeekList function 

        /// <summary>
        /// In this method Active returns every permission sorted by Id, with no Active column test.
        /// </summary>
        public Task<List<Permission>> GetPermissionList(FetchType fetchType = FetchType.Active, DateTime onlyAfter = default(DateTime))
        {
            // Get collection of all permissions
            string query = string.Empty;
            switch (fetchType)
            {
                case FetchType.Active:  
                    query = "SELECT * FROM [Permission] ORDER BY [Id]";
                    break;
                case FetchType.AfterUserUpdate:
                    query = "SELECT * FROM [Permission] WHERE [LastUpdateTime] >= ? AND [ServerUpdateTime] <= ?";
                    break;
                case FetchType.AfterServerUpdate:
                    query = "SELECT * FROM [Permission] WHERE [ServerUpdateTime] >= ?";
                    break;
            }
            return database.QueryAsync<Permission>(query, onlyAfter, onlyAfter);

        } // End of GetPermissionList function 

        /// <summary>
        /// Program areas with their camp's name in CampName, for the All and Active cases.
        /// onlyAfter is not bound. The unqualified ORDER BY [Name] resolves to the program area's
        /// Name, the only result column called Name, since the camp name is aliased.
        /// </summary>
        public Task<List<ProgramAreaJoin>> GetProgramAreaList(FetchType fetchType = FetchType.Active, DateTime onlyAfter = default(DateTime))
        {
            // Get collection of program areas joined with Camps
            string query = string.Empty;
            switch (fetchType)
            {
                case FetchType.All:
                    query = "SELECT [ProgramArea].*, [Camp].[Name] AS [CampName] "+
                            "FROM [ProgramArea] "+
                            "LEFT JOIN [Camp] "+
                            "ON [Camp].[Id] = [ProgramArea].[Camp] "+
                            "ORDER BY [Name]";
                    break;
                case FetchType.Active:
                    query = "SELECT [ProgramArea].*, [Camp].[Name] AS [CampName] "+
                            "FROM [ProgramArea] "+
                            "LEFT JOIN [Camp] "+
                            "ON [Camp].[Id] = [ProgramArea].[Camp] "+
                            "WHERE [ProgramArea].[Active] = 1 "+
                            "ORDER BY [Name]";
                    break;
            }
          
            return database.QueryAsync<ProgramAreaJoin>(query);

        } // End of GetProgramAreaList function 

        /// <summary>
        /// Plain ProgramArea rows by the two cutoff filters, without the camp join used by
        /// GetProgramAreaList.
        /// </summary>
        public Task<List<ProgramArea>> GetProgramAreaSync(FetchType fetchType = FetchType.Active, DateTime onlyAfter = default(DateTime))
        {
            // Get collection of program areas
            string query = string.Empty;
            switch (fetchType)
            {
                case FetchType.AfterUserUpdate:
                    query = "SELECT * FROM [ProgramArea] WHERE [LastUpdateTime] >= ? AND [ServerUpdateTime] <= ?";
                    break;
                case FetchType.AfterServerUpdate:
                    query = "SELECT * FROM [ProgramArea] WHERE [ServerUpdateTime] >= ?";
                    break;
            }
            return database.QueryAsync<ProgramArea>(query, onlyAfter, onlyAfter);

        } // End of GetProgramAreaSync function 

        /// <summary>
        /// Selected returns the active advancements linked to App's current program area, with only
        /// the advancement name joined in. All and Active also add camp and program-area names and
        /// sort by camp, area, then advancement.
        /// </summary>
        public Task<List<ProgramAreaAdvancementJoin>> GetProgramAreaAdvancementList(FetchType fetchType = FetchType.Active, DateTime onlyAfter = default(DateTime))
        {
            // Get collection of all advancements per program area
            string query = string.Empty;
            object[] args = { onlyAfter, onlyAfter };
            switch (fetchType)
            {
                case FetchType.Selected:
                    string programAreaKey = App.GetProdgramAreaKey();
                    query = "SELECT [ProgramAreaAdvancement].*, [Advancement].[Name] AS [AdvancementName]  " +
                            "FROM [ProgramAreaAdvancement] " +
                            "LEFT JOIN [Advancement] ON [Advancement].[Id] = [ProgramAreaAdvancement].[Advancement] " +
                            "WHERE [ProgramAreaAdvancement].[ProgramArea] = ? " +
                            "AND [ProgramAreaAdvancement].[Active] = 1 "+
                            "ORDER BY [Advancement].[Name]";
                    // The Selected query has a single placeholder, so the argument array is
                    // replaced by the current program area key alone.
                    args = new object[] { programAreaKey };
                    break;
                case FetchType.All:
                    query = "SELECT [ProgramAreaAdvancement].*, "+
                            "[Camp].[Name] AS [CampName], "+
                            "[ProgramArea].[Name] AS [ProgramAreaName], [Advancement].[Name] AS [AdvancementName] " +
                            "FROM [ProgramAreaAdvancement] " +
                            "LEFT JOIN [ProgramArea] " +
                            "ON [ProgramArea].[Id] = [ProgramAreaAdvancement].[ProgramArea] " +
                            "LEFT JOIN [Advancement] " +
                            "ON [Advancement].[Id] = [ProgramAreaAdvancement].[Advancement] " +
                            "LEFT JOIN [Camp] " +
                            "ON[Camp].[Id] = [ProgramArea].[Camp] " +
                            "ORDER BY [Camp].[Name], [ProgramArea].[Name], [Advancement].[Name]";
                    break;
                case FetchType.Active:
                    query = "SELECT [ProgramAreaAdvancement].*, " +
                            "[Camp].[Name] AS [CampName], " +
                            "[ProgramArea].[Name] AS [ProgramAreaName], [Advancement].[Name] AS [AdvancementName] " +
                            "FROM [ProgramAreaAdvancement] " +
                            "LEFT JOIN [ProgramArea] " +
                            "ON [ProgramArea].[Id] = [ProgramAreaAdvancement].[ProgramArea] " +
                            "LEFT JOIN [Advancement] " +
                            "ON [Advancement].[Id] = [ProgramAreaAdvancement].[Advancement] " +
                            "LEFT JOIN [Camp] " +
                            "ON[Camp].[Id] = [ProgramArea].[Camp] " +
                            "WHERE [ProgramAreaAdvancement].[Active] = 1 "+ 
                            "ORDER BY [Camp].[Name], [ProgramArea].[Name], [Advancement].[Name]";
                    break;
            }

            return database.QueryAsync<ProgramAreaAdvancementJoin>(query, args);

        } // End of GetProgramAreaAdvancementList function

        /// <summary>
        /// Plain ProgramAreaAdvancement rows selected by the two cutoff filters.
        /// </summary>
        public Task<List<ProgramAreaAdvancement>> GetProgramAreaAdvancementSync(FetchType fetchType = FetchType.Active, DateTime onlyAfter = default(DateTime))
        {
            // Get collection of program area advancement
            string query = string.Empty;
            switch (fetchType)
            {
                case FetchType.AfterUserUpdate:
                    query = "SELECT * FROM [ProgramAreaAdvancement] WHERE [LastUpdateTime] >= ? AND [ServerUpdateTime] <= ?";
                    break;
                case FetchType.AfterServerUpdate:
                    query = "SELECT * FROM [ProgramAreaAdvancement] WHERE [ServerUpdateTime] >= ?";
                    break;
            }
            return database.QueryAsync<ProgramAreaAdvancement>(query, onlyAfter, onlyAfter);

        } // End of GetProgramAreaAdvancementSync function 

        /// <summary>
        /// Works like GetProgramAreaAdvancementList but for classes. Selected lists the active
        /// classes of App's current program area, sorted by class name and then advancement name.
        /// All and Active add camp, area and advancement names through LEFT JOINs, so a class keeps
        /// its row even if a linked row is missing.
        /// </summary>
        public Task<List<ProgramAreaClassJoin>> GetProgramAreaClassList(FetchType fetchType = FetchType.Active, DateTime onlyAfter = default(DateTime))
        {
            // Get collection of all program area classes
            string query = string.Empty;
            object[] args = { onlyAfter, onlyAfter };
            switch (fetchType)
            {
                case FetchType.Selected:
                    string programAreaKey = App.GetProdgramAreaKey();
                    query = "SELECT [ProgramAreaClass].*, [Advancement].[Name] AS [AdvancementName]  "+
                            "FROM [ProgramAreaClass] " +
                            "LEFT JOIN [Advancement] ON [Advancement].[Id] = [ProgramAreaClass].[Advancement] " +
                            "WHERE [ProgramAreaClass].[ProgramArea] = ? " +
                            "AND [ProgramAreaClass].[Active] = 1 "+
                            "ORDER BY [Name], [Advancement].[Name]";
                    // One value for the single placeholder of the Selected query.
                    args = new object[] { programAreaKey };
                    break;
                case FetchType.All:                 
                    query = "SELECT [ProgramAreaClass].*, "+
                            "[Camp].[Name] AS [CampName], "+
                            "[ProgramArea].[Name] AS [ProgramAreaName], "+
                            "[Advancement].[Name] AS [AdvancementName]  "+
                            "FROM [ProgramAreaClass] " +
                            "LEFT JOIN [ProgramArea] "+
                            "ON [ProgramArea].[Id] = [ProgramAreaClass].[ProgramArea] " +
                            "LEFT JOIN [Advancement] "+
                            "ON [Advancement].[Id] = [ProgramAreaClass].[Advancement] " +
                            "LEFT JOIN [Camp] "+
                            "ON [Camp].[Id] = [ProgramArea].[Camp] "+
                            "ORDER BY [Camp].[Name], [ProgramArea].[Name], [Advancement].[Name], Name";
                    break;
                case FetchType.Active:
                    query = "SELECT [ProgramAreaClass].*, "+
                            "[Camp].[Name] AS [CampName], "+
                            "[ProgramArea].[Name] AS [ProgramAreaName], "+
                            "[Advancement].[Name] AS [AdvancementName]  "+
                            "FROM [ProgramAreaClass] "+
                            "LEFT JOIN [ProgramArea] "+
                            "ON [ProgramArea].[Id] = [ProgramAreaClass].[ProgramArea] "+
                            "LEFT JOIN [Advancement] "+
                            "ON [Advancement].[Id] = [ProgramAreaClass].[Advancement] "+
                            "LEFT JOIN [Camp] "+
                            "ON [Camp].[Id] = [ProgramArea].[Camp] "+
                            "WHERE [ProgramAreaClass].[Active] = 1 "+
                            "ORDER BY [Camp].[Name], [ProgramArea].[Name], [Advancement].[Name], Name";
                    break;
            }

            return database.QueryAsync<ProgramAreaClassJoin>(query, args);

        } // End of GetProgramAreaClassList function

        /// <summary>
        /// Plain ProgramAreaClass rows selected by the two cutoff filters.
        /// </summary>
        public Task<List<ProgramAreaClass>> GetProgramAreaClassSync(FetchType fetchType = FetchType.Active, DateTime onlyAfter = default(DateTime))
        {
            // Get collection of all p. a. programs 
            string query = string.Empty;
            switch (fetchType)
            {
                case FetchType.AfterUserUpdate:
                    query = "SELECT * FROM [ProgramAreaClass] WHERE [LastUpdateTime] >= ? AND [ServerUpdateTime] <= ?";
                    break;
                case FetchType.AfterServerUpdate:
                    query = "SELECT * FROM [ProgramAreaClass] WHERE [ServerUpdateTime] >= ?";
                    break;
            }
            return database.QueryAsync<ProgramAreaClass>(query, onlyAfter, onlyAfter);

        } // End of GetProgramAreaClassSync function 

        /// <summary>
        /// Active returns every reservation sorted by name, with no Active test; the change cases
        /// use the usual cutoff filters.
        /// </summary>
        public Task<List<Reservation>> GetReservationList(FetchType fetchType = FetchType.Active, DateTime onlyAfter = default(DateTime))
        {
            // Get collection of all reservations
            string query = string.Empty;
            switch (fetchType)
            {
                case FetchType.Active:
                    query = "SELECT * FROM [Reservation] ORDER BY [Name]";
                    break;
                case FetchType.AfterUserUpdate:
                    query = "SELECT * FROM [Reservation] WHERE [LastUpdateTime] >= ? AND [ServerUpdateTime] <= ?";
                    break;
                case FetchType.AfterServerUpdate:
                    query = "SELECT * FROM [Reservation] WHERE [ServerUpdateTime] >= ?";
                    break;
            }
            return database.QueryAsync<Reservation>(query, onlyAfter, onlyAfter);

        } // End of GetReservationList function

        /// <summary>
        /// All and Active leave out the row with the fixed Id written into those queries, so it
        /// never appears in staff lists. The two change filters still return it. Active has no
        /// ORDER BY, so its rows come in no set order.
        /// </summary>
        public Task<List<Staff>> GetStaffList(FetchType fetchType = FetchType.Active, DateTime onlyAfter = default(DateTime))
        {
            // Get collection of all staff
            string query = string.Empty;
            switch (fetchType)
            {
                case FetchType.All:
                    query = "SELECT * FROM [Staff] WHERE [Id] <> 'DalsaTix' ORDER BY [Name]";
                    break;
                case FetchType.Active:
                    query = "SELECT * FROM [Staff] WHERE [Id] <> 'DalsaTix' AND [Active] = 1";
                    break;
                case FetchType.AfterUserUpdate:
                    query = "SELECT * FROM [Staff] WHERE [LastUpdateTime] >= ? AND [ServerUpdateTime] <= ?";
                    break;
                case FetchType.AfterServerUpdate:
                    query = "SELECT * FROM [Staff] WHERE [ServerUpdateTime] >= ?";
                    break;
            }
            return database.QueryAsync<Staff>(query, onlyAfter, onlyAfter);

        } // End of GetStaffList function 

        /// <summary>
        /// Scouts belong to a week through their troop's Week column, so every case joins Troop.
        /// Each case rebuilds the argument array so its order matches that case's placeholders,
        /// with the week first.
        /// </summary>
        public Task<List<Scout>> GetScoutList(string week, FetchType fetchType = FetchType.Active, DateTime onlyAfter = default(DateTime))
        {
            // Get collection of scouts
            string query = string.Empty;
            object[] args = { onlyAfter, onlyAfter };
            switch (fetchType)
            {
                case FetchType.Active:
                    query = "SELECT [Scout].* "+
                            "FROM [Scout] "+
                            "JOIN Troop ON Troop.Id = [Scout].Troop " +
                            "WHERE [Troop].[Week] = ? "+
                            "AND [Scout].[Active] = 1 "+
                            "ORDER BY Scout.[Name]";
                    args = new object[] { week };
                    break;
                case FetchType.AfterUserUpdate:
                    query = "SELECT [Scout].* "+
                            "FROM [Scout] "+
                            "JOIN Troop ON Troop.Id = [Scout].Troop "+
                            "WHERE [Troop].[Week] = ? "+
                            "AND [Scout].[LastUpdateTime] >= ? "+
                            "AND [Scout].[ServerUpdateTime] <= ?";
                    args = new object[] { week, onlyAfter, onlyAfter };
                    break;
                case FetchType.AfterServerUpdate:
                    query = "SELECT [Scout].* "+
                            "FROM [Scout] "+
                            "JOIN Troop ON Troop.Id = [Scout].Troop "+
                            "WHERE [Troop].[Week] = ? " +
                            "AND [Scout].[ServerUpdateTime] >= ?";
                    args = new object[] { week, onlyAfter };
                    break;
            }

            return database.QueryAsync<Scout>(query, args);

        } // End of GetScoutList function

        /// <summary>
        /// Returns active scouts of one week with their troop name. Three orderBy labels map to
        /// column lists. Any other value is appended after ORDER BY unchanged, so it must itself be
        /// valid SQL ordering text.
        /// </summary>
        public Task<List<ScoutJoin>> GetScoutList(string week, string orderBy)
        {
            if (orderBy == "Troops") { orderBy = "Troop.Name, Scout.Name"; }
            if (orderBy == "Scouts") { orderBy = "Scout.Name"; }
            if (orderBy == "LastName") { orderBy = "Scout.LastName"; }
            string query = "SELECT [Scout].*, [Troop].[Name] as TroopName "+
                           "FROM [Scout] "+
                           "JOIN Troop ON Troop.Id = [Scout].Troop " + 
                           "WHERE [Troop].[Week] = ? "+
                           "AND [Scout].[Active] = 1 "+
                           "ORDER BY "+orderBy;

            return database.QueryAsync<ScoutJoin>(query, week);

        } // End of GetScoutList function

        public Task<List<Scout>> GetScoutListTroop(string troop)
        {
            string query = "SELECT * FROM [Scout] WHERE [Active] = 1 AND [Troop] = ? ORDER BY [Name]";
            return database.QueryAsync<Scout>(query, troop);

        } // End of GetScoutListTroop function

        /// <summary>
        /// Returns scout advancement rows for syncing. AfterUserUpdate ignores week and program
        /// area. AfterServerUpdate keeps rows whose advancement is offered in the given program
        /// area, for the given week. A scout advancement matching several ProgramAreaAdvancement
        /// rows for that area is returned once per matching row.
        /// </summary>
        public Task<List<ScoutAdvancement>> GetScoutAdvancementList(string week, string programArea, FetchType fetchType = FetchType.Active, DateTime onlyAfter = default(DateTime))
        {
            // Get collection of scout advancements
            string query = string.Empty;
            object[] args = { onlyAfter, onlyAfter };
            switch (fetchType)
            {

                case FetchType.AfterUserUpdate:
                    query = "SELECT [ScoutAdvancement].* "+
                            "FROM [ScoutAdvancement] "+
                            "WHERE [ScoutAdvancement].[LastUpdateTime] >= ? "+
                            "AND   [ScoutAdvancement].[ServerUpdateTime] <= ?";
                    break;
                case FetchType.AfterServerUpdate:
                    query = "SELECT [ScoutAdvancement].* "+
                            "FROM [ScoutAdvancement] " +
                            "JOIN "+
                            "[ProgramAreaAdvancement] " +
                            "ON ProgramAreaAdvancement.[Advancement] = [ScoutAdvancement].Advancement " +
                            "AND   [ProgramAreaAdvancement].[ProgramArea] = ? "+
                            "AND   [ScoutAdvancement].[Week] = ? "+
                            "AND   [ScoutAdvancement].[ServerUpdateTime] >= ?";
                    // Values in placeholder order: program area, week, cutoff.
                    args = new object[] { programArea, week, onlyAfter };
                    break;
            }

            return database.QueryAsync<ScoutAdvancement>(query, args);

        } // End of GetScoutAdvancementList function 

        /// <summary>
        /// Lists one week's scout advancements with scout, advancement and troop names. When
        /// areaKey is non-empty, an extra join and filter limit the list to advancements offered in
        /// that program area. The orderBy labels map to column lists, and any other value is used
        /// as given.
        /// </summary>
        public Task<List<ScoutAdvancementJoin>> GetScoutAdvancementList(string week, string orderBy, string areaKey)
        {
            string joinArea   = string.Empty;
            string whereArea = string.Empty;
            // The week is always the first argument because its placeholder comes first in the
            // WHERE clause; the area key is added after it only when its placeholder is added too.
            var args = new List<object> { week };
            if (!string.IsNullOrEmpty(areaKey))
            {
                // Added only with an area key; like the sync query above, an advancement linked to
                // the area more than once yields one row per link.
                joinArea = "JOIN ProgramAreaAdvancement ON ProgramAreaAdvancement.Advancement = [ScoutAdvancement].Advancement ";
                whereArea = "AND ProgramAreaAdvancement.ProgramArea = ? ";
                args.Add(areaKey);
            }
            else
            {
                whereArea = string.Empty;
            }

            if (orderBy == "Troops") { orderBy = "Troop.Name, Scout.Name, Advancement.Name"; }
            if (orderBy == "Scouts") { orderBy = "Scout.Name, Advancement.Name"; }
            if (orderBy == "Advancements") { orderBy = "Advancement.Name, Troop.Name, Scout.Name"; }
            string query =  "SELECT [ScoutAdvancement].*, "+
                                   "Scout.Name AS ScoutName, "+
                                   "Advancement.Name AS AdvancementName, "+
                                   "Troop.Name AS TroopName, "+
                                   "Troop.Id AS TroopId "+
                            "FROM [ScoutAdvancement] "+
                            "JOIN Scout ON Scout.Id = Scout "+
                            "JOIN Advancement ON Advancement.Id = [ScoutAdvancement].Advancement "+
                            "JOIN Troop ON Troop.Id = [Scout].Troop "+joinArea+
                            "WHERE [ScoutAdvancement].[Week] = ? "+
                            whereArea+
                            "ORDER BY "+orderBy;

            return database.QueryAsync<ScoutAdvancementJoin>(query, args.ToArray());

        } // End of GetScoutAdvancementList function

        /// <summary>
        /// Scout records for one advancement in App's current week, sorted by scout name; the Troop
        /// join drops scouts whose troop row is missing.
        /// </summary>
        public Task<List<ScoutAdvancementJoin>> GetScoutAdvancementListAdvancement(string advancement)
        {
            string currentWeek = App.GetWeekKey();
            string query = "SELECT [ScoutAdvancement].*, Scout.Name AS ScoutName " +
                           "FROM [ScoutAdvancement] " +
                           "JOIN Scout ON Scout.Id = Scout " +
                           "JOIN Troop ON Troop.Id = [Scout].Troop " +
                           "WHERE [ScoutAdvancement].[Advancement] = ? " +
                           "AND [ScoutAdvancement].[Week] = ? " +
                           "ORDER BY Scout.Name";

            return database.QueryAsync<ScoutAdvancementJoin>(query, advancement, currentWeek);

        } // End of GetScoutAdvancementListAdvancement function

        /// <summary>
        /// Returns a list holding the one matching record, or an empty list when the id is unknown
        /// or its scout or troop row is missing.
        /// </summary>
        public Task<List<ScoutAdvancementJoin>> GetSingleScoutAdvancement(string id)
        {
            string query = "SELECT [ScoutAdvancement].*, Scout.Name AS ScoutName " +
                           "FROM [ScoutAdvancement] " +
                           "JOIN Scout ON Scout.Id = Scout " +
                           "JOIN Troop ON Troop.Id = [Scout].Troop " +
                           "WHERE [ScoutAdvancement].[Id] = ? ";

            return database.QueryAsync<ScoutAdvancementJoin>(query,id);

        } // End of GetSingleScoutAdvancement function

        /// <summary>
        /// Every advancement record of one scout across all weeks, sorted by advancement name.
        /// </summary>
        public Task<List<ScoutAdvancementJoin>> GetAdvancementListScout(string scout)
        {
            string query = "SELECT [ScoutAdvancement].*, Advancement.Name AS AdvancementName " +
                           "FROM [ScoutAdvancement] " +
                           "JOIN Advancement ON Advancement.Id = [ScoutAdvancement].Advancement " +
                           "WHERE [Scout] = ?" +
                           "ORDER BY Advancement.Name";

            return database.QueryAsync<ScoutAdvancementJoin>(query, scout);

        } // End of GetAdvancementListScout function

        /// <summary>
        /// Returns requirement completion for one scout, limited to advancements whose key begins
        /// with Trailblazer, an 11-character prefix, hence SUBSTR 1 to 11. Each requirement is tied
        /// to its parent record by the first 32 characters of its own Id, the length of a generated
        /// id. The parent's advancement key comes back in LastUpdateUser through the alias, and
        /// unselected columns keep their defaults.
        /// </summary>
        public Task<List<ScoutAdvancementRequirement>> GetScoutTrailblazer(string scout)
        {
            string query = "SELECT [ScoutAdvancementRequirement].Id, [ScoutAdvancementRequirement].IsComplete, " +
                           "[ScoutAdvancementRequirement].LastUpdateTime, [ScoutAdvancement].[Advancement] AS LastUpdateUser " +
                           "FROM [ScoutAdvancementRequirement] " +
                           "JOIN [ScoutAdvancement] ON [ScoutAdvancement].[Id] = SUBSTR(ScoutAdvancementRequirement.Id,1,32) " +
                           "JOIN [Scout] ON [Scout].[Id] = [ScoutAdvancement].[Scout] " +
                           "WHERE [Scout].[Id] = ?" +
                           "AND  SUBSTR(ScoutAdvancement.Advancement,1,11) ='Trailblazer'";

            return database.QueryAsync<ScoutAdvancementRequirement>(query, scout);

        } // End of GetScoutTrailblazer function

        /// <summary>
        /// Every requirement whose own Id begins with Trailblazer, matched on the first 11
        /// characters of the Id rather than on the Advancement column.
        /// </summary>
        public Task<List<AdvancementRequirement>> GetTrailblazerReqs()
        {
            string query = "SELECT [AdvancementRequirement].* " +
                           "FROM [AdvancementRequirement] "+
                           "WHERE SUBSTR(AdvancementRequirement.Id,1,11) ='Trailblazer'";

            return database.QueryAsync<AdvancementRequirement>(query);

        } // End of GetTrailblazerReqs function

        /// <summary>
        /// Every scout advancement record, in any week, whose advancement key begins with
        /// Trailblazer.
        /// </summary>
        public Task<List<ScoutAdvancement>> GetAdHocTrailblazer()
        {
            string query = "SELECT [ScoutAdvancement].* " +
                           "FROM [ScoutAdvancement] "+
                           "WHERE SUBSTR(ScoutAdvancement.Advancement,1,11) ='Trailblazer'";

            return database.QueryAsync<ScoutAdvancement>(query);

        } // End of GetAdHocTrailblazer function

        /// <summary>
        /// Lists all advancement records of one troop's scouts, with scout and advancement names.
        /// Only Scouts and Advancements add an ORDER BY clause. Any other orderBy leaves the rows
        /// in no set order.
        /// </summary>
        public Task<List<ScoutAdvancementJoin>> GetAdvancementListTroop(string troop, string orderBy)
        {
            string query = "SELECT [ScoutAdvancement].*, Scout.Name AS ScoutName, Advancement.Name AS AdvancementName " +
                           "FROM [ScoutAdvancement] " +
                           "JOIN Scout ON Scout.Id = [ScoutAdvancement].Scout " +
                           "JOIN Advancement ON Advancement.Id = [ScoutAdvancement].Advancement " +
                           "WHERE [Scout].[Troop] = ? ";
            if (orderBy == "Scouts")
            {
                query = query + "ORDER BY Scout.Name, Advancement.Name";
            }

            if (orderBy == "Advancements")
            {
                query = query + "ORDER BY Advancement.Name, Scout.Name";
            }

            return database.QueryAsync<ScoutAdvancementJoin>(query, troop);

        } // End of GetAdvancementListTroop function

        /// <summary>
        /// Scout records tied to one class in App's current week, sorted by scout name.
        /// </summary>
        public Task<List<ScoutAdvancementJoin>> GetScoutAdvancementListClass(string classKey)
        {
            string currentWeek = App.GetWeekKey();
            string query = "SELECT [ScoutAdvancement].*, Scout.Name AS ScoutName " +
                           "FROM [ScoutAdvancement] " +
                           "JOIN Scout ON Scout.Id = Scout " +
                           "WHERE [ScoutAdvancement].[ProgramAreaClass] = ? " +
                           "AND [ScoutAdvancement].[Week] = ? " +
                           "ORDER BY Scout.Name";

            return database.QueryAsync<ScoutAdvancementJoin>(query, classKey, currentWeek);

        } // End of GetScoutAdvancementListClass function

        /// <summary>
        /// Same selection as GetScoutAdvancementListClass, with the troop name added; the inner
        /// Troop join drops records whose scout has no troop row.
        /// </summary>
        public Task<List<ScoutAdvancementJoin>> GetScoutAdvancementListReport(string classKey)
        {
            string currentWeek = App.GetWeekKey();
            string query = "SELECT [ScoutAdvancement].*, Scout.Name AS ScoutName, Troop.Name AS TroopName " +
                           "FROM [ScoutAdvancement] " +
                           "JOIN Scout ON Scout.Id = Scout " +
                           "JOIN Troop ON Troop.Id = Scout.Troop " +
                           "WHERE [ScoutAdvancement].[ProgramAreaClass] = ? " +
                           "AND [ScoutAdvancement].[Week] = ? " +
                           "ORDER BY Scout.Name";

            return database.QueryAsync<ScoutAdvancementJoin>(query, classKey, currentWeek);

        } // End of GetScoutAdvancementListReport function

        /// <summary>
        /// Active returns every requirement sorted by name. AfterUserUpdate applies the cutoff to
        /// the requirement rows themselves. AfterServerUpdate links each requirement to its parent
        /// through the first 32 characters of its Id, then keeps those whose advancement is offered
        /// in the program area for the given week.
        /// </summary>
        public Task<List<ScoutAdvancementRequirement>> GetScoutAdvancementRequirementList(string week, string programArea, FetchType fetchType = FetchType.Active, DateTime onlyAfter = default(DateTime))
        {
            // Get collection of scout advancement requirements
            string query = string.Empty;
            object[] args = { onlyAfter, onlyAfter };
            switch (fetchType)
            {
                case FetchType.Active:
                    query = "SELECT * FROM [ScoutAdvancementRequirement] ORDER BY [Name]";
                    break;
                case FetchType.AfterUserUpdate:
                    query = "SELECT [ScoutAdvancementRequirement].* " +
                            "FROM [ScoutAdvancementRequirement] " +
                            "WHERE  [ScoutAdvancementRequirement].[LastUpdateTime] >= ? "+
                            "AND    [ScoutAdvancementRequirement].[ServerUpdateTime] <= ?";
                    break;
                case FetchType.AfterServerUpdate:
                    query = "SELECT [ScoutAdvancementRequirement].* "+
                            "FROM [ScoutAdvancementRequirement] " +
                            "JOIN "+
                            "[ScoutAdvancement] "+
                            "ON [ScoutAdvancement].[Id] = SUBSTR(ScoutAdvancementRequirement.Id,1,32) "+
                            "JOIN "+
                            "[ProgramAreaAdvancement] "+
                            "ON ProgramAreaAdvancement.[Advancement] = [ScoutAdvancement].Advancement "+
                            "AND    [ProgramAreaAdvancement].[ProgramArea] = ? "+
                            "AND    [ScoutAdvancement].[Week] = ? "+
                            "AND    [ScoutAdvancementRequirement].[ServerUpdateTime] >= ?";
                    // Values in placeholder order: program area, week, cutoff.
                    args = new object[] { programArea, week, onlyAfter };
                    break;
            }

            return database.QueryAsync<ScoutAdvancementRequirement>(query, args);

        } // End of GetScoutAdvancementRequirementList function 

        /// <summary>
        /// Finds the requirement rows that belong to one scout advancement. Their Ids start with
        /// that 32-character id, and the range below matches exactly those Ids. Each row is joined
        /// to its AdvancementRequirement by the name that begins at character 34 of the Id, after a
        /// one-character separator. The arguments bind in placeholder order: the parent id for the
        /// JOIN, then the two bounds.
        /// </summary>
        public Task<List<ScoutAdvancementRequirementJoin>> GetScoutAdvancementRequirementListScout(string scoutAdvancement)
        {
            // The lower bound is the parent id plus ':'. An Id that starts with the parent id and
            // continues with ':' plus more text, or with any higher character, sorts above it.
            string query0 = scoutAdvancement + ":";
            // The upper bound is the parent id plus 'z'. An Id that differs from the parent id
            // within its first 32 characters falls outside one of the two bounds, so only Ids with
            // this exact prefix pass.
            string query1 = scoutAdvancement + "z";
            string query = "SELECT ScoutAdvancementRequirement.*, "+
                           "AdvancementRequirement.Name AS Name, AdvancementRequirement.Title AS Title, "+
                           "AdvancementRequirement.Description AS Description, AdvancementRequirement.NumberNeeded AS NumberNeeded " +
                           "FROM [ScoutAdvancementRequirement] " +
                           "JOIN ScoutAdvancement ON ScoutAdvancement.[Id] = ? "+
                           "JOIN Advancement ON Advancement.[Id] = ScoutAdvancement.[Advancement] " +
                           "JOIN AdvancementRequirement ON AdvancementRequirement.[Advancement] = Advancement.[Id] AND AdvancementRequirement.Name = SUBSTR(ScoutAdvancementRequirement.Id,34) " +
                           "WHERE ScoutAdvancementRequirement.[Id] > ? " +
                           "AND ScoutAdvancementRequirement.[Id] < ? "+
                           "ORDER BY [Name]";

            return database.QueryAsync<ScoutAdvancementRequirementJoin>(query, scoutAdvancement, query0, query1);
        } // End of GetScoutAdvancementRequirementListScout function

        /// <summary>
        /// Returns the same prefix range as GetScoutAdvancementRequirementListScout, without joins.
        /// Every returned Id shares the 32-character prefix, so ordering by Id orders by the
        /// requirement-name suffix.
        /// </summary>
        public Task<List<ScoutAdvancementRequirement>> GetScoutAdvancementRequirementsGrid(string scoutAdvancement)
        {
            string query0 = scoutAdvancement + ":";
            string query1 = scoutAdvancement + "z";
            string query = "SELECT ScoutAdvancementRequirement.* FROM [ScoutAdvancementRequirement] WHERE ScoutAdvancementRequirement.[Id] > ? " +
                           "AND ScoutAdvancementRequirement.[Id] < ? " +
                           "ORDER BY [Id]";
            return database.QueryAsync<ScoutAdvancementRequirement>(query, query0, query1);

        } // End of GetScoutAdvancementRequirementsGrid

        /// <summary>
        /// Returns troops of one week. Active takes only the week. The change filters put the
        /// cutoff values first and the week last, so each case's argument array follows its own
        /// placeholder order.
        /// </summary>
        public Task<List<Troop>> GetTroopList(string week, FetchType fetchType = FetchType.Active, DateTime onlyAfter = default(DateTime))
        {
            // Get collection of troops
            string query = string.Empty;
            object[] args = { onlyAfter, onlyAfter };
            switch (fetchType)
            {
                case FetchType.Active:
                    query = "SELECT * FROM [Troop] WHERE [Active] = 1 AND [Week] = ? ORDER BY [Name]";
                    args = new object[] { week };
                    break;
                case FetchType.AfterUserUpdate:
                    query = "SELECT * FROM [Troop] WHERE [LastUpdateTime] >= ? AND [ServerUpdateTime] <= ? AND [Week] = ?";
                    args = new object[] { onlyAfter, onlyAfter, week };
                    break;
                case FetchType.AfterServerUpdate:
                    query = "SELECT * FROM [Troop] WHERE [ServerUpdateTime] >= ? AND [Week] = ?";
                    args = new object[] { onlyAfter, week };
                    break;
            }
            return database.QueryAsync<Troop>(query, args);

        } // End of GetTroopList function

    } // End of CampTrackDatabase class



} // End of CampTrack namespace
