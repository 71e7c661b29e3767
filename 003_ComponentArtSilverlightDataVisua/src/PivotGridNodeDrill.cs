/*
 * Expand/collapse toggle placed inside a PivotGridNode's template. It shows the template's
 * ExpandElement when the node can expand but is collapsed, CollapseElement when it is expanded,
 * and neither when it cannot expand. A press anywhere on the control flips IsExpanded and copies
 * the new value to OwningNode, which passes it on to the node's member.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ComponentArt.Silverlight.DataVisualization.Utils;

namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
    public class PivotGridNodeDrill : Control
    {
        private FrameworkElement _expandElement;
        private FrameworkElement _collapseElement;

        public bool IsExpandable
        {
            get { return (bool)GetValue(IsExpandableProperty); }
            // Visibility is refreshed only through the CLR setters; values set on the dependency
            // properties by a binding or style skip UpdateState.
            set
            {
                SetValue(IsExpandableProperty, value);
                UpdateState();
            }
        }
        public static readonly DependencyProperty IsExpandableProperty =
            DependencyProperty.Register(
                "IsExpandable",
                typeof(bool),
                typeof(PivotGridNodeDrill),
                new PropertyMetadata(false));

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set
            {
                SetValue(IsExpandedProperty, value);
                UpdateState();
            }
        }
        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register(
                "IsExpanded",
                typeof(bool),
                typeof(PivotGridNodeDrill),
                new PropertyMetadata(false));

        public PivotGridNode OwningNode { get; set; }

        public PivotGridNodeDrill()
        {
            DefaultStyleKey = typeof(PivotGridNodeDrill);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _expandElement = GetTemplateChild("ExpandElement") as FrameworkElement;
            _collapseElement = GetTemplateChild("CollapseElement") as FrameworkElement;

            if (_expandElement == null ||
                _collapseElement == null)
            {
                throw new MissingTemplateException("PivotGridNodeDrill missing core template elements!");
            }

            // Attached to the control itself, so a press anywhere on it toggles, not only a press
            // on the visible glyph.
            MouseLeftButtonDown += new MouseButtonEventHandler(ExpandCollapseElement_MouseLeftButtonDown);
            UpdateState();
        }

        private void ExpandCollapseElement_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The new state is the inverse of this control's own IsExpanded, so false becomes
            // true, which shows CollapseElement, and that value is then pushed to the owning node.
            IsExpanded = !IsExpanded;
            if (OwningNode != null)
            {
                OwningNode.IsExpanded = IsExpanded;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Skips any part that is not loaded yet, so the setters can run before OnApplyTemplate.
        /// </summary>
        private void UpdateState()
        {
            if (_expandElement != null)
            {
                _expandElement.Visibility = IsExpandable && !IsExpanded ? Visibility.Visible : Visibility.Collapsed;
            }

            if (_collapseElement != null)
            {
                _collapseElement.Visibility = IsExpandable && IsExpanded ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}
