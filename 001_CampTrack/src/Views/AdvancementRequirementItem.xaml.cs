/*
 * Code-behind for a page that edits one advancement requirement bound to an
 * AdvancementRequirementVM. When the page appears, it drops the save toolbar item if the view
 * model disallows saving. The save handler copies the bound requirement into a new object and
 * stamps it with the local time and staff user. It then inserts or updates the copy through
 * App.Database and returns to the previous page.
 */
using CampTrack.Models;
using CampTrack.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdvancementRequirementItem : ContentPage
    {
      public AdvancementRequirementItem()
      {
            InitializeComponent();
      }

      protected async override void OnAppearing()
      {
            base.OnAppearing();

            // BindingContext must already be an AdvancementRequirementVM here, or the cast throws.
            if (!((AdvancementRequirementVM)BindingContext).CanSave) ViewHelpers.RemoveSave(this.ToolbarItems);

            await System.Threading.Tasks.Task.Yield();
      }

 
      private async void OnSaveClicked(System.Object sender, System.EventArgs e)
      {
            //This code clones the object and saves it
            AdvancementRequirement ar = ((AdvancementRequirementVM)BindingContext).AdvancementRequirement;
            AdvancementRequirement bare = new AdvancementRequirement()
            {   Id = ar.Id,
                Advancement = ar.Advancement,
                Description = ar.Description,
                IsOfferedAtCamp = ar.IsOfferedAtCamp,
                Name = ar.Name,
                NumberNeeded = ar.NumberNeeded,
                LessonPlanBlockDay = ar.LessonPlanBlockDay,
                LessonPlanHourDay = ar.LessonPlanHourDay,
                ServerUpdateTime = ar.ServerUpdateTime,
                Title = ar.Title
            };

            bare.LastUpdateTime = DateTime.Now;
            // The indexer throws if the "STAFF" application property was never set.
            bare.LastUpdateUser = (string)Xamarin.Forms.Application.Current.Properties["STAFF"];

            if (Device.RuntimePlatform == "UWP")
            {
                // On UWP the server time is set to the local edit time.
                bare.ServerUpdateTime = bare.LastUpdateTime;
            }

            try
            {
                if (string.IsNullOrEmpty(bare.Id))
                {
                    // A new record uses its Name as Id, so two records with the same name would
                    // share an Id.
                    bare.Id = bare.Name;
                    App.Database.InsertAsync(bare);
                }
                else
                {

                    App.Database.SaveAsync(bare);
                }
            }
            catch
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("Name already in use; Names must be unique", "", "OK");
                });

                // On failure the page stays open so the user can change the name.
                return;
            }

            await Navigation.PopAsync();

      }
   }
}
