/*
 * Camp page that builds its XAML layout and, whenever it appears, drops the save toolbar item if
 * the bound camp view model disallows saving.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using CampTrack.Models;
using CampTrack.ViewModels;

namespace CampTrack.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CampItem : ContentPage
	{
        /// <summary>
        /// View of Camp object
        /// </summary>
		public CampItem ()
		{
			InitializeComponent ();
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();
			// The cast requires BindingContext to be a CampVM before the page appears.
			if (!( (CampVM) BindingContext).CanSave) ViewHelpers.RemoveSave(ToolbarItems);
			await Task.Yield();
		}

	}
}
