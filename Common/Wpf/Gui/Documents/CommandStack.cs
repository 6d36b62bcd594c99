using System.Collections.Generic;
using Common.Documents;

namespace Common.Gui.Documents {

    /// <summary>
    /// The edits made in a pane, for undo and redo, and to tell whether the text differs from
    /// the one last saved.
    /// </summary>
    public class CommandStack {

        private readonly List<TextEdit> edits = new List<TextEdit>();
        private int position;
        private int savedPosition;

        public bool HasChangedSinceLastSave() {
            return position != savedPosition;
        }

        /// <summary>
        /// Drops the edits undone before it.
        /// </summary>
        internal void Push(TextEdit edit) {
            edits.RemoveRange(position, edits.Count - position);
            if (savedPosition > position) {
                savedPosition = -1;
            }
            edits.Add(edit);
            position++;
        }

        /// <summary>
        /// The edit to undo, or null.
        /// </summary>
        internal TextEdit Undo() {
            return position > 0 ? edits[--position] : null;
        }

        /// <summary>
        /// The edit to do again, or null.
        /// </summary>
        internal TextEdit Redo() {
            return position < edits.Count ? edits[position++] : null;
        }

        internal void MarkSaved() {
            savedPosition = position;
        }

    }

    /// <summary>
    /// One edit: at Start, Removed was replaced by Inserted.
    /// </summary>
    internal class TextEdit {

        internal TextEdit(TextLocation start, string removed, string inserted, string description) {
            Start = start;
            Removed = removed;
            Inserted = inserted;
            Description = description;
        }

        internal TextLocation Start { get; private set; }

        internal string Removed { get; private set; }

        internal string Inserted { get; private set; }

        internal string Description { get; private set; }

    }

}
