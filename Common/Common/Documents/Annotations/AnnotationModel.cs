using System.Collections.Generic;

namespace Common.Documents.Annotations {

    /// <summary>
    /// The annotations of a document at one moment: values on character ranges, kept per line,
    /// and annotations of the document as a whole.
    /// </summary>
    public class AnnotationModel {

        private readonly int[] lengths;
        private readonly TextLineAnnotation[] lineAnnotations;
        private readonly List<TextDocumentAnnotation> documentAnnotations = new List<TextDocumentAnnotation>();

        public AnnotationModel(TextDocument document) {
            lengths = new int[document.Count];
            for (int i = 0; i < lengths.Length; i++) {
                lengths[i] = document[i].LengthWithoutNewLine;
            }
            lineAnnotations = new TextLineAnnotation[lengths.Length];
        }

        public List<TextDocumentAnnotation> DocumentAnnotations {
            get { return documentAnnotations; }
        }

        /// <summary>
        /// Puts the value under the key on every character from start to end, both included.
        /// Newlines are not annotated.
        /// </summary>
        public void Annotate(TextLocation start, TextLocation end, string key, object value) {
            if (start == null || end == null) {
                return;
            }
            for (int line = System.Math.Max(start.Line, 0); line <= end.Line && line < lengths.Length; line++) {
                int from = line == start.Line ? start.Column : 0;
                int to = line == end.Line ? System.Math.Min(end.Column, lengths[line] - 1) : lengths[line] - 1;
                if (from > to) {
                    continue;
                }
                if (lineAnnotations[line] == null) {
                    lineAnnotations[line] = new TextLineAnnotation(lengths[line]);
                }
                for (int column = System.Math.Max(from, 0); column <= to; column++) {
                    lineAnnotations[line].Set(column, key, value);
                }
            }
        }

        /// <summary>
        /// Null for a line without annotations.
        /// </summary>
        public TextLineAnnotation GetLineAnnotation(int line) {
            return line >= 0 && line < lineAnnotations.Length ? lineAnnotations[line] : null;
        }

    }

}
