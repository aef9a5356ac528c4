/*
 * Bindable state for the staff page, holding only a buttons-enabled flag.
 */
using Xamarin.Forms;

namespace CampTrack.ViewModels
{
    public class AddRemoveStaffVM : CampVMBase
    {
        public AddRemoveStaffVM()
        {
        }
        public bool ButtonsEnabled { get; set; }
    }
}
