/*
 * Holds the name scope an expression is evaluated in. The dictionary itself stores variables and
 * declared functions, alongside a current self object, custom operator types and a list of types
 * whose static members are visible. GetObjectByName and GetMethods resolve a name in a fixed order
 * through self, the variables and the visible types. When nothing matches, they fall back to the
 * Parent context, so child contexts made by CreateChildContext see their parents' names. The
 * evaluator declares variables through DeclareVariable and reads back property-backed variables
 * with GetVariableValues.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;

namespace ComponentArt.Silverlight.DataVisualization.CalcEngine
{
    public class ExpressionEvaluationContext : Dictionary<string, object>
    {
        /// <summary>
        /// Current object whose properties and methods resolve by bare name; the Self setter keeps
        /// it in step with the self dictionary entry.
        /// </summary>
        object self;
        /// <summary>
        /// Types searched by GetCustomOperatorMembers; each context registers its own
        /// CustomOperators, and the parent's operators are merged in at lookup time.
        /// </summary>
        Collection<Type> customOperators = new Collection<Type>();
        /// <summary>
        /// Types whose static properties, fields, methods and type names resolve by bare name,
        /// searched in registration order.
        /// </summary>
        Collection<Type> visibleTypes = new Collection<Type>();

        Dictionary<string, ASNode> functions = new Dictionary<string, ASNode>();
        public  Dictionary<string, ASNode> Functions 
        { 
            get
            {
                return functions;
            }
        }

        public ExpressionEvaluationContext(object self)
        {
            this.self = self;
            // Stored as an ordinary entry, so DeclareVariable rejects a variable named self in
            // this context.
            this.Add("self", self);
            RegisterCustomOperator(typeof(CustomOperators));

            RegisterVisibleType(Type.GetType("System.Math"));
            RegisterVisibleType(Type.GetType("System.DateTime"));
            RegisterVisibleType(Type.GetType("System.Convert"));
            RegisterVisibleType(Type.GetType("System.String"));

            RegisterVisibleType(typeof(System.Windows.Media.Colors));
            RegisterVisibleType(typeof(System.Windows.Media.Color));

            // Makes the static Date and DateTime helpers below callable by bare name through
            // GetMethods.
            RegisterVisibleType(typeof(ExpressionEvaluationContext));
        }

        public void RegisterVisibleType(Type type)
        {
            // Keeps each type once, so registering a type again does not change lookup order.
            if (!visibleTypes.Contains(type)) 
            {
                visibleTypes.Add(type);
            }
        }

        public static DateTime Date(int year, int month, int day)
        {
            return new DateTime(year, month, day);
        }

        public static DateTime DateTime(int year, int month, int day, int hour, int minute, int miliseconds)
        {
            return new DateTime(year, month, day, hour, minute, miliseconds);
        }

        public ExpressionEvaluationContext Parent { get; set; }

        /// <summary>
        /// The child starts with its own defaults and newSelf; names it cannot resolve are looked
        /// up in this context through Parent.
        /// </summary>
        public ExpressionEvaluationContext CreateChildContext(object newSelf)
        {
            var child = new ExpressionEvaluationContext(newSelf);
            child.Parent = this;
            
            return child;
        }

        public object Self 
        { 
            get 
            { 
                return self; 
            } 
            set 
            { 
                self = value; 
                this["self"] = value;
            } 
        }

        /// <summary>
        /// Resolution order, first match wins: the literals true, false and null
        /// (case-insensitive), then self or this, then a property of Self, then a non-null value
        /// from an IPropertyProvider self. After that come a variable in this dictionary, a static
        /// property, static field or type name of a visible type, and finally the parent chain; the
        /// result is null when nothing matches. If Self has a property x and a variable x is also
        /// declared here, the property wins.
        /// </summary>
        public object GetObjectByName(string name)
        {
            object variableValue;
            string lower = name.ToLower();
            if (lower == "true")
            {
                return true;
            }
            else if (lower == "false")
            {
                return false;
            }
            else if (lower == "null")
            {
                return ExpressionValueNull.Instance;
            }
            else if (lower == "self" || lower == "this")
            {
                return Self;
            }
            else if (Self != null)
            {
                ExpressionValueProperty tmp = new ExpressionValueProperty(Self, name);
                
                if (tmp.IsValid)
                {
                    return tmp;
                }
                else if (self != null && self is IPropertyProvider)
                {
                    var ppp = self as IPropertyProvider;
                    object memberValue = ppp.GetProperty(name);
                    // A null result from the provider counts as not found, and lookup continues
                    // with the variables.
                    if (memberValue != null)
                    {
                        return memberValue;
                    }
                }
            }

            if (this.TryGetValue(name, out variableValue))
            {
                return variableValue;
            }

            foreach (var type in visibleTypes)
            {
                var propertyInfo = type.GetProperty(name);
                if (propertyInfo != null)
                {
                    // Unlike the static fields below, the property is not read here; the type and
                    // the name are wrapped together instead.
                    var result = new ExpressionValueProperty(new ExpressionValueType(type), name);
                    return result;
                }
            }

            foreach (var type in visibleTypes)
            {
                var fieldInfo = type.GetField(name);
                if (fieldInfo != null && fieldInfo.IsStatic)
                {
                    var value = fieldInfo.GetValue(null);
                    return value;
                }
            }

            foreach (var type in visibleTypes)
            {
                if (type.Name == name)
                {
                    return new ExpressionValueType(type);
                }
            }


            if (this.Parent != null)
            {
                return Parent.GetObjectByName(name);
            }

            return null;
        }

        /// <summary>
        /// Finds candidate methods and, through the ref parameter, the object they should be
        /// invoked on. It tries the methods of target (or of the type itself when target is a
        /// Type), then custom operator methods with isOperator set, then instance methods of self
        /// with target replaced by self. After that come static methods of the first visible type
        /// that has any, then the parent context. It returns null, not an empty collection, when
        /// the root context finds nothing.
        /// </summary>
        public Collection<MemberInfo> GetMethods(ref object target, string methodName, out bool isOperator)
        {
            isOperator = false;

            var result = new Collection<MemberInfo>();

            Type type;

            if (target != null)
            {
                type = (target is Type ? target as Type : target.GetType());

                var members = type.GetMember(methodName);
                for (int i = 0; i < members.Length; i++)
                {
                    if (members[i].MemberType == MemberTypes.Method)
                    {
                        result.Add(members[i]);
                    }
                }

                if (result.Count > 0)
                {
                    return result;
                }

                result = GetCustomOperatorMembers(methodName, MemberTypes.Method, this);
                if (result.Count > 0)
                {
                    isOperator = true;
                    if (target == null)
                    {
                        target = self;
                    }

                    return result;
                }
            }

            if (self != null)
            {
                type = self.GetType();
                var members = type.GetMember(methodName);
                for (int i = 0; i < members.Length; i++)
                {
                    if (members[i].MemberType == MemberTypes.Method)
                    {
                        result.Add(members[i]);
                    }
                }

                if (result.Count > 0)
                {
                    target = self;
                    return result;
                }
            }

            // Stops at the first visible type with a static match, so an earlier-registered type
            // hides same-named methods of later ones; Math is searched before Convert.
            foreach (var type0 in visibleTypes)
            {
                foreach (var memberInfo in type0.GetMember(methodName))
                {
                    var methodInfo = memberInfo as MethodBase;
                    if (methodInfo != null && methodInfo.IsStatic)
                    {
                        result.Add(methodInfo);
                    }
                }

                if (result.Count > 0)
                {
                    return result;
                }
            }

            if (Parent != null)
            {
                return Parent.GetMethods(ref target, methodName, out isOperator);
            }
            else
            {
                return null;
            }
        }

        public void RegisterCustomOperator(Type type)
        {
            customOperators.Add(type);
        }

        /// <summary>
        /// Collects members of the given kind from every registered operator type, then merges the
        /// parent context's results recursively. Contains removes duplicates, which arise because
        /// each context registers CustomOperators again.
        /// </summary>
        public Collection<MemberInfo> GetCustomOperatorMembers(string memberName, MemberTypes memberType, ExpressionEvaluationContext context)
        {
            var members = new Collection<MemberInfo>();

            for (int i = 0; i < customOperators.Count; i++)
            {
                MemberInfo[] mems = customOperators[i].GetMember(memberName);
                for (int j = 0; j < mems.Length; j++)
                {
                    if (mems[j].MemberType == memberType)
                    {
                        if (!members.Contains(mems[j]))
                        {
                                members.Add(mems[j]);
                        }
                    }
                }
            }

            if (context != null && context.Parent != null)
            {
                var localMembers = context.Parent.GetCustomOperatorMembers(memberName, memberType, context.Parent);
                foreach (var item in localMembers)
                {
                    if (!members.Contains(item))
                    {
                        members.Add(item);
                    }
                }
            }

            return members;
        }

        /// <summary>
        /// Includes only entries wrapped as ExpressionValueProperty, as EvaluateVariableDeclaration
        /// creates them, each evaluated to its current value; entries holding plain objects are
        /// skipped.
        /// </summary>
        internal Dictionary<string, object> GetVariableValues()
        {
            var result = new Dictionary<string, object>();

            foreach (var name in this.Keys)
            {
                var prop = this[name] as ExpressionValueProperty;
                if (prop != null)
                {
                    var value = prop.Evaluate();
                    result.Add(name, value);
                }
            }

            return result;
        }

        /// <summary>
        /// Only this context's own entries are checked, so a duplicate name here throws a
        /// ParserException at location, while a name held only by a parent does not.
        /// </summary>
        internal void DeclareVariable(string name, object value, int location)
        {
            object obj;
            if (this.TryGetValue(name, out obj))
            {
                throw new ParserException("'" + name + "' has already been defined", location);
            }
            this.Add(name, value);
        }

        public static CalcLibrary LibraryFromResource(string resource)
        {
            // GetCallingAssembly gives the assembly of the code that called this method, so the
            // resource is looked up in the caller's assembly.
            return CalcLibrary.CreateFromResource(resource, Assembly.GetCallingAssembly());
        }
    }
}
