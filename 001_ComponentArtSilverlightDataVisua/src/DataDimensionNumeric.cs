/*
 * Numeric axis dimension. It tracks the minimum and maximum of the registered values as doubles
 * and maps data to logical coordinates one to one. On the X axis it widens each coordinate by half
 * the minimum data point distance. It keeps a zero-span range from collapsing and pads ranges by a
 * percentage.
 */
using System;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    internal class DataDimensionNumeric : DataDimension
    {
        internal override bool IsContinuous
        {
            get { return true; }
        }

        internal override void InitializeComputedMinMaxValues()
        {
            // Sentinels reversed so that the first Math.Min and Math.Max against a real value take
            // that value.
            this.MinValue = double.MaxValue;
            this.MaxValue = double.MinValue;
        }

        internal override void InitializeValuesRegistration()
        {
            this.MinValue = double.MaxValue;
            this.MaxValue = double.MinValue;
        }

        /// <summary>
        /// Logical distance between neighbouring points; X-axis extents use half of it on each
        /// side.
        /// </summary>
        double dataPointWidth;
        internal override void SetMinimumLogicalDataPointDistance(double logDistance)
        {
            this.dataPointWidth = logDistance;
        }


        internal override object ConvertValue(object source)
        {
            if (source is System.DateTime)
                return source;
            return System.Convert.ToDouble(source);
        }

        internal override void RegisterValue(object val)
        {
            Double v = System.Convert.ToDouble(val);
            // The null branches handle a MinValue or MaxValue that was never initialized; after
            // the initializers run, the sentinels are compared instead.
            if (this.MinValue == null)
            {
                this.MinValue = v;
            }
            else
            {
                this.MinValue = Math.Min((double)MinValue, v);
            }
            if (this.MaxValue == null)
            {
                this.MaxValue = v;
            }
            else
            {
                this.MaxValue = Math.Max((double)MaxValue, v);
            }
        }

        internal override DataDimensionKind Kind
        {
            get { return DataDimensionKind.Numeric; }
        }

        internal override double LogicalMin(object coordinate)
        {
            try
            {
                // On the X axis a point at x covers x - w/2 to x + w/2; for example, a distance of
                // 1 and a coordinate of 5 give 4.5 to 5.5. On the Y axis the value is used
                // unchanged.
                if (this.IsXAxis)
                    return System.Convert.ToDouble(coordinate) - this.dataPointWidth / 2;
                else
                    return System.Convert.ToDouble(coordinate);

            }
            catch
            {
                // A failed conversion is reported through ExceptionHandler, and 0 is returned so
                // layout can continue.
                Utils.ExceptionHandler(this, new Exception("Cannot use coordinate '" + coordinate.ToString() + "' type '" + coordinate.GetType().Name + "' on a numeric type axis"));
                return 0;
            }
        }

        internal override double LogicalMax(object coordinate)
        {
            try
            {
                if (this.IsXAxis)
                    return System.Convert.ToDouble(coordinate) + this.dataPointWidth / 2;
                else
                    return System.Convert.ToDouble(coordinate);
            }
            catch
            {
                Utils.ExceptionHandler(this, new Exception("Cannot use coordinate '" + coordinate.ToString() + "' type '" + coordinate.GetType().Name + "' on a numeric type axis"));
                return 0;
            }
        }

        internal override object Logical2Data(double logicalCoordinate)
        {
            // Logical coordinates equal the data values, so the inverse is the identity.
            return logicalCoordinate;
        }

        internal override object SafeMaxValue(object refValue, bool useRefValue)
        {

            double MaxValue = System.Convert.ToDouble(this.MaxValue);
            double MinValue = System.Convert.ToDouble(this.MinValue);

            if (!this.IsXAxis)
            {
                // For a Y axis, a reference value such as a baseline is included in the range;
                // refValue must then be a boxed double for the cast.
                if (useRefValue)
                {
                    MaxValue = Math.Max(MaxValue, (double)refValue);
                    MinValue = Math.Min(MinValue, (double)refValue);
                }
            }

            if (MaxValue == MinValue)
            {
                // Guards a zero span; for example, all values 5 with a reference of 5 give a
                // maximum of 105, while a reference of 0 gives 0 to 5 and defers to the base.
                return MinValue + 100;
            }

            return base.SafeMaxValue(refValue, useRefValue);
        }

        internal override string Format(object val, string formatString)
        {
            return Utils.FormatNumeric(val, formatString);
        }

        internal override object AdjustMinimumWithPaddingPercent(object minValue, object maxValue, double paddingPercent)
        {
            double Min = System.Convert.ToDouble(minValue);
            double Max = System.Convert.ToDouble(maxValue);
            // Moves the minimum down by a percentage of the span; for example, 0 to 200 with 10
            // percent padding gives -20.
            return Min - (Max - Min) * paddingPercent * .01;
        }

        internal override object AdjustMaximumWithPaddingPercent(object minValue, object maxValue, double paddingPercent)
        {
            double Min = System.Convert.ToDouble(minValue);
            double Max = System.Convert.ToDouble(maxValue);
            // The same span on the other side; 0 to 200 with 10 percent padding gives 220.
            return Max + (Max - Min) * paddingPercent * .01;
        }

        internal override double LogicalSpan(object span)
        {
            // Null and unconvertible spans both yield 0, because conversion errors are swallowed.
            if (span == null)
                return 0;
            if (span is double)
                return (double)span;
            try
            {
                return System.Convert.ToDouble(span);
            }
            catch
            {
            }
            return 0;
        }

        internal override Coordinates GetDefaultAxisLabelCoordinates(Axis axis)
        {
            return Coordinates.Build(axis);
        }
    }
}
