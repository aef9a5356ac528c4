/*
 * Bindable state for the scouts page: a patrol name and a buttons-enabled flag.
 */
using Xamarin.Forms;

namespace CampTrack.ViewModels
{
    public class AddRemoveScoutsVM : CampVMBase
    {
        public AddRemoveScoutsVM()
        {
        }
        public string PatrolName { get; set; }
        public bool ButtonsEnabled { get; set; }
    }
}
