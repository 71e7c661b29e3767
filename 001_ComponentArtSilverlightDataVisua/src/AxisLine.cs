
namespace ComponentArt.Silverlight.DataVisualization.Charting 
{
  using System;
  using System.Collections.ObjectModel;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Shapes;
  using System.Windows.Media;

#if !TRIAL
  /// <exclude/>
#endif
  public class AxisLine : AxisChartAreaMember
  {
    public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register("Stroke", typeof(Brush), typeof(AxisLine), new PropertyMetadata(new PropertyChangedCallback(OnStrokeChanged)));
    public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness", typeof(double), typeof(AxisLine), new PropertyMetadata((object)1.0, new PropertyChangedCallback(OnStrokeThicknessChanged)));
    public static readonly DependencyProperty CoordinatesProperty = DependencyProperty.Register("Coordinates", typeof(Coordinates), typeof(AxisLine), new PropertyMetadata(new PropertyChangedCallback(OnCoordinatesChanged)));
    public static readonly DependencyProperty DepthProperty = DependencyProperty.Register("Depth", typeof(double), typeof(AxisLine), new PropertyMetadata((object)5.0, new PropertyChangedCallback(OnDepthChanged)));
    
    public static readonly DependencyProperty MarginProperty = DependencyProperty.Register("Margin", typeof(Thickness), typeof(AxisLine), new PropertyMetadata(new Thickness(3), new PropertyChangedCallback(OnMarginChanged)));

    private Canvas Canvas
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the stroke of the axis line.
    /// </summary>
    public Brush Stroke
    {
      get { return (Brush)GetValue(StrokeProperty); }
      set { SetValue(StrokeProperty, value); }
    }

    private static void OnStrokeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      AxisLine c = (AxisLine)o;
      c.BuildVisual();
    }

    /// <summary>
    /// Gets or sets the StrokeThickness of the axis line.
    /// </summary>
    public double StrokeThickness
    {
      get { return (double)GetValue(StrokeThicknessProperty); }
      set { SetValue(StrokeThicknessProperty, value); }
    }

    private static void OnStrokeThicknessChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      AxisLine c = (AxisLine)o;
      c.BuildVisual();
    }

    public Coordinates Coordinates
    {
      get { return (Coordinates)GetValue(CoordinatesProperty); }
      set { SetValue(CoordinatesProperty, value); }
    }

    private static void OnCoordinatesChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      AxisLine c = (AxisLine)o;
      c.BuildVisual();
    }

    public double Depth
    {
      get { return (double)GetValue(DepthProperty); }
      set { SetValue(DepthProperty, value); }
    }

    private static void OnDepthChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      AxisLine c = (AxisLine)o;
      c.BuildVisual();
    }

    public Thickness Margin
    {
      get { return (Thickness)GetValue(MarginProperty); }
      set
      {
        SetValue(MarginProperty, value);
      }
    }

    private static void OnMarginChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      AxisLine c = (AxisLine)o;
      c.BuildVisual();
    }

    public override void CreateVisual(object context)
    {
      this.AxisStackPanel = context as CoordinateAxisStackPanel;
      this.Canvas = new Canvas();
      this.Canvas.UseLayoutRounding = true;
      this.Visual.Children.Add(this.Canvas);
      this.BuildVisual();
    }

    internal override void BuildVisual()
    {
      if (this.Canvas == null)
        return;

      this.Canvas.Children.Clear();
      if (this.AxisStackPanel.Orientation == Orientation.Vertical)
        this.Canvas.Margin = new Thickness(this.Margin.Left, 0, this.Margin.Right, 0);
      else
        this.Canvas.Margin = new Thickness(0, this.Margin.Top, 0, this.Margin.Bottom);

      Brush stroke = this.ActualStroke;
      Point from = GetDevicePoint(this.AxisMapping.ActualLogicalMaxValue, this.ActualDepth);
      Point to = GetDevicePoint(this.AxisMapping.ActualLogicalMinValue, 0);
      Point to0 = GetDevicePoint(this.AxisMapping.ActualLogicalMaxValue, 0);
      Line start = new Line() { X1 = to.X, Y1 = to.Y, X2 = to0.X, Y2 = to0.Y, Stroke = stroke, StrokeThickness = this.ActualStrokeThickness };
      this.Canvas.Width = Math.Abs(from.X - to.X);
      this.Canvas.Height = Math.Abs(from.Y - to.Y);
      start.UseLayoutRounding = true;
      this.Canvas.Children.Add(start);

      Coordinates coordinates = this.ActualCoordinates;

      if (coordinates != null)
      {
        Collection<Coordinate> coordinateValues = coordinates.GetCoordinateValues();
        foreach (Coordinate c in coordinateValues)
        {
          double xToDraw = this.AxisMapping.Data2Logical(c.Value);
          if (this.AxisMapping.ActualLogicalMinValue <= xToDraw && xToDraw <= this.AxisMapping.ActualLogicalMaxValue)
          {
            Point f = GetDevicePoint(xToDraw, 0);
            Point t = GetDevicePoint(xToDraw, this.ActualDepth);
            Line line = new Line() { X1 = f.X, Y1 = f.Y, X2 = t.X, Y2 = t.Y, Stroke = stroke, StrokeThickness = this.ActualStrokeThickness };
            line.UseLayoutRounding = true;
            this.Canvas.Children.Add(line);
          }
        }
      }
    }

    private Point GetDevicePoint(double logicalCoordinate, double pxlOffset)
    {
      double _v = this.AxisMapping.Logical2Device(logicalCoordinate);
      pxlOffset = Math.Floor(pxlOffset) + 0.5;
      _v = Math.Floor(_v) + 0.5;

      switch (this.AxisStackPanel.Position)
      {
        case AxisPosition.Left:
          return new Point(pxlOffset, _v);
        case AxisPosition.Right:
          return new Point(this.ActualDepth - pxlOffset, _v);
        case AxisPosition.Top:
          return new Point(_v, pxlOffset);
        case AxisPosition.Bottom:
          return new Point(_v, this.ActualDepth - pxlOffset);
      }

      return new Point();
    }

    private Brush ActualStroke
    {
      get
      {
        if (Utils.IsSet(AxisLine.StrokeProperty, this))
          return this.Stroke;
        else
          return this.AxisStackPanel.Chart.ChartPalette.CoordinatePlaneFrameBrush;
      }
    }

    private double ActualStrokeThickness
    {
      get
      {
        return this.StrokeThickness;
      }
    }

    private Coordinates ActualCoordinates
    {
      get
      {
        if (this.Coordinates != null)
          return this.Coordinates;

        if (!String.IsNullOrEmpty(this.AxisId))
        {
          Axis a = (this.AxisStackPanel.Chart as XYChart).Axes[this.AxisId];
          if (a != null)
          {
            foreach (UIElement e in this.AxisStackPanel.Children)
            {
              AxisCoordinates ac = e as AxisCoordinates;
              if (ac != null && ac.Axis == a)
                return ac.Coordinates;
            }
            return a.DefaultAxisLabelCoordinates();
          }
        }
        return this.AxisStackPanel.DefaultAxis.DefaultAxisLabelCoordinates();
      }
    }

    private double ActualDepth
    {
      get
      {
        return this.Depth;
      }
    }
  }
}
