// Stand-in for Silverlight's ItemCollection being a collection of objects (IEnumerable<object>),
// so that the LINQ calls the application makes on a control's Items reach WPF's ItemCollection,
// which is enumerable only without a type.
using System;
using System.Linq;
using System.Windows.Controls;

public static class SilverlightItemCollection
{
    extension(ItemCollection items)
    {
        public int Count()
        {
            return items.Count;
        }

        public int Count(Func<object, bool> predicate)
        {
            return items.Cast<object>().Count(predicate);
        }

        public object FirstOrDefault(Func<object, bool> predicate)
        {
            return items.Cast<object>().FirstOrDefault(predicate);
        }

        public object SingleOrDefault(Func<object, bool> predicate)
        {
            return items.Cast<object>().SingleOrDefault(predicate);
        }
    }
}
