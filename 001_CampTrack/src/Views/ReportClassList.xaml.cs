/*
 * Turns each four-part tuple in the view model's StudentList into a ClassTuple row for the page's
 * listView. The report type decides the column order and widths. Rows are read in order and
 * compared with the row before, so a value that repeats in consecutive rows is blanked and shows
 * only at the start of its run. Each row carries its own three column widths along with its text.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CampTrack.Models;
using CampTrack.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportClassList : ContentPage
	{
        public ReportClassList()
        {
            InitializeComponent();
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            ReportVM vm = (ReportVM)this.BindingContext;
            // These hold the previous row's values. Because they start empty, the first row is
            // never blanked unless its own value is empty, and then it shows empty either way.
            string col1Item1DupCheck = string.Empty;
            string col1Item2DupCheck = string.Empty;
            string col2Item2DupCheck = string.Empty;
            List<ClassTuple> newList = new List<ClassTuple>();
            foreach (Tuple<string, string, string, string> tuple in vm.StudentList)
            {
                ClassTuple classTuple = new ClassTuple();
                classTuple.Col1Width = new GridLength(1, GridUnitType.Star);
                classTuple.Col2Width = new GridLength(1, GridUnitType.Star);
                classTuple.Col3Width = new GridLength(1, GridUnitType.Star);
                // Report type 5 puts tuple.Item1 first at a flexible width, then tuple.Item3 at
                // 220 and tuple.Item2 at 80. Other types lead with tuple.Item2 at a fixed 80.
                if (vm.ReportTypeSelected == 5)
                {
                    classTuple.Col3Width = new GridLength(80, GridUnitType.Absolute);
                    classTuple.Col2Width = new GridLength(220, GridUnitType.Absolute);
                    classTuple.Item2 = tuple.Item3;
                    classTuple.Item3 = tuple.Item2;
                    // For example, first values "A", "A", "B" show as "A", "", "B".
                    classTuple.Item1 = tuple.Item1 == col1Item1DupCheck ? string.Empty : tuple.Item1;
                    col1Item1DupCheck = tuple.Item1;
                    col1Item2DupCheck = tuple.Item2;
                }
                else
                {
                    classTuple.Col1Width = new GridLength(80, GridUnitType.Absolute);
                    classTuple.Col2Width = new GridLength(220, GridUnitType.Absolute);
                    // The first tuple value goes to the last, star-width column and is never
                    // blanked.
                    classTuple.Item3 = tuple.Item1;
                    classTuple.Item1 = tuple.Item2 == col1Item2DupCheck ? string.Empty : tuple.Item2;
                    // Column 2 is blanked only when column 1 also matches the previous row, so a new
                    // group always shows its first subheading.
                    classTuple.Item2 = tuple.Item3 == col2Item2DupCheck && tuple.Item2 == col1Item2DupCheck ? string.Empty : tuple.Item3;
                    col2Item2DupCheck = tuple.Item3;
                    col1Item2DupCheck = tuple.Item2;
                }
                newList.Add(classTuple);
            }
            // Replacing ItemsSource rebuilds the whole list on each appearance.
            listView.ItemsSource = newList;
            await Task.Yield();
        }
    }
    /// <summary>
    /// Row model for the list: three display strings plus the width each column takes in that row.
    /// </summary>
    public class ClassTuple
    {
        public string Item1 { get; set; }
        public string Item2 { get; set; }
        public string Item3 { get; set; }
        public GridLength Col1Width { get; set; }
        public GridLength Col2Width { get; set; }
        public GridLength Col3Width { get; set; }
    }
}
