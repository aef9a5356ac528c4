/*
 * Signs staff in against the local database, changes a staff password, or dismisses the page.
 * OnButtonClick is the one entry point for the buttons. It returns early when the view model is
 * already busy, and otherwise picks the continue, cancel or change routine from the button
 * caption. Continue and change both run Phase1Checks first. They then record the signed-on staff
 * through Utilities.SetSignonProperties and close the page, either modally or from the navigation
 * stack depending on how it was shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CampTrack.Models;
using CampTrack.Common;
using CampTrack.ViewModels;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Signon : ContentPage
    {
        public Signon()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            ViewHelpers.SetFocus(Content);

            await Task.Yield();
        }

        public async void OnButtonClick(object sender, EventArgs e)
        {
            SignonVM vm = (SignonVM)BindingContext;
            if (vm.IsBusy)
                return;
            vm.IsBusy = true;
            try
            {
                // The action is chosen from the first three characters of the caption, so
                // "Continue" gives "Con", "Cancel" gives "Can" and "Change" gives "Cha". Any other
                // prefix does nothing, and a caption shorter than three characters throws into the
                // catch below.
                string key = ((Button)sender).Text.Substring(0, 3);

                if (key == "Con")
                    await OnContinueClicked(sender, e);
                if (key == "Can")
                    OnCancelClicked(sender, e);
                if (key == "Cha")
                    OnChangeClicked(sender, e);
            }
            catch (Exception ex)
            {
                // The full exception text is logged and shown, and the finally block clears the
                // busy flag in every case.
                App.LogMsg(ex.ToString());
                Utilities.DisplayOk(ex.ToString(), "");
            }
            finally
            {
                vm.IsBusy = false;
            }
        }

        private async Task OnContinueClicked(object sender, EventArgs e)
        {
            SignonVM vm = (SignonVM)BindingContext;

            // Phase1Checks has already posted an alert when it returns null, so the caller only
            // needs to stop.
            Staff staff = Phase1Checks(vm);
            if (staff == null)
                return;

            Utilities.SetSignonProperties(staff);

            // A page shown modally must be closed with PopModalAsync; otherwise it is popped from
            // the regular navigation stack.
            if (Navigation.ModalStack.Contains(this))
                await Navigation.PopModalAsync();
            else
            {
                // When the page was opened from "Init", it is replaced instead of popped.
                // LoadTabletForWeek is pushed first and this page is then removed, so Back skips
                // sign-on. The address is empty if no IPADDRESS was ever stored.
                if (vm.Origin != null && vm.Origin == "Init")
                {
                    string address = string.Empty;
                    if (Application.Current.Properties.ContainsKey("IPADDRESS"))
                        address = (string)Application.Current.Properties["IPADDRESS"];

                    await Navigation.PushAsync(new LoadTabletForWeek { BindingContext = new InitializeTabletVM { IpAddress = address, IsInitializePage = false } });
                    Navigation.RemovePage(this);
                }
                else
                    await Navigation.PopAsync();
            }
        }

        /// <summary>
        /// The checks run in order: name, password, lookup, active flag, then password hash. The
        /// first failure posts an alert on the main thread and returns null. The lookup waits
        /// synchronously through .Result and uses only the first match.
        /// </summary>
        private Staff Phase1Checks(SignonVM vm)
        {
            if (string.IsNullOrEmpty(vm.Name))
            {
                Device.BeginInvokeOnMainThread(() => { DisplayAlert("Name is required", "", "OK"); });
                return null;
            }

            if (string.IsNullOrEmpty(vm.Password))
            {
                Device.BeginInvokeOnMainThread(() => { DisplayAlert("Password is required", "", "OK"); });
                return null;
            }

            List<Staff> list1 = App.Database.FetchStaffAsync(vm.Name, false).Result;
            if (list1 == null || list1.Count == 0)
            {
                Device.BeginInvokeOnMainThread(() => { DisplayAlert("Name not found", "", "OK"); });
                return null;
            }

            Staff staff = list1[0];
            if (!staff.Active)
            {
                Device.BeginInvokeOnMainThread(() => { DisplayAlert("User is flagged as deleted", "", "OK"); });
                return null;
            }

            // Staff.Password holds a hash, so the typed password is hashed with the same
            // GenerateHash and compared as strings.
            if (Utilities.GenerateHash(vm.Password) != staff.Password)
            {
                Device.BeginInvokeOnMainThread(() => { DisplayAlert("Password does not match", "", "OK"); });
                return null;
            }

            return staff;
        }

        private async void OnChangeClicked(object sender, EventArgs e)
        {
            SignonVM vm = (SignonVM)BindingContext;

            Staff staff = Phase1Checks(vm);
            if (staff == null)
                return;

            if (string.IsNullOrEmpty(vm.NewPassword))
            {
                Device.BeginInvokeOnMainThread(() => { DisplayAlert("New Password is required", "", "OK"); });
                return;
            }

            if (string.IsNullOrEmpty(vm.ReEnter))
            {
                Device.BeginInvokeOnMainThread(() => { DisplayAlert("Re-Enter Password is required", "", "OK"); });
                return;
            }

            if (vm.NewPassword != vm.ReEnter)
            {
                Device.BeginInvokeOnMainThread(() => { DisplayAlert("New Password and Re-Enter do not match", "", "OK"); });
                return;
            }

            // The new password is hashed in place on the view model, and that hash is then copied
            // to the staff record.
            vm.NewPassword = Utilities.GenerateHash(vm.NewPassword);
            staff.Password = vm.NewPassword;
            staff.LastUpdateTime = DateTime.Now;
            // This requires a STAFF entry in Properties; the dictionary indexer throws if the key
            // is missing.
            staff.LastUpdateUser = (string)Application.Current.Properties["STAFF"];
            if (Device.RuntimePlatform == "UWP")
                staff.ServerUpdateTime = staff.LastUpdateTime;

		    App.Database.SaveAsync(staff);

            Utilities.SetSignonProperties(staff);

            if (Navigation.ModalStack.Contains(this))
                await Navigation.PopModalAsync();
            else
                await Navigation.PopAsync();
        }


        /// <summary>
        /// Cancel closes the page using the same modal-or-stack choice, with no validation.
        /// </summary>
        private async void OnCancelClicked(object sender, EventArgs e)
        {
            if (Navigation.ModalStack.Contains(this))
                await Navigation.PopModalAsync();
            else
                await Navigation.PopAsync();
        }
    }
}
