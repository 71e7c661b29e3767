namespace ComponentArt.Silverlight.DataVisualization.Data.Olap.Xmla
{
    /// <summary>
    /// A row of a schema rowset.
    /// </summary>
    public interface IRowset
    {
        /// <summary>
        /// The row's value in the named column, or null where the row leaves it out.
        /// </summary>
        string this[string column] { get; }
    }
}
