/*
 * Lists advancement requirements from the app database, reloading them each time the page appears;
 * adding opens an item page with an empty view model, selecting opens one wrapping the chosen
 * requirement.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CampTrack.Models;
using CampTrack.ViewModels;

namespace CampTrack.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AdvancementRequirementList : ContentPage
	{
		public AdvancementRequirementList ()
		{
			InitializeComponent ();
		}

		protected override async void OnAppearing() {
			base.OnAppearing();

			// Reloaded on every appearance, so the list reflects changes made while another page
			// was on top.
			listView.ItemsSource = App.Database.GetAdvancementRequirementList().Result;
			BindingContext = new MenuModel((App)Application.Current);

			await Task.Yield();
		}

		async void OnItemAdded(object sender, EventArgs e) {
			await Navigation.PushAsync(new AdvancementRequirementItem
			{
				BindingContext = new AdvancementRequirementVM()
			});
		}

		async void OnListItemSelected(object sender, SelectedItemChangedEventArgs e) {
			// SelectedItem is null when the selection is cleared, so no page is pushed then.
			if (e.SelectedItem != null) {
				AdvancementRequirement adv = (AdvancementRequirement)e.SelectedItem;

				await Navigation.PushAsync(new AdvancementRequirementItem
				{
					BindingContext = new AdvancementRequirementVM(adv)
				});
			}

		}

	}
}
