/*
 * A grid group control that holds either nested subgroups or, at the lowest level, the indices of
 * the rows whose items fall in the group. The owning grid supplies style, indent, expansion
 * default and the item list that RowIndices point into. Render fills the template's rows container
 * with subgroup controls or newly built GridViewRow objects, within a skip offset and a budget of
 * rendered lines. It records its arguments so OnApplyTemplate can repeat the render once the
 * template exists. RenderCount, RefreshRows and SetColumnWidth walk the same tree of groups and
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ComponentArt.Silverlight.DataVisualization.Utils;

namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
    public class GridViewGroup : Control
    {
        public static readonly DependencyProperty FieldProperty = DependencyProperty.Register("Field", typeof(string), typeof(GridViewGroup), new PropertyMetadata(""));
        public static readonly DependencyProperty IndentProperty = DependencyProperty.Register("Indent", typeof(GridLength), typeof(GridViewGroup), new PropertyMetadata(OnIndentPropertyChanged));
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(GridViewGroup), new PropertyMetadata(null));
        public static readonly DependencyProperty ValueTextProperty = DependencyProperty.Register("ValueText", typeof(object), typeof(GridViewGroup), new PropertyMetadata(""));

        /// <summary>
        /// The rows container found by the last Render. It is null until a Render finds the
        /// template part, and RefreshRows and SetColumnWidth walk it.
        /// </summary>
        internal Panel _rows;
        private Panel _element;

        internal object _precedingGroupValue;
        internal object[] _renderParams;
        internal int _renderIndex = -1;

        /// <summary>
        /// The grid and the column must be non-null, because both are read here. Depth is 0 for a
        /// top-level group and the parent's Depth plus 1 otherwise.
        /// </summary>
        public GridViewGroup(GridView oOwningGrid, GridViewGroup oParentGroup, GridViewColumn oColumn, object oGroupValue)
        {
            this.OwningGrid = oOwningGrid;
            this.GroupColumn = oColumn;

            if (oOwningGrid.GroupStyle != null)
                this.Style = oOwningGrid.GroupStyle;

            this.Field = oColumn.ColumnName;
            this.ParentGroup = oParentGroup;
            this.Depth = (this.ParentGroup == null) ? 0 : this.ParentGroup.Depth + 1;
            this.Indent = oOwningGrid.Indent;
            this.Value = oGroupValue;
            // A null group value shows as an empty heading text.
            this.ValueText = (oGroupValue == null) ? "" : oGroupValue.ToString();
            // New groups start expanded or collapsed according to the grid's PreExpandGroups
            // setting.
            this.IsExpanded = oOwningGrid.PreExpandGroups;

            this.DefaultStyleKey = typeof(GridViewGroup);
        }


        #region Properties

        public string Field
        {
            get { return (string)GetValue(FieldProperty); }
            set { SetValue(FieldProperty, value); }
        }

        public GridViewColumn GroupColumn { get; set; }

        public int Depth { get; set; }
        public bool IsExpanded { get; set; }
        /// <summary>
        /// Indices into OwningGrid._itemsList, created on first use. Only a group without subgroups
        /// renders rows from them.
        /// </summary>
        internal List<int> RowIndices
        {
            get
            {
                if (this._rowIndices == null)
                    this._rowIndices = new List<int>();
                return this._rowIndices;
            }
        }

        public List<GridViewGroup> Groups
        {
            get
            {
                if (this._groups == null)
                    this._groups = new List<GridViewGroup>();
                return this._groups;
            }
        }

        public GridLength Indent
        {
            get { return (GridLength)GetValue(IndentProperty); }
            set { SetValue(IndentProperty, value); }
        }

        /// <summary>
        /// The sum of the Indent values of all ancestors, not counting this group's own Indent.
        /// With a parent and a grandparent each indented 20, the result is 40. Only
        /// GridLength.Value is added, whatever the unit type.
        /// </summary>
        internal double TotalIndent
        {
            get
            {
                if (this.ParentGroup != null)
                {
                    return this.ParentGroup.Indent.Value + this.ParentGroup.TotalIndent;
                }
                return 0;
            }
        }

        /// <summary>
        /// A new list is built on each call. Indices past the end of the grid's item list are
        /// skipped.
        /// </summary>
        public List<object> Items
        {
            get
            {
                List<object> arResult = new List<object>();
                foreach (int iRowIndex in this.RowIndices)
                {
                    if (OwningGrid._itemsList != null && OwningGrid._itemsList.Count > iRowIndex)
                        arResult.Add(OwningGrid._itemsList[iRowIndex]);
                }
                return arResult;
            }
        }

        public bool IsLoaded { get; set; }

        /// <summary>
        /// The number of lines this group takes when shown: 1 for its header, plus, when expanded,
        /// either the counts of all subgroups or one line per row. For example, an expanded group
        /// with a collapsed subgroup (1) and an expanded subgroup of 3 rows (4) counts 1 + 1 + 4 =
        /// 6.
        /// </summary>
        internal int RenderCount
        {
            get
            {
                if(this.IsExpanded == false)
                    return 1;
                else if (this.Groups.Count > 0)
                {
                    int iCount = 1;
                    foreach(GridViewGroup oGroup in this.Groups)
                    {
                        iCount += oGroup.RenderCount;
                    }
                    return iCount;
                }
                else
                    return this.RowIndices.Count + 1;
            }
        }

        public GridView OwningGrid { get; set; }

        public GridViewGroup ParentGroup { get; set; }

        public object Value
        {
            get { return (object)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public string ValueText
        {
            get { return (string)GetValue(ValueTextProperty); }
            set { SetValue(ValueTextProperty, value); }
        }

        #endregion

        /// <summary>
        /// Before the template is applied _element is null and nothing happens; OnApplyTemplate
        /// sets the width itself. Afterwards, only a root Grid with exactly two columns gets the
        /// new indent as its first column width.
        /// </summary>
        private static void OnIndentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewGroup oGroup = (GridViewGroup)d;
            if (oGroup._element != null && oGroup._element is Grid && (oGroup._element as Grid).ColumnDefinitions.Count == 2)
                (oGroup._element as Grid).ColumnDefinitions[0].Width = (GridLength)e.NewValue;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template must provide ExpandButton, CollapseButton and a Grid named RootElement,
            // because they are used without null checks. Only the button that matches the current
            // state is visible.
            Button oExpanderButton = (Button)GetTemplateChild("ExpandButton");
            oExpanderButton.Click += new RoutedEventHandler(ExpandCollapseButton_Click);
            oExpanderButton.Visibility = (this.IsExpanded) ? Visibility.Collapsed : Visibility.Visible;
            Button oCollapseButton = (Button)GetTemplateChild("CollapseButton");
            oCollapseButton.Click += new RoutedEventHandler(ExpandCollapseButton_Click);
            oCollapseButton.Visibility = (this.IsExpanded) ? Visibility.Visible : Visibility.Collapsed;

            this._element = (Panel)GetTemplateChild("RootElement");
            (this._element as Grid).ColumnDefinitions[0].Width = this.Indent;

            // A heading template from the grid replaces the default heading content. It gets a
            // GridViewGroupDataContext with this group, its column and its value.
            if (this.OwningGrid.GroupHeadingTemplate != null)
            {
                ContentPresenter presenter = (ContentPresenter)GetTemplateChild("GroupHeadingContent");
                if (presenter != null)
                {
                    FrameworkElement content = this.OwningGrid.GroupHeadingTemplate.LoadContent() as FrameworkElement;
                    content.DataContext = new GridViewGroupDataContext(this, this.GroupColumn, this.Value);
                    presenter.Content = content;
                }
            }
            // A Render that ran before the template existed is repeated with the same subgroup,
            // skip and limit, now that the template parts can be found.
            if (this._renderParams != null)
                this.Render((GridViewGroup)this._renderParams[0], (int)this._renderParams[1], (int)this._renderParams[2]);
        }

        private void ExpandCollapseButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Button oButton = (Button)sender;
            // Both buttons lead to the grid's ToggleGroupExpand, which decides the new state.
            this.OwningGrid.ToggleGroupExpand(this);
        }

        /// <summary>
        /// Clears the template's GroupRows panel, if the template has one, and then every subgroup,
        /// depth first.
        /// </summary>
        internal void Clean()
        {
            // Clean the containers first.
            StackPanel _containers = (StackPanel)GetTemplateChild("GroupRows");
            if (_containers != null)
                _containers.Children.Clear();
            
            foreach (GridViewGroup oSubGroup in this.Groups)
            {
                oSubGroup.Clean();
            }
        }

        /// <summary>
        /// A group counts as its own descendant, so the walk starts at this group itself and climbs
        /// ParentGroup links to the root.
        /// </summary>
        internal bool IsDescendantOf(GridViewGroup oGroup)
        {
            for (GridViewGroup g = this; g != null; g = g.ParentGroup)
            {
                if (g == oGroup)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Does nothing before a Render has found the rows container. Otherwise it refreshes each
        /// row and recurses into each nested group.
        /// </summary>
        internal void RefreshRows()
        {
            if (this._rows == null)
                return;
            foreach (UIElement element in this._rows.Children)
            {
                if (element is GridViewRow)
                    (element as GridViewRow).Refresh();
                else if (element is GridViewGroup)
                    (element as GridViewGroup).RefreshRows();
            }
        }

        /// <summary>
        /// A full render: no subgroup to start from, nothing skipped, no limit on lines.
        /// </summary>
        internal int Render()
        {
            return this.Render(null, 0, int.MaxValue);
        }

        /// <summary>
        /// Returns the number of lines it accounts for, including its own header. oSubGroup names
        /// the subgroup to start from, iSkip is the number of lines to pass over, and iMax is the
        /// most lines to render.
        /// </summary>
        internal int Render(GridViewGroup oSubGroup, int iSkip, int iMax)
        {

            int iRenderCount = 0;

            // Stored so OnApplyTemplate can repeat this call if the template is not applied yet.
            this._renderParams = new object[] {oSubGroup, iSkip, iMax};

            StackPanel oRowsElement = (StackPanel)GetTemplateChild("GroupRowsContainer");

            if (oRowsElement != null)
            {
                oRowsElement.Children.Clear();

                UIElement expandButton = (UIElement)GetTemplateChild("ExpandButton");
                expandButton.Visibility = this.IsExpanded ? Visibility.Collapsed : Visibility.Visible;

                UIElement collapseButton = (UIElement)GetTemplateChild("CollapseButton");
                collapseButton.Visibility = this.IsExpanded ? Visibility.Visible : Visibility.Collapsed;
            }
            // Stays null when the template has no container, and later calls then take the
            // counting branch below.
            this._rows = oRowsElement;

            iRenderCount++; // header

            if (oRowsElement != null)
            {
                if (this.IsExpanded)
                {
                    if (this.Groups.Count > 0)
                    {
                        int group_index = 0;
                        // A request to start at this group itself means starting at the top.
                        if (oSubGroup == this)
                            oSubGroup = null;
                        // Jumps to the first child group that is, or contains, the requested
                        // subgroup. Earlier children are not looked at or rendered.
                        if (oSubGroup != null)
                        {
                            // Quick search for subgroup start.
                            while ((group_index < this.Groups.Count) && !oSubGroup.IsDescendantOf(this.Groups[group_index]))
                                group_index++;
                        }
                        while ((group_index < this.Groups.Count) && (iRenderCount < iMax))
                        {
                            GridViewGroup oGroup = this.Groups[group_index];
                            int iGroupCount = oGroup.RenderCount;
                            // A child that lies wholly within the skip range is passed over. For
                            // example, with iSkip 5 and children counting 3 and 4 lines, the first
                            // is skipped (iSkip becomes 2), and the second renders from its offset
                            // 2.
                            if (iGroupCount > iSkip)
                            {
                                // The child gets only the budget that is left, and its returned
                                // count is added to this group's total.
                                iRenderCount += oGroup.Render(oSubGroup, iSkip, iMax - iRenderCount);
                                // The child is passed to Visual.DetachFromVisualTree before it is
                                // added here, because a Silverlight element can have only one
                                // parent panel.
                                Visual.DetachFromVisualTree(oGroup);
                                oRowsElement.Children.Add(oGroup);
                                // Once the first child has rendered, the start subgroup and skip
                                // are used up. Every later child renders from its top.
                                oSubGroup = null;
                                iSkip = 0;
                            }
                            else
                            {
                                iSkip -= iGroupCount;
                            }
                            group_index++;
                        }
                    }
                    else
                    {
                        if (iSkip < this.RowIndices.Count)
                        {
                            // One line of the budget belongs to the header, so at most iMax - 1
                            // rows are rendered. With 10 rows, iSkip 2 and iMax 4, rows 2, 3 and 4
                            // are built and the method returns 4.
                            for (int iRowIdx = iSkip; iRowIdx < this.RowIndices.Count && (iRowIdx - iSkip) < (iMax - 1) ; iRowIdx++)
                            {
                                // A row index past the end of the item list builds no row, but
                                // still counts toward the total on the next line.
                                if (OwningGrid._itemsList != null && OwningGrid._itemsList.Count > this.RowIndices[iRowIdx])
                                {
                                    GridViewRow oRow = new GridViewRow(OwningGrid);
                                    oRow.OwningGroup = this;
                                    oRow.DataContext = OwningGrid._itemsList[this.RowIndices[iRowIdx]];
                                    oRowsElement.Children.Add(oRow);
                                    oRow.Render();
                                }
                                iRenderCount++;
                            }
                        }
                    }

                    oRowsElement.Visibility = Visibility.Visible;
                }
                else
                {
                    // A collapsed group hides its container and drops its rendered rows, so only
                    // the header remains.
                    oRowsElement.Visibility = Visibility.Collapsed;
                    this._rows.Children.Clear();
                }
            }
            else if (this.IsExpanded)
            {
                // Without a template the count is estimated. Each subgroup counts as 1 plus its
                // rows and direct subgroups when expanded, and a group without subgroups counts
                // its rows.
                int iItemCount = 0;
                if (this.Groups.Count > 0)
                {
                    foreach (GridViewGroup group in this.Groups)
                    {
                        iItemCount += (1 + (group.IsExpanded ? group.RowIndices.Count + group.Groups.Count : 0));
                    }
                } else
                    iItemCount += this.RowIndices.Count;
                // The estimate is capped at iMax and reduced by iSkip. A group with 10 rows, iSkip
                // 2 and iMax 5 returns 1 + 5 - 2 = 4.
                iRenderCount += Math.Min(iItemCount, iMax) - iSkip;
            }

            return iRenderCount;
        }

        /// <summary>
        /// Requires an earlier Render that found the rows container, because _rows is read without
        /// a check. The width passes down to every row and nested group.
        /// </summary>
        internal void SetColumnWidth(GridViewColumn oColumn, double width, System.Windows.GridUnitType unitType)
        {
            foreach (UIElement element in this._rows.Children)
            {
                if (element is GridViewRow)
                    (element as GridViewRow).SetColumnWidth(oColumn, width, unitType);
                else if (element is GridViewGroup)
                    (element as GridViewGroup).SetColumnWidth(oColumn, width, unitType);
            }
        }

        List<int> _rowIndices;
        List<GridViewGroup> _groups;

    }
}
