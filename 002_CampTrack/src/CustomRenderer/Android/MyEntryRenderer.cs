/*
 * Draws MyEntry as the stock Android entry with its top and bottom padding set to zero and its
 * side padding kept.
 */
using Android.Content;
using CampTrack.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CampTrack.Views.ViewHelpers.MyEntry), typeof(CustomRenderer.Android.MyEntryRenderer))]

namespace CustomRenderer.Android
{
    class MyEntryRenderer : EntryRenderer
    {
        public MyEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            // Nothing can be adjusted until the native control exists.
            if (Control == null) return;
            Control.SetPadding(Control.PaddingLeft, 0, Control.PaddingRight, 0);
        }
    }
}
