namespace Common.Documents.Annotations {

    /// <summary>
    /// Adds annotations to a model of a document. The setting is made of the bit flags DOCUMENT
    /// and LINES; TextDocument.UpdateAnnotation passes both.
    /// </summary>
    public abstract class Annotator {

        public const int DOCUMENT = 1;
        public const int LINES = 2;

        public abstract void Annotate(AnnotationModel model, TextDocument document, int setting);

    }

}
