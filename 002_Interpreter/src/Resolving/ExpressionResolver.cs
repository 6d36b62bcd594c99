/*
 * Parses a stored list of tokens into an expression when resolving runs, and passes the result to
 * a callback. While parsing, the context's standard-library flag is switched to this resolver's
 * own value and then put back.
 */
using Interpreter.Compilation;
using Interpreter.Statements;
using Interpreter.Expressions;
using Common.Documents.Tokens;
using Interpreter.Tokens;
using System.Collections.Generic;
using Interpreter.Parsing;
using Interpreter.Execution;

namespace Interpreter.Resolving
{
    class ExpressionResolver : IResolver
    {
        SetExpressionDelegate setExpression;
        List<Token> tokens;
        bool isStandardLibrary;

        internal ExpressionResolver(SetExpressionDelegate setExpression, List<Token> tokens, bool isStandardLibrary)
        {
            this.setExpression = setExpression;
            this.tokens = tokens;
            this.isStandardLibrary = isStandardLibrary;
        }

        #region IResolver Members

        public void Resolve(Process process, CContext context)
        {
            // Saved so the flag can be restored after parsing, leaving the context as it was for
            // later resolvers.
            bool inStandardLibrary = context.InStandardLibrary;
            context.InStandardLibrary = isStandardLibrary;
            SourceTokenIterator iterator = new SourceTokenIterator();
            iterator.FromTokens(tokens);
            // The parsed expression goes to the callback given at construction.
            setExpression(ParserUtils.ExpressionFromTokens(context, iterator));
            context.InStandardLibrary = inStandardLibrary;
        }

        #endregion
    }
}
