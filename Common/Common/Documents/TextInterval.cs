/*
 * Pairs two TextLocations. IsEmpty is true only when an end is missing, not when Start equals End,
 * because an interval that includes both ends then still covers one place. ToString gives, for
 * example, "(1:2)-(1:5)".
 */
namespace Common.Documents {

    /// <summary>
    /// The text from Start to End, both included.
    /// </summary>
    public class TextInterval {

        public TextInterval() {
        }

        public TextInterval(TextLocation start, TextLocation end) {
            Start = start;
            End = end;
        }

        public TextLocation Start { get; set; }

        public TextLocation End { get; set; }

        public bool IsEmpty {
            get { return Start == null || End == null; }
        }

        public override string ToString() {
            return Start + "-" + End;
        }

    }

}
