/*
 * Builds the animation for an area series from four sub-animator slots: polygon, markers, series
 * line and wall. Each slot always holds an animator, with an EmptyAnimator in place of any unset
 * one. A type name, given to Create or parsed from markup by AreaSeriesAnimatorTypeConverter,
 * picks a preset timeline in SetType on top of the swipe-and-fade default the constructor
 * installs. When SetStatus receives Prepared, the animators are pointed at children of the series'
 * "Main" panel. A wall fade is then timed to start when the polygon animation ends, before the
 * base class handles the status.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.ComponentModel;
using C1 = ComponentArt.Silverlight.DataVisualization.Utils;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    //> NODOC
    [TypeConverter("AreaSeriesAnimatorTypeConverter")]
    public class AreaSeriesAnimator : SeriesAnimator
    {
        //< NODOC

        // members: PolygonAnimator, MarkersAnimator, SeriesLineAnimator, AnnotationAnimator

        //> NODOC

        int polygonSlot,
            markersSlot,
            seriesLineSlot,
            wallSlot;

        /// <summary>
        /// Each slot index is read from subAnimators.Count just before its placeholder is added, so
        /// the four indices come after whatever entries the base class already holds. The property
        /// setters replace entries by index and never insert, which keeps the indices valid.
        /// </summary>
        public AreaSeriesAnimator()
        {
            polygonSlot = subAnimators.Count;
            subAnimators.Add(new C1.EmptyAnimator());

            markersSlot = subAnimators.Count;
            subAnimators.Add(new C1.EmptyAnimator());

            seriesLineSlot = subAnimators.Count;
            subAnimators.Add(new C1.EmptyAnimator());

            wallSlot = subAnimators.Count;
            subAnimators.Add(new C1.EmptyAnimator());

            // Runs the default preset, so a plain constructor call already yields the
            // swipe-and-fade timeline.
            SetType("default");
        }

        /// <summary>
        /// The preset is applied on top of the default the constructor set, so a case that assigns
        /// only some animators leaves the rest as swipe-and-fade left them. For example,
        /// "swipesmooth" keeps the 0–600 ms series-line swipe.
        /// </summary>
        public static AreaSeriesAnimator Create(string animatorType)
        {
            var result = new AreaSeriesAnimator();
            result.SetType(animatorType);
            return result;
        }

        /// <summary>
        /// Names match case-insensitively after trimming, so " Morph " selects "morph". An
        /// unrecognised name matches no case and changes nothing, and a null name throws on Trim.
        /// </summary>
        private void SetType(string animatorType)
        {
            animatorType = animatorType.Trim().ToLower();

            switch (animatorType)
            {
                case "default":
                    // Recurses once with the concrete preset name.
                    SetType("swipeandfade");
                    break;
                
                case "none":
                    // The setters turn null into an EmptyAnimator, so the slots stay filled and
                    // SetStatus can still assign TargetObject.
                    PolygonAnimator = null;
                    MarkersAnimator = null;
                    SeriesLineAnimator = null;
                    AnnotationAnimator = null;
                    break;

                case "morph":
                    // The polygon morphs over 0–700 ms, then the series line swipes in from 700 to
                    // 1000 ms.
                    PolygonAnimator = new PolygonMorphingAnimator { BeginTime = 0, Duration = 700 };
                    SeriesLineAnimator = new SwipeAnimator { BeginTime = 700, Duration = 300, Smoothness = 0.05 };
                    break;

                case "swipe":
                    PolygonAnimator = new SwipeAnimator { BeginTime = 0, Duration = 1000, Smoothness = 0.01 };
                    SeriesLineAnimator = new SwipeAnimator { BeginTime = 0, Duration = 1000, Smoothness = 0.01 };
                    break;

                case "swipesmooth":
                    PolygonAnimator = new SwipeAnimator { BeginTime = 0, Duration = 1000, Smoothness = 0.05 };
                    break;

                case "swipevertical":
                    PolygonAnimator = new SwipeAnimator { BeginTime = 0, Duration = 1000, Smoothness = 0.01, Direction = SwipeDirection.Vertical };
                    break;

                case "swipeverticalsmooth":
                    PolygonAnimator = new SwipeAnimator { BeginTime = 0, Duration = 1000, Smoothness = 0.05, Direction = SwipeDirection.Vertical };
                    break;

                case "fadeandswipe":
                    // The polygon fades over 0–800 ms while the line swipes over 200–1000 ms, so
                    // both end at 1000 ms.
                    PolygonAnimator = new C1.FadeInAnimator { BeginTime = 0, Duration = 800 };
                    SeriesLineAnimator = new SwipeAnimator { BeginTime = 200, Duration = 800, Smoothness = 0.05 };

                    // make sure the easing function is removed
                    // so animation looks in sync
                    PolygonAnimator.EasingFunction = null;
                    SeriesLineAnimator.EasingFunction = null;
                    break;

                case "swipeandfade":
                    // The line swipes over 0–600 ms and the polygon fades over 400–1000 ms, so
                    // they overlap by 200 ms.
                    SeriesLineAnimator = new SwipeAnimator { BeginTime = 0, Duration = 600, Smoothness = 0.05 };
                    PolygonAnimator = new C1.FadeInAnimator { BeginTime = 400, Duration = 600 };

                    // make sure the easing function is removed
                    // so animation looks in sync
                    PolygonAnimator.EasingFunction = null;
                    SeriesLineAnimator.EasingFunction = null;
                    break;
            }
        }

        /// <summary>
        /// The slot setters store a new EmptyAnimator for null, so the getters never hand back
        /// null.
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

        public C1.Animator SeriesLineAnimator
        {
            get { return this[seriesLineSlot]; }
            set { subAnimators[seriesLineSlot] = (value == null ? new C1.EmptyAnimator() : value); }
        }

        /// <summary>
        /// Targets are bound only at Prepared and only when Series is set, because the canvas
        /// getters dereference Series. Binding happens before base.SetStatus, so the animators
        /// already have their targets when the base handles the status.
        /// </summary>
        public override void SetStatus(C1.Animator.AnimationStatus status)
        {
            if (status == C1.Animator.AnimationStatus.Prepared)
            {
                if (Series != null)
                {
                    PolygonAnimator.TargetObject = PolygonCanvas;
                    MarkersAnimator.TargetObject = MarkerCanvas;
                    SeriesLineAnimator.TargetObject = SeriesLineCanvas;

                    // The Tag labels are set only on canvases that exist.
                    if (PolygonCanvas != null)
                        PolygonCanvas.Tag = "Polygon Canvas";
                    if (SeriesLineCanvas != null)
                        SeriesLineCanvas.Tag = "SeriesLine Canvas";
                    // This call must follow the polygon setup, because the wall timing reads
                    // PolygonAnimator's BeginTime and Duration.
                    SetWallAnimator();
                }
            }
            base.SetStatus(status);
        }

        private C1.Animator WallLineAnimator
        {
            get { return this[wallSlot]; }
            set { subAnimators[wallSlot] = (value == null ? new C1.EmptyAnimator() : value); }
        }

        /// <summary>
        /// With swipe-and-fade the polygon has BeginTime 400 and Duration 600, so the wall fades in
        /// at 1000 ms over 600 × 0.05 = 30 ms. Without a wall canvas the slot is reset to an
        /// EmptyAnimator, so no wall animator from an earlier Prepared stays behind.
        /// </summary>
        private void SetWallAnimator()
        {
            if (WallCanvas != null)
            {
                var wallAnimator = new C1.FadeInAnimator();
                wallAnimator.TargetObject = WallCanvas;
                wallAnimator.BeginTime = PolygonAnimator.BeginTime + PolygonAnimator.Duration;
                wallAnimator.Duration = PolygonAnimator.Duration * 0.05;
                WallLineAnimator = wallAnimator;
            }
            else
            {
                WallLineAnimator = new C1.EmptyAnimator();
            }
        }

        /// <summary>
        /// The canvas getters read fixed positions in the "Main" panel: child 0 is the polygon,
        /// child 1 the markers and child 2 the series line. Each returns null when the panel is
        /// missing, has too few children, or the child is not of the expected type.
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
        FrameworkElement SeriesLineCanvas
        {
            get
            {
                var panel = Series.ObjectModelNode.Visual["Main"] as Panel;
                if (panel == null || panel.Children.Count <= 2)
                    return null;
                return panel.Children[2] as FrameworkElement;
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

        Canvas WallCanvas
        {
            get
            {
                return Series.ObjectModelNode.Visual["AreaWall"] as Canvas;
            }
        }
    }

    public class AreaSeriesAnimatorTypeConverter : TypeConverter
    {
        public AreaSeriesAnimatorTypeConverter()
        {
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Strings go through Create, so markup values use the same preset names. Other types fall
        /// to the base converter, and a null value throws on GetType.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value.GetType() == typeof(string))
            {
                return AreaSeriesAnimator.Create((string)value);
            }

            return base.ConvertFrom(context, culture, value);
        }
    }
    //< END NODOC
}
