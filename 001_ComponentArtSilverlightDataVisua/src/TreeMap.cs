/*
 * Draws grouped, numeric data as a tree map inside a Silverlight control. Each item of an
 * enumerable DataSource becomes a leaf under a TreeMapNode tree grouped by each level's GroupPath,
 * and that tree is laid out on a Canvas placed in the template's RootBorder. DataSource, ValuePath
 * and Levels changes rebuild the tree at once through ProcessDataSource, and
 * NodeBackgroundValuePath changes schedule a rebuild on the dispatcher. Size, palette and
 * visibility changes only redraw the existing tree through InvalidateTreeVisual, which keeps at
 * most one pending BuildVisual. Mouse overrides hit-test the root node to find the leaf under the
 * pointer, raise the node events and drive an optional DashboardPopup whose Tag records the node
 * it shows.
 */
namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using ComponentArt.Silverlight.DataVisualization;
    using System.Windows.Data;
    using ComponentArt.Silverlight.DataVisualization.Common;

    /// <summary>
    /// Implements IThemable and IPalettizable so the shared Theming and Palette helpers can act on
    /// it; the Theme, ThemeVariant and Palette callbacks and OnApplyTemplate are where those
    /// helpers are called.
    /// </summary>
    public class TreeMap : Control, IThemable, IPalettizable
    {
        #region Events

        /// <summary>
        /// The enter and leave events are raised from OnMouseEnter and OnMouseLeave, and also from
        /// HandlePopupAt when the pointer moves from one leaf to another, so handlers see them
        /// without the pointer crossing the control's edge.
        /// </summary>
        public event EventHandler<TreeMapNodeEventArgs> MouseEnterTreeMapNode;
        public event EventHandler<TreeMapNodeEventArgs> MouseLeaveTreeMapNode;
        public event EventHandler<TreeMapNodeEventArgs> MouseMoveOverTreeMapNode;
        public event EventHandler<TreeMapNodeEventArgs> MouseLeftButtonDownAtTreeMapNode;
        public event EventHandler<TreeMapNodeEventArgs> MouseLeftButtonUpAtTreeMapNode;
        public event EventHandler<TreeMapNodeEventArgs> MouseRightButtonDownAtTreeMapNode;
        public event EventHandler<TreeMapNodeEventArgs> MouseRightButtonUpAtTreeMapNode;

        #endregion

        /// <summary>
        /// Last valid render size. It stays Size.Empty until a SizeChanged or a switch to Visible
        /// supplies one, and BuildVisual draws nothing while it is empty.
        /// </summary>
        private Size size = Size.Empty;


        public TreeMap()
            : base()
        {
            this.DefaultStyleKey = typeof(TreeMap);
            // SizeChanged is hooked first so no resize that arrives after construction is missed.
            this.SizeChanged += new SizeChangedEventHandler(this.TreeMap_SizeChanged);
            // Assigning Levels runs OnLevelsChanged, but ProcessDataSource returns at once here
            // because DataSource is still null.
            this.Levels = new TreeMapLevelCollection { TreeMap = this };
            // The container exists before any template is applied; OnApplyTemplate adds it to the
            // template's RootGrid.
            this.LevelMembersContainer = new Grid();
            // The default popup templates must be loaded before any mouse event, since
            // HandlePopupAt falls back to them.
            this.LoadDefaultTemplates();


            // Subscribing the control's own highlight handlers means the enter and leave events
            // are never null on a new instance, so the null checks in the mouse overrides pass
            // unless these handlers are removed.
            this.MouseEnterTreeMapNode += new EventHandler<TreeMapNodeEventArgs>(this.TreeMap_MouseEnterTreeMapNode);
            this.MouseLeaveTreeMapNode += new EventHandler<TreeMapNodeEventArgs>(this.TreeMap_MouseLeaveTreeMapNode);

            // The handler is attached to the collection created above; a collection assigned later
            // through the Levels setter does not get this subscription.
            this.Levels.CollectionChanged += new NotifyCollectionChangedEventHandler(this.Levels_CollectionChanged);

            // Binds InternalVisibility to Visibility so the control hears its own show and hide
            // changes.
            this.SetupInternalVisibility();
        }

        /// <summary>
        /// Re-stamps the TreeMap back-reference on every level after any change, so added levels
        /// get it and existing ones keep it; the event arguments are not read.
        /// </summary>
        private void Levels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (TreeMapLevel level in this.Levels)
            {
                level.TreeMap = this;
            }
        }

        /// <summary>
        /// Clears the highlight on the node being left; the null check covers a leave raised while
        /// no node was tracked.
        /// </summary>
        private void TreeMap_MouseLeaveTreeMapNode(object sender, TreeMapNodeEventArgs e)
        {
            if (e.TreeMapNode != null)
            {
                e.TreeMapNode.Highlighted = false;
            }
        }

        /// <summary>
        /// Sets the highlight on the entered node. OnMouseEnter can raise the event with a null
        /// node when the pointer is over no leaf, which the check ignores.
        /// </summary>
        private void TreeMap_MouseEnterTreeMapNode(object sender, TreeMapNodeEventArgs e)
        {
            if (e.TreeMapNode != null)
            {
                e.TreeMapNode.Highlighted = true;
            }
        }

        /// <summary>
        /// Reads the five default templates by key from an embedded resource dictionary; a missing
        /// key leaves its field null through the as cast.
        /// </summary>
        private void LoadDefaultTemplates()
        {
            ResourceDictionary d = Utils.LoadFromEmbededResources("TreeMap.DefaultDataTemplates.xaml") as ResourceDictionary;

            // The popup index and value defaults are used by HandlePopupAt when PopupIndexTemplate
            // or PopupValueTemplate is unset.
            this.firstLevelAnnotationTemplate = d[ "FirstLevelAnnotation" ] as DataTemplate;
            this.secondLevelAnnotationTemplate = d[ "SecondLevelAnnotation" ] as DataTemplate;
            this.secondLevelAnnotationTemplateFull = d[ "SecondLevelAnnotationFull" ] as DataTemplate;
            this.dataPointPopupIndexTemplate = d[ "DataPointPopupIndex" ] as DataTemplate;
            this.dataPointPopupTemplate = d[ "DataPointPopup" ] as DataTemplate;
        }

        /// <summary>
        /// Keeps only finite, positive sizes. A zero, infinite or NaN width or height leaves the
        /// last good size in place and starts no redraw.
        /// </summary>
        private void TreeMap_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Size newSize = e.NewSize;
            if (newSize.Width > 0.0 && !double.IsInfinity(newSize.Width) && !double.IsNaN(newSize.Width) && newSize.Height > 0.0 && !double.IsInfinity(newSize.Height) && !double.IsNaN(newSize.Height))
            {
                // Only the visual is invalidated, because resizing changes the layout rectangles
                // but not the grouping of the tree.
                this.size = newSize;
                this.InvalidateTreeVisual();
            }
        }


        /// <summary>
        /// Builds the tree only after the template parts are known, so a DataSource set earlier is
        /// processed again here.
        /// </summary>
        public override void OnApplyTemplate()
        {
            Licensing.VerifyLicense(this);

            // The effective palette is worked out before the tree is built, so the first redraw
            // already has colors to use.
            Palette.UpdateEffectivePalette(this);
            base.OnApplyTemplate();
            // The template must contain a Grid named RootGrid, since the cast result is used
            // without a null check.
            Grid rootGrid = this.GetTemplateChild("RootGrid") as Grid;
            rootGrid.Children.Add(this.LevelMembersContainer);
            // RootBorder may be null; BuildVisual then skips drawing while the tree stays built.
            this.RootBorder = this.GetTemplateChild("RootBorder") as Border;

            this.Popup = this.GetTemplateChild("Popup") as DashboardPopup;

            // A popup is optional in the template. The mouse handlers check Popup for null.
            if (this.Popup != null)
            {
                this.Popup.Hide();
            }

            // ProcessDataSource ends by scheduling BuildVisual, which needs RootBorder, so it runs
            // after the parts are fetched.
            this.ProcessDataSource();
        }


        /// <summary>
        /// Unlike the other overrides, the enter event is raised even when no leaf is under the
        /// pointer, with a null node.
        /// </summary>
        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            if (this.MouseEnterTreeMapNode != null)
            {
                // RootMapNode is null until a tree has been built, so hit-testing is skipped and
                // the node stays null.
                TreeMapNode node = this.RootMapNode != null ? this.RootMapNode.GetLeafNodeAt(e.GetPosition(this)) : null;
                this.MouseEnterTreeMapNode(this, new TreeMapNodeEventArgs(node, e));
            }

            // HandlePopupAt compares the hit node with Popup.Tag and can raise enter again for the
            // same node when the popup was not tracking it yet.
            if (this.EnablePopup)
            {
                this.HandlePopupAt(e.GetPosition(this), e);
            }
        }


        /// <summary>
        /// A node leave is raised here only when a popup exists and is tracking a node, because
        /// Popup.Tag is the only record of the node under the pointer.
        /// </summary>
        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            if (this.MouseLeaveTreeMapNode != null && this.Popup != null && this.Popup.Tag != null)
            {
                this.MouseLeaveTreeMapNode(this, new TreeMapNodeEventArgs(this.Popup.Tag as TreeMapNode, e));
            }

            // Clearing Tag makes the next HandlePopupAt treat any leaf as newly entered, so the
            // popup content is rebuilt on return.
            if (this.Popup != null)
            {
                this.Popup.Tag = null;
                this.Popup.Hide();
            }
        }


        /// <summary>
        /// The move event is raised only over a leaf; movement over gaps or borders raises nothing.
        /// </summary>
        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (this.MouseMoveOverTreeMapNode != null)
            {
                TreeMapNode node = this.RootMapNode != null ? this.RootMapNode.GetLeafNodeAt(e.GetPosition(this)) : null;
                if (node != null)
                {
                    this.MouseMoveOverTreeMapNode(this, new TreeMapNodeEventArgs(node, e));
                }
            }

            // The popup is re-evaluated on every move so it follows the pointer from leaf to leaf.
            if (this.EnablePopup)
            {
                this.HandlePopupAt(e.GetPosition(this), e);
            }
        }


        /// <summary>
        /// Each button override works the same way: hit-test, and raise the node event only when a
        /// leaf is found.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            if (this.MouseLeftButtonDownAtTreeMapNode != null)
            {
                TreeMapNode node = this.RootMapNode != null ? this.RootMapNode.GetLeafNodeAt(e.GetPosition(this)) : null;
                if (node != null)
                {
                    this.MouseLeftButtonDownAtTreeMapNode(this, new TreeMapNodeEventArgs(node, e));
                }
            }
        }


        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            if (this.MouseLeftButtonUpAtTreeMapNode != null)
            {
                TreeMapNode node = this.RootMapNode != null ? this.RootMapNode.GetLeafNodeAt(e.GetPosition(this)) : null;
                if (node != null)
                {
                    this.MouseLeftButtonUpAtTreeMapNode(this, new TreeMapNodeEventArgs(node, e));
                }
            }
        }

        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonDown(e);

            if (this.MouseRightButtonDownAtTreeMapNode != null)
            {
                TreeMapNode node = this.RootMapNode != null ? this.RootMapNode.GetLeafNodeAt(e.GetPosition(this)) : null;
                if (node != null)
                {
                    this.MouseRightButtonDownAtTreeMapNode(this, new TreeMapNodeEventArgs(node, e));
                }
            }
        }


        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);

            if (this.MouseRightButtonUpAtTreeMapNode != null)
            {
                TreeMapNode node = this.RootMapNode != null ? this.RootMapNode.GetLeafNodeAt(e.GetPosition(this)) : null;
                if (node != null)
                {
                    this.MouseRightButtonUpAtTreeMapNode(this, new TreeMapNodeEventArgs(node, e));
                }
            }
        }


        /// <summary>
        /// Tracks the leaf under the pointer in Popup.Tag, raises leave and enter when that leaf
        /// changes, and shows the popup at the new leaf's centre. Without a tree or popup it does
        /// nothing, so no enter or leave is raised from here.
        /// </summary>
        private void HandlePopupAt(Point point, MouseEventArgs e)
        {
            if (this.RootMapNode == null || this.Popup == null)
            {
                return;
            }

            TreeMapNode node = this.RootMapNode.GetLeafNodeAt(point);

            // The static Equals also treats two nulls as equal, so moving across empty space from
            // empty space raises nothing.
            if (!Equals(node, this.Popup.Tag))
            {
                // The leave goes to the previously tracked node and the enter to the new one, in
                // that order, so the highlight moves without two nodes lit at once.
                if (this.Popup.Tag is TreeMapNode && this.MouseLeaveTreeMapNode != null)
                {
                    this.MouseLeaveTreeMapNode(this, new TreeMapNodeEventArgs(this.Popup.Tag as TreeMapNode, e));
                }

                if (node != null && this.MouseEnterTreeMapNode != null)
                {
                    this.MouseEnterTreeMapNode(this, new TreeMapNodeEventArgs(node, e));
                }
            }

            // Popup.Tag is cleared when the pointer is over no node, and the popup is hidden.
            if (node == null)
            {
                this.Popup.Tag = null;
                this.Popup.Hide();
                return;
            }

            // The popup anchors at the centre of the node rectangle; for Rect(10, 20, 100, 40), x
            // = 10 + 50 = 60 and y = 20 + 20 = 40.
            double x = node.Rect.Left + (node.Rect.Width * 0.5);
            double y = node.Rect.Top + (node.Rect.Height * 0.5);


            // Content is rebuilt only when the tracked node changes; moves within the same leaf
            // keep the popup as it is.
            if (this.Popup.Tag != node)
            {
                // A template set by the caller wins; otherwise the embedded default loaded in the
                // constructor is used.
                if (this.PopupIndexTemplate != null)
                {
                    this.Popup.IndexTemplate = this.PopupIndexTemplate;
                }
                else
                {
                    this.Popup.IndexTemplate = this.dataPointPopupIndexTemplate;
                }

                this.Popup.Index = new TreeMapNodeContext { Node = node };

                // A non-empty PopupNodeAnnotation replaces the value template and the node context
                // with strings drawn from the node's input item.
                if (this.PopupNodeAnnotation != null && this.PopupNodeAnnotation.Count > 0)
                {
                    this.Popup.ValueTemplate = this.PopupNodeAnnotation.GetTextBlockTemplate(0.0);
                    // When the node has no input item, Popup.Value keeps whatever the previous
                    // node put there.
                    if (node.InputData != null)
                    {
                        this.Popup.Value = this.PopupNodeAnnotation.GetStrings(node.InputData);
                    }
                }
                else
                {
                    if (this.PopupValueTemplate != null)
                    {
                        this.Popup.ValueTemplate = this.PopupValueTemplate;
                    }
                    else
                    {
                        this.Popup.ValueTemplate = this.dataPointPopupTemplate;
                    }

                    this.Popup.Value = new TreeMapNodeContext { Node = node };
                }

                // Tag is set before Show, so the next move over the same leaf finds the node
                // already tracked.
                this.Popup.Tag = node;
                this.Popup.Show(this, new Point(x, y));
            }

        }

        public bool HighlightTreeNodeOnHover
        {
            get
            {
                return (bool)this.GetValue(TreeMap.HighlightTreeNodeOnHoverProperty);
            }
            set
            {
                this.SetValue(TreeMap.HighlightTreeNodeOnHoverProperty, value);
            }
        }

        /// <summary>
        /// Defaults to true; its change callback does nothing, so a new value takes effect only
        /// where other code reads the property.
        /// </summary>
        public static readonly DependencyProperty HighlightTreeNodeOnHoverProperty =
            DependencyProperty.Register("HighlightTreeNodeOnHover", typeof(bool), typeof(TreeMap), new PropertyMetadata(((bool)true), new PropertyChangedCallback(TreeMap.OnHighlightTreeNodeOnHoverChanged)));

        private static void OnHighlightTreeNodeOnHoverChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        }

        public object DataSource
        {
            get
            {
                return (object)this.GetValue(TreeMap.DataSourceProperty);
            }
            set
            {
                this.SetValue(TreeMap.DataSourceProperty, value);
            }
        }

        /// <summary>
        /// Setting DataSource rebuilds the tree at once rather than through the dispatcher queue.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource", typeof(object), typeof(TreeMap), new PropertyMetadata(new PropertyChangedCallback(TreeMap.OnDataSourceChanged)));

        private static void OnDataSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            TreeMap treeMap = (TreeMap)o;
            treeMap.ProcessDataSource();
        }

        public string ValuePath
        {
            get
            {
                return (string)this.GetValue(TreeMap.ValuePathProperty);
            }
            set
            {
                this.SetValue(TreeMap.ValuePathProperty, value);
            }
        }

        /// <summary>
        /// ValuePath names the public property whose value sizes each leaf; a change rebuilds the
        /// tree.
        /// </summary>
        public static readonly DependencyProperty ValuePathProperty =
            DependencyProperty.Register("ValuePath", typeof(string), typeof(TreeMap), new PropertyMetadata(new PropertyChangedCallback(TreeMap.OnValuePathChanged)));

        private static void OnValuePathChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            TreeMap treeMap = (TreeMap)o;
            treeMap.ProcessDataSource();
        }

        public TreeMapLevelCollection Levels
        {
            get
            {
                return (TreeMapLevelCollection)this.GetValue(TreeMap.LevelsProperty);
            }
            set
            {
                this.SetValue(TreeMap.LevelsProperty, value);
            }
        }

        /// <summary>
        /// Replacing the whole collection rebuilds the tree; edits inside the collection only
        /// re-stamp back-references through Levels_CollectionChanged.
        /// </summary>
        public static readonly DependencyProperty LevelsProperty =
            DependencyProperty.Register("Levels", typeof(TreeMapLevelCollection), typeof(TreeMap), new PropertyMetadata(new PropertyChangedCallback(TreeMap.OnLevelsChanged)));

        private static void OnLevelsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            TreeMap treeMap = (TreeMap)o;
            treeMap.ProcessDataSource();
        }

        public string PathSeparator
        {
            get
            {
                return (string)this.GetValue(TreeMap.PathSeparatorProperty);
            }
            set
            {
                this.SetValue(TreeMap.PathSeparatorProperty, value);
            }
        }

        /// <summary>
        /// Defaults to "/"; the change callback does nothing.
        /// </summary>
        public static readonly DependencyProperty PathSeparatorProperty =
            DependencyProperty.Register("PathSeparator", typeof(string), typeof(TreeMap), new PropertyMetadata("/", new PropertyChangedCallback(TreeMap.OnPathSeparatorChanged)));

        private static void OnPathSeparatorChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        }


        /// <summary>
        /// Defaults to true and is read on each mouse enter and move, so a change applies from the
        /// next mouse event.
        /// </summary>
        public bool EnablePopup
        {
            get
            {
                return (bool)this.GetValue(TreeMap.EnablePopupProperty);
            }
            set
            {
                this.SetValue(TreeMap.EnablePopupProperty, value);
            }
        }

        public static readonly DependencyProperty EnablePopupProperty =
            DependencyProperty.Register("EnablePopup", typeof(bool), typeof(TreeMap), new PropertyMetadata(true, new PropertyChangedCallback(TreeMap.OnEnablePopupChanged)));

        private static void OnEnablePopupChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        }

        
        public TreeMapAppearance Appearance
        {
            get
            {
                return (TreeMapAppearance)this.GetValue(TreeMap.AppearanceProperty);
            }
            set
            {
                this.SetValue(TreeMap.AppearanceProperty, value);
            }
        }

        /// <summary>
        /// The default TreeMapAppearance instance in the metadata is shared by every TreeMap that
        /// does not set its own.
        /// </summary>
        public static readonly DependencyProperty AppearanceProperty =
            DependencyProperty.Register("Appearance", typeof(TreeMapAppearance), typeof(TreeMap), new PropertyMetadata(new TreeMapAppearance(), new PropertyChangedCallback(TreeMap.OnAppearanceChanged)));

        private static void OnAppearanceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        }


        public DataTemplate PopupIndexTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(TreeMap.PopupIndexTemplateProperty);
            }
            set
            {
                this.SetValue(TreeMap.PopupIndexTemplateProperty, value);
            }
        }

        public static readonly DependencyProperty PopupIndexTemplateProperty =
            DependencyProperty.Register("PopupIndexTemplate", typeof(DataTemplate), typeof(TreeMap), new PropertyMetadata(new PropertyChangedCallback(TreeMap.OnPopupIndexTemplateChanged)));

        private static void OnPopupIndexTemplateChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        }


        public DataTemplate PopupValueTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(TreeMap.PopupValueTemplateProperty);
            }
            set
            {
                this.SetValue(TreeMap.PopupValueTemplateProperty, value);
            }
        }

        public static readonly DependencyProperty PopupValueTemplateProperty =
            DependencyProperty.Register("PopupValueTemplate", typeof(DataTemplate), typeof(TreeMap), new PropertyMetadata(new PropertyChangedCallback(TreeMap.OnPopupValueTemplateChanged)));

        private static void OnPopupValueTemplateChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        }


        public TreeMapNodeAnnotation PopupNodeAnnotation
        {
            get
            {
                return (TreeMapNodeAnnotation)this.GetValue(TreeMap.PopupNodeAnnotationProperty);
            }
            set
            {
                this.SetValue(TreeMap.PopupNodeAnnotationProperty, value);
            }
        }

        /// <summary>
        /// As with Appearance, the default annotation instance is shared by all TreeMaps that keep
        /// the default, and it starts empty, so the template path in HandlePopupAt is used until
        /// entries are added.
        /// </summary>
        public static readonly DependencyProperty PopupNodeAnnotationProperty =
            DependencyProperty.Register("PopupNodeAnnotation", typeof(TreeMapNodeAnnotation), typeof(TreeMap), new PropertyMetadata(new TreeMapNodeAnnotation(), new PropertyChangedCallback(TreeMap.OnPopupNodeAnnotationChanged)));

        private static void OnPopupNodeAnnotationChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        }



        public string NodeBackgroundValuePath
        {
            get
            {
                return (string)this.GetValue(TreeMap.NodeBackgroundValuePathProperty);
            }
            set
            {
                this.SetValue(TreeMap.NodeBackgroundValuePathProperty, value);
            }
        }

        /// <summary>
        /// A change schedules a deferred rebuild through InvalidateTreeStructure instead of calling
        /// ProcessDataSource directly.
        /// </summary>
        public static readonly DependencyProperty NodeBackgroundValuePathProperty =
            DependencyProperty.Register("NodeBackgroundValuePath", typeof(string), typeof(TreeMap), new PropertyMetadata(new PropertyChangedCallback(TreeMap.OnNodeBackgroundValuePathChanged)));

        /// <summary>
        /// The rebuild is needed because BuildTree reads each leaf's BackgroundValue through this
        /// path while attaching leaves.
        /// </summary>
        private static void OnNodeBackgroundValuePathChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            TreeMap treeMap = (TreeMap)o;
            treeMap.InvalidateTreeStructure();
        }


        /// <summary>
        /// BuildTree overwrites this value, and BackgroundValueMaximum below, on every rebuild with
        /// the range of the leaves' background values; the change callbacks do nothing.
        /// </summary>
        public double BackgroundValueMinimum
        {
            get
            {
                return (double)this.GetValue(TreeMap.BackgroundValueMinimumProperty);
            }
            set
            {
                this.SetValue(TreeMap.BackgroundValueMinimumProperty, value);
            }
        }

        public static readonly DependencyProperty BackgroundValueMinimumProperty =
            DependencyProperty.Register("BackgroundValueMinimum", typeof(double), typeof(TreeMap), new PropertyMetadata(new PropertyChangedCallback(TreeMap.OnBackgroundValueMinimumChanged)));

        private static void OnBackgroundValueMinimumChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        }


        public double BackgroundValueMaximum
        {
            get
            {
                return (double)this.GetValue(TreeMap.BackgroundValueMaximumProperty);
            }
            set
            {
                this.SetValue(TreeMap.BackgroundValueMaximumProperty, value);
            }
        }

        public static readonly DependencyProperty BackgroundValueMaximumProperty =
            DependencyProperty.Register("BackgroundValueMaximum", typeof(double), typeof(TreeMap), new PropertyMetadata(new PropertyChangedCallback(TreeMap.OnBackgroundValueMaximumChanged)));

        private static void OnBackgroundValueMaximumChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        }


        /// <summary>
        /// Set by ProcessDataSource to the freshly built root; assigning it from outside does not
        /// change what is drawn, which comes from RootMapNode.
        /// </summary>
        public TreeMapNode RootNode
        {
            get
            {
                return (TreeMapNode)this.GetValue(TreeMap.RootNodeProperty);
            }
            set
            {
                this.SetValue(TreeMap.RootNodeProperty, value);
            }
        }

        public static readonly DependencyProperty RootNodeProperty =
            DependencyProperty.Register("RootNode", typeof(TreeMapNode), typeof(TreeMap), new PropertyMetadata(new PropertyChangedCallback(TreeMap.OnRootNodeChanged)));

        private static void OnRootNodeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        }


        public string Theme
        {
            get
            {
                return (string)this.GetValue(TreeMap.ThemeProperty);
            }
            set
            {
                this.SetValue(TreeMap.ThemeProperty, value);
            }
        }

        public static readonly DependencyProperty ThemeProperty =
            DependencyProperty.Register("Theme", typeof(string), typeof(TreeMap), new PropertyMetadata(new PropertyChangedCallback(TreeMap.OnThemeChanged)));

        /// <summary>
        /// Theme and ThemeVariant both hand the control to Theming.UpdateTheme; neither rebuilds
        /// nor redraws the tree here.
        /// </summary>
        private static void OnThemeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            TreeMap us = (TreeMap)o;
            Theming.UpdateTheme(us);
        }


        public ThemeVariant? ThemeVariant
        {
            get
            {
                return (ThemeVariant?) this.GetValue(TreeMap.ThemeVariantProperty);
            }
            set
            {
                this.SetValue(TreeMap.ThemeVariantProperty, value);
            }
        }

        public static readonly DependencyProperty ThemeVariantProperty =
            DependencyProperty.Register("ThemeVariant", typeof(ThemeVariant?), typeof(TreeMap), new PropertyMetadata(new PropertyChangedCallback(TreeMap.OnThemeVariantChanged)));

        private static void OnThemeVariantChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            TreeMap us = (TreeMap)o;
            Theming.UpdateTheme(us);
        }


        public Palette Palette
        {
            get
            {
                return (Palette)GetValue(PaletteProperty);
            }
            set
            {
                SetValue(PaletteProperty, value);
            }
        }

        public static readonly DependencyProperty PaletteProperty =
            DependencyProperty.Register("Palette", typeof(Palette), typeof(TreeMap), new PropertyMetadata(new PropertyChangedCallback(OnPaletteChanged)));

        /// <summary>
        /// The effective palette is recomputed first, then a redraw is queued so PrepareColors
        /// picks up the new colors.
        /// </summary>
        private static void OnPaletteChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            TreeMap us = (TreeMap)o;
            Palette.UpdateEffectivePalette(us);
            us.InvalidateTreeVisual();
        }


        public Palette EffectivePalette
        {
            get
            {
                return (Palette)GetValue(EffectivePaletteProperty);
            }
            set
            {
                SetValue(EffectivePaletteProperty, value);
            }
        }

        public static readonly DependencyProperty EffectivePaletteProperty =
            DependencyProperty.Register("EffectivePalette", typeof(Palette), typeof(TreeMap), new PropertyMetadata(new PropertyChangedCallback(OnEffectivePaletteChanged)));

        /// <summary>
        /// Redraws when the effective palette changes, whether it is set by
        /// Palette.UpdateEffectivePalette or directly.
        /// </summary>
        private static void OnEffectivePaletteChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            TreeMap us = (TreeMap)o;
            us.InvalidateTreeVisual();
        }


        /// <summary>
        /// Returns the internal root, which is null before the first successful build.
        /// </summary>
        public TreeMapNode GetRootNode()
        {
            return this.RootMapNode;
        }


        internal Border RootBorder
        {
            get;
            set;
        }

        /// <summary>
        /// Root of the built tree. It is replaced only when BuildTree gets past its checks, so a
        /// failed or skipped rebuild leaves the previous tree in place.
        /// </summary>
        internal TreeMapNode RootMapNode
        {
            get;
            set;
        }

        internal Grid LevelMembersContainer
        {
            get;
            set;
        }

        /// <summary>
        /// Filled by PrepareColors on each BuildVisual with one color per top-level group.
        /// </summary>
        internal Color[] PaletteColors;

        internal DataTemplate firstLevelAnnotationTemplate;
        internal DataTemplate secondLevelAnnotationTemplate;
        internal DataTemplate secondLevelAnnotationTemplateFull;
        internal DataTemplate dataPointPopupIndexTemplate;
        internal DataTemplate dataPointPopupTemplate;

        /// <summary>
        /// Optional template part; its Tag holds the leaf currently under the pointer, or null.
        /// </summary>
        internal DashboardPopup Popup;

        private Binding internalVisibilityBinding;

        #region Internal Visibility

        private void SetupInternalVisibility()
        {
            // The binding source is the control itself, so InternalVisibility mirrors its own
            // Visibility.
            this.internalVisibilityBinding = new Binding("Visibility");
            this.internalVisibilityBinding.Source = this;
            this.SetBinding(TreeMap.InternalVisibilityProperty, this.internalVisibilityBinding);
        }

        internal Visibility InternalVisibility
        {
            get
            {
                return (Visibility)GetValue(InternalVisibilityProperty);
            }
            set
            {
                SetValue(InternalVisibilityProperty, value);
            }
        }

        internal static readonly DependencyProperty InternalVisibilityProperty =
            DependencyProperty.Register("InternalVisibility", typeof(Visibility), typeof(TreeMap), new PropertyMetadata(new PropertyChangedCallback(OnInternalVisibilityChanged)));

        /// <summary>
        /// Only a switch to Visible acts: the size is re-read from ActualWidth and ActualHeight and
        /// a redraw is queued, while hiding leaves the drawn tree alone.
        /// </summary>
        private static void OnInternalVisibilityChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            TreeMap treeMap = (TreeMap)o;

            if ((Visibility)e.NewValue == Visibility.Visible)
            {
                treeMap.size = new Size(treeMap.ActualWidth, treeMap.ActualHeight);
                treeMap.InvalidateTreeVisual();
            }
        }
        #endregion








        /// <summary>
        /// Rebuilds the tree from DataSource and then queues a redraw. It needs a non-null
        /// DataSource and at least one level; otherwise it returns and leaves the tree, and any
        /// queued-structure flag, as they were.
        /// </summary>
        internal void ProcessDataSource()
        {
            try
            {
                if (this.DataSource == null || this.Levels == null || this.Levels.Count == 0)
                {
                    return;
                }

                if (this.Popup != null)
                {
                    // The old Tag points at a node of the tree about to be replaced, so it is
                    // dropped.
                    this.Popup.Tag = null;
                }


                // The flag is cleared before building so that the InvalidateTreeVisual call below
                // is not blocked by it.
                this.isTreeStructureUpdateQueued = false;

                this.BuildTree();

                // RootNode is set after BuildTree, so observers of the property see the finished
                // tree.
                this.RootNode = this.RootMapNode;
                // Runs after BuildTree because it uses the background range that BuildTree has
                // just computed.
                this.UpdateValueToColorMappings();
                this.InvalidateTreeVisual(); // that is done on the UI thread
            }
            catch (Exception)
            {
                // BuildTree's message names the path or item at fault, so it goes on to the caller
                // or, from the dispatcher, to the application's UnhandledException.
                throw;
            }
        }

        /// <summary>
        /// Fills only the NaN bounds of each level's non-empty color mapping with the tree-wide
        /// range, so explicitly set bounds are kept.
        /// </summary>
        private void UpdateValueToColorMappings()
        {
            foreach (TreeMapLevel level in this.Levels)
            {
                if (level.ValueToBackgroundColorMapping != null && level.ValueToBackgroundColorMapping.Count > 0)
                {
                    if (double.IsNaN(level.ValueToBackgroundColorMapping.MaximumValue))
                    {
                        level.ValueToBackgroundColorMapping.MaximumValue = this.BackgroundValueMaximum;
                    }

                    if (double.IsNaN(level.ValueToBackgroundColorMapping.MinimumValue))
                    {
                        level.ValueToBackgroundColorMapping.MinimumValue = this.BackgroundValueMinimum;
                    }
                }
            }
        }

        /// <summary>
        /// Groups each data item under one node per visible non-last level and attaches it as a
        /// leaf at the last level. Example with levels Region, Country, Item and an item with
        /// Region "EU", Country "FR", value 5: root, then "EU", then "FR", then a leaf of 5. If
        /// Country is hidden, the leaf hangs directly under "EU".
        /// </summary>
        private void BuildTree()
        {
            PropertyInfo pi = null;
            PropertyInfo pi2 = null;

            IEnumerable e = this.DataSource as IEnumerable;

            // The range starts inverted so the first background value becomes both the minimum and
            // the maximum; with no background values it stays MaxValue and MinValue.
            this.BackgroundValueMinimum = double.MaxValue;
            this.BackgroundValueMaximum = double.MinValue;

            try
            {
                // A DataSource that is not enumerable, an empty ValuePath or any level without a
                // GroupPath ends the build before the root is replaced.
                if (e == null)
                {
                    return;
                }

                if (string.IsNullOrEmpty(this.ValuePath))
                {
                    return;
                }

                // Every level, including the last, must name a GroupPath, even though the last
                // level's path is never read below.
                for (int i = 0; i < this.Levels.Count; i++)
                {
                    if (string.IsNullOrEmpty(this.Levels[i].GroupPath))
                    {
                        return;
                    }
                }

                this.RootMapNode = new TreeMapNode();

                IEnumerator iter = e.GetEnumerator();

                // Cached level properties are reset so a new item type is resolved afresh for each
                // rebuild.
                foreach (TreeMapLevel level in this.Levels)
                {
                    level.CategoryPropertyInfo = null;
                }

                while (iter.MoveNext())
                {
                    object obj = iter.Current;

                    // The value property is resolved once, from the first item's type, and reused
                    // for later items.
                    if (pi == null)
                    {
                        if (string.IsNullOrEmpty(this.ValuePath))
                        {
                            throw new Exception("ValuePath is not known.");
                        }

                        pi = obj.GetType().GetProperty(this.ValuePath);

                    }

                    if (pi == null)
                    {
                        throw new Exception("ValuePath = '" + this.ValuePath + "' is not a public property of input data item.");
                    }

                    // The background property is looked up again for every item, so items of
                    // different types each resolve it by name.
                    if (!string.IsNullOrEmpty(this.NodeBackgroundValuePath))
                    {
                        pi2 = obj.GetType().GetProperty(this.NodeBackgroundValuePath);
                        if (pi2 == null)
                        {
                            throw new Exception("NodeBackgroundValuePath = '" + this.NodeBackgroundValuePath + "' is not a public property of input data item.");
                        }
                    }

                    // Items whose value converts to zero get no leaf and so take no area; negative
                    // values still produce leaves.
                    double v = Convert.ToDouble(pi.GetValue(obj, null));

                    if (v != 0.0)
                    {
                        // The leaf belongs to the last level and has an empty group; its group
                        // nodes are found or created below.
                        TreeMapNode tn = new TreeMapNode
                        {
                            Level = this.Levels[this.Levels.Count - 1],
                            Group = "",
                            InputData = obj,
                            Value = v,
                            TreeMap = this
                        };

                        TreeMapNode current = this.RootMapNode;
                        // Only levels before the last create group nodes; with a single level the
                        // loop does not run and leaves attach directly to the root.
                        for (int i = 0; i < this.Levels.Count - 1; i++)
                        {
                            if (this.Levels[i].Visible)
                            {
                                if (this.Levels[i].CategoryPropertyInfo == null)
                                {
                                    // Each level's property is resolved from the first item that
                                    // reaches it and cached for the rest of this build.
                                    this.Levels[i].CategoryPropertyInfo = obj.GetType().GetProperty(this.Levels[i].GroupPath);

                                    if (this.Levels[i].CategoryPropertyInfo == null && i >= this.Levels.Count - 1)
                                    {
                                        throw new Exception("GroupPath = '" + this.Levels[i].GroupPath + "' is not a public property of '" + obj.GetType().ToString() + "'.");
                                    }
                                }

                                // The group key is the ToString of the property value, so values
                                // that print the same text share one node.
                                string category = this.Levels[i].CategoryPropertyInfo.GetValue(obj, null).ToString();
                                TreeMapNode found = null;

                                // Groups are matched by a linear scan of the current node's
                                // children, creating a child only on the first occurrence of a
                                // key.
                                foreach (TreeMapNode n in current.Children)
                                {
                                    if (n.Group == category)
                                    {
                                        found = n;
                                        break;
                                    }
                                }

                                if (found == null)
                                {
                                    found = new TreeMapNode { Level = this.Levels[i], Group = category, ParentNode = current, TreeMap = this };
                                    current.Children.Add(found);
                                }

                                current = found;
                            }
                        }

                        tn.ParentNode = current;
                        current.Children.Add(tn);

                        // The background range grows with every leaf; values 3, 7 and 5 give a
                        // minimum of 3 and a maximum of 7.
                        if (pi2 != null)
                        {
                            tn.BackgroundValue = Convert.ToDouble(pi2.GetValue(obj, null));

                            // SetValue is used directly, so the empty change callbacks of these
                            // properties run but nothing else is triggered.
                            this.SetValue(TreeMap.BackgroundValueMinimumProperty, Math.Min(this.BackgroundValueMinimum, tn.BackgroundValue));
                            this.SetValue(TreeMap.BackgroundValueMaximumProperty, Math.Max(this.BackgroundValueMaximum, tn.BackgroundValue));
                        }
                    }
                }

                // These three passes on the root run only after every item is attached, so they
                // see the whole tree.
                this.RootMapNode.ComputeActualValue();
                this.RootMapNode.SortNodes();
                this.RootMapNode.ComputeIndicesAndDepth(this);
            }
            catch (Exception)
            {
                throw;
            }
        }



        /// <summary>
        /// In design mode the visual is built at once. Otherwise one BuildVisual is queued on the
        /// dispatcher, and none is queued while a structure rebuild is pending, since that rebuild
        /// requests its own redraw.
        /// </summary>
        internal void InvalidateTreeVisual()
        {
            if (ComponentArt.Silverlight.DataVisualization.Utils.DesignMode.Active)
            {
                this.BuildVisual();
                return;
            }

            if (!this.isVisualUpdateQueued && !this.isTreeStructureUpdateQueued)
            {
                this.isVisualUpdateQueued = true;
                this.Dispatcher.BeginInvoke(() => { this.BuildVisual(); });
            }
        }

        /// <summary>
        /// In design mode the tree is rebuilt at once; otherwise repeated calls before the
        /// dispatcher runs collapse into one ProcessDataSource.
        /// </summary>
        internal void InvalidateTreeStructure()
        {
            if (ComponentArt.Silverlight.DataVisualization.Utils.DesignMode.Active)
            {
                this.ProcessDataSource();
                return;
            }

            if (!this.isTreeStructureUpdateQueued)
            {
                this.isTreeStructureUpdateQueued = true;
                this.Dispatcher.BeginInvoke(() => { this.ProcessDataSource(); });
            }
        }


        /// <summary>
        /// Cleared by BuildVisual on entry, so a redraw requested during drawing can queue again.
        /// </summary>
        private bool isVisualUpdateQueued = false;
        /// <summary>
        /// Set when a rebuild is queued and cleared at the start of ProcessDataSource's build step.
        /// </summary>
        private bool isTreeStructureUpdateQueued = false;


        /// <summary>
        /// Lays the existing tree into the control's content area on a fresh Canvas. It needs a
        /// built tree, RootBorder and a known size, and each call replaces RootBorder's child.
        /// </summary>
        internal void BuildVisual()
        {
            isVisualUpdateQueued = false;

            if (this.RootMapNode == null)
            {
                return;
            }

            // Colors are taken before layout because they depend on how many top-level groups the
            // root has.
            this.PrepareColors();

            if (this.RootMapNode != null && this.RootBorder != null && !this.size.IsEmpty)
            {
                double x = this.Padding.Left;
                double y = this.Padding.Top;
                // Border and padding are removed from both sides; a 400 by 300 size with border 1
                // and padding 5 gives a 388 by 288 area starting at (5, 5).
                double width = this.size.Width - this.BorderThickness.Left - this.BorderThickness.Right - this.Padding.Left - this.Padding.Right;
                double height = this.size.Height - this.BorderThickness.Top - this.BorderThickness.Bottom - this.Padding.Top - this.Padding.Bottom;

                this.RootMapNode.Rect = new Rect(x, y, width, height);
                this.RootMapNode.Dump(0);
                Canvas visual = new Canvas();

                // The new Canvas replaces the previous drawing before the nodes add their visuals
                // to it.
                this.RootBorder.Child = visual;

                this.RootMapNode.CreateVisual(visual);
            }
        }

        /// <summary>
        /// Uses the effective palette, or the default palette when none is set, and asks for one
        /// color per direct child of the root.
        /// </summary>
        private void PrepareColors()
        {
            Palette p = this.EffectivePalette;

            if (p == null)
            {
                p = ComponentArt.Silverlight.DataVisualization.Palette.GetPalette(null);
            }

            this.PaletteColors = p.GetColors("Charting", "DataPoints", this.RootMapNode.Children.Count);
        }
    }
}
