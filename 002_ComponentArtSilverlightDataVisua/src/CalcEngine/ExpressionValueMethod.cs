using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Globalization;

namespace ComponentArt.Silverlight.DataVisualization.CalcEngine {
    /// <summary>
    /// Class to evaluate methods of Variables/Objects/Calculator.
    /// </summary>
    internal class ExpressionValueMethod : ExpressionValue{
        private object target;
        private string methodName;
        private bool isOperator;
        private Collection<ASNode> argList;
        
        /// <summary>
        /// Builds the name first because GetMethods needs it; GetMethods may replace target and
        /// sets isOperator.
        /// </summary>
        internal ExpressionValueMethod(object target, string firstPartOfMethodName, ASNode arguments, ExpressionEvaluationContext context) {
            CreateMethodName(firstPartOfMethodName, arguments);
            Functions = context.GetMethods(ref target, methodName, out isOperator);
            //for static methods we don't want to have this as the target
            this.target = target is Type ? null : target;
            CreateListOfArguments(arguments);
        }

        /// <summary>
        /// Says if the method has methods to evaluate.  Thsi can for example be false if a property was meant to be evaluated.
        /// </summary>
        internal bool IsValid {
            get {
                return Functions != null && Functions.Count > 0;
            }
        }

        /// <summary>
        /// Odd-numbered children of args that are names are appended in order to build a multi-part
        /// method name; the loop stops at the first odd child that is not a name.
        /// </summary>
        private void CreateMethodName(string firstPartOfname, ASNode args) {
            int i = 1;
            methodName = firstPartOfname;
            ASNodeName node;
            while ((node = args[i] as ASNodeName) != null) {
                methodName += node.Name;
                i += 2;
            }
        }

        /// <summary>
        /// Even-numbered children hold the argument groups. Custom operators get each group node as
        /// it is, while standard methods get the group's children flattened into one list.
        /// </summary>
        private void CreateListOfArguments(ASNode args) {
            int i = 0;
            argList = new Collection<ASNode>();
            ASNode arg;
            while ((arg = args[i]) != null) {
                if (isOperator) {
                    argList.Add(arg);
                } else {
                    for (int j = 0; j < arg.Children.Count; j++) {
                        argList.Add(arg[j]);
                    }
                }
                i += 2;
            }
        }
        
        /// <summary>
        /// The availiable functions for this method.  Multiple to take into account for instance all the overloads.
        /// </summary>
        internal Collection<MemberInfo> Functions {
            get;
            private set;
        }               

        /// <summary>
        /// Custom operators receive unevaluated nodes and evaluate them themselves; standard
        /// methods receive values evaluated beforehand.
        /// </summary>
        internal object Evaluate(ExpressionEvaluator evaluator) {
            if (isOperator) {
                //we use default evaluation for Custom operators since by default the type of the arguments are not known
                return EvaluateCustom(evaluator);
            } else {
                //Standard .NET methods
                return EvaluateStandard(evaluator);
            }
        }

        internal object EvaluateStandard(ExpressionEvaluator evaluator) {
            object ret = null;
            //invoke the method
            object[] parameters = null;
            if(argList.Count > 0) {
                parameters = new object[argList.Count];
                for (int i = 0; i < parameters.Length; i++) {
                    evaluator.Evaluate(argList[i]);
                    parameters[i] = argList[i].RValue;
                }
            }
            // Parameters may be replaced by converted copies, so the converted array is the one
            // passed to Invoke.
            MethodBase method = GetCompatibleVariantAndConvertParameters(Functions, parameters, out parameters) as MethodBase;
            if (method == null) {
                throw new Exception("Cannot find function '" + ToString(parameters)+"'.");
            }
            try {
                ret = method.Invoke(target, parameters);
            } catch {
                // The original exception is dropped here and only the call text is reported.
                throw new Exception("Error evaluating function '" + ToString(parameters) + "'.");
            }
            return ret;
        }

        /// <summary>
        /// Custom functions are static and take the evaluator, then the target, then the raw
        /// argument nodes; the first compatible overload is called.
        /// </summary>
        internal object EvaluateCustom(ExpressionEvaluator evaluator) {
            object ret = null;
            //invoke the method
            object[] parameters = new object[2 + (argList == null ? 0 : argList.Count)];
            parameters[0] = evaluator;
            parameters[1] = target;
            for (int i = 2; i < parameters.Length; i++) {
                parameters[i] = argList[i - 2];
            }
            for (int i = 0; i < Functions.Count; i++) {
                if (Compatible(Functions[i], parameters)) {
                    MethodBase method = Functions[i] as MethodBase;
                    try {
                        ret = method.Invoke(null, parameters);
                    } catch (Exception e) {
                        // A non-empty message thrown inside the custom function is passed on to
                        // the user instead of the generic text.
                        if (e.InnerException != null && e.InnerException.Message!="") {                            
                            throw new ArgumentException(e.InnerException.Message, e);
                        }
                        throw new Exception("Error evaluating custom function '" + ToString(parameters) + "'.");
                    }
                    break;
                }
            }
            // Returns null, without an error, when no overload is compatible.
            return ret;
        }

        private object InvokeMethod(MethodBase method, object customOperatorInstance, object[] parameters, ExpressionEvaluator evaluator) {
            if(method.IsStatic) {
                //Add Evaluator so that the static method can use it to evaluate
                object[] parms = new object[parameters.Length + 1];
                parms[0] = (object)evaluator;
                for (int k = 0; k < parameters.Length; k++) {
                    parms[k + 1] = parameters[k];
                }
                return method.Invoke(null, parms);
            } else {
                return method.Invoke(customOperatorInstance, parameters);
            }
        }

        /// <summary>
        /// Get the variant of the overload of this method that correponds to the types given
        /// and converts the paremeters if necessary.
        /// </summary>
        /// <param name="members"></param>
        /// <param name="parameters"></param>
        /// <param name="outParams"></param>
        /// <returns></returns>
        private MemberInfo GetCompatibleVariantAndConvertParameters(Collection<MemberInfo> members, object[] parameters, out object[] outParams) {
            // With no arguments the first member is returned without checking its parameter count.
            if (parameters == null) {
                outParams = null;
                return members[0];
            }

            //first look for a variant without conversion
            foreach (MemberInfo member in members) {
                MethodBase m = member as MethodBase;
                if (m != null) {
                    ParameterInfo[] pm = m.GetParameters();
                    if (pm.Length == parameters.Length) {
                        bool compatible = true;
                        for (int i = 0; i < parameters.Length; i++) {
                            //Note that "default" parameters are not yet supported.
                            Type t = pm[i].ParameterType;
                            // An exact type match is needed here; a null argument only matches a
                            // reference-type parameter.
                            compatible = parameters[i] == null ? t.IsClass :
                                (parameters[i].GetType() == t || parameters[i].GetType().IsInstanceOfType(t));
                            if (!compatible)
                                break;
                        }
                        if (compatible) {
                            //the variant is compatible
                            outParams = parameters;
                            return member;
                        }
                    }
                }
            }            
            
            //look for a variant compatible if we convert the params
            outParams = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++) {
                outParams[i] = parameters[i];                
            }
            for (int i = 0; i < members.Count; i++) {
                if (Compatible(members[i], outParams)) {
                    return members[i];
                }
            }

            return null;
        }

        /// <summary>
        /// On success, parameters is overwritten in place with the converted values; on failure it
        /// is left unchanged.
        /// </summary>
        private bool Compatible(MemberInfo mi, object[] parameters) {
            MethodBase m = mi as MethodBase;
            if (m == null) {
                //the member is not a method
                return false;
            }
            
            ParameterInfo[] pi = m.GetParameters();
            // A null parameters array against a method with parameters would throw at
            // parameters.Length.
            if (pi == null || (pi.Length == 0 && parameters == null))
                return true;

            object[] newParams = new object[parameters.Length];
            if (pi.Length != parameters.Length)
                return false;
            for (int i = 0; i < parameters.Length; i++) {
                newParams[i] = parameters[i];
                Type methodParameterType = pi[i].ParameterType;
                if (parameters[i] != null) {
                    Type parameterType = parameters[i].GetType();
                    // An interface, the exact type or a subclass is taken as it is; anything else
                    // tries an invariant-culture conversion.
                    if ((!methodParameterType.IsInterface || 
                        parameterType.GetInterface(methodParameterType.FullName, false) == null) &&
                        parameterType != methodParameterType && 
                        !parameterType.IsSubclassOf(methodParameterType)) {
                        try {
                            // A failed conversion makes the method incompatible unless the
                            // parameter accepts the original value as it is.
                            newParams[i] = Convert.ChangeType(parameters[i], methodParameterType, CultureInfo.InvariantCulture);
                        } catch {
                            if (!methodParameterType.IsInstanceOfType(parameters[i]))
                                return false;
                        }
                    }
                } else {
                    //ex: x = Foo("a", null);  if void Foo(string a, string b), we want Foo to be evaluated with b = null, but
                    //if void Foo(string a, double b), we don't, since null can't be converted to double.
                    //note that it's diffent from "Can't convert null to double."  When we say null, we mean there is no second parameter.
                    if (!methodParameterType.IsClass)
                        return false;
                }
            }

            //at this point all the parameters are compatible so we accept any converted parameters
            for (int i = 0; i < parameters.Length; i++) {
                parameters[i] = newParams[i];
            }
            return true;

        }

        private void PopulateFunctionList(Type type) {
            //Add all methods that match to functions list
            MemberInfo[] minfo = type.GetMember(methodName);
            for (int i = 0; i < minfo.Length; i++) {
                if (minfo[i].MemberType == MemberTypes.Method) {
                    Functions.Add(minfo[i]);
                }
            }
        }

        /// <summary>
        /// Builds text for error messages, for example "Math" + "Max(1,2)" gives "MathMax(1,2)"; a
        /// null argument would throw in ToString.
        /// </summary>
        private string ToString(object[] parameters) {
            string str = "";
            if (target is Type) {
                str = (target as Type).Name; 
            } else if (target != null) {
                str = "(" + target +")";
            }
            str += methodName + "(";
            if (parameters != null && parameters.Length > 0) {
                str += parameters[0].ToString();
                for (int i = 1; i < parameters.Length; i++) {
                    str += "," + parameters[i].ToString();
                }
            }
            return str + ")";
        }

        public override string ToString() {
            return "{Method " + methodName + "}";
        }
    }
}
