/*
 * Checks that a collection of grid filter conditions becomes one SQL WHERE clause, with quotes and
 * brackets escaped and numbers written alike under any culture. It also checks that sorting a
 * SortableObservableCollection sends its listeners a single Reset.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using ComponentArt.Silverlight.DataVisualization.DataGrids;
using Xunit;

namespace DigitalDashboard.Tests
{
    public class GridDataTests
    {
        [Fact]
        public void AGridsFiltersBecomeTheWhereClauseItsServerIsAskedWith()
        {
            // Contains puts the value between % wildcards and doubles its apostrophe, and the City
            // condition chained with Or lands in the same parenthesised group as Name.
            GridViewCompoundDataCondition search = new GridViewCompoundDataCondition("Name", "O'Neil", GridViewDataConditionOperand.Contains)
            {
                CompoundOperator = GridViewDataConditionLogicalOperator.Or,
                CompoundCondition = new GridViewDataCondition("City", "Ro", GridViewDataConditionOperand.StartsWith)
            };
            // Each top-level condition becomes its own parenthesised term joined by AND: a null
            // value becomes IS NULL, an array with In becomes a quoted list, and the ] in Age] is
            // doubled to ]] inside the brackets.
            GridViewDataConditionCollection filters = new GridViewDataConditionCollection
            {
                search,
                new GridViewDataCondition("Manager", null),
                new GridViewDataCondition("Region", new object[] { "North", "East" }, GridViewDataConditionOperand.In),
                new GridViewDataCondition("Age]", 40, GridViewDataConditionOperand.GreaterThanOrEqual)
            };

            Assert.Equal("([Name] LIKE '%O''Neil%' OR [City] LIKE 'Ro%') AND ([Manager] IS NULL) AND ([Region] IN ('North','East')) AND ([Age]]] >= 40)", filters.ToSqlString());
            // An empty collection is expected to give 1 rather than an empty string.
            Assert.Equal("1", new GridViewDataConditionCollection().ToSqlString());
        }

        [Fact]
        public void AFilterNumberIsWrittenWithAPointWhateverTheCulture()
        {
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // de-DE writes 2.5 as 2,5, so any conversion that follows the current culture would
            // show up in the expected text.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                GridViewDataConditionCollection filters = new GridViewDataConditionCollection
                {
                    new GridViewDataCondition("Price", 2.5, GridViewDataConditionOperand.LessThan),
                    new GridViewDataCondition("Cost", 2.5m, GridViewDataConditionOperand.LessThan)
                };

                // Both are written with a point, the double bare and the decimal quoted.
                Assert.Equal("([Price] < 2.5) AND ([Cost] < '2.5')", filters.ToSqlString());
            }
            finally
            {
                // Restored in finally so that a failed assertion does not leave later tests on
                // this thread in de-DE.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ASortedCollectionTellsItsListenersOnce()
        {
            SortableObservableCollection<int> items = new SortableObservableCollection<int> { 5, 3, 9, 1 };
            List<NotifyCollectionChangedAction> changes = new List<NotifyCollectionChangedAction>();
            items.CollectionChanged += (sender, e) => changes.Add(e.Action);

            items.Sort(Comparer<int>.Create((a, b) => b.CompareTo(a)));

            Assert.Equal(new[] { 9, 5, 3, 1 }, items);
            // One Reset for the whole reorder, not one event per moved item.
            Assert.Equal("Reset", Assert.Single(changes).ToString());
        }
    }
}
