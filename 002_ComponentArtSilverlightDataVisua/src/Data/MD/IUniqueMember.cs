namespace ComponentArt.Silverlight.DataVisualization.Data.MD
{
    /// <summary>
    /// An object of the multidimensional model that is named uniquely in its cube: a hierarchy,
    /// a measure, a member or the measure dimension.
    /// </summary>
    public interface IUniqueMember
    {
        string UniqueName { get; }

        string Caption { get; }
    }
}
