/*
 * Defines marker-style pointers. An abstract base takes a canvas named "MarkerPointer" from its
 * template, and a linear variant places that canvas on a LinearScale. The base keeps display
 * properties that each trigger a redraw when they change. The linear variant's Draw asks its scale
 * for the point matching BoundedValue and centres the marker there. It then builds a rotation and
 * an optional scaling transform from IsReversed, the gauge's orientation, ScalePointer and
 * AbsoluteSize, and it does nothing until the template is applied and a scale context exists.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ComponentArt.Silverlight.DataVisualization.Utils;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls.Primitives;

namespace ComponentArt.Silverlight.DataVisualization.Gauges
{
    public abstract class MarkerPointer : Pointer
    {
        /// <summary>
        /// Template part looked up in OnApplyTemplate; its Width and Height drive the centring and
        /// the transform sizes in LinearMarkerPointer.Draw.
        /// </summary>
        protected Canvas canvasPointer;
        protected Canvas canvasShadow;
        
        #region Constructor
        public MarkerPointer()
        {
            // The default template is keyed by MarkerPointer, and OnApplyTemplate looks in it for
            // a Canvas named MarkerPointer.
            DefaultStyleKey = typeof(MarkerPointer);
        }
        #endregion Constructor

        #region Properties
        #region ScalePointer

        public PointerScale ScalePointer
        {
            get { return (PointerScale)GetValue(ScalePointerProperty); }
            set { SetValue(ScalePointerProperty, value); }
        }

        /// <summary>
        /// Defaults to None, in which case LinearMarkerPointer.Draw adds no scaling at all.
        /// </summary>
        public static readonly DependencyProperty ScalePointerProperty =
            DependencyProperty.Register(
                "ScalePointer", typeof(PointerScale), typeof(MarkerPointer), new PropertyMetadata
                (PointerScale.None, OnScalePointerChanged));

        static void OnScalePointerChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            MarkerPointer source = (MarkerPointer)o;
            source.OnScalePointerChanged((PointerScale)e.OldValue, (PointerScale)e.NewValue);
        }

        /// <summary>
        /// A change to any of these display properties leads to a full redraw.
        /// </summary>
        void OnScalePointerChanged(PointerScale oldValue, PointerScale newValue)
        {
            Draw();
        }
        #endregion
        #region IsReversed

        public bool IsReversed
        {
            get { return (bool)GetValue(IsReversedProperty); }
            set { SetValue(IsReversedProperty, value); }
        }

        /// <summary>
        /// When true, LinearMarkerPointer.Draw adds a half turn to the marker's rotation.
        /// </summary>
        public static readonly DependencyProperty IsReversedProperty =
            DependencyProperty.Register(
                "IsReversed", typeof(bool), typeof(MarkerPointer), new PropertyMetadata
                (false, OnIsReversedChanged));

        static void OnIsReversedChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            MarkerPointer source = (MarkerPointer)o;
            source.OnIsReversedChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        void OnIsReversedChanged(bool oldValue, bool newValue)
        {
            Draw();
        }
        #endregion
        #region Offset

        public double Offset
        {
            get { return (double)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }

        public static readonly DependencyProperty OffsetProperty =
            DependencyProperty.Register(
                "Offset", typeof(double), typeof(MarkerPointer), new PropertyMetadata
                (0.0, OnOffsetChanged));

        static void OnOffsetChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            MarkerPointer source = (MarkerPointer)o;
            source.OnOffsetChanged((double)e.OldValue, (double)e.NewValue);
        }

        void OnOffsetChanged(double oldValue, double newValue)
        {
            Draw();
        }
        #endregion
        #region OnTop

        public bool OnTop
        {
            get { return (bool)GetValue(OnTopProperty); }
            set { SetValue(OnTopProperty, value); }
        }

        public static readonly DependencyProperty OnTopProperty =
            DependencyProperty.Register(
                "OnTop", typeof(bool), typeof(MarkerPointer), new PropertyMetadata
                (true, OnOnTopChanged));

        static void OnOnTopChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            MarkerPointer source = (MarkerPointer)o;
            source.OnOnTopChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        void OnOnTopChanged(bool oldValue, bool newValue)
        {
            Draw();
        }
        #endregion
        #endregion Properties
        #region Methods
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The lookup is repeated on each template application, so the field refers to the
            // current template's part, or is null if that template has none.
            canvasPointer = this.GetTemplateChild("MarkerPointer") as Canvas;

            Draw();
        }

        #endregion Methods
    }

    public class LinearMarkerPointer : MarkerPointer
    {
        /// <summary>
        /// Kept apart from the base class's state and set only after base setup, so the Draw call
        /// made inside MarkerPointer.OnApplyTemplate returns early here.
        /// </summary>
        bool templateApplied;

        public LinearMarkerPointer()            
        {
            // Shares MarkerPointer's default style and template instead of having its own.
            DefaultStyleKey = typeof(MarkerPointer);
        }

        #region Methods

        #region Properties

        #region AbsoluteSize

        /// <summary>
        /// Target size of the marker when ScalePointer is Uniform or Height; Draw divides it by the
        /// template canvas size to get the scale factors.
        /// </summary>
        public Size AbsoluteSize
        {
            get { return (Size)GetValue(AbsoluteSizeProperty); }
            set { SetValue(AbsoluteSizeProperty, value); }
        }

        public static readonly DependencyProperty AbsoluteSizeProperty =
            DependencyProperty.Register(
                "AbsoluteSize", typeof(Size), typeof(LinearMarkerPointer), new PropertyMetadata(OnAbsoluteSizeChanged));

        /// <summary>
        /// Changing AbsoluteSize does not redraw by itself; the new size takes effect at the next
        /// Draw.
        /// </summary>
        static void OnAbsoluteSizeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            LinearMarkerPointer source = (LinearMarkerPointer)o;
        }
        #endregion
        #endregion

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            templateApplied = true;
            Draw();
        }

        internal override void Draw()
        {
            // Without a template the marker canvas is absent, and without a scale context there is
            // no scale to place against, so drawing is skipped.
            if (!templateApplied || ScaleContext == null)
                return;

            base.Draw();
            
            var ctx = ScaleContext;
            // The LinearScale maps the pointer's BoundedValue to a point, and the marker is
            // centred on that point below.
            Point point = (ctx.Scale as LinearScale).CalculatePoint(BoundedValue);
                
            double height = canvasPointer.Height;
            double width = canvasPointer.Width;

            double rotation = 0.0;
            // Angles add up; e.g. a reversed marker on a vertical gauge turns 180 + 90 = 270
            // degrees.
            if (IsReversed)
                rotation += 180.00;

            // Vertical gauges turn the marker a quarter turn about its centre, so its height runs
            // along the scale; both orientations centre width on X and height on Y.
            if ((ctx.Gauge as LinearGauge).Orientation == System.Windows.Controls.Orientation.Vertical)
            {
                rotation += 90.0;
                this.SetValue(Canvas.LeftProperty, point.X - width / 2.0);
                this.SetValue(Canvas.TopProperty, point.Y - height / 2.0);
            }
            else
            {
                this.SetValue(Canvas.LeftProperty, point.X - width / 2.0);
                this.SetValue(Canvas.TopProperty, point.Y - height / 2.0);
            }

            // Rebuilt on each draw and assigned at the end, replacing the previous transform, so a
            // setting turned off since the last draw leaves no trace.
            TransformGroup tg = new TransformGroup();

            // A rotation is added only for a non-zero angle. It turns about the centre of the
            // marker canvas, which is also the point placed on the scale, so turning does not move
            // the marker off its value.
            if (rotation != 0.0)
            {

                var rotationTransform = new RotateTransform()
                {
                    Angle = rotation,
                    CenterX = canvasPointer.Width / 2.0,
                    CenterY = canvasPointer.Height / 2.0
                };
                tg.Children.Add(rotationTransform);
            }            

            // Uniform stretches the marker to exactly AbsoluteSize with separate factors; e.g. a
            // 20 by 10 canvas and AbsoluteSize 40 by 30 give ScaleX 2 and ScaleY 3. The scale
            // follows the rotation in the group, so its factors act along page axes, and on a
            // quarter-turned marker ScaleX acts along the marker's own height.
            if (ScalePointer == PointerScale.Uniform)
            {
                    ScaleTransform st = new ScaleTransform();
                    st.CenterX = width /2.0;
                    st.CenterY = height / 2.0;
                    st.ScaleX = AbsoluteSize.Width / width;
                    st.ScaleY = AbsoluteSize.Height / height;
                    tg.Children.Add(st);
            }

            // Height scales both axes by one factor taken from the heights alone, keeping the
            // aspect ratio; e.g. height 10 and AbsoluteSize.Height 30 turn a 20 by 10 marker into
            // 60 by 30. Both cases test the same enum value, so at most one of them adds a
            // transform.
            if (ScalePointer == PointerScale.Height)
            {
                    ScaleTransform st = new ScaleTransform();
                    st.CenterX = width / 2.0;
                    st.CenterY = height / 2.0;
                    st.ScaleX = AbsoluteSize.Height / height;
                    st.ScaleY = AbsoluteSize.Height / height;
                    tg.Children.Add(st);
            }

            this.RenderTransform = tg;
        }
        #endregion
    }
}
