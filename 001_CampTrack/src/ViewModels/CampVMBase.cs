namespace CampTrack.ViewModels
{
    /// <summary>
    /// Base of the camp view models; it carries BaseViewModel's commands and change events.
    /// </summary>
    public abstract class CampVMBase : BaseViewModel
    {
    }
}
