/*
 * Runs scripts in a small expression language. Compile parses source text with Parser into an
 * ASNode tree. Evaluation walks that tree recursively, dispatching on each node's OpCategory and
 * OpKind and storing each result in the node's Value for parents to read through RValue. Names,
 * members and methods are resolved against the current ExpressionEvaluationContext, which is
 * swapped for a child context in foreach loops and for a fresh one during calls to script-declared
 * functions. Failures surface as ExpressionEvaluatorException carrying a source position.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Reflection;

namespace ComponentArt.Silverlight.DataVisualization.CalcEngine
{
    public class ExpressionEvaluator
    {
        /// <summary>
        /// Current scope; it is replaced by the Evaluate overloads, by EnterNewScope and ExitScope,
        /// and temporarily by EvaluateCalcFunctionCall.
        /// </summary>
        ExpressionEvaluationContext evalContext;

        public ExpressionEvaluationContext Context 
        { 
            get
            {
                return evalContext;
            }
        }


        string source;
        /// <summary>
        /// Root of the parsed tree, null after compiling empty or null source; evaluation writes
        /// results into its nodes, and the same tree is walked again on each Evaluate(context)
        /// call.
        /// </summary>
        ASNode node;

        /// <summary>
        /// Location at which parsing failed
        /// </summary>
        internal int ErrorLocation { get; private set; }

        public string Code
        {
            get
            {
                return source;
            }
            set
            {
                source = value;
                // Parsing happens on assignment, so a syntax error throws from this setter.
                Compile();
            }
        }

        public ASNode RootNode
        {
            get
            {
                return node;
            }
            set
            {
                node = value;
            }
        }
        
        public ExpressionEvaluator()
        {
            
        }

        /// <summary>
        /// Compiles and evaluates the specified expression
        /// </summary>
        /// <param name="code">expression</param>
        /// <param name="context">context used to evaluate expression (categories, variables, functions, etc)</param>
        /// <returns>value of expression</returns>
        public object Evaluate(string code, ExpressionEvaluationContext context)
        {
            source = code;
            evalContext = context;
            // The context is stored first, then the code is parsed and run; a syntax error throws
            // before anything is evaluated.
            Compile();

            return Evaluate();
        }

        /// <summary>
        /// Evaluates compiled expression
        /// </summary>
        /// <param name="context">context used to evaluate expression</param>
        /// <returns>value of expression</returns>
        public object Evaluate(ExpressionEvaluationContext context)
        {
            // Runs the tree already built through Code or RootNode, without parsing again.
            evalContext = context;
            
            var v = Value(node);
            // An ExpressionValueName is a name nothing resolved to, such as an unknown identifier,
            // so it is reported rather than returned.
            if (v is ExpressionValueName)
            {
                // plain object with name (not property, method, value)
                Error("Cannot evaluate '" + ((ExpressionValueName)v).NameSpace + "'.", 0);
                v = null;
            }
            return v;
        }

        void Compile()
        {
            if (!String.IsNullOrEmpty(source))
            {
                var parser = new Parser();
                node = parser.Parse(source);

                bool printParseTree = false;
                if (printParseTree)
                    parser.DumpStack("Tree");

                // Parser signals failure by returning null and recording where it stopped; that
                // position goes into the exception.
                if (node == null)
                {
                    ErrorLocation = parser.FailLocation;
                    int pos = ErrorLocation;
                    var s = source;
                    if (pos <= source.Length)
                    s = s.Insert(pos, "^");

                    throw new ExpressionEvaluatorException("Syntax error", parser.FailLocation, source);
                }
            }
            else
            {
                node = null;
            }
        }

        /// <summary>
        /// Exceptions other than ExpressionEvaluatorException are wrapped with position 0; those
        /// already carrying a position are rethrown after the tree is dumped.
        /// </summary>
        object Evaluate()
        {

            try
            {
                this.Evaluate(node);
                
                return node.RValue;
            }
            catch (ExpressionEvaluatorException exc)
            {
                var e = exc.InnerException;
                if (node != null)
                    node.Dump("");
                throw exc;
            }
            catch (Exception e)
            {
                throw new ExpressionEvaluatorException(e.Message, 0, source);
            }
        }

        /// <summary>
        /// Must be paired with ExitScope; names not found in the new scope are still found in the
        /// old one through Parent.
        /// </summary>
        public void EnterNewScope(object newSelf)
        {
            evalContext = evalContext.CreateChildContext(newSelf);
        }

        public void ExitScope()
        {
            evalContext = evalContext.Parent;
        }

        /// <summary>
        /// Evaluates node and returns node's value 
        /// </summary>
        /// <param name="node">node</param>
        /// <returns>node.Value</returns>
        public object Value(ASNode node)
        {
            Evaluate(node);
            
            // Operands are read through RValue throughout the evaluator; only code that needs the
            // stored wrapper itself, such as EvaluateAssign, reads Value.
            return node.RValue;
        }

        /// <summary>
        /// Evaluates the node - node's value are set from evaluation
        /// </summary>
        /// <param name="node">node to be evaluated</param>
        public void Evaluate(ASNode node)
        {
            // An ExpressionEvaluatorException passes up unchanged, so the position of the deepest
            // node that failed is kept through every enclosing call. Any other exception becomes
            // one at this node's location.
            try
            {
                switch (node.OpCategory)
                {
                    case OpCategory.General: EvaluateGeneral(node); break;
                    case OpCategory.Leaf: EvaluateLeaf(node); break;
                    case OpCategory.UnaryOperation: EvaluateUnaryOperation(node); break;
                    case OpCategory.BinaryOperation: EvaluateBinaryOperation(node); break;
                    case OpCategory.Special: EvaluateSpecial(node); break;
                    default:
                        {
                            Error("ExpressionEvaluator: OpCategory '" + node.OpCategory + "' not implemented", node.Location);
                            break;
                        }
                }
            }
            catch (ExpressionEvaluatorException exc)
            {
                var e = exc.InnerException;
                throw exc;
            }
            catch (Exception e)
            {
                // Prefers the message two InnerException levels down when it is non-empty;
                // otherwise the outer message is used.
                if (e.InnerException != null && e.InnerException.InnerException != null && e.InnerException.InnerException.Message != "")
                {
                    throw new ExpressionEvaluatorException(e.InnerException.InnerException.Message, node.Location, source);
                }
                else
                {
                    throw new ExpressionEvaluatorException(e.Message, node.Location, source);
                }
            }

        }

        void EvaluateGeneral(ASNode node)
        {
            switch (node.OpKind)
            {
                case OpKind.VariableDeclaration:
                    EvaluateVariableDeclaration(node);
                    break;

                case OpKind.VariableMemberDeclaration:
                    EvaluateVariableMemberDeclaration(node);
                    break;

                case OpKind.DeclareArray:
                    {
                        // The declared name must evaluate to an ExpressionValueProperty, such as a
                        // variable declaration produces; that property is given a new empty
                        // GenericArray.
                        var first = node[0];
                        Evaluate(first);
                        var evp = first.Value as ExpressionValueProperty;
                        evp.SetValue(new GenericArray());
                        node.Value = first.Value;
                        break;
                    }
                case OpKind.Program:
                    EvaluateChildren(node);
                    // The program's value is that of its last child.
                    node.Value = node[node.Children.Count - 1].RValue;
                    break;

                case OpKind.StatementList:
                    EvaluateChildren(node);
                    int lastIndex = node.Children.Count - 1;
                    // Trailing empty statements (Statement nodes with no children) are skipped,
                    // stopping at index 0. For children a, b and an empty statement, lastIndex
                    // goes from 2 to 1 and the list's value is b.
                    if (lastIndex >= 0)
                    {
                        //index value of last child which is not empty statement
                        for (; node[lastIndex].Children.Count == 0 && node[lastIndex].OpKind == OpKind.Statement && lastIndex > 0; lastIndex--) ;
                        node.Value = node[lastIndex].RValue;
                    }
                    else
                    {
                        node.Value = null;
                    }
                    break;

                case OpKind.Statement:
                    // An empty statement leaves its Value unassigned.
                    if (node.Children.Count > 0)
                    {
                        EvaluateChildren(node);
                        node.Value = node[node.Children.Count - 1].RValue;
                    }
                    break;

                case OpKind.If:
                    EvaluateIf(node);
                    break;

                case OpKind.While:
                    EvaluateWhile(node);
                    break;

                case OpKind.ForEach:
                    EvaluateForEach(node);
                    break;

                case OpKind.TryCatch:
                    EvaluateTryCatch(node);
                    break;

                case OpKind.FunctionDeclaration:
                    EvaluateFunctionDeclaration(node);
                    break;

                case OpKind.Assign:
                    EvaluateAssign(node);
                    break;

                case OpKind.ConditionalExpression:
                    EvaluateConditional(node);
                    break;

                case OpKind.ExpressionList:
                    EvaluateExpressionList(node);
                    break;

                case OpKind.ArrayFromExpressionList:
                    EvaluateArrayFromExpressionList(node);
                    break;

                case OpKind.ExpressionListList:
                    EvaluateExpressionList(node);
                    break;

                case OpKind.Member:
                    EvaluateMember(node);
                    break;

                case OpKind.Index:
                    EvaluateIndex(node);
                    break;

                case OpKind.Function:
                    EvaluateFunctionCall(node);
                    break;

                default:
                    {
                        Error("ExpressionEvaluator: OpKind '" + node.OpKind + "' (category '" + node.OpCategory + "') not implemented", node.Location);
                        break;
                    }
            }
        }

        void EvaluateIndex(ASNode node)
        {
            // node[0] is the indexed object and node[1] the argument list, which evaluates to an
            // object[] of index values; for two indices the Item property gets both as arguments.
            Evaluate(node[0]);
            Evaluate(node[1]);

            object[] par = node[1].Value as object[];

            // node.Value should be parent[index] expression, such that parent[index] will be assigned properly
            // to create this expression, find parent object
            // relationship is: [Index] ( parent, [ArgumentList] ( expressionList .. ) )
            
            node.Value = new ExpressionValueProperty(node[0].RValue, "Item", par);
        }


        /// <summary>
        /// Three cases, chosen by what the left side produced. An unresolved name is extended into
        /// a longer dotted name or a type. A type yields a static field or public static property
        /// value, read immediately. Any other object yields an assignable property, an
        /// IPropertyProvider value or an IDictionary entry.
        /// </summary>
        void EvaluateMember(ASNode node)
        {
            Evaluate(node[0]);
            string name = ((ASNodeName)node[1]).Name;

            if (node[0].Value is ExpressionValueName)
            {
                // update left of member (namespace or static class) and create new ValueName or ValueType containing the name
                // this folding allows resolving full namespaces (not just the last namespace declared)
                var fullName = ((ExpressionValueName)node[0].Value).NameSpace + "." + name;
                var tryType = new ExpressionValueType(fullName);
                if (tryType.Type != null)
                {
                    node.Value = tryType;
                }
                else
                {
                    node.Value = new ExpressionValueName(fullName);
                }
            }
            else if (node[0].Value is ExpressionValueType)
            {
                // Static fields are checked before static properties; when neither exists,
                // node.Value is not assigned.
                var t = ((ExpressionValueType)node[0].Value).Type;
                var fieldInfo = t.GetField(name);
                if (fieldInfo != null && fieldInfo.IsStatic)
                {
                    node.Value = fieldInfo.GetValue(null);
                }
                else
                {
                    var propInfo = t.GetProperty(name, BindingFlags.Public | BindingFlags.Static);
                    if (propInfo != null)
                    {
                        node.Value = propInfo.GetValue(null, null);
                    }
                }
            }
            else
            {
                // Instance members are tried in order: a reflected property, then
                // IPropertyProvider, then a dictionary key equal to the name; anything else
                // throws.
                var parent = node[0].RValue;
                if (parent != null)
                {
                    var result = new ExpressionValueProperty(parent, name);
                    if (result.IsValid)
                    {
                        node.Value = result;
                    }
                    else if (parent is IPropertyProvider)
                    {
                        var ppp = parent as IPropertyProvider;
                        if (ppp != null)
                        {
                            node.Value = ppp.GetProperty(name);
                        }
                    }
                    else if (parent is IDictionary)
                    {
                        try
                        {
                            node.Value = ((IDictionary)parent)[name];
                        }
                        catch
                        {
                            throw new ExpressionEvaluatorException("Directory does not cintain member '" + name + "'.", node.Location, source);
                        }
                    }
                    else
                    {
                        throw new ExpressionEvaluatorException("Invalid property '" + name + "' for type '" + parent.GetType().Name + "'.", node.Location, source);
                    }
                }
                else
                {
                    throw new ExpressionEvaluatorException("Cannot apply property '" + name + "': target object is unknown.", node.Location, source);
                }
            }
        }


        /// <summary>
        /// Handles two call shapes. In target.method(args), the target is evaluated and the method
        /// is looked up on it. In name(args), a script-declared function stored in the context is
        /// tried first; otherwise the call falls through with a null target to a .NET method that
        /// ExpressionValueMethod resolves through the context.
        /// </summary>
        void EvaluateFunctionCall(ASNode node)
        {
            object target = null; // object with method
            string methodName; // name of method
            ASNode actionNode = null; // to report error if method cannot be resolved


            if (node[0].OpKind == OpKind.Member)
            {
                // a member expression precedes the parentheses: it holds the target object and the method name
                Evaluate(node[0][0]);
                target = node[0][0].RValue;
                methodName = ((ASNodeName)node[0][1]).Name;
                actionNode = node[0][1];
            }
            else
            {
                methodName = ((ASNodeName)node[0]).Name;
                var strBld = methodName;
                ASNode functionArguments;
                // The lookup name is the method name joined with any name nodes in the argument
                // root; the remaining argument nodes are collected for a script function call.
                CollectNamePartsAndArgumentsForFunctionCall(node[1], ref strBld, out functionArguments);

                var tuple = Context.GetObjectByName(strBld);

                ASNode fun = null;

                // A stored function declaration node is called directly; an ExpressionValue is
                // evaluated first to see whether it holds such a node.
                if (tuple is ASNode)
                {
                    fun = tuple as ASNode;
                }
                else if(tuple is ExpressionValue)
                {
                    fun = (tuple as ExpressionValue).Evaluate() as ASNode;
                }

                if (fun != null)
                {
                    node.Value = EvaluateCalcFunctionCall(fun, functionArguments);
                    return;
                }
                else
                {
                    actionNode = node[0];
                }
            }

            // For a CalcLibrary target the composed name is looked up in the library; when it is
            // not found, the call assigns no value and raises no error.
            if (target is CalcLibrary)
            {
                var lib = target as CalcLibrary;
                ASNode nd;
                ASNode functionArguments = null;
                var strBld = methodName;
                
                CollectNamePartsAndArgumentsForFunctionCall(node[1], ref strBld, out functionArguments);
                if (lib.TryGetValue(strBld, out nd))
                {
                    node.Value = EvaluateCalcFunctionCall(nd, functionArguments);
                    return;
                }
            }
            else
            {
                // not a calc function, but a .NET method
                var method = new ExpressionValueMethod(target, methodName, node[1], this.Context);
                if (method.IsValid)
                {
                    node.Value = method.Evaluate(this);
                }
                else
                {
                    throw new ExpressionEvaluatorException("Cannot find method '" + methodName + "'", actionNode.Location, source);
                }
            }
        }


        /// <summary>
        /// Splits an argument root into name parts and arguments. Each ASNodeName child is appended
        /// to functionName without a separator, and the children of every other child become
        /// arguments in one flat list. For name f with children X and a list (a, b), the name
        /// becomes fX and the arguments are a and b.
        /// </summary>
        private void CollectNamePartsAndArgumentsForFunctionCall(ASNode argRootNode, ref string functionName, out ASNode functionArguments)
        {
            functionArguments = new ASNode();
            foreach (var child in argRootNode.Children)
            {
                if (child is ASNodeName)
                {
                    functionName = functionName + (child as ASNodeName).Name;
                }
                else
                {
                    foreach (var subchild in child.Children)
                    {
                        functionArguments.Children.Add(subchild);
                    }
                }
            }            
        }

        /// <summary>
        /// Calls a script function whose declaration node holds the name at index 0, the parameter
        /// names at 1 and the body at 2. Arguments are bound by parameter name in a new context
        /// with no self and no parent. The body therefore sees only its parameters and the default
        /// visible types, not the caller's variables, and the body's RValue is the result.
        /// </summary>
        private object EvaluateCalcFunctionCall(ASNode calcFunction, ASNode node)
        {
            ASNode node2 = null;
            try
            {

                var oldContext = this.Context;
                var newContext = new ExpressionEvaluationContext(null);
                var funName = ((ASNodeName)calcFunction[0]).Name;
                var paramNodes = calcFunction[1];
                var argNodes = node;
                node2 = calcFunction[2];

                // Arity must match exactly; there are no default or extra arguments.
                if (paramNodes.Children.Count != argNodes.Children.Count)
                {
                    throw new ExpressionEvaluatorException("Finction '" + funName + "' declared with " + paramNodes.Children.Count +
                                                            "arguments called with " + argNodes.Children.Count + " arguments",
                                                            node.Location, source);
                }

                for (int i = 0; i < paramNodes.Children.Count; i++)
                {
                    var paramName = ((ASNodeName)paramNodes[i]).Name;
                    // Evaluated before the context switch, so argument expressions see the
                    // caller's names.
                    this.Evaluate(argNodes[i]);
                    newContext[paramName] = argNodes[i].RValue;
                }
                this.evalContext = newContext;
                // The context is restored whether the body completes or throws.
                try
                {
                    this.Evaluate(node2);
                }
                finally
                {
                    this.evalContext = oldContext;
                }
                var rval = node2.RValue;

                return rval;
            }
            catch (ExpressionEvaluatorException)
            {
                // Dumps the body tree, then rethrows the evaluation error unchanged.
                node2.Dump("");
                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// A name that already resolves anywhere in the context chain, including as a property of
        /// self, is reused rather than redeclared. Otherwise a GenericVariable is created and
        /// stored wrapped as an ExpressionValueProperty on Value, so assignment writes to the
        /// variable. With two names, the node's value ends as that of the second.
        /// </summary>
        void EvaluateVariableDeclaration(ASNode node)
        {
            for (int i = 0; i < node.Children.Count; i++)
            {
                ASNodeName name = (ASNodeName)node[i];
                object value = Context.GetObjectByName(name.Name);
                if (value == null)
                {
                    value = new GenericVariable(name.Name);
                    Context.DeclareVariable(name.Name, new ExpressionValueProperty(value, "Value"), node.Location);
                }
                // Evaluates the name as a leaf, so node.Value gets whatever GetObjectByName now
                // returns for it.
                Evaluate(name);
                node.Value = name.Value;
            }
        }

        /// <summary>
        /// The left side must evaluate to a GenericVariableCollection; the named member is fetched
        /// or added, and the result is an assignable wrapper on its Value.
        /// </summary>
        void EvaluateVariableMemberDeclaration(ASNode node)
        {
            var expNode = node[0];
            var nameNode = (ASNodeName)node[1];
            Evaluate(expNode);
            var parent = expNode.RValue as GenericVariableCollection;
            var variable = parent.GetVariable(nameNode.Name);
            if (variable == null)
            {
                variable = new GenericVariable(nameNode.Name);
                parent.Add(variable);
            }
            node.Value = new ExpressionValueProperty(variable, "Value");
        }

        void EvaluateIf(ASNode node)
        {
            Evaluate(node[0]);
            var condition = node[0].RValue;
            // The condition must already be a bool; unlike the conditional expression and && or
            // ||, no conversion is applied, so a numeric condition is an error.
            if (!(condition is bool))
            {
                Error("Condition in if(...) is not boolean", node.Location);
                return;
            }
            if ((bool)condition)
            {
                Evaluate(node[1]);
            }
            else if (node.Children.Count == 3)
            {
                // The else branch exists only when the node has three children.
                Evaluate(node[2]);
            }
        }

        void EvaluateWhile(ASNode node)
        {
            while (true)
            {
                // The condition is re-evaluated before every pass, with the same strict bool rule
                // as if.
                Evaluate(node[0]);
                var condition = node[0].RValue;
                if (!(condition is bool))
                {
                    Error("Condition in while(...) is not boolean", node.Location);
                    return;
                }
                if (!(bool)condition)
                {
                    break;
                }
                Evaluate(node[1]);
            }
        }

        void EvaluateForEach(ASNode node)
        {
            // node[0] is the loop variable name, node[1] the collection expression and node[2] the
            // body; any IEnumerable is accepted, so a string iterates its characters.
            var name = node[0] as ASNodeName;
            if (name == null)
            {
                Error("Expected name in foreach()", node[0].Location);
                return;
            }

            Evaluate(node[1]);
            var list = node[1].RValue as IEnumerable;
            if (list == null)
            {
                Error("Expected collection in foreach()", node[1].Location);
                return;
            }

            var enumator = list.GetEnumerator();
            // The loop variable lives in a child scope so it does not collide with an outer
            // declaration. The scope is exited even if the body throws.
            this.EnterNewScope(null);
            try
            {
                while (enumator.MoveNext())
                {
                    // Each item is written into the child scope under the loop name before the
                    // body runs.
                    Context[name.Name] = enumator.Current;
                    Evaluate(node[2]);
                }
            }
            finally
            {
                this.ExitScope();
            }
        }

        void EvaluateTryCatch(ASNode node)
        {
            // node[1] is an optional name that receives the exception message, not the exception
            // object.
            var exceptionVariable = node[1] as ASNodeName;
            // Any exception from the try block is caught, including those raised by Error; foreach
            // scopes and function contexts entered inside it are already restored by their finally
            // blocks.
            try
            {
                Evaluate(node[0]);
            }
            catch (Exception exc)
            {
                if (exceptionVariable != null)
                {
                    // Stored through the indexer, so a repeated catch overwrites the variable
                    // rather than redeclaring it.
                    Context[exceptionVariable.Name] = exc.Message;
                }
                Evaluate(node[2]);
            }
        }

        /// <summary>
        /// Stores the whole declaration node as a variable under its name; EvaluateFunctionCall
        /// later finds it through GetObjectByName and runs it. Declaring the same name twice in one
        /// context throws through DeclareVariable.
        /// </summary>
        void EvaluateFunctionDeclaration(ASNode node)
        {
            var name = node[0] as ASNodeName;
            var arguments = node[1];
            var body = node[2];
            if (name != null)
            {
                Context.DeclareVariable(name.Name, node, node.Location);
            }
        }

        void EvaluateAssign(ASNode node)
        {
            // Both sides are evaluated first; the left must leave an ExpressionValueProperty in
            // Value, as variable declarations, member access and indexing produce.
            EvaluateChildren(node);
            if (node[0].Value is ExpressionValueProperty)
            {
                var newValue = node[1].RValue;
                (node[0].Value as ExpressionValueProperty).SetValue(newValue);
                // The assignment's own value is the assigned value, so it can be used inside a
                // larger expression.
                node.Value = newValue;
            }
            else
            {
                Error("Left side cannot be assigned value. Left side = " + node[0].Value, node.Location);
            }
        }

        /// <summary>
        /// Children alternate condition and result, with a final default. For c1, v1, c2, v2, v3:
        /// if c1 is false and c2 is true, the loop stops at i = 2 and v2 is used; if neither holds,
        /// index 4 gives v3. Only the chosen result is evaluated, and conditions go through
        /// Convert.ToBoolean.
        /// </summary>
        void EvaluateConditional(ASNode node)
        {
            int childCount = node.Children.Count;
            int lastNodeIndex = childCount - 1;
            for (int i = 0; i < childCount - 1; i += 2)
            {
                Evaluate(node[i]);
                bool condition = ConvertToBool(node[i]);
                if (condition)
                {
                    lastNodeIndex = i + 1;
                    break;
                }
            }
            Evaluate(node[lastNodeIndex]);
            node.Value = node[lastNodeIndex].RValue;
        }

        void EvaluateExpressionList(ASNode node)
        {
            Collection<ASNode> expressions;

            // ExpressionListList is flattened one level: the children of each child list are
            // concatenated.
            if (node.OpKind == OpKind.ExpressionList)
            {
                expressions = node.Children;
            }
            else
            {
                expressions = new Collection<ASNode>();
                for (int i = 0; i < node.Children.Count; i++)
                {
                    ASNode tmp = node.Children[i];
                    for (int j = 0; j < tmp.Children.Count; j++)
                    {
                        expressions.Add(tmp[j]);
                    }
                }
            }

            // The list's value is an object[] of each expression's RValue in order, which
            // EvaluateIndex and EvaluateArrayFromExpressionList read.
            object[] tmpObjs = new object[expressions.Count];
            for (int i = 0; i < tmpObjs.Length; i++)
            {
                Evaluate(expressions[i]);
                tmpObjs[i] = expressions[i].RValue;
            }
            node.Value = tmpObjs;
        }

        void EvaluateArrayFromExpressionList(ASNode node)
        {
            Evaluate(node[0]);
            var list = node[0].Value as object[];
            var arr = new GenericArray();
            foreach (var item in list) 
            {
                arr.Add(item);
            }
            node.Value = arr;
        }

        void EvaluateLeaf(ASNode node)
        {
            // Only name leaves are resolved here; leaves of other kinds are left as they are.
            if (node.OpKind == OpKind.Name)
            {
                string name = ((ASNodeName)node).Name;

                object value = Context.GetObjectByName(name);
                // An unresolved name is tried as a type, then with System. prefixed, so Foo tries
                // Foo and then System.Foo. Failing both, it becomes an ExpressionValueName that
                // member access may extend into a dotted namespace.
                if (value == null)
                {
                    var tmpType = new ExpressionValueType(name);
                    if (tmpType.Type == null)
                    {
                        tmpType = new ExpressionValueType("System." + name);
                    }

                    if (tmpType.Type != null)
                    {
                        node.Value = tmpType;
                    }
                    else
                    {
                        node.Value = new ExpressionValueName(name);
                    }
                }
                else
                {
                    node.Value = (value);
                }
            }
        }



        void EvaluateUnaryOperation(ASNode node)
        {
            EvaluateChildren(node);
            switch (node.OpKind)
            {
                case OpKind.Neg:
                    {
                        var value = node[0].RValue;
                        // Any operand is converted to double, so negating true gives -1.
                        var neg = (value is double) ? ((double)value) : Convert.ToDouble(value);
                        node.Value = (-neg);
                    }
                    break;

                case OpKind.Not:
                    {
                        object value = node[0].RValue;
                        // No conversion is applied for !, unlike the operands of && and ||, which
                        // go through Convert.ToBoolean.
                        if (value is bool)
                        {
                            node.Value = (!(bool)value);
                        }
                        else
                        {
                            Error("Cannot apply '!' on a(n) '" + value.GetType().Name + "'.", node.Location);
                        }
                        break;
                    }

                default:
                    {
                        Error("ExpressionEvaluator: OpKind '" + node.OpKind + "' not implemented", node.Location);
                        break;
                    }
            }
        }

        void EvaluateBinaryOperation(ASNode node)
        {
            // Both operands are evaluated before the operator is chosen, for every kind including
            // And and Or, so neither short-circuits.
            EvaluateChildren(node);
            switch (node.OpKind)
            {
                case OpKind.Add:
                    // Concatenation happens only when the left operand is a string: a string plus
                    // 1 appends "1", while 1 plus the string "2" converts both to double and gives
                    // 3.
                    if (node[0].RValue is string)
                    {
                        node.Value = ((string)node[0].RValue + node[1].RValue.ToString());
                    }
                    else
                    {
                        node.Value = (ConvertToDouble(node[0]) + ConvertToDouble(node[1]));
                    }
                    break;

                case OpKind.Sub:
                    // Arithmetic is always done in double, so 7 / 2 gives 3.5, and division by
                    // zero yields infinity or NaN rather than an exception.
                    node.Value = (ConvertToDouble(node[0]) - ConvertToDouble(node[1]));
                    break;

                case OpKind.Mul:
                    node.Value = (ConvertToDouble(node[0]) * ConvertToDouble(node[1]));
                    break;

                case OpKind.Div:
                    node.Value = (ConvertToDouble(node[0]) / ConvertToDouble(node[1]));
                    break;

                case OpKind.Rem:
                    node.Value = (ConvertToDouble(node[0]) % ConvertToDouble(node[1]));
                    break;

                case OpKind.Le:
                    node.Value = (Compare(node[0].RValue, node[1].RValue, node) <= 0);
                    break;

                case OpKind.Lt:
                    node.Value = (Compare(node[0].RValue, node[1].RValue, node) < 0);
                    break;

                case OpKind.Eq:
                    // since this is a binary node, lhs and rhs are evaluated - no need to evaluate node[0].Value here
                    node.Value = (Compare(node[0].RValue, node[1].RValue, node) == 0);
                    break;

                case OpKind.Ne:
                    node.Value = (!(Compare(node[0].RValue, node[1].RValue, node) == 0));
                    break;

                case OpKind.Gt:
                    node.Value = (Compare(node[0].RValue, node[1].RValue, node) > 0);
                    break;

                case OpKind.Ge:
                    node.Value = (Compare(node[0].RValue, node[1].RValue, node) >= 0);
                    break;

                case OpKind.And:
                    node.Value = (ConvertToBool(node[0]) && ConvertToBool(node[1]));
                    break;

                case OpKind.Or:
                    node.Value = (ConvertToBool(node[0]) || ConvertToBool(node[1]));
                    break;

                default:
                    {
                        Error("ExpressionEvaluator: OpKind '" + node.OpKind + "' (category '" + node.OpCategory + "') not implemented", node.Location);
                        break;
                    }
            }
        }

        /// <summary>
        /// Orders null before any value and treats two nulls as equal. Otherwise both values are
        /// tried as doubles, so "10" compared with 9 is numeric and gives 1. When conversion
        /// throws, as with a DateTime, the left value's IComparable decides; values that are
        /// neither raise an error.
        /// </summary>
        private int Compare(object obj0, object obj1, ASNode node)
        {
            if (obj0 == null && obj1 == null)
            {
                return 0;
            }
            if (obj0 == null && obj1 != null)
            {
                return -1;
            }
            if (obj0 != null && obj1 == null)
            {
                return 1;
            }	

        try
        {
            double d0 = Convert.ToDouble(obj0);
            double d1 = Convert.ToDouble(obj1);
            return d0.CompareTo(d1);
        }
        catch { };
            // Only the left value's CompareTo decides, so mixed types depend on what that
            // implementation accepts.
            var c0 = obj0 as IComparable;
            var c1 = obj1 as IComparable;
            if (c0 != null && c1 != null)
            {
                return c0.CompareTo(c1);
            }
            
            Error("Cannot compare '" + obj0 + "' and '" + obj1 + "'", node.Location);
            return 0;
        }

        object EvaluateBinary(OpKind operation, object x, object y)
        {
            return null;
        }

        /// <summary>
        /// Every node of the Special category is reported as not implemented.
        /// </summary>
        void EvaluateSpecial(ASNode node)
        {
            Error("ExpressionEvaluator: OpKind '" + node.OpKind + "' (category '" + node.OpCategory + "') not implemented", node.Location);
        }

        void EvaluateChildren(ASNode node)
        {
            for (int i = 0; i < node.Children.Count; i++)
            {
                Evaluate(node[i]);
            }
        }

        /// <summary>
        /// Never returns normally; it throws with the given position and the current source.
        /// </summary>
        object Error(string message, int position)
        {
            throw new ExpressionEvaluatorException(message, position, source); 
        }

        double ConvertToDouble(ASNode node)
        {
            return Convert.ToDouble(node.RValue);
        }

        /// <summary>
        /// Convert.ToBoolean treats null as false and any nonzero number as true.
        /// </summary>
        bool ConvertToBool(ASNode node)
        {
            return Convert.ToBoolean(node.RValue);
        }        
        
    }
}
