/*
 * Declares fetch scopes, file kinds and output targets as numbered enums, with Header texts on the
 * fetch and output members, plus two interfaces: one for file paths, CSV loading, asynchronous
 * saving and a message log, and one for speaking text.
 */
using System.Collections.Generic;

namespace CampTrack
{
    public enum FetchType
    {
        [Header("Fetching all records.")]
        All = 0,
        [Header("Fetching active records.")]
        Active = 1,
        [Header("Fetching after local changes.")]
        AfterUserUpdate = 2,
        [Header("Fetching after server changes.")]
        AfterServerUpdate = 3,
        [Header("Fetching selected record.")]
        Selected = 4
    };

    public enum FileType
    {
        Setup = 0,
        Roster = 1,
        Classes = 2
    }

    public enum OutputType
    {
        [Header("Displaying on screen")]
        Display = 0,
        [Header("Data will be saved in CSV format.")]
        Csv = 1,
        [Header("Data will be saved in RTF format.")]
        Rtf = 2
    }

    public interface IFileHelper
    {
        string GetLocalFilePath(string filename);
        /// <summary>
        /// Returns the parsed CSV as rows, each a list of cell strings.
        /// </summary>
        List<List<string>> LoadCsv(System.IO.Stream filestream);
        System.Threading.Tasks.Task<string> SaveFile(string filedata, string filename);
        void LogMsg(string message);
        List<string> ReadLog();
    }

    public interface ITextToSpeech
    {
        void Speak(string text);
    }
}
