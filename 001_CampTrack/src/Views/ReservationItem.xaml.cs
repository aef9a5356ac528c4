/*
 * Code-behind for a page showing a reservation; each time it appears, it removes the save toolbar
 * item when the bound view model reports saving isn't allowed.
 */
using System;
using CampTrack.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReservationItem : ContentPage
    {
        public ReservationItem()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // BindingContext must already be a ReservationVM here, or the cast throws.
            if (!((ReservationVM)BindingContext).CanSave)
            {
                ViewHelpers.RemoveSave(ToolbarItems);
            }

            await Task.Yield();
        }

    }
}
