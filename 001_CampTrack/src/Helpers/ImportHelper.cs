/*
 * Reads spreadsheets that are already parsed into rows of cells and writes their contents into
 * App.Database, returning an empty string on success or a message about the first problem.
 * ImportRoster creates the troops and youth scouts for one week. ImportClasses then enrolls those
 * scouts in program-area classes and advancements, finding them by the troop abbreviation from
 * BuildTroopName and a trimmed "First Last" name, so a class import fails with "Troop not found"
 * until the roster is in. ImportSetup loads reference tables generically through reflection.
 * ImportClasses, ImportRoster and ImportSetup each run a checking pass over the rows before a
 * second pass writes, and they report counts through vm.Statistics and progress through
 * vm.CurrentTable and vm.OnViewChanged.
 */
using Xamarin.Forms;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using CampTrack.Models;
using CampTrack.ViewModels;
using CampTrack.Common;

namespace CampTrack.Helpers
{
    // Helper class for advanced file imports
    public class ImportHelper
    {
		// Import something that looks like the Advancement Leads csv output
        public static string ImportClasses(List<List<string>> csv, ImportVM vm, string week, bool ignoreUnknowns)
		{
			// Works in two passes over csv, with row 0 as headers, and handles only rows whose
			// week resolves to the given week id. The first pass checks each row and collects
			// unknown advancement and area names. If there are any and ignoreUnknowns is false, it
			// returns an empty string without writing. Otherwise the second pass creates
			// area-advancement links, classes, enrollments and requirement rows. classCount counts
			// saved ScoutAdvancement rows and reqCount counts their requirement rows.
			int classCount = 0;
			int reqCount = 0;

			List<string> unknownAdvs = new List<string>();
			List<string> unknownAreas = new List<string>();

			// Counts rows from -1, so the header row gets index 0 and is skipped by both passes.
			int index = -1;
            // Only the time of day matters, so the date part is fixed at year 1. Blocks A and B
            // meet 9:00–11:00. H1, H2 and H3 are 50-minute periods starting at 14:00, 15:00 and
            // 16:00.
            DateTime morningStart = new DateTime(1, 1, 1, 9, 0, 0, 0);
            DateTime morningEnd = new DateTime(1, 1, 1, 11, 0, 0, 0);
            DateTime afternoonStart = new DateTime(1, 1, 1, 14, 0, 0, 0);
            DateTime afternoonEnd = new DateTime(1, 1, 1, 14, 50, 0, 0);
			DateTime afternoon2Start = new DateTime(1, 1, 1, 15, 0, 0, 0);
            DateTime afternoon2End = new DateTime(1, 1, 1, 15, 50, 0, 0);
            DateTime afternoon3Start = new DateTime(1, 1, 1, 16, 0, 0, 0);
            DateTime afternoon3End = new DateTime(1, 1, 1, 16, 50, 0, 0);

			// Any exception, including one surfaced through .Result on a database task, ends the
			// import and becomes the returned message. Records inserted before it are not removed
			// here.
			try
			{
				// Figure out where required fields are located in the spreadsheet
				List<string> headers = csv[0];
				// Header names must match exactly, since List.IndexOf compares strings with
				// case-sensitive equality. Council and Status are optional and stay -1 when
				// absent.
				int colWeek = headers.IndexOf("Week");
				if (colWeek == -1)
				{
					colWeek = headers.IndexOf("Week");
				}
				int colCamp = headers.IndexOf("Camp");
				int colTroop = headers.IndexOf("Troop");
				int colCouncil = headers.IndexOf("Council");
				int colLastName = headers.IndexOf("Last Name");
				int colFirstName = headers.IndexOf("First Name");
				int colBlock = headers.IndexOf("Block");
				int colArea = headers.IndexOf("Area");
				int colBadge = headers.IndexOf("Badge");
				int colStatus = headers.IndexOf("Status");

				// Required columns are checked in this order, and only the first missing one is
				// reported.
				if (colWeek == -1)
				{
					return "Missing Week column";
				}
				if (colTroop == -1)
				{
					return "Missing Troop column";
				}
				if (colLastName == -1)
				{
					return "Missing Last Name column";
				}
				if (colFirstName == -1)
				{
					return "Missing First Name column";
				}
				if (colBlock == -1)
				{
					return "Missing Block column";
				}
				if (colCamp == -1)
				{
					return "Missing Camp column";
				}
				if (colArea == -1)
				{
					return "Missing Area column";
				}
				if (colBadge == -1)
				{
					return "Missing Badge column";
				}

				// rowMin is the highest column index in use, so a row must have more cells than
				// that. For example, with Badge at index 8 and no Status column (-1), rowMin is 8
				// and each row needs at least 9 cells.
				int rowMin = Math.Max(colWeek, Math.Max(colCamp, Math.Max(colCouncil, Math.Max(colTroop, Math.Max(colLastName, Math.Max(colFirstName, Math.Max(colBlock, Math.Max(colArea, Math.Max(colBadge, colStatus)))))))));

				// Active rows are loaded once. The loops below search these in-memory lists, and
				// the second pass appends to advancementLinks and classes as it inserts, so later
				// rows find what earlier rows created.
				List<Advancement> advancements = App.Database.GetAdvancementList(FetchType.Active).Result;
				List<List<string>> advancementReqs = new List<List<string>>();

				List<Week> weeks = App.Database.GetWeekList(FetchType.Active).Result;
				List<Camp> camps = App.Database.GetCampList(FetchType.Active).Result;
				List<Troop> troops = App.Database.GetTroopList(week, FetchType.Active).Result;
				List<Scout> scouts = App.Database.GetScoutList(week, FetchType.Active).Result;
				List<ProgramAreaJoin> programAreas = App.Database.GetProgramAreaList(FetchType.Active).Result;
				List<ProgramAreaClassJoin> classes = App.Database.GetProgramAreaClassList(FetchType.Active).Result;
				List<ProgramAreaAdvancementJoin> advancementLinks = App.Database.GetProgramAreaAdvancementList(FetchType.Active).Result;

                // One timestamp and staff name are stamped on every link and class this import
                // creates. Server time stays DateTime.MinValue except on UWP, where it equals the
                // local time.
                DateTime updateTime = DateTime.Now;
				string updateUser = (string)Application.Current.Properties["STAFF"];
                DateTime serverTime = DateTime.MinValue;
                if (Device.RuntimePlatform == "UWP")
                {
                    serverTime = updateTime;
                }

				// advancementReqs runs parallel to advancements: entry i holds the requirement
				// names of advancements[i]. The second pass relies on this when it looks entries
				// up through IndexOf.
				foreach (Advancement item in advancements)
				{
					List<AdvancementRequirement> reqs = App.Database.GetAdvancementRequirementsGrid(item.Id).Result;
					List<string> names = new List<string>();
					foreach (AdvancementRequirement req in reqs)
					{
						names.Add(req.Name);
					}
					advancementReqs.Add(names);
				}

				// First pass: validation only, with nothing written.
				foreach (List<string> row in csv)
                {
					index ++;
					if (index == 0)
					{
						continue;
					}

					if (row.Count <= rowMin)
					{
						return "Short row encountered";
					}

					int intWeek = -1;
					if (!Int32.TryParse(row[colWeek], out intWeek))
					{
						return "Non-numeric week: " + row[colWeek];
					}
					// The week cell is a 1-based position in the active week list, so "3" selects
					// weeks[2]. This check runs before the week filter, so a bad week on any row,
					// even one for another week, stops the whole import.
					if (intWeek < 1 || intWeek > weeks.Count)
					{
						return "Week number out of range: " + row[colWeek];
					}

					Week intInputWeek = weeks[intWeek - 1];

					// Ignore any week but the one we're interested in
					if (intInputWeek.Id != week)
					{
						continue;
					}

					// When the Status column exists, only rows reading exactly "confirmed" or
					// "approved" are processed. Without that column every row counts.
					if (colStatus != -1 && row[colStatus] != "confirmed" && row[colStatus] != "approved")
					{
						continue;
					}

					// A troop or scout missing from the roster aborts the import, while unknown
					// areas and advancements are only collected.
					string troopName = BuildTroopName(row, colTroop, colCouncil);
					Troop troop = troops.FirstOrDefault(x => x.Name == troopName && x.Week == week);
					if (troop == null)
					{
						return "Troop not found: " + troopName;
					}

					string scoutName = row[colFirstName].Trim() + " " + row[colLastName].Trim();
					Scout scout = scouts.FirstOrDefault(x => x.Name == scoutName && x.Troop == troop.Id);
					if (scout == null)
					{
                        return "Scout not found: " + scoutName;
					}

					// Only these five block codes are accepted. They decide the schedule and the
					// Trailblazer suffix later.
					string block = row[colBlock];
					if (block != "A" && block != "B" && block != "H1" && block != "H2" && block != "H3")
					{
						return "Unknown block: " + block;
					}

					// Do we have a suitable class already in the database?
					ProgramAreaJoin foundArea = programAreas.FirstOrDefault(x => x.Name == row[colArea] && x.Camp == row[colCamp]);
					// A row whose camp and area pair is unknown is recorded once and skipped, so
					// its badges are not checked in this pass.
					if (foundArea == null)
					{
                        string areaName = row[colCamp] + " " + row[colArea];
                        if (!unknownAreas.Contains(areaName))
                        {
                            unknownAreas.Add(areaName);
                        }
						continue;
					}

					// A badge cell may name several advancements separated by '&', with tabs
					// removed first. For example, "Archery & Rifle Shooting" yields two parts,
					// each trimmed and normalized before lookup.
					string[] parsedBadges = row[colBadge].Replace("\t", "").Split('&');
					for (int i = 0; i < parsedBadges.Length; i++)
					{
						string badgePart = parsedBadges[i].Trim();

						badgePart = BuildAdvancementName(badgePart, row[colBlock]);

						Advancement realAdv = advancements.FirstOrDefault(x => x.Name == badgePart);
						if (realAdv == null)
						{
                            if (!unknownAdvs.Contains(badgePart))
                            {
                                unknownAdvs.Add(badgePart);
                            }
						}
					}
				}

				// BuildUnknowns rebuilds vm.Unknowns from both lists, leaving it empty when both
				// are empty.
				BuildUnknowns(vm, unknownAdvs, unknownAreas);

				// An empty return here does not mean anything was imported: vm.Unknowns holds the
				// skipped names and vm.Statistics is not updated.
				if (vm.Unknowns != string.Empty && !ignoreUnknowns)
				{
					return string.Empty;
				}
				
				// Confirm their action
				vm.Unknowns = string.Empty;

				// Second pass: repeats the row checks, then processes each badge part of each
				// remaining row.
				index = -1;
				string currentTable = string.Empty;
				foreach (List<string> row in csv)
				{
					index++;
					if (index == 0)
					{
						continue;
					}

					if (row.Count <= rowMin)
					{
						return "Short row encountered";
					}

					int intWeek = -1;
					if (!Int32.TryParse(row[colWeek], out intWeek))
					{
						return "Non-numeric week: " + row[colWeek];
					}
					if (intWeek < 1 || intWeek > weeks.Count)
					{
						return "Week number out of range: " + row[colWeek];
					}

					Week intInputWeek = weeks[intWeek - 1];

					// Ignore any week but the one we're interested in
					if (intInputWeek.Id != week)
					{
						continue;
					}

					if (colStatus != -1 && row[colStatus] != "confirmed" && row[colStatus] != "approved")
					{
						continue;
					}

					string[] parsedBadges = row[colBadge].Replace("\t", "").Split('&');
					for (int i = 0; i < parsedBadges.Length; i++)
					{
						string badgePart = parsedBadges[i].Trim();

						badgePart = BuildAdvancementName(badgePart, row[colBlock]);

						Advancement realAdv = advancements.FirstOrDefault(x => x.Name == badgePart);
						// Unknown advancements are skipped silently in this pass, since the first
						// pass already reported them.
						if (realAdv == null)
						{
                            if (!unknownAdvs.Contains(badgePart))
                            {
                                unknownAdvs.Add(badgePart);
                            }
							continue;
						}
						// Uses the parallel-list rule: the same position in advancementReqs holds
						// this advancement's requirement names.
						int advIndex = advancements.IndexOf(realAdv);
						List<string> reqNames = advancementReqs[advIndex];

						ProgramAreaJoin rowArea = programAreas.FirstOrDefault(x => x.Name == row[colArea] && x.Camp == row[colCamp]);
						if (rowArea == null)
						{
							string areaName = row[colCamp] + " " + row[colArea];
                            if (!unknownAreas.Contains(areaName))
                            {
                                unknownAreas.Add(areaName);
                            }
							continue;
						}

						string troopName = BuildTroopName(row, colTroop, colCouncil);
						Troop troop = troops.FirstOrDefault(x => x.Name == troopName && x.Week == week);
						if (troop == null)
						{
							return "Troop not found: " + troopName;
						}

						string scoutName = row[colFirstName].Trim() + " " + row[colLastName].Trim();
						Scout scout = scouts.FirstOrDefault(x => x.Name == scoutName && x.Troop == troop.Id);
						if (scout == null)
						{
                            return "Scout not found: " + scoutName;
                        }

                        // Progress is reported only when the troop changes, so a file sorted by
                        // troop updates the view once per troop.
                        if (currentTable != troopName)
                        {
                            currentTable = troopName;
                            vm.CurrentTable = "Troop " + troopName;
                            vm.OnViewChanged();
                        }

                        // Build a link from Program Area to Advancement
                        ProgramAreaAdvancement paa = advancementLinks.FirstOrDefault(x => x.Advancement == realAdv.Id && x.ProgramArea == rowArea.Id);
                        if (paa == null)
                        {
                            paa = new ProgramAreaAdvancement();
                            paa.ProgramArea = rowArea.Id;
                            paa.Advancement = realAdv.Id;
                            paa.Active = true;
                            paa.LastUpdateTime = updateTime;
                            paa.LastUpdateUser = updateUser;
                            paa.ServerUpdateTime = serverTime;
                            paa.SetKey(rowArea.Id, realAdv.Id);

                            App.Database.InsertAsync(paa);

                            ProgramAreaAdvancementJoin pa2 = new ProgramAreaAdvancementJoin();
                            pa2.Id = rowArea.Id + realAdv.Id;
                            pa2.ProgramArea = rowArea.Id;
                            pa2.Advancement = realAdv.Id;

                            advancementLinks.Add(pa2);
                        }

                        // For example, camp "North", area "Nature", badge "Bird Study" and block
                        // "A" give "North Nature Bird Study A". Because the block is part of the
                        // name, the same badge taught in two blocks becomes two classes.
                        string className = row[colCamp] + " " + row[colArea] + " " + badgePart + " " + row[colBlock];
						ProgramAreaClass foundClass = classes.FirstOrDefault(x => x.Advancement == realAdv.Id && x.ProgramArea == rowArea.Id && x.Name == className);
						if (foundClass == null)
						{
							foundClass = new ProgramAreaClass();
							foundClass.Name = className;
							foundClass.ProgramArea = rowArea.Id;
							foundClass.Advancement = realAdv.Id;
							foundClass.Active = true;
							foundClass.LastUpdateTime = updateTime;
                            foundClass.LastUpdateUser = updateUser;
                            foundClass.ServerUpdateTime = serverTime;
							// Schedules: A meets Mon/Wed/Fri mornings, B meets Tue/Thu mornings,
							// and H1–H3 meet every weekday in their afternoon period.
							switch (row[colBlock])
							{
								case "A":
									foundClass.Time1Day = "Mon";
									foundClass.Time1Start = morningStart;
									foundClass.Time1End = morningEnd;
									foundClass.Time2Day = "Wed";
									foundClass.Time2Start = morningStart;
									foundClass.Time2End = morningEnd;
									foundClass.Time3Day = "Fri";
									foundClass.Time3Start = morningStart;
									foundClass.Time3End = morningEnd;
									break;
								// B fills only two meeting slots, so Time3 and later keep their
								// defaults.
								case "B":
									foundClass.Time1Day = "Tue";
									foundClass.Time1Start = morningStart;
									foundClass.Time1End = morningEnd;
									foundClass.Time2Day = "Thu";
									foundClass.Time2Start = morningStart;
									foundClass.Time2End = morningEnd;
									break;
								case "H1":
									foundClass.Time1Day = "Mon";
									foundClass.Time1Start = afternoonStart;
									foundClass.Time1End = afternoonEnd;
									foundClass.Time2Day = "Tue";
									foundClass.Time2Start = afternoonStart;
									foundClass.Time2End = afternoonEnd;
									foundClass.Time3Day = "Wed";
									foundClass.Time3Start = afternoonStart;
									foundClass.Time3End = afternoonEnd;
									foundClass.Time4Day = "Thu";
									foundClass.Time4Start = afternoonStart;
									foundClass.Time4End = afternoonEnd;
									foundClass.Time5Day = "Fri";
									foundClass.Time5Start = afternoonStart;
									foundClass.Time5End = afternoonEnd;
									break;
								case "H2":
									foundClass.Time1Day = "Mon";
									foundClass.Time1Start = afternoon2Start;
									foundClass.Time1End = afternoon2End;
									foundClass.Time2Day = "Tue";
									foundClass.Time2Start = afternoon2Start;
									foundClass.Time2End = afternoon2End;
									foundClass.Time3Day = "Wed";
									foundClass.Time3Start = afternoon2Start;
									foundClass.Time3End = afternoon2End;
									foundClass.Time4Day = "Thu";
									foundClass.Time4Start = afternoon2Start;
									foundClass.Time4End = afternoon2End;
									foundClass.Time5Day = "Fri";
									foundClass.Time5Start = afternoon2Start;
									foundClass.Time5End = afternoon2End;
									break;
								case "H3":
									foundClass.Time1Day = "Mon";
									foundClass.Time1Start = afternoon3Start;
									foundClass.Time1End = afternoon3End;
									foundClass.Time2Day = "Tue";
									foundClass.Time2Start = afternoon3Start;
									foundClass.Time2End = afternoon3End;
									foundClass.Time3Day = "Wed";
									foundClass.Time3Start = afternoon3Start;
									foundClass.Time3End = afternoon3End;
									foundClass.Time4Day = "Thu";
									foundClass.Time4Start = afternoon3Start;
									foundClass.Time4End = afternoon3End;
									foundClass.Time5Day = "Fri";
									foundClass.Time5Start = afternoon3Start;
									foundClass.Time5End = afternoon3End;
									break;
								default:
									return "Unknown block: " + row[colBlock];
							}
							// The key comes from the class name. The cached join entry reuses
							// foundClass.Id, so enrollments in later rows point at this class.
							foundClass.SetKey(className);

							App.Database.InsertAsync(foundClass);

							ProgramAreaClassJoin pa2 = new ProgramAreaClassJoin();
							pa2.Name = className;
							pa2.ProgramArea = rowArea.Id;
							pa2.Advancement = realAdv.Id;
							pa2.Id = foundClass.Id;

							classes.Add(pa2);
						}

						// Enrollments are stamped with "Enrolled" as the update user, not the
						// staff name used for links and classes.
						ScoutAdvancement sa = new ScoutAdvancement();
						sa.LastUpdateTime = updateTime;
						sa.LastUpdateUser = "Enrolled";
                        sa.ServerUpdateTime = serverTime;
                        sa.Advancement = realAdv.Id;
						sa.IsComplete = false;
						sa.Week = week;
						sa.ProgramAreaClass = foundClass.Id;
						sa.Scout = scout.Id;

						// An enrollment is a duplicate when the scout already has this
						// advancement, whatever the class. If that happens before anything is
						// saved in this run, the import aborts. Once at least one enrollment is
						// saved, duplicates are skipped, so a file with rows added to an earlier
						// import adds only the new ones.
						ScoutAdvancement exists = App.Database.FetchScoutAdvancementAsync(sa.Scout, sa.Advancement).Result;
						if (exists != null)
						{
							// We allow a soft upgrade of an existing import file
							if (classCount == 0)
							{
								return "Duplicate Advancement " + row[colBadge] + " for " + scoutName + ", you have previously imported classes for this week.";
							}
							continue;
						}

						// The transaction groups the enrollment with one requirement row per name.
						// An advancement with 5 requirements adds 1 to classCount and 5 to
						// reqCount.
						App.Database.BeginTransaction();							
						App.Database.SaveAsync(sa);
						classCount++;
						foreach (string reqName in reqNames)
						{
							ScoutAdvancementRequirement sar = new ScoutAdvancementRequirement();
							sar.IsComplete = false;							
							sar.LastUpdateTime = updateTime;
							sar.LastUpdateUser = "Enrolled";
                            sar.ServerUpdateTime = serverTime;
                            sar.SetKey(sa.Id, reqName);
							App.Database.InsertAsync(sar);
							reqCount ++;
						}						
						App.Database.CommitTransaction();	
					}
				}
			} catch (Exception ex)
			{
                return ex.Message;
			}


			// Statistics are written only on success, after both passes complete.
			vm.Statistics = "Imported" + "\n";
			vm.Statistics += classCount + " Advancements" + "\n";
			vm.Statistics += reqCount + " Advancement Requirements" + "\n";			

			return string.Empty;
		}

        /// <summary>
        /// Maps badge text from the spreadsheet to advancement names as stored: it corrects one
        /// misspelling and shortens one cycling name. Any name starting with Wayfinder or
        /// Trailblazer becomes Trailblazer plus " Block" for blocks A and B, or " Hour" otherwise.
        /// For example, "Wayfinder 2" in H1 becomes "Trailblazer Hour".
        /// </summary>
        private static string BuildAdvancementName(string advName, string block)
        {
            advName = advName.Replace("Horesmanship", "Horsemanship");
            if (advName == "Cycling: Mountain Biking")
            {
                advName = "Cycling";
            }
            if (advName.StartsWith("Wayfinder") || advName.StartsWith("Trailblazer"))
            {
                advName = "Trailblazer";
            }
            if (advName == "Trailblazer")
            {
                if (block == "A" || block == "B")
                {
                    advName += " Block";
                }
                else
                {
                    advName += " Hour";
                }
            }

            return advName;
        }

		/// <summary>
		/// Builds the troop abbreviation as the troop cell, then a space, then each council
		/// character that is uppercase or follows a space. For example, troop "12" with council
		/// "Circle of Fire" gives "12 CoF". Without a Council column the name is just the troop
		/// cell. An empty council cell leaves a trailing space, as in "12 ".
		/// </summary>
		private static string BuildTroopName(List<string> row, int colTroop, int colCouncil)
		{
			StringBuilder name = new StringBuilder(row[colTroop]);

            if (colCouncil != -1)
            {
                name.Append(" ");
                string council = row[colCouncil];
                string lastChar = " ";
                for (int i = 0; i < council.Length; i++)
                {
                    string thisChar = council.Substring(i, 1);
                    char c = thisChar[0];
                    if (Char.IsUpper(c) || lastChar == " ")
                    {
                        name.Append(c);
                    }
                    lastChar = thisChar;
                }
            }

			return name.ToString();
		}

		/// <summary>
		/// Writes one sentence per non-empty list into vm.Unknowns. For example, advancements X and
		/// Y give "Skipped unknown advancements: X, Y. " followed by a newline, and the area
		/// sentence is appended after it.
		/// </summary>
		private static void BuildUnknowns(ImportVM vm, List<String> unknownAdvs, List<string> unknownAreas)
		{
			vm.Unknowns = string.Empty;

			if (unknownAdvs.Count > 0)
			{
				string unknowns = "Skipped unknown advancements:";

				foreach (string item in unknownAdvs)
				{
					unknowns += " " + item + ",";
				}

				unknowns = unknowns.TrimEnd(',');
				unknowns += ". " + "\n";
				vm.Unknowns = unknowns;
			}

			if (unknownAreas.Count > 0)
			{
				string unknowns = "Skipped unknown program areas:";

				foreach (string item in unknownAreas)
				{
					unknowns += " " + item + ",";
				}

				unknowns = unknowns.TrimEnd(',');
				unknowns += ". ";
				vm.Unknowns += unknowns;
			}
		}

        public static string ImportPartials(List<List<string>> csv, PartialsVM vm, string week)
        {

            return string.Empty;
        }

		// Import troop/scout roster
        public static string ImportRoster(List<List<string>> csv, ImportVM vm, string week)
		{
			// Works in two passes over csv for the given week. The first pass rejects files where
			// one troop abbreviation stands for two different councils. The second creates one
			// Troop per abbreviation and one Scout per youth row. troopCount and scoutCount feed
			// vm.Statistics.
			int troopCount = 0;
			int scoutCount = 0;

			try
			{
				List<Week> weeks = App.Database.GetWeekList(FetchType.Active).Result;
				List<Camp> camps = App.Database.GetCampList(FetchType.Active).Result;

                DateTime updateTime = DateTime.Now;
				string updateUser = (string)Application.Current.Properties["STAFF"];
				DateTime serverTime = DateTime.MinValue;
				if (Device.RuntimePlatform == "UWP")
				{
					serverTime = updateTime;
				}

				// troopRef maps an abbreviation to the inserted troop Id. troopFullName maps it to
				// the display name copied onto each scout. troopSanityCheck maps it to the council
				// text first seen for it.
				Dictionary<string, string> troopRef = new Dictionary<string, string>();
				Dictionary<string, string> troopSanityCheck = new Dictionary<string, string>();
				Dictionary<string, string> troopFullName = new Dictionary<string, string>();

				// Figure out where required fields are located in the spreadsheet
				List<string> headers = csv[0];
				// Unit Type, Council and Youth are optional columns. Week, Camp, Troop, Troop
				// Email and both name columns are required.
				int colUnitType = headers.IndexOf("Unit Type");
				int colWeek = headers.IndexOf("Week");
				if (colWeek == -1)
				{
					colWeek = headers.IndexOf("Week");
				}
				int colCamp = headers.IndexOf("Camp");
				int colCouncil = headers.IndexOf("Council");
				int colTroop = headers.IndexOf("Troop");
				int colLastName = headers.IndexOf("Last Name");
				int colFirstName = headers.IndexOf("First Name");
				int colAged = headers.IndexOf("Youth");
				int colEmail =headers.IndexOf("Troop Email");

				if (colWeek == -1)
				{
					return "Missing Week column";
				}
				else if (colCamp == -1)
				{
					return "Missing Camp column";
				}
				else if (colTroop == -1)
				{
					return "Missing Troop column";
				}
				else if (colEmail == -1)
				{
					return "Missing Troop Email column";
				}
				else if (colLastName == -1)
				{
					return "Missing Last Name column";
				}
				else if (colFirstName == -1)
				{
					return "Missing First Name column";
				}
				// Optional columns that are absent are -1, so they never raise rowMin.
				int rowMin = Math.Max(colUnitType, Math.Max(colWeek, Math.Max(colCamp, Math.Max(colCouncil, Math.Max(colTroop, Math.Max(colLastName, Math.Max(colFirstName, colAged)))))));

				// Sanity check the input file
				int colInputWeek = -1;
				Troop t = null;
				List<string> scouts = new List<string>();
				foreach (List<string> row in csv)
				{
					colInputWeek++;
					if (colInputWeek == 0)
					{
						continue;
					}

					if (row.Count <= rowMin)
					{
						return "Short row encountered";
					}

					int intWeek = -1;
					if (!Int32.TryParse(row[colWeek], out intWeek))
					{
						return "Non-numeric week: " + row[colWeek];
					}
					if (intWeek < 1 || intWeek > weeks.Count)
					{
						return "Week number out of range: " + row[colWeek];
					}

					Week intInputWeek = weeks[intWeek - 1];

					// Ignore any week but the one we're interested in
					if (intInputWeek.Id != week)
					{
						continue;
					}

					// For example, troop 12 from councils "Great Lakes" and "Grand Lake" both
					// abbreviate to "12 GL", and that collision is rejected.
					string troopName = BuildTroopName(row, colTroop, colCouncil);
					// Without the Council column every troop's council is empty.
					string council = colCouncil == -1 ? string.Empty : row[colCouncil];
					if (troopSanityCheck.ContainsKey(troopName))
					{
						if (council != troopSanityCheck[troopName])
						{
							return "Two troops have same abbreviation: " + troopName;
						}
					}
					else
					{
						troopSanityCheck.Add(troopName, council);
					}

					// Sanity check unique scout names
					if (colAged == -1 || row[colAged] == "Youth") // only kids
					{
						string fullName = troopName + row[colFirstName] + row[colLastName];
						if (!scouts.Contains(fullName))
						{
							scouts.Add(fullName);
						}
					}
				}

				// Now do the full import
				troopSanityCheck = new Dictionary<string, string>();
				colInputWeek = -1;
				t = null;
				foreach (List<string> row in csv)
				{
					colInputWeek++;
					if (colInputWeek == 0)
					{
						continue;
					}

					if (row.Count <= rowMin)
					{
						return "Short row encountered";
					}

					int intWeek = -1;
					if (!Int32.TryParse(row[colWeek], out intWeek))
					{
						return "Non-numeric week: " + row[colWeek];
					}
					if (intWeek < 1 || intWeek > weeks.Count)
					{
						return "Week number out of range: " + row[colWeek];
					}

					Week intInputWeek = weeks[intWeek - 1];

					// Ignore any week but the one we're interested in
					if (intInputWeek.Id != week)
					{
						continue;
					}

					Week inputWeek = intInputWeek;

					// Four longer council names are collapsed to one shared name in the row
					// itself, so BuildTroopName and FullName both use the shared name.
					string council = colCouncil == -1 ? string.Empty : row[colCouncil];
					if (council == "North East Illinois Aptakisic")
					{
						row[colCouncil] = council = "North East Illinois";
					}
					if (council == "North East Illinois North Star")
					{
						row[colCouncil] = council = "North East Illinois";
					}
					if (council == "North East Illinois Potawatomi")
					{
						row[colCouncil] = council = "North East Illinois";
					}
					if (council == "North East Illinois Provisional")
					{
						row[colCouncil] = council = "North East Illinois";
					}
					string troopName = BuildTroopName(row, colTroop, colCouncil);

                    // Progress is shown for every processed row.
                    vm.CurrentTable = troopName;
                    vm.OnViewChanged();

                    if (troopSanityCheck.ContainsKey(troopName) && council != troopSanityCheck[troopName])
					{
						return "Two troops have same abbreviation: " + troopName;
					}

					// The first row for an abbreviation creates the troop, and later rows only add
					// scouts. For example, troop "12" with council "Great Lakes" and no Unit Type
					// column gets FullName "Troop 12, Great Lakes", while Unit Type "Crew" gives
					// "Crew 12, Great Lakes".
					if (!troopRef.ContainsKey(troopName))
					{
						t = new Troop();
						t.Name = troopName;
						t.FullName = "Troop ";
						if (colUnitType != -1)
						{
							t.FullName = row[colUnitType] + " ";
						}
						t.FullName += row[colTroop];
                        if (colCouncil != -1)
						{
							t.FullName += ", " + row[colCouncil];
						}
						// The lead and email are taken only from the troop's first row, and only
						// when that row is not a youth. Without a Youth column they are never set.
						if (colAged != -1 && row[colAged] != "Youth")
						{
							t.AdvancementLead = row[colFirstName] + " " + row[colLastName];
							t.EmailAddresses = row[colEmail];
						}
						// The troop key combines the abbreviation and the week, so the same troop
						// can exist once per week.
						t.Week = weeks[intWeek - 1].Id;

						Camp c = camps.Where(p => p.Name == row[colCamp]).FirstOrDefault();

						t.Camp = c.Id;
						t.Active = true;
						t.LastUpdateTime = updateTime;
						t.LastUpdateUser = updateUser;
                        t.ServerUpdateTime = serverTime;
                        t.SetKey(t.Name, inputWeek.Id);
						// InsertAsync waits, so a duplicate-key failure lands in this catch.
						try
						{
							App.Database.InsertAsync(t);
						}
						catch
						{
							return "Duplicate Troop " + t.Id + ", you have previously imported this roster week";
						}
						troopCount ++;
						troopRef.Add(troopName, t.Id);
						troopFullName.Add(troopName, t.FullName);
						troopSanityCheck.Add(troopName, council);
					}

					// Only enroll scouts that are kids
					if (colAged == -1 || row[colAged] == "Youth")
					{
						Scout s = new Scout();
						s.FirstName = row[colFirstName];
						s.LastName = row[colLastName];
                        s.Name = s.FirstName.Trim() + " " + s.LastName.Trim();
						s.RegisteredUnit = troopFullName[troopName];
						s.Troop = troopRef[troopName];
						s.Active = true;
						s.LastUpdateTime = updateTime;
						s.LastUpdateUser = updateUser;
                        s.ServerUpdateTime = serverTime;
                        try
						{
							s.SetKey(s.Troop, s.Name);
							App.Database.InsertAsync(s);
							// Counted after the insert, so a failed insert is not included.
							scoutCount ++;
						}
						catch
						{
						}
					}
				}
			} catch (Exception ex)
			{
                return ex.Message;
			}

			vm.Statistics = "Imported" + "\n";
			vm.Statistics += troopCount + " Troops" + "\n";
			vm.Statistics += scoutCount + " Scouts" + "\n";

			return string.Empty;
		}

		// Import something that looks like the admin view of the tables
        public static string ImportSetup(List<List<string>> csv, ImportVM vm)
		{
            // Imports a sheet made of sections. A "Table" row names a class in CampTrack.Models
            // and lists property names from column 2 up to the first empty cell. The rows after it
            // give values in that order from column 2, and column 1 may hold an "ID:key" alias.
            // Blank rows and single-cell rows that are empty or start with '*' are skipped. The
            // whole sheet is checked before any row is written.
            int advCount = 0;
            int reqCount = 0;
            int areaCount = 0;
            int weekCount = 0;
            int resCount = 0;
            int campCount = 0;
            int staffCount = 0;
			string currentTable = string.Empty;

            DateTime updateTime = DateTime.Now;
            string updateUser = (string)Application.Current.Properties["STAFF"];
            DateTime serverTime = DateTime.MinValue;
            if (Device.RuntimePlatform == "UWP")
            {
                serverTime = updateTime;
            }

            // Section state carried across rows: t is the model type, properties are all its
            // runtime properties, props are the listed columns, and the id* variables are
            // positions within properties.
            Type t = null;
            List<PropertyInfo> properties = null;
            List<PropertyInfo> props = null;
			string currentValue = string.Empty;
			int idIndex = -1;
			int idActive = -1;
			int idLastUpdateTime = -1;

			// tempKeys maps an alias to the Id of the record saved for it. A value "ID:key"
			// resolves only to a row saved earlier. An unknown key throws, and a reused alias
			// throws on Add, either way ending the import with that message.
			Dictionary <string, string> tempKeys = new Dictionary<string, string>();
			
			try
            {
                // Validate column names and spreadsheet shape before addding anything
				int rowSize = 0;
                foreach (List<string> row in csv)
                {
                    if (row.Count == 0)
                    {
                        continue;
                    }
                    if (row.Count == 1 && (row[0] == string.Empty || row[0].StartsWith("*")))
                    {
                        continue;
                    }
                    // Every row that is not skipped needs at least four cells, including Table
                    // rows, which therefore list at least two columns.
                    if (row.Count < 4)
                    {
                        return "Short row encountered";
                    }
                    if (row[0] == "Table")
                    {
                        rowSize = 0;
                        currentTable = row[1];
                        // The table name must match a model class name in that namespace exactly.
                        t = Type.GetType("CampTrack.Models." + currentTable);
                        if (t == null)
                        {
                            return "Unknown table name: " + currentTable;
                        }
                        for (int i = 2; i < row.Count; i++)
                        {
                            if (string.IsNullOrEmpty(row[i]))
                            {
                                break;
                            }
                            if (t.GetRuntimeProperty(row[i]) == null)
                            {
                                return "Unknown column name: " + row[1];
                            }
                            rowSize++;
                        }
                    }
                    if (row[0] != "Update")
                    {
                        if (t == null)
                        {
                            return "First row, first column must be Table";
                        }

                        // A data row needs a cell for each listed column after the first two. For
                        // example, a Table row listing 3 columns requires at least 5 cells.
                        if (row.Count - 2 < rowSize)
                        {
                            return currentTable + " had rows with too few columns";
                        }
                    }
                }
                // Spreadsheet verified, now do the import
                string lastAdvancementName = string.Empty;
			    foreach (List<string> row in csv)
                {
                    if (row.Count == 0)
                    {
                        continue;
                    }
                    if (row.Count == 1 && (row[0] == string.Empty || row[0].StartsWith("*")))
                    {
                        continue;
                    }
                    if (row.Count < 4)
                    {
                        return "Short row encountered";
                    }
                    if (row[0] == "Table")
                    {
                        props = new List<PropertyInfo>();
                        currentTable = row[1];
                        t = Type.GetType("CampTrack.Models." + currentTable);
                        if (t == null)
                        {
                            return "Unknown table name: " + currentTable;
                        }
                        properties = t.GetRuntimeProperties().ToList();
                        for (int i = 2; i < row.Count; i++)
                        {
                            if (string.IsNullOrEmpty(row[i]))
                            {
                                break;
                            }
                            PropertyInfo pi = t.GetRuntimeProperty(row[i]);
                            if (pi == null)
                            {
                                return "Unknown column name: " + row[1];
                            }
                            props.Add(pi);
                        }

						// Id is required on every table, while Active and LastUpdateTime are
						// optional.
						idIndex = properties.IndexOf(properties.Where(p => p.Name == "Id").FirstOrDefault());
						if (idIndex == -1)
						{
							return "Id column not found for " + currentTable;
						}
						idActive = properties.IndexOf(properties.Where(p => p.Name == "Active").FirstOrDefault());
						idLastUpdateTime = properties.IndexOf(properties.Where(p => p.Name == "LastUpdateTime").FirstOrDefault());

                        // Each section gets a fresh timestamp.
                        updateTime = DateTime.Now;
                        if (Device.RuntimePlatform == "UWP")
                        {
                            serverTime = updateTime;
                        }
                    }      
					else if (row[0] == "Update")
					{
						string lastId = row[4];
						if (lastId.StartsWith("ID:") && lastId.Length > 3)
						{
							lastId = tempKeys[lastId.Substring(3)];
						}
						string newFilter = row[2];
						if (newFilter.StartsWith("ID:") && newFilter.Length > 3)
						{
							newFilter = tempKeys[newFilter.Substring(3)];
						}

						App.Database.BeginTransaction();
						App.Database.CommitTransaction();

					}
					else
                    {
                        if (t == null)
                        {
                            return "First row, first column must be Table";
                        }

                        if (row.Count - 2 < props.Count)
                        {
                            return currentTable + " had rows with too few columns";
                        }

                        // A new instance is built for each data row through the type's
                        // parameterless constructor.
                        object o = Activator.CreateInstance(t);

                        int index;
                        for (index = 0; index < props.Count; index++)
                        {
							currentValue = row[index + 2];

							// Support cross-references between tables via IDs
							if (currentValue.StartsWith("ID:") && currentValue.Length > 3)
							{
								currentValue = tempKeys[currentValue.Substring(3)];
							}
							PropertyInfo pi = props[index];
							// A blank date cell leaves the property at its default value.
							if (pi.PropertyType == typeof(DateTime))
							{
								if (currentValue == string.Empty)
								{
									continue;
								}
							}
							// "1", "0" and any casing of true or false become "true" or "false".
							// Any other text is passed on, and if Convert.ChangeType cannot read
							// it the import ends with its message.
							if (pi.PropertyType == typeof(bool))
                            {
                                if (currentValue == "1")
                                {
                                    currentValue = "true";
                                }
                                if (currentValue == "0")
                                {
                                    currentValue = "false";
                                }
								if (currentValue.ToUpper() == "TRUE")
								{
									currentValue = "true";
								}
                                if (currentValue.ToUpper() == "FALSE")
                                {
                                    currentValue = "false";
                                }
                            }
                            // Convert.ChangeType parses numbers and dates with the current
                            // culture.
                            pi.SetValue(o, Convert.ChangeType(currentValue, pi.PropertyType), null);
                        }

                        // Active is forced to true whatever the sheet says. The stamp fills
                        // LastUpdateTime and the next two properties in reflected order with the
                        // user and the server time.
                        if (idActive != -1)
                        {
                            properties[idActive].SetValue(o, true);
                        }
                        if (idLastUpdateTime != -1)
                        {
                            properties[idLastUpdateTime].SetValue(o, updateTime);
                            properties[idLastUpdateTime + 1].SetValue(o, updateUser);
							properties[idLastUpdateTime + 2].SetValue(o, serverTime);
						}

                        // Advancement rows use their first value as Id and remember it.
                        // AdvancementRequirement rows get Id "advancement:value" from the last
                        // Advancement above them, so requirements must follow their advancement.
                        // For example, "Archery" then requirement "1" gives "Archery:1".
                        switch (t.Name.ToUpper())
                        {
                            case "ADVANCEMENT":
                                vm.CurrentTable = Utilities.ReadableString(row[1].Replace("ID:",""));
                                vm.OnViewChanged();
                                properties[idIndex].SetValue(o, row[2]);
                                lastAdvancementName = row[2];
                                App.Database.InsertAsync(o);
                                advCount++;
                                break;
                            case "ADVANCEMENTREQUIREMENT":
                                properties[idIndex].SetValue(o, lastAdvancementName + ":" + row[2]);
                                App.Database.InsertAsync(o);
                                reqCount++;
                                break;
                            // The row takes the Id of the first active reservation, so it is saved
                            // under that existing key. An empty list throws and ends the import.
                            case "RESERVATION":
                                List<Reservation> res = App.Database.GetReservationList(FetchType.Active).Result;
                                Reservation r = (Reservation)o;
                                r.Id = res[0].Id;
                                App.Database.SaveAsync(r);
                                resCount++;
                                break;
                            case "PROGRAMAREA":
                                ProgramArea pa = (ProgramArea)o;
                                pa.SetKey(pa.Camp, pa.Name);
                                App.Database.InsertAsync(pa);
                                areaCount++;
                                break;
                            case "WEEK":
                                Week wk = (Week)o;
                                wk.SetKey(wk.Name);
                                App.Database.InsertAsync(wk);
                                weekCount++;
                                break;
                            case "CAMP":
                                Camp ca = (Camp)o;
                                ca.SetKey(ca.Name);
                                App.Database.InsertAsync(ca);
                                campCount++;
                                break;
                            // The password is hashed before saving. The role has spaces turned
                            // into underscores and is parsed as a UserType. When parsing fails,
                            // Enum.TryParse leaves the default value, so PermissionLevel becomes
                            // that value's number.
                            case "STAFF":
                                Staff st = (Staff)o;
                                st.Password = Utilities.GenerateHash(st.Password);
                                st.Role = st.Role.Trim().Replace(" ", "_");
                                UserType ut;
                                Enum.TryParse(st.Role, out ut);
                                st.PermissionLevel = (int)ut;
                                App.Database.SaveAsync(st);
                                staffCount++;
                                break;
                            default:
								App.Database.SaveAsync(o);
                                break;
                        }
						// The alias is recorded after the save, from the object's Id read as a
						// string, so later rows can refer to this record.
						if (idIndex != -1 && row[1].StartsWith("ID:") && row[1].Length > 3)
						{
							PropertyInfo pi2 = properties[idIndex];
							string key = row[1].Substring(3);
							string value = (string)pi2.GetValue(o);
							tempKeys.Add(key, value);
						}
                    }
                }
            } catch (Exception ex)
            {
                return ex.Message;
            }

            // Only counts that are not zero are listed. Tables handled by the default case are
            // saved but not counted.
            vm.Statistics = "Imported" + "\n";
            if (advCount != 0)
            {
                vm.Statistics += advCount + " Advancements\n";
            }
            if (reqCount != 0)
            {
                vm.Statistics += reqCount + " Advancement Requirements\n";
            }
            if (areaCount != 0)
            {
                vm.Statistics += areaCount + " Program Areas\n";
            }
            if (weekCount != 0)
            {
                vm.Statistics += weekCount + " Weeks\n";
            }
            if (resCount != 0)
            {
                vm.Statistics += resCount + " Reservation\n";
            }
            if (campCount != 0)
            {
                vm.Statistics += campCount + " Camps\n";
            }
            if (staffCount != 0)
            {
                vm.Statistics += staffCount + " Staffs\n";
            }

            return string.Empty;
        }
    }
}
