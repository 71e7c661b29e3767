namespace ComponentArt.Silverlight.DataVisualization.Utils
{
    /// <summary>
    /// Implemented by objects that are animated through an animator of their own.
    /// </summary>
    public interface IAnimationProvider
    {
        Animator ActualAnimator { get; }
    }
}
