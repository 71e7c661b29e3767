namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using ComponentArt.Silverlight.DataVisualization.Common;

    /// <summary>
    /// Represents a node in a Treemap
    /// </summary>
    public class TreeMapNode : FrameworkElement
    {
        /// <summary>
        /// Value Property
        /// </summary>
        public static readonly DependencyProperty ValueProperty
            = DependencyProperty.Register("Value", typeof(double), typeof(TreeMapNode),
            new PropertyMetadata(new PropertyChangedCallback(OnValueChanged)));

        /// <summary>
        /// Background Value Property
        /// </summary>
        public static readonly DependencyProperty BackgroundValueProperty
            = DependencyProperty.Register("BackgroundValue", typeof(double), typeof(TreeMapNode),
            new PropertyMetadata(double.NaN, new PropertyChangedCallback(OnBackgroundValueChanged)));

        /// <summary>
        /// Brush Property
        /// </summary>
        public static readonly DependencyProperty BrushProperty
            = DependencyProperty.Register("Brush", typeof(Brush), typeof(TreeMapNode),
            new PropertyMetadata(new PropertyChangedCallback(OnBrushChanged)));

        /// <summary>
        /// Group Property
        /// </summary>
        public static readonly DependencyProperty GroupProperty
            = DependencyProperty.Register("Group", typeof(string), typeof(TreeMapNode),
            new PropertyMetadata(new PropertyChangedCallback(OnGroupChanged)));

        /// <summary>
        /// Count Property
        /// </summary>
        public static readonly DependencyProperty CountProperty
                     = DependencyProperty.Register(
            "Count", typeof(int), typeof(TreeMapNode),
            new PropertyMetadata(new PropertyChangedCallback(OnCountChanged)));

        /// <summary>
        /// Highlighted Property
        /// </summary>
        public static readonly DependencyProperty HighlightedProperty
                     = DependencyProperty.Register(
            "Highlighted", typeof(bool), typeof(TreeMapNode),
            new PropertyMetadata(new PropertyChangedCallback(OnHighlightedChanged)));


        private Rect rect;
        private Rectangle rectangle;

        /// <summary>
        /// initializes a new instance of the <see cref="TreeMapNode"/> class.
        /// </summary>
        public TreeMapNode()
        {
            // Children always exists, so the recursive methods never see a null collection on a
            // node built here.
            this.Children = new TreeMapNodeCollection();
        }

        /// <summary>
        /// Gets or sets the value of the node.
        /// </summary>
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// On Value Changed.
        /// </summary>
        /// <param name="o">Dependency Object.</param>
        /// <param name="e">DependencyPropertyChanged Event Args.</param>
        private static void OnValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            TreeMapNode node = (TreeMapNode)o;
        }

        /// <summary>
        /// Gets or sets the background value of the node 
        /// different from the normal value which decides 
        /// the area of the node
        /// </summary>
        public double BackgroundValue
        {
            get { return (double)GetValue(BackgroundValueProperty); }
            set { SetValue(BackgroundValueProperty, value); }
        }

        /// <summary>
        /// On Background Value Changed.
        /// </summary>
        /// <param name="o">Dependency Object.</param>
        /// <param name="e">DependencyPropertyChanged Event Args.</param>
        private static void OnBackgroundValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            TreeMapNode node = (TreeMapNode)o;
        }

        /// <summary>
        /// Gets or sets the brush of the node.
        /// </summary>
        public Brush Brush
        {
            get { return (Brush)GetValue(BrushProperty); }
            set { SetValue(BrushProperty, value); }
        }

        /// <summary>
        /// On Brush Changed.
        /// </summary>
        /// <param name="o">Dependency Object.</param>
        /// <param name="e">DependencyPropertyChanged Event Args.</param>
        private static void OnBrushChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            TreeMapNode node = (TreeMapNode)o;
        }

        /// <summary>
        /// Gets or sets the the group of the node..
        /// </summary>
        public string Group
        {
            get { return (string)GetValue(GroupProperty); }
            set { SetValue(GroupProperty, value); }
        }

        /// <summary>
        /// On Group Changed.
        /// </summary>
        /// <param name="o">Dependency Object.</param>
        /// <param name="e">DependencyPropertyChanged Event Args.</param>
        private static void OnGroupChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            TreeMapNode node = (TreeMapNode)o;
        }


        /// <summary>
        /// Gets or sets the number of inner nodes
        /// </summary>
        public int Count
        {
            get { return (int)GetValue(CountProperty); }
            // Count is worked out by ComputeIndicesAndDepth, so it can only be set from inside the
            // assembly.
            internal set { SetValue(CountProperty, value); }
        }

        /// <summary>
        /// On Count Changed.
        /// </summary>
        /// <param name="o">Dependency Object.</param>
        /// <param name="e">DependencyPropertyChanged Event Args.</param>
        private static void OnCountChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            TreeMapNode node = (TreeMapNode)o;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the tree node is highlighted.
        /// </summary>
        public bool Highlighted
        {
            get { return (bool)GetValue(HighlightedProperty); }
            set { SetValue(HighlightedProperty, value); }
        }

        /// <summary>
        /// On Highlighted Changed.
        /// </summary>
        /// <param name="o">Dependency Object.</param>
        /// <param name="e">DependencyPropertyChanged Event Args.</param>
        private static void OnHighlightedChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            TreeMapNode node = (TreeMapNode)o;
            // Only a highlight change recolors at once; other property changes wait for the next
            // redraw.
            node.UpdateColor();
        }

        /// <summary>
        /// Gets the brush of the node, computing it when it is not set yet.
        /// </summary>
        public Brush ActualBrush
        {
            get
            {
                // A null Brush means the brush has not been computed yet, so it is computed on
                // first read. ComputeBrush may leave it null for a deep node without a parent.
                if (this.Brush == null)
                {
                    this.ComputeBrush();
                }
                return this.Brush;
            }
        }

        /// <summary>
        /// Gets the rectangle of the node.
        /// </summary>
        /// <returns>Node Rectangle.</returns>
        public Rect GetScreenRect()
        {
            return this.Rect;
        }

        /// <summary>
        /// Gets the
        /// rect of the node header.
        /// </summary>
        /// <returns>Returns HeaderScreen Rectangle.</returns>
        public Rect GetHeaderScreenRect()
        {
            // Zero means there is no header at all, so this returns Rect.Empty rather than a strip
            // with no height.
            if (this.HeaderHeight == 0.0)
            {
                return Rect.Empty;
            }
            Rect node = new Rect();
            node.X = this.Rect.X;
            node.Y = this.Rect.Y;
            node.Width = this.Rect.Width;
            node.Height = this.HeaderHeight;
            return node;
        }


        /// <summary>
        /// Gets the strings of the popup annotation for this node.
        /// </summary>
        /// <returns>Collection Strings.</returns>
        public Collection<string> GetPopupStrings()
        {
            if (this.TreeMap != null
                && this.TreeMap.PopupNodeAnnotation != null
                && this.TreeMap.PopupNodeAnnotation.Count > 0
                && this.InputData != null)
            {
                return this.TreeMap.PopupNodeAnnotation.GetStrings(this.InputData);
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// Gets or sets the depth of the node.
        /// </summary>
        public int Depth { get; set; }

        /// <summary>
        /// Gets or sets the Input Property for the control.
        /// </summary>
        public object InputData { get; set; }

        /// <summary>
        /// Gets or sets the parent node.
        /// </summary>
        public TreeMapNode ParentNode { get; set; }

        /// <summary>
        /// Gets all the children of a node like leaf nodes, etc.
        /// </summary>
        public TreeMapNodeCollection Children { get; private set; }


        /// <summary>
        /// Gets the path of the SubNode in the tree for displaying the path of the tree node in the tree map tips.
        /// </summary>
        public string Path
        {
            get
            {
                // Top-level groups (children of the root) start the path, so the unnamed root
                // never shows up in it.
                if (this.ParentNode == null || this.ParentNode.ParentNode == null)
                {
                    return this.Group;
                }
                else
                {
                    // For example, "Europe", then a separator, then "France". The separator comes
                    // from the tree map.
                    return this.ParentNode.Path + this.TreeMap.PathSeparator + this.Group;
                }
            }
        }

        /// <summary>
        /// Gets the formatted values along the path of the node.
        /// </summary>
        public string ValueText
        {
            get
            {
                if (this.ParentNode == null || this.ParentNode.ParentNode == null)
                {
                    return this.FormattedValue;
                }
                else
                {
                    return this.ParentNode.ValueText + this.TreeMap.PathSeparator + this.FormattedValue;
                }
            }
        }

        /// <summary>
        /// Gets or sets the level of this node.
        /// </summary>
        internal TreeMapLevel Level { get; set; }

        /// <summary>
        /// Gets or sets a reference to the TreeMap.
        /// </summary>
        internal TreeMap TreeMap { get; set; }

        /// <summary>
        /// Gets or sets the index of this node, as a child of the parent node.
        /// </summary>
        internal int Index { get; set; }

        /// <summary>
        /// Gets the formatted value of this node.
        /// </summary>
        internal string FormattedValue
        {
            get
            {
                // Up to five decimals with no trailing zeros, for example 2.5 gives "2.5" and 3.0
                // gives "3".
                return string.Format("{0:0.#####}", this.Value);
            }
        }

        /// <summary>
        /// Gets the datatemplate for this node.
        /// </summary>
        internal DataTemplate DataTemplate
        {
            get
            {
                if (this.Level == null)
                {
                    return null;
                }
                if (this.Level.DataTemplate != null)
                {
                    return this.Level.DataTemplate;
                }

                // Built-in annotation templates exist only for the first two levels; deeper levels
                // with no template return null.
                if (this.Level.ShowAnnotation)
                {
                    if (this.Level == this.TreeMap.Levels[0])
                    {
                        return this.TreeMap.firstLevelAnnotationTemplate;
                    }
                    if (this.Level == this.TreeMap.Levels[1])
                    {
                        // If level 0 already shows its own content, level 1 uses the shorter
                        // template; otherwise it uses the full one.
                        if (this.TreeMap.Levels[0].DataTemplate != null || this.TreeMap.Levels[0].ShowAnnotation)
                        {
                            return this.TreeMap.secondLevelAnnotationTemplate;
                        }
                        else
                        {
                            return this.TreeMap.secondLevelAnnotationTemplateFull;
                        }
                    }
                }
                return null;
            }
        }


        /// <summary>
        /// Gets a value indicating whether to display the node by it's level.
        /// </summary>
        internal bool Visible
        {
            get
            {
                return this.Level != null && this.Level.Visible;
            }
        }

        /// <summary>
        /// Just helper property to order the nodes decendly by absulute value..
        /// </summary>
        internal double AbsoluteValue { get; set; }


        /// <summary>
        /// Gets or Sets the node's rectangle in screen coordinates.
        /// </summary>
        public Rect Rect
        {
            get
            {
                return this.rect;
            }
            set
            {
                this.rect = value;
                // The header strip is taken from the top of the node, and the children are laid
                // out in the space below it. For example, a rect 100 high with a 20 high header
                // leaves an area 80 high starting 20 lower. The Min and Max keep this from going
                // negative on short nodes.
                double headerHeight = this.Level == null ? 0.0 : this.Level.HeaderHeight;
                Rect rect = new Rect()
                {
                    X = this.rect.X,
                    Y = this.rect.Y + Math.Min(headerHeight, this.rect.Height),
                    Width = this.rect.Width,
                    Height = Math.Max(0.0, this.rect.Height - headerHeight)
                };
                // Setting Rect lays out the whole subtree below this node, because each child's
                // Rect setter recurses.
                this.ComputeRectanglePartition(rect, this.Children);
            }
        }

        /// <summary>
        /// Recursively figures out Actual Values for the leaf nodes.
        /// </summary>
        internal void ComputeActualValue()
        {
            if (this.Children.Count == 0)
            {
                // Leaves weigh by magnitude, so negative values still get area in proportion to
                // their size.
                this.AbsoluteValue = Math.Abs(this.Value);
                return;
            }
            else
            {
                // the absolute value should be thought as the measure
                // of how much this node contributes to the sibling's treemap areas.
                // for a leaf node, it should the absolute value.
                // for non-leaf node, it should be the sum of the children nodes.
                this.AbsoluteValue = 0;
                // A parent's Value is the signed sum of its children, while its AbsoluteValue is
                // the sum of their magnitudes. For example, children of 3 and -2 give Value 1 and
                // AbsoluteValue 5.
                this.Value = 0;
                for (int i = 0; i < this.Children.Count; ++i)
                {
                    this.Children[i].ComputeActualValue();
                    this.Value += this.Children[i].Value;
                    this.AbsoluteValue += this.Children[i].AbsoluteValue;
                }
            }
        }

        /// <summary>
        /// Sorts nodes in a tree node so that they have decreasing absolute values.
        /// </summary>
        internal void SortNodes()
        {
            int cnt = this.Children.Count;
            if (cnt == 0)
            {
                return;
            }
            TreeMapNode[] nodes = new TreeMapNode[cnt];
            double[] keys = new double[cnt];
            for (int i = 0; i < cnt; ++i)
            {
                nodes[i] = this.Children[i];
                // Keys are negated so that Array.Sort, which sorts in ascending order, puts the
                // largest magnitudes first. Ties have no fixed order.
                keys[i] = -this.Children[i].AbsoluteValue;
            }
            Array.Sort(keys, nodes);

            this.Children.Clear();
            for (int i = 0; i < cnt; ++i)
            {
                // Each child's subtree is sorted before it is added back, so the whole tree ends
                // up sorted.
                nodes[i].SortNodes();
                this.Children.Add(nodes[i]);
            }
        }

        /// <summary>
        /// Compute child's index and depth of the child.
        /// </summary>
        /// <param name="treeMap">Object of TreeMap</param>
        internal void ComputeIndicesAndDepth(TreeMap treeMap)
        {
            int index = 0;
            this.TreeMap = treeMap;
            // A leaf counts itself as 1. A parent counts only the leaves under it.
            this.Count = (this.Children.Count > 0) ? 0 : 1;
            foreach (TreeMapNode child in this.Children)
            {
                child.Index = index++;
                child.Depth = this.Depth + 1;
                child.ComputeIndicesAndDepth(treeMap);
                this.Count += child.Count;
            }
        }

        /// <summary>
        /// Dump.
        /// </summary>
        /// <param name="depth">depth int.</param>
        internal void Dump(int depth)
        {
            string msg = "";
            for (int i = 0; i < depth; ++i)
            {
                msg += "  ";
            }
            if (this.Children != null)
            {
                for (int i = 0; i < this.Children.Count; ++i)
                {
                    this.Children[i].Dump(depth + 1);
                }
            }
        }

        /// <summary>
        /// Recursive function to compute the rectangle for each node.
        /// </summary>
        /// <param name="crect">
        /// The rectangle containing all the nodes in it.
        /// The nodes are sorted by absolute values.
        /// The rectangels are computed by an on-line algorithm.
        /// The inital iris is a horizontal partition of the containing rectangle.
        /// each iris is grown to look closer to a square.
        /// One needs to add the node that promises better squared iris each time
        /// recompute the iris... and recursively continuing for the second iris
        /// </param>
        /// <param name="nodes">The nodes to place in the rectangle.</param>
        internal void ComputeRectanglePartition(Rect crect, TreeMapNodeCollection nodes)
        {
            if (this.Children.Count == 0)
            {
                return;
            }

            // A single node gets the whole area. This also ends the recursion, so nodes is never
            // empty here.
            if (nodes.Count == 1)
            {
                nodes[0].Rect = crect;
                return;
            }

            // compute total value of the node set.
            double total = 0;
            for (int i = 0; i < nodes.Count; ++i)
            {
                total += nodes[i].AbsoluteValue;
            }
            // Nodes are split into two groups whose sums are as close as possible to half of the
            // total.
            double thres = total / 2; // trying to split into two



            TreeMapNodeCollection firstNodes = new TreeMapNodeCollection();
            TreeMapNodeCollection secondNodes = new TreeMapNodeCollection();

            double sum1 = nodes[0].AbsoluteValue; // first iris total absolute value
            double sum2 = 0; // second iris total absolute value
            // The first group always has at least one node. The loop stops before the last node,
            // so the second group also always gets at least one.
            firstNodes.Add(nodes[0]); // put at least one node in the first iris.

            int next = 1;
            for (; next < nodes.Count - 1; ++next)
            {
                // The scan stops at the first node that would move the sum further from half. For
                // example, with 5, 3, 2 and 2, the total is 12, so half is 6. Adding 3 to 5 gives
                // a distance of 2, up from 1, so only 5 goes in the first group.
                if (Math.Abs((sum1 + nodes[next].AbsoluteValue) - thres) > Math.Abs(sum1 - thres))
                {
                    // including this node brings the cumulative sum further away from the threadhold
                    break;
                }

                sum1 += nodes[next].AbsoluteValue;
                firstNodes.Add(nodes[next]);
            }

            // put the remaining nodes in the second iris
            while (next < nodes.Count)
            {
                sum2 += nodes[next].AbsoluteValue;
                secondNodes.Add(nodes[next]);
                ++next;
            }

            // This is the share of the area for the first group. If every value is zero, it is
            // NaN, so neither part is drawn.
            double portion = sum1 / (sum1 + sum2);

            Rect rect1 = Rect.Empty;
            Rect rect2 = Rect.Empty;

            // Gap comes from the level at this node's depth. Levels must hold an entry for every
            // depth that has children.
            int gap = this.TreeMap.Levels[this.Depth].Gap;
            // The cut runs across the longer side, so the parts stay closer to squares.
            if (crect.Width > crect.Height)
            {
                // split left-right
                double width1 = Math.Round(crect.Width * portion - gap * 0.5);
                double width2 = crect.Width - width1 - gap;

                // A part with no width stays Rect.Empty and is skipped, so its nodes get no new
                // Rect.
                if (width1 > 0)
                {
                    rect1 = new Rect(crect.Left, crect.Top, width1, crect.Height);
                }
                if (width2 > 0)
                {
                    rect2 = new Rect(crect.Left + width1 + gap, crect.Top, width2, crect.Height);
                }
            }
            else
            {
                // split top-bottom
                double height1 = Math.Round(crect.Height * portion - gap * 0.5);
                double height2 = crect.Height - height1 - gap;

                if (height1 > 0)
                {
                    rect1 = new Rect(crect.Left, crect.Top, crect.Width, height1);
                }
                if (height2 > 0)
                {
                    rect2 = new Rect(crect.Left, crect.Top + height1 + gap, crect.Width, height2);
                }
            }

            if (!rect1.IsEmpty)
            {
                this.ComputeRectanglePartition(rect1, firstNodes);
            }
            if (!rect2.IsEmpty)
            {
                this.ComputeRectanglePartition(rect2, secondNodes);
            }
        }

        /// <summary>
        /// Update Node color.
        /// </summary>
        private void UpdateColor()
        {
            // No rectangle exists before CreateVisual has run, so only the brush is left alone
            // until then.
            if (this.rectangle == null)
            {
                return;
            }
            this.ComputeBrush();
            this.rectangle.Fill = this.Brush;
        }

        /// <summary>
        /// Gets the header height of the rectangle.
        /// </summary>
        private double HeaderHeight
        {
            get
            {
                if (this.Level != null && this.Level.HeaderTemplate != null)
                {
                    // The header is only counted when the level has a header template, and it
                    // never exceeds the node's height.
                    return Math.Min(this.Rect.Height, this.Level.HeaderHeight);
                }
                return 0.0;
            }
        }


        /// <summary>
        /// Creates the visual for the tree map node.
        /// </summary>
        /// <param name="targetCanvas">Canvase Obect.</param>
        internal void CreateVisual(Canvas targetCanvas)
        {
            double headerHeight = this.HeaderHeight;

            // Positions are relative to the parent, because each child is drawn on its parent's
            // own canvas.
            double left = (this.rect.Left - (this.ParentNode == null ? 0 : this.ParentNode.Rect.Left));
            double top = (this.rect.Top - (this.ParentNode == null ? 0 : this.ParentNode.Rect.Top));
            Rect rect = this.Rect;

            //Render Header

            if (headerHeight > 0)
            {
                FrameworkElement header = this.Level.HeaderTemplate.LoadContent() as FrameworkElement;
                header.Width = rect.Width;
                header.Height = Math.Min(rect.Height, headerHeight);
                header.SetValue(Canvas.LeftProperty, left);
                header.SetValue(Canvas.TopProperty, top);
                targetCanvas.Children.Add(header);

                // A group node has no data of its own, so the header borrows the first data found
                // by walking down the first children.
                if (this.InputData == null)
                {
                    TreeMapNode child = this;
                    while (child.Children.Count > 0 && child.InputData == null)
                    {
                        child = child.Children[0];
                    }
                    this.InputData = child.InputData;
                }
                header.DataContext = new TreeMapNodeContext { Node = this };
            }


            Grid grid = new Grid();
            targetCanvas.Children.Add(grid);
            grid.Width = rect.Width;
            grid.Height = Math.Max(0.0, rect.Height);
            grid.SetValue(Canvas.LeftProperty, left);
            grid.SetValue(Canvas.TopProperty, top);
            this.ComputeBrush();

            bool smallSize = (rect.Width < 70) || (rect.Height < 20);
            bool hasChildren = (this.Children != null) && (this.Children.Count > 0);

            // First draw the background color under the child nodes
            if (this.Brush != null)
            {
                // Leaves get their filled rectangle here. A parent's color comes only from its
                // children.
                if (this.Children == null || this.Children.Count == 0)
                {
                    this.rectangle = new Rectangle { Fill = this.Brush };
                    this.rectangle.Margin = new Thickness(0, headerHeight, 0, 0);
                    grid.Children.Add(this.rectangle);
                }
            }

            // Draw the child nodes only if non-leaf
            if (this.Children != null && this.Children.Count > 0)
            {
                Canvas canvas = new Canvas();
                foreach (TreeMapNode child in this.Children)
                {
                    child.CreateVisual(canvas);
                }
                if (canvas.Children.Count > 0)
                {
                    grid.Children.Add(canvas);
                }
            }

            // Small nodes get only their fill, with no annotation or template. The rectangle is
            // added here only for leaves without a brush.
            if (smallSize)
            {
                if (!hasChildren && this.Brush == null)
                {
                    this.rectangle = new Rectangle { Fill = this.Brush };
                    this.rectangle.Margin = new Thickness(0, headerHeight, 0, 0);
                    grid.Children.Add(this.rectangle);
                }
                return;
            }

            // When an annotation is set for the level, it takes the place of the data template
            // even for parent nodes, and parents get no text.
            if (this.Level != null && this.Level.NodeAnnotation != null && this.Level.NodeAnnotation.Count > 0)
            {
                if (!hasChildren)
                {
                    TextBlock annotationText = this.Level.NodeAnnotation.GetTextBlock(this.InputData, rect.Width);
                    annotationText.Margin = new Thickness(0, headerHeight, 0, 0);
                    grid.Children.Add(annotationText);
                }
                return;
            }

            // Then draw the custom data template

            DataTemplate dataTemplate = this.DataTemplate;
            if (dataTemplate != null)
            {
                if (smallSize)
                {
                    this.rectangle = new Rectangle { Fill = this.Brush };
                    this.rectangle.Margin = new Thickness(0, headerHeight, 0, 0);
                    grid.Children.Add(this.rectangle);
                    return;
                }
                FrameworkElement templateElement = dataTemplate.LoadContent() as FrameworkElement;
                if (templateElement != null)
                {
                    templateElement.Margin = new Thickness(0, headerHeight, 0, 0);
                    grid.Children.Add(templateElement);
                }
                grid.DataContext = this;
            }
        }

        private void AnnotationSizeChanged(object sender, SizeChangedEventArgs e)
        {
            FrameworkElement textBlock = sender as FrameworkElement;
            Size size = e.NewSize;

            if (size.Width > this.rect.Width || size.Height > this.rect.Height)
            {
                textBlock.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Calculates the brush for this node, based on its background value, depth, index, and value.
        /// </summary>
        private void ComputeBrush()
        {
            Color clr = Colors.Transparent;
            // Value-based color is used only when the level has mappings and a BackgroundValue is
            // set. NaN, the default, means it is not set.
            if (this.Level != null && this.Level.ValueToBackgroundColorMapping.Count > 0 && !double.IsNaN(this.BackgroundValue))
            {
                // changed so that value coloring mappings can be used to provide an individual mappings for each level.
                // we ensure that their minimum and maximum numbers are right by setting them on the fly.
                this.Level.ValueToBackgroundColorMapping.MinimumValue = this.Level.TreeMap.BackgroundValueMinimum;
                this.Level.ValueToBackgroundColorMapping.MaximumValue = this.Level.TreeMap.BackgroundValueMaximum;
                clr = this.Level.ValueToBackgroundColorMapping.GetColorForValue(BackgroundValue);
            }
            else
            {
                // Nodes at depth 3 and below share their parent's brush, so all of a group's cells
                // match. Highlighting is not applied to these.
                if (this.Depth >= 3)
                {
                    // deeper nodes take the brush of the parent node
                    if (this.ParentNode != null)
                    {
                        this.ParentNode.ComputeBrush();
                        this.Brush = this.ParentNode.Brush;
                        return;
                    }
                    this.Brush = null;
                    return;
                }

                // compute color using palette
                if (this.TreeMap == null || this.TreeMap.PaletteColors == null)
                {
                    clr = Colors.Transparent;
                }
                else if (this.Depth == 1)
                {
                    // The palette is indexed by the sibling index, so it needs at least as many
                    // colors as there are top-level groups.
                    clr = this.TreeMap.PaletteColors[this.Index];
                }
                else if (this.Depth == 2)
                {
                    clr = this.TreeMap.PaletteColors[this.ParentNode.Index];
                    // brightness is a value between -1 and 1, 0 means no change
                    clr = ColorShift.ShiftBrightness(clr, -0.3 + 0.6 * this.Index / this.ParentNode.Children.Count);
                }
                if (this.Highlighted)
                {
                    // Highlighting lightens the computed color, whether it came from the palette
                    // or was left transparent.
                    clr = ColorShift.ShiftBrightness(clr, 0.3);
                }
            }
            this.Brush = new SolidColorBrush(clr);
        }

        /// <summary>
        /// <para>Gets the leaf node at the specified point.</para>
        /// </summary>
        /// <param name="point">The point to test.</param>
        /// <returns>The leaf node at the specified point.</returns>
        internal TreeMapNode GetLeafNodeAt(Point point)
        {
            // Edges are inclusive, so a point on a shared border hits the first sibling in order.
            if (this.rect.Left <= point.X && point.X <= this.rect.Right
             && this.rect.Top <= point.Y && point.Y <= this.rect.Bottom)
            {
                if (this.Children == null || this.Children.Count == 0)
                {
                    return this;
                }
                foreach (TreeMapNode node in this.Children)
                {
                    TreeMapNode leafNode = node.GetLeafNodeAt(point);
                    if (leafNode != null)
                    {
                        return leafNode;
                    }
                }
            }
            return null;
        }
    }

}
