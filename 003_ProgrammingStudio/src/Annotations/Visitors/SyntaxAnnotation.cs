/*
 * Wraps a token as a text annotation. Equality looks only at the token type, so annotations for
 * different tokens of the same type compare equal.
 */
using Common.Documents.Annotations;
using Common.Documents.Tokens;

namespace ProgrammingStudio.Annotations.Visitors
{
  internal class SyntaxAnnotation : ITextBreakAnnotation
  {
    private Token token;

    internal SyntaxAnnotation(Token token)
    {
      this.token = token;
    }

    internal Token Token
    {
      get
      {
        return token;
      }
    }

    internal TokenType TokenType
    {
      get
      {
        return token.Type;
      }
    }

    public override bool Equals(object obj)
    {
      if (obj is SyntaxAnnotation)
        return token.Type == (obj as SyntaxAnnotation).token.Type;
      // Any object that is not a SyntaxAnnotation falls back to object equality, which is
      // reference equality here.
      return base.Equals(obj);
    }
  }
}
