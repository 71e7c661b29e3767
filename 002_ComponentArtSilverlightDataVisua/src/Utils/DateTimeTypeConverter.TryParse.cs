/*
 * Parses text as a date and time without throwing, under the given culture or, when none is given,
 * the current one.
 */
using System;
using System.Globalization;

namespace ComponentArt.Silverlight.DataVisualization.Utils
{
    public partial class DateTimeTypeConverter
    {
        #region Private methods

        static bool TryParse(string s, CultureInfo culture, out DateTime date)
        {
            return DateTime.TryParse(s, culture ?? CultureInfo.CurrentCulture, DateTimeStyles.None, out date);
        }

        #endregion
    }
}
