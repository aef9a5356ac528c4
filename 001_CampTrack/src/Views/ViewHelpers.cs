/*
 * Static helpers for pages: two toolbar helpers that remove a named item only when it is the last
 * one, and a focus helper that walks one fixed layout shape. MyEntry and MyDatePicker add nothing
 * to their base controls.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace CampTrack.Views
{
    public class ViewHelpers
    {
        public class MyEntry : Entry
        {
            public MyEntry()
            { }
        }

        public class MyDatePicker : DatePicker
        {
            public MyDatePicker() : base()
            {
            }
        }

        public static void RemoveSave(IList<ToolbarItem> toolbarItems)
        {
            // Only the last toolbar item is checked, so the list must hold at least one item.
            int i = toolbarItems.Count - 1;
            if (toolbarItems[i].Text == "Save")
            {
                toolbarItems.Remove(toolbarItems[i]);
            }
        }

        public static void RemoveDefineNewScout(IList<ToolbarItem> toolbarItems)
        {
            int i = toolbarItems.Count - 1;
            if (toolbarItems[i].Text == "Define New Scout")
            {
                toolbarItems.Remove(toolbarItems[i]);
            }
        }

        public static void SetFocus(View view)
        {
            try
            {
                // Exact type comparisons are used, so subclasses such as MyEntry or a derived
                // StackLayout do not match.
                if (view.GetType() == typeof(StackLayout))
                {
                    View view1 = ((StackLayout)view).Children[0];

                    if (view1.GetType() == typeof(Grid))
                    {
                        foreach (View view2 in ((Grid)view1).Children)
                        {
                            if (view2.GetType() == typeof(Entry))
                            {
                                Entry entry = (Entry)view2;
                                if (string.IsNullOrEmpty(entry.Text))
                                {
                                    entry.Focus();
                                }
                                // Returns after the first Entry found, even when it already has
                                // text, so later entries never get focus.
                                return;
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception is logged and not rethrown, so focusing never stops the page.
                App.LogMsg(ex.ToString());
            }
        }
    }
}
