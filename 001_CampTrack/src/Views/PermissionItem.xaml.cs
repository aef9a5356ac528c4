/*
 * Page that, each time it appears, checks its PermissionVM binding context and removes the save
 * toolbar item when that view model reports saving is not allowed.
 */
using CampTrack.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PermissionItem : ContentPage
    {
        public PermissionItem()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The binding context must be set before the page appears; any other type makes this
            // cast throw, and a null context fails on the CanSave read.
            var viewModel = (PermissionVM)BindingContext;

            if (!viewModel.CanSave)
            {
                ViewHelpers.RemoveSave(ToolbarItems);
            }
            
            await Task.Yield();
        }
    }
}
