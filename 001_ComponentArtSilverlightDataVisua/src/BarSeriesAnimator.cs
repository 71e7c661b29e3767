/*
 * Animates a bar series as one CompositeAnimator of per-data-point animators, held in a single
 * slot. Create and BarSeriesAnimatorTypeConverter turn a name into a DataPointAnimationKind. At
 * Prepared, SetStatus rebuilds the composite from the series' points, using a point's own animator
 * when it has one, and applies DataPointAnimationOverlap to the members.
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

    [TypeConverter(typeof(BarSeriesAnimatorTypeConverter))]
    public class BarSeriesAnimator : SeriesAnimator
    {
        /// <summary>
        /// The name is parsed case-insensitively, so "growing" and "Growing" both match. Any parse
        /// failure, including a null or unknown name, falls back to Growing, and the result runs
        /// with BeginTime 0 and Duration 1000.
        /// </summary>
        public static BarSeriesAnimator Create(string animatorType)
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

            return new BarSeriesAnimator() {Duration = 1000, BeginTime = 0, DataPointAnimation = dataPointAnimation};
        }

        //< NODOC

        // members: (bars), AnnotationAnimator

        //> NODOC

        int barsSlot;

        /// <summary>
        /// Reserves the bars slot with an EmptyAnimator until SetStatus builds the composite.
        /// </summary>
        public BarSeriesAnimator()
        {
            barsSlot = subAnimators.Count;
            subAnimators.Add(new C1.EmptyAnimator());
        }

        /// <summary>
        /// DataPointAnimation defaults to Growing, and the overlap defaults to the shared
        /// SeriesAnimator value.
        /// </summary>
        public static readonly DependencyProperty DataPointAnimationProperty = DependencyProperty.Register("DataPointAnimation", typeof(DataPointAnimationKind), typeof(BarSeriesAnimator), new PropertyMetadata(DataPointAnimationKind.Growing, OnDataPointAnimationChanged));
        public static readonly DependencyProperty DataPointAnimationOverlapProperty = DependencyProperty.Register("DataPointAnimationOverlap", typeof(double), typeof(BarSeriesAnimator), new PropertyMetadata(SeriesAnimator.DefaultDataPointAnimationOverlap, OnDataPointAnimationOverlapChanged));

        public DataPointAnimationKind DataPointAnimation
        {
            get { return (DataPointAnimationKind)GetValue(DataPointAnimationProperty); }
            set { SetValue(DataPointAnimationProperty, value); }
        }

        static void OnDataPointAnimationChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var a = (BarSeriesAnimator)o;
        }

        public double DataPointAnimationOverlap
        {
            get { return (double)GetValue(DataPointAnimationOverlapProperty); }
            set { SetValue(DataPointAnimationOverlapProperty, value); }
        }

        static void OnDataPointAnimationOverlapChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var a = (BarSeriesAnimator)o;
        }

        //< END NODOC

        public override void SetStatus(C1.Animator.AnimationStatus status)
        {
            // Each Prepared call with a Series builds a new composite, so points added since the
            // last run are included. The members get Prepared directly here, and the method
            // returns without calling base.SetStatus. Other statuses, or a missing Series, go to
            // the base instead. An empty point collection leaves an empty composite in the slot.
            if (status == C1.Animator.AnimationStatus.Prepared)
            {
                if (Series != null)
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
                    // The overlap is set once, after every animated point has been added.
                    bars.SetMembersOverlap(DataPointAnimationOverlap);
                    return;
                }
            }

            base.SetStatus(status);
        }

        DataPointCollection DataPoints
        {
            get { return Series.DataPoints; }
        }

        /// <summary>
        /// A point's own Animator takes precedence. Otherwise Default is read as Growing and the
        /// shared factory builds one, and a null result is skipped by SetStatus.
        /// </summary>
        C1.Animator GetAnimatorForDataPoint(DataPoint dataPoint)
        {
            if (dataPoint.Animator == null)
            {
                DataPointAnimationKind ak = DataPointAnimation == DataPointAnimationKind.Default ? DataPointAnimationKind.Growing : DataPointAnimation;
                return DataPointAnimator.GetMainAnimator(ak, dataPoint);
            }

            return dataPoint.Animator;
        }
    }

    public class BarSeriesAnimatorTypeConverter : TypeConverter
    {
        public BarSeriesAnimatorTypeConverter()
        {
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // Strings are routed through Create, so markup names map to a DataPointAnimationKind;
            // other types go to the base converter.
            if (value.GetType() == typeof(string))
            {
                return BarSeriesAnimator.Create((string)value);
            }

            return base.ConvertFrom(context, culture, value);
        }
    }

    //< END NODOC
}
