using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Common.Documents.Annotations;
using Common.Documents.Tokens;

namespace Common.Documents {

    /// <summary>
    /// A text made of lines; subclasses decide how lines are built and how the text is tokenized.
    /// A place in it is a TextLocation; the newline of a line sits at the column just after its
    /// text, and the column after the text of the last line is the end of the document.
    /// </summary>
    public class TextDocument {

        protected List<TextLine> lines;
        private readonly List<Annotator> annotators = new List<Annotator>();
        private string path;

        public TextDocument() {
            lines = BuildLines("");
        }

        public TextDocument(TextDocument other) {
            lines = BuildLines(other.TextSource);
        }

        public virtual TextDocument Clone() {
            return new TextDocument(this);
        }

        /// <summary>
        /// Raised after each change of the text.
        /// </summary>
        public event TextChangedListener Changed;

        public event PathChangedEventHandler PathChanged;

        public event SenderEventHandler Saved;

        /// <summary>
        /// Raised when UpdateAnnotation has made a new Annotation.
        /// </summary>
        public event SenderlessEventHandler AnnotationUpdated;

        /// <summary>
        /// The whole text, lines joined by "\n".
        /// </summary>
        public string TextSource {
            get {
                var texts = new List<string>();
                foreach (TextLine line in lines) {
                    texts.Add(line.Text);
                }
                return string.Join("\n", texts);
            }
            set { lines = BuildLines(value); }
        }

        public string Path {
            get { return path; }
            set {
                if (path != value) {
                    string oldPath = path;
                    path = value;
                    if (PathChanged != null) {
                        PathChanged(oldPath, value);
                    }
                }
            }
        }

        public bool HasFilename {
            get { return !string.IsNullOrEmpty(path); }
        }

        public int Count {
            get { return lines.Count; }
        }

        public TextLine this[int line] {
            get { return lines[line]; }
        }

        public char this[TextLocation location] {
            get { return this[location.Column, location.Line]; }
        }

        /// <summary>
        /// '\n' at the end of a line that has a newline; '\0' outside the text.
        /// </summary>
        public char this[int column, int line] {
            get {
                if (line < 0 || line >= lines.Count || column < 0) {
                    return '\0';
                }
                TextLine textLine = lines[line];
                if (column < textLine.LengthWithoutNewLine) {
                    return textLine.CharAt(column);
                }
                return column == textLine.LengthWithoutNewLine && textLine.EndsWithNewline ? '\n' : '\0';
            }
        }

        /// <summary>
        /// Grows by one at each change of the text.
        /// </summary>
        public long EditVersion { get; private set; }

        /// <summary>
        /// The end of the document.
        /// </summary>
        public TextLocation LastLocation {
            get { return LocationIfCaretAtEndOfLine(lines.Count - 1); }
        }

        public TextLocation LocationIfCaretAtEndOfLine(int line) {
            return new TextLocation(lines[line].LengthWithoutNewLine, line);
        }

        /// <summary>
        /// The annotations made by the last UpdateAnnotation, or null before the first one.
        /// </summary>
        public AnnotationModel Annotation { get; private set; }

        public void AddAnnotator(Annotator annotator) {
            annotators.Add(annotator);
        }

        /// <summary>
        /// Lets every annotator annotate the text anew. Runs after each change of the text.
        /// </summary>
        public void UpdateAnnotation() {
            var model = new AnnotationModel(this);
            foreach (Annotator annotator in annotators) {
                annotator.Annotate(model, this, Annotator.DOCUMENT | Annotator.LINES);
            }
            Annotation = model;
            if (AnnotationUpdated != null) {
                AnnotationUpdated();
            }
        }

        public void LoadFromFile(string path) {
            TextSource = File.ReadAllText(path);
            EditVersion++;
            Path = path;
        }

        /// <summary>
        /// Writes the text with the newlines of the system and takes the path as its own.
        /// </summary>
        public void SaveToFile(string path) {
            File.WriteAllText(path, TextSource.Replace("\n", Environment.NewLine));
            Path = path;
            if (Saved != null) {
                Saved(this);
            }
        }

        /// <summary>
        /// A new iterator of the kind the document tokenizes with, or null.
        /// </summary>
        public AbstractTokenIterator GetTokenIterator() {
            AbstractTokenIterator iterator = CreateTokenIterator();
            if (iterator != null) {
                iterator.FilePath = path;
            }
            return iterator;
        }

        /// <summary>
        /// The tokens of one line alone, at their places in the document.
        /// </summary>
        public AbstractTokenIterator GetLineTokenIterator(int line) {
            AbstractTokenIterator iterator = GetTokenIterator();
            if (iterator != null) {
                iterator.FromText(new string('\n', line) + lines[line].Text);
            }
            return iterator;
        }

        /// <summary>
        /// One character forward, past newlines unless stayOnLine; false at the end.
        /// </summary>
        public bool AdvanceLocation(ref TextLocation location, bool stayOnLine) {
            if (location.Column < lines[location.Line].LengthWithoutNewLine) {
                location = new TextLocation(location.Column + 1, location.Line);
                return true;
            }
            if (stayOnLine || location.Line >= lines.Count - 1) {
                return false;
            }
            location = new TextLocation(0, location.Line + 1);
            return true;
        }

        /// <summary>
        /// One character back, onto the newline of the line before at a line start; false at the
        /// start of the document.
        /// </summary>
        public bool BackLocation(ref TextLocation location) {
            if (location.Column > 0) {
                location = new TextLocation(Math.Min(location.Column, lines[location.Line].LengthWithoutNewLine + 1) - 1, location.Line);
                return true;
            }
            if (location.Line == 0) {
                return false;
            }
            location = LocationIfCaretAtEndOfLine(location.Line - 1);
            return true;
        }

        /// <summary>
        /// To the nearest character before the location that is not white space; unmoved and
        /// false when there is none.
        /// </summary>
        public bool MoveToPreviousNoneWhiteSpace(ref TextLocation location) {
            TextLocation l = location;
            while (BackLocation(ref l)) {
                if (!char.IsWhiteSpace(this[l])) {
                    location = l;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// To the nearest character at or after the location that is not white space; unmoved
        /// and false when there is none.
        /// </summary>
        public bool MoveToNextNoneWhiteSpace(ref TextLocation location) {
            TextLocation l = location;
            do {
                char c = this[l];
                if (c != '\0' && !char.IsWhiteSpace(c)) {
                    location = l;
                    return true;
                }
            } while (AdvanceLocation(ref l, false));
            return false;
        }

        /// <summary>
        /// The location moved inside the text: its line to an existing one, its column to at
        /// most the length of that line.
        /// </summary>
        public TextLocation Clamp(TextLocation location) {
            int line = Math.Max(0, Math.Min(location.Line, lines.Count - 1));
            return new TextLocation(Math.Max(0, Math.Min(location.Column, lines[line].LengthWithoutNewLine)), line);
        }

        /// <summary>
        /// The text from start up to end, end not included, newlines as "\n".
        /// </summary>
        public string GetText(TextLocation start, TextLocation end) {
            start = Clamp(start);
            end = Clamp(end);
            var builder = new StringBuilder();
            for (int line = start.Line; line <= end.Line; line++) {
                string text = lines[line].Text;
                int from = line == start.Line ? start.Column : 0;
                int to = line == end.Line ? end.Column : text.Length;
                if (to > from) {
                    builder.Append(text, from, to - from);
                }
                if (line < end.Line) {
                    builder.Append('\n');
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Replaces the text from start up to end, end not included, and returns the place just
        /// after the new text. The change is reported as the given event, or else as an insertion,
        /// deletion or update by what it did.
        /// </summary>
        public TextLocation Replace(TextLocation start, TextLocation end, string text, ITextChangedEvent change = null) {
            start = Clamp(start);
            end = Clamp(end);
            if (end.CompareTo(start) < 0) {
                end = start;
            }
            string removed = GetText(start, end);
            if (removed.Length == 0 && text.Length == 0) {
                return start;
            }
            string suffix = lines[end.Line].Text.Substring(end.Column);
            List<TextLine> newLines = BuildLines(lines[start.Line].Text.Substring(0, start.Column) + text + suffix);
            TextLine last = newLines[newLines.Count - 1];
            last.EndsWithNewline = lines[end.Line].EndsWithNewline;
            lines.RemoveRange(start.Line, end.Line - start.Line + 1);
            lines.InsertRange(start.Line, newLines);
            EditVersion++;
            if (change == null) {
                if (removed.Length == 0) {
                    change = new TextInsertedEvent();
                } else if (text.Length == 0) {
                    change = new TextDeletedEvent();
                } else {
                    change = new TextUpdatedEvent();
                }
            }
            if (Changed != null) {
                Changed(this, change);
            }
            UpdateAnnotation();
            return new TextLocation(last.LengthWithoutNewLine - suffix.Length, start.Line + newLines.Count - 1);
        }

        private List<TextLine> BuildLines(string text) {
            List<TextLine> result = BuildTextLineList(text);
            for (int i = 0; i < result.Count - 1; i++) {
                result[i].EndsWithNewline = true;
            }
            return result;
        }

        protected virtual List<TextLine> BuildTextLineList(string text) {
            var result = new List<TextLine>();
            foreach (string s in SplitInLines(text)) {
                var line = new TextLine();
                line.Append(s);
                result.Add(line);
            }
            return result;
        }

        protected virtual AbstractTokenIterator CreateTokenIterator() {
            return null;
        }

        /// <summary>
        /// Splits at '\n', which is not kept; a text of n newlines gives n + 1 lines.
        /// </summary>
        protected List<string> SplitInLines(string text) {
            return new List<string>(text.Split('\n'));
        }

    }

}
