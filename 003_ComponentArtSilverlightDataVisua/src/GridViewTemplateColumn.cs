/*
 * Bound column with a switch for content caching and an integer-keyed cache of created content
 * elements.
 */
using System.Windows;
using ComponentArt.Silverlight.DataVisualization.Common;
using System.Collections.Generic;

namespace ComponentArt.Silverlight.DataVisualization.DataGrids {
	public class GridViewTemplateColumn : GridViewBoundColumn {
		public bool ContentCachingEnabled { get; set; }
		internal Dictionary<int, FrameworkElement> ContentCache = new Dictionary<int, FrameworkElement>();
	}
}
