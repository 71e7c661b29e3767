namespace ComponentArt.Silverlight.DataVisualization.CalcEngine {
    /// <summary>
    /// Struct to hold user-defined variables.
    /// </summary>
    internal struct NamedData {
        /// <summary>
        /// A mutable struct: changing a copy taken from a collection leaves the stored entry
        /// unchanged.
        /// </summary>
        public string Name;
        public object Value;

        public NamedData(string name, object value) {
            Name = name;
            Value = value;
        }
    }
}
