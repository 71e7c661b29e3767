using System;
using System.Globalization;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// A value on an axis: where a label, a grid line or a stripe goes.
    /// </summary>
    public class Coordinate
    {
        #region Constructor

        internal Coordinate(object value, DataDimension dimension, string formattingString)
        {
            Value = value;
            Dimension = dimension;
            FormattingString = formattingString;
            LogicalValue = dimension == null ? double.NaN : dimension.Logical(value);
            LogicalMinValue = dimension == null ? double.NaN : dimension.LogicalMin(value);
            LogicalMaxValue = dimension == null ? double.NaN : dimension.LogicalMax(value);
            Scale = 1;
        }

        #endregion

        #region Properties

        public object Value { get; private set; }

        internal DataDimension Dimension { get; private set; }

        public string FormattingString { get; set; }

        /// <summary>
        /// Gets or sets the date-time period the coordinate stands for, on a date-time axis.
        /// </summary>
        public DateTimeLevel Level { get; set; }

        internal double LogicalValue { get; set; }

        internal double LogicalMinValue { get; set; }

        internal double LogicalMaxValue { get; set; }

        /// <summary>
        /// Gets or sets the factor a numeric value is divided by before it is shown.
        /// </summary>
        public double Scale { get; set; }

        /// <summary>
        /// The text the coordinate shows whatever the formatting, where its coordinates name it.
        /// </summary>
        internal string Label { get; set; }

        /// <summary>
        /// Gets the label text of the coordinate in its own formatting.
        /// </summary>
        public string Text
        {
            get { return GetText(FormattingString); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the label text of the coordinate in the given formatting.
        /// </summary>
        public string GetText(string formattingString)
        {
            if (Label != null)
                return Label;
            object value = Value;
            if (Scale != 1 && Scale != 0 && (value is double || value is int || value is float || value is decimal || value is long))
                value = Convert.ToDouble(value, CultureInfo.InvariantCulture) / Scale;
            if (Dimension != null)
                return Dimension.Format(value, formattingString);
            return value == null ? "" : value.ToString();
        }

        public override string ToString()
        {
            return Text;
        }

        #endregion
    }
}
