namespace ComponentArt.Silverlight.DataVisualization.DataGrids
{
  /// <summary>
  /// Values are implicit by position; None is last, not zero.
  /// </summary>
  public enum GridViewPagerMode
  {
    ButtonsAndSlider,
    ButtonsOnly,
    SliderOnly,
    NextPrevious,
    None
  }
}
