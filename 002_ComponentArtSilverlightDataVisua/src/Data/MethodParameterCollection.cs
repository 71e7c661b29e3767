/*
 * An observable collection of MethodParameter objects that passes its change notifications on to
 * the base unchanged.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.ComponentModel;
using System.Collections.Specialized;

namespace ComponentArt.Silverlight.DataVisualization.Data
{
	public class MethodParameterCollection : ObservableCollection<MethodParameter>
    {
        public MethodParameterCollection()
            : base()
        { }

        /// <summary>
        /// Copies the given parameters into the new collection in enumeration order.
        /// </summary>
        public MethodParameterCollection(IEnumerable<MethodParameter> collection)
            : base(collection)
        {
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);
        }

        /// <summary>
        /// Turns a property change on a parameter into a Reset notification, so listeners re-read
        /// the whole list rather than one item.
        /// </summary>
        void methodParam_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
           OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
