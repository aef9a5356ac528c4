/*
 * Code-behind for a student add/edit page whose BindingContext must be a StudentItemVM holding the
 * Student being edited. On appearing it sets the view model's page name. Save validates the
 * student's dates and names, capitalizes valid names in place, and leaves the page only when every
 * check passes. Other toolbar handlers cancel, show help, or open a feedback page.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CampTrack.Views;
using CampTrack.Models;
using CampTrack.ViewModels;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StudentItem : ContentPage
    {
        public StudentItem()
        {
            InitializeComponent();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // The cast throws if BindingContext is not a StudentItemVM, so the caller must set it
            // before the page is shown.
            var page = (StudentItemVM)BindingContext;
            page.Name = "Adding Student";

            await Task.Yield();
        }

        async void OnSaveClicked(object sender, EventArgs e)
        {
            var student = ((StudentItemVM)BindingContext).Student;
            string okMessage = string.Empty;
            // Equal dates pass; only a next-eval date strictly earlier than the IEP date fails.
            if (student.StuIepNextEvalDate < student.StuIepDate)
            {
                okMessage = "Next Eval date must be after IEP date";
            }
            // Each failing check overwrites okMessage, so only the last failure is shown; for
            // example, a short first name and a short last name report only the last-name message.
            if (String.IsNullOrEmpty(student.StuFirstName) || student.StuFirstName.Length < 2)
            {
                okMessage = "First name is required and must be at least 2 characters";
            }
            else
            {
                // Runs even if another check fails, so "smith" becomes "Smith" on the Student
                // regardless of whether the page closes.
                student.StuFirstName = student.StuFirstName.Substring(0, 1).ToUpper() + student.StuFirstName.Substring(1);
            }
            if (String.IsNullOrEmpty(student.StuLastName) || student.StuLastName.Length < 2)
            {
                okMessage = "Last name is required and must be at least 2 characters";
            }
            else
            {
                student.StuLastName = student.StuLastName.Substring(0, 1).ToUpper() + student.StuLastName.Substring(1);
            }

            // An empty message means every check passed, so the page is popped; otherwise it stays
            // open with an alert.
            if (okMessage != string.Empty)
            {
                Device.BeginInvokeOnMainThread(() => DisplayAlert(okMessage, "", "OK"));
            }
            else
            {
                await Navigation.PopAsync();
            }
        }
         
        async void OnCancelClicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        async void OnStudentItemHelp(object sender, EventArgs e)
        {
            var sb = new StringBuilder();
            sb.AppendLine("The Student information page lets you add or update student infromation.");
            sb.AppendLine("We will capitalize the names for you.  The dates must be ascending.");
            sb.AppendLine("The icons on the upper right allow you to save your changes, cancel, give feedback, or view this help information.");
            Device.BeginInvokeOnMainThread(() => DisplayAlert("Student Entry", sb.ToString(), "OK"));
            await Task.Yield();
        }

        //NavigateTo Feedback 
        async void OnStudentItemComment(object sender, EventArgs e)
        {
            // Tags the feedback with this page's name so the feedback view model records where it
            // came from.
            var t = new FeedbackItem()
            {
                BindingContext = new FeedbackItemVM()
                {
                    FeeSourcePage = "Student Item"
                }
            };
            await Navigation.PushAsync(t);
        }
    }
}
