using System;

using Common.Documents;

namespace Interpreter.Tokens {
    /// <summary>
    /// Parse error that carries the source location where an expected token was missing.
    /// </summary>
    public class TokenExpectedException : Exception {
        private TextFileInterval location;

        public TokenExpectedException(string value, TextFileInterval location)
            : base(value) {
            this.location = location;
        }

        /// <summary>
        /// Passes a null message to the base exception.
        /// </summary>
        public TokenExpectedException(TextFileInterval location)
            : this(null, location) {
        }

        public TextFileInterval Location { get { return location; } }
    }
}
