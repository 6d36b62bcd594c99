/*
 * Declares the contract for adding annotations to a model while walking source tokens.
 */
namespace ProgrammingStudio.Annotations
{
    using Common.Documents.Annotations;

    using Interpreter.Tokens;

    internal interface ITokenAnnotator
    {
        void Annotate(AnnotationModel model, SourceTokenIterator iterator, int setting);
    }
}
