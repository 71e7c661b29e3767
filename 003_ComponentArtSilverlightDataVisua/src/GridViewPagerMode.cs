namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
  /// <summary>
  /// Values are implicit by position; None is last, not zero.
  /// </summary>
  public enum GridViewPagerMode
  {
    ButtonsAndSlider,
    /// <summary>
    /// Buttons and slider together, the name the grid's pager reads.
    /// </summary>
    Dynamic = ButtonsAndSlider,
    ButtonsOnly,
    SliderOnly,
    NextPrevious,
    None
  }
}
