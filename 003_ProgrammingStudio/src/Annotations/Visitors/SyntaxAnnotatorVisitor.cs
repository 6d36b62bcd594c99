/*
 * Annotates each visited token under the "syntax" key with a SyntaxAnnotation spanning the token's
 * source interval, and reports Annotator.LINES as its type.
 */
using Common.Documents.Annotations;
using Common.Documents.Tokens;

namespace ProgrammingStudio.Annotations.Visitors
{
  internal class SyntaxAnnotatorVisitor : AbstractAnnotatorVisitor
  {
    internal override int Type
    {
      get
      {
        return Annotator.LINES;
      }
    }

    protected override void VisitHook(
      AnnotationModel model,
      Token token)
    {
      model.Annotate(token.SourceInterval.Start, token.SourceInterval.End, "syntax", new SyntaxAnnotation(token));
    }
  }
}
