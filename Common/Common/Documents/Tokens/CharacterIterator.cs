/*
 * Precomputes the line and column of every index, plus one past the end, so Location is a table
 * lookup at any position. The position moves forward through Skip, which stops at the end of the
 * text, and Back moves it back by one. Reading past either end yields '\0'.
 */
using System;
using Common.Documents;

namespace Common.Documents.Tokens {

    /// <summary>
    /// Walks the characters of a text, knowing the line and column of each. '\n' ends a line.
    /// </summary>
    public class CharacterIterator {

        private readonly string text;
        private readonly int[] lines;
        private readonly int[] columns;
        private int position;

        public CharacterIterator(string text) {
            this.text = text;
            // The arrays have one extra slot, so the position after the last character also has a
            // location.
            lines = new int[text.Length + 1];
            columns = new int[text.Length + 1];
            int line = 0, column = 0;
            for (int i = 0; i <= text.Length; i++) {
                lines[i] = line;
                columns[i] = column;
                if (i < text.Length && text[i] == '\n') {
                    line++;
                    column = 0;
                } else {
                    column++;
                }
            }
        }

        public TextLocation Location {
            get { return new TextLocation(columns[position], lines[position]); }
        }

        public bool HasCurrent() {
            return position < text.Length;
        }

        /// <summary>
        /// '\0' past the end.
        /// </summary>
        public char Current {
            get { return PeekAhead(0); }
        }

        public bool HasNext() {
            // True only when there is a character after the current one, so it is false on the
            // last character.
            return position + 1 < text.Length;
        }

        public char PeekAhead(int offset) {
            int i = position + offset;
            return i >= 0 && i < text.Length ? text[i] : '\0';
        }

        /// <summary>
        /// Characters from the current one to the end.
        /// </summary>
        public int Remaining {
            get { return text.Length - position; }
        }

        public void Next() {
            Skip(1);
        }

        public void Skip() {
            Skip(1);
        }

        public void Skip(int n) {
            // Forward skips are clamped at text.Length, the end position that Location and Current
            // still handle.
            position = Math.Min(position + n, text.Length);
        }

        public void Back() {
            if (position > 0) {
                position--;
            }
        }

        public void SkipWhiteSpaces() {
            while (HasCurrent() && char.IsWhiteSpace(Current)) {
                position++;
            }
        }

        public bool StartsWith(string s) {
            // The Remaining test makes the result true only when the whole of s lies before the
            // end of the text.
            return string.CompareOrdinal(text, position, s, 0, s.Length) == 0 && Remaining >= s.Length;
        }

        public bool IsDigit() {
            return HasCurrent() && char.IsDigit(Current);
        }

        public bool IsLetterOrDigit() {
            return HasCurrent() && char.IsLetterOrDigit(Current);
        }

    }

}
