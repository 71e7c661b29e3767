using System.Collections.ObjectModel;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// List of series composing the data of a chart.
    /// </summary>
    public class SeriesCollection : ObservableCollection<SeriesBase>
    {
        /// <summary>
        /// The number of visible series in our series collection
        /// </summary>
        internal int VisibleCount
        {
            get
            {
                int result = 0;
                foreach (SeriesBase item in this)
                {
                    // Counts only series whose Visible flag is set.
                    if (item.Visible)
                        ++result;
                }
                return result;
            }
        }

        /// <summary>
        /// Returns the <see cref="SeriesBase"/> object with the specified Id, or
        /// at the specified index.
        /// </summary>
        /// <param name="seriesId">Either the Id of the series or the index of the series.</param>
        /// <returns></returns>
        /// <example>
        /// Both <b>Charting.Series["MyId"]</b> and
        /// <b>Charting.Series[0]</b> will return the same series if 
        /// the series's id is "MyId" and it is the first series.
        /// </example>
        public SeriesBase this[string seriesId]
        {
            get
            {
                foreach (SeriesBase series in this)
                {
                    // A matching Id is tried before the numeric fallback, so a series whose Id is
                    // "0" wins over the series at index 0.
                    if (series.Id == seriesId)
                        return series;
                }
                int index;
                // A numeric string outside the valid index range makes the int indexer throw
                // instead of returning null.
                if (int.TryParse(seriesId, out index))
                    return this[index];
                return null;
            }
        }

    }
}
