using System;
using System.Text;

namespace Common.Documents {

    /// <summary>
    /// One line of a TextDocument. Text holds no newline; EndsWithNewline tells whether one follows.
    /// </summary>
    public class TextLine {

        protected readonly StringBuilder text = new StringBuilder();

        public TextLine() {
        }

        public TextLine(TextLine other) {
            text.Append(other.text);
            EndsWithNewline = other.EndsWithNewline;
        }

        /// <summary>
        /// Subclasses make lines of their own kind here.
        /// </summary>
        protected virtual TextLine CreateTextLine() {
            return new TextLine();
        }

        public void Append(string s) {
            text.Append(s);
        }

        public void Append(char c) {
            text.Append(c);
        }

        public string Text {
            get { return text.ToString(); }
        }

        /// <summary>
        /// True for every line of a document but the last.
        /// </summary>
        public bool EndsWithNewline { get; internal set; }

        public int LengthWithoutNewLine {
            get { return text.Length; }
        }

        public int TrimmedLength {
            get { return Text.Trim().Length; }
        }

        /// <summary>
        /// True when the line holds nothing but white space.
        /// </summary>
        public bool IsEmpty() {
            return TrimmedLength == 0;
        }

        public int IndexOfStartOfText() {
            return IndexOfStartOfText(0);
        }

        /// <summary>
        /// The column of the first character that is not white space, from the given column on;
        /// the length of the line when there is none.
        /// </summary>
        public int IndexOfStartOfText(int from) {
            int i = from;
            while (i < text.Length && char.IsWhiteSpace(text[i])) {
                i++;
            }
            return i;
        }

        /// <summary>
        /// The column where s starts when the text after the leading white space starts with it,
        /// else -1.
        /// </summary>
        public int TrimmedStartsWith(string s) {
            int start = IndexOfStartOfText();
            return Text.Substring(start).StartsWith(s, StringComparison.Ordinal) ? start : -1;
        }

        internal char CharAt(int column) {
            return text[column];
        }

        /// <summary>
        /// The line as it stands in the document, its newline included.
        /// </summary>
        public override string ToString() {
            return EndsWithNewline ? Text + "\n" : Text;
        }

    }

}
