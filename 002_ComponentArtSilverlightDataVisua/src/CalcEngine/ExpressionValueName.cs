namespace ComponentArt.Silverlight.DataVisualization.CalcEngine {
    /// <summary>
    /// Holds a method name. Can be a NameSpace or (Static) Property.
    /// </summary>
    internal class ExpressionValueName : ExpressionValue {
        /// <summary>
        /// Holds the raw name as read, with no lookup or check against any type.
        /// </summary>
        internal string NameSpace {
            get;
            private set;
        }

        internal ExpressionValueName(string name) {
            NameSpace = name;
        }

        public override string ToString() {
            return "Object";
        }
    }
}
