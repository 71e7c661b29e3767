/*
 * Maps property names of an owner object to paths into a data item. SetDataSource then sets each
 * named property from the value a PropertyBinding reads at that path. A link applies only if it
 * was registered before SetDataSource is called. Registering the same property again replaces its
 * path.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// Binds properties of an object to paths into its data item: each link sets the named
    /// property from the item's value at the path.
    /// </summary>
    internal class DataLinks
    {
        #region Fields

        private readonly object owner;
        private readonly Dictionary<string, string> links = new Dictionary<string, string>();

        #endregion

        #region Constructor

        internal DataLinks(object owner)
        {
            this.owner = owner;
        }

        #endregion

        #region Internal methods

        internal void RegisterLink(string propertyName, string path)
        {
            links[propertyName] = path;
        }

        internal void SetDataSource(object dataSource)
        {
            foreach (KeyValuePair<string, string> link in links)
            {
                // A link with a null or empty path is skipped, and its property keeps its value.
                if (string.IsNullOrEmpty(link.Value))
                    continue;
                System.Reflection.PropertyInfo target = owner.GetType().GetProperty(link.Key);
                PropertyBinding binding = new PropertyBinding(link.Value, dataSource);
                // If the owner's type has no property of that name, or the path yields null, the
                // property is left as it was rather than cleared.
                if (target == null || binding.Value == null)
                    continue;
                // Color, double and string properties take the binding's converted value. A
                // property of any other type takes the raw value as is.
                object value = target.PropertyType == typeof(Color) ? binding.GetColor
                    : target.PropertyType == typeof(double) ? binding.GetDouble
                    : target.PropertyType == typeof(string) ? binding.GetString
                    : binding.Value;
                target.SetValue(owner, value, null);
            }
        }

        #endregion
    }
}
