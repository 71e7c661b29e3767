/*
 * Animates a line series with two slots, a polygon animator and a markers animator, and clears the
 * easing on the series animator itself. The constructor fills both slots with a default
 * swipe-then-fade timeline. Create, which LineSeriesAnimatorTypeConverter also uses, builds a
 * fresh instance and for most names replaces only the polygon animator. At Prepared, SetStatus
 * points both animators at the first two children of the series' "Main" panel before the base
 * class handles the status.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using C1 = ComponentArt.Silverlight.DataVisualization.Utils;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    //> NODOC
    [TypeConverter("LineSeriesAnimatorTypeConverter")]
    public class LineSeriesAnimator : SeriesAnimator
    {
        //< NODOC

        // members: PolygonAnimator, MarkersAnimator, AnnotationAnimator

        //> NODOC

        int polygonSlot,
            markersSlot;

        public LineSeriesAnimator()
        {
            // we want every object in the plot to have the same dynamics
            // therefore we disable the easing function.
            EasingFunction = null;
            
            // The slot indices follow the base class's existing entries, and the placeholders must
            // exist before PopulateDefaultAnimator assigns by index.
            polygonSlot = subAnimators.Count;
            subAnimators.Add(new C1.EmptyAnimator());

            markersSlot = subAnimators.Count;
            subAnimators.Add(new C1.EmptyAnimator());

            PopulateDefaultAnimator();
        }

        /// <summary>
        /// Names are trimmed and lower-cased, so " FadeIn " selects "fadein"; unknown names get the
        /// constructor defaults, and null throws on Trim. Every case except "none" keeps the
        /// default markers fade from 800 to 1000 ms. A replacement polygon animator keeps its own
        /// EasingFunction, because PopulateDefaultAnimator clears easing only on the animators it
        /// creates.
        /// </summary>
        public static LineSeriesAnimator Create(string animatorType)
        {
            animatorType = animatorType.Trim().ToLower();

            switch (animatorType)
            {
                case "default":
                    var r = new LineSeriesAnimator();
                    r.PolygonAnimator = new SwipeAnimator { BeginTime = 0, Duration = 1000, Smoothness = 0.01 };
                    return r;

                case "swipe":
                    return new LineSeriesAnimator { PolygonAnimator = new SwipeAnimator { BeginTime = 0, Duration = 1000, Smoothness = 0.01 } };

                case "none":
                    // The null assignments become EmptyAnimators through the setters, so nothing
                    // animates but the slots stay usable.
                    return new LineSeriesAnimator { PolygonAnimator = null, MarkersAnimator = null, AnnotationAnimator = null };

                case "morph":
                    return new LineSeriesAnimator { PolygonAnimator = new PolygonMorphingAnimator { BeginTime = 0, Duration = 1000 } };

                case "swipesmooth":
                    return new LineSeriesAnimator { PolygonAnimator = new SwipeAnimator { BeginTime = 0, Duration = 1000, Smoothness = 0.05 } };

                case "swipevertical":
                    return new LineSeriesAnimator { PolygonAnimator = new SwipeAnimator { BeginTime = 0, Duration = 1000, Smoothness = 0.01, Direction = SwipeDirection.Vertical } };

                case "swipeverticalsmooth":
                    return new LineSeriesAnimator { PolygonAnimator = new SwipeAnimator { BeginTime = 0, Duration = 1000, Smoothness = 0.05, Direction = SwipeDirection.Vertical } };

                case "fadein":
                    return new LineSeriesAnimator { PolygonAnimator = new C1.FadeInAnimator { BeginTime = 0, Duration = 1000 } };

                default:
                    return new LineSeriesAnimator();
            }
        }

        /// <summary>
        /// The setters store an EmptyAnimator for null, so SetStatus can set TargetObject without
        /// null checks.
        /// </summary>
        public C1.Animator PolygonAnimator
        {
            get { return this[polygonSlot]; }
            set { subAnimators[polygonSlot] = (value == null ? new C1.EmptyAnimator() : value); }
        }

        public C1.Animator MarkersAnimator
        {
            get { return this[markersSlot]; }
            set { subAnimators[markersSlot] = (value == null ? new C1.EmptyAnimator() : value); }
        }

        /// <summary>
        /// Targets are bound at Prepared only when Series is set, since the canvas getters
        /// dereference it. base.SetStatus is called for every status.
        /// </summary>
        public override void SetStatus(C1.Animator.AnimationStatus status)
        {
            if (status == C1.Animator.AnimationStatus.Prepared)
            {
                if (Series != null)
                {
                    PolygonAnimator.TargetObject = PolygonCanvas;
                    MarkersAnimator.TargetObject = MarkerCanvas;
                }
            }
            base.SetStatus(status);
        }

        /// <summary>
        /// The polygon swipes over 0–1000 ms and the markers fade in over its last 200 ms (800–1000
        /// ms), so both end together. Easing is cleared on both to match the series animator.
        /// </summary>
        private void PopulateDefaultAnimator()
        {
            PolygonAnimator = new SwipeAnimator {BeginTime = 0, Duration = 1000, Smoothness = 0.01 };
            MarkersAnimator = new C1.FadeInAnimator { BeginTime = 800, Duration = 200 };

            PolygonAnimator.EasingFunction = null;
            MarkersAnimator.EasingFunction = null;
        }


        /// <summary>
        /// Child 0 of the "Main" panel is the polygon canvas and child 1 the marker canvas. Each
        /// getter returns null when the panel is missing, has too few children, or the child is not
        /// a Canvas.
        /// </summary>
        Canvas PolygonCanvas
        {
            get
            {
                var panel = Series.ObjectModelNode.Visual["Main"] as Panel;
                if (panel == null || panel.Children.Count == 0)
                    return null;
                return panel.Children[0] as Canvas;
            }
        }

        Canvas MarkerCanvas
        {
            get
            {
                var panel = Series.ObjectModelNode.Visual["Main"] as Panel;
                if (panel == null || panel.Children.Count <= 1)
                    return null;
                return panel.Children[1] as Canvas;
            }
        }
    }

    public class LineSeriesAnimatorTypeConverter : TypeConverter
    {
        public LineSeriesAnimatorTypeConverter()
        {
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // Strings are routed through Create, so markup uses the same names; other types go to
            // the base converter.
            if (value.GetType() == typeof(string))
            {
                return LineSeriesAnimator.Create((string)value);
            }

            return base.ConvertFrom(context, culture, value);
        }
    }
    //< END NODOC
}
