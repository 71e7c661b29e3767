
namespace ComponentArt.Silverlight.DataVisualization.Charting 
{
  using System;
  using System.Windows;
  using System.Windows.Controls;
  using System.Collections.ObjectModel;
  using System.Windows.Media;

  [System.Windows.Markup.ContentProperty("Coordinates")]
#if !TRIAL
  /// <exclude/>
#endif
  public class AxisLabels : AxisChartAreaMember
  {
    public static readonly DependencyProperty CoordinatesProperty = DependencyProperty.Register("Coordinates", typeof(Coordinates), typeof(AxisLabels), new PropertyMetadata(new PropertyChangedCallback(OnCoordinatesChanged)));
    public static readonly DependencyProperty TemplateProperty = DependencyProperty.Register("Template", typeof(DataTemplate), typeof(AxisLabels), new PropertyMetadata(new PropertyChangedCallback(OnTemplateChanged)));
    public static readonly DependencyProperty PopupProperty = DependencyProperty.Register("Popup", typeof(XRangePopup), typeof(AxisLabels), new PropertyMetadata(new PropertyChangedCallback(OnPopupChanged)));

    private Grid localGrid;
    private Canvas localCanvas;

    public AxisLabels()
      : base()
    {
      this.localGrid = new System.Windows.Controls.Grid();
      this.localCanvas = new Canvas();
    }

    public Coordinates Coordinates
    {
      get { return (Coordinates)GetValue(CoordinatesProperty); }
      set { SetValue(CoordinatesProperty, value); }
    }

    private static void OnCoordinatesChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      AxisLabels t = (AxisLabels)o;
      t.BuildVisual();
    }

    public DataTemplate Template
    {
      get { return (DataTemplate)GetValue(TemplateProperty); }
      set { SetValue(TemplateProperty, value); }
    }

    private static void OnTemplateChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      AxisLabels t = (AxisLabels)o;
      t.BuildVisual();
    }

    public XRangePopup Popup
    {
      get { return (XRangePopup)GetValue(PopupProperty); }
      set { SetValue(PopupProperty, value); }
    }

    private static void OnPopupChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      AxisLabels t = (AxisLabels)o;
    }

    public override void CreateVisual(object context)
    {
      this.AxisStackPanel = context as CoordinateAxisStackPanel;

      if (this.Popup != null)
        this.Popup.Initialize(this);

      if (this.AxisStackPanel != null)
      {
        this.Visual.Children.Clear();
        if (this.localGrid.Parent == null)
          this.Visual.Children.Add(this.localGrid);
        if (this.localCanvas.Parent == null)
          this.Visual.Children.Add(this.localCanvas);
        this.BuildVisual();
      }
    }

    internal override void BuildVisual()
    {
      if (this.AxisStackPanel == null)
        return;
      if (this.Coordinates != null)
      {
        if (String.IsNullOrEmpty(this.AxisId))
          this.AxisId = this.AxisStackPanel.DefaultAxis.Id;
        this.localCanvas.Children.Clear();
        BuildVisualFromCoordinates(this.Coordinates);

        if (this.Axis.ActualAnnotation == null)
        {
          this.Axis.ActualAnnotation = new AxisAnnotation(this.Axis);
          this.Axis.ActualAnnotation.LabelCoordinates = this.Coordinates;
          this.Axis.ActualAnnotation.Levels.Add(new AxisAnnotationLevel());
        }
      }
    }

    internal AxisLabelContext GetContext(object xCoordinate)
    {
      DataDimension dimension = this.AxisMapping.Dimension;
      this.Coordinates.Axis = this.Axis;
      Collection<Coordinate> coordinateValues = this.Coordinates.GetCoordinateValues();
      double x = AxisMapping.Data2Logical(xCoordinate); 

      for (int k = (coordinateValues.Count - 1); k >= 0; k--)
      {
        if (AxisMapping.Data2Logical(coordinateValues[k].Value) <= x)
        {
          object _from = coordinateValues[k].Value;
          object _to;
          double _fromLogical = AxisMapping.Data2Logical(this.AxisMapping.ActualMinValue, 0);
          double _actualFrom = Math.Max(_fromLogical, coordinateValues[k].LogicalMinValue);
          if (coordinateValues.Count == 1)
            _actualFrom = _fromLogical;
          double _toLogical;
          if (k < (coordinateValues.Count - 1))
          {
            _to = coordinateValues[k + 1].Value;
            _toLogical = coordinateValues[k + 1].LogicalMinValue;
            if (_to is DateTime)
              _to = ((DateTime)_to).AddTicks(-1);
          }
          else
          {
            _to = AxisMapping.ActualMaxValue;
            _toLogical = AxisMapping.Data2Logical(_to, 1);
          }
          if (coordinateValues.Count == 1)
            _toLogical = AxisMapping.Data2Logical(AxisMapping.ActualMaxValue, 1);

          if (_actualFrom < _toLogical)
          {
            Coordinate x1 = new Coordinate(_from, dimension, coordinateValues[0].FormattingString);
            x1.Level = coordinateValues[0].Level;
            Coordinate x2 = new Coordinate(_to, dimension, coordinateValues[0].FormattingString);
            x2.Level = coordinateValues[0].Level;

            return new AxisLabelContext()
            {
              RangeStart = _from,
              RangeEnd = _to,
              FormattedStartValue = x1.Text,
              FormattedEndValue = x2.Text,
              Series = this.Axis.Chart.RootSeries,
              Index = this.Axis.Chart.RootSeries.IndexOfXCoordinate(_from),
              LastIndex = this.Axis.Chart.RootSeries.IndexOfXCoordinate(_to)
            };
          }
        }
      }

      return null;
    }

    private void BuildVisualFromCoordinates(Coordinates coordinates, bool breakIfOverlapping)
    {
      double maxWidth = 0;
      double maxHeight = 0;

      this.localCanvas.Children.Clear();
      DataDimension dimension = this.AxisMapping.Dimension;
      coordinates.Axis = this.Axis;
      Collection<Coordinate> coordinateValues = coordinates.GetCoordinateValues();
      for (int k = 0; k < coordinateValues.Count; k++)
      {
        object _from = coordinateValues[k].Value;
        object _to;
        double _fromLogical = AxisMapping.Data2Logical(this.AxisMapping.ActualMinValue, 0);
        double _actualFrom = Math.Max(_fromLogical, coordinateValues[k].LogicalMinValue);
        if (coordinateValues.Count == 1)
          _actualFrom = _fromLogical;
        double _toLogical;
        if (k < (coordinateValues.Count - 1))
        {
          _to = coordinateValues[k + 1].Value;
          _toLogical = coordinateValues[k + 1].LogicalMinValue;
        }
        else
        {
          _to = AxisMapping.ActualMaxValue;
          _toLogical = AxisMapping.Data2Logical(_to, 1);
        }
        if (coordinateValues.Count == 1)
          _toLogical = AxisMapping.Data2Logical(AxisMapping.ActualMaxValue, 1);

        if (_actualFrom < _toLogical)
        {
          Grid g = new Grid();
          FrameworkElement fe = this.Template.LoadContent() as FrameworkElement;
          Coordinate _x1 = new Coordinate(_from, dimension, coordinateValues[0].FormattingString);
          _x1.Level = coordinateValues[0].Level;
          Coordinate _x2 = new Coordinate(_to, dimension, coordinateValues[0].FormattingString);
          _x2.Level = coordinateValues[0].Level;
          fe.DataContext = new AxisLabelContext()
          {
            RangeStart = _from,
            RangeEnd = _to,
            FormattedStartValue = _x1.Text,
            FormattedEndValue = _x2.Text,
            Series = this.Axis.Chart.RootSeries,
            Index = this.Axis.Chart.RootSeries.IndexOfXCoordinate(_from),
            LastIndex = this.Axis.Chart.RootSeries.IndexOfXCoordinate(_to)
          };
          g.Children.Add(fe);
          this.localCanvas.Children.Add(g);
          fe.Measure(new Size(1000, 1000));
          Size s = fe.DesiredSize;

          double _from1 = Math.Round(AxisMapping.Logical2Device(_actualFrom));
          double _to1 = Math.Round(AxisMapping.Logical2Device(_toLogical));
          if (_from1 > _to1)
          {
            double tmp = _from1;
            _from1 = _to1;
            _to1 = tmp;
          }

          if (this.AxisMapping.IsHorizontal)
          {
            g.Height = Math.Round(s.Height);
            g.Width = (_to1 - _from1);
            g.SetValue(Canvas.LeftProperty, _from1);
            maxWidth = Math.Max(maxWidth, _to1);
            maxHeight = Math.Max(maxHeight, s.Height);
          }
          else
          {
            g.Width = Math.Round(s.Width);
            g.Height = (_to1 - _from1);
            g.SetValue(Canvas.TopProperty, _from1);
            maxWidth = Math.Max(maxWidth, s.Width);
            maxHeight = Math.Max(maxHeight, _to1);
          }
        }
      }

      foreach (UIElement e in this.localCanvas.Children)
      {
        Grid g = e as Grid;
        if (g != null)
        {
          if (this.AxisMapping.IsHorizontal)
            g.Height = maxHeight;
          else
            g.Width = maxWidth;
        }
      }

      this.localCanvas.Width = maxWidth;
      this.localCanvas.Height = maxHeight;
    }

    private void BuildVisualFromCoordinates(Coordinates coordinates)
    {
      BuildVisualFromCoordinates(coordinates, false);
    }
  }
}
