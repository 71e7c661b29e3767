/*
 * A list box whose Up and Down arrow keys reorder the bound collection instead of moving the
 * selection, carrying the selected item one place up or down while keeping it selected. OnKeyDown
 * marks the arrow key as handled and queues ShiftUp or ShiftDown on the dispatcher, so the move
 * runs after key handling has returned. Both shift methods cast ItemsSource to
 * ObservableCollection<DashboardView>, so the items must be bound through such a collection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Collections.ObjectModel;

namespace NORVATEC.AIMS.DigitalDashboard.Controls
{
    public class DashboardListBox : ListBox
    {
        protected override void OnKeyDown(KeyEventArgs e)
        {
            ObservableCollection<DashboardView> sItems;
            sItems = (ObservableCollection<DashboardView>)this.ItemsSource;

            switch (e.Key)
            {
                case Key.Up:
                    {
                        e.Handled = true;
                        Dispatcher.BeginInvoke(() => ShiftUp());
                        break;
                    }
                case Key.Down:
                    {
                        e.Handled = true;
                        Dispatcher.BeginInvoke(() => ShiftDown());
                        break;
                    }
            }
 
            // Only keys other than Up and Down reach the base ListBox, so the arrow keys never
            // move the selection the normal way.
            if (e.Handled == false)
            {
                base.OnKeyDown(e);
            }
        }

        private void ShiftUp()
        {
            // Index 0 (already at the top) and -1 (nothing selected) leave the list unchanged.
            if(this.SelectedIndex > 0)
            {
                ObservableCollection<DashboardView> sItems;
                sItems = (ObservableCollection<DashboardView>)this.ItemsSource;

                DashboardView m = sItems[this.SelectedIndex];
                int iIndex = this.SelectedIndex - 1;

                // With the item at 3 selected, it is removed from 3 and reinserted at 2, so the
                // item that was at 2 moves down to 3.
                sItems.RemoveAt(this.SelectedIndex);
                sItems.Insert(iIndex, m);

                // The moved item is selected again at its new position, and the list takes focus
                // back so the next arrow press reaches this handler.
                this.SelectedIndex = iIndex;
                this.Focus();
                this.UpdateLayout();
            }
        }

        private void ShiftDown()
        {
            ObservableCollection<DashboardView> sItems;
            sItems = (ObservableCollection<DashboardView>)this.ItemsSource;

            // No selection (-1) and the last item (Count - 1) leave the list unchanged.
            if (this.SelectedIndex >= 0 && this.SelectedIndex < sItems.Count - 1)
            {
                DashboardView m = sItems[this.SelectedIndex];
                int iIndex = this.SelectedIndex + 1;

                if(iIndex >= sItems.Count)
                {
                    iIndex = this.SelectedIndex;
                }

                // With 4 items and index 1 selected, the item is removed, leaving 3, and inserted
                // at 2, which places it after the item that was at 2.
                sItems.RemoveAt(this.SelectedIndex);
                sItems.Insert(iIndex, m);

                this.SelectedIndex = iIndex;
                this.Focus();
                this.UpdateLayout();
            }
        }

        public DashboardListBox()
        {

        }
    }
}
