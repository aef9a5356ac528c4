/*
 * Builds the page from XAML and, each time it appears, removes the save toolbar item unless the
 * bound WeekVM allows saving.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CampTrack.ViewModels;

namespace CampTrack.Views
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class WeekItem : ContentPage
	{
		public WeekItem()
		{
			InitializeComponent();
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			// The binding context must already be a WeekVM here; null or another type throws.
			if (!((WeekVM)this.BindingContext).CanSave)
			{
				ViewHelpers.RemoveSave(ToolbarItems);
			}

			await Task.Yield();
		}
	}
}
