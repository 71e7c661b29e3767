/*
 * Computes an aggregate over a collection of data objects and writes it to a property of a target
 * object, using reflection. SetAggregate reads PropertyName from each item and applies the Rule:
 * First, Last, Min, Max, or a numeric Sum, Average or count. It converts the result to the source
 * property's type and stores it under ActualResultName. Reflected property lookups for the source
 * item type and the target type are cached, and refreshed only when those types change.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Globalization;


namespace ComponentArt.Silverlight.DataVisualization.Common
{
    public class DataHierarchyAggregationRule : FrameworkElement
    {
        /// <summary>
        /// The item type the cached reading property belongs to. It is compared with the first
        /// item's type on each call.
        /// </summary>
        internal System.Type ItemType
        {
            get;
            set;
        }

        /// <summary>
        /// Sum is the rule unless Rule is set otherwise.
        /// </summary>
        public DataHierarchyAggregationRule()
        {
            this.Rule = AggregationKind.Sum;
        }

        public AggregationKind Rule
        {
            get;
            set;
        }

        public string PropertyName
        {
            get;
            set;
        }

        public string ResultName
        {
            get;
            set;
        }

        /// <summary>
        /// A null or empty collection leaves the target untouched. The first item's type decides
        /// which property is read from every item.
        /// </summary>
        public virtual void SetAggregate(object targetObject, Collection<object> collection)
        {
            if (collection == null || collection.Count == 0)
            {
                return;
            }

            if (this.ItemType != collection[0].GetType())
            {
                this.ItemType = collection[0].GetType();
                this.readingPropertyInfo = this.ItemType.GetProperty(this.PropertyName);
            }
            // If the items have no public property named PropertyName, nothing is written.
            if (this.readingPropertyInfo == null)
            {
                return;
            }

            if (targetObject.GetType() != this.targetItemType)
            {
                this.targetItemType = targetObject.GetType();
                this.writingPropertyInfo = this.targetItemType.GetProperty(this.ActualResultName);
            }

            object result = null;

            // First and Last read a single item's value with no conversion or null check.
            if (this.Rule == AggregationKind.First)
            {
                result = readingPropertyInfo.GetValue(collection[0], null);
            }
            else if (this.Rule == AggregationKind.Last)
            {
                result = readingPropertyInfo.GetValue(collection[collection.Count - 1], null);
            }
            else if (this.Rule == AggregationKind.Min || this.Rule == AggregationKind.Max)
            {
                // Both start from the first item's value. Later items whose value is null or not
                // IComparable are skipped.
                IComparable min = readingPropertyInfo.GetValue(collection[0], null) as IComparable;
                IComparable max = readingPropertyInfo.GetValue(collection[0], null) as IComparable;
                for (int iItem = 1; iItem < collection.Count; iItem++)
                {
                    IComparable value = readingPropertyInfo.GetValue(collection[iItem], null) as IComparable;
                    if (value == null)
                    {
                        continue;
                    }
                    // If the first value was null, the first comparable value found later seeds
                    // both min and max.
                    if (min == null)
                    {
                        min = max = value;
                    }
                    if (value.CompareTo(min) < 0)
                    {
                        min = value;
                    }
                    else if (value.CompareTo(max) > 0)
                    {
                        max = value;
                    }
                }
                if (this.Rule == AggregationKind.Min)
                {
                    result = min;
                }
                else
                {
                    result = max;
                }
            }
            else
            {
                // Every item is converted to double. Example for Average: values 2, 4 and 9 give
                // sum 15 and count 3, so the result is 5.
                try
                {
                    double sum = 0;
                    long count = 0;
                    foreach (object dataObject in collection)
                    {
                        double d = System.Convert.ToDouble(this.readingPropertyInfo.GetValue(dataObject, null));
                        sum += d;
                        count++;
                    }

                    if (this.Rule == AggregationKind.Sum)
                    {
                        result = sum;
                    }
                    else if (this.Rule == AggregationKind.Average)
                    {
                        result = sum / count;
                    }
                    else
                    {
                        // Any rule kind not handled above yields the number of items.
                        result = count;
                    }
                }
                catch
                {
                    // If any value cannot be read or converted, the numeric result becomes 0.0.
                    result = 0.0;
                }
            }
            try
            {
                // The result is converted to the reading property's type, not the writing
                // property's type. For example, an Average of 5.0 over int values becomes 5. If
                // conversion or writing throws, including when no writable property was found, the
                // target is left unchanged.
                object resultConverted = System.Convert.ChangeType(
                    result,
                    this.readingPropertyInfo.PropertyType,
                    CultureInfo.CurrentCulture
                    );

                this.writingPropertyInfo.SetValue(targetObject, resultConverted, null);
            }
            catch (System.Exception)
            {
            }
        }

        System.Reflection.PropertyInfo readingPropertyInfo;
        System.Reflection.PropertyInfo writingPropertyInfo;
        System.Type targetItemType;

        /// <summary>
        /// Falls back to PropertyName, so without a ResultName the aggregate is written to a
        /// property with the same name as the one it was read from.
        /// </summary>
        internal string ActualResultName
        {
            get
            {
                if (!string.IsNullOrEmpty(this.ResultName))
                {
                    return this.ResultName;
                }

                return this.PropertyName;
            }
        }
    }
}
