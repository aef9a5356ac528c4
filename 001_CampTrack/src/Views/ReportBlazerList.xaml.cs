/*
 * Builds a table of requirement results each time the page appears. It first adds a header row of
 * ten bold, underlined requirement names, then one row of ten labels for each entry in the view
 * model's BlazeList. The table is a Grid assembled in code, and it replaces the page's scrollView
 * content, so it shows the list as it stands at that moment. The page needs a ReportVM as its
 * BindingContext before it appears.
 */
using System;
using System.Threading.Tasks;
using CampTrack.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CampTrack.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportBlazerList : ContentPage
	{
        public ReportBlazerList()
        {
            InitializeComponent();
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            Grid grid = new Grid();
            // The cast throws if the context is some other type; a null context leaves vm null,
            // and the loop below then fails on BlazeList.
            ReportVM vm = (ReportVM)this.BindingContext;
            // Each name's position sets its header column, and it must match the column index used
            // for the matching student field below.
            string[] requirementTypes = { "Troop", "Scout", "Aquatics", "Basic Knots", "Firem'n Chit", "First Aid", "Service", "Totin' Chip", "Lashings", "Nature Hike" };

            for (int i = 0; i < requirementTypes.Length; i++)
            {
                ColumnDefinition column = new ColumnDefinition();
                // Auto width sizes each column to its widest label, whether that is the header or
                // a value.
                column.Width = new GridLength(1, GridUnitType.Auto);
                grid.ColumnDefinitions.Add(column);

                Label label = new Label
                {
                    Text = requirementTypes[i],
                    FontAttributes = FontAttributes.Bold,
                    TextDecorations = TextDecorations.Underline
                };
                grid.Children.Add(label, i, 0);
            }
            // Row 0 holds the headers, so the counter is raised before each student is placed: the
            // first student lands in row 1 and the third in row 3.
            int rowCount = 0;
            foreach (Models.ReportTrailblazer student in vm.BlazeList)
            {
                rowCount++;
                Label label = new Label { Text = student.TroopName };
                grid.Children.Add(label, 0, rowCount);
                label = new Label { Text = student.ScoutName };
                grid.Children.Add(label, 1, rowCount);
                label = new Label { Text = student.Aquatics };
                grid.Children.Add(label, 2, rowCount);
                label = new Label { Text = student.BasicKnots };
                grid.Children.Add(label, 3, rowCount);
                label = new Label { Text = student.Firem_nChit };
                grid.Children.Add(label, 4, rowCount);
                label = new Label { Text = student.FirstAid };
                grid.Children.Add(label, 5, rowCount);
                label = new Label { Text = student.Service };
                grid.Children.Add(label, 6, rowCount);
                label = new Label { Text = student.Totin_Chip };
                grid.Children.Add(label, 7, rowCount);
                label = new Label { Text = student.Lashings };
                grid.Children.Add(label, 8, rowCount);
                label = new Label { Text = student.NatureHike };
                grid.Children.Add(label, 9, rowCount);
            }
            // Setting the content discards any grid built on an earlier appearance instead of
            // adding to it.
            scrollView.Content = grid;
            await Task.Yield();
        }
    }
}
