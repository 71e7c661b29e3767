/*
 * Groups the records of a list data source into a tree of labelled nodes, with one tree depth per
 * configured level, and then flattens the tree into an output list of aggregated items of a type
 * built at runtime. Setting DataSource rebuilds the tree at once and queues a refresh on the
 * dispatcher, which does its work only after the control has loaded. The refresh combines
 * level-implied and explicit aggregation rules and emits or reuses a type with one property per
 * rule plus Node and InputRecords. It aggregates each unexpanded or leaf node, assigns consecutive
 * X ranges by node width, lets subclasses adjust the set, and then publishes OutputDataSet. The
 * flags isRefreshDataSetScheduled and isRefreshInProgress keep at most one refresh queued, and
 * generated types are cached in a static dictionary shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Reflection.Emit;
using ComponentArt.Silverlight.DataVisualization.Common;
using System.Collections;
using System.Reflection;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
    /// <summary>
    /// Child elements declared in XAML go into Levels.
    /// </summary>
    [ContentProperty("Levels")]
    public class DataHierarchy : Control
    {
        public DataHierarchy()
        {
            // Assigning TimeContext fires OnTimeContextChanged, which already queues a refresh;
            // that refresh returns early because isLoaded is still false, and it clears the
            // scheduled flag so the Loaded handler can queue another.
            this.TimeContext = new TimeContext();

            // The root carries no label; nodes of the first level become its children.
            this.Root = CreateNode(null);
            this.Root.Hierarchy = this;

            Levels = new DataHierarchyLevelCollection();
            AggregationRules = new Collection<DataHierarchyAggregationRule>();

            Loaded += new RoutedEventHandler(DataHierarchy_Loaded);
        }

        /// <summary>
        /// Runs once: the handler removes itself, and the removal matches because delegates with
        /// the same target and method compare equal.
        /// </summary>
        void DataHierarchy_Loaded(object sender, RoutedEventArgs e)
        {
            isLoaded = true;

            Loaded -= new RoutedEventHandler(DataHierarchy_Loaded);

            // Requeues the refresh that was skipped while the control was not yet loaded.
            InvalidateDataSet("Loaded");
        }

        #region Public Properties

        // =============================================================
        // DataSource   
        // =============================================================
        public object DataSource
        {
            get { return (object)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        // Using a DependencyProperty as the backing store for DataSource.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource", typeof(object), typeof(DataHierarchy), new PropertyMetadata(new PropertyChangedCallback(OnDataSourceChanged)));

        /// <summary>
        /// A value that is not an IList reaches PopuateFromInputData as null, which clears the tree
        /// without queuing a refresh.
        /// </summary>
        private static void OnDataSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            DataHierarchy hierarchy = (DataHierarchy)o;

            hierarchy.Trace("Data Hierarchy: Data souce set: " + ((e.NewValue == null) ? "null" : e.NewValue.ToString()));

            hierarchy.PopuateFromInputData(e.NewValue as IList);
        }

        // =============================================================
        // OutputDataSet   
        // =============================================================
        public Collection<object> OutputDataSet
        {
            get { return (Collection<object>)GetValue(OutputDataSetProperty); }
            set { SetValue(OutputDataSetProperty, value); }
        }

        // Using a DependencyProperty as the backing store for OutputDataSet.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty OutputDataSetProperty =
            DependencyProperty.Register("OutputDataSet", 
            typeof(Collection<object>), 
            typeof(DataHierarchy), 
            new PropertyMetadata(new PropertyChangedCallback(OnOutputDataSetChanged)));

        private static void OnOutputDataSetChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            DataHierarchy hierarchy = (DataHierarchy)o;
        }


        // =============================================================
        // TimeContext   
        // =============================================================
        public TimeContext TimeContext
        {
            get { return (TimeContext)GetValue(TimeContextProperty); }
            set { SetValue(TimeContextProperty, value); }
        }

        // Using a DependencyProperty as the backing store for TimeContext.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TimeContextProperty =
            DependencyProperty.Register("TimeContext", typeof(TimeContext),
            typeof(DataHierarchy),
            new PropertyMetadata(new PropertyChangedCallback(OnTimeContextChanged)));

        /// <summary>
        /// A new TimeContext lets subclasses rebuild level state through InvalidateLevels before
        /// the output is recomputed.
        /// </summary>
        private static void OnTimeContextChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            DataHierarchy hierarchy = (DataHierarchy)o;

            hierarchy.InvalidateLevels();
            hierarchy.InvalidateDataSet("TimeContextChanged");
        }

        // =============================================================
        // Levels   
        // =============================================================
        public DataHierarchyLevelCollection Levels 
        {
            get { return (DataHierarchyLevelCollection)GetValue(LevelsProperty); }
            set { SetValue(LevelsProperty, value); }
        }

        public static readonly DependencyProperty LevelsProperty =
            DependencyProperty.Register("Levels",
            typeof(DataHierarchyLevelCollection),
            typeof(DataHierarchy),
            new PropertyMetadata(new PropertyChangedCallback(OnLevelsChanged)));

        private static void OnLevelsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            DataHierarchy hierarchy = (DataHierarchy)o;
        }

        // =============================================================
        // AggregationRules   
        // =============================================================
        public Collection<DataHierarchyAggregationRule> AggregationRules 
        {
            get { return (Collection<DataHierarchyAggregationRule>)GetValue(AggregationRulesProperty); }
            set { SetValue(AggregationRulesProperty, value); }
        }

        public static readonly DependencyProperty AggregationRulesProperty =
            DependencyProperty.Register("AggregationRules",
            typeof(Collection<DataHierarchyAggregationRule>),
            typeof(DataHierarchy), 
            new PropertyMetadata(new PropertyChangedCallback(OnAggregationRulesChanged)));

        private static void OnAggregationRulesChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            DataHierarchy hierarchy = (DataHierarchy)o;
        }


        /// <summary>
        /// When true, RefreshDataSet lays frontier nodes side by side on X using their Width;
        /// subclasses override this to skip that step.
        /// </summary>
        public virtual bool UseNodeWidthForPositioning
        {
            get { return true; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The dynamic type reads actualAggregationRules, so RefreshDataSet prepares the rules
        /// before calling this.
        /// </summary>
        public virtual Type GetResultingDataItemType()
        {
            return GetDynamicResultingDataItemType();
        }

        /// <summary>
        /// Concatenates each level's rules in level order and skips levels that return null. The
        /// result is a new collection on each call, so PrepareActuaAggregationRules can append to
        /// it without changing any level's own collection.
        /// </summary>
        public virtual Collection<DataHierarchyAggregationRule> GetImpliedAggregationRules()
        {
            Collection<DataHierarchyAggregationRule> collection = new Collection<DataHierarchyAggregationRule>();

            foreach (DataHierarchyLevel level in Levels)
            {
                Collection<DataHierarchyAggregationRule> levelRules = level.GetImpliedAggregationRules();

                if (levelRules != null)
                {
                    foreach (DataHierarchyAggregationRule rule in levelRules)
                    {
                        collection.Add(rule);
                    }
                }
            }

            return collection;
        }

        public virtual void OnFrontierCreated(Collection<object> outputDataSet)
        { }

        public virtual void InvalidateLevels()
        { }

        /// <summary>
        /// Coalesces requests: a call made while a refresh is queued or running is dropped, and its
        /// reason is not traced, so changes made during a refresh (for example from
        /// OnFrontierCreated) do not trigger another pass.
        /// </summary>
        public void InvalidateDataSet(string reason)
        {
            if (!isRefreshDataSetScheduled && !isRefreshInProgress)
            {
                Trace("Data Hierarchy.InvalidateDataSet(" + reason + "): Data set invalidated - processing scheduled.");

                isRefreshDataSetScheduled = true;
                // BeginInvoke defers the work until the current dispatcher work finishes, so
                // several changes made in one pass, such as DataSource followed by TimeContext,
                // lead to a single refresh.
                Dispatcher.BeginInvoke(() =>
                {
                    RefreshDataSet();
                });
            }
        }
        #endregion

        internal DataHierarchyNode Root { get; private set; }

        /// <summary>
        /// The tree of an earlier DataSource is cleared first, so setting DataSource again groups
        /// only the new records.
        /// </summary>
        internal void PopuateFromInputData(IList inputData)
        {
            Root.Children.Clear();
            // Levels get their Hierarchy back-reference before any GetLabel call during grouping.
            PrepareLevels();

            if (inputData != null)
            {
                foreach (var i in inputData)
                {
                    ProcessInputItem(i);
                }

                // A refresh is queued only for non-null input.
                InvalidateDataSet("PopuateFromInputData");

            }
        }

        /// <summary>
        /// The argument is ignored, so every node is a plain DataHierarchyNode; the Node property
        /// of the generated type takes its type from this method's result.
        /// </summary>
        internal DataHierarchyNode CreateNode(object inputItem)
        {
            DataHierarchyNode node = new DataHierarchyNode();
            return node;
        }

        /// <summary>
        /// Walks down from the root, one level per step. At each level it scans the current node's
        /// children for one whose Label equals the item's label and appends a new child if none
        /// matches. The record is stored only on the deepest node reached. With two levels giving
        /// "A" and "B", the path is Root→A→B and the record lands in B. If the second label is
        /// null, the record lands in A, which may also have children.
        /// </summary>
        void ProcessInputItem(object inputItem)
        {
            DataHierarchyNode node = Root;
            DataHierarchyNode nodeForItem = null;

            for (int i = 0; i < Levels.Count; i++)
            {
                object label = Levels[i].GetLabel(inputItem);

                // A null label ends the descent, so deeper levels are not consulted for this
                // record.
                if (label == null)
                    break;

                DataHierarchyNode foundNode = null;

                for (int ni = 0; ni < node.Children.Count; ni++)
                {
                    // Matching uses object.Equals, so a boxed int 1 matches another int 1 but not
                    // a double 1.0.
                    if (object.Equals(node.Children[ni].Label, label))
                    {
                        foundNode = node.Children[ni];
                        break;
                    }
                }

                if (foundNode == null)
                {
                    foundNode = CreateNode(inputItem);
                    node.Children.Add(foundNode);
                }

                // For an existing node this writes back a label that is equal to the one it
                // already has.
                foundNode.Label = label;
                
                nodeForItem = foundNode;
                node = foundNode;
            }

            // Stays null when Levels is empty or the first label is null; the record is then kept
            // nowhere.
            if (nodeForItem != null)
            {
                nodeForItem.InputDataCollection.Add(inputItem);
            }
        }

        #region Debug Properties
        public string DebugTrace
        {
            get { return (string)GetValue(DebugTraceProperty); }
            set { SetValue(DebugTraceProperty, value); }
        }

        // Using a DependencyProperty as the backing store for DebugTrace.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DebugTraceProperty =
            DependencyProperty.Register("DebugTrace", typeof(string), typeof(DataHierarchy), new PropertyMetadata(new PropertyChangedCallback(OnDebugTraceChanged)));

        private static void OnDebugTraceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            DataHierarchy hierarchy = (DataHierarchy)o;
        }

        /// <summary>
        /// Prefixes minutes and seconds with milliseconds, with no hour; at 5.25 seconds past
        /// minute 14 the prefix is "[14:05.250] ". Messages build up in DebugTrace separated by
        /// newlines.
        /// </summary>
        protected void Trace(string message)
        {
            DateTime d = DateTime.Now;
            message = string.Format("[{0:00}:{1:00.000}] ", d.Minute, d.Second + d.Millisecond * 0.001) + message;

            if (String.IsNullOrEmpty(DebugTrace))
            {
                DebugTrace = message;
            }
            else
            {
                DebugTrace += "\n" + message;
            }
        }
        #endregion

        /// <summary>
        /// Runs only when a refresh was queued. It clears the flag before checking for data and
        /// load state, so a pass skipped for either reason needs a later InvalidateDataSet to run
        /// again.
        /// </summary>
        internal  void RefreshDataSet()
        {
            if (!isRefreshDataSetScheduled)
            {
                return;
            }

            isRefreshDataSetScheduled = false;

            if (DataSource == null || !isLoaded)
                return;

            Trace("Data Hierarchy: RefreshDataSet() invoked.");

            // While this is set, InvalidateDataSet ignores calls.
            isRefreshInProgress = true;

            try
            {

                PrepareActuaAggregationRules();

                Trace("Data Hierarchy: 1 - Aggreation rules preppared.");

                // Null when DataSource is not a non-empty IList; nothing is published in that
                // case.
                resultingDataItemType = GetResultingDataItemType();

                if (resultingDataItemType != null)
                {
                    Collection<DataHierarchyNode> frontier = new Collection<DataHierarchyNode>();
                    PopulateNonexpandedNodes(this.Root, frontier);

                    Trace("Data Hierarchy: 2 - Frontier populated.");

                    Collection<object> outputDataSet = new Collection<object>();

                    foreach (DataHierarchyNode node in frontier)
                    {
                        outputDataSet.Add(AggregateNode(node));
                    }

                    Trace("Data Hierarchy: 3 - Aggregations computed.");

                    // =========================================================
                    // Resolve positioning if appropriate
                    // =========================================================

                    if (UseNodeWidthForPositioning)
                    {
                        // Nodes are placed left to right in frontier order; widths 2 and 3 give
                        // ranges [0,2] and [2,5].
                        double xCursor = 0;

                        for (int ni = 0; ni < frontier.Count; ni++)
                        {
                            double nextCursor = xCursor + frontier[ni].Width;

                            frontier[ni].XMinimum = xCursor;
                            frontier[ni].XMaximum = nextCursor;

                            xCursor = nextCursor;

                        }
                    }

                    // =========================================================
                    // Allow whoever inherits from us to work on the data
                    // =========================================================

                    OnFrontierCreated(outputDataSet);

                    // =========================================================
                    // Publish the final output data set
                    // =========================================================

                    Trace(String.Format("Data Hierarchy: 4 - Output data set created, Count = {0}", outputDataSet.Count));

                    // A new collection is assigned on each pass, so bindings see a changed
                    // reference.
                    OutputDataSet = outputDataSet;

                }
            }
            catch (Exception e)
            {
                Trace("Exception: " + e.Message);
                Trace(e.StackTrace);

                if (e.InnerException != null)
                {
                    Trace("Inner: " + e.InnerException.Message);
                }
            }

            // Reached after both success and a caught exception, so later invalidations are
            // accepted again.
            isRefreshInProgress = false;
        }

        #region Determining Result Data Type
        public virtual void PrepareLevels()
        {
            foreach (DataHierarchyLevel level in this.Levels)
            {
                level.Hierarchy = this;
            }
        }

        /// <summary>
        /// Implied rules come first and explicit ones after. This order sets the property order of
        /// the generated type and therefore its cache key.
        /// </summary>
        void PrepareActuaAggregationRules()
        {
            actualAggregationRules = GetImpliedAggregationRules();

            foreach (DataHierarchyAggregationRule rule in AggregationRules)
            {
                actualAggregationRules.Add(rule);
            }
        }
        Collection<DataHierarchyAggregationRule> actualAggregationRules;

        /// <summary>
        /// Builds the property map in this order: Node, then one entry per rule named by
        /// ActualResultName and typed like the input property the rule names, then InputRecords.
        /// Only the first record's runtime type is inspected. A rule name that repeats, or that
        /// equals "Node" or "InputRecords", makes Dictionary.Add throw, and RefreshDataSet catches
        /// the exception.
        /// </summary>
        Type GetDynamicResultingDataItemType()
        {
            Dictionary<string, Type> propertyDictionary = new Dictionary<string, Type>();

            propertyDictionary.Add(nodePropertyName, CreateNode(null).GetType());

            IList inputList = DataSource as IList;

            if (inputList == null || inputList.Count == 0)
            {
                return null; // no data => no result data type in a static sense
            }

            Type inputItemType = inputList[0].GetType();

            foreach (DataHierarchyAggregationRule rule in actualAggregationRules)
            {
                PropertyInfo inputProperty = inputItemType.GetProperty(rule.PropertyName);

                if (inputProperty == null)
                {
                    throw new Exception("Input item type '" + inputItemType.Name + "' doesn't have property '" + rule.PropertyName + "'.");
                }

                propertyDictionary.Add(rule.ActualResultName, inputProperty.PropertyType);
            }

            propertyDictionary.Add(inputRecordsPropertyName, typeof(Collection<object>));

            return CreateType(propertyDictionary);
        }

        const string nodePropertyName = "Node";
        const string inputRecordsPropertyName = "InputRecords";

        #endregion

        #region Output Data Set Management

        /// <summary>
        /// Depth-first and left to right, it collects every node that is collapsed or has no
        /// children and descends only into expanded nodes. Take a root that is expanded, with child
        /// A collapsed and child B expanded over B1 and B2: the result is A, B1, B2. A collapsed
        /// root yields just the root.
        /// </summary>
        private void PopulateNonexpandedNodes(DataHierarchyNode node, Collection<DataHierarchyNode> collection)
        {
            if (!node.Expanded || node.Children.Count==0)
            {
                collection.Add(node);
                return;
            }

            for (int ni = 0; ni < node.Children.Count; ni++ )
            {
                PopulateNonexpandedNodes(node.Children[ni], collection);
            }
        }

        /// <summary>
        /// Aggregates the node's own records, or, for a node with none, the records gathered from
        /// its descendants. It then writes Node and InputRecords through reflection when the result
        /// type has them.
        /// </summary>
        internal object AggregateNode(DataHierarchyNode node)
        {
            // We'll create result data item of common and dynamically created type

            Collection<object> inputItems = node.InputDataCollection;

            if (inputItems.Count == 0)
            {
                // A fresh collection is filled so the interior node's own InputDataCollection
                // stays empty.
                inputItems = new Collection<object>();
                PopulateWithInputData(node, inputItems);
            }

            object dataItem = Aggregate(inputItems);

            var prop = dataItem.GetType().GetProperty(nodePropertyName);

            if (prop != null)
            {
                prop.SetValue(dataItem, node, null);
            }

            var prop2 = dataItem.GetType().GetProperty(inputRecordsPropertyName);

            if (prop2 != null)
            {
                prop2.SetValue(dataItem, inputItems, null);
            }

            return dataItem;
        }

        /// <summary>
        /// A node with its own records contributes only those and its children are not visited;
        /// otherwise each child is searched in order. For a node X with no records whose children
        /// hold [r1] and [r2, r3], X yields r1, r2, r3.
        /// </summary>
        private void PopulateWithInputData(DataHierarchyNode node, Collection<object> collection)
        {
            if (node.InputDataCollection.Count > 0)
            {
                for (int i = 0; i < node.InputDataCollection.Count; i++)
                {
                    collection.Add(node.InputDataCollection[i]);
                }
            }
            else
            {
                for (int ci = 0; ci < node.Children.Count; ci++)
                {
                    PopulateWithInputData(node.Children[ci], collection);
                }
            }
        }

        /// <summary>
        /// Creates the result through the parameterless constructor of the generated type; each
        /// rule then writes its own property from the whole input set.
        /// </summary>
        internal object Aggregate(Collection<object> inputItems)
        {
            // first check if inputItems is not empty
            if (inputItems == null || inputItems.Count == 0 || resultingDataItemType == null)
            {
                return null;
            }

            object result = Activator.CreateInstance(resultingDataItemType);

            foreach (DataHierarchyAggregationRule rule in actualAggregationRules)
            {
                rule.SetAggregate(result, inputItems);
            }

            return result;
        }

        /// <summary>
        /// Follows the same first-record rule as GetDynamicResultingDataItemType.
        /// </summary>
        protected Type InputItemType
        {
            get
            {
                IList inputList = DataSource as IList;

                if (inputList == null || inputList.Count == 0)
                {
                    return null;
                }

                return inputList[0].GetType();
            }
        }

        #endregion

        #region Dynamic Creation of Data Objects

        bool isLoaded = false;
        /// <summary>
        /// Protected so subclasses can see whether a refresh is queued.
        /// </summary>
        protected bool isRefreshDataSetScheduled;
        bool isRefreshInProgress;
        Type resultingDataItemType;
        /// <summary>
        /// Shared by every DataHierarchy instance, so equal shapes reuse one generated type.
        /// </summary>
        static Dictionary<string, Type> generatedTypes = new Dictionary<string, Type>();

        /// <summary>
        /// Types are cached by the ordered property names and types, so each distinct shape is
        /// generated once.
        /// </summary>
        Type CreateType(Dictionary<string, Type> propertyDictionary)
        {
            // make the signiture based on the property names
            string signiture = "Generated_";
            // The key joins the names and the full type names. Properties Node, Value and
            // InputRecords give the name part "Generated__Node_Value_InputRecords", and the type
            // part keeps shapes with the same names but different types apart.
            string typesKey = "";

            foreach (var entry in propertyDictionary)
            {
                signiture += "_" + entry.Key;
                typesKey += "|" + entry.Value.FullName;
            }

            // look for an existing type and return it
            Type generatedType;
            if (generatedTypes.TryGetValue(signiture + typesKey, out generatedType))
            {
                return generatedType;
            }

            Assembly asm = Assembly.GetExecutingAssembly();

            Type[] availableTypes = asm.GetTypes();
            foreach (Type type in availableTypes)
            {
                // Only the executing assembly is searched, and generated types live in separate
                // dynamic assemblies with a "TempDataObjectType" prefix, so this check may never
                // match; generated types are found in generatedTypes above instead.
                if (type.Name == signiture)
                {
                    return type;
                }
            }

            // otherwise generate a new class

            TypeBuilder tb = GetTypeBuilder(signiture);

            foreach (var entry in propertyDictionary)
            {
                CreateProperty(tb, entry.Key, entry.Value);
            }

            // The type must be created before Activator.CreateInstance can build objects of it.
            var objectType = tb.CreateType();

            generatedTypes[signiture + typesKey] = objectType;

            return objectType;
        }

        /// <summary>
        /// Each generated type gets its own run-only dynamic assembly with one module. The class is
        /// public and derives from object, and since no constructor is defined, the default
        /// parameterless constructor that Aggregate relies on is supplied.
        /// </summary>
        private static TypeBuilder GetTypeBuilder(string typeSigniture)
        {
            var an = new AssemblyName("GeneratedAssembly" + typeSigniture);
            AssemblyBuilder assemblyBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(an, AssemblyBuilderAccess.Run);

            ModuleBuilder moduleBuilder = assemblyBuilder.DefineDynamicModule("TempDataModule");
            TypeBuilder tb = moduleBuilder.DefineType("TempDataObjectType" + typeSigniture, TypeAttributes.Public |
                TypeAttributes.Class |
                TypeAttributes.AutoClass |
                TypeAttributes.AnsiClass |
                TypeAttributes.BeforeFieldInit |
                TypeAttributes.AutoLayout,
                typeof(object));

            return tb;
        }

        /// <summary>
        /// Emits a private field named with a leading underscore plus a public non-virtual getter
        /// and setter. The getter loads this and then the field; the setter loads this and the
        /// value and then stores the value into the field.
        /// </summary>
        private static void CreateProperty(TypeBuilder tb, string propertyName, Type propertyType)
        {
            FieldBuilder fieldBuilder = tb.DefineField("_" + propertyName, propertyType, FieldAttributes.Private);

            PropertyBuilder propertyBuilder = tb.DefineProperty(propertyName, PropertyAttributes.HasDefault, propertyType, null);

            MethodBuilder getterBuilder =
                tb.DefineMethod("get_" + propertyName,
                      MethodAttributes.Public |
                      MethodAttributes.SpecialName |
                      MethodAttributes.HideBySig,
                      propertyType,
                      Type.EmptyTypes);

            ILGenerator getterIL = getterBuilder.GetILGenerator();

            getterIL.Emit(OpCodes.Ldarg_0);
            getterIL.Emit(OpCodes.Ldfld, fieldBuilder);
            getterIL.Emit(OpCodes.Ret);

            MethodBuilder setterBuilder =
                tb.DefineMethod("set_" + propertyName,
                  MethodAttributes.Public |
                  MethodAttributes.SpecialName |
                  MethodAttributes.HideBySig,
                  null, new Type[] { propertyType });

            ILGenerator setterIL = setterBuilder.GetILGenerator();

            setterIL.Emit(OpCodes.Ldarg_0);
            setterIL.Emit(OpCodes.Ldarg_1);
            setterIL.Emit(OpCodes.Stfld, fieldBuilder);
            setterIL.Emit(OpCodes.Ret);

            propertyBuilder.SetGetMethod(getterBuilder);
            propertyBuilder.SetSetMethod(setterBuilder);
        }
        #endregion
    }
}
