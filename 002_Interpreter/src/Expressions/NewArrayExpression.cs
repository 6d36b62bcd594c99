/*
 * Parses, type-checks, evaluates and prints an array creation expression with one size expression
 * per dimension. Parsing registers SetElementType as a deferred type-resolver callback and accepts
 * both the [a][b] and [a, b] size forms. Evaluation is re-entrant: each call pushes at most one
 * size expression, and a later call finds its result in the expression state. Once every size is
 * known, the sizes are cast to int and a new array reference value is returned. Type checking
 * requires integer sizes and yields an array type whose rank is the number of size expressions.
 */
namespace Interpreter.Expressions
{
    using System;
    using System.Collections.Generic;
    using Common.Documents;
    using Common.Documents.Tokens;
    using Interpreter.Compilation;
    using Interpreter.Compilation.Events;
    using Interpreter.CSharp;
    using Interpreter.Execution;
    using Interpreter.Parsing;
    using Interpreter.Resolving;
    using Interpreter.State.Types;
    using Interpreter.State.Values;
    using Interpreter.Statements;
    using Interpreter.Tokens;

    internal class NewArrayExpression : AbstractExpression
    {
        IType elementType;
        /// <summary>
        /// One entry per dimension in source order; a null entry counts as an omitted size and
        /// evaluates to -1.
        /// </summary>
        List<IExpression> sizeExpressions;

        internal NewArrayExpression()
        {
            this.sizeExpressions = new List<IExpression>();
        }

        internal void SetElementType(IType type)
        {
            this.elementType = type;
        }

        public override void Evaluate(EContext context)
        {
            ExpressionState state = this.GetState(context);

            // Pushing a size expression ends this pass; on a later call its value is read from
            // state at this same index.
            if (state.EvaluatingExpressionNumber < this.sizeExpressions.Count)
            {
                if (this.sizeExpressions[state.EvaluatingExpressionNumber] != null)
                {
                    context.ExpressionStack.Push(context, this.sizeExpressions[state.EvaluatingExpressionNumber]);
                }
                else
                {
                    // At the first null entry, this and every later slot is set to -1 without
                    // evaluation, even non-null ones; for example, sizes [3, null, 5] give 3, -1,
                    // -1.
                    while (state.EvaluatingExpressionNumber < this.sizeExpressions.Count)
                    {
                        state[state.EvaluatingExpressionNumber] = PrimitiveValue.Create(IntegerType.Type, -1);
                        state.EvaluatingExpressionNumber++;
                    }
                }
            }

            // This is not an else branch, so when the null branch above has just filled all
            // remaining slots, the array is built in this same call.
            if (state.EvaluatingExpressionNumber >= this.sizeExpressions.Count)
            {
                List<int> sizes = new List<int>();

                for (int i = 0; i < this.sizeExpressions.Count; i++)
                {
                    if (state[i] != null)
                    {
                        // Values go through CastValue to the integer type before unboxing, since
                        // the type check accepts any IntegerType.
                        sizes.Add((int)TypeUtils.CastValue(IntegerType.Type, (IValue)state[i], null).Value);
                    }
                    else
                    {
                        sizes.Add(-1);
                    }
                }

                this.ReturnValueToExpression(context, new ArrayReferenceValue(context, this.elementType, sizes));
            }
        }

        protected override IType TypeCheckHook(CContext context)
        {
            bool invalid = false;

            // Sizes must be checked before their Type is read below; null entries are skipped by
            // the check loop.
            AbstractExpression.TypeCheck(context, this.sizeExpressions);

            foreach (IExpression e in this.sizeExpressions)
            {
                if (e != null && !(e.Type is IntegerType))
                {
                    context.AddEvent(new Error(ErrorId.IndexExpressionNotInteger, e.SourceInterval));
                    // Checking continues after an error, so every non-integer size is reported,
                    // not only the first.
                    invalid = true;
                }
            }

            if (!invalid)
            {
                // The rank counts omitted sizes too; for example, [3, null] gives rank 2.
                return new ArrayType(this.elementType, this.sizeExpressions.Count);
            }
            else
            {
                return Compilation.TypeChecking.ErrorPseudoType.Type;
            }
        }

        #region Creation

        internal void FromTokens(SourceTokenIterator iterator, CContext context)
        {
            // The element type is filled in later by the resolver through SetElementType, and
            // ToSource and TypeCheckHook dereference it.
            ParserUtils.RequestTypeResolver(context, iterator, new SetTypeDelegate(this.SetElementType));

            Token startToken = iterator.Current;

            ExpressionTokensList sizeTokenLists =
                ParserUtils.ParseExpressionList(context, iterator, true, "[", "]", "]", "[");

            // Falls back to the comma-separated form when the bracket-per-dimension form does not
            // parse.
            if (sizeTokenLists == null)
            {
                sizeTokenLists =
                    ParserUtils.ParseExpressionList(context, iterator, true, "[", "]", ",");
            }

            if (sizeTokenLists == null)
            {
                context.AddEventAndAbort(
                    new Error(ErrorId.CannotParseArrayIndexList, iterator.CurrentTextInterval));
            }
            else if (!sizeTokenLists.HasIndexExpressionsEnough())
            {
                context.AddEvent(
                    new Error(
                        ErrorId.MissingIndexExpression,
                        new TextFileInterval(startToken.SourceInterval, iterator.PreviousTextInterval)));
            }

            // Each dimension's tokens get a fresh iterator, so a size expression cannot read past
            // its own brackets.
            foreach (List<Token> sizeTokenList in sizeTokenLists)
            {
                SourceTokenIterator sizeIterator = new SourceTokenIterator();
                sizeIterator.FromTokens(sizeTokenList);
                this.sizeExpressions.Add(ParserUtils.ExpressionFromTokens(context, sizeIterator));
            }
        }

        #endregion

        #region To Source

        public override void ToSource(CSContext context)
        {
            context.Write("new ");

            this.elementType.ToSource(context);

            context.Write("[ ");

            // Prints all sizes inside one bracket pair, such as "new int[ a, b ]", whichever
            // bracket form was parsed.
            for (int i = 0; i < this.sizeExpressions.Count; i++)
            {
                this.sizeExpressions[i].ToSource(context);

                if (i < this.sizeExpressions.Count - 1)
                {
                    context.Write(", ");
                }
            }

            context.Write(" ]");
        }

        #endregion
    }
}
