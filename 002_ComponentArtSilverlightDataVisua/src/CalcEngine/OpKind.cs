using System;
using System.Windows;
using System.Windows.Media; 
using System.Linq;


namespace ComponentArt.Silverlight.DataVisualization.CalcEngine
{
      /// <summary>
      /// Values are grouped in hundreds: structure from 0 (Program to DeclareArray = 20), leaves
      /// from 100, unary from 200, binary from 300 and sequence operations from 400. Keep new
      /// members inside their block.
      /// </summary>
      public enum OpKind
      {
            Program = 0,               // prog tree root, lst of statements
            Statement,                 // statement (expression w/ no value?)
            StatementList,             // list of statements
            Assign,                    // Asn(lvalue, expression)
            If,                        // If(conditionalExpression, trueList, falseList)
            While,                     // While(conditionalExpression, loopList)
            ForEach,                   // ForEach(name, lambda, listOfStatements)
            TryCatch,                  // TryCatch(tryExpressionList, catchExpressionList)

            FunctionDeclarationArgumentList,       // lst - list of names in a function def
            FunctionDeclaration,       // Decl(argList, bodyList) - declaration of function w/ formal argument names
            ExpressionList,            // lst
            ArrayFromExpressionList,   // lst - creates a DataArray from the exps in lst
            ExpressionListList,        // Lst of ExpressionList objects.  represents [] []
            ConditionalExpression,     // Expression value determines expression to evaluate
            Member,                    // Direct cell reference (name <ident>)
            Index,                     // Index/Invoke(*lvalue, exprLst) 
            Function,                  // Fln(name, args)

            FunctionArguments,         // a list of arguments
            VariableDeclaration,
            VariableMemberDeclaration,
            DeclareArray,
            Number = 100,
            Name = 101,                // identifier
            Literal = 102,
            Color = 103,

            Neg = 200,                 // dat => -lvalue
            Not,                       // dat => !lvalue

            Add = 300,                 // BinOp(dat, exp1, exp2) =>  exp1+exp2
            Sub,
            Mul,
            Div,
            Rem,

            /// <summary>
            /// The comparison and logical operators continue the binary block (Le = 305 through Or
            /// = 312), so inserting a member here renumbers every member after it.
            /// </summary>
            Le,
            Lt,
            Eq,
            Ne,
            Gt,
            Ge,
            And,
            Or,

            /// <summary>
            /// Select = 400 through Accum = 430 number consecutively; add new sequence operations
            /// at the end to keep existing values.
            /// </summary>
            Select = 400,
            All,
            Any,
            Concat,
            Contains,
            DefaultIfEmpty,
            Distinct,
            ElementAt,
            ElementAtOrDefault,
            Except,
            Filter,
            Intersect,
            Reverse,
            SequenceEqual,
            Single,
            Skip,
            Take,
            Union,
            Random,
            Count,
            Avg,
            Sum,
            MinAgg,
            MaxAgg,
            Span,
            First,
            Last,
            OrderDesc,
            OrderAsc,
            Sort,
            Accum
      }
}
