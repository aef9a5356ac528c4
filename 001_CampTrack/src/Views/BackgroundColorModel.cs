/*
 * Supplies the StudentName and BackgroundColor values that BackgroundColorCell binds to. Only
 * BackgroundColor raises PropertyChanged, so recoloring through SetColors repaints a shown row,
 * while later changes to the other properties stay unseen by bindings.
 */
using System.ComponentModel;
using CampTrack.Models;
using Xamarin.Forms;

namespace CampTrack.Views
{
    public class BackgroundColorModel : INotifyPropertyChanged
    {
        public string StudentName { get; set; }
        public string FirstName { get; set; }
        public Student Student { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;


        private Color _backgroundColor;
        public Color BackgroundColor
        {
            get
            {
                return _backgroundColor;
            }
            set
            {
                _backgroundColor = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("BackgroundColor"));
                }
            }
        }

        public void SetColors(bool isSelected)
        {
            // Selected rows swap in the nav bar text color as background, others the nav bar back
            // color, both read from application resources.
            if (isSelected)
            {
                this.BackgroundColor = (Color)Application.Current.Resources["NavBarTextColor"];
            }
            else
            {
                this.BackgroundColor = (Color)Application.Current.Resources["NavBarBackColor"];
            }
        }
    }
}
