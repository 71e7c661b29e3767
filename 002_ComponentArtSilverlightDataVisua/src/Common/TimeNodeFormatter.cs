/*
 * Turns time nodes into display strings, using formatting schemas read from two XAML resources:
 * one for group labels and one for item labels. On the first request for either kind, the matching
 * resource is loaded, split by TimeUnit and kept in a static dictionary for later calls.
 * CreateItem then applies each schema's Format string to a node's start, end, fiscal-year bounds
 * and ordinals. The result is one string per schema defined for the node's time unit. The DateTime
 * overload first builds that node from the TimeContext level for the requested unit.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Resources;
using System.IO;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
    public class TimeNodeFormatter
    {
        #region Format Dictionaries

        /// <summary>
        /// Schemas in this resource are used when groupFormat is true; the item resource below is
        /// used otherwise.
        /// </summary>
        private const string fullFormatDictionaryPath =
            @"/ComponentArt.Silverlight.DataVisualization.Common;component/" +
            "TimeNodeFormattingGroupSchemas.xaml";

        private const string shortFormatDictionaryPath =
            @"/ComponentArt.Silverlight.DataVisualization.Common;component/" +
            "TimeNodeFormattingItemSchemas.xaml";

        /// <summary>
        /// Both caches stay null until GetSchemas first needs them, and are then reused for every
        /// later call.
        /// </summary>
        internal static Dictionary<TimeUnit, TimeFormattingSchemaCollection> groupFormattingDictionary;

        internal static Dictionary<TimeUnit, TimeFormattingSchemaCollection> itemFormattingDictionary;

        /// <summary>
        /// Groups the loaded schemas by TimeUnit and keeps their file order within each unit; for
        /// example, three Day schemas and one Month schema give two entries holding three and one
        /// schemas.
        /// </summary>
        internal static Dictionary<TimeUnit, TimeFormattingSchemaCollection> LoadFormatDictionary(string path)
        {
            TimeFormattingSchemaCollection allFormats = TimeFormattingSchemaCollection.LoadResource(new Uri(path, UriKind.RelativeOrAbsolute));
            var dict = new Dictionary<TimeUnit, TimeFormattingSchemaCollection>();
            TimeFormattingSchemaCollection formats;
            foreach (TimeFormattingSchema f in allFormats)
            {
                if (!dict.TryGetValue(f.TimeUnit, out formats))
                {
                    formats = new TimeFormattingSchemaCollection();
                    dict.Add(f.TimeUnit, formats);
                }
                formats.Add(f);
            }
            return dict;
        }

        /// <summary>
        /// Loads the chosen dictionary lazily on first use. A time unit with no schemas in the
        /// resource makes the final indexer throw KeyNotFoundException.
        /// </summary>
        public static TimeFormattingSchemaCollection GetSchemas(TimeUnit timeUnit, bool groupFormat)
        {
            Dictionary<TimeUnit, TimeFormattingSchemaCollection> dict = groupFormat ? groupFormattingDictionary : itemFormattingDictionary;
            if (dict == null)
            {
                if (groupFormat)
                {
                    groupFormattingDictionary = LoadFormatDictionary(fullFormatDictionaryPath);
                    dict = groupFormattingDictionary;
                }
                else
                {
                    itemFormattingDictionary = LoadFormatDictionary(shortFormatDictionaryPath);
                    dict = itemFormattingDictionary;
                }
            }
            return dict[timeUnit];
        }

        #endregion

        #region Formatting

        /// <summary>
        /// Returns one string per schema for the node's unit, in the same order the schemas appear
        /// in the resource.
        /// </summary>
        public static string[] Formatted(TimeNode node, bool groupFormat)
        {
            TimeFormattingSchemaCollection schemas = GetSchemas(node.TimeUnit, groupFormat);
            string[] result = new string[schemas.Count];
            for (int i = 0; i < schemas.Count; i++)
            {
                TimeFormattingItem item = schemas[i].CreateItem(node);
                result[i] = item.Formatted;
            }
            return result;
        }

        public static string Formatted(TimeNode node, TimeFormattingSchema schema)
        {
            TimeFormattingItem item = schema.CreateItem(node);
            return item.Formatted;
        }

        /// <summary>
        /// A null context is replaced by a default TimeContext. GetNodes is called with dateTime as
        /// both bounds, and only the first node it returns is formatted.
        /// </summary>
        public static string[] Formatted(DateTime dateTime, TimeUnit timeUnit, bool groupFormat, TimeContext timeContext)
        {
            if (timeContext == null)
                timeContext = new TimeContext(); //default
            TimeLevel level = timeContext.LevelMap[timeUnit];
            TimeNode node = level.GetNodes(timeContext, dateTime, dateTime)[0];
            return Formatted(node, groupFormat);
        }

        #endregion
    }

    /// <summary>
    /// Holds the outcome of applying one schema to one node: the node's bounds and the formatted
    /// text.
    /// </summary>
    internal class TimeFormattingItem
    {
        public DateTime Start { get; internal set; }
        public DateTime End { get; internal set; }
        public string Formatted { get; internal set; }

        public override string ToString()
        {
            return Formatted;
        }
    }

    /// <summary>
    /// Contains the directives for formatting a collection of TimeNode objects.
    /// </summary>
    public class TimeFormattingSchema
    {
        public TimeFormattingSchema()
        {
        }

        public TimeUnit TimeUnit { get; set; }

        public string Format { get; set; }

        /// <summary>
        /// Produces one item per node, in input order.
        /// </summary>
        internal List<TimeFormattingItem> ComputeListItems(TimeNode[] timeNodes)
        {
            List<TimeFormattingItem> result = new List<TimeFormattingItem>();

            foreach (TimeNode t in timeNodes)
            {
                result.Add(CreateItem(t));
            }
            return result;
        }

        /// <summary>
        /// A leading backslash marks an escaped format. "\{" only drops the backslash, while "\1{",
        /// "\2{" and "\3{" drop the two-character prefix and cut the result to its first 1, 2 or 3
        /// characters. For example, "\1{0:dddd}" on a Monday in English gives "M".
        /// </summary>
        internal TimeFormattingItem CreateItem(TimeNode timeNode)
        {
            int trimLength = 0;
            string format = Format;
            if (format.StartsWith(@"\{"))
            {
                format = format.Substring(1);
            }
            else if (format.StartsWith(@"\1{"))
            {
                trimLength = 1;
                format = format.Substring(2);
            }
            else if (format.StartsWith(@"\2{"))
            {
                trimLength = 2;
                format = format.Substring(2);
            }
            else if (format.StartsWith(@"\3{"))
            {
                trimLength = 3;
                format = format.Substring(2);
            }
            int value = timeNode.Ordinal;
            int yearValue = timeNode.YearOrdinal;
            System.Globalization.Calendar calendar = timeNode.Context.Calendar;

            System.DateTime fiscalStartDate;
            System.DateTime fiscalEndDate;
            // The fiscal bounds are January 1 of the calendar year that the node's start and end
            // fall in after FiscalOffset.Revert. If that computation throws, the plain calendar
            // years of start and end are used instead.
            try
            {
                FiscalOffset fo = timeNode.Context.FiscalOffset;
                fiscalStartDate = new DateTime(calendar.GetYear(fo.Revert(timeNode.Start, calendar)), 1, 1, calendar);
                fiscalEndDate = new DateTime(calendar.GetYear(fo.Revert(timeNode.End, calendar)), 1, 1, calendar);
            }
            catch
            {
                //Not allowed fiscal date calculations are just ignored
                fiscalStartDate = new DateTime(calendar.GetYear(timeNode.Start), 1, 1, calendar);
                fiscalEndDate = new DateTime(calendar.GetYear(timeNode.End), 1, 1, calendar);
            }

            // Placeholders available to a Format string: {0} start, {1} end minus one tick (so the
            // end is inclusive), {2} fiscal start, {3} fiscal end minus one tick, {4} node ordinal
            // and {5} year ordinal, all formatted with the context's culture.
            string formatStr = string.Format(timeNode.Context.Culture, format,
                timeNode.Start, timeNode.End.AddTicks(-1),
                fiscalStartDate, fiscalEndDate.AddTicks(-1),
                value, yearValue);

            // The cut only applies when the text is at least trimLength long, so shorter results
            // are kept whole.
            if (trimLength != 0 && formatStr.Length >= trimLength)
            {
                formatStr = formatStr.Substring(0, trimLength);
            }

            return new TimeFormattingItem()
            {
                Start = timeNode.Start,
                End = timeNode.End,
                Formatted = formatStr
            };
        }
    }

    /// <summary>
    /// Contains a collection of FormatDefinition objects.
    /// </summary>
    public class TimeFormattingSchemaCollection : ObservableCollection<TimeFormattingSchema>
    {
        /// <summary>
        /// Reads the resource as text and parses it with XamlReader. Returns null when no stream is
        /// found or when the parsed root is not a TimeFormattingSchemaCollection.
        /// </summary>
        public static TimeFormattingSchemaCollection LoadResource(Uri uri)
        {
            TimeFormattingSchemaCollection result = null;
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
            string[] resNames = asm.GetManifestResourceNames();
            StreamResourceInfo sri = Application.GetResourceStream(uri);
            if (sri != null && sri.Stream != null)
            {
                using (StreamReader sr = new StreamReader(sri.Stream))
                {
                    string str = sr.ReadToEnd();
                    result = XamlReader.Load(str) as TimeFormattingSchemaCollection;
                    sr.Close();
                }
                sri.Stream.Close();
            }
            return result;
        }
    }
}
