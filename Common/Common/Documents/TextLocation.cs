/*
 * Holds an immutable line and column pair with value equality and ordering: line first, then
 * column. The private setters keep a location from changing after construction, so it can serve as
 * a dictionary key.
 */
using System;

namespace Common.Documents {

    /// <summary>
    /// A place in a text: a line and a column, both counted from zero.
    /// </summary>
    public class TextLocation : IComparable<TextLocation> {

        public TextLocation() {
        }

        /// <summary>
        /// The column comes first here, while ToString and CompareTo put the line first.
        /// </summary>
        public TextLocation(int column, int line) {
            Column = column;
            Line = line;
        }

        public TextLocation(TextLocation other)
            : this(other.Column, other.Line) {
        }

        public int Line { get; private set; }

        public int Column { get; private set; }

        public int CompareTo(TextLocation other) {
            return Line != other.Line ? Line.CompareTo(other.Line) : Column.CompareTo(other.Column);
        }

        public override bool Equals(object obj) {
            var other = obj as TextLocation;
            return other != null && other.Line == Line && other.Column == Column;
        }

        public override int GetHashCode() {
            // Multiplying by 397 spreads the line numbers out, so (1,0) and (0,1) do not hash
            // alike.
            return Line * 397 ^ Column;
        }

        public static bool operator ==(TextLocation a, TextLocation b) {
            // The null checks let two null locations compare equal and keep a null left operand
            // from being dereferenced.
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(TextLocation a, TextLocation b) {
            return !(a == b);
        }

        public override string ToString() {
            return "(" + Line + ":" + Column + ")";
        }

    }

}
