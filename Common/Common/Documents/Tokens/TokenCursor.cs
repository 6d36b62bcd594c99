using System.Collections.Generic;

namespace Common.Documents.Tokens {

    /// <summary>
    /// A position in the tokens of an iterator. Two cursors are equal when they stand at the same
    /// place of the same tokens.
    /// </summary>
    public class TokenCursor {

        internal readonly List<Token> tokens;
        internal readonly int position;

        internal TokenCursor(List<Token> tokens, int position) {
            this.tokens = tokens;
            this.position = position;
        }

        public override bool Equals(object obj) {
            var other = obj as TokenCursor;
            return other != null && other.tokens == tokens && other.position == position;
        }

        public override int GetHashCode() {
            return position;
        }

    }

}
