/*
 * Checks the Clone method on a DependencyObject that holds an ObservableCollection. A deep clone
 * holds new item instances, while a shallow clone holds the very same items as the source.
 */
using System.Collections.ObjectModel;
using System.Windows;
using ComponentArt.Silverlight.DataVisualization.Utils;
using Xunit;

namespace DigitalDashboard.Tests
{
    public class ToolsTests
    {
        public class Reading : DependencyObject
        {
        }

        public class Readings : DependencyObject
        {
            public Readings()
            {
                // Items is filled here so the test can add to it at once and the clone has a list
                // to copy.
                Items = new ObservableCollection<Reading>();
            }

            public ObservableCollection<Reading> Items { get; set; }
        }

        [Fact]
        public void ADeepCloneCopiesTheItemsOfItsListsAndAShallowOneSharesThem()
        {
            Readings source = new Readings();
            source.Items.Add(new Reading());

            Assert.NotSame(source.Items[0], source.Clone(true).Items[0]);
            Assert.Same(source.Items[0], source.Clone(false).Items[0]);
        }
    }
}
