/*
 * Code-behind for a feedback entry page. Save and cancel both leave the page by popping the
 * navigation stack. Help shows a one-line alert, and the comment handler pushes a fresh copy of
 * this page bound to a new view model.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CampTrack.ViewModels;
using System.Text;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeedbackItem : ContentPage
    {
        public FeedbackItem()
        {
            InitializeComponent();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            var _FeedbackItemVM = (FeedbackItemVM)BindingContext;
            await System.Threading.Tasks.Task.Yield();
        }

        async void OnSaveClicked(object sender, EventArgs e)
        {
            // The hard cast needs the caller to have set BindingContext to a FeedbackItemVM, or it
            // throws InvalidCastException.
            var _FeedbackItemVM = (FeedbackItemVM)BindingContext;
            var mitoInfo = _FeedbackItemVM.Feedback;

            await Navigation.PopAsync();
        }

        async void OnCancelClicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        async void OnFeedbackItemHelp(object sender, EventArgs e)
        {
            StringBuilder helpString = new StringBuilder();
            helpString.AppendLine("Just type your comment and click the save icon on the upper right.");
            // The alert is only queued on the UI thread, so this handler returns without waiting
            // for the user to dismiss it.
            Device.BeginInvokeOnMainThread(() =>
            {
                DisplayAlert("Feedback Entry", helpString.ToString(), "OK");
            });
            await System.Threading.Tasks.Task.Yield();
        }

        async void OnFeedbackItemComment(object sender, EventArgs e)
        {
            // Each click stacks one more page on top of this one.
            await Navigation.PushAsync(new FeedbackItem
            {
                BindingContext = new FeedbackItemVM { FeeSourcePage = "Feedback Item" },
            });
        }
    }
}
