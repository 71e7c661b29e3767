using System;

namespace ComponentArt.Silverlight.DataVisualization.CalcEngine {
    /// <summary>
    /// Holds a type from a name. This is used to call static methods
    /// or properties.
    /// </summary>
    internal class ExpressionValueType : ExpressionValue {
        internal Type Type {
            get;
            private set;
        }

        internal ExpressionValueType(Type type) {
            Type = type;
        }

        internal ExpressionValueType(string name) {
            // Type.GetType without an assembly-qualified name only looks in the calling assembly
            // and the core library, so a short name may not resolve.
            Type = Type.GetType(name);
            if (Type == null) {
                // Retry with the System prefix so a bare name such as Math finds System.Math; Type
                // stays null if neither lookup matches.
                Type = Type.GetType("System." + name, false);
            }
        }

        /// <summary>
        /// Evaluates to the Type object itself, which callers use as the target for static members.
        /// </summary>
        internal override object Evaluate() {
            return Type;
        }

        public override string ToString() {
            return "{ExpressionValueType '" + Type.Name + "'}";
        }
    }
}
