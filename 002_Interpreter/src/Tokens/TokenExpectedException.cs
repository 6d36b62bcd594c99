/*
 * A parse error that carries the expected token text, which is also the message, and the source
 * location. The text is null when the input ran out.
 */
using System;

using Common.Documents;

namespace Interpreter.Tokens {
    public class TokenExpectedException : Exception {
        private TextFileInterval location;
        private string value;

        /// <summary>
        /// A null value gives Exception its default message.
        /// </summary>
        public TokenExpectedException(string value, TextFileInterval location)
            : base(value) {
            this.location = location;
            this.value = value;
        }

        /// <summary>
        /// No expected value: the input ran out.
        /// </summary>
        public TokenExpectedException(TextFileInterval location)
            : this(null, location) {
        }

        public TextFileInterval Location { get { return location; } }

        public string Value { get { return value; } }
    }
}
