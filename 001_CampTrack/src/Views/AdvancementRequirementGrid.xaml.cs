/*
 * Holds display values for one requirement row, including lesson-plan hour and block days, and can
 * prompt bound views to re-read those two texts.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CampTrack.Views
{
    public class AdvancementRequirementGrid : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public string Id { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public string LessonPlanHourDay { get; set; }
        public string LessonPlanBlockDay { get; set; }
        public bool LessonPlanVisible { get; set; }
        public int LessonPlanHourDayIndex { get; set; }
        public int LessonPlanBlockDayIndex { get; set; }

        /// <summary>
        /// Setters raise no events, so callers change the day texts and then call this; index and
        /// visibility changes stay unsignalled.
        /// </summary>
        public void OnViewChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("LessonPlanHourDay"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("LessonPlanBlockDay"));
        }
    }
}
