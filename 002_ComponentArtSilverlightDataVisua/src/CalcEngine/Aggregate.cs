/*
 * Accumulates statistics over values fed one at a time to Process: count, min, max, sum, sum of
 * squares, mean, and a sample variance and standard deviation kept by Welford's running update, so
 * no values are stored.
 */
using System;

namespace ComponentArt.Silverlight.DataVisualization.CalcEngine
{
    public class Aggregate
    {
        public Aggregate()
        {
            // Before any value arrives, Min and Max hold these extremes, so the first Process call
            // replaces both.
            Min = Double.MaxValue;
            Max = Double.MinValue;
        }

        public int Count { get; private set; }

        public double Min { get; private set; }

        public double Max { get; private set; }

        public double Avg { get; private set; }

        public double Sum { get; private set; }

        public double Sum2 { get; private set; }

        private double runningMean;

        private double sumSquaredDeviations;

        public double Variance { get; private set; }

        public double StdDev { get; private set; }

        public void Process(double x)
        {
            Count = Count + 1;
            Min = Math.Min(Min, x);
            Max = Math.Max(Max, x);
            Sum += x;
            Sum2 += x * x;
            Avg = Sum / Count;
            // Welford update: for 1, 2, 3 the running mean goes 1, 1.5, 2 and the deviation sum
            // goes 0, 0.5, 2.
            double delta = x - runningMean;
            runningMean += delta / Count;
            sumSquaredDeviations += delta * (x - runningMean);
            // Sample variance (n-1) from the running sum of squared deviations from the mean, for
            // example 1,2,3: 2/2 = 1. One value gives 0.
            Variance = (Count > 1) ? sumSquaredDeviations / (Count - 1) : 0;
            StdDev = Math.Sqrt(Variance);
        }
    }

}
