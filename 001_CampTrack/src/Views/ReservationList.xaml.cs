/*
 * Shows active reservations and opens a reservation editor page, either blank for a new entry or
 * bound to the tapped reservation. Each time the page appears it reloads the list and rebinds the
 * menu.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CampTrack.Views
{
	public partial class ReservationList : ContentPage
	{
		public ReservationList ()
		{
			InitializeComponent ();
		}
		
		protected async override void OnAppearing ()
		{
			base.OnAppearing ();
			// fetch reservations from database
			listView.ItemsSource = App.Database.GetReservationList (FetchType.Active, default (System.DateTime)).Result;
			// set menu bindings
			BindingContext = new MenuModel ((App)Application.Current);
			// The list load above blocks on Result, so this is the method's only real await.
			await Task.Yield ();
		}

		async void OnItemAdded (object sender, EventArgs e)
		{
			await Navigation.PushAsync (new ReservationItem {
				BindingContext = new ViewModels.ReservationVM ()
			});
		}

		async void OnListItemSelected (object sender, SelectedItemChangedEventArgs e)
		{
			// Null selection events, such as a cleared selection, open nothing.
			if (e.SelectedItem != null) {
				var item = (Models.Reservation)e.SelectedItem;
				await Navigation.PushAsync (new ReservationItem {
					BindingContext = new ViewModels.ReservationVM (item)
				});
			}
		}
	}//end class
}//end ns
