/*
 * Keeps ImageStop entries and answers which image source applies to a numeric value. A copy of the
 * stops sorted by Offset is cached in stops. Any collection change sets rebuildStops, and the next
 * GetImageSource or ToSortedArray call rebuilds that copy before using it. Callers therefore see
 * stops in Offset order, not insertion order.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ComponentArt.Silverlight.DataVisualization.Gauges {
    public sealed class ImageStopCollection : ObservableCollection<ImageStop> {
        public ImageStopCollection()
            : base() {
        }



        /// <summary>
        /// Stored as a plain field, not a dependency property, so setting it raises no change
        /// notification.
        /// </summary>
        private ImageStopMappingMode mappingMode;
        public ImageStopMappingMode MappingMode {
            get {
                return mappingMode;
            }
            set {
                mappingMode = value;
            }
        }

        #region Sorted Stops

        /// <summary>
        /// Starts true so the first query builds the cache. Only collection changes set it, so
        /// changing the Offset of a stop already in the collection leaves the cached order as it
        /// was.
        /// </summary>
        private bool rebuildStops = true;
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e) {
            rebuildStops = true;

            base.OnCollectionChanged(e);
        }

        private void RebuildStops() {
            if (Count == 0) {
                stops = new ImageStop[0];
            } else {
                // Sorts a copy so the collection's own order stays as inserted.
                ImageStop[] sc = new ImageStop[Count];
                CopyTo(sc, 0);

                Array.Sort(
                    sc,
                    delegate(ImageStop a, ImageStop b) {
                        return a.Offset.CompareTo(b.Offset);
                    }
                );
                stops = sc;
            }

            rebuildStops = false;
        }

        ImageStop[] stops;

        /// <summary>
        /// Returns the source of the last stop whose Offset is at or below value, or of the first
        /// stop when value lies below every offset. With offsets 0, 0.5 and 1, value 0.7 gives the
        /// 0.5 stop, -1 gives the 0 stop and 3 gives the 1 stop. An empty collection gives null.
        /// </summary>
        public string GetImageSource(double value) {
            if (rebuildStops)
            {
                RebuildStops();
            }

            if (stops.Length == 0)
            {
                return null;
            }

            int index = 0;
            for (int i = 0; i < stops.Length; i++)
            {
                if (value < stops[i].Offset)
                {
                    break;
                }

                index = i;
            }

            return stops[index].ImageSource;
        }

        /// <summary>
        /// Internal
        /// ToSortedArray is used to render Image Stops in the various gauges.
        /// Returns a sorted array of the image stops of this collection.
        /// </summary>
        public ImageStop[] ToSortedArray() {
            if (rebuildStops) {
                RebuildStops();
            }

            if (stops == null) {
                return new ImageStop[0];
            }

            // A shallow copy, so callers can reorder the array without disturbing the cache,
            // though the ImageStop objects themselves are shared.
            return (ImageStop[])stops.Clone();
        }

        #endregion
    }
}
