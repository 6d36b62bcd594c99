namespace Common.Documents.Annotations {

    /// <summary>
    /// An annotation value that splits a line into pieces drawn on their own: a piece ends where
    /// such a value changes.
    /// </summary>
    public interface ITextBreakAnnotation {
    }

}
