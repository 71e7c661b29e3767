/*
 * Draws the expand/collapse button for one tree node and passes clicks back to that node.
 * PivotTreeNode sets OwningNode when its own template is applied. A click toggles IsExpanded here
 * and copies the new value to the owning node, which then loads or redraws its children.
 * UpdateState shows exactly one of the two template elements when the node is expandable and hides
 * both otherwise.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
	/// <summary>
	/// Represents the expand/collapse button of a <see cref="PivotTree"/> <see cref="PivotTreeNode"/>.
	/// This control is special to the PivotTree class.
	/// </summary>
	public class PivotTreeNodeDrill : Control
	{
		#region Properties

		#region IsExpandable

		/// <summary>
		/// Identifies the IsExpandable depedency property.
		/// </summary>
		public static readonly DependencyProperty IsExpandableProperty =
			DependencyProperty.Register("IsExpandable", typeof(bool), typeof(PivotTreeNodeDrill), new PropertyMetadata(false));

		public bool IsExpandable
		{
			get { return (bool)GetValue(IsExpandableProperty); }
			set 
			{
				SetValue(IsExpandableProperty, value);
				// Refreshing here lets the button follow changes made after the template is
				// applied.
				UpdateState();
			}
		}

		#endregion

		#region IsExpanded

		/// <summary>
		/// Identifies the IsExpanded depedency property.
		/// </summary>
		public static readonly DependencyProperty IsExpandedProperty =
			DependencyProperty.Register("IsExpanded", typeof(bool), typeof(PivotTreeNodeDrill), new PropertyMetadata(false));

		public bool IsExpanded
		{
			get { return (bool)GetValue(IsExpandedProperty); }
			set 
			{
				SetValue(IsExpandedProperty, value);
				UpdateState();
			}
		}

		#endregion

		public PivotTreeNode OwningNode { get; set; }		
		#endregion

		public PivotTreeNodeDrill()
		{
			DefaultStyleKey = typeof(PivotTreeNodeDrill);		
		}

		public override void OnApplyTemplate()
		{

			base.OnApplyTemplate();
			_expandElement = GetTemplateChild("ExpandElement") as FrameworkElement;
			_collapseElement = GetTemplateChild("CollapseElement") as FrameworkElement;			

			// Ensure we have our essential elements
			if (_expandElement == null || _collapseElement == null)
			{
				// Both elements are required because UpdateState switches them as a pair.
				throw new ComponentArt.Silverlight.DataVisualization.Utils.MissingTemplateException("PivotTreeNodeDrill missing core template elements!");
			}

			// Wire-up once
			this.MouseLeftButtonDown += new MouseButtonEventHandler(ExpandCollapseElement_MouseLeftButtonDown);
			// Applies any IsExpandable or IsExpanded value set before the template existed, since
			// UpdateState skipped those while the elements were null.
			UpdateState();

		}

		private void ExpandCollapseElement_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Toggling first means the owning node receives the new state; for example, false
			// becomes true and the node starts expanding.
			IsExpanded = !IsExpanded;
			if (OwningNode != null)
				OwningNode.IsExpanded = IsExpanded;
			// Marks the click handled so ordinary handlers on ancestor elements do not also
			// respond to it.
			e.Handled = true;
		}

		private void UpdateState()
		{
			// Example: expandable and collapsed shows only ExpandElement, while not expandable
			// hides both whatever IsExpanded holds.
			if (_expandElement != null)
				_expandElement.Visibility = this.IsExpandable && !IsExpanded ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
			if (_collapseElement != null)
				_collapseElement.Visibility = this.IsExpandable && IsExpanded ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
		}

		#region Member Variable Declarations
		private FrameworkElement _expandElement;
		private FrameworkElement _collapseElement;
		#endregion
	}
}
