using CampTrack.Models;
using Xamarin.Forms;

namespace CampTrack.Views
{
    public class DateTemplateSelector : DataTemplateSelector //only let dates be edited for new programs to stop them from accidentally changing the dates of an old program
    {
        public DataTemplate VoidDateTemplate { get; set; }
        public DataTemplate PopulatedDateTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // A null item falls back to the void template.
            if (item == null)
                return VoidDateTemplate;
            else if ((item as ProgramArea).LastSynchTime != System.DateTime.MinValue)
                return PopulatedDateTemplate;
            else
                return VoidDateTemplate;
        }
    }
}
