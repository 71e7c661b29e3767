using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;
using System.Windows.Markup;

namespace ComponentArt.Silverlight.DataVisualization.Gauges {
    // Maps the Annotation's estimated plot position to a point relative
	// to the annotation's actual size
	internal class AnnotationPlot {
		/// <summary>
		/// Point is a struct, so changing X or Y on the returned copy leaves the stored point
		/// unchanged.
		/// </summary>
		public Point Point { get; set; }
        public double Angle { get; set; }           // Angle
        public double Value { get; set; }
		public string Text { get; set; }
	}
}
