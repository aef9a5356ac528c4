// Replacement for the Xamarin.Plugin.FilePicker package (not served by the registry here).
// Picking asks the user for a file's path on the screen, as the device's picker would, and
// reads that file for real; a blank answer or Cancel is a cancelled pick.
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Plugin.FilePicker.Abstractions;
using Xamarin.Forms;

namespace Plugin.FilePicker.Abstractions
{
    /// <summary>
    /// A picked file: its name, path and contents.
    /// </summary>
    public class FileData
    {
        public FileData()
        {
        }

        public FileData(string filePath, string fileName, byte[] dataArray)
        {
            FilePath = filePath;
            FileName = fileName;
            DataArray = dataArray;
        }

        public byte[] DataArray { get; set; }

        public string FileName { get; set; }

        public string FilePath { get; set; }
    }

    public interface IFilePicker
    {
        Task<FileData> PickFile();

        bool OpenFile(FileData fileToOpen);
    }
}

namespace Plugin.FilePicker
{
    public static class CrossFilePicker
    {
        static readonly Lazy<IFilePicker> implementation = new Lazy<IFilePicker>(() => new FilePickerImplementation());

        public static IFilePicker Current => implementation.Value;
    }

    /// <summary>
    /// Asks for the path through the current page's prompt and reads the file.
    /// </summary>
    public class FilePickerImplementation : IFilePicker
    {
        public async Task<FileData> PickFile()
        {
            Page page = Application.Current.MainPage;
            string path = await page.DisplayPromptAsync("Select File", "Path of the file to open", "OK", "Cancel");
            if (string.IsNullOrWhiteSpace(path))
            {
                return null;
            }
            path = path.Trim();
            if (!File.Exists(path))
            {
                await page.DisplayAlert("Select File", "File not found: " + path, "OK");
                return null;
            }
            return new FileData(Path.GetFullPath(path), Path.GetFileName(path), File.ReadAllBytes(path));
        }

        /// <summary>
        /// Shows the file's text, as a viewer on the device would.
        /// </summary>
        public bool OpenFile(FileData fileToOpen)
        {
            if (fileToOpen?.DataArray == null)
            {
                return false;
            }
            Application.Current.MainPage.DisplayAlert(fileToOpen.FileName, Encoding.UTF8.GetString(fileToOpen.DataArray), "OK");
            return true;
        }
    }
}
