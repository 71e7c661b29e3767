/*
 * Two one-way value converters for grid templates. GridViewAccentConverter finds the accent brush
 * of the grid that owns a cell, a column header or a group box. GridViewNumberFormatter turns a
 * bound value into text, using the converter parameter as a composite format string. Its
 * ConvertBack parses text back to an int.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Media;
using System.Globalization;

namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
    public class GridViewAccentConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Stays null, so the converter returns null, for any other element type or when the
            // element has no owning grid yet.
            Brush accentBrush = null;
            if (value is GridViewCell)
            {
                GridViewCell cell = value as GridViewCell;
                if (cell.OwningGrid != null)
                    accentBrush = cell.OwningGrid.AccentBrush;
            }
            else if (value is GridViewColumnHeader)
            {
                GridViewColumnHeader header = value as GridViewColumnHeader;
                if (header.OwningGrid != null)
                    accentBrush = header.OwningGrid.AccentBrush;
            }
            else if (value is GridViewGroupBox)
            {
                GridViewGroupBox groupBox = value as GridViewGroupBox;
                // A group box reaches its grid only through its owning column, so both links are
                // checked before the brush is read.
                if (groupBox.OwningColumn != null && groupBox.OwningColumn.OwningGrid != null)
                    accentBrush = groupBox.OwningColumn.OwningGrid.AccentBrush;
            }
            return accentBrush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting back is not supported; any bound value becomes null.
            return null;
        }
    }

    public class GridViewNumberFormatter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter is a composite format string, for example "{0:N2}". With an en-US
            // culture, 1234.5 becomes "1,234.50".
            if (parameter != null)
            {
                string sFormatString = parameter.ToString();
                if (string.IsNullOrEmpty(sFormatString) == false)
                    return string.Format(culture, sFormatString, new object[] { value });
            }
            // With no parameter, or one that turns into an empty string, the value's own ToString
            // is used.
            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Int32.Parse uses the current culture's number rules. "42" gives 42, and text that is
            // not an integer throws FormatException.
            if (value != null)
                return Int32.Parse(value.ToString());

            return value;
        }
    }
}
