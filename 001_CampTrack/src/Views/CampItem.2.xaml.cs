using CampTrack.Models;
using CampTrack.ViewModels;
using Xamarin.Forms;

namespace CampTrack.Views
{
	public partial class CampItem : ContentPage
	{
        /// <summary>
        /// View of Camp object
        /// </summary>
		public CampItem ()
		{
			InitializeComponent ();
		}
	}
}
