/*
 * Base header node for the row and column axes of a PivotGrid; nodes form a tree through Nodes and
 * ParentNode. Once its template is applied, a node lays its children into a sub-grid, one row per
 * child for row nodes and one column per child for column nodes. It then sizes itself from the
 * grid's cell size and axis depth. Breadth counts the leaves beneath a node and Depth gives its
 * distance from the root; both feed that sizing. Clicking a node selects it, or all the leaves
 * below it, in the owning grid, and setting IsExpanded writes through to the underlying
 * MemberNode.
 */
using System;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ComponentArt.Silverlight.DataVisualization.Data.MD;
using ComponentArt.Silverlight.DataVisualization.Utils;

namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
    public class PivotGridNode : Control
    {
        private Grid _layoutGrid;
        private Grid _subNodeGrid;
        private PivotGridNodeDrill _drillElement;
        private ObservableCollection<PivotGridNode> _nodes;
        private MemberNode _member;
        private bool _templateApplied;

        /// <summary>
        /// Recomputed recursively on every read, with each leaf counting as 1. For example, a node
        /// whose children have breadth 1 and 2 has breadth 3.
        /// </summary>
        public int Breadth
        {
            get
            {
                int breadth = 0;

                if (Nodes.Count == 0)
                {
                    breadth = 1;
                }
                else
                {
                    foreach (PivotGridNode node in Nodes)
                    {
                        breadth += node.Breadth;
                    }
                }

                return breadth;
            }
        }

        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption", typeof(string), typeof(PivotGridNode), null);

        /// <summary>
        /// Walks the ParentNode links on every read: a root is 0, its children are 1, and so on.
        /// </summary>
        public int Depth
        {
            get
            {
                if (ParentNode != null)
                {
                    return ParentNode.Depth + 1;
                }

                return 0;
            }
        }

        public bool IsExpandable
        {
            get { return (bool)GetValue(IsExpandableProperty); }
            set { SetValue(IsExpandableProperty, value); }
        }

        public static readonly DependencyProperty IsExpandableProperty =
            DependencyProperty.Register("IsExpandable", typeof(bool), typeof(PivotGridNode), new PropertyMetadata(false));

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            // Only this CLR setter pushes the value to Member; a value set on the dependency
            // property by a binding or style does not. Member must be set first. The wait cursor
            // is shown only when the member's state actually changes.
            set
            {
                SetValue(IsExpandedProperty, value);

                if (Member.IsExpanded != value)
                {
                    Member.IsExpanded = value;
                    Cursor = Cursors.Wait;
                }
            }
        }

        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register("IsExpanded", typeof(bool), typeof(PivotGridNode), new PropertyMetadata(false));

        public bool IsTotal
        {
            get { return (bool)GetValue(IsTotalProperty); }
            set { SetValue(IsTotalProperty, value); }
        }

        public static readonly DependencyProperty IsTotalProperty =
            DependencyProperty.Register("IsTotal", typeof(bool), typeof(PivotGridNode), new PropertyMetadata(false));

        public ObservableCollection<PivotGridNode> Nodes
        {
            get
            {
                if (_nodes == null)
                {
                    _nodes = new ObservableCollection<PivotGridNode>();
                    // Attached once, when the collection is first created, so every child added
                    // later gets its ParentNode.
                    _nodes.CollectionChanged += new NotifyCollectionChangedEventHandler(Nodes_CollectionChanged);
                }

                return _nodes;
            }
        }

        /// <summary>
        /// Sets ParentNode on each added child, which Depth depends on. Removals are not processed.
        /// </summary>
        private void Nodes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (PivotGridNode node in e.NewItems)
                {
                    node.ParentNode = this;
                }
            }
        }

        public MemberNode Member
        {
            get
            {
                return _member;
            }
            set
            {
                _member = value;
                // Copies the member's IsExpandable into the dependency property, so value must not
                // be null.
                IsExpandable = _member.IsExpandable;
            }
        }

        public PivotGridNode ParentNode { get; set; }

        public PivotGrid OwningGrid { get; set; }

        public PivotGridNode()
        {
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _layoutGrid = GetTemplateChild("LayoutRoot") as Grid;
            _subNodeGrid = GetTemplateChild("SubGrid") as Grid;
            _drillElement = GetTemplateChild("DrillElement") as PivotGridNodeDrill;

            // All three parts are required; a template that lacks any of them fails with
            // MissingTemplateException.
            if (_layoutGrid == null ||
                _subNodeGrid == null ||
                _drillElement == null)
            {
                throw new MissingTemplateException("PivotGridNode missing core template element!");
            }

            // Gives the drill control a back reference so that its clicks can set this node's
            // IsExpanded.
            _drillElement.OwningNode = this;

            // Render does nothing until this flag is set, because it needs the sub-grid from the
            // template.
            _templateApplied = true;

            Render();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            bool ctrlKey = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;

            // Without Ctrl, the grid's node selection is cleared first; with Ctrl, the new nodes
            // are added to it.
            if (!ctrlKey)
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

            // A leaf selects itself. A parent does not select itself; it selects the leaves
            // beneath it, as returned by PivotGrid.GetLeafNodes.
            if (this is PivotGridColumnNode)
            {
                if (Nodes.Count == 0)
                {
                    OwningGrid.SelectedColumnNodes.Add(this as PivotGridColumnNode);
                }
                else
                {
                    foreach (PivotGridNode node in PivotGrid.GetLeafNodes(Nodes))
                    {
                        OwningGrid.SelectedColumnNodes.Add(node as PivotGridColumnNode);
                    }
                }
            }
            else if (this is PivotGridRowNode)
            {
                if (Nodes.Count == 0)
                {
                    OwningGrid.SelectedRowNodes.Add(this as PivotGridRowNode);
                }
                else
                {
                    foreach (PivotGridNode node in PivotGrid.GetLeafNodes(Nodes))
                    {
                        OwningGrid.SelectedRowNodes.Add(node as PivotGridRowNode);
                    }
                }
            }

            e.Handled = true;
        }

        internal void SetSelectedState(bool bSelected)
        {
            if (bSelected)
            {
                VisualStateManager.GoToState(this, "Selected", true);
            }
            else
            {
                VisualStateManager.GoToState(this, "Normal", true);
            }
        }

        /// <summary>
        /// Rebuilds the sub-grid from scratch on every call, re-adding the children and giving each
        /// one its own row or column. A child that has children of its own is sized Auto, and a
        /// leaf gets a fixed DataCellHeight or DataCellWidth.
        /// </summary>
        private void Render()
        {
            if (!_templateApplied)
            {
                return;
            }

            _subNodeGrid.Children.Clear();
            _subNodeGrid.RowDefinitions.Clear();
            _subNodeGrid.ColumnDefinitions.Clear();

            if (Nodes.Count > 0)
            {
                foreach (PivotGridNode node in Nodes)
                {
                    _subNodeGrid.Children.Add(node);

                    if (this is PivotGridRowNode)
                    {
                        _subNodeGrid.RowDefinitions.Add(
                            new RowDefinition()
                            {
                                Height = node.Nodes.Count > 0 ? GridLength.Auto : new GridLength(OwningGrid.DataCellHeight)
                            });

                        node.SetValue(Grid.RowProperty, _subNodeGrid.RowDefinitions.Count - 1);
                    }
                    else if (this is PivotGridColumnNode)
                    {
                        _subNodeGrid.ColumnDefinitions.Add(
                            new ColumnDefinition()
                            {
                                Width = node.Nodes.Count > 0 ? GridLength.Auto : new GridLength(OwningGrid.DataCellWidth)

                            });

                        node.SetValue(Grid.ColumnProperty, _subNodeGrid.ColumnDefinitions.Count - 1);
                    }
                }
            }

            // A collapsed single-leaf column node gets exactly one cell's width. Its height fills
            // the remaining column-header levels: for example, ColumnDepth 3, Depth 1 and
            // DataCellHeight 20 give 40.
            if (this is PivotGridColumnNode)
            {
                if (Breadth == 1 && !IsExpanded)
                {
                    Width = OwningGrid.DataCellWidth;
                }

                Height = (OwningGrid.ColumnDepth - Depth) * OwningGrid.DataCellHeight;
            }
            else
            {
                // Width covers the remaining row levels, each level being the smaller of
                // DataCellWidth and 40% of the grid width divided by RowDepth. For example,
                // RowDepth 2, Depth 0, DataCellWidth 100 and ActualWidth 300 give 2 × min(100, 60)
                // = 120. A collapsed root keeps its existing width.
                if (Depth > 0 || IsExpanded)
                {
                    Width = (OwningGrid.RowDepth - Depth) * Math.Min(OwningGrid.DataCellWidth, (OwningGrid.ActualWidth * 0.4) / OwningGrid.RowDepth);
                }
            }
        }

        private void RenderAncestors()
        {
            PivotGridNode ancestorNode = this;
            while (ancestorNode != null)
            {
                ancestorNode.Render();
                ancestorNode = ancestorNode.ParentNode;
            }
        }
    }
}
