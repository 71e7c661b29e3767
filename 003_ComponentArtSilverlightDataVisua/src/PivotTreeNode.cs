using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ComponentArt.Silverlight.DataVisualization.Data.MD;
using ComponentArt.Silverlight.DataVisualization.Utils;

namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
	/// <summary>
	/// Represents and manages a single node of a PivotTree.
	/// </summary>
	public class PivotTreeNode : Control
	{
		#region Properties

		#region IsChecked

		/// <summary>
		/// Identifies the IsChecked depedency property.
		/// This will be an exact replica of the Checked property of the internal checkbox construct.
		/// </summary>
		public static readonly DependencyProperty IsCheckedProperty =
		DependencyProperty.Register("IsChecked", typeof(bool?), typeof(PivotTreeNode), new PropertyMetadata(false));

		public bool? IsChecked
		{
			get
			{
				return (bool?)GetValue(IsCheckedProperty);
			}
			set
			{
				SetValue(IsCheckedProperty, value);
				if (_checkBoxElement != null)
					_checkBoxElement.IsChecked = value;
			}
		}

		#endregion

		#region IsExpandable

		/// <summary>
		/// Identifies the IsExpandable depedency property.
		/// </summary>
		public static readonly DependencyProperty IsExpandableProperty =
			DependencyProperty.Register("IsExpandable", typeof(bool), typeof(PivotTreeNode), new PropertyMetadata(false));

		public bool IsExpandable
		{
			get { return (bool)GetValue(IsExpandableProperty); }
			set { SetValue(IsExpandableProperty, value); }
		}

		#endregion

		#region IsExpanded

		/// <summary>
		/// Identifies the IsExpanded depedency property.
		/// </summary>
		public static readonly DependencyProperty IsExpandedProperty =
			DependencyProperty.Register("IsExpanded", typeof(bool), typeof(PivotTreeNode), new PropertyMetadata(false));

		public bool IsExpanded
		{
			get { return (bool)GetValue(IsExpandedProperty); }
			set
			{
				SetValue(IsExpandedProperty, value);

				// Expanding for the first time? Pre-cache all our children
				if (value && Nodes.Count == 0)
				{
					if (DataContext is Member)
					{
						MdDataSource mdDataSource = OwningTree.DataSource as MdDataSource;
						if (mdDataSource != null)
						{
							mdDataSource.GetChildMembersCompleted += new EventHandler<GetChildMembersCompletedEventArgs>(MdDataSource_GetChildMembersCompleted);
							// This node is passed as the user state so the shared completion
							// handler can tell which request finished.
							mdDataSource.GetChildMembersAsync(DataContext as Member, this);
						}
					}
				}
				else
				{
					Render();
				}
			}
		}

		/// <summary>
		/// The completion event is shared by every node that asked this data source, so only the
		/// result whose UserState is this node is used.
		/// </summary>
		void MdDataSource_GetChildMembersCompleted(object sender, GetChildMembersCompletedEventArgs e)
		{
			if (e.UserState == this)
			{
				// Forget the data source
				MdDataSource mdDataSource = OwningTree.DataSource as MdDataSource;
				if (mdDataSource != null)
				{
					// Once unsubscribed, later loads started by other nodes no longer call into
					// this node. The node also never requests again, because Nodes is no longer
					// empty.
					mdDataSource.GetChildMembersCompleted -= MdDataSource_GetChildMembersCompleted;
				}
				// Populate
				Nodes.Clear();
				foreach (Member member in e.Members)
				{
					// New children take the parent's check state, and an indeterminate parent
					// gives checked children. For example, a parent with IsChecked null yields
					// children with IsChecked true.
					Nodes.Add(OwningTree.CreateNode(member, this.IsChecked ?? true));
				}
				IsExpandable = Nodes.Count > 0;
				Render();
			}
		}

		#endregion

		#region Nodes

		private ObservableCollection<PivotTreeNode> _nodes;
		/// <summary>
		/// A tree of "Nodes" whose level is actually just below this one!
		/// </summary>
		public ObservableCollection<PivotTreeNode> Nodes
		{
			get
			{
				if (_nodes == null)
				{
					_nodes = new ObservableCollection<PivotTreeNode>();
					_nodes.CollectionChanged += new NotifyCollectionChangedEventHandler(Nodes_CollectionChanged);
				}
				return _nodes;
			}
		}

		void Nodes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Fix up the expandability setting
			IsExpandable = Nodes.Count > 0;
			// Cross-reference any new nodes so we can navigate up the tree
			if (e.NewItems != null)
			{
				foreach (PivotTreeNode node in e.NewItems)
				{
					node.ParentNode = this;
				}
			}
		}

		/// <summary>
		/// A node whose level is just above this one!
		/// </summary>
		public PivotTreeNode ParentNode { get; set; }

		#endregion

		public PivotTree OwningTree { get; private set; }		
		#endregion

		public PivotTreeNode(PivotTree owningTree)
		{
			OwningTree = owningTree;
			DefaultStyleKey = typeof(PivotTreeNode);
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			_iconElement = GetTemplateChild("IconImage") as Image;
			_subTreeGrid = GetTemplateChild("SubTreeGrid") as Grid;
			_drillElement = GetTemplateChild("DrillElement") as PivotTreeNodeDrill;
			_checkBoxElement = GetTemplateChild("CheckBox") as CheckBox;

			// Ensure we have our essential elements
			if (_subTreeGrid == null || _drillElement == null)
			{
				throw new ComponentArt.Silverlight.DataVisualization.Utils.MissingTemplateException("PivotTreeNode missing core template element!");
			}

			// Wire-up once
			if (_checkBoxElement != null)
			{
				_checkBoxElement.Click += new RoutedEventHandler(CheckBoxElement_Click);
			}

			// Ready to draw
			_drillElement.OwningNode = this;
			Render();
		}

		// Handle the event fired when we click the check box
		private void CheckBoxElement_Click(object sender, RoutedEventArgs e)
		{
			// The order matters. The box state is copied first, then pushed to all descendants if
			// it is definite, and only then are the ancestors recomputed from their children.
			IsChecked = _checkBoxElement.IsChecked;
			if (IsChecked != null)
			{
				UpdateCheckBoxesFromAbove();
			}
			if (ParentNode != null)
				ParentNode.UpdateCheckBoxesFromBelow();
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);
			e.Handled = true;
			isMouseDown = true;
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonUp(e);
			isMouseDown=false;
		}
		bool isMouseDown = false;

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			// We're clicking on this control, and are not currently dragging / in the middle of mouse release
			if (OwningTree.DragElement != null && isMouseDown)
			{
				// Check if we have the right type of node to drag
				if (DataContext is Hierarchy ||
							DataContext is Level ||
							DataContext is Measure ||
							DataContext is Dimension ||
							DataContext is MeasureDimension)
				{
					object dataContext = DataContext;
					// A dimension with a default hierarchy drags that hierarchy's data instead,
					// but only if that child node has already been loaded. Otherwise the dimension
					// itself is dragged.
					if (dataContext is Dimension && !string.IsNullOrEmpty((dataContext as Dimension).DefaultHierarchy))
					{
						// We're dragging a dimension set to a default heirarchy
						foreach (PivotTreeNode node in Nodes)
						{
							if (node.DataContext is Hierarchy &&
									(node.DataContext as Hierarchy).UniqueName == (dataContext as Dimension).DefaultHierarchy)
							{
								// We found the matching default hirarchy 
								dataContext = node.DataContext;
								break;
							}
						}
					}

					// kick off the drag operation (since we haven't released the mouse)
					OwningTree.DragElement.DataContext = dataContext;
					// Capturing the mouse keeps the drag element receiving mouse events after the
					// pointer leaves this node.
					OwningTree.DragElement.CaptureMouse();
					OwningTree.DragElement.IsDragging = true;
				}
			}
			// The flag is cleared after any move, so only the first move following a press can
			// start a drag.
			isMouseDown=false;
		}

		// Redraw all the child items
		private void Render()
		{
			// Reset everything
			_subTreeGrid.Children.Clear();
			_subTreeGrid.RowDefinitions.Clear();

			// Icon
			if (_iconElement != null)
			{
				string relPath = "pack://application:,,,/" + this.GetType().Namespace + ";component/Assets/";
				if (DataContext is Dimension ||
				    DataContext is Hierarchy ||
				    DataContext is Level)
				{
					_iconElement.Source = new ImageSourceConverter().ConvertFrom(relPath + "dimension.png") as ImageSource;
					_iconElement.Visibility = System.Windows.Visibility.Visible;
				}
				else if (DataContext is MeasureDimension || DataContext is MeasureGroup || DataContext is Measure)
				{
					bool isCalcMeasure = DataContext is Measure &&
										string.IsNullOrEmpty((DataContext as Measure).Expression);
					if (isCalcMeasure)
					{
						_iconElement.Source = new ImageSourceConverter().ConvertFrom(relPath + "measure_calculated.png") as ImageSource;
					}
					else
					{
						_iconElement.Source = new ImageSourceConverter().ConvertFrom(relPath + "measure.png") as ImageSource;
					}
					_iconElement.Visibility = System.Windows.Visibility.Visible;
				}
				else
				{
					_iconElement.Visibility = System.Windows.Visibility.Collapsed;
				}
			}

			// Check box
			if (_checkBoxElement != null)
			{
				// Control visibility based on the parent tree
				_checkBoxElement.Visibility = OwningTree.CheckBoxVisibility;
			}

			// Sub tree items
			if (IsExpanded)
			{
				foreach (PivotTreeNode node in Nodes)
				{
					// An element can have only one visual parent, so each child is detached before
					// it is re-added.
					ComponentArt.Silverlight.DataVisualization.Utils.Visual.DetachFromVisualTree(node);
					if (OwningTree.NodeMatchesMeasureGroup(node))
					{
						// Add for display
						_subTreeGrid.Children.Add(node);
						// Add a row for displaying it
						_subTreeGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
						// Position it
						Grid.SetRow(node, _subTreeGrid.RowDefinitions.Count - 1);
					}
				}
			}

			// Select cursor based on interactivity capabilities of node
			if (DataContext is Hierarchy ||
						DataContext is Level ||
						DataContext is Measure ||
						DataContext is Dimension ||
						DataContext is MeasureDimension)
			{
				base.Cursor = System.Windows.Input.Cursors.Hand;
			}
			else
			{
				base.Cursor = System.Windows.Input.Cursors.Arrow;
			}
		}

		/// <summary>
		/// This recurses depth-first, so every descendant gets the same value, null included.
		/// </summary>
		private void UpdateCheckBoxesFromAbove()
		{
			foreach (PivotTreeNode node in Nodes)
			{
				node.IsChecked = this.IsChecked;
				node.UpdateCheckBoxesFromAbove();
			}
		}

		/// <summary>
		/// A child counts as checked only when its value is true. Null clears allChildrenTrue but
		/// not allChildrenFalse. For example, children {true, true} give true, {null, false} give
		/// false and {true, null} give null. A node without children keeps its own value but still
		/// passes the update up to the root.
		/// </summary>
		private void UpdateCheckBoxesFromBelow()
		{
			if (Nodes.Count > 0)
			{
				bool allChildrenTrue = true;
				bool allChildrenFalse = true;

				foreach (PivotTreeNode node in Nodes)
				{
					if (node.IsChecked != null && node.IsChecked == true)
						allChildrenFalse = false;
					else
						allChildrenTrue = false;
				}

				if (allChildrenTrue)
					this.IsChecked = true;
				else if (allChildrenFalse)
					this.IsChecked = false;
				else
					this.IsChecked = null;
			}

			if (this.ParentNode != null)
				this.ParentNode.UpdateCheckBoxesFromBelow();
		}

		#region Member Variable Declarations
		private Image _iconElement;
		private CheckBox _checkBoxElement;
		private PivotTreeNodeDrill _drillElement;
		private Grid _subTreeGrid;
		#endregion
	}

}
