/*
 * Page code-behind that, on appearing, removes the save toolbar item when the bound view model
 * says saving is not allowed.
 */
using System;
using System.Threading.Tasks;
using CampTrack.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgramAreaClassItem : ContentPage
    {
        public ProgramAreaClassItem()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // BindingContext must already be a non-null ProgramAreaClassVM here, or the cast
            // throws.
            if (!((ProgramAreaClassVM)BindingContext).CanSave)
                ViewHelpers.RemoveSave(ToolbarItems);
            await Task.Yield();
        }
    }
}
