/*
 * Observable list of Range items that adds only a public constructor to ObservableCollection.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media.Animation;

namespace ComponentArt.Silverlight.DataVisualization.Gauges {
    public class RangeCollection : ObservableCollection<Range> {
        public RangeCollection() {

        }
    }
}
