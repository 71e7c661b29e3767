using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// The lines a tree map node shows: each entry is the path of a property of the node's data
    /// item, or a text shown as it is.
    /// </summary>
    public class TreeMapNodeAnnotation : ObservableCollection<string>
    {
        #region Public methods

        public Collection<string> GetStrings(object inputData)
        {
            Collection<string> strings = new Collection<string>();
            foreach (string entry in this)
            {
                System.Reflection.PropertyInfo property = inputData == null ? null : inputData.GetType().GetProperty(entry);
                strings.Add(property == null ? entry : Convert.ToString(property.GetValue(inputData, null), CultureInfo.CurrentCulture));
            }
            return strings;
        }

        public TextBlock GetTextBlock(object inputData, double width)
        {
            TextBlock textBlock = new TextBlock() { Text = string.Join(Environment.NewLine, GetStrings(inputData)), TextWrapping = TextWrapping.Wrap };
            if (width > 0)
                textBlock.Width = width;
            return textBlock;
        }

        /// <summary>
        /// A template that lists the strings it is given, one a line.
        /// </summary>
        public DataTemplate GetTextBlockTemplate(double width)
        {
            string widthAttribute = width > 0 ? " Width=\"" + width.ToString(CultureInfo.InvariantCulture) + "\"" : "";
            return (DataTemplate)XamlReader.Parse(
                "<DataTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"><ItemsControl ItemsSource=\"{Binding}\"" + widthAttribute + " /></DataTemplate>");
        }

        #endregion
    }
}
