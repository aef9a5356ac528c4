/*
 * Builds a progress table in code the first time the page appears. The header grid hG holds the
 * objective heading, the two prior dates and a date picker for the new values. The data grid dG
 * gets one row per objective, showing its two prior values and a numeric entry. The view model is
 * set in the constructor, and its DateValue follows the date picker.
 */
using CampTrack.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgressGrid : ContentPage
    {
        public ProgressGrid()
        {
            InitializeComponent();
            // ProgressGridVM ignores the class key and builds sample data.
            BindingContext = new ProgressGridVM(1);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Built once; returning here must not add a second set of rows.
            if (hG.Children.Count > 0)
            {
                return;
            }

            var vm = (ProgressGridVM)BindingContext;
            // Both grids get the same four widths, so the header columns line up with the data
            // columns below them.
            foreach (var w in new[] { 200, 90, 90, 90 })
            {
                hG.ColumnDefinitions.Add(new ColumnDefinition { Width = w });
                dG.ColumnDefinitions.Add(new ColumnDefinition { Width = w });
            }

            // The value column's date; a pick is kept in DateValue.
            vm.ValueDatePicker = new ViewHelpers.MyDatePicker { Format = "yyyy/MM/dd", FontSize = 12 };
            vm.ValueDatePicker.DateSelected += (s, e) => vm.DateValue = e.NewDate.ToString("yyyy/MM/dd");
            hG.Children.Add(new Label { Text = "Objective", VerticalTextAlignment = TextAlignment.Center }, 0, 0);
            hG.Children.Add(new Label { Text = vm.DatePrior2, VerticalTextAlignment = TextAlignment.Center }, 1, 0);
            hG.Children.Add(new Label { Text = vm.DatePrior1, VerticalTextAlignment = TextAlignment.Center }, 2, 0);
            hG.Children.Add(vm.ValueDatePicker, 3, 0);

            // Row numbers start at 0 in dG, because the header lives in its own grid.
            var row = 0;
            foreach (var o in vm.Objectives)
            {
                dG.Children.Add(new Label { Text = o.ObjTitle, VerticalTextAlignment = TextAlignment.Center }, 0, row);
                dG.Children.Add(new Label { Text = o.ObjPrior2.ToString(), HorizontalTextAlignment = TextAlignment.Center }, 1, row);
                dG.Children.Add(new Label { Text = o.ObjPrior1.ToString(), HorizontalTextAlignment = TextAlignment.Center }, 2, row);
                dG.Children.Add(new ViewHelpers.MyEntry { Keyboard = Keyboard.Numeric }, 3, row);
                row += 1;
            }
        }
    }
}
