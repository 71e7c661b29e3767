/*
 * Base for wrapped expression values; Evaluate returns the wrapper itself unless overridden.
 */
namespace ComponentArt.Silverlight.DataVisualization.CalcEngine 
{
    abstract class ExpressionValue
    {
        internal virtual object Evaluate()
        {
            return this;
        }
    }
}
