using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System;
using System.Windows.Media.Imaging;
using System.Security.Cryptography;
using System.Windows.Browser;
using System.Windows.Threading;
using System.Reflection;

namespace ComponentArt.Silverlight.DataVisualization.Utils
{
    /// <summary>
    /// Static utility functions
    /// </summary>
    public static class Tools
    {
        #region xtensions

        /// <summary>
        /// Duplicates all members of a <see cref="DoubleCollection"/>
        /// </summary>
        public static DoubleCollection duplicate (this DoubleCollection source)
        {
            // Null in gives null out, so an unset collection can be passed straight through.
            if (source == null) return null;
            // This builds a new collection rather than returning the source, so later changes to
            // the copy leave the source unchanged.
            var rv = new DoubleCollection ();
            foreach (var i in source) {
                var ri = i;
                rv.Add (ri);
            }
            return rv;
        }

        /// <summary>
        /// Nil safe version of UriSource
        /// </summary>
        public static Uri UriSource (this ImageSource img)
        {
            if (img == null) return null;
            // A non-null source must be a BitmapImage, otherwise the cast throws
            // InvalidCastException; only null is handled.
            return ((BitmapImage)img).UriSource;
        }

        #endregion xtensions

        #region public interface

        /// <summary>
        /// Gets the root visual of the current application
        /// </summary>
        /// <returns>The root visual, or null when there is none</returns>
        public static UIElement GetRootVisual ()
        {
            // This returns null instead of throwing when there is no current application or its
            // root visual is not set yet.
            if (Application.Current != null && Application.Current.RootVisual != null)
                return Application.Current.RootVisual;

            return null;
        }

        /// <summary>
        /// Combines an icon source with an optional base URI.
        /// </summary>
        public static ImageSource GetEffectiveIconSource (this ImageSource iconSource, Uri baseIconSource)
        {
            if (iconSource == null) return null;
            ImageSource iconSrc = null;

            // Without a base URI the icon source is returned as it is, not copied.
            if (baseIconSource != null)
            {
                var baseIconSrcUriString = baseIconSource.OriginalString;

                // This goes through UriSource(), so a non-null icon must be a BitmapImage.
                var relativeIconSrc = iconSource.UriSource().ToString();

                // An empty relative path gives null, not an image for the base alone.
                if (relativeIconSrc.Length > 0)
                {

                    // This adds a separator only when neither side has one. For example, base
                    // "icons" and relative "a.png" give "icons/a.png", while "icons/" and "a.png"
                    // are joined as they are.
                    if (baseIconSrcUriString[baseIconSrcUriString.Length - 1] != '/' &&
                        relativeIconSrc[0] != '/')
                    {
                        // Add separator between base and relative path
                        baseIconSrcUriString += "/";
                    }

                    // RelativeOrAbsolute lets the joined string form either a full or a relative
                    // URI.
                    iconSrc = new BitmapImage(new Uri(baseIconSrcUriString + relativeIconSrc,
                                                      UriKind.RelativeOrAbsolute));
                }
            }
            else
            {
                iconSrc = iconSource;
            }

            return iconSrc;
        }

        /// <summary>
        /// This is an attached Tag that holds any object. It is registered with no metadata, so an
        /// unset value reads as null.
        /// </summary>
        public static readonly DependencyProperty TagProperty =
            DependencyProperty.RegisterAttached ("Tag", typeof (object), typeof (Tools), null);

       
        /// <summary>
        /// Make a clone copy of a DependencyObject.
        /// </summary>
        /// <remarks>
        /// This function becomes useful for applications that need to share objects in xaml
        /// that should not share in the traditional WPF sense.  This comes up in the ToolTip
        /// drawing objects (like DropShadowEffect and ScaleTransform) and items in the
        /// DataTemplate specifications.
        /// </remarks>
        /// <typeparam name="T">DependencyObject based Type</typeparam>
        /// <param name="source">Source instance to clone</param>
        /// <param name="deep">True to deep copy the source</param>
        /// <returns>typed instance</returns>
        public static T Clone<T> (this T source, bool deep) where T : DependencyObject
        {
            // This uses the runtime type, so the clone matches the source's most derived type even
            // when T is a base type.
            Type type = source.GetType ();

            // The type needs a public parameterless constructor, otherwise Activator throws.
            T clone = (T)Activator.CreateInstance (type);

            // The walk stops below DependencyObject, so static fields on DependencyObject itself
            // are never read.
            Type currentType = type;

            // Capture all properties that are dependency properties and copy them
            // from the source to the new clone

            while (currentType != typeof (DependencyObject))
            {
                // examine the child

                FieldInfo[] fields = currentType.GetFields (BindingFlags.Static |
                                                            BindingFlags.Public);

                for (int fieldIndex = 0; fieldIndex < fields.Length; ++fieldIndex)
                {
                    // The static fields are read, and only those holding a DependencyProperty are
                    // copied.
                    DependencyProperty dp = fields[fieldIndex].GetValue (source) as DependencyProperty;

                    if (dp != null)
                    {
                        // NameProperty is skipped so the clone does not carry the same name as the
                        // source inside one namescope.
                        if (fields[fieldIndex].Name != "NameProperty")
                        {
                            // A shallow copy or a non-DependencyObject value falls to the next
                            // branch. That branch skips the properties listed there and null
                            // values, and assigns the rest by reference.
                            var propVal = source.GetValue(dp) as DependencyObject;

                            // With deep set, a nested DependencyObject value is cloned recursively
                            // instead of shared.
                            if (propVal != null && deep)
                            {
                                object dupVal = Clone<DependencyObject> (propVal, true);
                                clone.SetValue (dp, dupVal);
                            }
                            else if ( 
                               fields[fieldIndex].Name != "CountProperty" &&
                               fields[fieldIndex].Name != "GeometryTransformProperty" &&
                               fields[fieldIndex].Name != "ActualWidthProperty" &&
                               fields[fieldIndex].Name != "ActualHeightProperty" &&
                               fields[fieldIndex].Name != "MaxWidthProperty" &&
                               fields[fieldIndex].Name != "MaxHeightProperty" &&
                               fields[fieldIndex].Name != "StyleProperty" &&
                               fields[fieldIndex].Name != "PixelWidthProperty" &&
                               fields[fieldIndex].Name != "PixelHeightProperty" &&
                               source.GetValue(dp) != null)
                               clone.SetValue (dp, source.GetValue( dp));
                        }
                    }
                }
                
                // This moves up one base type, so properties declared on every ancestor down from
                // DependencyObject are visited.
                currentType = currentType.BaseType;
            }

            // Get all properties that are not dependency properties and
            // copy them from the source to the new clone

            System.Reflection.PropertyInfo[] props = type.GetProperties ();
            for (int propIndex = 0; propIndex < props.Length; ++propIndex)
            {
                // skip these properties, we don't wish to set them during cloning
                if (props[propIndex].Name != "Name" &&
                    props[propIndex].Name != "Parent" &&
                    props[propIndex].CanRead && props[propIndex].CanWrite &&
                    !props[propIndex].PropertyType.IsArray &&
                    !props[propIndex].PropertyType.IsSubclassOf (typeof (DependencyObject)) &&
                    props[propIndex].GetIndexParameters ().Length == 0 &&
                    props[propIndex].GetValue (source, null) !=null &&
                    !(props[propIndex].GetValue (source, null) is DependencyObject) &&
                    props[propIndex].PropertyType.GetInterface ("IList", true) == null &&
                    props[propIndex].GetValue (source, null) != (object)0 &&
                    props[propIndex].GetValue (source, null) != (object)0.0 &&
                    props[propIndex].GetValue (source, null) != (object)0.0f

                )
                {
                    if(props[propIndex].GetValue (source, null)!= null)
                       props[propIndex].SetValue (clone, props[propIndex].GetValue (source, null), null);
                }
                else if (props[propIndex].PropertyType.GetInterface ("IList", true) != null &&
                         props[propIndex].GetValue (source, null) != null &&
                         props[propIndex].GetValue (clone, null) != null)
                {
                    // This is an IList.  We will want to enumerate and clone the objects
                    // in the collection so we don't have references clashes.

                    // get the collection

                    int Count = (int)props[propIndex].PropertyType.InvokeMember ("get_Count",
                                                                             BindingFlags.InvokeMethod,
                                                                             null, props[propIndex].GetValue (source, null),
                                                                             null);


                    // Items are added to the list the clone already holds, so the clone's
                    // constructor must create that list.
                    for (int x = 0; x < Count; ++x)
                    {
                        // get a sample item with a dependency property and clone it onto a new instance

                        object item = props[propIndex].PropertyType.InvokeMember ("get_Item",
                                                                                     BindingFlags.InvokeMethod,
                                                                                     null, props[propIndex].GetValue (source, null), new object[]{x});

                        // inspect the object.  if it is a dependency object and a deep copy
                        // was requested, clone it.

                        var dependencyItem = item as DependencyObject;
                        object itemToAdd = item;

                        if (dependencyItem != null && deep)
                        {
                            itemToAdd = Clone<DependencyObject> (dependencyItem, true);
                        }


                        // add to the collection
                        props[propIndex].PropertyType.InvokeMember ("Add",
                                                                    BindingFlags.InvokeMethod,
                                                                    null, props[propIndex].GetValue (clone, null),
                                                                    new object[] { itemToAdd });
                    }
                }
            }
            return clone;
        }

        /// <summary>
        /// This returns the key of the (skip+1)-th entry whose value equals value, in enumeration
        /// order, or default(T) when there are fewer matches. For example, if the entries enumerate
        /// as a:1, b:2, c:1, then value 1 with skip 1 gives c.
        /// </summary>
        public static T KeyFromValue<T, T1> (
               this Dictionary<T, T1> dict, T1 value, int skip)
        {
            foreach (KeyValuePair<T, T1> kvp in dict)
            {
                if (kvp.Value.Equals (value))
                {
                    // Because of the pre-decrement, skip 0 takes the first match and skip 1 the
                    // second.
                    if (--skip < 0) return kvp.Key;
                }
            }
            return default (T);
        }
        public static T KeyFromValue<T, T1> (this Dictionary<T, T1> dict, T1 value)
        {
            return KeyFromValue<T, T1> (dict, value, 0);
        }

        /// <summary>
        /// This yields in preorder, with a parent before its children and siblings in their
        /// original order. For example, roots A, B where A has A1, A2 give A, A1, A2, B. collection
        /// must return a non-null sequence for every node, and the data must be acyclic or the walk
        /// never ends.
        /// </summary>
        public static IEnumerable<T> WalkHierarchyDepthFirst<T> (this IEnumerable<T> root, Func<T, IEnumerable<T>> collection)
        {
            if (root != null)
            {
                // The roots are reversed, and children are reversed at 263, because the stack pops
                // the last pushed item first; this keeps the original order.
                var stack = new Stack<T> (root.Cast<T> ().Reverse ());
                while (stack.Count > 0)
                {
                    var node = stack.Pop ();
                    // This is lazy: a node's children are requested only after the caller has
                    // taken that node.
                    yield return node;

                    foreach (var child in collection (node).Cast<T> ().Reverse ())
                        stack.Push (child);
                }
            }
        }

        /// <summary>
        /// This yields in level order. The same tree gives A, B, A1, A2. It has the same non-null
        /// and acyclic rules as the depth-first walk.
        /// </summary>
        public static IEnumerable<T> WalkHierarchyBreadthFirst<T>(this IEnumerable<T> root, Func<T, IEnumerable<T>> collection)
        {
            if (root != null)
            {
                var queue = new Queue<T>(root);
                while (queue.Count > 0)
                {
                    var node = queue.Dequeue();
                    yield return node;

                    foreach (var child in collection(node))
                        queue.Enqueue(child);
                }
            }
        }


        /// <summary>
        /// Returns the given action unchanged.
        /// </summary>
        public static Action Action (Action d)
        {
            return d;
        }


        /// <summary>
        /// Gets the URI of the current application source.
        /// </summary>
        public static Uri ApplicationSource
        {
            get
            {
                // Application.Current must not be null when this is read.
                return Application.Current.Host.Source;
            }
        }

        #region Tag is now defined as a builtin Dependency Property in Silverlight 5
        public static void SetTag (DependencyObject obj, object value)
        {
            // Null clears the local value instead of storing null, so GetTag then returns the
            // default null.
            if (value != null) obj.SetValue (TagProperty, value);
            else obj.ClearValue (TagProperty);
        }

        public static object GetTag (DependencyObject obj)
        {
            return obj.GetValue (TagProperty);
        }
        #endregion
        #endregion xm_public_methods

        #region implementation
        #region debug print
		/// <summary>
		/// These overloads do nothing, but their arguments are still evaluated at each call.
		/// </summary>
		public static void DebugPrint (string format, object arg0) { }
		public static void DebugPrint (string format, object arg0, object arg1) { }
		public static void DebugPrint (string format, object arg0, object arg1, object arg2) { }
		public static void DebugPrint (string format, object arg0, object arg1, object arg2, object arg3) { }
        public static void DebugPrint (string format, object arg0, object arg1, object arg2, object arg3, object arg4) { }

        #endregion
        #endregion implementation
    }
}
