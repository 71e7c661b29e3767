/*
 * Holds the grid's internal data logic: building columns from the first data row, testing data
 * items or rendered rows against filter conditions, building group trees, and reacting to filter,
 * grouping, sort, page and items-source changes. When a _collectionView supports an operation, the
 * work goes to the view inside DeferRefresh. In Client mode these reactions rebuild the shared
 * _itemsList in place, in the order filter, sort, group, and reset RecordCount before Refresh.
 * Otherwise RequestData or RequestGroupData raises NeedData or NeedGroups so the host can supply
 * rows. Hierarchy arrangement and row refreshing are queued on the Dispatcher behind flags, so
 * repeated calls in one dispatcher turn collapse into one pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ComponentArt.Silverlight.DataVisualization.Common;
using GridViewDataConditionCompoundOperator = ComponentArt.Silverlight.DataVisualization.DataGrids.GridViewDataConditionLogicalOperator;

namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
  public partial class GridView : Control, IControl, IDisposable, IThemable, IPalettizable, IGridViewRenderer
  {
    /// <summary>
    /// Column schema comes from the first row only. For a nested ObservableCollection, each
    /// position becomes "ColumnN" bound to "[N]". Other ICollection rows are also handled by
    /// position. Plain objects get one column per public property, named and bound by the property
    /// name. A null source returns before UpdateDisplayColumns; an empty source adds nothing but
    /// still updates the display columns.
    /// </summary>
    internal void GenerateColumns(IEnumerable rows)
    {
      if (rows == null) return;
      if (rows is System.Collections.ObjectModel.ObservableCollection<System.Collections.ObjectModel.ObservableCollection<object>>)
      {
        if (((System.Collections.ObjectModel.ObservableCollection<System.Collections.ObjectModel.ObservableCollection<object>>)rows).Count > 0)
        {
          System.Collections.ObjectModel.ObservableCollection<object> oRow = ((System.Collections.ObjectModel.ObservableCollection<System.Collections.ObjectModel.ObservableCollection<object>>)rows)[0];
          for (int i = 0; i < oRow.Count; i++)
          {
            object oValue = oRow[i];
            // A null cell has no runtime type to read, so the column is typed object; a first row
            // {5, null} yields Column0 typed int and Column1 typed object.
            GridViewColumn col = this.GenerateColumn("Column" + i.ToString(), "[" + i.ToString() + "]", oValue == null ? typeof(object) : oValue.GetType());
            // A null from GenerateColumn skips that position, and later columns still use their
            // own index in name and binding, so gaps are possible.
            if (col != null) this.Columns.Add(col);
          }
        }
      }
      else
      {
        IEnumerator enumerator = rows.GetEnumerator();
        // Only the first element is read; a source with no elements, or whose first element is
        // null, produces no columns.
        if (enumerator.MoveNext())
        {
          object oRow = enumerator.Current;
          if (oRow != null)
          {
            if (oRow is System.Collections.ICollection)
            {
              for (int i = 0; i < ((System.Collections.ICollection)oRow).Count; i++)
              {
                // The type passed here is that of the row collection itself, not of the element at
                // position i.
                GridViewColumn col = this.GenerateColumn("Column" + i.ToString(), "[" + i.ToString() + "]", oRow.GetType());
                if (col != null) this.Columns.Add(col);
              }
            }
            else
            {
              // Every public property of the first row's runtime type becomes a column, so items
              // of other types later in the source add no columns.
              System.Reflection.PropertyInfo[] properties = oRow.GetType().GetProperties();
              foreach (System.Reflection.PropertyInfo pi in properties)
              {
                GridViewColumn col = this.GenerateColumn(pi.Name, pi.Name, pi.PropertyType);
                if (col != null) this.Columns.Add(col);
              }
            }
          }
        }
      }
      // Recomputes the displayed columns after the additions above.
      this.UpdateDisplayColumns();
    }

    /// <summary>
    /// Searches the rendered rows panel linearly by row Index. It returns null when _rows is not
    /// built or when no rendered child carries that index. Children that are not GridViewRow, such
    /// as groups, are skipped by the type test, so rows nested inside group elements are not found
    /// here.
    /// </summary>
    GridViewRow GetRowFromIndex(int index)
    {
      GridViewRow oFoundRow = null;
      if (_rows != null)
      {
        foreach (var child in _rows.Children)
        {
          FrameworkElement oRow = (FrameworkElement)child;
          if (oRow is GridViewRow && (oRow as GridViewRow).Index == index)
          {
            oFoundRow = oRow as GridViewRow;
            break;
          }
        }
      }

      return oFoundRow;
    }

    /// <summary>
    /// The three HeaderDrop methods look up the template part "GroupDropIndicatorContainer". When
    /// the template lacks it, Hide and Show do nothing and HeaderDropIsVisible returns false. The
    /// optional "GroupDropAnimation" storyboard in that part's resources is stopped here and
    /// started in HeaderDropShow.
    /// </summary>
    internal void HeaderDropHide()
    {
      FrameworkElement oDropIndicatorContainer = this.GetTemplateChild("GroupDropIndicatorContainer") as FrameworkElement;
      if (oDropIndicatorContainer != null)
      {
        oDropIndicatorContainer.Visibility = Visibility.Collapsed;
        if (oDropIndicatorContainer.Resources.Contains("GroupDropAnimation"))
        {
          var sb = oDropIndicatorContainer.Resources["GroupDropAnimation"] as System.Windows.Media.Animation.Storyboard;
          if (sb != null)
            sb.Stop();
        }
      }
    }

    /// <summary>
    /// Shows the indicator and starts its storyboard; a resource under that key that is not a
    /// Storyboard is ignored.
    /// </summary>
    internal void HeaderDropShow()
    {
      FrameworkElement oDropIndicatorContainer = this.GetTemplateChild("GroupDropIndicatorContainer") as FrameworkElement;
      if (oDropIndicatorContainer != null)
      {
        oDropIndicatorContainer.Visibility = Visibility.Visible;
        if (oDropIndicatorContainer.Resources.Contains("GroupDropAnimation"))
        {
          var sb = oDropIndicatorContainer.Resources["GroupDropAnimation"] as System.Windows.Media.Animation.Storyboard;
          if (sb != null)
            sb.Begin();
        }
      }
    }

    internal bool HeaderDropIsVisible()
    {
      FrameworkElement oDropIndicatorContainer = this.GetTemplateChild("GroupDropIndicatorContainer") as FrameworkElement;
      return oDropIndicatorContainer != null && oDropIndicatorContainer.Visibility == Visibility.Visible;
    }

    /// <summary>
    /// Tests an arbitrary data item against the grid's own Filters collection; this is the form
    /// used as a collection-view predicate and while loading rows.
    /// </summary>
    internal bool AreFiltersPassedByObject(object dataItem)
    {
      return this.AreFiltersPassedByObject(this.Filters, dataItem);
    }

    /// <summary>
    /// Conditions are combined with AND, and evaluation stops at the first failure; an empty
    /// collection passes every item.
    /// </summary>
    internal bool AreFiltersPassedByObject(GridViewDataConditionCollection arConditions, object dataItem)
    {
      foreach (GridViewDataCondition oCondition in arConditions)
      {
        if (!this.IsFilterPassedByObject(oCondition, dataItem)) return false;
      }
      return true;
    }

    internal bool AreFiltersPassedByRow(GridViewRow oRow)
    {
      return this.AreFiltersPassedByRow(this.Filters, oRow);
    }

    /// <summary>
    /// Same AND rule with early exit, but values come from a rendered row's cells instead of the
    /// data item's properties.
    /// </summary>
    internal bool AreFiltersPassedByRow(GridViewDataConditionCollection arConditions, GridViewRow oRow)
    {
      foreach (GridViewDataCondition oCondition in arConditions)
      {
        if (!this.IsFilterPassedByRow(oCondition, oRow)) return false;
      }
      return true;
    }

    /// <summary>
    /// Before comparing, the condition's string value is converted to the cell's type where
    /// possible. For an int cell, an empty string becomes 0 and a numeric string is parsed, so "42"
    /// compares as 42. For a DateTime cell, a parsable string becomes a DateTime. Strings that fail
    /// to parse, and all other cell types, keep the value unchanged.
    /// </summary>
    internal bool IsConditionSatisfiedByValue(GridViewDataCondition oCondition, object cellValue)
    {
      object dataFieldValue = oCondition.DataFieldValue;

      if (cellValue is int)
      {
        int iData;
        if (dataFieldValue is string)
        {
          if ((string)dataFieldValue == "")
            dataFieldValue = 0;
          else if (int.TryParse((string)dataFieldValue, out iData))
            dataFieldValue = iData;
        }
      }
      else if (cellValue is DateTime)
      {
        DateTime dtValue;
        if (dataFieldValue is string)
        {
          if (DateTime.TryParse((string)dataFieldValue, out dtValue))
            dataFieldValue = dtValue;
        }
      }

      // Stays false whenever a case below cannot evaluate, for example In without a list or an
      // ordering test on a null cell.
      bool bResult = false;
      switch (oCondition.Operand)
      {
        case GridViewDataConditionOperand.Equals:
          // Text operands compare lowercased string forms, so "ABC" equals "abc" and cell 42
          // equals value "42". Convert.ToString turns null into an empty string, so a null cell
          // equals an empty value.
          bResult = Convert.ToString(cellValue).ToLower() == Convert.ToString(dataFieldValue).ToLower();
          break;
        case GridViewDataConditionOperand.NotEqualTo:
          bResult = Convert.ToString(cellValue).ToLower() != Convert.ToString(dataFieldValue).ToLower();
          break;
        case GridViewDataConditionOperand.StartsWith:
          bResult = Convert.ToString(cellValue).ToLower().StartsWith(Convert.ToString(dataFieldValue).ToLower());
          break;
        case GridViewDataConditionOperand.Contains:
          bResult = Convert.ToString(cellValue).ToLower().Contains(Convert.ToString(dataFieldValue).ToLower());
          break;
        // Membership uses the list's own Contains on the raw cell value, so unlike Equals it is
        // exact and case-sensitive; a value that is not a list makes In fail for every item.
        case GridViewDataConditionOperand.In:
          if (oCondition.DataFieldValue is System.Collections.IList)
          {
            bResult = ((System.Collections.IList)oCondition.DataFieldValue).Contains(cellValue);
          }
          break;
        // NotIn with a value that is not a list passes every item, the reverse of In.
        case GridViewDataConditionOperand.NotIn:
          if (dataFieldValue is System.Collections.IList)
          {
            bResult = !((System.Collections.IList)oCondition.DataFieldValue).Contains(cellValue);
          }
          else
          {
            bResult = true;
          }
          break;
        // Ordering operands need a non-null IComparable cell, otherwise they are false. CompareTo
        // receives the converted value, so an int cell with an unparsable string passes a string
        // to Int32.CompareTo, which throws ArgumentException.
        case GridViewDataConditionOperand.GreaterThan:
          if (cellValue is System.IComparable && cellValue != null)
          {
            bResult = ((System.IComparable)cellValue).CompareTo(dataFieldValue) > 0;
          }
          break;
        case GridViewDataConditionOperand.GreaterThanOrEqual:
          if (cellValue is System.IComparable && cellValue != null)
          {
            bResult = ((System.IComparable)cellValue).CompareTo(dataFieldValue) >= 0;
          }
          break;
        case GridViewDataConditionOperand.LessThan:
          if (cellValue is System.IComparable && cellValue != null)
          {
            bResult = ((System.IComparable)cellValue).CompareTo(dataFieldValue) < 0;
          }
          break;
        case GridViewDataConditionOperand.LessThanOrEqual:
          if (cellValue is System.IComparable && cellValue != null)
          {
            bResult = ((System.IComparable)cellValue).CompareTo(dataFieldValue) <= 0;
          }
          break;
        // Any other operand throws, so an operand enum value only works with client-side filtering
        // once it has a case here.
        default:
          throw new NotImplementedException("Filter operand " + oCondition.Operand.ToString() + " is not yet supported on the client.");
      }

      return bResult;
    }

    /// <summary>
    /// Reads the named property by reflection, evaluates the condition, and for a compound
    /// condition folds in its chained CompoundCondition recursively. The chain nests to the right,
    /// so A And B Or C evaluates as A &amp;&amp; (B || C). The &amp;&amp; and || operators also
    /// skip the chained condition once the result is decided.
    /// </summary>
    internal bool IsFilterPassedByObject(GridViewDataCondition oCondition, object dataItem)
    {
      Type dataType = dataItem.GetType();

      // DataFieldName must match a public property of the item's runtime type, matched with
      // Type.GetProperty's default case-sensitive lookup.
      System.Reflection.PropertyInfo pi = dataType.GetProperty(oCondition.DataFieldName);
      object cellValue = pi.GetValue(dataItem, null);

      bool bSatisfied = this.IsConditionSatisfiedByValue(oCondition, cellValue);

      if (oCondition is GridViewCompoundDataCondition)
      {
        if ((oCondition as GridViewCompoundDataCondition).CompoundCondition != null)
        {
          switch ((oCondition as GridViewCompoundDataCondition).CompoundOperator)
          {
            case GridViewDataConditionCompoundOperator.Or:
              bSatisfied = bSatisfied || this.IsFilterPassedByObject((oCondition as GridViewCompoundDataCondition).CompoundCondition, dataItem);
              break;
            case GridViewDataConditionCompoundOperator.And:
              bSatisfied = bSatisfied && this.IsFilterPassedByObject((oCondition as GridViewCompoundDataCondition).CompoundCondition, dataItem);
              break;
          }
        }
      }
      return bSatisfied;
    }

    internal bool IsFilterPassedByRow(GridViewDataCondition oCondition, GridViewRow oRow)
    {
      // The column named by DataFieldName supplies the cell Index, and the cell's Content is the
      // tested value, so a condition must name an existing column.
      object cellValue = oRow.Cells[this.Columns[oCondition.DataFieldName].Index].Content;

      bool bSatisfied = this.IsConditionSatisfiedByValue(oCondition, cellValue);

      if (oCondition is GridViewCompoundDataCondition)
      {
        if ((oCondition as GridViewCompoundDataCondition).CompoundCondition != null)
        {
          switch ((oCondition as GridViewCompoundDataCondition).CompoundOperator)
          {
            case GridViewDataConditionCompoundOperator.Or:
              bSatisfied = bSatisfied || this.IsFilterPassedByRow((oCondition as GridViewCompoundDataCondition).CompoundCondition, oRow);
              break;
            case GridViewDataConditionCompoundOperator.And:
              bSatisfied = bSatisfied && this.IsFilterPassedByRow((oCondition as GridViewCompoundDataCondition).CompoundCondition, oRow);
              break;
          }
        }
      }

      return bSatisfied;
    }

    /// <summary>
    /// A cell counts as selected in four cases: it has no owning column and its row item is
    /// selected; its whole column is selected; its whole row is selected; or both its column and
    /// its row item are in the selections. For example, SelectedColumns {Price} with SelectedItems
    /// {item3} selects only the Price cell of item3.
    /// </summary>
    internal bool IsCellSelected(GridViewCell cell)
    {
      return cell.OwningColumn == null && SelectedItems.Contains(cell.OwningRow.DataItem) ||
                  this.IsColumnSelected(cell.OwningColumn) ||
                  this.IsRowSelected(cell.OwningRow) ||
                  SelectedColumns.Contains(cell.OwningColumn) && SelectedItems.Contains(cell.OwningRow.DataItem);
    }

    /// <summary>
    /// A column is fully selected only while no items are selected; once any item is selected,
    /// column selection narrows to intersections in IsCellSelected.
    /// </summary>
    internal bool IsColumnSelected(GridViewColumn column)
    {
      return SelectedColumns.Contains(column) && SelectedItems.Count == 0;
    }

    /// <summary>
    /// In the same way, a row is fully selected only while no columns are selected.
    /// </summary>
    internal bool IsRowSelected(GridViewRow row)
    {
      return SelectedItems.Contains(row.DataItem) && SelectedColumns.Count == 0;
    }

    /// <summary>
    /// Only Client mode pages rows locally: with PageSize 20 and CurrentPageIndex 2, indices 40
    /// through 59 are visible. In every other mode each row counts as visible.
    /// </summary>
    internal bool IsRowVisible(GridViewRow row)
    {
      return RunningMode != GridViewRunningMode.Client || (
        row.Index >= CurrentPageIndex * PageSize && row.Index < (CurrentPageIndex + 1) * PageSize);
    }

    internal void KeyboardNavigateTo(int displayIndex)
    {
    }

    /// <summary>
    /// Builds one level of groups under oParentGroup, or the top-level _loadedGroups when it is
    /// null. Items are scanned in their current order, and a new group starts each time the
    /// grouping column's value changes. Items must therefore already be sorted by the grouping
    /// columns: values A, A, B, A give three groups A, B, A. Returns the number of groups at this
    /// level only.
    /// </summary>
    internal int LoadGroups(GridViewGroup oParentGroup)
    {
      // Depth of the level being built: 0 at the top, otherwise parent depth + 1; it indexes
      // Groupings to pick this level's column.
      int parentGroupLevel = oParentGroup == null ? 0 : oParentGroup.Depth + 1;
      if (Groupings.Count < parentGroupLevel) return 0;

      GridViewColumn groupColumn = Groupings[parentGroupLevel].Column;

      int iDescendantGroupCount = 0;

      // Groups already at this level are discarded and rebuilt from scratch.
      var groups = oParentGroup != null ? oParentGroup.Groups : _loadedGroups;
      groups.Clear();

      // The top level reads every loaded item; nested levels read only the parent group's Items.
      System.Collections.IList items = oParentGroup == null ? _itemsList : oParentGroup.Items;

      // A fresh Guid cannot equal any string value, so the first item always opens a group.
      object curValue = Guid.NewGuid();
      GridViewGroup curGroup = null;
      foreach (var item in items)
      {
        string stringValue = null;
        // The group value is the item's public property named by the column's ColumnName, passed
        // through Convert.ToString, so a null value groups as an empty string.
        var prop = item.GetType().GetProperty(groupColumn.ColumnName);
        stringValue = Convert.ToString(prop.GetValue(item, null));

        if (!this.AreObjectsSame(curValue, stringValue))
        {
          curValue = stringValue;
          iDescendantGroupCount++;

          // GroupLoaded fires for each group only once the next one begins, so the last group of
          // each level is never announced here.
          if (curGroup != null && this.GroupLoaded != null)
            this.GroupLoaded(this, new GridViewGroupEventArgs(curGroup));

          curGroup = new GridViewGroup(this, oParentGroup, groupColumn, stringValue);
          groups.Add(curGroup);
        }
        // RowIndices hold positions in the full _itemsList found by IndexOf, so an item reference
        // that appears twice maps to its first position both times.
        curGroup.RowIndices.Add(_itemsList.IndexOf(item));
      }
      // Recurses into each new group while deeper groupings remain; the groups counted by the
      // recursive calls are not added to this level's return value.
      if (Groupings.Count > parentGroupLevel + 1)
      {
        foreach (GridViewGroup group in groups)
        {
          this.LoadGroups(group);
        }
      }

      return iDescendantGroupCount;
    }

    /// <summary>
    /// With no groupings, groups are cleared and in Client mode RecordCount is set to the item
    /// count. Otherwise the whole tree is built from the top. In Client mode IndexClientGroups then
    /// indexes the groups. Returns the top-level group count, or 0 when ungrouped.
    /// </summary>
    internal int LoadGroups()
    {
      if (Groupings.Count == 0)
      {
        _loadedGroups.Clear();
        if (RunningMode == GridViewRunningMode.Client)
          RecordCount = _itemsList.Count;

        return 0;
      }

      int groupCount = this.LoadGroups((GridViewGroup)null);
      if (RunningMode == GridViewRunningMode.Client)
      {
        IndexClientGroups();
      }

      return groupCount;
    }

    internal void LoadRows(IEnumerable rows)
    {
      this.LoadRows(rows, null);
    }
    /// <summary>
    /// Without a group, the item list is cleared first, so the load replaces existing data. Each
    /// item is tested against Filters and only passing items are added. _dataLoaded is set only
    /// when rows is non-null, and it later gates client sorting and grouping.
    /// </summary>
    internal void LoadRows(IEnumerable rows, GridViewGroup oGroup)
    {
      if (oGroup == null)
        _itemsList.Clear();

      if (rows == null)
        return;

      IEnumerator enumerator = rows.GetEnumerator();
      while (enumerator.MoveNext())
      {
        object row = enumerator.Current;
        if (this.AreFiltersPassedByObject(row))
        {
          this.LoadRow(row, oGroup);
        }
      }
      _dataLoaded = true;
    }

    /// <summary>
    /// Appends one item. In Client mode RecordCount follows the list size after each add.
    /// UpdateHierarchy runs for every item but schedules at most one arrangement.
    /// </summary>
    internal void LoadRow(object dataItem, GridViewGroup oGroup)
    {
      _itemsList.Add(dataItem);
      if (RunningMode == GridViewRunningMode.Client)
        RecordCount = _itemsList.Count;

      UpdateHierarchy();
    }

    /// <summary>
    /// Does nothing unless both ItemKeyPath and ParentItemKeyPath are set. Otherwise it queues
    /// ArrangeHierarchy and Refresh on the Dispatcher. While that work is pending,
    /// _updateHierarchyScheduled turns later calls into no-ops, so loading 1000 rows queues one
    /// arrangement instead of 1000.
    /// </summary>
    internal void UpdateHierarchy()
    {
      if (_updateHierarchyScheduled || string.IsNullOrEmpty(this.ItemKeyPath) || string.IsNullOrEmpty(this.ParentItemKeyPath))
        return;

      this.Dispatcher.BeginInvoke((Action)(() =>
      {
        this.ArrangeHierarchy(this.ItemKeyPath, this.ParentItemKeyPath);
        this.Refresh();
        _updateHierarchyScheduled = false;
      }));

      // Set after queueing; the callback runs on a later dispatcher turn and clears the flag only
      // after arranging and refreshing.
      _updateHierarchyScheduled = true;
    }

    /// <summary>
    /// Changes the column's display index, redraws, then raises ColumnReordered with the moved
    /// column.
    /// </summary>
    internal void MoveColumn(GridViewColumn oMovingColumn, int iDestinationDisplayIndex)
    {
      this.SetColumnDisplayIndex(oMovingColumn, iDestinationDisplayIndex);
      this.Refresh();
      if (this.ColumnReordered != null)
        this.ColumnReordered(this, new GridViewColumnEventArgs(oMovingColumn));
    }

    /// <summary>
    /// These On and Raise methods call their handler only when one is attached.
    /// </summary>
    internal void OnRowDetailsLoaded(GridViewRowDetailsEventArgs args)
    {
      if (this._rowDetailsLoaded != null)
        this._rowDetailsLoaded(this, args);
    }
    internal void OnRowDetailsVisibilityChanged(GridViewRowDetailsEventArgs args)
    {
      if (this._rowDetailsVisibilityChanged != null)
        this._rowDetailsVisibilityChanged(this, args);
    }

    internal void RaiseCellClicked(GridViewCell cell)
    {
      if (this.CellClicked != null)
        this.CellClicked(this, new GridViewCellEventArgs(cell));
    }

    internal void RaiseColumnDroppedOnTarget(GridViewColumnDropEventArgs args)
    {
      if (this.ColumnDroppedOnTarget != null)
        this.ColumnDroppedOnTarget(this, args);
    }

    /// <summary>
    /// When args is null, a new GridViewNeedDataCancelEventArgs for this grid is created, which is
    /// how RequestData's ungrouped path calls it.
    /// </summary>
    internal void RaiseNeedData(GridViewNeedDataCancelEventArgs args, bool bLoadingEffect)
    {
      if (this.NeedData != null)
      {
        if (args == null)
          args = new GridViewNeedDataCancelEventArgs(this);

        if (this.NeedData != null)
          this.NeedData(this, args);
      }
    }

    /// <summary>
    /// Unlike RaiseNeedData, args are passed through as given and never created here.
    /// </summary>
    internal void RaiseNeedGroups(GridViewNeedGroupsCancelEventArgs args, bool bLoadingEffect)
    {
      if (this.NeedGroups != null)
      {
        if (this.NeedGroups != null)
          this.NeedGroups(this, args);
      }
    }

    internal void RaiseRowClicked(GridViewRow oRow)
    {
      if (this._rowClicked != null)
        this._rowClicked(this, new GridViewRowEventArgs(oRow));
    }

    internal void RaiseRowDoubleClicked(GridViewRow oRow)
    {
      if (this._rowDoubleClicked != null)
        this._rowDoubleClicked(this, new GridViewRowEventArgs(oRow));
    }

    /// <summary>
    /// Packs the dropped row, the target row and the target element into one event argument.
    /// </summary>
    internal void RaiseRowDropped(GridViewRow oRow, GridViewRow oTargetRow, FrameworkElement target)
    {
      if (this._rowDropped != null)
        this._rowDropped(this, new GridViewRowDropEventArgs(oRow) { TargetRow = oTargetRow, TargetElement = target });
    }

    /// <summary>
    /// Applies the current Filters. A filterable collection view gets AreFiltersPassedByObject as
    /// its predicate. In Client mode _itemsList is rebuilt and re-tested, then sorting and grouping
    /// are reapplied and the grid refreshed. In other modes the host is asked for data.
    /// FilterChanged fires in every case.
    /// </summary>
    internal void ReactToFilterChange(bool bProgressive)
    {
      if (_collectionView != null && _collectionView.CanFilter)
      {
        using (_collectionView.DeferRefresh())
        {
          _collectionView.Filter = AreFiltersPassedByObject;
        }
      }
      else if (RunningMode == GridViewRunningMode.Client)
      {
        if (Filters.Count == 0)
        {
          _itemsList.Clear();
          // With no filters, the list is refilled from the source; a source that is not an IList
          // leaves the list empty.
          if (_itemsSourceEnumerable is System.Collections.IList)
          {
            foreach (object item in _itemsSourceEnumerable as System.Collections.IList)
            {
              _itemsList.Add(item);
            }
          }
        }
        else if (_itemsSourceEnumerable is System.Collections.IList)
        {
          // When bProgressive is set, only the current filtered list is re-tested, so this only
          // suits filters that narrow the previous result. It is copied first because _itemsList
          // is both the input and the output. Otherwise the full source is re-tested.
          System.Collections.IList items = bProgressive ? new List<object>(_itemsList) : _itemsSourceEnumerable as System.Collections.IList;
          _itemsList.Clear();
          for (int i = 0; i < items.Count; i++)
          {
            if (AreFiltersPassedByObject(items[i]))
              _itemsList.Add(items[i]);
          }
        }
        // Sorting runs before grouping because LoadGroups starts a new group at every value change
        // and needs equal values next to each other.
        if (Sortings.Count > 0)
          ReactToSortCommand();
        if (Groupings.Count > 0)
          LoadGroups();
        else
          RecordCount = _itemsList.Count;

        Refresh();
      }
      else
      {
        RequestData();
      }

      if (FilterChanged != null)
        FilterChanged(this, new GridViewFilterChangedEventArgs(Filters));
    }

    /// <summary>
    /// A BeforeGroupingChanged handler can cancel, leaving Sortings and data untouched. Otherwise
    /// Sortings is replaced by one sorting per grouping, in the same order and directions, and any
    /// earlier sorting is dropped. For example, grouping by Region then City leaves exactly those
    /// two sortings.
    /// </summary>
    internal void ReactToGroupingChange()
    {
      if (BeforeGroupingChanged != null)
      {
        GridViewGroupingChangedCancelEventArgs args = new GridViewGroupingChangedCancelEventArgs(Groupings);
        BeforeGroupingChanged(this, args);
        if (args.Cancel)
          return;
      }

      Sortings.Clear();
      foreach (GridViewGrouping g in Groupings)
      {
        Sortings.Add(new GridViewSorting(g.Column, g.Direction));
      }

      // A collection view that can group gets one PropertyGroupDescription per grouping and does
      // the grouping itself, so the grid's own groups are cleared.
      if (_collectionView != null && _collectionView.CanGroup)
      {
        _loadedGroups.Clear();
        using (_collectionView.DeferRefresh())
        {
          _collectionView.GroupDescriptions.Clear();
          foreach (GridViewGrouping g in Groupings)
          {
            _collectionView.GroupDescriptions.Add(new System.Windows.Data.PropertyGroupDescription(g.Column.ColumnName));
          }
        }
      }
      else if (RunningMode == GridViewRunningMode.Client)
      {
        // Sorts _itemsList by the copied sortings, which also fires the sorting events, then
        // regroups only if data has already loaded.
        ReactToSortCommand();

        if (_dataLoaded)
          this.LoadGroups();
      }
      else if (RunningMode == GridViewRunningMode.Callback)
      {
        // Callback mode drops loaded groups and the group access index before asking the host, so
        // the page is rebuilt from fresh results.
        _loadedGroups.Clear();
        _groupAccessIndex = null;
        RequestData();
      }

      Refresh();
      if (GroupingChanged != null)
        GroupingChanged(this, new GridViewGroupingChangedEventArgs(Groupings));
    }

    /// <summary>
    /// Runs after new items arrive. Grouped data is regrouped first. In Client mode, RecordOffset
    /// is reset to -1, and then either the groups are indexed or RecordCount is set from the item
    /// count.
    /// </summary>
    internal void ReactToItemsSourceChange()
    {
      if (Groupings.Count > 0)
      {
        this.LoadGroups();
      }

      if (RunningMode == GridViewRunningMode.Client)
      {
        RecordOffset = -1;
        if (Groupings.Count > 0)
        {
          IndexClientGroups();
        }
        else
        {
          RecordCount = _itemsList.Count;
        }
      }
      Refresh();
    }

    /// <summary>
    /// Does nothing when paging is off. PageIndexChanged fires before any data moves. A paged
    /// collection view is moved only when its own PageIndex differs from _currentPageIndex. In
    /// Callback mode without a view, the host is asked for the page.
    /// </summary>
    internal void ReactToPageChange()
    {
      if (!AllowPaging)
        return;

      if (PageIndexChanged != null)
        PageIndexChanged(this, new GridViewPageIndexChangedEventArgs(_currentPageIndex));

      if (_collectionView != null)
      {
        var iPaged = _collectionView as System.ComponentModel.IPagedCollectionView;
        if (iPaged != null && iPaged.CanChangePage && (iPaged.PageIndex != this._currentPageIndex))
        {
          iPaged.MoveToPage(_currentPageIndex);
        }
      }
      else if (RunningMode == GridViewRunningMode.Callback)
      {
        RequestData();
      }
      Refresh();
    }

    /// <summary>
    /// A BeforeSortingChanged handler can cancel. Otherwise the sortings go to a sort-capable view,
    /// or to the host in Callback mode, or sort _itemsList in place in Client mode. Afterwards each
    /// column's SortState mirrors Sortings.
    /// </summary>
    internal void ReactToSortCommand()
    {
      if (BeforeSortingChanged != null)
      {
        GridViewSortingChangedCancelEventArgs args = new GridViewSortingChangedCancelEventArgs(Sortings);
        BeforeSortingChanged(this, args);
        if (args.Cancel)
          return;
      }

      if (_collectionView != null && _collectionView.CanSort)
      {
        using (_collectionView.DeferRefresh())
        {
          _collectionView.SortDescriptions.Clear();
          foreach (GridViewSorting s in Sortings)
          {
            _collectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription(s.Column.ColumnName, s.Direction == SortDirection.Ascending ? System.ComponentModel.ListSortDirection.Ascending : System.ComponentModel.ListSortDirection.Descending));
          }
        }
      }
      else if (RunningMode == GridViewRunningMode.Callback)
      {
        RequestData();
      }
      else if (RunningMode == GridViewRunningMode.Client)
      {
        if (_dataLoaded && Sortings.Count > 0)
        {
          GridViewObjectComparer comparer = new GridViewObjectComparer(Sortings);

          // Sorting reorders _itemsList, so group RowIndices built earlier refer to old positions
          // until LoadGroups runs again; the filter and grouping reactions both regroup after
          // sorting.
          _itemsList.Sort(comparer);
        }
        UpdateHierarchy();
      }

      // Each column gets the direction of the first sorting that names it, or null when none does.
      foreach (GridViewColumn column in Columns)
      {
        column.SortState = null;
        foreach (GridViewSorting s in Sortings)
        {
          if (s.Column == column)
          {
            column.SortState = s.Direction;
            break;
          }
        }
      }
      Refresh();

      if (_sortingChanged != null)
        _sortingChanged(this, new GridViewSortingChangedEventArgs(Sortings));
    }

    /// <summary>
    /// Queues one refresh pass over the four row panels, skipping null ones. Rows refresh
    /// themselves and groups refresh their own rows. While the pass is pending, _refreshRowsQueued
    /// turns further calls into no-ops.
    /// </summary>
    internal void RefreshRows()
    {
      Action refreshRows = null;

      if (!_refreshRowsQueued)
      {
        _refreshRowsQueued = true;
        this.Dispatcher.BeginInvoke(refreshRows ?? (refreshRows = () =>
        {
          foreach (var rows in new System.Windows.Controls.Panel[] { _rows, _frozenRowsContainer, _frozenColumnsContainer, _frozenRowsFrozenColumnsContainer })
          {
            if (rows != null)
            {
              foreach (var child in rows.Children)
              {
                FrameworkElement row = (FrameworkElement)child;
                if (row is GridViewRow)
                {
                  (row as GridViewRow).Refresh();
                }
                else if (row is GridViewGroup)
                {
                  (row as GridViewGroup).RefreshRows();
                }
              }
            }
          }
          _refreshRowsQueued = false;
        }));
      }
    }

    /// <summary>
    /// Asks the host for data. Without groupings it raises NeedData with default args. With
    /// PreExpandGroups it raises NeedData, adding a NotIn filter on the first grouping column
    /// listing the values of collapsed groups. Otherwise it raises NeedGroups for the current page,
    /// unless that page's groups are already loaded. If no NeedGroups handler is attached, it
    /// throws.
    /// </summary>
    void RequestData()
    {
      if (this.Groupings.Count > 0)
      {
        if (this.PreExpandGroups)
        {
          GridViewNeedDataCancelEventArgs args = new GridViewNeedDataCancelEventArgs(this);
          if (_collapsedGroups.Count > 0)
          {
            var statesToOmit = new System.Collections.ObjectModel.ObservableCollection<object>();
            foreach (GridViewGroup group in _collapsedGroups)
            {
              statesToOmit.Add(group.Value);
            }
            args.Filters.Add(new GridViewDataCondition(this.Groupings[0].Column.ColumnName, statesToOmit, GridViewDataConditionOperand.NotIn));
          }
          RaiseNeedData(args, true);
        }
        else
        {
          if (this.NeedGroups != null)
          {
            bool bShouldRefreshOnNeedGroups = true;
            if (_groupAccessIndex != null)
            {
              // A RecordOffset outside the access index, or an entry without a start group, means
              // the page's groups are unknown, so a request is made.
              if (RecordOffset < 0 || _groupAccessIndex.Count <= RecordOffset)
              {
                bShouldRefreshOnNeedGroups = false;
              }
              else if (_groupAccessIndex[RecordOffset].StartGroup == null)
              {
                bShouldRefreshOnNeedGroups = false;
              }
              else
              {
                int iFirstIndexOfPage = _groupAccessIndex[RecordOffset].GroupIndex;
                // Example: GroupIndex 10 with PageSize 5 checks _loadedGroups[10] through [14];
                // any missing or null entry forces a request, otherwise only Refresh runs.
                for (int i = iFirstIndexOfPage; i < iFirstIndexOfPage + this.PageSize; i++)
                {
                  if (_loadedGroups.Count <= i || _loadedGroups[i] == null)
                  {
                    bShouldRefreshOnNeedGroups = false;
                    break;
                  }
                }
              }
            }
            else
            {
              bShouldRefreshOnNeedGroups = false;
            }

            if (bShouldRefreshOnNeedGroups)
            {
              this.Refresh();
              return;
            }

            GridViewNeedGroupsCancelEventArgs args = new GridViewNeedGroupsCancelEventArgs(this, this.Groupings);
            // Offset is the page's first global group index when RecordOffset falls inside
            // _groupAccessIndex, otherwise RecordOffset itself.
            int iGlobalIndex = _groupAccessIndex != null && RecordOffset >= 0 && RecordOffset < _groupAccessIndex.Count ? _groupAccessIndex[RecordOffset].GroupIndex : RecordOffset;
            args.Offset = iGlobalIndex;
            args.Count = this.PageSize;

            RaiseNeedGroups(args, true);
          }
          else
          {
            throw new Exception("Must handle NeedGroups event with RunningMode=Callback.");
          }
        }
      }
      else
      {
        RaiseNeedData(null, true);
      }
    }

    /// <summary>
    /// Loads one group's children. Above the last grouping level it raises NeedGroups for the
    /// remaining groupings. At the last level it raises NeedData for all of the group's rows, with
    /// offset 0, count int.MaxValue and the current Sortings. Both requests carry one condition per
    /// ancestor, from this group up to the root. If the needed handler is missing, it throws.
    /// </summary>
    void RequestGroupData(GridViewGroup oGroup)
    {
      if (oGroup.Depth < Groupings.Count - 1)
      {
        if (this.NeedGroups != null)
        {
          GridViewGroupingCollection nextGroupings = new GridViewGroupingCollection();
          // Example: with Groupings [Region, City, Store], a group at depth 0 requests groups for
          // City then Store.
          for (int i = oGroup.Depth + 1; i < Groupings.Count; i++)
          {
            nextGroupings.Add(Groupings[i]);
          }
          GridViewNeedGroupsCancelEventArgs args = new GridViewNeedGroupsCancelEventArgs(this, nextGroupings);
          GridViewGroup currentGroup = oGroup;
          while (currentGroup != null)
          {
            // Walks from this group up through ParentGroup, so a City group under Region "West"
            // sends a City condition with its value and a Region condition with "West".
            args.Filters.Add(new GridViewDataCondition(currentGroup.GroupColumn.ColumnName, currentGroup.Value));
            currentGroup = currentGroup.ParentGroup;
          }
          RaiseNeedGroups(args, false);
        }
        else
        {
          throw new Exception("Must handle NeedGroups event RunningMode=Callback.");
        }
      }
      else
      {
        if (this.NeedData != null)
        {
          GridViewNeedDataCancelEventArgs args = new GridViewNeedDataCancelEventArgs(this);
          args.Offset = 0;
          args.Count = int.MaxValue;
          GridViewGroup currentGroup = oGroup;
          while (currentGroup != null)
          {
            args.Filters.Add(new GridViewDataCondition(currentGroup.GroupColumn.ColumnName, currentGroup.Value));
            currentGroup = currentGroup.ParentGroup;
          }
          args.Sortings = this.Sortings;
          RaiseNeedData(args, false);
        }
        else
        {
          throw new Exception("Must handle NeedData event with RunningMode=Callback.");
        }
      }
    }
  }
}
