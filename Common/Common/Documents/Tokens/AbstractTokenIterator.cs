using System;
using System.Collections.Generic;
using System.IO;
using Common.Documents;

namespace Common.Documents.Tokens {

    /// <summary>
    /// Reads a whole text into tokens up front, then walks them. Subclasses read one token at a
    /// time in ReadNext.
    /// </summary>
    public abstract class AbstractTokenIterator {

        protected List<Token> tokens = new List<Token>();
        private int position;

        protected AbstractTokenIterator() {
        }

        /// <summary>
        /// Shares the tokens, but walks them on its own from the other's position.
        /// </summary>
        protected AbstractTokenIterator(AbstractTokenIterator other) {
            tokens = other.tokens;
            position = other.position;
            FilePath = other.FilePath;
        }

        /// <summary>
        /// The path put in the tokens' intervals.
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// The next token of the text, or null at its end.
        /// </summary>
        protected abstract Token ReadNext(CharacterIterator iterator);

        public void FromText(string text) {
            tokens = new List<Token>();
            var iterator = new CharacterIterator(text);
            Token token;
            while ((token = ReadNext(iterator)) != null) {
                tokens.Add(token);
            }
            position = 0;
        }

        public void FromFile(string path) {
            FilePath = path;
            FromText(File.ReadAllText(path));
        }

        public void FromTokens(List<Token> tokens) {
            this.tokens = tokens;
            position = 0;
        }

        public void Reset() {
            position = 0;
        }

        public bool HasCurrent() {
            return position < tokens.Count;
        }

        public Token Current {
            get { return this[0]; }
        }

        public Token Previous {
            get { return this[-1]; }
        }

        /// <summary>
        /// The token offset places from the current one, or null outside the tokens.
        /// </summary>
        public Token this[int offset] {
            get {
                int i = position + offset;
                return i >= 0 && i < tokens.Count ? tokens[i] : null;
            }
        }

        /// <summary>
        /// At the end, the place just after the last token.
        /// </summary>
        public TextFileInterval CurrentTextInterval {
            get {
                if (HasCurrent()) {
                    return Current.SourceInterval;
                }
                Token last = Last();
                if (last == null || last.SourceInterval.IsEmpty) {
                    return new TextFileInterval(FilePath);
                }
                var location = new TextLocation(last.SourceInterval.End.Column + 1, last.SourceInterval.End.Line);
                return new TextFileInterval(last.SourceInterval.Path, location, location);
            }
        }

        public TextFileInterval PreviousTextInterval {
            get { return Previous != null ? Previous.SourceInterval : new TextFileInterval(FilePath); }
        }

        /// <summary>
        /// Moves past the current token and returns it.
        /// </summary>
        public virtual Token Next() {
            Token token = Current;
            if (HasCurrent()) {
                position++;
            }
            return token;
        }

        public virtual bool Skip(TokenType type, string value) {
            if (HasCurrent() && Current.Is(type, value)) {
                position++;
                return true;
            }
            return false;
        }

        public virtual bool Skip(string value) {
            if (HasCurrent() && Current.Is(value)) {
                position++;
                return true;
            }
            return false;
        }

        public int Count {
            get { return tokens.Count; }
        }

        /// <summary>
        /// The tokens from the current one to the end.
        /// </summary>
        public int Remaining {
            get { return tokens.Count - position; }
        }

        public Token First() {
            return tokens.Count > 0 ? tokens[0] : null;
        }

        public Token Last() {
            return tokens.Count > 0 ? tokens[tokens.Count - 1] : null;
        }

        /// <summary>
        /// Whether any of the tokens, wherever the iterator stands, is of the type and value.
        /// </summary>
        public bool Contains(TokenType type, string value) {
            foreach (Token token in tokens) {
                if (token.Is(type, value)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The columns and lines covered by the tokens from first to last: from the leftmost
        /// start to the rightmost end, from the line of first to the line of last.
        /// </summary>
        public IntegerRectangle Bounds(Token first, Token last) {
            int from = tokens.IndexOf(first);
            int to = Math.Max(from, tokens.IndexOf(last));
            int left = int.MaxValue, right = 0;
            for (int i = from; i <= to; i++) {
                left = Math.Min(left, tokens[i].SourceInterval.Start.Column);
                right = Math.Max(right, tokens[i].SourceInterval.End.Column);
            }
            int top = first.SourceInterval.Start.Line;
            int bottom = tokens[to].SourceInterval.End.Line;
            return new IntegerRectangle(left, top, right - left + 1, bottom - top + 1);
        }

        public TokenCursor GetCursor() {
            return new TokenCursor(tokens, position);
        }

        public void SetCursor(TokenCursor cursor) {
            tokens = cursor.tokens;
            position = cursor.position;
        }

        public Token GetToken(TokenCursor cursor) {
            return cursor.position < cursor.tokens.Count ? cursor.tokens[cursor.position] : null;
        }

    }

}
