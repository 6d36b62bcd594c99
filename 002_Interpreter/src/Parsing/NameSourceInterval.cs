/*
 * Pairs a name's text with the place it appears in the source. An instance can be built from a
 * token, from text and an interval, or from text alone with no interval.
 */
using Common.Documents;
using Common.Documents.Tokens;

namespace Interpreter.Parsing
{
    internal class NameSourceInterval
    {
        private string text;
        private TextFileInterval sourceInterval;

        internal NameSourceInterval(string text, TextFileInterval sourceInterval)
        {
            this.text = text;
            this.sourceInterval = sourceInterval;
        }
        
        /// <summary>
        /// The interval is null for names that have no source location.
        /// </summary>
        internal NameSourceInterval(string text) : this(text, null)
        {
        }

        internal NameSourceInterval(Token token) : this(token.Value, token.SourceInterval)
        {
        }

        internal string Text
        {
            get { return text; }
        }

        internal TextFileInterval SourceInterval
        {
            get { return sourceInterval; }
        }

        /// <summary>
        /// Gives a debugging form that shows both fields.
        /// </summary>
        public override string ToString()
        {
            return "[NameSourceInterval: text=" + text + ", sourceInterval=" + sourceInterval + "]";
        }
    }
}
