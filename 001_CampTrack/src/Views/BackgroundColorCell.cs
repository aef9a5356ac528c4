/*
 * Builds a list row holding a single-space spacer label and a label bound to StudentName, laid out
 * horizontally, with the row's background bound to the item's BackgroundColor.
 */
using Xamarin.Forms;

namespace CampTrack.Views
{
    public class BackgroundColorCell : ViewCell
    {

        public Label padLabel {get; set; }
        public Label nameLabel {get; set; }

        public BackgroundColorCell()
        {
            // The single space gives the spacer visible width, so the name sits indented from the
            // row edge.
            padLabel = new Label { Text = " " };
            nameLabel = new Label();
            nameLabel.SetBinding(Label.TextProperty, "StudentName");
            var cellLayout = new StackLayout() { Orientation = StackOrientation.Horizontal };
            cellLayout.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BackgroundColor"));

            cellLayout.Children.Add(padLabel);
            cellLayout.Children.Add(nameLabel);
            View = cellLayout;
        }
    }
}
