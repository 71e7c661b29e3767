/*
 * Animates a marker series as a CompositeAnimator of per-point animators in one slot, chosen by a
 * DataPointAnimationKind that Create or MarkerSeriesAnimatorTypeConverter parses from a name. At
 * Prepared, SetStatus rebuilds the composite when the series has points, then passes the status to
 * the base class in every case. Default and Growing both select a scale-in marker animation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.ComponentModel;
using C1 = ComponentArt.Silverlight.DataVisualization.Utils;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    //> NODOC

    [TypeConverter("MarkerSeriesAnimatorTypeConverter")]
    public class MarkerSeriesAnimator : SeriesAnimator
    {
        /// <summary>
        /// The name is parsed case-insensitively. A failed parse falls back to Growing, which
        /// GetAnimatorForDataPoint treats the same as Default.
        /// </summary>
        public static MarkerSeriesAnimator Create(string animatorType)
        {
            DataPointAnimationKind dataPointAnimation;

            try
            {
                dataPointAnimation = (DataPointAnimationKind)Enum.Parse(typeof(DataPointAnimationKind), animatorType, true);
            }
            catch
            {
                dataPointAnimation = DataPointAnimationKind.Growing;
            }

            return new MarkerSeriesAnimator() { Duration = 1000, BeginTime = 0, DataPointAnimation = dataPointAnimation };
        }

        //< NODOC

        // members: (bars), AnnotationAnimator

        //> NODOC

        int barsSlot;

        /// <summary>
        /// Reserves the slot with an EmptyAnimator until SetStatus builds the composite.
        /// </summary>
        public MarkerSeriesAnimator()
        {
            barsSlot = subAnimators.Count;
            subAnimators.Add(new C1.EmptyAnimator());
        }

        /// <summary>
        /// Here DataPointAnimation defaults to Default rather than Growing, but both yield the
        /// scale-in animation.
        /// </summary>
        public static readonly DependencyProperty DataPointAnimationProperty = DependencyProperty.Register("DataPointAnimation", typeof(DataPointAnimationKind), typeof(MarkerSeriesAnimator), new PropertyMetadata(DataPointAnimationKind.Default, OnDataPointAnimationChanged));
        public static readonly DependencyProperty DataPointAnimationOverlapProperty = DependencyProperty.Register("DataPointAnimationOverlap", typeof(double), typeof(MarkerSeriesAnimator), new PropertyMetadata(SeriesAnimator.DefaultDataPointAnimationOverlap, OnDataPointAnimationOverlapChanged));

        public DataPointAnimationKind DataPointAnimation
        {
            get { return (DataPointAnimationKind)GetValue(DataPointAnimationProperty); }
            set { SetValue(DataPointAnimationProperty, value); }
        }

        static void OnDataPointAnimationChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var a = (MarkerSeriesAnimator)o;
        }

        public double DataPointAnimationOverlap
        {
            get { return (double)GetValue(DataPointAnimationOverlapProperty); }
            set { SetValue(DataPointAnimationOverlapProperty, value); }
        }

        static void OnDataPointAnimationOverlapChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var a = (MarkerSeriesAnimator)o;
        }

        //< END NODOC

        public override void SetStatus(C1.Animator.AnimationStatus status)
        {
            // With no points nothing is rebuilt, and the slot keeps its previous animator, which
            // is the EmptyAnimator on first use. Members receive Prepared here, and base.SetStatus
            // still runs afterwards.
            if (status == C1.Animator.AnimationStatus.Prepared)
            {
                if (Series != null && Series.DataPoints.Count > 0)
                {
                    var bars = new C1.CompositeAnimator();
                    subAnimators[barsSlot] = bars;
                    for (int i = 0; i < DataPoints.Count; i++)
                    {
                        var dataPointAnimator = GetAnimatorForDataPoint(DataPoints[i]);

                        // null == not animated
                        if (dataPointAnimator != null)
                        {
                            bars.Add(dataPointAnimator);
                            dataPointAnimator.SetStatus(status);
                        }
                    }
                    bars.SetMembersOverlap(DataPointAnimationOverlap);
                }
            }

            base.SetStatus(status);
        }

        DataPointCollection DataPoints
        {
            get { return Series.DataPoints; }
        }

        /// <summary>
        /// Any animator set on the point itself is ignored. Default and Growing map to the scale-in
        /// marker animator, and other kinds go to GetMainAnimator, whose null result SetStatus
        /// skips.
        /// </summary>
        C1.Animator GetAnimatorForDataPoint(DataPoint dataPoint)
        {
            if (DataPointAnimation == DataPointAnimationKind.Default || DataPointAnimation == DataPointAnimationKind.Growing)
                return DataPointAnimator.GetScaleInMarkerAnimator(dataPoint);
            return DataPointAnimator.GetMainAnimator(DataPointAnimation, dataPoint);
        }
    }

    public class MarkerSeriesAnimatorTypeConverter : TypeConverter
    {
        public MarkerSeriesAnimatorTypeConverter()
        {
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value.GetType() == typeof(string))
            {
                // Strings are routed through Create; other types go to the base converter.
                return MarkerSeriesAnimator.Create((string)value);
            }

            return base.ConvertFrom(context, culture, value);
        }
    }

    //< END NODOC
}
