using System;

namespace Common.Documents.Tokens {

    /// <summary>
    /// Puts the iterator back where it stood when this was made, once disposed.
    /// </summary>
    public class TokenIteratorResetter : IDisposable {

        private readonly AbstractTokenIterator iterator;
        private readonly TokenCursor cursor;

        public TokenIteratorResetter(AbstractTokenIterator iterator) {
            this.iterator = iterator;
            this.cursor = iterator.GetCursor();
        }

        public void Dispose() {
            iterator.SetCursor(cursor);
        }

    }

}
