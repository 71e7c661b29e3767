using System.Windows;
using System.Windows.Controls;
using ComponentArt.Silverlight.DataVisualization.Utils;
using System.ComponentModel;
using ComponentArt.Silverlight.DataVisualization.Common;
using System;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Represents a member of the main chart area of the chart.
    /// </summary>
    public abstract class MainChartAreaMember : ChartAreaMember, INotifyPropertyChanged
    {
        protected IMainChartAreaMemberContext context;

        /// <summary>
        ///  Identifies the YAxisId dependency property.
        /// </summary>
        public static readonly DependencyProperty YAxisIdProperty =
            DependencyProperty.Register(
                "YAxisId",
                typeof(string),
                typeof(MainChartAreaMember),
                new PropertyMetadata("YAxis", OnYAxisIdChanged));
        
          /// <summary>
          /// Defaults to "YAxis". The change callback is empty, so a new id takes effect only when
          /// PrepareYAxis runs again.
          /// </summary>
          public string YAxisId
          {
          	get { return (string)GetValue(YAxisIdProperty); }
          	set { SetValue(YAxisIdProperty, value); }
          }
        
        private static void OnYAxisIdChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)        
        {
        }

        /// <summary>
        /// Initializes a new instance of the MainChartAreaMember class.
        /// </summary>
        protected MainChartAreaMember()
        {
        }

        // recreate the visual representation of the group
        internal override void BuildVisual()
        {
        }

        /// <summary>
        /// The setter raises PropertyChanged even when the same context is assigned again.
        /// </summary>
        public virtual IMainChartAreaMemberContext Context
        {
            get
            {
                return context;
            }
            set
            {
                context = value;
                RaisePropertyChangedEvent("Context");
            }
        }

        /// <summary>
        /// Gets the <see cref="ChartCoordinatesMapping"/> that the DataView uses to
        /// connect the x/y-values to coordinates on a canvas.
        /// </summary>
        public ChartCoordinatesMapping CoordinatesMapping
        {
            // null when no context is set.
            get
            {
                if (Context != null)
                {
                    return Context.CoordinatesMapping;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Raises the MouseEnter event of DataView.Visuals.
        /// </summary>
        /// <param name="position">The position.</param>
        public virtual void OnMouseEnter(Point position)
        {
        }

        /// <summary>
        /// Raises the MouseLeave event of DataView.Visuals.
        /// </summary>
        /// <param name="position">The position.</param>
        public virtual void OnMouseLeave(Point position)
        {
        }

        /// <summary>
        /// Raises the MouseMove event of DataView.Visuals.
        /// </summary>
        /// <param name="position">The position.</param>
        public virtual void OnMouseMove(Point position)
        {
        }

        /// <summary>
        /// Raises the MouseLeftButtonDown event of DataView.Visuals.
        /// </summary>
        /// <param name="position">The position.</param>
        public virtual void OnMouseLeftButtonDown(Point position)
        {
        }

        /// <summary>
        /// Raises the MouseLeftButtonUp event of DataView.Visuals.
        /// </summary>
        /// <param name="position">The position.</param>
        public virtual void OnMouseLeftButtonUp(Point position)
        {
        }

        /// <summary>
        /// Raises the MouseRightButtonDown event of DataView.Visuals.
        /// </summary>
        /// <param name="position">The position.</param>
        public virtual void OnMouseRightButtonDown(Point position)
        {
        }

        /// <summary>
        /// Raises the MouseRightButtonUp event of DataView.Visuals.
        /// </summary>
        /// <param name="position">The position.</param>
        public virtual void OnMouseRightButtonUp(Point position)
        {
        }
        
        /// <summary>
        /// Both axis getters need a Context.
        /// </summary>
        internal Axis XAxis
        {
          	get { return Context.Chart.XAxis; }
        }

        internal Axis YAxis
        {
            get { return Context.GetAxis(YAxisId); }
        }

        /// <summary>
        /// The context must be set first, because PrepareYAxis reads the axis and the coordinates
        /// mapping from it.
        /// </summary>
        public override void CreateVisual(object context)
        {
            Context = context as IMainChartAreaMemberContext;
            this.PrepareYAxis();
            BuildVisual();
        }

        protected bool CanBuildVisual
        {
            get
            {
                // Building also needs the chart's measuring grid.
                return Context != null && Chart != null && Chart.MeasuringGrid != null;
            }
        }
        
        /// <summary>
        /// Points the context's y mapping at the mapping of the axis named by YAxisId, so y-values
        /// go through that axis. A missing axis is reported through Utils.ExceptionHandler.
        /// </summary>
        protected void PrepareYAxis()
        {
            Axis yAxis = this.YAxis;
            if (yAxis == null)
            {
                Utils.ExceptionHandler(this, new Exception("Cannot draw a(n) '" + this.GetType().Name + "' because y-Axis '" + YAxisId + "' doesn't exist"));
            }
            CoordinatesMapping.YAxisMapping = yAxis.AxisMapping;
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// <para>Occurs when a property value changes</para>
        /// </summary>
        /// 
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChangedEvent(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
