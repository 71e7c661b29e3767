/*
 * Each DrillDownLevel is one step of a drill-down: it passes its Target to an ObjectDataProvider
 * as method parameters, refreshes the provider, and reports the result to its DrillDownManager.
 * The manager sets ParentManager, PreviousLevel and NextLevel, and ParentManager must be set
 * before the provider raises DataChanged. When CacheData is true, a successful result is kept in
 * Data so that drilling back up can reuse it without another call. Replacing the provider clears
 * that stored result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using System.Windows.Data;

namespace ComponentArt.Silverlight.DataVisualization.Data
{
    public class DrillDownLevel : DependencyObject
    {
        public static readonly DependencyProperty DataProviderProperty =
          DependencyProperty.Register("DataProvider", typeof(ObjectDataProvider),
          typeof(DrillDownLevel),
          new PropertyMetadata(null, OnDataProviderChanged));

        /// <summary>
        /// Stored result of the last successful retrieval. It is null until a retrieval succeeds,
        /// and again after the provider is replaced.
        /// </summary>
        object data;

        internal object Data
        {
            get { return data; }
            set { data = value; }
        }

        /// <summary>
        /// True if data from the data provider should be cached and
        /// used on subseqent requests for the data rather than retrieving
        /// it from the provider again.
        /// </summary>
        public bool CacheData { get; set; }

        /// <summary>
        /// Provider object to supply the drill data based on an event handler
        /// and an object instance.
        /// </summary>
        public ObjectDataProvider DataProvider
        {
            get { return (ObjectDataProvider)GetValue(DataProviderProperty); }
            set { SetValue(DataProviderProperty, value); }
        }

        private static void OnDataProviderChanged(
          DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            DrillDownLevel level = (DrillDownLevel)o;
            // The stored data came from the old provider, so it is dropped to keep DrillUp from
            // reusing it.
            level.Data = null;
        }

        public DrillDownLevel()
        {
            CacheData = true;
        }

        #region Normal Mode Operation

        internal void RetrieveData()
        {
            if (Target == null)
            {
                // With no target, the provider's existing MethodParameters are kept as they are,
                // because a null parameter list skips the clearing step.
                RetrieveDataWithParameters(null);
                return;
            }

            // A target that is already a sequence becomes the whole parameter list. Any other
            // non-null target becomes a single parameter, so Target = 5 gives the parameters [5].
            if (Target is IEnumerable<object>)
            {
                RetrieveDataWithParameters(Target as IEnumerable<object>);
                return;
            }

            Collection<object> singleParameter = new Collection<object>();
            singleParameter.Add(Target);
            RetrieveDataWithParameters(singleParameter);
        }

        internal void RetrieveData(object target)
        {
            Target = target;
            RetrieveData();
        }

        internal void RetrieveDataWithParameters(IEnumerable<object> parameters)
        {
            if (DataProvider != null)
            {
                DataProvider.DeferRefresh();
                if (parameters != null)
                {
                    // Parameters are replaced rather than merged, and null entries are skipped, so
                    // [a, null, b] gives two parameters.
                    DataProvider.MethodParameters.Clear();
                    foreach (object o in parameters)
                    {
                        if (o != null)
                        {
                            DataProvider.MethodParameters.Add(o);
                        }
                    }
                }
                // Removing the handler before adding it keeps one subscription, so repeated
                // retrievals don't report each change more than once.
                DataProvider.DataChanged -= new EventHandler(DataProvider_DataChanged);
                DataProvider.DataChanged += new EventHandler(DataProvider_DataChanged);
                DataProvider.Refresh();
            }
        }

        #endregion

        internal void DataProvider_DataChanged(object sender, EventArgs e)
        {
            // A null result counts as a failure and the provider's Error is passed on. A failure
            // leaves the stored data as it was.
            if (DataProvider.Data != null)
            {
                ParentManager.DrillCompleted(DataProvider.Data);
                if (CacheData)
                {
                    Data = DataProvider.Data;
                }
            }
            else
            {
                ParentManager.DrillFailed(DataProvider.Error);
            }
        }

        public DrillDownManager ParentManager;

        /// <summary>
        /// NextLevel is null on the last level, and DrillDown stops there.
        /// </summary>
        internal DrillDownLevel PreviousLevel;
        internal DrillDownLevel NextLevel;

        public object Target;
    }
}
