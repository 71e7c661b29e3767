namespace ComponentArt.Silverlight.DataVisualization.Data.MD
{
    /// <summary>
    /// This class provide an equivalent to Microsoft Adomd Measure. Please consult with http://msdn.microsoft.com/en-us/library/microsoft.analysisservices.adomdclient.measure.aspx for complete description and usage
    /// </summary>
    public class Measure: IUniqueMember
	{
		/// <summary>
		/// Nothing is initialized, so both parent references stay null until assigned.
		/// </summary>
		public Measure()
		{
		}
        public string Name{ get; set; }
        public string Caption{ get; set; }
        public string UniqueName{ get; set; }
        public string Description{ get; set; }
        public string Expression{ get; set; }
        public string Units{ get; set; }
        public int NumericPrecision{ get; set; }
        public int NumericScale{ get; set; }

        /// <summary>
        /// A measure carries two separate parent links, its measure group and its measure
        /// dimension, and each must be set independently.
        /// </summary>
        public MeasureGroup ParentMeasureGroup{ get; set; }
        public MeasureDimension ParentDimension{ get; set; }
	}
}
