/*
 * Holds a token's kind, its text and the interval it came from. The Is overloads test the text,
 * the type or both with exact ordinal comparison, and IsIgnoreCase ignores case ordinally.
 */
using System;
using Common.Documents;

namespace Common.Documents.Tokens {

    public class Token {

        public Token() {
        }

        public Token(TokenType type, string value) {
            Type = type;
            Value = value;
        }

        public TokenType Type { get; set; }

        public string Value { get; set; }

        public TextFileInterval SourceInterval { get; set; }

        public bool Is(string value) {
            return Value == value;
        }

        public bool IsIgnoreCase(string value) {
            return string.Equals(Value, value, StringComparison.OrdinalIgnoreCase);
        }

        public bool Is(TokenType type, string value) {
            return Type == type && Value == value;
        }

        public bool Is(TokenType type) {
            return Type == type;
        }

        public override string ToString() {
            // Gives, for example, an output of the form Identifier "x" followed by the interval,
            // or nothing after the quotes when SourceInterval is null.
            return Type + " \"" + Value + "\" " + SourceInterval;
        }

    }

}
