/*
 * Models one node in a tree of data: a label, an optional caption and width, input data, and a
 * child collection that points back to this node as its parent. Width, depth, level and the owning
 * hierarchy are all derived on read, by walking down through the children or up through the
 * parents. Changing Expanded on a node that has children and belongs to a hierarchy makes that
 * hierarchy invalidate its data set. The equality operators compare nodes by label only.
 */
namespace ComponentArt.Silverlight.DataVisualization.Common {
    using System;
    using System.Windows;
    using System.Collections.ObjectModel;

    public class DataHierarchyNode : DependencyObject {
        const double defaultLeafWidth = 1.0;

        /// <summary>
        /// Identifies the Expanded dependency property.
        /// </summary>
        public static readonly DependencyProperty ExpandedProperty = DependencyProperty.Register("Expanded", typeof(bool), typeof(DataHierarchyNode), new PropertyMetadata(OnExpandedChanged));

        public DataHierarchyNode() {
            Children = new DataHierarchyNodes() { ParentNode = this };
            InputDataCollection = new Collection<object>();
            // Setting true fires the change callback, but the new node has no children yet, so the
            // hierarchy is not touched.
            Expanded = true;
        }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        /// <value>The width.</value>
        public virtual double Width {
            // An explicit width wins. Otherwise a leaf counts as 1.0 and a branch sums its
            // children recursively: two leaves plus a child with explicit width 2.5 give 4.5.
            // Expanded does not affect the result.
            get {
                if (width.HasValue)
                    return width.Value;
                if (Children.Count == 0)
                    return defaultLeafWidth;
                else {
                    double w = 0.0;
                    for (int i = 0; i < Children.Count; i++)
                        w += Children[i].Width;
                    return w;
                }
            }
            set {
                // Assigning NaN clears the explicit width, so the computed value is used again.
                if (double.IsNaN(value))
                    width = null;
                else
                    width = value;
            }
        }

        public virtual object XMinimum { get; set; }

        public virtual object XMaximum { get; set; }

        public object Label { get; set; }

        public bool Expanded {
            get { return (bool)GetValue(ExpandedProperty); }
            set { SetValue(ExpandedProperty, value); }
        }

        public object InputData { get; internal set; }

        public Collection<object> InputDataCollection { get; private set; }

        public virtual string Caption {
            get {
                // Falls back to the label's text and then to an empty string. An explicitly set
                // empty caption is kept as it is.
                if (caption == null) {
                    if (Label != null)
                        return Label.ToString();
                    return "";
                    }
                return caption;
            }
            set { caption = value; }
        }

        public DataHierarchyNode Parent { get; set; }

        public DataHierarchyNodes Children { get; private set; }

        public DataHierarchyLevel Level {
            get {
                // The root has no level, and depth n maps to Levels[n - 1], so the root's direct
                // children use Levels[0]. A non-root node needs a reachable hierarchy here.
                if (Depth == 0)
                    return null;
                else
                    return Hierarchy.Levels[Depth - 1];
            }
        }

        public int Depth {
            get {
                // Counts the parents recursively on every read.
                if (Parent == null)
                    return 0;
                else
                    return Parent.Depth + 1;
            }
        }

        public DataHierarchy Hierarchy {
            get {
                // The hierarchy is inherited from the parent chain and cached once found. If
                // nothing is found it stays null and is looked up again on the next read. A cached
                // value is not refreshed if the node is later moved under another parent.
                if (hierarchy == null)
                    if (Parent != null)
                        hierarchy = Parent.Hierarchy;
                return hierarchy;
            }
            set {
                hierarchy = value;
            }
        }

        private static void OnExpandedChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            DataHierarchyNode node = o as DataHierarchyNode;
            if (node.Children.Count > 0 && node.Hierarchy != null)
            {
                node.Hierarchy.InvalidateDataSet("OnExpandedChanged");
            }
        }

        private DataHierarchy hierarchy;

        /// <summary>
        /// The caption value (used in the hierarchy label)
        /// </summary>
        private string caption;

        /// <summary>
        /// Internal width to be reported in the "Width" property.
        /// </summary>
        private double? width;


        /// <summary>
        /// Determins wether or not the label property is equal
        /// Does NOT compare the collections!!!
        /// </summary>
        public static bool operator == (DataHierarchyNode x, DataHierarchyNode y)
        {
            // Because == is overloaded, a null comparison goes through Eq, which treats two nulls
            // as equal and one null as unequal.
            return Eq(x,y);
        }

        public static bool operator !=(DataHierarchyNode x, DataHierarchyNode y)
        {
            return !Eq(x, y);
        }

        private static bool Eq(Object x, Object y)
        {
            var a = x as DataHierarchyNode;
            var b = y as DataHierarchyNode;
            
            if (object.ReferenceEquals(a, null) && object.ReferenceEquals(b, null))
                return true;

            if (object.ReferenceEquals(a, null) || object.ReferenceEquals(b, null))
                return false;

            // Equality uses only the labels (Start and End when both are TimeNodes); width, caption and
            // children are ignored.
            var ta = a.Label as TimeNode;
            var tb = b.Label as TimeNode;
            // If either label is not a TimeNode, the labels are compared with object.Equals.
            if (object.ReferenceEquals(ta, null) || object.ReferenceEquals(tb, null))
                return object.Equals(a.Label, b.Label);
            return
                ta.Start == tb.Start &&
                ta.End == tb.End;

        }
    }
}
