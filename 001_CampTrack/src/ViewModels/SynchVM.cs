/*
 * Holds the state of a sync page: the time of the last server update read from application
 * properties, busy flags, a server address, a final message, and whether the user may run the
 * sync. OnViewChanged announces only CurrentTable; any other property must be announced through
 * ViewChanged by name.
 */
using System.ComponentModel;
using Xamarin.Forms;
using CampTrack.Helpers;

namespace CampTrack.ViewModels
{
    class SynchVM : INotifyPropertyChanged
    {
        public HeaderModel HeaderModel { get; set; }

        public SynchVM()
        {
            HeaderModel = new HeaderModel((App)App.Current);

            // When "LASTSERVERUPDATE" has never been stored, LastSynchTime stays null.
            if (Application.Current.Properties.ContainsKey("LASTSERVERUPDATE"))
            {
                this.LastSynchTime = (string)Application.Current.Properties["LASTSERVERUPDATE"];
            }
        }

        public bool IsBusy { get; set; }

        private bool _notBusy = true;
        public bool NotBusy
        {
            get
            {
                return _notBusy;
            }
            set
            {
                _notBusy = value;
            }
        }

        public string LastSynchTime { get; set; }

        public string FinalMessage { get; set; }

        public string IpAddress { get; set; }

        public string CurrentTable { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnViewChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CurrentTable"));
        }

        public void ViewChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        public bool CanSave
        {
            // Sync is allowed only to users holding the program-area sync permission.
            get
            {
                return PermissionHelper.HasPermission(ReqPermission.Program_Area_Sync.ToString());
            }
        }
    }
}
