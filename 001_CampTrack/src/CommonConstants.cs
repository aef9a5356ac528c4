/*
 * Shared constants: a nested-array reply holding "Yes" and its bare value, the web service date
 * format, an error prefix, glyphs for checkbox, radio, fee and prerequisite states, four font
 * sizes and a tablet-mode switch.
 */
using Xamarin.Forms;

namespace CampTrack
{
    public static class CommonConstants
    {

        public const string AreYouThereResults = "[[\"Yes\"]]";
        public const string AreYouThereResponse = "Yes";
        /// <summary>
        /// hh is the 12-hour clock and tt the AM/PM designator, so both are needed to tell morning
        /// from afternoon.
        /// </summary>
        public const string WebServiceDateFormat = "MM-dd-yyyy hh:mm:ss tt";
        public const string ErrorPrefix = "Error: ";

        public const string OriginInit = "Init";
        public const string DrillDown = "+";
        public const string BallotBoxChecked = "☑";
        public const string BallotBox = "☐";
        public const string NoBallotChecked = "✓";
        public const string RadioSelected = "⦿";
        public const string RadioButton = "⚪";
        public const string FeePaid = "$";
        public const string FeeUnPaid = "◯";
        public const string PreReqsComplete = "☑";
        public const string PreReqsMissing = "☐";

        public const double FontDefault = 16.0;
        public const double FontBig = 18.0;
        public const double FontBigger = 20.0;
        public const double FontBiggest = 24.0;

        public const bool ForceTabletMode = false;
    }
}
