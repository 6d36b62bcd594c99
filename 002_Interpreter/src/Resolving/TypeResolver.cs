/*
 * Resolves a type from a list of tokens and passes it on through a callback. Resolve parses the
 * stored tokens with the shared type parser. On success it calls setType; otherwise it records a
 * could-not-resolve error that spans all the tokens and gives no callback.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Documents;
using Common.Documents.Tokens;
using Interpreter.Compilation;
using Interpreter.Compilation.Events;
using Interpreter.Tokens;
using Interpreter.Execution;
using Interpreter.State.Types;

namespace Interpreter.Resolving
{
    internal class TypeResolver : IResolver
    {
        private SetTypeDelegate setType;
        private List<Token> tokens;

        internal TypeResolver(SetTypeDelegate setType, List<Token> tokens)
        {
            this.setType = setType;
            this.tokens = tokens;
        }

        /// <summary>
        /// On failure, tokens.First() and tokens.Last() are called, so the token list must not be
        /// empty.
        /// </summary>
        public void Resolve(Process process,  CContext context)
        {
            SourceTokenIterator tokenIterator = new SourceTokenIterator();
            tokenIterator.FromTokens(tokens);

            IType type = Parsing.ParserUtils.TypeFromTokens(context, tokenIterator, process);

            if (type != null)
            {
                setType(type);
            }
            else
            {
                TextFileInterval interval = new TextFileInterval(tokens.First().SourceInterval, tokens.Last().SourceInterval);

                Error error;
                // Names made of several tokens get the general error. A single token, for example
                // "Foo", gets the error variant that includes the name as its detail.
                if (tokens.Count > 1)
                {
                    error = new Error(ErrorId.CouldNotResolveTypeOrClass, interval);
                }
                else
                {
                    error = new Error(ErrorId.CouldNotResolveTypeOrClass_WithTypeName, interval);
                    error.AddDetail(tokens.First().Value);
                }

                context.AddEvent(error);
            }
        }
    }
}
