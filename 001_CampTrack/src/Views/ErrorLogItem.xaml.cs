/*
 * Code-behind for a XAML-compiled content page that only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ErrorLogItem : ContentPage
    {
		public ErrorLogItem ()
		{
			InitializeComponent ();
		}
	}
}
