/*
 * DrillDownManager walks a chain of DrillDownLevel objects, tracking the current level and its
 * index, and exposes each level's data through its own DataContext. On Loaded it finds the named
 * IDrillable controls and retrieves data for the first level. DrillDown and DrillUp move along the
 * chain, tell the managed controls to begin their transition, load or reuse data, and raise
 * DrillDownLevelChanged. Levels report back through DrillCompleted, which sets DataContext, or
 * DrillFailed, which cancels the controls' drill. Whenever items are added, the whole collection
 * is relinked so each level knows this manager and its neighbours.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ComponentArt.Silverlight.DataVisualization.Utils;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace ComponentArt.Silverlight.DataVisualization.Data
{
    /// <summary>
    /// Manager controls navigation through a DrillDownLevelCollection,
    /// as well as managing any controls acting as drilldown surfaces.
    /// </summary>
    public class DrillDownManager : Control, INotifyPropertyChanged
    {
        /// <summary>
        /// Rebuilt by ResolveManagedControls from the ManagedControls names. A name whose element
        /// isn't an IDrillable is skipped.
        /// </summary>
        public Collection<IDrillable> ManagedControlsCollection = new Collection<IDrillable>();

        private string managedControls = "";
        DrillDownLevelCollection levels = new DrillDownLevelCollection();

        public delegate void DrillDownLevelChangedHandler(object sender, DrillDownLevelChangedEventArgs e);

        public DrillDownManager()
        {
            // The default collection is subscribed here because its creation doesn't go through
            // the Levels setter.
            Levels.CollectionChanged += new NotifyCollectionChangedEventHandler(levels_CollectionChanged);
            Loaded += new RoutedEventHandler(DrillDownManager_Loaded);
        }

        /// <summary>
        /// Kicks off the drilldown by bringing data into the top level.
        /// </summary>
        void DrillDownManager_Loaded(object sender, RoutedEventArgs e)
        {
            StartTopLevel();
        }

        /// <summary>
        /// Kicks off the drilldown by bringing data into the top level.
        /// </summary>
        public void StartTopLevel()
        {
            ResolveManagedControls();
            // Levels must hold at least one item, or Levels[0] throws. Calling this again resets
            // navigation to the top.
            currentIndex = 0;
            currentLevel = Levels[0];
            currentLevel.RetrieveData();
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        private DrillDownLevel currentLevel;

        /// <summary>
        /// Current level of data.
        /// </summary>
        public DrillDownLevel CurrentLevel
        {
            get
            {
                return currentLevel;
            }
        }

        private int currentIndex;

        /// <summary>
        /// Current index.
        /// </summary>
        public int CurrentIndex
        {
            get
            {
                return currentIndex;
            }
        }

        /// <summary>
        /// Comma separated (,) list of controls managed by this control.
        /// </summary>
        public string ManagedControls
        {
            get
            {
                return managedControls;
            }
            set
            {
                managedControls = value;
            }
        }

        private void ResolveManagedControls()
        {
            ManagedControlsCollection.Clear();
            // Names are not trimmed, so "a, b" looks up "a" and " b" with its leading space.
            string[] controlNames = managedControls.Split(',');
            foreach (string name in controlNames)
            {
                UIElement control = Visual.FindElementByName(Tools.GetRootVisual(), name);
                if (control is IDrillable)
                {
                    ManagedControlsCollection.Add(control as IDrillable);
                }
            }
        }

        /// <summary>
        /// Changed event to signal a change in the current level
        /// and direction of travel.
        /// </summary>
        public event DrillDownLevelChangedHandler DrillDownLevelChanged;

        /// <summary>
        /// Drill to the next level passing any specified information to
        /// the next level of DrillDownLevelCollection data.
        /// </summary>
        public void DrillDown(object target)
        {
            // At the last level this returns without changing the index or raising any event.
            if (currentLevel.NextLevel == null)
            {
                return;
            }

            currentLevel = currentLevel.NextLevel;
            currentIndex += 1;
            // The level moves before the controls are told to begin and before data is requested.
            // If the provider answers at once, DrillCompleted sets DataContext before
            // DrillDownLevelChanged is raised.
            NotifyPropertyChanged("CurrentLevel");

            foreach (IDrillable child in ManagedControlsCollection)
            {
                child.BeginDrillDown(target);
            }

            currentLevel.RetrieveData(target);

            if (DrillDownLevelChanged != null)
            {
                DrillDownLevelChanged(this, new DrillDownLevelChangedEventArgs()
                {
                    DrillStep = new DrillStep() { Direction = DrillDirection.DrillDown, DrillDownTarget = target }
                });
            }
        }

        /// <summary>
        /// Drill to the next higher level.
        /// </summary>
        public void DrillUp()
        {
            DrillUp(1);
        }

        /// <summary>
        /// Drill back up the specified number of levels.
        /// </summary>
        public void DrillUp(int numLevels)
        {
            // The count is clamped so drilling up stops at the top: from index 2, DrillUp(5) moves
            // 2 levels to index 0. At index 0 the event and BeginDrillUp(0) still run.
            numLevels = Math.Min(numLevels, currentIndex);
            currentIndex -= numLevels;

            // This lookup uses the index, while DrillDown follows NextLevel. Both reach the same
            // level only while the links match the collection order, which
            // levels_CollectionChanged keeps.
            currentLevel = Levels[currentIndex];
            NotifyPropertyChanged("CurrentLevel");

            if (DrillDownLevelChanged != null)
            {
                DrillDownLevelChanged(this, new DrillDownLevelChangedEventArgs()
                {
                    DrillStep = new DrillStep() { Direction = DrillDirection.BackUp }
                });
            }

            foreach (IDrillable child in ManagedControlsCollection)
            {
                child.BeginDrillUp(numLevels);
            }

            // A caching level reuses its stored Data, which is still null if its retrieval never
            // succeeded. A non-caching level fetches again, and DrillCompleted then sets
            // DataContext.
            if (currentLevel.CacheData)
            {
                DataContext = currentLevel.Data;
                NotifyPropertyChanged("DataContext");
            }
            else
            {
                currentLevel.RetrieveData();
            }
        }

        internal void DrillCompleted(object data)
        {
            DataContext = data;
            NotifyPropertyChanged("DataContext");
        }

        internal void DrillFailed(Exception e)
        {
            // The exception isn't used. currentLevel and currentIndex stay at the level whose
            // retrieval failed.
            foreach (IDrillable child in ManagedControlsCollection)
            {
                child.CancelDrill();
            }
        }

        public DrillDownLevelCollection Levels
        {
            get { return levels; }
            // Swapping the collection moves the change handler. If the new collection already has
            // items, an Add is simulated so every level gets linked.
            set
            {
                if (levels != null)
                {
                    levels.CollectionChanged -= new NotifyCollectionChangedEventHandler(levels_CollectionChanged);
                }
                levels = value;
                if (levels != null)
                {
                    levels.CollectionChanged += new NotifyCollectionChangedEventHandler(levels_CollectionChanged);
                    if (levels.Count > 0)
                    {
                        levels_CollectionChanged(levels, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, levels[0], 0));
                    }
                }
            }
        }

        void levels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change that brings new items relinks the whole list, not just the new items, so
            // inserts in the middle get the right neighbours. A change without new items, such as
            // a removal, leaves the links as they were.
            if (e.NewItems != null)
            {
                for (int i = 0; i < Levels.Count; i += 1)
                {
                    DrillDownLevel current = Levels[i];
                    current.ParentManager = this;
                    if (i > 0)
                    {
                        current.PreviousLevel = Levels[i - 1];
                        Levels[i - 1].NextLevel = current;
                    }
                }
            }
        }
    }
}
