namespace ComponentArt.Silverlight.DataVisualization.Data.MD
{
    /// <summary>
    /// How a filter item treats its member: Match and Inclusive keep it, NotMatch and Exclusive
    /// leave it out, Excluded (a member whose children are filtered one by one) does neither.
    /// </summary>
    public enum MemberFilterType
    {
        Inclusive,
        Exclusive,
        Excluded,
        Match = Inclusive,
        NotMatch = Exclusive
    }
}
