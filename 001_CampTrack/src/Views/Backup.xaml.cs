/*
 * Page showing the device location of the app's SQLite database file.
 */
using CampTrack.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Backup : ContentPage
    {
        public Backup()
        {
            InitializeComponent();

            // Path resolved by the platform's registered IFileHelper.
            FilePath.Text = DependencyService.Get<IFileHelper>().GetLocalFilePath("CampTrackSQLite.db3");
        }
    }
}
