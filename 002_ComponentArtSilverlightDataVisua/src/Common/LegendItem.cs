/*
 * Models one legend entry as a control whose dependency properties (symbol color, fill style,
 * marker, marker fill and bound data) are read by internal methods that build its visuals.
 * GetItemSymbolVisual returns a bordered swatch whose background follows the fill type, with an
 * optional centered copy of the marker on a canvas inside it. GetItemDescriptionVisual returns the
 * label, either from a supplied data template or from the data's text. The property-changed
 * callbacks only cast the sender, so nothing is rebuilt when a property changes; callers must
 * request the visuals again to see new values.
 */
using System;
using Microsoft.Windows;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.ComponentModel;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
    public class LegendItem : System.Windows.Controls.Control
    {
                public LegendItem()
        {
        }


        /// <summary>
        /// The converter lets markup give the marker as a string, which is turned into a Marker by
        /// name.
        /// </summary>
        [TypeConverter(typeof(LegendItemMarkerConverter))]
        public Marker Marker
        {
            get { return (Marker)GetValue(MarkerProperty); }
            set { SetValue(MarkerProperty, value); }
        }
        public static readonly DependencyProperty MarkerProperty =
            DependencyProperty.Register(
            "Marker",
            typeof(Marker),
            typeof(LegendItem),
            new PropertyMetadata(OnMarkerChanged));

        private static void OnMarkerChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            LegendItem item = (LegendItem)o;
        }
        public System.Windows.Media.Color ItemSymbolColor
        {
            get { return (System.Windows.Media.Color)GetValue(ItemSymbolColorProperty); }
            set { SetValue(ItemSymbolColorProperty, value); }
        }
        /// <summary>
        /// Defaults to transparent, so an item with no color set draws an invisible swatch and,
        /// through ActualItemMarkerFill, can fall back to a transparent marker fill.
        /// </summary>
        public static readonly DependencyProperty ItemSymbolColorProperty =
            DependencyProperty.Register(
            "ItemSymbolColor",
            typeof(System.Windows.Media.Color),
            typeof(LegendItem),
            new PropertyMetadata(Colors.Transparent, OnItemSymbolColorChanged));

        private static void OnItemSymbolColorChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            LegendItem item = (LegendItem)o;
        }
        public LegendItemFillType ItemSymbolFillType
        {
            get { return (LegendItemFillType)GetValue(ItemSymbolFillTypeProperty); }
            set { SetValue(ItemSymbolFillTypeProperty, value); }
        }
        public static readonly DependencyProperty ItemSymbolFillTypeProperty =
            DependencyProperty.Register(
            "ItemSymbolFillType",
            typeof(LegendItemFillType),
            typeof(LegendItem),
            new PropertyMetadata(OnItemSymbolFillTypeChanged));

        private static void OnItemSymbolFillTypeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            LegendItem item = (LegendItem)o;
        }

        /// <summary>
        /// Registered under the name "Data" although its field is ItemContextProperty; bindings and
        /// styles must use "Data".
        /// </summary>
        public object Data
        {
            get { return GetValue(ItemContextProperty); }
            set { SetValue(ItemContextProperty, value); }
        }
        public static readonly DependencyProperty ItemContextProperty =
            DependencyProperty.Register(
            "Data",
            typeof(System.Object),
            typeof(LegendItem),
            new PropertyMetadata(OnDataChanged));

        private static void OnDataChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            LegendItem item = (LegendItem)o;
        }
        public System.Windows.Media.Color ItemMarkerFill
        {
            get { return (System.Windows.Media.Color)GetValue(ItemMarkerColorProperty); }
            set { SetValue(ItemMarkerColorProperty, value); }
        }
        public static readonly DependencyProperty ItemMarkerColorProperty =
            DependencyProperty.Register(
            "ItemMarkerFill",
            typeof(System.Windows.Media.Color),
            typeof(LegendItem),
            new PropertyMetadata(OnItemMarkerColorChanged));

        private static void OnItemMarkerColorChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            LegendItem item = (LegendItem)o;
        }

        public object InternalTag { get; set; }

        /// <summary>
        /// The border is sized to symbolSize, and any marker is sized to markerSize and centered
        /// inside it. The returned element is new on every call, so it can be placed in a fresh
        /// visual tree each time.
        /// </summary>
        internal FrameworkElement GetItemSymbolVisual(Size symbolSize, Size markerSize,
            Brush borderBrush, Thickness borderThickness, CornerRadius cornerRadius)
        {

            Border result = new Border();
            result.BorderBrush = borderBrush;
            result.BorderThickness = borderThickness;
            result.CornerRadius = cornerRadius;

            result.Width = symbolSize.Width;
            result.Height = symbolSize.Height;

            Canvas markerCanvas = new Canvas();

            // Fill types other than the three handled here leave the border background unset, so
            // only the border and marker show.
            switch (this.ItemSymbolFillType)
            {
                case LegendItemFillType.Full:
                    result.Background = new SolidColorBrush(this.ItemSymbolColor);
                    break;
                // At a 90-degree angle the gradient runs top to bottom. The duplicated 0.5 offset
                // gives a hard edge: the top half is transparent and the bottom half is solid
                // ItemSymbolColor.
                case LegendItemFillType.Half:
                    GradientStopCollection halfFillStops = new GradientStopCollection()
                    {
                        new GradientStop(){ Color=Colors.Transparent, Offset=0.0 },
                        new GradientStop(){ Color=Colors.Transparent, Offset=0.5 },
                        new GradientStop(){ Color=this.ItemSymbolColor, Offset=0.5 },
                        new GradientStop(){ Color=this.ItemSymbolColor, Offset=1.0 },
                    };
                    LinearGradientBrush halGradientFill = new LinearGradientBrush(halfFillStops, 90.0);
                    result.Background = halGradientFill;
                    break;
                case LegendItemFillType.CenterLine:
                    // The filled band covers this fraction of the height, centered: with 0.25 the
                    // stops fall at (1-0.25)*0.5 = 0.375 and (1+0.25)*0.5 = 0.625, so only the
                    // middle quarter is colored.
                    double lineFillWidth = 0.25;
                    GradientStopCollection lineFillStops = new GradientStopCollection()
                    {
                        new GradientStop(){ Color=Colors.Transparent, Offset=0.0 },
                        new GradientStop(){ Color=Colors.Transparent, Offset=(1.0- lineFillWidth) * 0.5 },
                        new GradientStop(){ Color=this.ItemSymbolColor, Offset=(1.0- lineFillWidth) * 0.5 },
                        new GradientStop(){ Color=this.ItemSymbolColor, Offset=(1.0+ lineFillWidth) * 0.5 },
                        new GradientStop(){ Color=Colors.Transparent, Offset=(1.0+ lineFillWidth) * 0.5 },
                        new GradientStop(){ Color=Colors.Transparent, Offset=1.0 },
                    };
                    LinearGradientBrush lineGradientFill = new LinearGradientBrush(lineFillStops, 90.0);
                    result.Background = lineGradientFill;
                    break;
            }

            if (this.Marker != null)
            {
                // A fresh Marker is built rather than adding this.Marker itself. Only template,
                // fill, stroke and stroke thickness are copied over.
                Marker symbolMarker =
                    new Marker()
                    {
                        Template = this.Marker.Template,
                        Fill = this.Marker.Fill,
                        Stroke = this.Marker.Stroke,
                        StrokeThickness = this.Marker.StrokeThickness,
                    };

                // Overrides the copied fill with the resolved fill; see ActualItemMarkerFill for
                // the order of precedence.
                symbolMarker.Fill = ActualItemMarkerFill;
                symbolMarker.UseHotSpot = false;

                symbolMarker.Width = markerSize.Width;
                symbolMarker.Height = markerSize.Height;
                // The canvas sits inside the border, so the border thickness is subtracted to
                // center the marker within the outer symbol size. Example: symbol height 12,
                // marker height 8 and top border 1 give (12-8)*0.5-1 = 1.
                symbolMarker.SetValue(Canvas.TopProperty, (symbolSize.Height - markerSize.Height) * 0.5 - borderThickness.Top);
                symbolMarker.SetValue(Canvas.LeftProperty, (symbolSize.Width - markerSize.Width) * 0.5 - borderThickness.Left);

                markerCanvas.Children.Add(symbolMarker);
            }

            result.Child = markerCanvas;

            return result;
        }

        /// <summary>
        /// Resolves the marker brush in this order: a locally set ItemMarkerFill as a solid brush,
        /// then a Fill set locally on Marker, then ItemSymbolColor. It dereferences Marker, so it
        /// is only read after the null check in GetItemSymbolVisual.
        /// </summary>
        private Brush ActualItemMarkerFill
        {
            get
            {
                if (ReadLocalValue(ItemMarkerColorProperty) != DependencyProperty.UnsetValue)
                {
                    return new SolidColorBrush(this.ItemMarkerFill);
                }
                else if (Marker.ReadLocalValue(Marker.FillProperty) != DependencyProperty.UnsetValue)
                {
                    return Marker.Fill;
                }
                else return new SolidColorBrush(this.ItemSymbolColor);
            }
        }

        /// <summary>
        /// A template wins over plain text and receives Data as its DataContext even when Data is
        /// null. Without a template, a null Data yields null, so callers must handle a missing
        /// description.
        /// </summary>
        internal FrameworkElement GetItemDescriptionVisual(DataTemplate dataTemplate)
        {
            if (dataTemplate != null)
            {
                FrameworkElement templateResult = dataTemplate.LoadContent() as FrameworkElement;
                templateResult.DataContext = this.Data;
                return templateResult;
            }
            if (this.Data != null)
            {
                return new TextBlock()
                {
                    Text = this.Data.ToString(),
                    Padding = new Thickness(5, 1, 5, 1),
                    VerticalAlignment = VerticalAlignment.Center,
                };
            }
            return null;
        }
    }
}
