using System;

namespace ComponentArt.Silverlight.DataVisualization.CalcEngine
{
    /// <summary>
    /// Exception thrown when evaluating an expression
    /// </summary>
    public class ExpressionEvaluatorException : Exception
    {
        /// <summary>
        /// The message is built at construction, with the line and caret appended, so Message
        /// already points at the error.
        /// </summary>
        public ExpressionEvaluatorException(string message, int position, string source)
            : base(CreateMessage(message, source, position))
        {
            this.Position = position;
            this.SourceCode = source;            
        }

        bool parametersProcessed;
        int lineNumber;
        int row;
        string sourceLine;

        /// <summary>
        /// Line number where the error occured within SourceCode
        /// </summary>
        public int LineNumber
        {
            get
            {
                ProcessParameters();
                return lineNumber;
            }
        }

        /// <summary>
        /// Character number in SourceLine where the error occured
        /// </summary>
        public int Row
        {
            get
            {
                ProcessParameters();
                return row;
            }
        }

        /// <summary>
        /// Line of text at where the error occured
        /// </summary>
        public string SourceLine
        {
            get
            {
                ProcessParameters();
                return sourceLine;
            }
        }

        /// <summary>
        /// Character position where the error occured
        /// </summary>
        public int Position { get; private set; }


        /// <summary>
        /// Source code that caused error
        /// </summary>
        public string SourceCode { get; private set; }

        /// <summary>
        /// Diagnostic message that may contains additional informatio about the error
        /// </summary>
        public string DiagnosticMessage { get; private set; }

        /// <summary>
        /// Formatted message that describes the position of the error
        /// </summary>
        public string PositionMessage
        {
            get
            {
                return "[Ln " + LineNumber + "]: " + SourceLine.Insert(Row, "^");
            }
        }

        /// <summary>
        /// Line, column and source line are computed once on first access and then cached.
        /// </summary>
        void ProcessParameters()
        {
            if (!parametersProcessed)
            {
                GetPositionMessageParameters(SourceCode, Position, out lineNumber, out row, out sourceLine);
                parametersProcessed = true;
            }
        }

        private static string CreateMessage(string message, string source, int position)
        {
            if (!message.EndsWith("\n"))
            {
                message = message + "\n";
            }
            return message + GetPositionMessage(source, position);
        }

        private static string GetPositionMessage(string source, int position)
        {
            int lineNumber;
            int row;
            string sourceLine;
            GetPositionMessageParameters(source, position, out lineNumber, out row, out sourceLine);
            return "[Ln " + lineNumber + "]: " + sourceLine.Insert(row, "^");
        }

        /// <summary>
        /// Scans up to position counting newlines, then trims the line to the statement around the
        /// error. Assumes position &lt;= source.Length; a larger position throws.
        /// </summary>
        static void GetPositionMessageParameters(string source, int position, out int lineNumber, out int row, out string sourceLine)
        {
            lineNumber = 1;
            sourceLine = source;
            row = 0;
            for (int i = 0; i < position; ++i)
            {
                if (source[i] == '\n')
                {
                    lineNumber++;
                    row = 0;
                    sourceLine = source.Substring(i + 1);
                }
                else
                {
                    row++;
                }
            }


            int ni = sourceLine.IndexOf('\n');
            if (ni > 0)
            {
                // Also drops the '\r' before the newline when the line has a CRLF ending.
                sourceLine = sourceLine.Substring(0, sourceLine[ni - 1] == '\r' ? ni - 1 : ni);
            }

            // Cuts the line after the first ';' at or after the column, so only the failing
            // statement is shown.
            int si = sourceLine.IndexOf(';', row);
            if (si > 0)
            {
                sourceLine = sourceLine.Substring(0, si + 1);
            }

            si = sourceLine.Length - 2;
            for (; si >= 0; --si)
            {
                if (sourceLine[si] == ';')
                {
                    break;
                }
            }
            // Drops statements before the failing one and moves the column to match. For "a=1;
            // b=;" with the column at 7, the text becomes " b=;" and the column becomes 3.
            if (si >= 0)
            {
                row -= si + 1;
                sourceLine = sourceLine.Substring(si + 1);
            }
        }
    }
}
