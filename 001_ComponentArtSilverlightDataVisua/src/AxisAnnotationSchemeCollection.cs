using System.Collections.Generic;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// A simple extension of a <see cref="List{T}"/> allowing access to items 
    /// an indexer by <see cref="INamedObject.Id"/>
    /// </summary>
    /// <typeparam name="T">Type of objects being stored</typeparam>
    public class NamedObjectList<T> : List<T>
    {
        public T this[string objectId]
        {
            get
            {
                // Linear search by Id; returns the first match, or default(T) when nothing matches
                // or the items do not implement INamedObject.
                foreach (T obj in this)
                {
                    INamedObject namedObj = obj as INamedObject;
                    if (namedObj != null)
                    {
                        if (namedObj.Id == objectId)
                            return obj;
                    }
                }
                return default(T);
            }
            set
            {
                // Assigning through the indexer ignores objectId and adds or replaces by the
                // value's own Id.
                this.Add(value);
            }
        }

        /// <summary>
        /// Overrides of Add, will insert or replace obj if the id like exists in the list
        /// </summary>
        /// <param name="obj"></param>
        new public void Add(T obj)
        {
            // Null items are silently ignored.
            if (obj == null) return;
            INamedObject namedObj = obj as INamedObject;
            if (namedObj == null)
                Utils.ExceptionHandler(this, new System.Exception("Cannot add object type '" + obj.GetType().Name + "' to a(n) '" + this.GetType().Name + "'."));
            int replacedIndex = -1;
            // Keeps at most one item per Id: a match is replaced in place, so the order of the
            // list is kept.
            for (int i = 0; i < Count; i++)
            {
                INamedObject existing = this[i] as INamedObject;
                if (namedObj.Id == existing.Id)
                {
                    replacedIndex = i;
                    break;
                }
            }
            if (replacedIndex >= 0)
            {
                base.RemoveAt(replacedIndex);
                base.Insert(replacedIndex, obj);

            }
            else
                base.Add(obj);
        }
    }

    public class AxisAnnotationSchemeCollection : NamedObjectList<AxisAnnotationScheme>
    {
        /// <summary>
        /// Minimum distance in pixels between axis labels.
        /// </summary>
        internal int MinLabelPxlDistance = 10;
    }
}
