/*
 * Binding context for menu pages. It pairs a HeaderModel built from the application properties
 * with note text and a display flag.
 */
using System.ComponentModel;

namespace CampTrack
{
    public class MenuModel : INotifyPropertyChanged
    {
        public HeaderModel HeaderModel { get; set; }

        public MenuModel(App currentApp)
        {
            this.HeaderModel = new HeaderModel(currentApp);
        }

        public string NoteText { get; set; }
        public bool DisplayNote { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnViewChanged()
        {
            // Raises events under these dotted names rather than the plain property names. Setting
            // DisplayNote raises no notification.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("MenuModel.NoteText"));
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("MenuModel.StaffName"));
        }
    }
}
