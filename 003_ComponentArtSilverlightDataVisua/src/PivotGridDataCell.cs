/*
 * Handles mouse selection of data cells in a PivotGrid. A left press clears the grid's selected
 * column and row nodes unless Shift or Ctrl is held. It then selects either this single cell or,
 * with Shift, the rectangle between this cell and the last selected cell. The press also sets a
 * static dragging flag and hooks a button-up handler on the application root, so that entering
 * other cells while the button is down extends the selection. The flag and the last selected
 * indices are static, so all cell instances share them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ComponentArt.Silverlight.DataVisualization.Data.MD;

namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
    public class PivotGridDataCell : Control
    {
        /// <summary>
        /// Static so the drag state carries over as the pointer moves from one cell instance to
        /// another. It is cleared on button-up, either over a cell or on the root visual.
        /// </summary>
        private static bool isSelecting = false;
        /// <summary>
        /// Column and row of the most recently selected cell, starting at 0,0. They form one corner
        /// of the rectangle for a Shift-click or a drag step, and are moved on every step.
        /// </summary>
        private static int lastSelectedColumnIndex = 0;
        private static int lastSelectedRowIndex = 0;

        public int ColumnIndex { get; set; }
        public int RowIndex { get; set; }
        public PivotGrid OwningGrid { get; set; }

        public PivotGridDataCell()
        {
            DefaultStyleKey = typeof(PivotGridDataCell);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (OwningGrid != null)
            {
                bool shiftKey = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
                bool ctrlKey = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;

                // A plain click starts a fresh selection. Ctrl keeps the existing selection and
                // adds to it, and Shift extends it.
                if (!shiftKey && !ctrlKey)
                {
                    while (OwningGrid.SelectedColumnNodes.Count > 0)
                    {
                        OwningGrid.SelectedColumnNodes.RemoveAt(0);
                    }

                    while (OwningGrid.SelectedRowNodes.Count > 0)
                    {
                        OwningGrid.SelectedRowNodes.RemoveAt(0);
                    }
                }

                if (shiftKey)
                {
                    // Selects every cell in the inclusive rectangle spanned by this cell and the
                    // last one. For example, last (1,2) and this (3,0) selects columns 1 to 3 by
                    // rows 0 to 2.
                    for (int i = Math.Min(ColumnIndex, lastSelectedColumnIndex);
                        i <= Math.Max(ColumnIndex, lastSelectedColumnIndex);
                        i++)
                    {
                        for (int j = Math.Min(RowIndex, lastSelectedRowIndex);
                            j <= Math.Max(RowIndex, lastSelectedRowIndex);
                            j++)
                        {
                            OwningGrid.Select(i, j);
                        }
                    }
                }
                else
                {
                    OwningGrid.Select(ColumnIndex, RowIndex);
                }

                // Makes this cell the corner for the next Shift-click or drag step.
                lastSelectedColumnIndex = ColumnIndex;
                lastSelectedRowIndex = RowIndex;
            }

            // Set even when there is no owning grid; only a button release clears it.
            isSelecting = true;

            UIElement root = Application.Current != null ? Application.Current.RootVisual : null;
            if (root != null)
            {
                // Removing first keeps at most one copy of the static handler attached. Passing
                // true lets the root receive the release even after a cell has marked it handled.
                root.RemoveHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnRootMouseLeftButtonUp));
                root.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnRootMouseLeftButtonUp), true);
            }

            e.Handled = true;
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            // While dragging, each cell the pointer enters selects the rectangle between itself
            // and the previous cell, then becomes the new corner. For example, pressed at (2,1),
            // entering (3,1) selects columns 2 to 3 in row 1, and then entering (3,4) selects
            // column 3, rows 1 to 4.
            if (isSelecting)
            {
                if (OwningGrid != null)
                {
                    for (int i = Math.Min(ColumnIndex, lastSelectedColumnIndex);
                        i <= Math.Max(ColumnIndex, lastSelectedColumnIndex);
                        i++)
                    {
                        for (int j = Math.Min(RowIndex, lastSelectedRowIndex);
                            j <= Math.Max(RowIndex, lastSelectedRowIndex);
                            j++)
                        {
                            OwningGrid.Select(i, j);
                        }
                    }

                    lastSelectedColumnIndex = ColumnIndex;
                    lastSelectedRowIndex = RowIndex;
                }
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Releasing the button over a cell stops dragging.
            isSelecting = false;

            e.Handled = true;
        }

        /// <summary>
        /// Ends dragging when the button is released anywhere in the application, then unhooks
        /// itself so it stays attached only for one press.
        /// </summary>
        private static void OnRootMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            isSelecting = false;
            ((UIElement)sender).RemoveHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnRootMouseLeftButtonUp));
        }
    }
}
