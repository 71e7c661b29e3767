namespace ComponentArt.Silverlight.DataVisualization.CalcEngine {
    /// <summary>
    /// Class created to represent the keyword null in a math expression
    /// </summary>
    internal class ExpressionValueNull : ExpressionValue {
        /// <summary>
        /// Single shared instance built once in the static constructor, so every null keyword in an
        /// expression reuses the same object.
        /// </summary>
        internal static ExpressionValueNull Instance;

        static ExpressionValueNull() {
            Instance = new ExpressionValueNull();
        }

        public override string ToString() {
            return "ExpressionValueNull";
        }

        internal override object Evaluate() {
            // The keyword evaluates to a plain null, not to this wrapper.
            return null;
        }
    }
}
