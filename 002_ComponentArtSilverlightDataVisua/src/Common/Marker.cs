/*
 * Marker is a content control that draws a shape from a DataTemplate whose root is a Canvas, and
 * scales that canvas to the control's current size. Templates come from an embedded XAML resource
 * dictionary, which GetResourceTemplates parses and the static predefinedTemplates field caches
 * for all markers. Changing Template, StrokeThickness, Fill, UseHotSpot or ScaleStrokeThickness
 * rebuilds the canvas through CreateVisual, which records the template's position and size and
 * then calls ComputeLayout. Each size change stores the new width and height and calls
 * UpdateVisual, which builds the canvas if none is present yet and otherwise only recomputes the
 * scale transform and InternalStrokeThickness. The template canvas gets the marker as its
 * DataContext, so bindings inside the template can read the marker's properties.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using System.Reflection;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Threading;
using ComponentArt.Silverlight.DataVisualization.Utils;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
    /// <summary>
    /// Represents a marker.
    /// </summary>
    [TypeConverter(typeof(MarkerTypeConverter))]
    public class Marker : ContentControl
    {
        /// <summary>
        /// Shared default brushes used as dependency property defaults; Color.FromArgb(128, 0, 0,
        /// 0) is black at about half opacity.
        /// </summary>
        private static Brush defaultStroke = new SolidColorBrush( Color.FromArgb( 128, 0, 0, 0 ) );
        private static Brush defaultFill = new SolidColorBrush( Colors.Red );
        private static Point defaultHotSpot = new Point( 0, 0 );
        /// <summary>
        /// Cache of the parsed template dictionary, shared by every marker; it is filled lazily by
        /// the parameterless constructor or by GetAvailableTemplates.
        /// </summary>
        internal static ResourceDictionary predefinedTemplates = null;

        /// <summary>
        /// Returns templates.
        /// </summary>
        public static ResourceDictionary GetResourceTemplates()
        {
            // Each call reads and parses the embedded XAML again, so callers cache the result in
            // predefinedTemplates. The result is null when the stream is null or the parsed root
            // is not a ResourceDictionary.
            ResourceDictionary dictionary = null;
            object lockObject = new object();
            lock ( lockObject )
            {
                // Load marker templates
                string fileName = "defaultmarkertemplates.xaml";
                Assembly a = typeof(Marker).Assembly;
                string[] resNames = a.GetManifestResourceNames();
                string templatesResourceName = null;
                // Resource names are lower-cased before the suffix test, so any namespace prefix
                // and any letter case on the embedded name are accepted; the first match wins.
                for ( int i = 0; i < resNames.Length; i++ )
                {
                    if ( resNames[i].ToLower().EndsWith( fileName ) )
                    {
                        templatesResourceName = resNames[i];
                        break;
                    }
                }
                // Having no matching resource is an error, reported with the short assembly name,
                // which is the part of FullName before the first comma.
                if ( templatesResourceName == null )
                    throw new Exception( "Assembly '" + a.FullName.Split(new char[]{','})[0] + "' doesn't have embeded resource '" + fileName + "'." );
                using ( Stream resourceStream = typeof( Marker ).Assembly.GetManifestResourceStream( templatesResourceName ) )
                {
                    if ( resourceStream != null )
                    {
                        StreamReader reader = new StreamReader( resourceStream );
                        string xamlFile = reader.ReadToEnd();
                        // The 'as' cast yields null rather than throwing when the XAML root is
                        // some other element.
                        dictionary = XamlReader.Load( xamlFile ) as ResourceDictionary;
                        reader.Close();
                        resourceStream.Close();
                    }
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Returns the names of the available templates.
        /// </summary>
        public static string[] GetAvailableTemplates()
        {
            // In design mode the dictionary is reloaded on every call instead of being taken from
            // the cache.
            if ( predefinedTemplates == null || DesignMode.Active )
                predefinedTemplates = GetResourceTemplates();
            // Names come out in the dictionary's key enumeration order, and the (string) cast
            // throws if any key is not a string.
            string[] resultNames = new string[predefinedTemplates.Count];
            
            System.Collections.IEnumerator keys = predefinedTemplates.Keys.GetEnumerator();
            int i = 0;
            while ( keys.MoveNext() )
            {
                resultNames[i++] = (string)keys.Current;
            }
            return resultNames;
        }

        /// <summary>
        /// Constructs a marker.
        /// </summary>
        public Marker()
        {
            // Outside design mode the first marker constructed loads the shared dictionary; in
            // design mode the constructor leaves the cache alone.
            if ( predefinedTemplates == null && !DesignMode.Active )
                predefinedTemplates = GetResourceTemplates();
            // Resizing drives layout: each SizeChanged stores the new size and rescales the
            // template canvas.
            SizeChanged += new SizeChangedEventHandler( Marker_SizeChanged );
            // Starts the value that templates may bind to at 1, matching the default
            // StrokeThickness, until ComputeLayout derives it from the scale.
            this.InternalStrokeThickness = 1;
        }

        /// <summary>
        /// Constructs a marker with one of the predefined templates.
        /// </summary>
        public Marker( string predefinedTemplateName ) : this()
        {
            // The converter turns the name into a DataTemplate, and setting Template runs
            // OnTemplateChanged, which builds the canvas. If the result is not a DataTemplate,
            // Template becomes null and no canvas is built.
            MarkerTemplateNameConverter converter = new MarkerTemplateNameConverter();
            this.Template = converter.ConvertFrom(predefinedTemplateName) as DataTemplate;
        }

        /// <summary>
        /// Constructs a copy of an existing marker.
        /// </summary>
        public Marker( Marker original )
        {
            // Copies the public settings one by one. Each assignment that changes a value with a
            // CreateVisual callback rebuilds the canvas. InternalStrokeThickness is not copied
            // because ComputeLayout derives it.
            this.Template = original.Template;
            this.Stroke = original.Stroke;
            this.StrokeThickness = original.StrokeThickness;
            this.Fill = original.Fill;
            this.ScaleStrokeThickness = original.ScaleStrokeThickness;
            this.UseHotSpot = original.UseHotSpot;
            // The handler is attached here as well because this constructor does not chain to the
            // parameterless one.
            SizeChanged += new SizeChangedEventHandler( Marker_SizeChanged );
        }

        private void Marker_SizeChanged( object sender, SizeChangedEventArgs e )
        {
            // ComputeLayout reads these fields; until the first SizeChanged both are 0, which
            // makes both scales 0.
            width = e.NewSize.Width;
            height = e.NewSize.Height;
            UpdateVisual();
        }

        /// <summary>
        /// The template canvas's original Canvas.Left and Canvas.Top (the hot spot), its Width and
        /// Height, the ratios from template size to marker size, and the marker's last reported
        /// size.
        /// </summary>
        private double xTemplate, yTemplate, wTemplate, hTemplate, scaleX, scaleY, width, height;
        private double HotSpotXOffset
        {
            get
            {
                // Where the template's origin lands after the hot-spot transform: xTemplate 5 and
                // scaleX 2 give -10.
                return -xTemplate * scaleX; 
            }
        }
        private double HotSpotYOffset
        {
            get
            {
                return -yTemplate * scaleY;
            }
        }

        /// <summary>
        /// The DataTemplate property.
        /// </summary>
        public static readonly DependencyProperty TemplateProperty = System.Windows.DependencyProperty.Register("Template", typeof(DataTemplate), typeof(Marker), new PropertyMetadata( new PropertyChangedCallback(OnTemplateChanged) ) );

        /// <summary>
        /// Specifies the template to fill marker with.
        /// </summary>
        [TypeConverter( typeof( MarkerTemplateNameConverter ) )]
        public DataTemplate Template
        {
            get { return (DataTemplate)GetValue(TemplateProperty); }
            set { SetValue(TemplateProperty, value); }
        }

        private static void OnTemplateChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
        {
            Marker marker = (Marker)o;
            // A new template needs a fresh canvas, not just new transforms.
            marker.CreateVisual();
        }

        /// <summary>
        /// The Stroke property.
        /// </summary>
        public static readonly DependencyProperty StrokeProperty = System.Windows.DependencyProperty.Register("Stroke", typeof(Brush), typeof(Marker), new PropertyMetadata( defaultStroke, new PropertyChangedCallback(OnStrokeChanged) ) );

        /// <summary>
        /// Specifies the brush used by the template to draw a stroke.
        /// </summary>
        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        private static void OnStrokeChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
        {
            Marker marker = (Marker)o;
        }

        /// <summary>
        /// The StrokeThickness property.
        /// </summary>
        public static readonly DependencyProperty StrokeThicknessProperty = System.Windows.DependencyProperty.Register("StrokeThickness", typeof(double), typeof(Marker), new PropertyMetadata( (double)1, new PropertyChangedCallback(OnStrokeThicknessChanged) ) );

        /// <summary>
        /// Gets or sets stroke thickness.
        /// </summary>
        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        private static void OnStrokeThicknessChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
        {
            Marker marker = (Marker)o;
            marker.CreateVisual();
        }

        /// <summary>
        /// The Fill property.
        /// </summary>
        public static readonly DependencyProperty FillProperty = System.Windows.DependencyProperty.Register("Fill", typeof(Brush), typeof(Marker), new PropertyMetadata( defaultFill, new PropertyChangedCallback(OnFillChanged) ) );

        /// <summary>
        /// Specifies the brush used by the template to draw a fill.
        /// </summary>
        public Brush Fill
        {
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        private static void OnFillChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
        {
            Marker marker = (Marker)o;
            marker.CreateVisual();
        }

        /// <summary>
        /// The UseHotSpot property.
        /// </summary>
        public static readonly DependencyProperty UseHotSpotProperty = System.Windows.DependencyProperty.Register("UseHotSpot", typeof(bool), typeof(Marker), new PropertyMetadata( new PropertyChangedCallback(OnUseHotSpotChanged) ) );

        /// <summary>
        /// Gets or sets a value indicating whether to use HotSpot or align center, left and top of template.
        /// </summary>
        public bool UseHotSpot
        {
            get { return (bool)GetValue(UseHotSpotProperty); }
            set { SetValue(UseHotSpotProperty, value); }
        }

        private static void OnUseHotSpotChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
        {
            Marker marker = (Marker)o;
            marker.CreateVisual();
        }

        /// <summary>
        /// The ScaleStrokeThickness property.
        /// </summary>
        public static readonly DependencyProperty ScaleStrokeThicknessProperty = System.Windows.DependencyProperty.Register("ScaleStrokeThickness", typeof(bool), typeof(Marker), new PropertyMetadata( new PropertyChangedCallback(OnScaleStrokeThicknessChanged) ) );

        /// <summary>
        /// Gets or sets a value indicating whether to scale the stroke thickness during scaling operations.
        /// </summary>
        public bool ScaleStrokeThickness
        {
            get { return (bool)GetValue(ScaleStrokeThicknessProperty); }
            set { SetValue(ScaleStrokeThicknessProperty, value); }
        }

        private static void OnScaleStrokeThicknessChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
        {
            Marker marker = (Marker)o;
            marker.CreateVisual();
        }

        /// <summary>
        /// The InternalStrokeThickness property.
        /// </summary>
        public static readonly DependencyProperty InternalStrokeThicknessProperty = System.Windows.DependencyProperty.Register("InternalStrokeThickness", typeof(double), typeof(Marker), new PropertyMetadata( new PropertyChangedCallback(OnInternalStrokeThicknessChanged) ) );

        /// <summary>
        /// Gets or sets the internal stroke thickness.
        /// </summary>
        public double InternalStrokeThickness
        {
            get { return (double)GetValue(InternalStrokeThicknessProperty); }
            set { SetValue(InternalStrokeThicknessProperty, value); }
        }

        private static void OnInternalStrokeThicknessChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
        {
            Marker marker = (Marker)o;
        }

        private Canvas MarkerCanvas
        {
            get
            {
                // Content holds the canvas set by CreateVisual. It is null before any template has
                // loaded, or when Content holds something other than a Canvas.
                return this.Content as Canvas;
            }
        }

        private void CreateVisual()
        {
            // If Template is null this empty canvas is simply dropped and the current Content
            // stays in place.
            Canvas canvasTemplate = new Canvas();

            DataTemplate template = this.Template;
            if ( template != null )
            {
                try
                {
                    // LoadContent creates a new element tree on each call. A root that is not a
                    // Canvas leaves the marker's content unchanged.
                    canvasTemplate = template.LoadContent() as Canvas;
                    if ( canvasTemplate != null )
                    {
                        canvasTemplate.DataContext = this;
                        canvasTemplate.HorizontalAlignment = HorizontalAlignment.Left;
                        canvasTemplate.VerticalAlignment = VerticalAlignment.Top;

                        // Canvas.Left and Canvas.Top are read before they are reset to 0. They
                        // give the hot spot in template coordinates, and Width and Height give the
                        // reference size that scaling divides by.
                        xTemplate = (double)canvasTemplate.GetValue( Canvas.LeftProperty );
                        yTemplate = (double)canvasTemplate.GetValue( Canvas.TopProperty );
                        wTemplate = canvasTemplate.Width;
                        hTemplate = canvasTemplate.Height;
                        canvasTemplate.SetValue( Canvas.LeftProperty, (double)0  );
                        canvasTemplate.SetValue( Canvas.TopProperty, (double)0 );
                        // ComputeLayout reaches the canvas through MarkerCanvas, so Content has to
                        // be set first.
                        this.Content = canvasTemplate;
                        
                        ComputeLayout();
                    }
                }
                catch ( Exception e )
                {
                    // Any failure while loading or measuring is rethrown with the original message
                    // and the template's ToString text appended.
                    throw new Exception( "Marker template cannot load content: " + e.Message + "\n" + template.ToString() );
                }
            }
        }

        private void ComputeLayout()
        {
            if ( MarkerCanvas != null )
            {
                // The axes scale independently, so the shape stretches to the marker's aspect
                // ratio: a 10x10 template in a 40x20 marker gives scaleX 4 and scaleY 2.
                scaleX = width / wTemplate;
                scaleY = height / hTemplate;

                double scale = Math.Max( scaleX, scaleY );
                // The transform scales outlines along with the shape, so unless ScaleStrokeThickness
                // is set this is divided by the larger scale to bring a template outline drawn with InternalStrokeThickness back
                // to about StrokeThickness. Example: template 10x10, marker 40x20, StrokeThickness
                // 2 gives scales 4 and 2, so 2 / 4 = 0.5. A zero size gives 0 instead of dividing
                // by zero.
                InternalStrokeThickness = ScaleStrokeThickness ? StrokeThickness : ( scale <= 0 ? 0 : StrokeThickness / scale );
                // The scale is centred on the hot spot so that point stays fixed, and the
                // translate then moves the hot spot to the marker's top-left. Example: with hot
                // spot (5,5) and scale 2, the point (0,0) scales to 5 + (0 - 5) * 2 = -5 and
                // translates to -10, matching HotSpotXOffset.
                if ( UseHotSpot )
                {
                    ScaleTransform st = new ScaleTransform();
                    st.CenterX = xTemplate;
                    st.CenterY = yTemplate;
                    st.ScaleX = scaleX;
                    st.ScaleY = scaleY;
                    TranslateTransform tt = new TranslateTransform();
                    tt.X = -xTemplate;
                    tt.Y = -yTemplate;
                    TransformGroup tg = new TransformGroup();
                    tg.Children.Add( st );
                    tg.Children.Add( tt );
                    MarkerCanvas.RenderTransform = tg;
                }
                else
                {
                    // Without a hot spot the scale is about the canvas origin, so the template's
                    // top-left corner stays at the marker's top-left.
                    ScaleTransform st = new ScaleTransform();
                    st.ScaleX = scaleX;
                    st.ScaleY = scaleY;
                    MarkerCanvas.RenderTransform = st;
                }
            }
        }

        private void UpdateVisual()
        {
            // Until a canvas exists, each resize attempts a full build. While Template is null or
            // does not produce a Canvas, later resizes keep trying.
            if ( MarkerCanvas == null )
            {
                CreateVisual();
                return;
            }
            // Once a canvas exists, a resize only replaces the transform and the derived stroke
            // thickness and does not reload the template.
            ComputeLayout();
        }
    }
}
