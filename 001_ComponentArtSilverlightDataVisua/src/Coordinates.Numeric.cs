/*
 * Builds tick and label coordinates for a numeric axis, either as evenly spaced multiples of a
 * rounded step or, on a logarithmic axis, as powers of the logarithm base. PopulateCoordinates
 * picks the path from the axis mapping. The arithmetic path reads the axis bounds and lets From
 * and To override them. It stores the range in the min and max fields, which ComputeStep then
 * reads, so they must be set before a step is computed. Unset double settings are NaN and unset
 * counts are Int32.MinValue, and IsSet tests for these.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections;
using System.Collections.ObjectModel;
using ComponentArt.Silverlight.DataVisualization.Charting;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// NumericCoordinates handles the axis display marks, grid lines and tick marks,
    /// for axes that use NumericDimension.
    /// </summary>
    [CalibrationCollection(typeof(NumericCoordinates))]
    public class NumericCoordinates : Coordinates
    {
        static readonly double undefined = Double.NaN;
        static readonly int undefinedInt = Int32.MinValue;

        /// <summary>
        /// Range of the latest arithmetic fill, written by PopulateCoordinatesArithmetic and read
        /// by ComputeStep; the values persist between calls.
        /// </summary>
        private double min;
        private double max;

        public NumericCoordinates()
        {
            this.From = NumericCoordinates.undefined;
            this.To = NumericCoordinates.undefined;
            this.Step = NumericCoordinates.undefined;
            this.NumberOfPoints = NumericCoordinates.undefinedInt;
            this.NumberOfPointsAtLeast = NumericCoordinates.undefinedInt;
            this.NumberOfPointsAtMost = NumericCoordinates.undefinedInt;
        }

        /// <summary>
        /// Identifies the Coordinates.From dependency property.
        /// </summary>
        public static readonly DependencyProperty FromProperty =
            DependencyProperty.Register("From", typeof(double), typeof(NumericCoordinates), new PropertyMetadata(Double.NaN, OnFromChanged));

        /// <summary>
        /// Gets or sets the left boundary of the axis range
        /// </summary>
        [CalibrationsProperty]
        public double From
        {
            get { return (double)GetValue(NumericCoordinates.FromProperty); }
            set { SetValue(NumericCoordinates.FromProperty, value); }
        }

        /// <summary>
        /// Raises the change notification so listeners see a new From; OnToChanged does the same
        /// for To.
        /// </summary>
        private static void OnFromChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            NumericCoordinates thisCoordinates = (NumericCoordinates)o;
            thisCoordinates.NotifyPropertyChanged("From");
        }

        /// <summary>
        /// Identifies the Coordinates.To dependency property.
        /// </summary>
        public static readonly DependencyProperty ToProperty =
            DependencyProperty.Register("To", typeof(double), typeof(NumericCoordinates), new PropertyMetadata(Double.NaN, OnToChanged));

        /// <summary>
        /// Gets or sets the right boundary of the axis range
        /// </summary>
        [CalibrationsProperty]
        public double To
        {
            get { return (double)GetValue(NumericCoordinates.ToProperty); }
            set { SetValue(NumericCoordinates.ToProperty, value); }
        }

        private static void OnToChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            NumericCoordinates thisCoordinates = (NumericCoordinates)o;
            thisCoordinates.NotifyPropertyChanged("To");
        }

        /// <summary>
        /// Gets or sets the fixed distance between two displayed values
        /// </summary>
        [CalibrationsProperty]
        public double Step { get; set; }

        /// <summary>
        /// Gets or sets the number of points to be drawn 
        /// </summary>
        [CalibrationsProperty]
        public int NumberOfPoints { get; set; }

        /// <summary>
        /// Gets or sets the minimum number of points to be drawn 
        /// </summary>
        [CalibrationsProperty]
        public int NumberOfPointsAtLeast { get; set; }

        /// <summary>
        /// Gets or sets the maximum number of points to be drawn 
        /// </summary>
        [CalibrationsProperty]
        public int NumberOfPointsAtMost { get; set; }

        private bool IsSet(double x)
        {
            return !Double.IsNaN(x);
        }

        internal bool IsSet(int x)
        {
            return x != undefinedInt;
        }

        /// <summary>
        /// Returns the major logarithmic coordinates in a new collection; on an axis that is not
        /// logarithmic this falls back to the arithmetic fill.
        /// </summary>
        internal Collection<Coordinate> GetMajorLogatithmicCoordinates()
        {
            Collection<Coordinate> s = new Collection<Coordinate>();
            PopulateCoordinatesLogarithmicMajor(s, 1);
            return s;
        }

        /// <summary>
        /// Returns the minor logarithmic coordinates in a new collection; this throws when the axis
        /// is not logarithmic.
        /// </summary>
        internal Collection<Coordinate> GetMinorLogatithmicCoordinates()
        {
            Collection<Coordinate> s = new Collection<Coordinate>();
            PopulateCoordinatesLogarithmicMinor(s, 1);
            return s;
        }

        /// <summary>
        /// Numeric labels sit at the logical position of the value itself, with no period midpoint.
        /// </summary>
        internal override double LogicalLabelReferenceValue(Coordinate coordinate)
        {
            return Dimension.Logical(coordinate.Value);
        }

        /// <summary>
        /// Logarithmic mappings get powers of the base; all others get the arithmetic fill.
        /// </summary>
        internal override void PopulateCoordinates(System.Collections.IList collection, double minLogicalDistance, int levelIndex)
        {
            if (this.Axis.AxisMapping.Logarithmic)
                PopulateCoordinatesLogarithmicMajor(collection, minLogicalDistance);
            else
                PopulateCoordinatesArithmetic(collection, minLogicalDistance);
        }

        /// <summary>
        /// Fills the collection with evenly stepped values covering [min, max]. From and To
        /// override the axis values; an explicit From and To without Step or NumberOfPoints yield
        /// just the two end points.
        /// </summary>
        internal void PopulateCoordinatesArithmetic(System.Collections.IList collection, double minLogicalDistance)
        {
            double min = undefined;
            double max = undefined;
            if (this.ActualMinValue != null)
            {
                try
                {
                    min = Convert.ToDouble(this.ActualMinValue);
                }
                catch
                {
                    Utils.ExceptionHandler(this, new Exception("'MinValue' axis property is not numeric."));
                }
            }
            if (this.ActualMaxValue != null)
            {
                try
                {
                    max = Convert.ToDouble(this.ActualMaxValue);
                }
                catch
                {
                    Utils.ExceptionHandler(this, new Exception("'MaxValue' axis property is not numeric."));
                }
            }

            // When both bounds have collapsed onto the axis reference value, the range is widened
            // so a step can be computed. It moves toward MaxValueForAllZeroSeries when that lies
            // outside the range in the min and max fields; otherwise max is raised by one, so 0 to
            // 0 becomes 0 to 1.
            if (this.Axis != null)
                if (min == max && min == this.Axis.ReferenceValue)
                {
                    if (this.Axis.MaxValueForAllZeroSeries <this.min)
                        min = this.Axis.MaxValueForAllZeroSeries;
                    else if (this.Axis.MaxValueForAllZeroSeries> this.max)
                        max = this.Axis.MaxValueForAllZeroSeries;
                    else
                    max++;
                }

            // From and To take precedence over the axis bounds; with neither a setting nor an axis
            // value, an error is reported.
            if (IsSet(this.From))
                this.min = this.From;
            else if (IsSet(min))
                this.min = min;
            else
                Utils.ExceptionHandler(this, new Exception("Cannot evaluate annotation values: minimum value unknown."));

            if (IsSet(this.To))
                this.max = this.To;
            else if (IsSet(max))
                this.max = max;
            else
                Utils.ExceptionHandler(this, new Exception("Cannot evaluate annotation values: maximum value unknown."));

            //If min and max are set, and step and number of points are not,
            //return only 2 coordinates, for minimum and maximum
            if (IsSet(From) && IsSet(To) && !IsSet(Step) && !IsSet(NumberOfPoints))
            {
                collection.Add(new Coordinate(From, Dimension, FormattingString));
                collection.Add(new Coordinate(To, Dimension, FormattingString));
                return;
            }

            //STEP or NumberOfPoints[min,max,none]


            double step = Step;
            // NumberOfPoints takes precedence over the other counts. Without it, whichever of
            // NumberOfPointsAtLeast or NumberOfPointsAtMost is set drives the step, and both set
            // together is reported as ambiguous. With no count at all, an explicit Step is used as
            // given, or else at least six points are assumed.
            if (!IsSet(NumberOfPoints) && IsSet(NumberOfPointsAtLeast) && !IsSet(NumberOfPointsAtMost))
                step = ComputeStepByNumberOfPointsAtLeast();
            else if (!IsSet(NumberOfPoints) && !IsSet(NumberOfPointsAtLeast) && IsSet(NumberOfPointsAtMost))
                step = ComputeStepByNumberOfPointsAtMost();
            else if (!IsSet(NumberOfPoints) && !IsSet(NumberOfPointsAtLeast) && !IsSet(NumberOfPointsAtMost))
            {
                if (!IsSet(step))
                {
                    // Writing the property keeps the value, so later calls take the
                    // NumberOfPointsAtLeast branch instead of this one.
                    NumberOfPointsAtLeast = 6;
                    step = ComputeStepByNumberOfPointsAtLeast();
                }
            }
            else if (IsSet(NumberOfPoints))
                step = ComputeStepByNumberOfPoints();
            else
                Utils.ExceptionHandler(this, new Exception("Cannot evaluate annotation values: ambiguous declaration of step/number of points."));

            // The ends and the step are cut to seven significant digits before multiples are
            // taken.
            this.min = Round(this.min);
            this.max = Round(this.max);
            step = Round(step);

            // Ticks are whole multiples of step covering the range: min 3, max 47 and step 10 give
            // fromStep 0 and toStep 5, so 0, 10, ..., 50. An explicit NumberOfPoints instead fixes
            // the count, counted from fromStep.
            int fromStep = (int)Math.Floor(this.min / step);
            int toStep = (int)Math.Ceiling(this.max / step);


            if (IsSet(NumberOfPoints))
                toStep = fromStep + NumberOfPoints - 1;

            // Coordinates are appended; this method does not clear the collection first.
            for (int i = fromStep; i <= toStep; i++)
                collection.Add(new Coordinate((double)(i * step), Dimension, FormattingString));
            double actualFrom = fromStep * step;
            double actualTo = toStep * step;

            // An explicit From or To more than a thousandth of a step from its nearest multiple
            // replaces the outer coordinate. So From 3 turns the first value 0 into 3, while From
            // 0.005 with step 10 leaves 0 in place.
            if (IsSet(From) && (Math.Abs(From - actualFrom) > step * 0.001))
                collection[0] = new Coordinate(From, Dimension, FormattingString);

            if (IsSet(To) && (Math.Abs(To - actualTo) > step * 0.001))
                collection[collection.Count - 1] = new Coordinate(To, Dimension, FormattingString);


        }

        /// <summary>
        /// Keeps seven significant digits: the value is scaled by its power of ten into the range 1
        /// to 10, rounded to six decimals and scaled back, so 123.45678912 becomes about 123.4568.
        /// Zero returns at once because its logarithm is undefined; the sign is restored at the
        /// end.
        /// </summary>
        private double Round(double val)
        {
            if (val == 0)
                return 0;
            bool isNegative = val < 0;
            val = Math.Abs(val);
            int exponent = (int)Math.Floor(Math.Log10(val));
            double intVal = Math.Pow(10, exponent);
            double res = Math.Round(val / intVal, 6) * intVal;
            return isNegative ? -res : res;
        }

        private void PopulateCoordinatesLogarithmic(System.Collections.IList collection, double minLogicalDistance)
        {
            double min = undefined;
            double max = undefined;
            DataDimension dim = Dimension;

            if (this.ActualMinValue != null)
            {
                try
                {
                    min = Convert.ToDouble(this.ActualMinValue);
                }
                catch
                {
                    Utils.ExceptionHandler(this, new Exception("'MinValue' axis property is not numeric."));
                }
            }
            if (this.ActualMaxValue != null)
            {
                try
                {
                    max = Convert.ToDouble(this.ActualMaxValue);
                }
                catch
                {
                    Utils.ExceptionHandler(this, new Exception("'MaxValue' axis property is not numeric."));
                }
            }


            collection.Clear();
            int logBase = Axis.AxisMapping.LogarithmBase;
            double realMin, realMax;
            double minExtent = Math.Floor(Math.Log(min, logBase));
            double maxExtent = Math.Ceiling(Math.Log(max, logBase));

            int nOld = (int)(maxExtent - minExtent + 0.5);
            Collection<int> prime = GetBasePrimeFactors(logBase);

            int numberOfPrimeFactors;
            if (IsSet(NumberOfPointsAtLeast))
                numberOfPrimeFactors = (NumberOfPointsAtLeast + nOld - 1) / nOld;
            else if (IsSet(NumberOfPointsAtMost))
                numberOfPrimeFactors = NumberOfPointsAtMost / nOld;
            else if (IsSet(NumberOfPoints))
                numberOfPrimeFactors = NumberOfPoints / nOld;
            else
                numberOfPrimeFactors = prime.Count;


            numberOfPrimeFactors = Math.Min(numberOfPrimeFactors, prime.Count);

            Collection<int> primes = new Collection<int>();

            if (numberOfPrimeFactors <= 0)
            {
                primes.Add(logBase);
            }
            else
            {
                for (int i = 0; i < numberOfPrimeFactors; i++)
                    primes.Add(prime[prime.Count - i - 1]);
            }
            realMin = Math.Pow(logBase, minExtent);
            realMax = Math.Pow(logBase, maxExtent);

            Collection<double> values = new Collection<double>();
            values.Add(realMin);
            double d = realMin;
            while (d < realMax)
            {
                int mul = 1;
                for (int i = 0; i < primes.Count; i++)
                {
                    mul *= primes[i];
                    values.Add(d * mul);
                }
                d = d * logBase;
            }

            for (int i = 0; i < values.Count; i++)
            {
                collection.Add(new Coordinate(values[i], Dimension, FormattingString));
            }
        }

        /// <summary>
        /// Produces one coordinate per power of the base, from the power at or below the minimum to
        /// the power at or above the maximum; base 10, min 3 and max 450 give 1, 10, 100 and 1000.
        /// On an axis that is not logarithmic it delegates to the arithmetic fill instead.
        /// </summary>
        protected void PopulateCoordinatesLogarithmicMajor(System.Collections.IList collection, double minLogicalDistance)
        {
            if (!this.Axis.Logarithmic)
            {
                PopulateCoordinatesArithmetic(collection, minLogicalDistance);
                return;
            }

            double min = undefined;
            double max = undefined;
            DataDimension dim = Dimension;

            if (this.ActualMinValue != null)
            {
                try
                {
                    min = Convert.ToDouble(this.ActualMinValue);
                }
                catch
                {
                    Utils.ExceptionHandler(this, new Exception("'MinValue' axis property is not numeric."));
                }
            }
            if (this.ActualMaxValue != null)
            {
                try
                {
                    max = Convert.ToDouble(this.ActualMaxValue);
                }
                catch
                {
                    Utils.ExceptionHandler(this, new Exception("'MaxValue' axis property is not numeric."));
                }
            }


            // Unlike the arithmetic fill, this clears the collection first.
            collection.Clear();
            int logBase = Axis.AxisMapping.LogarithmBase;
            double minExtent = Math.Floor(Math.Log(min, logBase));
            double maxExtent = Math.Ceiling(Math.Log(max, logBase));

            Collection<double> values = new Collection<double>();
            for (double d = minExtent; d <= maxExtent; d++)
            {
                values.Add(Math.Pow(logBase, d));
            }

            for (int i = 0; i < values.Count; i++)
            {
                collection.Add(new Coordinate(values[i], Dimension, FormattingString));
            }
        }

        /// <summary>
        /// Adds every integer multiple, below the base, of each power under the top one, then the
        /// top power itself. Base 10, min 3 and max 450 give 1 to 9, 10 to 90, 100 to 900 and 1000,
        /// 28 values in all. Calling it for an axis that is not logarithmic throws.
        /// </summary>
        protected void PopulateCoordinatesLogarithmicMinor(System.Collections.IList collection, double minLogicalDistance)
        {
            if (!this.Axis.Logarithmic)
                throw new Exception("Cannot use logarithmic coordinates if axis '" + Axis.Id + "' is not logarithmic.");

            double min = undefined;
            double max = undefined;
            DataDimension dim = Dimension;

            if (this.ActualMinValue != null)
            {
                try
                {
                    min = Convert.ToDouble(this.ActualMinValue);
                }
                catch
                {
                    Utils.ExceptionHandler(this, new Exception("'MinValue' axis property is not numeric."));
                }
            }
            if (this.ActualMaxValue != null)
            {
                try
                {
                    max = Convert.ToDouble(this.ActualMaxValue);
                }
                catch
                {
                    Utils.ExceptionHandler(this, new Exception("'MaxValue' axis property is not numeric."));
                }
            }


            collection.Clear();
            int logBase = Axis.AxisMapping.LogarithmBase;
            double minExtent = Math.Floor(Math.Log(min, logBase));
            double maxExtent = Math.Ceiling(Math.Log(max, logBase));

            Collection<double> values = new Collection<double>();
            for (double d = minExtent; d < maxExtent; d++)
            {
                double v = Math.Pow(logBase, d);
                for (int i = 1; i < logBase; i++)
                    values.Add(v * i);
            }
            values.Add(Math.Pow(logBase, maxExtent));

            for (int i = 0; i < values.Count; i++)
            {
                collection.Add(new Coordinate(values[i], Dimension, FormattingString));
            }
        }



        /// <summary>
        /// Factorises lBase by trial division over the listed primes. Each pass resumes at the last
        /// prime that divided, so repeated factors are found: 12 yields 2, 2, 3 in ascending order.
        /// A base of 1 or less is reported through Utils.ExceptionHandler.
        /// </summary>
        private Collection<int> GetBasePrimeFactors(int lBase)
        {
            int[] primeNumbers = new int[] { 2, 3, 5, 7, 11, 13, 17, 19, 23, 29, 31, 37, 41, 43 };
            if (lBase <= 1)
                Utils.ExceptionHandler(this, new Exception("Logartihm base <= 1 is not allowed."));

            Collection<int> ret = new Collection<int>();
            int n = lBase;
            int startPrime = 0;
            while (n > 1)
            {
                for (int i = startPrime; i < primeNumbers.Length; i++)
                {
                    int div = n / primeNumbers[i];
                    int mod = n - primeNumbers[i] * div;
                    if (mod == 0)
                    {
                        n = div;
                        ret.Add(primeNumbers[i]);
                        startPrime = i;
                        break;
                    }
                } //for
            } //while
            return ret;
        }





        /// <summary>
        /// Exact and at-most counts both run the search with atLeast false, which returns the
        /// finest step whose count does not exceed n; at-least returns the first step that reaches
        /// n.
        /// </summary>
        private double ComputeStepByNumberOfPoints()
        {
            return ComputeStep(NumberOfPoints, false);
        }
        private double ComputeStepByNumberOfPointsAtLeast()
        {
            return ComputeStep(NumberOfPointsAtLeast, true);
        }
        private double ComputeStepByNumberOfPointsAtMost()
        {
            return ComputeStep(NumberOfPointsAtMost, false);
        }

        /// <summary>
        /// Searches a 1, 2, 5 sequence of steps downward. It starts at a power of ten above the
        /// interval and divides alternately by 2, 2.5 and 2, giving 1000, 500, 200, 100, 50, 20, 10
        /// and so on. It stops when the multiples covering min to max, counted as to - from + 1,
        /// reach n (atLeast) or exceed n. For min 0, max 47 and n 6, atLeast stops at 10 with 6
        /// points; otherwise 5 gives 11 points and 10 is returned.
        /// </summary>
        private double ComputeStep(int n, bool atLeast)
        {
            double interval = max - min;
            double step = Step;

            // An empty or NaN interval gets the power of ten at or below the magnitude of min, so
            // 250 gives 100, or 1 when min is 0.
            if (interval <= 0)  //0 or NaN
            {
                if (min != 0)
                    step = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(min))));
                else
                    step = 1;
                return step;
            }

            // Rounding the logarithm and adding one always lands above the interval: for 47 the
            // exponent is 3, a step of 1000.
            step = Math.Pow(10, Math.Round(Math.Log10(interval) + 1));
            double[] multiplierOfStep = new double[] { 2.0, 2.5, 2.0 };
            int id = 0;
            int from;
            int to;
            double lowerValue = step;
            while (true)
            {
                from = (int)Math.Floor(min / step);
                to = (int)Math.Ceiling(max / step);
                if ((atLeast && to - from + 1 >= n) || (!atLeast && to - from + 1 > n))
                    break;
                lowerValue = step;
                step /= multiplierOfStep[id];
                id = (id + 1) % 3;
            }
            // lowerValue holds the step before the last division, the finest one whose count stays
            // within n; it stays at the starting step if that already exceeds n.
            if (!atLeast)
                step = lowerValue;
            return step;
        }

    }
}
