/*
 * Shows the requirements of the advancement held by the bound AdvancementVM, lets staff set
 * lesson-plan days with steppers, and opens a detail page for a selected row. OnAppearing builds
 * one AdvancementRequirementGrid per joined database row, replaces missing days with "N/A" and
 * turns day names into stepper indexes through Days. A stepper change runs through a busy-guarded
 * wrapper, which writes the chosen day name to the row and saves the stored requirement only when
 * a day differs.
 */
using CampTrack.Common;
using CampTrack.Models;
using CampTrack.ViewModels;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdvancementItem : ContentPage
    {
      /// <summary>
      /// Index 0 is "N/A", so stepper value 0 means no day and values 1 to 7 map to Mon through
      /// Sun; stored day strings must match these spellings exactly.
      /// </summary>
      List<string> _dayNames = new List<string>(
      new[] {"N/A", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Sun" });

      public List<string> Days => _dayNames;

       public AdvancementItem()
      {
        InitializeComponent();
      }

      protected override async void OnAppearing()
      {
        base.OnAppearing();

        var vm = (AdvancementVM)BindingContext;

        var advancement = ((AdvancementVM)BindingContext).Advancement;
        var data = App.Database.GetAdvancementRequirements(advancement.Id).Result;
        List<AdvancementRequirementGrid> agList = new List<AdvancementRequirementGrid>();

        foreach (AdvancementRequirementJoin a in data)
        {
          AdvancementRequirementGrid ag = new AdvancementRequirementGrid
          {
            Id = a.Id,
            Name = a.Name,
            Title = a.Title,
            LessonPlanHourDay = a.LessonPlanHourDay,
            LessonPlanBlockDay = a.LessonPlanBlockDay
          };
          if (ag.LessonPlanHourDay == null) { ag.LessonPlanHourDay = "N/A"; }
          if (ag.LessonPlanBlockDay == null) { ag.LessonPlanBlockDay = "N/A"; }
          // Lesson plan controls are shown only when the requirement is offered at camp and
          // NumberNeeded is 0; for example, offered with NumberNeeded 2 keeps them hidden.
          bool disable = a.IsOfferedAtCamp && a.NumberNeeded == 0;
          if (disable) { ag.LessonPlanVisible = true; }
          else { ag.LessonPlanVisible = false; }

          // A stored "Wed" gives index 3, which sets the stepper's starting position.
          ag.LessonPlanHourDayIndex = Days.IndexOf(ag.LessonPlanHourDay);
          ag.LessonPlanBlockDayIndex = Days.IndexOf(ag.LessonPlanBlockDay);
          agList.Add(ag);
        }

        listView.ItemsSource = agList;

        // When the view model cannot save, the Save toolbar item is removed.
        if (!vm.CanSave) { ViewHelpers.RemoveSave(this.ToolbarItems); }
        await System.Threading.Tasks.Task.Yield();
      }

      void OnStepperValueChanged(object sender, ValueChangedEventArgs e)
       {
          var vmbase = (BaseViewModel)this.BindingContext;
          // While one change is being handled, further ValueChanged events are dropped; the
          // finally block clears the flag even when the change throws.
          if (vmbase.IsBusy) { return; }

          vmbase.IsBusy = true;

          try
          {
            StepperValueChanged(sender, e);
          }
          catch (Exception x)
          {
            App.LogMsg(x.ToString());
            Utilities.DisplayOk($"{x.ToString()}", "");
          }
          finally
          {
            vmbase.IsBusy = false;
          }
       }

        void StepperValueChanged(object sender, ValueChangedEventArgs e)
        {
          var vm = (AdvancementVM)this.BindingContext;

          var sb = (BindableObject)sender;

          AdvancementRequirementGrid item =
            (AdvancementRequirementGrid)sb.BindingContext;

          if (item == null) { return; }

          var stepper = (Stepper)sb;
          // The stepper value is cast to int and used directly as an index into Days, so it must
          // stay within 0 to 7.
          int days = (int)e.NewValue;

          // A stepper whose ClassId is "Block" sets the block day, and any other stepper sets the
          // hour day.
          if (stepper.ClassId == "Block") {item.LessonPlanBlockDay = Days[days];}
          else { item.LessonPlanHourDay = Days[days]; }
         

        AdvancementRequirement advancementRequirement = App.Database.FetchAdvancementRequirementAsync(item.Id).Result;
        // The row is written only when a day differs from the stored value, so an unchanged pick
        // leaves LastUpdateTime and LastUpdateUser as they were.
        if (item.LessonPlanBlockDay != advancementRequirement.LessonPlanBlockDay ||
            item.LessonPlanHourDay != advancementRequirement.LessonPlanHourDay)
        { 
          advancementRequirement.LessonPlanHourDay = item.LessonPlanHourDay;
          advancementRequirement.LessonPlanBlockDay = item.LessonPlanBlockDay;
          advancementRequirement.LastUpdateTime = DateTime.Now;
          advancementRequirement.LastUpdateUser = (string)Application.Current.Properties["STAFF"];
          // On UWP, ServerUpdateTime is set to the same moment as LastUpdateTime.
          if (Device.RuntimePlatform == Device.UWP) { advancementRequirement.ServerUpdateTime = advancementRequirement.LastUpdateTime; }

          App.Database.SaveAsync(advancementRequirement);
        }

        // This runs whether or not anything was saved.
        item.OnViewChanged();
      }

      async void OnListItemSelected(object sender, SelectedItemChangedEventArgs e)
      {
        if (e.SelectedItem != null)
        {

          AdvancementRequirementGrid req = (AdvancementRequirementGrid)e.SelectedItem;
          // Only rows that have an Id open a page, which is bound to a new view model built from
          // the stored requirement.
          if (req.Id != null)
          {
            AdvancementRequirement advancementRequirement = App.Database.FetchAdvancementRequirementAsync(req.Id).Result;

            AdvancementRequirementItem page = new AdvancementRequirementItem();
            var vm = new AdvancementRequirementVM(advancementRequirement);
            page.BindingContext = vm;
            await Navigation.PushAsync(page);
          }
        }
      }

    }
  }
