/*
 * Names the logical operators, And or Or, that join data conditions.
 */
namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
  public enum GridViewDataConditionLogicalOperator
  {
    And,
    Or
  }
}
