/*
 * A filter subclass that adds nothing; constructing it only runs the base constructor.
 */
namespace ComponentArt.Silverlight.DataVisualization.Data.MD
{
    public class ValueFilter : Filter
    {

        public ValueFilter()
            : base()
        { 
        }
    }
}
