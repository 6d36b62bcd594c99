namespace Common.Documents.Annotations {

    /// <summary>
    /// An annotation of the document as a whole rather than of characters in lines.
    /// </summary>
    public abstract class TextDocumentAnnotation {
    }

}
