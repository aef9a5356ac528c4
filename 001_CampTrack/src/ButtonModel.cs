/*
 * Turns a menu button's caption into navigation. Each ButtonModel keeps the creating page's
 * INavigation and exposes ButtonCommand, which runs ButtonProcessor when the button is tapped.
 * ButtonProcessor compares Name with fixed captions and pushes the matching page, often with a new
 * view model as its BindingContext. Name must be set before the command fires; a null Name, or a
 * caption that matches no branch, pushes nothing. Menu pages such as AdminMenu fill their list
 * views with these models.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using CampTrack.Models;
using CampTrack.Views;
using CampTrack.ViewModels;
using System.Collections.Generic;
using CampTrack.Helpers;

namespace CampTrack
{
    class ButtonModel
    {
        /// <summary>
        /// Navigation stack of the page that created the model; every page opened by
        /// ButtonProcessor is pushed onto it.
        /// </summary>
        INavigation _nav;

        public ICommand ButtonCommand { get; private set; }

        public ButtonModel(INavigation nav)
        {
            _nav = nav;
            // The command is bound to ButtonProcessor once, so each tap routes through the Name
            // checks below using whatever Name holds at that moment.
            ButtonCommand = new Command(ButtonProcessor);
        }

        /// <summary>
        /// Compared exactly and case-sensitively against the literals below, so any change to a
        /// menu caption must also be made here.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The checks are separate ifs rather than else-if, but the captions are distinct, so at
        /// most one branch runs per call. PushAsync is not awaited, so this method returns before
        /// the push task completes.
        /// </summary>
        public void ButtonProcessor()
        {
            // Main Menu Buttons
            if (this.Name == "Sign On")
            {
                _nav.PushAsync(new Signon { BindingContext = new SignonVM() });
            }

            if (this.Name == "Setup")
            {
                _nav.PushAsync(new SetupPage());
            }

            if (this.Name == "Reservation")
            {
                // Can't easily wait for the result and be sure the query works
                var resList = App.Database.GetReservationList(FetchType.Active);
                
                // Reading Result waits for the query task to finish. With no active reservation an
                // empty ReservationItem opens. Otherwise only the row at index 0 is wrapped in a
                // ReservationVM, even when several reservations are active.
                if (resList.Result.Count == 0)
                {
                    _nav.PushAsync(new ReservationItem());
                }
                else
                {
                    var res = resList.Result[0];
                    _nav.PushAsync(new ReservationItem { BindingContext = new ViewModels.ReservationVM(res) });
                }
            }


            // Maintenance Menu Buttons
            if (this.Name == "Camps")
            {
                _nav.PushAsync(new CampList());
            }

            if (this.Name == "Areas")
            {
                _nav.PushAsync(new ProgramAreaList());
            }

            // Opens the same list page as the Areas caption.
            if (this.Name == "Area Synch Status")
            {
                _nav.PushAsync(new ProgramAreaList());
            }

            if (this.Name == "Weeks")
            {
                _nav.PushAsync(new WeekList());
            }

            if (this.Name == "Staff")
            {
                _nav.PushAsync(new StaffList());
            }

            if (this.Name == "Advancements")
            {
                _nav.PushAsync(new AdvancementList());
            }

            if (this.Name == "Requirements")
            {
                _nav.PushAsync(new AdvancementRequirementList());
            }

            if (this.Name == "Classes")
            {
                _nav.PushAsync(new ProgramAreaClassList());
            }

            if (this.Name == "Advancements offered by Area")
            {
                _nav.PushAsync(new ProgramAreaAdvancementList());
            }

            if (this.Name == "Permission Levels")
            {
                _nav.PushAsync(new PermissionList());
            }

            // Troop vs Scouts Menu Buttons
            if (this.Name == "Troops, Scouts, Advancements")
            {
                _nav.PushAsync(new ScoutsMenu());
            }

            if (this.Name == "Troops")
            {
                _nav.PushAsync(new TroopList());
            }

            if (this.Name == "All Scouts")
            {
                _nav.PushAsync(new ScoutList());
            }

            if (this.Name == "Scout Advancements")
            {
                // Uses the same page type as Scout Advancement List, which passes false instead of
                // true.
                _nav.PushAsync(new ScoutAdvancementList(true));
            }

            if (this.Name == "Change Program Area")
            {
                _nav.PushAsync(new ChangeProgramArea { BindingContext = new ChangeProgramAreaVM() });
            }
            if (this.Name == "Change Week")
            {
                _nav.PushAsync(new ChangeWeek { BindingContext = new ChangeWeekVM() });
            }

            if (this.Name == "Program Areas")
            {
                _nav.PushAsync(new ProgramAreasMenu());
            }

            if (this.Name == "Class Advancement")
            {
                _nav.PushAsync(new ClassList());
            }

            if (this.Name == "Individual Advancement")
            {
                _nav.PushAsync(new AreaAdvancementList());
            }

            if (this.Name == "Attendance Advancement")
            {
                _nav.PushAsync(new AttendanceList());
            }

            if (this.Name == "Class Times")
            {
                _nav.PushAsync(new ClassesList());
            }

            if (this.Name == "Scout Advancement List")
            {
                _nav.PushAsync(new ScoutAdvancementList(false));
            }

            if (this.Name == "Administrative")
            {
                _nav.PushAsync(new AdminMenu());
            }

            if (this.Name == "Import")
            {
                _nav.PushAsync(new Import());
            }

            if (this.Name == "Reporting")
            {
                _nav.PushAsync(new Report());
            }

            if (this.Name == "Backup")
            {
                _nav.PushAsync(new Backup());
            }

            if (this.Name == "View Error Log")
            {
                _nav.PushAsync(new ErrorLogList());
            }

            if (this.Name == "Process Partials")
            {
                _nav.PushAsync(new Partials());
            }

            // All three server captions share one stored address. It is IPADDRESS from the
            // application properties if that key exists, otherwise an empty string, and it is
            // handed to the view model.
            if (this.Name == "Load Tablet for Week" || this.Name == "Initialize Tablet" || this.Name == "Synchronize")
            {
                var ipaddr = string.Empty;
                if (Application.Current.Properties.ContainsKey("IPADDRESS"))
                {
                    ipaddr = (string)Application.Current.Properties["IPADDRESS"];
                }
                if (this.Name == "Synchronize")
                {  
                    _nav.PushAsync(new SynchToServer { BindingContext = new SynchVM { IpAddress = ipaddr } });

                }

                if (this.Name == "Initialize Tablet")
                {
                    // Initialize Tablet and Load Tablet for Week use the same InitializeTabletVM
                    // type. They differ only in IsInitializePage and in the page it is bound to.
                    _nav.PushAsync(new ProgramAreaInitializeTablet { BindingContext = new InitializeTabletVM { IpAddress = ipaddr, IsInitializePage = true } });
                }

                if (this.Name == "Load Tablet for Week")
                {
                    _nav.PushAsync(new LoadTabletForWeek { BindingContext = new InitializeTabletVM { IpAddress = ipaddr, IsInitializePage = false } });
                }
            }

            if (this.Name == "Progress Entry Grid")
            {
                _nav.PushAsync(new ProgressGrid());
            }

            if (this.Name == "Goal Entry")
            {
                _nav.PushAsync(new GoalItem());
            }
        }
    }
}
