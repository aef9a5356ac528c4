/*
 * Copies the signed-on staff nickname, program area and week from the application properties
 * dictionary at construction, for display in a menu header.
 */
using System.ComponentModel;

namespace CampTrack
{
    public class HeaderModel : INotifyPropertyChanged
    {
        public string StaffName { get; set; }

        public string ProgramArea { get; set; }

        public string Week { get; set; }

        public HeaderModel(App currentApp)
        {
            // Each key is optional, and a missing one leaves its property null. A stored value
            // that is not a string makes the cast throw.
            if (currentApp.Properties.ContainsKey("NICK"))
            {
                this.StaffName = (string)currentApp.Properties["NICK"];
            }

            if (currentApp.Properties.ContainsKey("AREA"))
            {
                this.ProgramArea = (string)currentApp.Properties["AREA"];
            }

            if (currentApp.Properties.ContainsKey("WEEK"))
            {
                this.Week = (string)currentApp.Properties["WEEK"];
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Only StaffName is announced. The setters raise no events, so this class never notifies
        /// bindings of ProgramArea or Week changes.
        /// </summary>
        public void OnViewChanged()
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("StaffName"));
        }
    }
}
