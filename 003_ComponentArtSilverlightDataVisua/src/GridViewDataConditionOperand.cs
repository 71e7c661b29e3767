/*
 * Lists the operands a grid view data condition may use to compare values.
 */
namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
  public enum GridViewDataConditionOperand
  {
    Equals,
    LessThan,
    LessThanOrEqual,
    GreaterThan,
    GreaterThanOrEqual,
    Contains,
    StartsWith,
    NotEqualTo,
    In,
    NotIn
  }
}
