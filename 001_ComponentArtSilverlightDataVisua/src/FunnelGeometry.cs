/*
 * Works out the outline of a funnel inside a Width by Height box. The funnel is a cone that
 * narrows from radius FunnelR0 at the top to FunnelR1 at the neck, then runs as a straight tube to
 * the bottom. PrepareCoordinates must run after any input changes, because FunnelRadius, Polar and
 * H read only the derived fields it sets. H turns a cumulative data fraction into a y coordinate,
 * and Polar places points on a rim ellipse.
 */
using System;
using System.Windows;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    internal class FunnelGeometry
    {
        #region Input Attributes

        internal FunnelGeometry()
        {
            RelativeNeckHeight = 0.25;
            RelativeNeckRadius = 0.25;
            RadiusRatio = 0.2;
            // RadiusRatio ends at 0 here. Until a caller sets it, every rim is a flat line, and no
            // space is kept above the top or below the bottom.
            RadiusRatio = 0;
            RelativeSegmentGap = 0.01;
            ProportionMeasure = ProportionMeasure.Volume;
            RelativeSideSpace = 0;
        }

        internal bool HasReflection { get; set; }

        /// <summary>
        /// Gets or sets the width of the funnel.
        /// </summary>
        internal double Width { get; set; }
        /// <summary>
        /// Gets or sets the height of the funnel.
        /// </summary>
        internal double Height { get; set; }

        /// <summary>
        /// Gets or sets the ratio of the funnel radius and the height of the funnel's displayed cone.
        /// </summary>
        internal double RadiusRatio { get; set; }

        /// <summary>
        /// Gets or sets the ratio of the funnel radiuses at the beginning and at the neck.
        /// </summary>
        internal double RelativeNeckRadius { get; set; }

        /// <summary>
        /// Gets or sets the relative height of the neck of the funnel. Between 0 and 1.
        /// </summary>
        internal double RelativeNeckHeight { get; set; }

        internal double RelativeSegmentGap { get; set; }

        internal double RelativeSideSpace { get; set; }

        internal ProportionMeasure ProportionMeasure { get; set; }

        #endregion Input Attributes

        #region Derived Attributes

        /// <summary>
        /// Derived fields, all in box coordinates with y growing downward. They are overwritten by
        /// each PrepareCoordinates call.
        /// </summary>
        internal double FunnelXC { get; private set; }
        internal double FunnelH0 { get; private set; }
        internal double FunnelH1 { get; private set; }
        internal double FunnelHNeck { get; private set; }
        internal double FunnelR0 { get; private set; }
        internal double FunnelR1 { get; private set; }

        /// <summary>
        /// Gets the radius value for a given height.
        /// </summary>
        /// <param name="H">The H.</param>
        internal double FunnelRadius(double H)
        {
            // Interpolates linearly from R0 at FunnelH0 to R1 at the neck, and returns R1 below
            // the neck. With H0=0, neck=300, R0=100 and R1=25, H=150 gives alpha 0.5 and a radius
            // of 62.5.
            if (H < FunnelHNeck)
            {
                var alpha = (H - FunnelH0) / (FunnelHNeck - FunnelH0);
                return alpha * FunnelR1 + (1 - alpha) * FunnelR0;
            }
            else
            {
                return FunnelR1;
            }
        }
        internal Point Polar(double angle, double H)
        {
            // Projects a horizontal circle into an ellipse whose vertical semi-axis is
            // radius*RadiusRatio. Angle 0 is the right edge and π is the left edge, and angles
            // between them lie on the lower arc. The x radius is taken at the shifted height.
            double height = H + FunnelRadius(H) * RadiusRatio * Math.Sin(angle);
            double radius = FunnelXC + FunnelRadius(height) * Math.Cos(angle);
            return new Point(radius, height);
        }

        #endregion Derived Attributes

        internal void PrepareCoordinates()
        {
            // With Width 200, Height 400, RadiusRatio 0 and the other defaults, this gives XC=100,
            // H0=0, H1=400, neck=400-400*0.25=300, R0=100 and R1=25.
            FunnelXC = Width / 2;
            // H0 and H1 leave room for half of the top and bottom rim ellipses, whose half-heights
            // are about R0*RadiusRatio and R1*RadiusRatio.
            FunnelH0 = Width * RadiusRatio * 0.5;
            FunnelH1 = Height - Width * RadiusRatio * RelativeNeckRadius * 0.5;
            FunnelHNeck = FunnelH1 - (FunnelH1 - FunnelH0) * RelativeNeckHeight;
            FunnelR0 = Width * (0.5 - RelativeSideSpace);
            FunnelR1 = FunnelR0 * RelativeNeckRadius;
        }

        internal double H(double valueRelative)
        {
            // valueRelative runs from 0 (top) to 1 (bottom). An unhandled measure is passed to
            // Utils.ExceptionHandler and yields 0.
            switch (ProportionMeasure)
            {
                case ProportionMeasure.Height:
                    return HLinear(valueRelative);
                case ProportionMeasure.Area:
                    return HQuadratic(valueRelative);
                case ProportionMeasure.Volume:
                    return HQubic(valueRelative);
                default:
                    Utils.ExceptionHandler(this, new NotSupportedException("ProportionMeasure value '" + ProportionMeasure + "' not handled."));
                    return 0;
            }
        }

        private double HLinear(double valueRelative)
        {
            // Maps 0 to FunnelH0 and 1 to FunnelH1. With H0=0 and H1=400, 0.5 gives 200.
            return valueRelative * FunnelH1 + (1 - valueRelative) * FunnelH0;
        }

        private double HQuadratic(double valueRelative)
        {
            // Works in normalized height beta. Cone area up to beta is A*beta²+B*beta, tube area
            // adds R1 per unit, and dividing by the total IJ makes the full area 1. Below
            // deltaStar the quadratic root is taken, otherwise beta is linear across the tube.
            // With R0=100, R1=25 and betaStar=0.75: A=-50, deltaStar=46.875, IJ=53.125.
            var betaStar = (FunnelHNeck - FunnelH0) / (FunnelH1 - FunnelH0);
            var A = -0.5 * (FunnelR0 - FunnelR1) / betaStar;
            var B = FunnelR0;
            var deltaStar = A * betaStar * betaStar + B * betaStar;
            var IJ = (deltaStar) + (1 - betaStar) * FunnelR1;
            A /= IJ;
            B /= IJ;
            deltaStar /= IJ;

            double beta;
            if (valueRelative < deltaStar)
                beta = (-B + Math.Sqrt(B * B + 4 * A * valueRelative)) / (2 * A);
            else
            {
                var l = (valueRelative - deltaStar) / (1 - deltaStar);
                beta = l + (1 - l) * betaStar;
            }
            return HLinear(beta);
        }

        private double HQubic(double valueRelative)
        {
            var height1 = FunnelHNeck - FunnelH0;
            var height2 = FunnelH1 - FunnelH0;
            var k = (FunnelR1 - FunnelR0) / height1;
            var R0 = FunnelR0;
            var I = (Math.Pow((k * height1 + R0), 3) - Math.Pow(R0, 3)) / (3 * k);
            var II = I + (height2 - height1) * FunnelR1 * FunnelR1;

            var v = valueRelative * II;
            double beta;
            if (v < I)
                beta = FunnelH0 + (Math.Pow(v * 3 * k + R0 * R0 * R0, 1.0 / 3) - R0) / k;
            else
            {
                var l = (v - I) / (II - I);
                beta = l * FunnelH1 + (1 - l) * FunnelHNeck;
            }
            return beta;
        }
    }
}
