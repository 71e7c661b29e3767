/*
 * Turns an input line into tokens on demand: the parser calls one Scan method at a time, and each
 * skips whitespace and comments, then either consumes a match, sets Token and returns true, or
 * returns false. A failed scan never moves the position past the skipped space, so the caller can
 * try other token kinds in turn, and it can also backtrack by setting Location. A null character
 * is appended to the input as a sentinel, which lets lookahead read one character past the text
 * and stops every scanning loop. ParserException carries the position of a fatal error such as an
 * unclosed string.
 */
using System;
using System.Globalization;

namespace ComponentArt.Silverlight.DataVisualization.CalcEngine
{
    /// <summary>
    /// Class to transform a line into tokens.
    /// </summary>
    internal class Lexer {
        public Lexer(string input) {
            // The appended null character ends every loop, since it is neither a letter, a digit
            // nor whitespace.
            this.input = input + (char)0;
        }

        int loc;
        string input;
        Token token;
        string expected = "";

        public int Location {
            get {
                // Reading the position skips whitespace and comments first, so the getter can
                // advance loc.
                SkipSpace();
                return loc;
            }
            set {
                loc = value;
            }
        }

        public Token Token {
            get {
                return token;
            }
        }

        public string Source {
            get {
                return input;
            }
        }

        public string ExpectedInput {
            get {
                return expected;
            }
        }

        public char Peek {
            get {
                // Returns the current character without skipping whitespace; it is the null
                // sentinel at the end.
                return input[loc];
            }
        }

        // scan for a name
		public bool ScanName() {
            AddExpected("Name", false);
            SkipSpace();
            int start = loc;
            string name = ScanSimpleName();            
            if (name == null)
                return false;
            // The token's position is where the name starts after skipped whitespace.
            token = new Token(TokenKind.Name, name, start);
            expected = "";
            return true;
        }

        private string ScanSimpleName() {
            SkipSpace();

            int start = loc;
            int pos = start;

            // A name must start with a letter or underscore and may continue with letters, digits
            // or underscores, e.g. "_a1".
            if (!char.IsLetter(input[pos]) && input[pos] != '_')
                return null;
            do {
                pos++;
            } while (char.IsLetterOrDigit(input[pos]) || input[pos] == '_');
            loc = pos;
            return input.Substring(start, pos - start);
        } 

        public bool ScanNumber() {
            AddExpected("Constant", false);
            SkipSpace();

            int posit = loc;
            if (!char.IsNumber(input[posit])) {
                return false;
            }
            int start = posit;
            while (char.IsDigit(input[posit])) {
                posit++;
            }
            // A fractional part is taken when a dot follows the digits, so "12." is consumed as
            // one token.
            if (input[posit] == '.') {
                posit++;
                while (char.IsDigit(input[posit])) {
                    posit++;
                }
            }
            // An exponent is consumed only when its letter is followed by a sign, so "3.25e-2" is
            // one token, while in "1e5" the scan stops before the "e".
            if (input[posit] == 'D' || input[posit] == 'd' || input[posit] == 'E' || input[posit] == 'e') {
                posit++;
                if (input[posit] == '+' || input[posit] == '-') {
                    posit++;
                    while (char.IsDigit(input[posit])) {
                        posit++;
                    }
                } else {
                    posit--;
                }
            }
            token = new Token(TokenKind.Number, input.Substring(start, posit - start), loc);
            loc = posit;
            expected = "";
            return true;
        }

        public bool ScanLiteral() {
            AddExpected("Literal", false);
            SkipSpace();

            char quote = input[loc];
            if (quote != '\'' && quote != '"') {
                return false;
            }
            string value = "";

            int posit = loc + 1;
            while (! EOF(input, posit) && input[posit] != quote) {
                // A backslash takes the next character literally, e.g. 'it\'s' yields it's.
                if (input[posit] == '\\') 
                    posit++;
                value = value + input[posit];
                posit++;
            }

            if (EOF(input, posit)) {
                // The error position is the opening quote.
                throw new ParserException("String literal not closed", loc);
            }
            token = new Token(TokenKind.Literal, value, loc);
            loc = posit + 1; // Skip over closing quote
            expected = "";
            return true;
        }

        public bool ScanText(string text) {
            AddExpected(text, true);
            SkipSpace();
            
            // The length check keeps Substring inside the input.
            if (input.Length - loc < text.Length)
                return false;
            if (text.CompareTo(input.Substring(loc, text.Length)) == 0) {
                token = new Token(TokenKind.Text, text, loc);
                loc += text.Length;
                expected = "";
                return true;
            } else
                return false;
        }
        
        public bool ScanColor() {
            SkipSpace();
            int pos = loc;
            if (input[pos] != '#') {
                return false;
            }
            AddExpected("Color constant digits", false);
            pos++;
            int start = pos;
            //012ABCabc 3, 4, 6, 8 are valid lengths
            while (char.IsLetterOrDigit(input[pos])) {
                pos++;
            } 
            int length = pos - start;
            if(length != 3 && length != 4 && length != 6 && length != 8) {
                return false;
            }
            try {
                uint.Parse(input.Substring(start, pos - start), NumberStyles.AllowHexSpecifier);
            } catch {
                return false;
            }
            // The token value excludes the '#', while its position points at the '#'.
            token = new Token(TokenKind.Color, input.Substring(start, pos - start), loc);
            loc = pos;
            expected = "";
            return true;
        }

        private bool EOF(string input, int position) {
            // Checks both the string end and the sentinel.
            return position >= input.Length || input[position] == (char)0;
        }
        
        public bool EOF() {
            // Unlike Location, this does not skip whitespace first.
            return input[loc] == (char)0;
        }

        public void SkipSpace() {
            while(true) {
                char c = input[loc];
                // A "//" comment runs to the end of the line and counts as whitespace; reading loc
                // + 1 stays in range because c is not the sentinel.
                if(c == '/' && input[loc + 1] == '/') {                    
                    loc += 2;
                    while(input[loc] != '\n' && input[loc] != (char)0) {
                        loc += 1;
                    }                    
                } else if(char.IsWhiteSpace(c)) {
                    loc++;
                } else {
                    break;
                }
            }      
        }

        private void AddExpected(string token, bool quoted) {
        }

        private bool Expected(string token, bool quoted) {
            expected = "";
            AddExpected(token, quoted);
            return true;
        }

        /// <summary>
        /// Overrides the expected-input text that is read through ExpectedInput.
        /// </summary>
        internal bool Expected(string ex) {
            expected = ex;
            return true;
        }
    }

    internal class Token {
        public Token(TokenKind kind, string val, int loc) {
            Kind = kind;
            Val = val;
            Loc = loc;
        }

        public int Loc;
        public string Val;
        public TokenKind Kind;
    }    

    internal class ParserException : Exception {
        int loc;

        public ParserException(string message, int loc)
            : base(message) {
            this.loc = loc;
        }

        public int Location {
            get {
                return loc;
            }
            set {
                loc = value;
            }
        }
    }
}
