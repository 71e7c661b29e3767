/*
 * Category axis dimension. It keeps the distinct string values in the order they were first
 * registered, and category i occupies logical range i to i + 1. MinValue is the first value
 * registered and MaxValue the last new value added. Logical positions map back to category strings
 * by flooring.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    internal class DataDimensionString : DataDimension
    {
        internal override void InitializeComputedMinMaxValues()
        {
            this.MinValue = null;
            this.MaxValue = null;
        }

        internal override void Initialize(IList inputData, string xPath)
        {
            // Cleared first so repeated initialization does not accumulate categories; each item's
            // xPath value is then read through a PropertyBinding.
            this.values.Clear();
            PropertyBinding propertyBinder = new PropertyBinding(xPath);
            for (int iItem = 0; iItem < inputData.Count; iItem++)
            {
                propertyBinder.DataContext = inputData[iItem];
                this.RegisterValue(propertyBinder.Value);
            }
        }

        internal override void InitializeValuesRegistration()
        {
            this.values.Clear();
        }


        internal override void RegisterValue(object value)
        {
            // The cast throws for a non-string value, so callers convert first, for example with
            // ConvertValue.
            string sValue = (string)value;
            // The count is zero only on the first registration after a clear, which fixes MinValue
            // to the first value seen.
            if (this.values.Count == 0)
            {
                this.MinValue = sValue;
            }
            // Duplicates are ignored; for example, "b", "a", "b", "c" give values b, a, c, with
            // MinValue b and MaxValue c.
            if (!this.values.Contains(sValue))
            {
                this.values.Add(sValue);
                this.MaxValue = sValue;
            }
        }

        internal override DataDimensionKind Kind
        {
            get { return DataDimensionKind.String; }
        }

        internal override object ConvertValue(object source)
        {
            if (!(source is string))
                return source.ToString();
            return source;
        }

        internal System.Collections.ObjectModel.Collection<string> Values
        {
            get { return values; }
        }

        internal override double LogicalMin(object coordinate)
        {
            try
            {
                // A linear search using Object.Equals, so the coordinate must equal a stored
                // string exactly; the index becomes the category's left edge.
                for (int i = 0; i < this.values.Count; i++)
                {
                    if (Object.Equals(this.values[i], coordinate))
                    {
                        return i;
                    }
                }

                // An unknown string is reported and mapped to 0, the first category.
                Utils.ExceptionHandler(this, new Exception("Coordinate '" + coordinate.ToString() + "' is not known."));
                return 0;
            }
            catch
            {
                try
                {
                    // Reached, for example, when coordinate is null; the ToString in that message
                    // throws again, which falls through to the generic message below.
                    Utils.ExceptionHandler(this, new Exception("Cannot use coordinate '" + coordinate.ToString() + "' type '" + coordinate.GetType().Name + "' on a 'string' type axis"));
                }
                catch
                {
                    Utils.ExceptionHandler(this, new Exception("Cannot use coordinate on a 'string' type axis"));
                }
                return 0;
            }
        }

        internal override double LogicalMax(object coordinate)
        {
            // Every category is one logical unit wide.
            return this.LogicalMin(coordinate) + 1;
        }

        internal override object Logical2Data(double logicalCoordinate)
        {
            // Floors into a category index; for example, 1.7 gives 1, the second value, and
            // anything outside 0 to Count - 1 gives null.
            int icoord = (int)Math.Floor(logicalCoordinate);
            if (icoord < 0 || icoord >= this.values.Count)
                return null;
            return this.values[icoord];
        }

        internal override string Format(object val, string formatString)
        {
            // The format string is ignored; the category text is shown as is.
            return (string)val;
        }

        private Collection<string> values = new Collection<string>();
    }
}
