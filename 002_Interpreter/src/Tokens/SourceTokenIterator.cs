/*
 * Turns source text into tokens and gives the parser lookahead checks over them. ReadNext skips
 * whitespace and stores comments as separate tokens. It then reads one token by trying string,
 * character and numeric literals, reserved words, operators, word operators and delimiters in that
 * order, before falling back to identifiers and single unknown characters. The keyword tables are
 * sorted longest first, so the first match found is the longest one. The Next and Skip overrides
 * throw TokenExpectedException where the base would run past the end or return false.
 * RemoveComments strips the comment tokens afterwards.
 */
using Common;
using Common.Documents;
using Common.Documents.Tokens;
using System;
using System.Collections.Generic;
using System.Text;

namespace Interpreter.Tokens {

    public class SourceTokenIterator : AbstractTokenIterator {

        /// <summary>
        /// Matched only as whole words (see CheckForToken). The words true and false are retyped to
        /// BooleanLiteral after matching.
        /// </summary>
        private static string[] reservedWords = new[] {
			"if", "else", "switch", "case", "default", "break", "continue", "while", "do", "loop", "for",
			"return", "void", "byte", "ubyte", "short", "char",
			"ushort", "int", "uint", "long", "ulong", "float", "double", "decimal", "bool", "boolean", "final",
			"abstract", "interface", "class", "super", "this", "public", "private", "protected", "extends", "implements",
			"new", "static", "native", "true", "false"};

        /// <summary>
        /// Symbol operators are matched without a word boundary; longest-first sorting makes
        /// "&lt;=" win over "&lt;" and "&amp;&amp;" over "&amp;".
        /// </summary>
        private static string[] operators = new[] {
			"==", "!=", "<", "<=", ">=", ">", "++", "--", "+", "-", "*", "/", "%", "!", "?", "&", "&&", "|", "||", "^", "=",
			"+=", "-=", "*=", "/=", "%="
		};

        /// <summary>
        /// Checked after the symbol operators and, like reserved words, only as whole words, so
        /// "instanceofX" stays an identifier.
        /// </summary>
        private static string[] wordOperators = new[] {
			"instanceof", "is"
		};
		
		/// <summary>
		/// ".." sorts ahead of "." so a range delimiter is read as one token.
		/// </summary>
		private static string[] delimiters = new[] {
            ":", ";", ",", ".", "..", "(", ")", "{", "}", "[", "]"
        };

        /// <summary>
        /// Sorts the shared static tables in place each time an instance is made; the copying
        /// constructor leaves them as they are.
        /// </summary>
        public SourceTokenIterator() {
            SortByLength(reservedWords);
            SortByLength(operators);
            SortByLength(wordOperators);
            SortByLength(delimiters);
        }

        public SourceTokenIterator(SourceTokenIterator iterator)
            : base(iterator) {
        }

        public override Token Next() {
            if (HasCurrent()) {
                return base.Next();
            }
            // Asking for a token past the last one throws, pointing at CurrentTextInterval.
            throw new TokenExpectedException(CurrentTextInterval);
        }

        /// <summary>
        /// Returns true or throws, so a call acts as an assertion that the expected token comes
        /// next.
        /// </summary>
        public override bool Skip(TokenType type, string value) {
            if (!base.Skip(type, value)) {
                throw new TokenExpectedException(value, CurrentTextInterval);
            }
            return true;
        }

        /// <summary>
        /// Skips only when the current token matches and returns false otherwise, without throwing.
        /// </summary>
        public bool SkipIfIs(String value) {
            return IsCurrent(value) && Skip(value);
        }

        public override bool Skip(String value) {
            if (!base.Skip(value)) {
                throw new TokenExpectedException(value, CurrentTextInterval);
            }
            return true;
        }

        public bool IsCurrent(String value) {
            return HasCurrent() && Current.Is(value);
        }

        public bool IsCurrentIgnoreCase (string value) {
            return HasCurrent() && Current.IsIgnoreCase(value);
        }

        /// <summary>
        /// Looks ahead by offset, as in Is(1, ":") for the token after the current one; a missing
        /// token counts as no match.
        /// </summary>
        public bool Is (int index, string value) {
            var token = this[index];
            return token != null && token.Is(value);
        }
		
		public bool IsCurrent(TokenType type, string value) {
            return HasCurrent() && Current.Is(type, value);
        }
		
		public bool IsCurrent(TokenType type) {
            return HasCurrent() && Current.Is(type);
        }

        public bool Is(int index, TokenType type, string value) {
            var token = this[index];
            return token != null && token.Is(type, value);
        }

        public bool Is(int index, TokenType type) {
            var token = this[index];
            return token != null && token.Is(type);
        }

        private static void SortByLength(string[] array) {
			Array.Sort(array, new WordComparer());
        }

        private class WordComparer : IComparer<String> {

            /// <summary>
            /// Orders strings by descending length. Array.Sort is not stable, so strings of equal
            /// length keep no set order.
            /// </summary>
            public int Compare(string x, string y) {
                return y.Length - x.Length;
            }

        }

        /// <summary>
        /// Rebuilds the token list without LineComment and BlockComment tokens, keeping the
        /// remaining tokens in order.
        /// </summary>
        public void RemoveComments () {
            var result = new List<Token>();
            foreach (var token in tokens) {
                if (token.Type != SourceTokenType.LineComment && token.Type != SourceTokenType.BlockComment) {
                    result.Add(token);
                }
            }
            this.tokens = result;
        }

        /// <summary>
        /// Returns the next non-comment token, or null at the end of input. Comment tokens met on
        /// the way are added straight to tokens rather than returned.
        /// </summary>
        protected override Token ReadNext(CharacterIterator iterator) {
            while (true) {
                iterator.SkipWhiteSpaces();
                // A line comment's value keeps the leading "//" but not the newline. When a
                // newline is present, it becomes the interval end and is consumed.
                if (iterator.StartsWith("//")) {
                    var textInterval = new TextInterval();
                    textInterval.Start = iterator.Location;
                    var commentToken = new Token();
                    commentToken.Type = SourceTokenType.LineComment;
                    var comment = new StringBuilder();
                    while (iterator.HasCurrent() && iterator.Current != '\n') {
                        comment.Append(iterator.Current);
                        textInterval.End = iterator.Location;
                        iterator.Next();
                    }
                    if (iterator.HasCurrent()) {
                        textInterval.End = iterator.Location;
                        iterator.Skip();
                    }
                    commentToken.SourceInterval = new TextFileInterval(this.FilePath, textInterval);
                    commentToken.Value = comment.ToString();
                    this.tokens.Add(commentToken);
                } else if (iterator.StartsWith("/*")) {
                    var textInterval = new TextInterval();
                    textInterval.Start = iterator.Location;
                    var commentToken = new Token();
                    commentToken.Type = SourceTokenType.BlockComment;
                    var comment = new StringBuilder();
                    while (iterator.HasNext() && (iterator.Current != '*' || iterator.PeekAhead(1) != '/')) {
                        comment.Append(iterator.Current);
                        textInterval.End = iterator.Location;
                        iterator.Next();
                    }
                    if (iterator.Current == '*' && iterator.PeekAhead(1) == '/') {
                        comment.Append('*');
                        iterator.Skip();
                        textInterval.End = iterator.Location;
                        comment.Append('/');
                        iterator.Skip();
                    } else {
                        // Unterminated comment: the loop stopped at the last character, which
                        // becomes the interval end and is consumed.
                        textInterval.End = iterator.Location;
                        iterator.Skip();
                    }
                    commentToken.SourceInterval = new TextFileInterval(this.FilePath, textInterval);
                    commentToken.Value = comment.ToString();
                    this.tokens.Add(commentToken);
                } else {
                    break;
                }
            }
            // Token intervals are inclusive: Start is the first character and End, set below, is
            // the last.
            if (iterator.HasCurrent()) {
                var textInterval = new TextInterval();
                textInterval.Start = iterator.Location;
                var token = new Token();
                var c = iterator.Current;
                if (c == '"') {
                    token.Value = ParseStringLiteral(iterator, false);
                    token.Type = SourceTokenType.StringLiteral;
                } else if (c == '@') {
                    token.Value = ParseStringLiteral(iterator, true);
                    token.Type = SourceTokenType.StringLiteral;
                }
                else if (c == '\'') {
                    token.Value = ParseCharacterLiteral(iterator).ToString();
                    token.Type = SourceTokenType.CharacterLiteral;
                } else if (Char.IsDigit(c)) {
                    var numeric = ParseNumericLiteral(iterator);
                    // "123L" becomes a LongLiteral with value "123", and "1.5f", "0.1m" and "2.5d" a
                    // FloatLiteral, DecimalLiteral and DoubleLiteral without their suffix. Without a
                    // suffix, text that fits Int32 is an IntegerLiteral, and anything else, such as
                    // "3000000000", is a DoubleLiteral. An "L" literal outside the long range is an
                    // unknown token.
                    if (numeric.EndsWith("L")) {
                        numeric = numeric.RemoveTail(1);
                        long l;
                        if (Int64.TryParse(numeric, out l)) {
                            token.Value = numeric;
                            token.Type = SourceTokenType.LongLiteral;
                        } else {
                            token.Value = numeric + "L";
                            token.Type = TokenType.Unknown;
                        }
                    } else if ("FfMmDd".Contains(numeric[numeric.Length - 1])) {
                        // Lowercase suffixes are matched by uppercasing, so "2.5d" and "2.5D" both
                        // give a DoubleLiteral with the value "2.5".
                        char suffix = Char.ToUpper(numeric[numeric.Length - 1]);
                        token.Value = numeric.RemoveTail(1);
                        token.Type = suffix == 'F' ? SourceTokenType.FloatLiteral : suffix == 'M' ? SourceTokenType.DecimalLiteral : SourceTokenType.DoubleLiteral;
                    } else {
                        int i;
                        if (Int32.TryParse(numeric, out i)) {
                            token.Value = numeric;
                            token.Type = SourceTokenType.IntegerLiteral;
                        }
                        else {
                            token.Value = numeric;
                            token.Type = SourceTokenType.DoubleLiteral;
                        }
                    }
                    
                } else if (CheckForToken(iterator, reservedWords, SourceTokenType.ReservedWord, ref token, true)) {
                } else if (CheckForToken(iterator, operators, SourceTokenType.Operator, ref token, false)) {
                } else if (CheckForToken(iterator, wordOperators, SourceTokenType.Operator, ref token, true)) {
                } else if (CheckForToken(iterator, delimiters, TokenType.Delimiter, ref token, false)) {
                } else if (Char.IsLetter(c) || c == '_') {
                    // Reached only when no table matched, so words such as "ifx" that
                    // CheckForToken passed over end up here.
                    token.Value = ParseIdentifier(iterator);
                    token.Type = SourceTokenType.Identifier;
                } else {
                    // Any other character becomes a one-character Unknown token, so reading always
                    // advances.
                    token.Value = c.ToString();
                    token.Type = TokenType.Unknown;
                    iterator.Skip();
                }
                // Reserved-word matching catches true and false first; they are retyped here.
                if (token.Type == SourceTokenType.ReservedWord) {
                    if (token.Value == "true" || token.Value == "false") {
                        token.Type = SourceTokenType.BooleanLiteral;
                    }
                }
                // Steps back to the token's last character to record End, then moves forward
                // again. For "int" at columns 0 to 2 the iterator stands at 3, End becomes 2, and
                // reading resumes at 3.
                iterator.Back();
                textInterval.End = iterator.Location;
                iterator.Skip();
                token.SourceInterval = new TextFileInterval(this.FilePath, textInterval);
                return token;
            }
            return null;
        }

        /// <summary>
        /// With noLetterAfter, a word followed by a letter, digit or underscore is skipped, so "ifx",
        /// "isValid" or "int_2" become identifiers rather than "if", "is" or "int".
        /// </summary>
        private bool CheckForToken(CharacterIterator iterator, string[] candidates, TokenType type, ref Token token, bool noLetterAfter) {
            // Candidates are tried in array order, which the constructor sorts longest first, so
            // the first hit is the longest match.
            foreach (var candidate in candidates) {
                if (iterator.StartsWith(candidate)) {
                    if (noLetterAfter && iterator.Remaining > candidate.Length && (Char.IsLetterOrDigit(iterator.PeekAhead(candidate.Length)) || iterator.PeekAhead(candidate.Length) == '_')) {
                        // this.reservedWord*s* -> * is identified as reserved word -> error
                        continue;
                    }
                    iterator.Skip(candidate.Length);
                    token.Value = candidate;
                    token.Type = type;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Skips the '@' of a verbatim string, then the opening quote, and reads up to the closing
        /// quote, which is consumed. Verbatim text is taken as written, newlines included. A
        /// regular literal ends at a newline, which is consumed in place of the quote.
        /// </summary>
        private string ParseStringLiteral(CharacterIterator iterator, bool verbatim) {
            if (verbatim) {
                iterator.Skip();
            }
            var sb = new StringBuilder();
            if (iterator.HasCurrent()) {
                iterator.Skip();
            }
            while (iterator.HasCurrent() && iterator.Current != '"') {
                if (verbatim) {
                    sb.Append(iterator.Current);
                } else if (iterator.Current == '\n') {
                    break;
                }
                else if (iterator.Current == '\\') {
                    iterator.Skip();
                    switch (iterator.Current) {
                        case '\\': sb.Append('\\'); break;
                        case '0': sb.Append('\0'); break;
                        case 't': sb.Append('\t'); break;
                        case 'r': sb.Append('\r'); break;
                        case 'n': sb.Append('\n'); break;
                        case '"': sb.Append('"'); break;
                    }
                } else {
                    sb.Append(iterator.Current);
                }
                iterator.Skip();
            }
            if (iterator.HasCurrent()) {
                iterator.Skip();
            }
            return sb.ToString();
        }

        /// <summary>
        /// Skips the opening quote and reads one character or escape. It then consumes one more
        /// character as the closing quote without checking it. An unsupported escape leaves the
        /// result as '\0'.
        /// </summary>
        private char ParseCharacterLiteral (CharacterIterator iterator) {
            var result = '\0';
            iterator.Skip();
            if (iterator.HasCurrent()) {
                if (iterator.Current == '\\') {
                    iterator.Skip();
                    switch (iterator.Current) {
                        case '\\': result = '\\'; break;
                        case 't': result = '\t'; break;
                        case 'r': result = '\r'; break;
                        case 'n': result = '\n'; break;
                        case '0': result = '\0'; break;
                        case '\'': result = '\''; break;
                    }
                } else {
                    result = iterator.Current;
                }
                iterator.Skip();
            }
            if (iterator.HasCurrent()) {
                iterator.Skip();
            }
            return result;
        }

        private string ParseNumericLiteralOld(CharacterIterator iterator) {
            var numeric = new StringBuilder();
            do {
                numeric.Append(iterator.Current);
                iterator.Skip();
            } while (iterator.HasCurrent() && numeric.ToString().IsDouble() && (!iterator.HasNext() || iterator.Current != '.' || iterator.PeekAhead(1) != '.'));
            if (!numeric.ToString().IsDouble()) {
                numeric.Remove(numeric.Length - 1, 1);
                iterator.Back();
            }
            return numeric.ToString();
        }

        /// <summary>
        /// Reads digits and at most one dot, stopping before "..", so "1..5" lexes as 1, .., 5. An
        /// uppercase L ends the literal only when no dot was read, so "1.5L" yields "1.5" and
        /// leaves L for the next token; a lowercase l is not taken as a suffix. F, D or M in either
        /// case is appended and ends the literal.
        /// </summary>
        private string ParseNumericLiteral(CharacterIterator iterator) {
            var numeric = new StringBuilder();
            bool dot = false;
            while (iterator.HasCurrent()) {
                if (iterator.IsDigit()) {
                    numeric.Append(iterator.Current);
                } else if (iterator.Current == '.') {
                    if (dot || iterator.PeekAhead(1) == '.') {
                        break;
                    }
                    numeric.Append(iterator.Current);
                    dot = true;
                } else if ("L".Contains(iterator.Current)) {
                    if (dot) {
                        break;
                    }
                    numeric.Append(iterator.Current);
                    iterator.Skip();
                    break;
                } else if ("FfDdMm".Contains(iterator.Current)) {
                    numeric.Append(iterator.Current);
                    iterator.Skip();
                    break;
                } else {
                    break;
                }
                iterator.Skip();
            }
            return numeric.ToString();
        }

        /// <summary>
        /// The first character is already known to be a letter or underscore; any letters, digits
        /// and underscores after it are appended.
        /// </summary>
        private string ParseIdentifier(CharacterIterator iterator) {
            var identifier = new StringBuilder();
            identifier.Append(iterator.Current);
            iterator.Skip();
            while (iterator.HasCurrent() && (iterator.IsLetterOrDigit() || iterator.Current == '_')) {
                identifier.Append(iterator.Current);
                iterator.Skip();
            }
            return identifier.ToString();
        }

    }

}
