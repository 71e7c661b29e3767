/*
 * A user control that turns two routed-event handlers into plain Clicked and Filtered events, each
 * raised with the control itself as sender and a new EventArgs. Each event keeps its delegate list
 * in a private field. Subscribe and unsubscribe update that field through a compare-and-swap loop,
 * so concurrent calls do not overwrite each other's handlers. The control also registers a
 * string-valued Selected dependency property with a change callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace NORVATEC.AIMS.DigitalDashboard.Controls
{
    public partial class TableColumnFilter : UserControl
    {
        public static readonly DependencyProperty SelectedProperty = DependencyProperty.Register("Selected", typeof(String), typeof(ColorSelector), new PropertyMetadata(null, new PropertyChangedCallback(OnSelectedItemChanged)));

        public TableColumnFilter()
        {
            // Required to initialize variables
            InitializeComponent();
        }

        private static void OnSelectedItemChanged(DependencyObject oObject, DependencyPropertyChangedEventArgs e)
        {
        }

        private EventHandler clicked = null;
        public event EventHandler Clicked
        {
            // Reads the current delegate and builds the combined one. It stores the result only if
            // the field still holds the value it read. If another thread changed the field
            // meanwhile, CompareExchange returns that other value and the loop retries with it.
            add
            {
                EventHandler handlerPrev, handlerResult;
                do
                {
                    handlerPrev = this.clicked;
                    handlerResult = (EventHandler)Delegate.Combine(handlerPrev, value);
                } while (System.Threading.Interlocked.CompareExchange(ref this.clicked, handlerResult, handlerPrev) != handlerPrev);
            }
            // Same retry loop as add. Delegate.Remove yields null once the last handler is
            // removed, which makes OnClicked skip raising the event.
            remove
            {
                EventHandler handlerPrev, handlerResult;
                do
                {
                    handlerPrev = this.clicked;
                    handlerResult = (EventHandler)Delegate.Remove(handlerPrev, value);
                } while (System.Threading.Interlocked.CompareExchange(ref this.clicked, handlerResult, handlerPrev) != handlerPrev);
            }
        }

        /// <summary>
        /// Forwards a routed event to Clicked subscribers, replacing the incoming sender and args
        /// with this control and a new EventArgs. With no subscribers the field is null and nothing
        /// is raised.
        /// </summary>
        private void OnClicked(Object sender, RoutedEventArgs e)
        {

            if (this.clicked != null)
                this.clicked(this, new EventArgs());
        }

        private EventHandler filtered = null;
        public event EventHandler Filtered
        {
            // Uses the same compare-and-swap loop as the Clicked accessors, here on the filtered
            // field.
            add
            {
                EventHandler handlerPrev, handlerResult;
                do
                {
                    handlerPrev = this.filtered;
                    handlerResult = (EventHandler)Delegate.Combine(handlerPrev, value);
                } while (System.Threading.Interlocked.CompareExchange(ref this.filtered, handlerResult, handlerPrev) != handlerPrev);
            }
            remove
            {
                EventHandler handlerPrev, handlerResult;
                do
                {
                    handlerPrev = this.filtered;
                    handlerResult = (EventHandler)Delegate.Remove(handlerPrev, value);
                } while (System.Threading.Interlocked.CompareExchange(ref this.filtered, handlerResult, handlerPrev) != handlerPrev);
            }
        }

        /// <summary>
        /// Raises Filtered the same way OnClicked raises Clicked; with no subscribers it does
        /// nothing.
        /// </summary>
        private void OnClickFilter(Object sender, RoutedEventArgs e)
        {
            if (this.filtered != null)
                this.filtered(this, new EventArgs());
        }
    }
}
