namespace ComponentArt.Silverlight.DataVisualization.Data.Olap.Xmla.Client
{
    /// <summary>
    /// The schema rowsets that a Discover call asks for.
    /// </summary>
    public enum RequestType
    {
        DBSCHEMA_CATALOGS,
        MDSCHEMA_CUBES,
        MDSCHEMA_DIMENSIONS,
        MDSCHEMA_MEASUREGROUPS,
        MDSCHEMA_MEASUREGROUP_DIMENSIONS,
        MDSCHEMA_MEASURES,
        MDSCHEMA_HIERARCHIES,
        MDSCHEMA_LEVELS,
        MDSCHEMA_MEMBERS
    }
}
