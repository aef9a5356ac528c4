/*
 * Supplies the shared code's file services on Android: a path in the app's documents folder, a
 * plain-text trace log, a CSV parser and a text-file writer. GetLocalFilePath also asks for
 * storage permissions when write access is missing. It then blocks until MainActivity's permission
 * callback cancels App.ecb or about nine seconds pass. The log methods, ReadLog and SaveFile all
 * use the root of external storage, and each write is followed by a media scan so the media store
 * indexes the file. LoadCsv reports a stream it can't read through LogMsg.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using CampTrack.Droid;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;


using Path = System.IO.Path;

using Debug = System.Diagnostics.Debug;

[assembly: Xamarin.Forms.Dependency(typeof(CampTrack.Droid.FileHelper))]



namespace CampTrack.Droid
{
    /// <summary>
    /// Registered with the Xamarin.Forms DependencyService by the assembly attribute above, so
    /// shared code reaches it through IFileHelper.
    /// </summary>
    public class FileHelper : IFileHelper
    {

        /// <summary>
        /// The permission step never changes the result: it is always the documents folder joined
        /// with filename, so "data.db3" gives "&lt;documents&gt;/data.db3", whether or not the file
        /// exists.
        /// </summary>
        public string GetLocalFilePath(string filename)
        {


            string path = string.Empty;
            path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);

            // The folder is created here so callers can create their file at the returned path
            // straight away.
            bool exists = System.IO.Directory.Exists(path);
            if (!exists)
                System.IO.Directory.CreateDirectory(path);

            Activity activity = MainActivity.Instance;

            // Only write access is checked, though the request below also asks for read and
            // internet access.
            var state0 = ContextCompat.CheckSelfPermission(Android.App.Application.Context, Manifest.Permission.WriteExternalStorage);

            if (state0 != Permission.Granted)
            {
                try
                {

                    // The request returns at once, and the answer arrives later in
                    // MainActivity.OnRequestPermissionsResult, which cancels App.ecb.
                    ActivityCompat.RequestPermissions(activity, new string[]
                    {
                    Manifest.Permission.WriteExternalStorage,
                    Manifest.Permission.ReadExternalStorage,
                    Manifest.Permission.Internet
				    }, RequestExternalStorageId);
                    // A new source is made for each request, and the callback cancels whichever
                    // one App.ecb holds at that moment.
                    App.ecb = new CancellationTokenSource();
                    Task t1 = Task.Run(() =>
                    {
                        try
                        {
                            // With i running from 1 to 9, this polls once a second, so the wait
                            // ends after about nine seconds if no answer comes. A cancel is
                            // noticed at the next check, up to a second late.
                            for (int i = 1; i < 10; i++)
                            {
                                if (App.ecb.Token.IsCancellationRequested)
                                    break;
                                Task.Delay(1000).Wait();
                            }
                        }
                        catch
                        {
                        }
                    });
                    // Blocks the caller until the loop ends, and the path is returned whether the
                    // permission was granted or not.
                    t1.Wait();
                }
                catch (Exception ex)
                {
                    // A failed request or wait is only logged, and the path is still returned.
                    App.LogMsg(ex.ToString());
                }
            }
            return Path.Combine(path, filename);
        }

        /// <summary>
        /// The one log file that LogStatic, LogMsg and ReadLog share, kept in the root of external
        /// storage.
        /// </summary>
        const string logname = "RtTrace.txt";

        /// <summary>
        /// Static so MainActivity's exception handlers can log without an instance. Each entry is
        /// one line prefixed with the local time, and a failed append throws to the caller.
        /// </summary>
        public static void LogStatic(string message)
        {


            string logpath = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
            logpath = Path.Combine(logpath, logname);
            File.AppendAllText(logpath, DateTime.Now.ToString() + ": " + message + System.Environment.NewLine);
            Android.Media.MediaScannerConnection.ScanFile(Android.App.Application.Context, new string[] { logpath }, null, null);

        }
        /// <summary>
        /// Returns at most the last 100 lines. On a read error, such as a missing file, it returns
        /// the lines read so far plus one timestamped line holding the exception.
        /// </summary>
        public List<string> ReadLog()
        {
            List<string> logs = new List<string>();
            try
            {
                string logpath = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
                logpath = Path.Combine(logpath, logname);
                StreamReader sr = new StreamReader(logpath);
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    logs.Add(line);
                    if (logs.Count > 100)
                        logs.RemoveAt(0);
                }
                sr.Close();
            }
            catch (Exception ex)
            {
                logs.Add(DateTime.Now.ToString() + ": " + ex.ToString());
                return logs;
            }

            return logs;

        }



        /// <summary>
        /// Instance form of LogStatic with the same file and format. It has no catch, so a write
        /// failure reaches the caller.
        /// </summary>
        public void LogMsg(string message)
        {


            string logpath = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
            logpath = Path.Combine(logpath, logname);
            File.AppendAllText(logpath, DateTime.Now.ToString() + ": " + message + System.Environment.NewLine);

            Android.Media.MediaScannerConnection.ScanFile(Android.App.Application.Context, new string[] { logpath }, null, null);


        }


        /// <summary>
        /// One list of cells a line. Quoted cells may hold commas, line breaks and doubled quotes,
        /// a quote inside an unquoted cell is kept, and a line starting with "*" is a comment kept
        /// as one cell. Null when the stream can't be read.
        /// </summary>
        public List<List<string>> LoadCsv(Stream filestream)
        {
            string text;
            try
            {
                // The whole stream is read into memory before parsing.
                text = new StreamReader(filestream).ReadToEnd();
            }
            catch (Exception ex)
            {
                LogMsg(ex.ToString());
                return null;
            }

            List<List<string>> rows = new List<List<string>>();
            List<string> row = new List<string>();
            System.Text.StringBuilder cell = new System.Text.StringBuilder();
            // True between an opening quote and its closing quote, and while it is true, commas
            // and line breaks are cell text.
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    // Inside quotes a doubled quote adds one quote and skips the second. A single
                    // quote ends the quoting but not the cell, so "ab"c yields abc.
                    if (c != '"')
                        cell.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"')
                        cell.Append(text[++i]);
                    else
                        quoted = false;
                }
                else if (c == '*' && row.Count == 0 && cell.Length == 0)
                {
                    // A '*' at the very start of a line takes the rest of that line as one cell. i
                    // is set so the next pass lands on the line break and closes the row, and
                    // "*note,x" then a newline gives the row ["*note,x"].
                    int end = text.IndexOfAny(new[] { '\r', '\n' }, i);
                    cell.Append(end < 0 ? text.Substring(i) : text.Substring(i, end - i));
                    i = (end < 0 ? text.Length : end) - 1;
                }
                else if (c == '"' && cell.Length == 0)
                    quoted = true;
                else if (c == ',')
                {
                    row.Add(cell.ToString());
                    cell.Clear();
                }
                else if (c == '\r' || c == '\n')
                {
                    // CR LF counts as one break, and a lone CR or LF also ends a row. A blank line
                    // gives a row with one empty cell.
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                        i++;
                    row.Add(cell.ToString());
                    rows.Add(row);
                    row = new List<string>();
                    cell.Clear();
                }
                else
                    cell.Append(c);
            }
            // A trailing line break adds no empty row, and empty text gives an empty list.
            if (row.Count > 0 || cell.Length > 0)
            {
                row.Add(cell.ToString());
                rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// Writes the text to the file in external storage, beside the log, and returns its path.
        /// </summary>
        public async Task<string> SaveFile(string filedata, string filename)
        {
            // The name is joined to the external storage root, and StreamWriter replaces any
            // existing file there.
            string path = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, filename);
            using (StreamWriter writer = new StreamWriter(path))
            {
                await writer.WriteAsync(filedata);
            }
            // Scanned only after the writer is disposed, so the file is complete and closed.
            Android.Media.MediaScannerConnection.ScanFile(Android.App.Application.Context, new string[] { path }, null, null);
            return path;
        }


        /// <summary>
        /// MainActivity's callback cancels the wait for any request code, not just this one.
        /// </summary>
        const int RequestExternalStorageId = 1;

    

    }

}
