/*
 * Wraps one property or indexer of a target object so an expression can read it with Evaluate and
 * write it with SetValue. The constructor resolves the name once: a plain name resolves to a
 * PropertyInfo, while an indexed access collects every getter and setter method of that name.
 * Reads and writes through indexers go through Invoke, which picks the first collected overload
 * whose parameter count matches and whose arguments convert. When the target is an
 * ExpressionValueType the member is treated as static, so the instance is null.
 */
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Globalization;
using System.Windows.Media;
using System.ComponentModel;

namespace ComponentArt.Silverlight.DataVisualization.CalcEngine {
    /// <summary>
    /// Class to evaluate properties of Variables or Objects from the Calculator.
    /// </summary>
    internal class ExpressionValueProperty : ExpressionValue {
        private string propertyName;
        private Collection<MethodInfo> getters = new Collection<MethodInfo>();
        private Collection<MethodInfo> setters = new Collection<MethodInfo>();
        private PropertyInfo propertyInfo;

        /// <summary>
        /// Passing null indices makes the constructor look up a plain, non-indexed property.
        /// </summary>
        internal ExpressionValueProperty(object target, string propertyName)
            : this(target, propertyName, null) {
        }

        internal ExpressionValueProperty(object target, string propertyName, object[] indices) {
            this.propertyName = propertyName;

            //set target and type
            Type type;
            // A wrapped type means a static member, so Target stays null and reflection uses the
            // wrapped Type; any other target must be non-null because GetType is called on it.
            if (target is ExpressionValueType) {
                Target = null;
                type = (target as ExpressionValueType).Type;
            } else {
                Target = target;
                type = target.GetType();
            }
            
            //set indices
            Indices = indices;  

            //set getter and setter methods
            if (indices == null) {
                try {
                    // GetProperty returns null when there is no public property of that name; that
                    // null is what IsValid later reports as false.
                    propertyInfo = type.GetProperty(propertyName);
                }
                catch (System.Reflection.AmbiguousMatchException) {
                    // Rethrown with a readable message naming the property and type, for when
                    // reflection finds more than one property of this name.
                    throw new Exception("Property '" + propertyName + "' not unique in type '" + type.Name + "'.")   ;
                }
            } else {
                //indexed property; add to the getters and setter collections all the methods specific to this property.
                //if it's an array, use GetValue and SetValue
                MethodInfo[] methods = type.GetMethods();
                string getName, setName;
                // Arrays expose indexing through Array.GetValue and Array.SetValue; other types
                // through their accessor methods, e.g. an indexer named Item gives get_Item and
                // set_Item.
                if (type.IsArray) {
                    getName = "GetValue";
                    setName = "SetValue";
                } else {
                    getName = "get_" + propertyName;
                    setName = "set_" + propertyName;
                }
                // Every overload with the matching name is kept; the choice between them is made
                // per call in Invoke.
                for (int i = 0; i < methods.Length; i++) {
                    if (methods[i].Name == getName) {
                        getters.Add(methods[i]);
                    } else if (methods[i].Name == setName) {
                        setters.Add(methods[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Says if there are Setters or Getters to evaluate.
        /// </summary>
        internal bool IsValid {
            // True when either the plain property was found or at least one accessor method was
            // collected.
            get{return propertyInfo != null || getters.Count > 0 || setters.Count > 0;}
        }

        /// <summary>
        /// The target object of the Expression.
        /// </summary>
        internal new object Target {
            get;
            private set;
        }

        /// <summary>
        /// The indices if the property is an indexed property.
        /// </summary>
        internal object[] Indices {
            get;
            set;
        }

        internal override object Evaluate() {
            if (propertyInfo != null) {
                // Plain property read; a null Target gives a static read.
                return propertyInfo.GetValue(Target, null);
            } else if(Target != null) {
                // An indexed read needs an instance; without one the result is null.
                return Invoke(getters, Indices);
            } else {
                return null;
            }
        }

        /// <summary>
        /// Tries the methods in collection order and invokes the first one that accepts the
        /// arguments, using Target as the instance.
        /// </summary>
        private object Invoke(Collection<MethodInfo> methods, object[] arguments) {
            foreach (MethodInfo method in methods) {
                ParameterInfo[] parameters = method.GetParameters();
                // Null arguments count as zero, so they match a parameterless method.
                int nargs = arguments == null ? 0 : arguments.Length;
                int nparams = parameters == null ? 0 : parameters.Length;
                if (nargs == nparams) {
                    bool correctParameterType = true;
                    object[] newArgs = new object[nparams];
                    try {
                        if (arguments != null) {
                            for (int i = 0; i < arguments.Length; i++) {
                                if (arguments[i] == null) {
                                    // Null can only be passed to reference-type parameters; a
                                    // value-type parameter rejects this overload.
                                    if (parameters[i].ParameterType.IsValueType) {
                                        correctParameterType = false;
                                    } else {
                                        newArgs[i] = null;
                                    }
                                } else {
                                    // A subclass of the parameter type is passed unchanged;
                                    // anything else goes through Convert.ChangeType with the
                                    // invariant culture, e.g. the double 2.0 for an int index
                                    // becomes 2.
                                    if (arguments[i].GetType().IsSubclassOf(parameters[i].ParameterType)) {
                                        newArgs[i] = arguments[i];
                                    } else
                                        newArgs[i] = Convert.ChangeType(arguments[i], parameters[i].ParameterType, CultureInfo.InvariantCulture);
                                }
                            }
                        }
                    } catch {
                        // A conversion that throws only rules out this overload; the loop moves on
                        // to the next one.
                        correctParameterType = false;
                    }

                    if (correctParameterType) {
                        // Exceptions thrown by the invoked method itself are outside the try and
                        // propagate to the caller.
                        return method.Invoke(Target, newArgs);
                    }
                }
            }
            // Reached when no overload had both a matching count and convertible arguments.
            throw new Exception("Parameter(s) type(s) invalid in " + ToString());
        }

        internal void SetValue(object val) {
            // Without an instance nothing is written, so static members are not set here.
            if (Target != null) {
                if (propertyInfo != null) {
                    // Conversion runs only when the value is not already of the property type:
                    // custom conversions first, then Convert.ChangeType with the current culture.
                    if (!propertyInfo.PropertyType.IsInstanceOfType(val)) {
                        if (!CustomConversion(ref val, propertyInfo)) {
                            val = Convert.ChangeType(val, propertyInfo.PropertyType, CultureInfo.CurrentCulture);
                        }
                    }
                    propertyInfo.SetValue(Target, val, null);
                } else {
                    int nIndices = Indices == null ? 0 : Indices.Length;
                    object[] newArgs = new object[nIndices + 1];
                    // The argument order differs: Array.SetValue takes the value first, while set_
                    // accessors take the indices first, e.g. arr[2] = v becomes SetValue(v, 2) but
                    // list[2] = v becomes set_Item(2, v).
                    if (Target.GetType().IsArray) {
                        newArgs[0] = val;
                        for (int i = 0; i < nIndices; i++) {
                            newArgs[i + 1] = Indices[i];
                        }
                    } else {
                        for (int i = 0; i < nIndices; i++) {
                            newArgs[i] = Indices[i];
                        }
                        newArgs[nIndices] = val;
                    }
                    Invoke(setters, newArgs);
                }
            }
        }

        /// <summary>
        /// Returns true when val has been replaced by a converted value of the property's type;
        /// false leaves val untouched for the fallback conversion.
        /// </summary>
        private bool CustomConversion(ref object val, PropertyInfo propertyInfo) {
            Type type = propertyInfo.PropertyType;
            //for color to brush conversion
            if (val is Color) {
                // A Color assigned to any Brush-typed property is wrapped in a SolidColorBrush.
                if (type == typeof(Brush) || type.IsSubclassOf(typeof(Brush))) {
                    val = new SolidColorBrush((Color)val);
                    return true;
                }
            }


            //for string to other type conversion (check if there is a type converter specified
            if (val is string) {
                // A TypeConverterAttribute on the property takes precedence over one on the
                // property's type.
                object[] attributes = propertyInfo.GetCustomAttributes(typeof(TypeConverterAttribute), true);
                if (attributes == null || attributes.Length == 0) {
                    attributes = type.GetCustomAttributes(typeof(TypeConverterAttribute), true);
                }
                if (attributes != null && attributes.Length > 0) {
                    TypeConverterAttribute tc = attributes[0] as TypeConverterAttribute;
                    // The converter is created by its type name through its parameterless
                    // constructor and parses the string.
                    TypeConverter instance = 
                        Type.GetType(tc.ConverterTypeName).GetConstructor(Type.EmptyTypes).Invoke(null) as TypeConverter;
                    val = instance.ConvertFrom((string)val);                       
                    return true;
                }
                return false;
            }
 	        return false;
        }

        /// <summary>
        /// Builds a readable signature such as "get_Item(Int32 index)" from the method name and its
        /// parameter types and names.
        /// </summary>
        private string Signature(MethodInfo mi) {
            string str = mi.Name + "(";
            ParameterInfo[] parameters = mi.GetParameters();
            for (int i = 0; i < parameters.Length; i++) {
                if (i > 0) {
                    str += ",";
                }
                str += parameters[i].ParameterType.Name + " " + parameters[i].Name;
            }
            return str + ")";
        }

        public override string ToString() {
            // Also used as the member name in Invoke's error message.
            return "{Property " + propertyName + "}";
        }
    }
}
