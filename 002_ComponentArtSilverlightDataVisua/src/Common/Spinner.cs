/*
 * A control that shows a rotating image while work runs and hides itself after Stop.
 * OnApplyTemplate supplies a default image, sets the storyboard's duration from
 * RotationLoopDuration and begins the rotation, paused if Pause or Stop came first. Start, Pause
 * and Stop drive that storyboard and the running flag. Stop also arms a DispatcherTimer that
 * collapses the control after CollapseDelay milliseconds, and a later Start cancels that pending
 * collapse.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
    public class Spinner : Control
    {
        public Spinner()
        {
            DefaultStyleKey = typeof(Spinner);
            // Delay in milliseconds before Stop collapses the control.
            CollapseDelay = 1;
        }

        private Storyboard _rotation;
        private Image _image;
        private DispatcherTimer _removeSpinner;
        /// <summary>
        /// Starts true, so a spinner spins as soon as its template is applied unless Pause or Stop
        /// was called earlier.
        /// </summary>
        private bool _running = true;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The packaged default image is used only when no Source was set.
            if (Source == null)
            {
                var converter = new ImageSourceConverter();
                Source = converter.ConvertFromString("pack://application:,,,/ComponentArt.Silverlight.DataVisualization.Common;component/Assets/images/spinner.png") as ImageSource;
            }

            _rotation = GetTemplateChild("Rotation") as Storyboard;
            if (_rotation != null)
            {
                if (_rotation.Children.Count > 0)
                {
                    _rotation.Children[0].Duration = new Duration(TimeSpan.FromMilliseconds(RotationLoopDuration));
                }
                // The template's storyboard names no target; it turns SpinnerImage, and Begin makes
                // the clock that Start, Pause and Stop drive.
                Storyboard.SetTarget(_rotation, GetTemplateChild("SpinnerImage"));
                _rotation.Begin();
                if (!_running)
                {
                    _rotation.Pause();
                }
            }

            _image = (Image)this.GetTemplateChild("SpinnerImage");
            _image.SizeChanged += new SizeChangedEventHandler(image_SizeChanged);
        }

        /// <summary>
        /// When the image is laid out larger than it asks for, negative margins of half the
        /// overflow on each side keep it centred. A 32-pixel image given 40 pixels gets a margin of
        /// -4 all round.
        /// </summary>
        private void image_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double dw = Math.Max(0d, e.NewSize.Width - _image.DesiredSize.Width);
            double dh = Math.Max(0d, e.NewSize.Height - _image.DesiredSize.Height);
            if (dw > 0 || dh > 0)
                _image.Margin = new Thickness(-1 * dw / 2, -1 * dh / 2, -1 * dw / 2, -1 * dh / 2);
        }

        public void Start()
        {
            if (_rotation != null)
            {
                // A storyboard halted by Stop must be begun again; one halted by Pause is resumed
                // from where it stopped.
                if (_rotation.GetCurrentState() == ClockState.Stopped)
                    _rotation.Begin();
                else
                    _rotation.Resume();
            }

            // Stops any collapse that an earlier Stop left pending, so a restarted spinner stays
            // visible.
            if (_removeSpinner != null)
            {
                _removeSpinner.Stop();
            }

            // Before the template is applied, Start only sets the flag and visibility, and
            // OnApplyTemplate begins the rotation later.
            Visibility = Visibility.Visible;
            _running = true;
        }

        public void Pause()
        {
            if (_rotation != null)
            {
                _rotation.Pause();
            }

            _running = false;
        }

        public void Stop()
        {
            if (_rotation != null)
            {
                _rotation.Stop();
            }

            // The timer is created once and reused; each Stop restarts its countdown.
            if (_removeSpinner == null)
            {
                _removeSpinner = new DispatcherTimer();
                _removeSpinner.Tick += new EventHandler(_removeSpinner_Tick);
            }
            _removeSpinner.Interval = TimeSpan.FromMilliseconds(CollapseDelay);
            _removeSpinner.Start();

            _running = false;
        }

        private int CollapseDelay
        {
            get;
            set;
        }

        /// <summary>
        /// Collapses the control once and stops the timer, so it does not fire again.
        /// </summary>
        void _removeSpinner_Tick(object sender, EventArgs e)
        {
            Visibility = Visibility.Collapsed;
            _removeSpinner.Stop();
        }

        public bool IsRunning
        {
            get { return _running; }
        }

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// No default value, which leaves Source null until set and lets OnApplyTemplate supply the
        /// packaged image.
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(ImageSource), typeof(Spinner), null);

        public int RotationLoopDuration
        {
            get { return (int)GetValue(RotationLoopDurationProperty); }
            set { SetValue(RotationLoopDurationProperty, value); }
        }

        /// <summary>
        /// Time in milliseconds for one loop of the rotation, 600 by default.
        /// </summary>
        public static readonly DependencyProperty RotationLoopDurationProperty = DependencyProperty.Register(
            "RotationLoopDuration", typeof(int), typeof(Spinner), new PropertyMetadata(600, OnRotationLoopDurationPropertyChanged));

        private static void OnRotationLoopDurationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Spinner s = d as Spinner;
            if (s != null)
            {
                s.OnRotationLoopDurationChanged();
            }
        }

        private void OnRotationLoopDurationChanged()
        {
            // Changes after the template is applied reach the storyboard only when it has exactly
            // one child.
            if (_rotation != null && _rotation.Children.Count == 1)
            {
                _rotation.Children[0].Duration = new Duration(TimeSpan.FromMilliseconds(RotationLoopDuration));
            }
        }
    }
}
