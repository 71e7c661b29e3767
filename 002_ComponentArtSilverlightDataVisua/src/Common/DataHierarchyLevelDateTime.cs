/*
 * Labels each input item with the TimeNode that contains its DateTime property value at this
 * level's TimeUnit. The property name is the level's own DatePropertyName, or the owning
 * DataHierarchyDateTime's when this level's is null. The reflected property is cached per item
 * type, and both DatePropertyName callbacks clear itemType so the next GetLabel looks the property
 * up again.
 */
using System; 
using System.Reflection; 
using System.Windows; 

namespace ComponentArt.Silverlight.DataVisualization.Common
{

    public class DataHierarchyLevelDateTime : DataHierarchyLevel
    {

        #region DatePropertyName DEPENDENCY PROPERTY
        public static readonly DependencyProperty DatePropertyNameProperty = DependencyProperty.Register( "DatePropertyName", typeof( string ), typeof( DataHierarchyLevelDateTime ), new PropertyMetadata( OnDatePropertyNameChanged ) );
        public string DatePropertyName
        {
            get
            {
                return ( string )GetValue( DatePropertyNameProperty );
            }
            set
            {
                SetValue( DatePropertyNameProperty, value );
            }
        }
        private static void OnDatePropertyNameChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
        {
            DataHierarchyLevelDateTime level = o as DataHierarchyLevelDateTime;
            // Clearing itemType forces GetLabel to reflect the property again under the new name.
            if( level != null ) level.itemType = null;
            if( ( level != null ) && ( level.Hierarchy != null ) )
            {
                level.Hierarchy.InvalidateLevels();
                level.Hierarchy.InvalidateDataSet( "OnDatePropertyNameChanged" );
            }
        }
        #endregion /// DatePropertyName PROPERTY


        internal string ActualDatePropertyName
        {
            get
            {
                return ( DatePropertyName == null && ( Hierarchy is DataHierarchyDateTime ) ) ? ( Hierarchy as DataHierarchyDateTime ).DatePropertyName : DatePropertyName;
            }
        }

        public TimeUnit TimeUnit { get; set; }

        PropertyInfo propertyInfo;
        internal Type itemType;

        public override object GetLabel( object inputDataItem )
        {
            // The cache is keyed on the runtime type, so input that alternates between types
            // repeats the lookup on every switch.
            if( inputDataItem.GetType() != itemType )
            {
                itemType = inputDataItem.GetType();
                propertyInfo = itemType.GetProperty( ActualDatePropertyName );
            }
            DateTime time;
            // A missing property (null propertyInfo) or a value that is not a DateTime both end up
            // in this catch and are reported with the same message.
            try
            {
                time = ( DateTime )propertyInfo.GetValue( inputDataItem, null );
            }
            catch
            {
                throw new Exception( "Data hierarchy error: property '" + ActualDatePropertyName + "' in type '" + itemType.Name + "' is not DateTime." );
            }
            TimeNode node = GetTimeNode( time );
            return node;
        }

        /// <summary>
        /// Asks the registered TimeLevel for the nodes spanning the single instant dateTime and
        /// takes the first one; if the map yields null, an exception is thrown.
        /// </summary>
        private TimeNode GetTimeNode( DateTime dateTime )
        {
            TimeLevel timeLevel = Hierarchy.TimeContext.LevelMap[ TimeUnit ];
            if( timeLevel == null ) throw new Exception( "TimeUnit '" + TimeUnit + "' is not supported." );
            TimeContext context = Hierarchy.TimeContext;
            TimeNode[] nodes = timeLevel.GetNodes( context, dateTime, dateTime );
            return nodes[ 0 ];
        }
    }
}
