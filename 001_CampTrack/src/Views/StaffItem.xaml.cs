/*
 * A compiled XAML page that removes its Save toolbar item each time it appears, if the bound staff
 * view model reports that saving is not allowed.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CampTrack.ViewModels;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StaffItem : ContentPage
    {
        public StaffItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// BindingContext must already be a StaffVM when the page appears, or the cast below
        /// throws.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Setup the "Save" - To Add Or Not To Add
            if (!((StaffVM)BindingContext).CanSave)
            {
                ViewHelpers.RemoveSave(ToolbarItems);
            }

            await Task.Yield();
        }
    }
}
