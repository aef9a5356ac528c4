/*
 * Holds one error-log entry, its time text and message, for display under the standard page
 * header.
 */
using System;

namespace CampTrack.ViewModels
{
    public class ErrorLogVM
    {
        public ErrorLogVM(string dateTime, string message)
        {
            HeaderModel = new HeaderModel((App)App.Current);
            DateTime = dateTime;
            Message = message;
        }

        public HeaderModel HeaderModel { get; set; }

        public string DateTime { get; set; }

        public string Message { get; set; }
    }
}
