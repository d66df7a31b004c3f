/*
 * Two XAML binding converters map a bool to a Visibility and back; one shows the element for
 * false, the other for true.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace SudokuWin8.Common
{
    /// <summary>
    /// Value converter that translates true to <see cref="Visibility.Collapsed"/> and false to
    /// <see cref="Visibility.Visible"/>.
    /// </summary>
    public sealed class VisibleIfFalseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,string language)
        {
            // Anything that is not a bool, including null, counts as false, so the element stays
            // Visible.
            return ((value is bool) && ((bool)value)) ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // Only Collapsed maps back to true; any other input, including a non-Visibility value,
            // gives false.
            return ((value is Visibility) && (((Visibility)value) == Visibility.Collapsed)) ;
        }
    }

    /// <summary>
    /// Mirrors VisibleIfFalseConverter: true gives Visible, and false, null or any non-bool gives
    /// Collapsed. ConvertBack returns true only for Visible.
    /// </summary>
    public sealed class VisibleIfTrueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            return ((value is bool) && ((bool)value)) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            return ((value is Visibility) && (((Visibility)value) == Visibility.Visible));
        }
    }
}
