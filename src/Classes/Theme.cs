/*
 * Groups a theme's name, background image string, three foreground brushes and a selected-cell
 * brush as settable properties.
 */
using Windows.UI.Xaml.Media;

namespace SudokuWin8.Classes
{
    public class Theme
    {
        public string Name { get; set; }
        public string BackgroundImage { get; set; }
        public Brush Foreground1 { get; set; }
        public Brush Foreground2 { get; set; }
        public Brush Foreground3 { get; set; }
        public Brush SelectedCellColor { get; set; }
    }
}
