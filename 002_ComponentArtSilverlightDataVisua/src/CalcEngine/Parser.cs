/*
 * Turns script source text into a syntax tree by recursive descent. Each grammar method scans with
 * the Lexer and returns true on a match, chaining sub-rules with short-circuit && for sequence and
 * || for alternatives. Semantic actions inside those chains push leaf nodes on a shared
 * SyntaxStack and fold the top entries into ASNode parents, so the order of calls in a chain
 * decides the tree's shape. Parse resets the lexer and stack, runs Program and requires all input
 * to be consumed, then returns the node left at stack[0]. Operator precedence comes from the call
 * chain, running from assignment down to terms.
 */
using System;
using System.Collections.ObjectModel;

namespace ComponentArt.Silverlight.DataVisualization.CalcEngine {
    public class Parser {
        /// <summary>
        /// Work stack of partial trees. BuildNode, AppendChild and AppendToParent consume its top
        /// entries, so each rule must leave on it the number of nodes its caller later folds.
        /// </summary>
        private SyntaxStack stack;
        private Lexer lexer;
        /// <summary>
        /// Message of the last ParserException caught in Parse, exposed through ErrorMessage.
        /// </summary>
        private string failMessage;
        int location;
        string input;

        public Parser() {
            stack = new SyntaxStack();
        }

        /// <summary>
        /// Reads the lexer, so it has a value only after Parse has created one.
        /// </summary>
        internal int FailLocation {
            get {
                return lexer.Location;
            }
        }

        /// <summary>
        /// Returns null on failure and keeps the exception text in failMessage, so callers test for
        /// null and then read ErrorMessage. The message joins failMessage with the latest
        /// expectation registered through XP. Lexer and stack are recreated on each call, so one
        /// Parser can handle several inputs.
        /// </summary>
        internal ASNode Parse(string input) {
            this.input = input;
            lexer = new Lexer(input);
            stack = new SyntaxStack();
            try {
                bool result=Program();
                // A Program that matches but stops early still fails. For "a b", the statement
                // list ends after "a" because no ';' follows, so the unread "b" triggers the
                // exception.
                if (!result || !lexer.EOF()) {
                    throw new ParserException(failMessage + (string.IsNullOrEmpty(lexer.ExpectedInput) ? "" : "Expected " + lexer.ExpectedInput + "."), lexer.Location);
                }
                return stack[0];
            }
            catch (ParserException pe) {
                failMessage = pe.Message;
                location = pe.Location;
                return null;
            }
        }

        /// <summary>
        /// Inserts a caret where the lexer stopped, so input "1 +" with the lexer at 3 gives "1
        /// +^". A position past the end leaves the text unchanged.
        /// </summary>
        internal string TextPosition() {
            int pos = lexer.Location;
            string r = input;
            if (pos <= input.Length)
                r = r.Insert(pos, "^");
            return r;
        }
        #region Semantic actions
        /// <summary>
        /// This and the other semantic actions return true so they can sit inside &amp;&amp; chains
        /// without changing whether the rule matched.
        /// </summary>
        internal bool Trace(string text) {
            return true;
        }

        internal bool DumpStack(string text) {
            stack.Dump(text);
            return true;
        }

        /// <summary>
        /// Pops the top numberOfArguments entries as children and pushes the new parent, tagged
        /// with the position recorded by MarkPosition. After "a+b" has pushed a and b,
        /// BuildNode(Add, 2, p) leaves a single Add node in their place.
        /// </summary>
        internal bool BuildNode(OpKind opKind, int numberOfArguments, int position) {
            Collection<ASNode> children = stack.Pop(numberOfArguments);
            ASNode newNode = new ASNode {
                OpKind = opKind,
                Children = children,
            };
            newNode.Location = position;
            stack.Push(newNode);
            return true;
        }

        /// <summary>
        /// Pops the top node and adds it to the children of the node now on top, which grows lists
        /// started by BuildNode or PushNode. When the target has no children collection, the child
        /// and the stack are dumped before the Add.
        /// </summary>
        internal bool AppendChild() {
            ASNode child = stack.Pop();
            if (stack.Top.Children == null) {
                child.Dump("");
                stack.Dump("To the stack");
            }
            stack.Top.Children.Add(child);
            return true;
        }

        /// <summary>
        /// Same attach step as AppendChild without the diagnostic dump. It is used to hang a
        /// finished argument list on its FunctionArguments node.
        /// </summary>
        internal bool AppendToParent() {
            ASNode child = stack.Pop();
            stack.Top.Children.Add(child);
            return true;
        }

        internal bool Txt(string text) {
            return lexer.ScanText(text);
        }

        /// <summary>
        /// The leaf rules push a node built from lexer.Token only after a successful scan and leave
        /// the stack untouched on failure.
        /// </summary>
        internal bool Number() {
            if (lexer.ScanNumber()) {
                stack.Push(new ASNodeNumber(lexer.Token));
                return true;
            }
            return false;
        }

        internal bool Name() {
            if (lexer.ScanName()) {
                stack.Push(new ASNodeName(lexer.Token));
                return true;
            }
            return false;
        }

        internal bool Literal() {
            if (lexer.ScanLiteral()) {
                stack.Push(new ASNodeLiteral(lexer.Token));
                return true;
            }
            return false;
        }

        internal bool Color() {
            lexer.SkipSpace();
            // The '#' check comes first, so "Color constant" becomes the expected input only once
            // a '#' has been seen.
            if (lexer.Peek == '#' && XP("Color constant") && lexer.ScanColor()) {
                stack.Push(new ASNodeColor(lexer.Token));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Pushes an empty node of the given kind, used as a placeholder or as the head of a list
        /// later filled by AppendChild.
        /// </summary>
        internal bool PushNode(OpKind opKind) {
            stack.Push(new ASNode { OpKind = opKind});
            return true;
        }

        /// <summary>
        /// Skips whitespace first so the recorded position points at the next token rather than at
        /// the blanks before it. It always returns true, so it can open a chain.
        /// </summary>
        internal bool MarkPosition(out int position)
        {
            lexer.SkipSpace();
            position = lexer.Location;
            return true;
        }
        #endregion

        #region Error Handling
        public string ErrorMessage { get { return failMessage; } }
        #endregion

        #region Syntax Analysis
        public bool Program()
        {
            int position;
            return  MarkPosition(out position) &&
                    StatementList() &&
                    BuildNode(OpKind.Program, 1, position);
                    
        }

        /// <summary>
        /// Wraps the first statement in a StatementList node. The tail then appends each later
        /// statement to that node.
        /// </summary>
        public bool StatementList()
        {
            int position;
            return  MarkPosition(out position) &&
                    Statement() &&
                    BuildNode(OpKind.StatementList, 1, position) &&
                    StatementListTail();
        }

        /// <summary>
        /// Loops by right recursion. When a separator or statement is missing, it falls back to E()
        /// and succeeds, leaving any unread text for Parse to report.
        /// </summary>
        public bool StatementListTail()
        {
            return  PreviousStatementCompleted() &&
                        Statement() &&
                        AppendChild() &&
                        StatementListTail()
                    || E();
        }

        /// <summary>
        /// Checks the last child of the StatementList on top to decide whether a separator is
        /// needed. After if, while, try/catch, function or foreach, the next statement may follow
        /// directly; otherwise a ';' must be consumed. "if (a) b=1 c=2" continues without ';', but
        /// "a=1 b=2" stops after a=1.
        /// </summary>
        public bool PreviousStatementCompleted()
        {
            if (stack.Top.Children.Count > 0)
            {
                ASNode previousStatement = stack.Top.Children[stack.Top.Children.Count - 1];
                if (previousStatement.OpKind == OpKind.If ||
                    previousStatement.OpKind == OpKind.While ||
                    previousStatement.OpKind == OpKind.TryCatch || 
                    previousStatement.OpKind == OpKind.FunctionDeclaration ||
                    previousStatement.OpKind== OpKind.ForEach)
                    return true;
            }
            return Txt(";");
        }

        public bool Statement()
        {
            int position;


            // A braced block becomes a Statement node holding its StatementList. The keyword rules
            // come before Expression. EmptyStatement is tried last, so a lone ';' or the end of
            // input still counts as a statement.
            return (MarkPosition(out position) &&
                        Txt("{") 
                        && StatementList()
                        && XP("} at the end of statement list")
                        && Txt("}")
                        && BuildNode(OpKind.Statement, 1, position))
                    || IfStatement()
                    || WhileStatement()
                    || ForEachStatement()
                    || VariableDeclaration()
                    || TryCatchStatement()
                    || FunctionDeclarationStatement()
                    || Expression()
                    || EmptyStatement();
        }

        /// <summary>
        /// Matches without consuming input: it only peeks for ';' or end of input and pushes a
        /// childless Statement. This lets "a;" parse as a followed by an empty statement.
        /// </summary>
        public bool EmptyStatement()
        {
            int position;
            if (MarkPosition(out position))
            {
                if (lexer.Peek == ';' || lexer.EOF())
                {
                    return BuildNode(OpKind.Statement, 0, position);
                }
            }
            return false;
        }

        /// <summary>
        /// The If node gets the condition and the then-statement as children. IfStatementTail may
        /// add the else branch as a third child.
        /// </summary>
        public bool IfStatement()
        {
            int position;
            MarkPosition(out position);

            return  Txt("if") &&
                        Txt("(") &&
                        ConditionalExpression() &&
                        Txt(")") &&
                        Statement() &&
                        BuildNode(OpKind.If, 2, position) &&
                        IfStatementTail();
        }

        public bool IfStatementTail()
        {
            int position;
            MarkPosition(out position);
            int savedLocation=lexer.Location;
            // Accepts "else" directly or after a ';'. If neither follows, the lexer is rewound so
            // a ';' read here remains available as the next statement separator, and the rule
            // still succeeds.
            if ((Txt(";") && Txt("else")) || Txt("else"))
                return  Statement() &&
                        AppendChild();
            lexer.Location = savedLocation;
            return true;
        }

        public bool WhileStatement()
        {
            int position;
            MarkPosition(out position);
            return  Txt("while") &&
                        Txt("(") &&
                        ConditionalExpression() &&
                        Txt(")") &&
                        Statement() && 
                        BuildNode(OpKind.While, 2, position);
        }

        public bool ForEachStatement() {
            int position;
            MarkPosition(out position);

            // ForEach gets three children: the loop variable name, the collection expression after
            // "in", and the body.
            return Txt("foreach") &&
                       Txt("(") &&
                        XP("variable name") &&
                       Name() &&
                       Txt("in") &&
                       Expression() &&
                       Txt(")") &&
                       Statement() && 
                       BuildNode(OpKind.ForEach, 3, position);
        }

        /// <summary>
        /// After "var", pushes an empty StatementList that collects each declarator, so "var a = 1,
        /// b" becomes one StatementList with two children.
        /// </summary>
        internal bool VariableDeclaration()
        {
            int position;
            return  Txt("var")
                    && MarkPosition(out position)
                    && BuildNode(OpKind.StatementList, 0, position)
                    && VariableDeclarationList();
        }

        internal bool VariableDeclarationList()
        {
            return  SingleVariableDeclaration()
                    && AppendChild()
                    && VariableDeclarationListTail();
        }

        /// <summary>
        /// A trailing "[]" wraps the declared target in DeclareArray. An optional initializer then
        /// combines target and value in an Assign node.
        /// </summary>
        internal bool SingleVariableDeclaration()
        {
            int position;
            return  VariableStructure()
                    && MarkPosition(out position)
                    && (Txt("[") && Txt("]") && BuildNode(OpKind.DeclareArray, 1, position)
                       || E())
                    && DeclarationAssignmentTail();
        }

        public bool DeclarationAssignmentTail()
        {
            int position;
            MarkPosition(out position);
            // A brace initializer such as "{1, 2}" becomes ArrayFromExpressionList over an
            // ExpressionList, and any other value is a plain Expression. Without '=', nothing is
            // built and the rule still succeeds.
            return  Txt("=") 
                    && XP("expression after =")
                    && ((Txt("{") && ExpressionList() && BuildNode(OpKind.ArrayFromExpressionList, 1, position) && Txt("}") || 
                        Expression())
                    && BuildNode(OpKind.Assign, 2, position))
                    || E();
        }

        internal bool VariableDeclarationListTail()
        {
            return  Txt(",") 
                    && SingleVariableDeclaration() 
                    && AppendChild()
                    && VariableDeclarationListTail()
                    || E();
        }

        /// <summary>
        /// The declared name becomes a VariableDeclaration node, and each following ".name" wraps
        /// it in VariableMemberDeclaration, so "a.b.c" nests as ((a).b).c.
        /// </summary>
        internal bool VariableStructure()
        {
            int position;
            return  XP("variable name")
                    && MarkPosition(out position)
                    && Name()
                    && BuildNode(OpKind.VariableDeclaration, 1, position)
                    && VariableStructureTail();
        }

        internal bool VariableStructureTail()
        {
            int position;
            return  Txt(".") 
                    && MarkPosition(out position)
                    && Name() 
                    && BuildNode(OpKind.VariableMemberDeclaration, 2, position) 
                    && VariableStructureTail()
                    || E();
        }

        private bool TryCatchStatement() {
            int sourceLocation;
            MarkPosition(out sourceLocation);

            if (Txt("try") && Txt("{")) {
                return StatementList() 
                    && Txt("}") 
                    && XP("catch") 
                    && TryCatchTail();
            } else {
                // Rewinds when "try {" is absent so the later alternatives in Statement see the
                // original text.
                lexer.Location=sourceLocation;
                return false;
            }
        }

        /// <summary>
        /// Builds TryCatch from three stack entries: try body, catch variable and catch body. An
        /// empty catch body is replaced by an empty StatementList placeholder so the count stays at
        /// three.
        /// </summary>
        private bool TryCatchTail() {
            int position;
            MarkPosition(out position);

            return Txt("catch") 
                   && CatchVariablePart() 
                   && Txt("{") 
                   && (StatementList() || E() && PushNode(OpKind.StatementList))
                   && Txt("}") 
                   && BuildNode(OpKind.TryCatch, 3, position);
        }

        private bool CatchVariablePart() {
            // Without "(name)", a bare Name-kind node is pushed as the catch variable placeholder.
            return Txt("(") && Name() && Txt(")")
                            ||
                            PushNode(OpKind.Name);
        }

        /// <summary>
        /// FunctionDeclaration gets three children: the name, a FunctionDeclarationArgumentList
        /// with each parameter appended to it, and the body StatementList. If anything after the
        /// name fails, one node is popped and the lexer returns to the start.
        /// </summary>
        private bool FunctionDeclarationStatement() {
            int position;
            MarkPosition(out position);

            if (Txt("function") && Name()) {
                if (Txt("(") && PushNode(OpKind.FunctionDeclarationArgumentList) && (FunctionDeclarationArguments() || E()) && Txt(")") && Txt("{") && StatementList() && Txt("}")) {
                    BuildNode(OpKind.FunctionDeclaration, 3, position);
                    return true;
                }
                stack.Pop();
            }

            lexer.Location=position;
            return false;
        }

        private bool FunctionDeclarationArguments() {
            return Name() && AppendChild() && FunctionDeclarationArgumentsTail();
        }

        private bool FunctionDeclarationArgumentsTail() {
            return Txt(",") && Name() && AppendChild() && FunctionDeclarationArgumentsTail()
            || E();
        }
        /// <summary>
        /// Wraps the first expression in an ExpressionList node. The tail appends each further
        /// comma-separated expression to it.
        /// </summary>
        public bool ExpressionList()
        {
            int position;
            MarkPosition(out position);
            return  Expression() && 
                    BuildNode(OpKind.ExpressionList, 1, position) && 
                    ExpressionListTail();
        }

        public bool ExpressionListTail()
        {
            return  Txt(",") && 
                    XP("expression after ,") &&
                    Expression() && 
                    AppendChild() && 
                    ExpressionListTail() || E();
        }
        

        public bool Expression()
        {
            return  ConditionalExpression() && 
                    AssignmentTail();
        }

        public bool AssignmentTail()
        {
            int position;
            MarkPosition(out position);
            // Recurses into Expression before building the node, so assignment is
            // right-associative: "a = b = 1" gives Assign(a, Assign(b, 1)).
            return  Txt("=") &&
                    XP("expression after =") &&
                    Expression() &&
                    BuildNode(OpKind.Assign, 2, position)
                    || E();
        }

        public bool ConditionalExpression()
        {
            return  LogAExpression() && 
                    ConditionalExpressionTail();
        }

        public bool ConditionalExpressionTail()
        {
            int position;
            MarkPosition(out position);
            
            
            // On '?', the condition on top is wrapped in a ConditionalExpression and each branch
            // is appended to it. A following '?' reuses that node rather than nesting, because
            // BuildCondExpressionNode skips wrapping when the top already is one. "a ? b : c ? d :
            // e" therefore yields one node with children a, b, c, d, e.
            return Txt("?") 
                    && BuildCondExpressionNode(position)
                    && XP("expression")
                    && LogAExpression() 
                    && AppendChild() 
                    && XP(": after logical expression") 
                    && lexer.ScanText(":")
                    && XP("expression")
                    && LogAExpression() 
                    && AppendChild() 
                    && ConditionalExpressionTail()
                    || E();
        }

        private bool BuildCondExpressionNode(int position) {
            if (stack.Top.OpKind != OpKind.ConditionalExpression) {
                BuildNode(OpKind.ConditionalExpression, 1, position);
            }
            return true;
        }

        public bool LogAExpression()
        {
            return  LogMExpression() && 
                    LogAExpressionTail();
        }

        public bool LogAExpressionTail()
        {
            int position;
            MarkPosition(out position);
            
            // "||" is tried before "|", and both build Or. BuildNode runs before the recursive
            // call, which makes the operator left-associative.
            return  (Txt("||") || Txt("|")) && 
                    LogMExpression() && BuildNode(OpKind.Or, 2, position) && 
                    LogAExpressionTail()
                    || E();
        }

        public bool LogUExpression()
        {
            int position;
            MarkPosition(out position);
            // '!' applies to a whole comparison, so "!a < b" becomes Not(Lt(a, b)).
            return  Txt("!") &&
                    RelExpression() && BuildNode(OpKind.Not, 1, position)
                    || RelExpression();
        }

        public bool LogMExpression()
        {
            return  LogUExpression() && 
                    LogMExpressionTail();
        }

        public bool LogMExpressionTail()
        {
            int position;
            MarkPosition(out position);
            
            // "&&" is tried before "&", and both build And, left-associative for the same reason
            // as Or.
            return  (Txt("&&") || Txt("&")) && 
                    LogUExpression() && BuildNode(OpKind.And, 2, position) && 
                    LogMExpressionTail()
                    || E();
        }

        public bool Term()
        {
            return  SimpleTerm() && 
                    TermExpressionTail();
        }

        public bool SimpleTerm()
        {
            int position;
            MarkPosition(out position);
            // Parentheses hold only a LogAExpression, so a top-level '?:' or '=' inside them does
            // not form a term. Color consumes input only when '#' is next, so it is tried before
            // Name.
            return  Txt("(") &&
                    XP("expression after (") &&
                    LogAExpression() &&
                    XP(") after expression") &&
                    Txt(")")
                    || Number()
                    || Literal()
                    || Color()
                    || Name();
        }

        public bool TermExpressionTail()
        {
 	        // Applies postfix modifiers left to right, each wrapping the node built so far.
 	        return TermExpressionModifier() && TermExpressionTail() || E();
        }

        public bool TermExpressionModifier()
        {
            int position;
            MarkPosition(out position);
            // ".name" gives Member(target, name), "[list]" gives Index(target, ExpressionList),
            // and a call gives Function(target, FunctionArguments). The call node takes the
            // target's location from the entry below the arguments. "a.b(1)[0]" becomes
            // Index(Function(Member(a, b), args), list).
            return  (Txt(".") &&
                        Name() &&
                    BuildNode(OpKind.Member, 2, position))
                    ||
                    (Txt("[") &&
                        ExpressionList() &&
                        Txt("]") &&
                        BuildNode(OpKind.Index, 2, position))
                    ||
                    (ExtendedFunctionCallArguments() &&
                        BuildNode(OpKind.Function, 2, stack[stack.Length-2].Location));
        }
        internal bool ExtendedFunctionCallArguments() {
            // Pushes a FunctionArguments node and attaches the first argument list to it. Empty
            // parentheses yield an empty ExpressionList, so every call part has a list.
            return
                (Txt("(") &&
                PushNode(OpKind.FunctionArguments) &&
                (   Txt(")") && PushNode(OpKind.ExpressionList)
                    ||
                    ExpressionList() && Txt(")")) &&
                AppendToParent() &&
                ExtendedFunctionCallTail());
        }

        /// <summary>
        /// Lets a call continue with further name(args) parts: "f(x) to(y)" gives FunctionArguments
        /// with children ExpressionList(x), Name to, ExpressionList(y). If no name followed by '('
        /// comes next, the name pushed here is popped and the lexer rewound, so the rule succeeds
        /// without consuming anything.
        /// </summary>
        internal bool ExtendedFunctionCallTail() {
            int savedLocation = lexer.Location;
            bool named = Name();
            if (!named || !Txt("(")) {
                if (named)
                    stack.Pop();
                lexer.Location = savedLocation;
                return true;
            }
            return  AppendChild() && 
                    (ExpressionList() || E() && PushNode(OpKind.ExpressionList)) &&
                    Txt(")") &&
                    AppendToParent() &&
                    ExtendedFunctionCallTail()
                    ||
                    E();
        }
        /// <summary>
        /// Pops a trailing node and a name below it, then edits the node beneath. The name's text
        /// is appended to that node's first child, and the trailing node is added to its second
        /// child. When that child is a plain ExpressionList, it is first wrapped in an
        /// ExpressionListList.
        /// </summary>
        internal bool CombineFunctionParts() {
            ASNode last = stack.Pop();
            ASNodeName first = stack.Pop() as ASNodeName;
            ASNode top = stack.Top;
            top.Dump("");
            ASNodeName firstArgument = top[0] as ASNodeName;
            ASNode lastArgument = top[1];
            firstArgument.Name += first.Name;
            ASNode targetNode;
            if (lastArgument.OpKind != OpKind.ExpressionList) {
                targetNode = lastArgument;
            } else {
                ASNode newLastArgument = new ASNode();
                newLastArgument.OpKind = OpKind.ExpressionListList;
                newLastArgument.Children = new Collection<ASNode>();
                newLastArgument[0] = lastArgument;
                top[1] = newLastArgument;
                targetNode = newLastArgument;
            }
            targetNode.Children.Add(last);
            top.Dump("");
            return true;
        }

        public bool RelExpression()
        {
            int position=lexer.Location;
            // Allows at most one comparison, because the right operand is an AExpression, so "a <
            // b < c" stops after "a < b". Two-character operators are tried before their
            // one-character prefixes, and "!=" and "<>" both give Ne. The position is read without
            // skipping spaces.
            return  AExpression() && 
                    (Txt("<=") && AExpression() && BuildNode(OpKind.Le, 2, position)
                    || Txt("==") && AExpression() && BuildNode(OpKind.Eq, 2, position)
                    || Txt("!=") && AExpression() && BuildNode(OpKind.Ne, 2, position)
                    || Txt("<>") && AExpression() && BuildNode(OpKind.Ne, 2, position)
                    || Txt(">=") && AExpression() && BuildNode(OpKind.Ge, 2, position)
                    || Txt("<") && AExpression() && BuildNode(OpKind.Lt, 2, position)
                    || Txt(">") && AExpression() && BuildNode(OpKind.Gt, 2, position)
                    || E());
        }

        public bool MExpression()
        {
            int position;
            MarkPosition(out position);
            // Unary minus binds to a single term, so "-a*b" gives Mul(Neg(a), b). A leading '+' is
            // consumed without building a node.
            return  Txt("-") &&
                    Term() && BuildNode(OpKind.Neg, 1, position) &&
                    MExpressionTail()
                    || (Txt("+") || E()) &&
                    Term() &&
                    MExpressionTail();
        }

        public bool MExpressionTail()
        {
            int position;
            MarkPosition(out position);
            // BuildNode precedes the recursion, so these operators are left-associative: "a/b*c"
            // is Mul(Div(a, b), c).
            return  Txt("*") &&
                        Term() && 
                        BuildNode(OpKind.Mul, 2, position) && MExpressionTail()
                    ||
                        Txt("/") &&
                        Term() &&
                        BuildNode(OpKind.Div, 2, position) && MExpressionTail()
                    ||
                        Txt("%") &&
                        Term() &&
                        BuildNode(OpKind.Rem, 2, position) && MExpressionTail()
                    ||
                        E();
        }

        public bool AExpression()
        {
            return  MExpression() && AExpressionTail();
        }

        public bool AExpressionTail()
        {
            int position;
            MarkPosition(out position);
            // Left-associative, so "a-b-c" is Sub(Sub(a, b), c). The right operand is an
            // MExpression, which lets "a - -b" parse.
            return  Txt("+") &&
                    MExpression() && BuildNode(OpKind.Add, 2, position)
                    && AExpressionTail()
                    ||
                    Txt("-") &&
                    MExpression() && BuildNode(OpKind.Sub, 2, position)
                    && AExpressionTail()
                    ||
                    E();
        }
        #endregion

        #region Helper methods
        /// <summary>
        /// Empty alternative that always succeeds, so "X || E()" makes X optional.
        /// </summary>
        private bool E()
        {
            return true;
        }

        /// <summary>
        /// Records what should come next for the error message that Parse builds from
        /// lexer.ExpectedInput. It always returns true.
        /// </summary>
        private bool XP(string expecting) {
            lexer.Expected(expecting);
            return true;
        }
        #endregion
    }
}
