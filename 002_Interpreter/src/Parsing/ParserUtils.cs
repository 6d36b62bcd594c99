/*
 * Turns the token stream into types, statements and expression trees. Statements are first
 * classified as a kind of program element, then built by the statement class for that kind, which
 * reads its own tokens. Expression statements and types are not built at once: their tokens are
 * collected and a resolver is queued on the context, and that resolver later hands back the result
 * through a callback. Expressions are read into an infix queue of operands and operators, with a
 * flag saying whether the last item closed an operand; PostfixUtils then converts the queue to
 * postfix order and then to a tree. Static state is shared across calls: a pending label carried
 * from a label element to the next statement, and operator lookup tables built on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Common;
using Common.Documents;
using Common.Documents.Tokens;

using Interpreter.State;
using Interpreter.State.Types;
using Interpreter.State.Values;
using Interpreter.Tokens;
using Interpreter.Compilation;
using Interpreter.Compilation.Events;
using Interpreter.Execution;
using Interpreter.Expressions;
using Interpreter.Expressions.Operators;
using Interpreter.Statements;
using Interpreter.Resolving;

namespace Interpreter.Parsing
{
    internal static class ParserUtils
    {
        /// <summary>
        /// Label name read by the Label case of StatementFromTokens, held until the next
        /// StatementFromTokens call takes it. It is static, so it carries over between calls and
        /// between different contexts.
        /// </summary>
        private static string label;

        /// <summary>
        /// Maps operator text to one operator instance; every lookup returns that same instance.
        /// Null until the first OperatorFromToken call builds it.
        /// </summary>
        private static Dictionary<string, Operator> tokenToBinaryOperatorMapping;
        private static Dictionary<string, Operator> tokenToUnaryOperatorMapping;

        /// <summary>
        /// Reads the tokens of one list item from the iterator and leaves the iterator on whatever
        /// ended the item. GetExpressionTokens has this signature and is the partitioner
        /// ParseExpressionList passes to ParseList.
        /// </summary>
        internal delegate List<Token> GetPartialTokensList(CContext context, SourceTokenIterator iterator);

        #region Types

        /// <summary>
        /// Reads a type name followed by optional empty brackets. "int" gives the plain type,
        /// "int[]" gives rank 1, and "int[][]" gives rank 2 through the first ParseList call, whose
        /// delimiter pair "]" "[" matches the inner "][" once. When that call returns null, the
        /// comma form is tried instead, so "int[,]" also gives rank 2.
        /// </summary>
        internal static IType TypeFromTokens(CContext context, SourceTokenIterator iterator, Process process)
        {
            IType type = TypeUtils.NameToType(process, iterator.Current.Value);
            iterator.Next();

            // No partitioner is passed, so each item is an empty token list and the list's count
            // is the number of dimensions.
            ExpressionTokensList items = ParseList(context, iterator, null, true, "[", "]", "]", "[");
            if (items == null)
            {
                items = ParseList(context, iterator, null, true, "[", "]", ",");
            }

            // If neither bracket form parses, items stays null and the element type is returned
            // unchanged.
            if (items != null && items.ExpressionsAreAllEmpty())
            {
                return new ArrayType(type, items.Count);
            }
            return type;
        }

        #endregion

        #region Statements

        /// <summary>
        /// Chains the new statement onto the previous last one through Next, so the statements form
        /// both a list and a linked sequence. A null result, such as a label, adds nothing and
        /// leaves the chain as it was.
        /// </summary>
        internal static Statement ParseAndAddStatement(CContext context, SourceTokenIterator iterator, ProgramElement programElement, QualifierCollection qualifiers, List<Statement> statements, bool noSemiColon = false)
        {
            Statement statement = ParseStatement(context, iterator, programElement, qualifiers, noSemiColon);
            if (statement != null)
            {
                if (!statements.Empty())
                {
                    statements.Last().Next = statement;
                }
                statements.Add(statement);
            }

            return statement;
        }

        /// <summary>
        /// Lets ProgramElementIterator classify the next element and gather its qualifiers. Returns
        /// null when no element remains.
        /// </summary>
        internal static Statement ParseStatement(CContext context, SourceTokenIterator iterator, bool noSemiColon = false)
        {
            ProgramElementIterator bodyElementIterator = new ProgramElementIterator(context, iterator);
            if (bodyElementIterator.HasMore())
            {
                ProgramElement programElement = bodyElementIterator.Next();
                QualifierCollection qualifiers = bodyElementIterator.Qualifiers;
                return ParseStatement(context, iterator, programElement, qualifiers, noSemiColon);
            }
            return null;
        }

        /// <summary>
        /// The semicolon check is skipped when the caller passes noSemiColon or the statement does
        /// not require one. A missing semicolon is reported with AddEvent rather than
        /// AddEventAndAbort, and the statement is still returned.
        /// </summary>
        internal static Statement ParseStatement(CContext context, SourceTokenIterator iterator, ProgramElement programElement, QualifierCollection qualifiers, bool noSemiColon = false)
        {
            Statement statement = StatementFromTokens(context, iterator, programElement, qualifiers, false);
            if (statement != null && !noSemiColon && statement.RequiresSemiColon && !iterator.SkipIfIs(";"))
            {
                context.AddEvent(new Error(ErrorId.MissingSemiColon, iterator.Current.SourceInterval));
            }
            return statement;
        }

        /// <summary>
        /// Creates the statement object for the classified element and lets it read its own tokens
        /// through FromTokens. The pending label and the debug setting are applied after that.
        /// </summary>
        private static Statement StatementFromTokens(CContext context, SourceTokenIterator iterator, ProgramElement programElement, QualifierCollection qualifiers, bool noSemiColon = false)
        {
            Statement statement = null;
            // A pending label belongs to this statement, not to the statements nested in it, so
            // it is taken before they are parsed.
            string statementLabel = label;
            label = null;

            switch (programElement)
            {
                // Puts the label back, so it stays pending for the statement after the invariant.
                // Returning early also skips the label assignment and the SkipInDebug setting
                // below.
                case ProgramElement.Invariant:
                    label = statementLabel;
                    statement = new InvariantStatement();
                    statement.FromTokens(iterator, context);
                    return statement;

                // Stores the identifier as the pending label and skips it together with the token
                // after it. Returning null keeps the label out of the statement list. For example,
                // with "outer", ":", "while", the next call builds the WhileStatement and sets its
                // Label to "outer".
                case ProgramElement.Label:
                    label = iterator.Current.Value;
                    iterator.Next();
                    iterator.Next();
                    return null;

                case ProgramElement.EmptyStatement:
                    {
                        statement = new EmptyStatement();
                        statement.FromTokens(iterator, context);
                    }
                    break;

                case ProgramElement.CompoundStatement:
                    {
                        statement = new CompoundStatement();
                        statement.FromTokens(iterator, context);
                    }
                    break;

                case ProgramElement.IfStatement:
                    {
                        statement = new IfStatement();
                        statement.FromTokens(iterator, context);
                    }
                    break;

                case ProgramElement.SwitchStatement:
                    {
                        statement = new SwitchStatement();
                        statement.FromTokens(iterator, context);
                    }
                    break;

                case ProgramElement.WhileStatement:
                    {
                        statement = new WhileStatement();
                        statement.FromTokens(iterator, context);
                    }
                    break;

                case ProgramElement.DoWhileStatement:
                    {
                        statement = new DoWhileStatement();
                        statement.FromTokens(iterator, context);
                    }
                    break;

                case ProgramElement.ForStatement:
                    {
                        statement = new ForStatement();
                        statement.FromTokens(iterator, context);
                    }
                    break;

                case ProgramElement.LoopStatement:
                    {
                        statement = new LoopStatement();
                        statement.FromTokens(iterator, context);
                    }
                    break;

                case ProgramElement.BreakStatement:
                    {
                        statement = new BreakStatement();
                        statement.FromTokens(iterator, context);
                    }
                    break;

                case ProgramElement.ContinueStatement:
                    {
                        statement = new ContinueStatement();
                        statement.FromTokens(iterator, context);
                    }
                    break;

                case ProgramElement.ReturnStatement:
                    {
                        statement = new ReturnStatement();
                        statement.FromTokens(iterator, context);
                    }
                    break;

                case ProgramElement.VariableDeclaration:
                    {
                        // The final qualifier is read here and passed into the declaration.
                        statement = new LocalDeclaration(qualifiers.IsFinal());
                        statement.FromTokens(iterator, context);
                    }
                    break;

                case ProgramElement.ExpressionStatement:
                    {
                        ExpressionStatement expressionStatement = new ExpressionStatement();
                        // The expression is not built here. Its tokens are collected now, and the
                        // queued resolver later passes the finished expression to SetExpression.
                        ParserUtils.RequestExpressionResolver(context, iterator, expressionStatement.SetExpression);
                        statement = expressionStatement;
                    }
                    break;

                default:
                    // An element kind with no case here is an error that is meant to abort
                    // compilation.
                    context.AddEventAndAbort(new Error(ErrorId.ExpectingStatement, iterator.CurrentTextInterval));
                    break;
            }

            // A label stored by an earlier call applies to this statement only.
            if (statementLabel != null)
            {
                statement.Label = statementLabel;
            }

            // The debug-skip flag is copied from the context's settings as they stand when this
            // statement is parsed.
            statement.SkipInDebug = context.Settings.SkipInDebug;

            return statement;
        }

        #endregion

        #region Resolving

        /// <summary>
        /// Collects only the name-and-bracket tokens now and defers turning them into a type to a
        /// queued TypeResolver, which delivers the type through setType.
        /// </summary>
        internal static void RequestTypeResolver(CContext context, SourceTokenIterator iterator, SetTypeDelegate setType)
        {
            ParserUtils.RequestTypeResolver(context, ParserUtils.GetTypeTokens(context, iterator), setType);
        }

        internal static void RequestTypeResolver(CContext context, List<Token> tokens, SetTypeDelegate setType)
        {
            context.ResolverBase.Add(new TypeResolver(setType, tokens));
        }

        internal static void RequestExpressionResolver(CContext context, SourceTokenIterator iterator, SetExpressionDelegate setExpression)
        {
            // An empty token list means a terminator came first, as in a bare ";". That is treated
            // as an error, not as an empty expression.
            List<Token> tokens = ParserUtils.GetExpressionTokens(context, iterator);
            if (tokens.Count > 0)
            {
                ParserUtils.RequestExpressionResolver(context, tokens, setExpression);
            }
            else
            {
                context.AddEventAndAbort(new Error(ErrorId.CouldNotParseExpression, iterator.CurrentTextInterval));
            }
        }

        internal static void RequestExpressionResolver(CContext context, List<Token> tokens, SetExpressionDelegate setExpression)
        {
            // The InStandardLibrary flag is captured when the resolver is queued, not when it
            // runs.
            context.ResolverBase.Add(new ExpressionResolver(setExpression, tokens, context.InStandardLibrary));
        }

        #endregion

        #region Expression

        internal static List<Token> GetExpressionTokens(CContext context, SourceTokenIterator iterator)
        {
            // These terminators only stop collection at the top nesting level. In "a + f(b, c), d"
            // collection stops at the second comma and yields "a + f ( b , c )".
            return GetExpressionTokens(context, iterator, ";", ":", ",", "..", ")", "]", "}");
        }

        /// <summary>
        /// Collects the tokens of one expression until a terminator appears at the top nesting
        /// level. Bracket pairs and "?" ... ":" are collected by recursion with only their closing
        /// token as terminator. That way a "," or ":" inside them does not end the outer
        /// expression. String and character literals are taken before the terminator check, so a
        /// literal whose text equals a terminator never ends the expression.
        /// </summary>
        private static List<Token> GetExpressionTokens(CContext context, SourceTokenIterator iterator, params string[] terminators)
        {
            Token start = null;
            try
            {
                // Reading Current may fail before start is set; the catch below then falls back to
                // the last token for the error location.
                start = iterator.Current;
                List<Token> tokens = new List<Token>();
                while (true)
                {
                    if (iterator.IsCurrent(SourceTokenType.StringLiteral) || iterator.IsCurrent(SourceTokenType.CharacterLiteral))
                    {
                        tokens.Add(iterator.Current);
                        iterator.Next();
                        continue;
                    }
                    else if (terminators.Any(t => iterator.IsCurrent(t)))
                    {
                        break;
                    }
                    else if (iterator.IsCurrent("("))
                    {
                        tokens.Add(iterator.Current);
                        iterator.Next();
                        // The recursive call stops exactly on the closing token. That token is
                        // then added and skipped, so the pair stays balanced in the collected
                        // tokens.
                        tokens.AddRange(ParserUtils.GetExpressionTokens(context, iterator, ")"));
                        tokens.Add(iterator.Current);
                        iterator.Skip(")");
                        continue;
                    }
                    else if (iterator.IsCurrent("["))
                    {
                        tokens.Add(iterator.Current);
                        iterator.Next();
                        tokens.AddRange(ParserUtils.GetExpressionTokens(context, iterator, "]"));
                        tokens.Add(iterator.Current);
                        iterator.Skip("]");
                        continue;
                    }
                    else if (iterator.IsCurrent("{"))
                    {
                        tokens.Add(iterator.Current);
                        iterator.Next();
                        tokens.AddRange(ParserUtils.GetExpressionTokens(context, iterator, "}"));
                        tokens.Add(iterator.Current);
                        iterator.Skip("}");
                        continue;
                    }
                    else if (iterator.IsCurrent("?"))
                    {
                        // Nested conditionals work by recursion. In "a ? b ? c : d : e" the inner
                        // "?" collects "c" up to its own ":", and the outer call then stops at the
                        // ":" before "e".
                        tokens.Add(iterator.Current);
                        iterator.Next();
                        tokens.AddRange(ParserUtils.GetExpressionTokens(context, iterator, ":"));
                        tokens.Add(iterator.Current);
                        iterator.Skip(":");
                        continue;
                    }
                    else if (iterator.IsCurrent(TokenType.Unknown))
                    {
                        Error error = new Error(ErrorId.UnexpectedCharacterInExpression, iterator.Current.SourceInterval);
                        error.AddDetail(iterator.Current.Value);
                        context.AddEvent(error);
                        iterator.Next();
                    }
                    else
                    {
                        tokens.Add(iterator.Current);
                        iterator.Next();
                    }
                }
                return tokens;
            }
            catch (Exception e)
            {
                // An abort is rethrown so that it reaches the caller. Any other exception becomes
                // a CouldNotParseExpression error that aborts.
                if (e is AbortCompilationException)
                {
                    throw e;
                }

                TextFileInterval interval;
                if (start != null)
                {
                    interval = start.SourceInterval;
                }
                else
                {
                    interval = iterator.Last().SourceInterval;
                }
                context.AddEventAndAbort(new Error(ErrorId.CouldNotParseExpression, interval));
                return null;
            }
        }

        /// <summary>
        /// Takes a name plus brackets only when "[" is directly followed by "]" or ",". In that
        /// case every following "[", "]" or "," is taken too, so "int[][] x" yields "int [ ] [ ]"
        /// and stops at "x". "a[i]" yields only "a".
        /// </summary>
        internal static List<Token> GetTypeTokens(CContext context, SourceTokenIterator iterator)
        {
            List<Token> tokens = new List<Token>();
            if (iterator.IsCurrent(SourceTokenType.ReservedWord) || iterator.IsCurrent(SourceTokenType.Identifier))
            {
                // "new" starts an expression, not a type, so no tokens are taken.
                if (iterator.IsCurrent(SourceTokenType.ReservedWord, "new"))
                {
                    return tokens;
                }

                tokens.Add(iterator.Current);
                iterator.Next();

                if (iterator.IsCurrent("["))
                {
                    if (iterator.Is(1, "]") || iterator.Is(1, ","))
                    {
                        tokens.Add(iterator.Current);
                        iterator.Next();

                        while (iterator.IsCurrent("[") || iterator.IsCurrent("]") || iterator.IsCurrent(","))
                        {
                            tokens.Add(iterator.Current);
                            iterator.Next();
                        }
                    }
                }
            }
            return tokens;
        }

        /// <summary>
        /// A formal parameter is its type tokens plus the single token after them, the parameter
        /// name. For example, "int[] values" yields "int [ ] values".
        /// </summary>
        internal static List<Token> GetFormalParameterTokens(CContext context, SourceTokenIterator iterator)
        {
            List<Token> tokens = new List<Token>();
            tokens.AddRange(ParserUtils.GetTypeTokens(context, iterator));
            if (iterator.HasCurrent())
            {
                tokens.Add(iterator.Current);
                iterator.Next();
            }
            return tokens;
        }

        /// <summary>
        /// The iterator must hold exactly one expression's tokens, because the loop runs until none
        /// remain. Each token is turned into an operand or operator in the infix queue, and
        /// PostfixUtils then builds the tree. With no tokens, the result is a NoExpression.
        /// </summary>
        internal static IExpression ExpressionFromTokens(CContext context, SourceTokenIterator iterator)
        {
            if (iterator.Count == 0)
            {
                return new NoExpression();
            }

            Queue<TextFileIntervalWrapper> infixQueue = new Queue<TextFileIntervalWrapper>();
            Token rootToken = iterator.Current;

            // True after an operand or ")", false after an operator, "(" or ".". It decides
            // between unary and binary "+" and "-" and between pre and post "++" and "--".
            bool afterOperand = false;
            while (iterator.HasCurrent())
            {
                // A "super" not followed by "(" becomes a qualifier; "super(" is handled below as
                // a method call. The Remaining check keeps the lookahead within range.
                if (iterator.IsCurrent(SourceTokenType.ReservedWord, "super") && (iterator.Remaining <= 1 || !iterator.Is(1, TokenType.Delimiter, "(")))
                {
                    infixQueue.Enqueue(new TextFileIntervalWrapper(new SuperQualifier(), iterator.Current.SourceInterval));
                    afterOperand = true;
                    iterator.Next();
                }
                else if (iterator.IsCurrent(SourceTokenType.StringLiteral))
                {
                    infixQueue.Enqueue(new TextFileIntervalWrapper(new StringValue(iterator.Current.Value), iterator.Current.SourceInterval));
                    afterOperand = true;
                    iterator.Next();
                }
                else if (iterator.IsCurrent(TokenType.Delimiter, "."))
                {
                    infixQueue.Enqueue(new TextFileIntervalWrapper(new DotOperator(), iterator.Current.SourceInterval));
                    afterOperand = false;
                    iterator.Next();
                }
                else if (iterator.IsCurrent(SourceTokenType.Identifier, "null"))
                {
                    infixQueue.Enqueue(new TextFileIntervalWrapper(new NullReferenceValue(), iterator.Current.SourceInterval));
                    afterOperand = true;
                    iterator.Next();
                }
                else if (iterator.IsCurrent(SourceTokenType.Operator) || iterator.IsCurrent(TokenType.Delimiter, ":"))
                {
                    Token operatorToken = iterator.Current;
                    Operator op = ParserUtils.OperatorFromToken(iterator, afterOperand);
                    if (op != null)
                    {
                        infixQueue.Enqueue(new TextFileIntervalWrapper(op, operatorToken.SourceInterval));
                    }
                    else
                    {
                        Error error = new Error(ErrorId.UnexpectedOperatorInExpression, operatorToken.SourceInterval);
                        error.AddDetail(operatorToken.Value);
                        context.AddEvent(error);
                    }
                    // A postfix "++" or "--" ends an operand, so a following "+" or "-" is binary,
                    // as in "j++ + 1". After any other operator, even an unrecognised one, the next
                    // "+" or "-" is read as unary.
                    afterOperand = op is PostIncDecOperator;
                }
                else if (iterator.IsCurrent(TokenType.Delimiter, "("))
                {
                    // "(Name)" is a cast only if Name is a known class, or failing that a
                    // primitive type name. "(int) d" gives a CastingOperator for int that spans
                    // "(int)". "(count)", where count is not a class, stays a parenthesised
                    // operand.
                    IType castToType = null;
                    if (iterator.Remaining >= 3 && (iterator.Is(1, SourceTokenType.Identifier) || iterator.Is(1, SourceTokenType.ReservedWord)) && iterator.Is(2, TokenType.Delimiter, ")"))
                    {
                        string name = iterator[1].Value;
                        castToType = context.GetClass(name);
                        if (castToType == null && TypeUtils.IsPrimitiveType(name))
                        {
                            castToType = TypeUtils.NameToPrimitiveType(name);
                        }
                    }

                    if (castToType != null)
                    {
                        TextFileInterval sourceInterval = new TextFileInterval(iterator.Current.SourceInterval.Path, new TextInterval(iterator[0].SourceInterval.Start, iterator[2].SourceInterval.End));
                        infixQueue.Enqueue(new TextFileIntervalWrapper(new CastingOperator(castToType), sourceInterval));
                        afterOperand = false;
                        // Skips all three tokens of the cast: "(", the type name and ")".
                        iterator.Skip("(");
                        iterator.Next();
                        iterator.Skip(")");
                    }
                    else
                    {
                        infixQueue.Enqueue(new TextFileIntervalWrapper(new LeftBracket(), iterator.Current.SourceInterval));
                        afterOperand = false;
                        iterator.Next();
                    }
                }
                else if (iterator.IsCurrent(TokenType.Delimiter, ")"))
                {
                    infixQueue.Enqueue(new TextFileIntervalWrapper(new RightBracket(), iterator.Current.SourceInterval));
                    afterOperand = true;
                    iterator.Next();
                }
                else if (!iterator.IsCurrent(SourceTokenType.StringLiteral) && TypeUtils.IsTokenOfPrimitiveType(iterator.Current.Type))
                {
                    infixQueue.Enqueue(new TextFileIntervalWrapper(PrimitiveValue.Create(TypeUtils.TokenToPrimitiveType(iterator.Current.Type), iterator.Current.Value), iterator.Current.SourceInterval));
                    afterOperand = true;
                    iterator.Next();
                }
                else if (iterator.Remaining > 1 && (iterator.IsCurrent(SourceTokenType.Identifier) || iterator.IsCurrent(SourceTokenType.ReservedWord, "this") || iterator.IsCurrent(SourceTokenType.ReservedWord, "super")) && iterator.Is(1, TokenType.Delimiter, "("))
                {
                    Token nameToken = iterator.Current;
                    iterator.Next();

                    MethodCallExpression methodCallExpression = new MethodCallExpression(new NameSourceInterval(nameToken));

                    ExpressionTokensList actualParameterList = ParserUtils.ParseExpressionList(context, iterator, false, "(", ")", ",");
                    if (actualParameterList == null)
                    {
                        context.AddEventAndAbort(new Error(ErrorId.CannotParseParameterList, iterator.CurrentTextInterval));
                    }

                    for (int i = 0; i < actualParameterList.Count; i++)
                    {
                        List<Token> tokens = actualParameterList[i];
                        if (tokens.Count > 0)
                        {
                            SourceTokenIterator tokenIterator = new SourceTokenIterator();
                            tokenIterator.FromTokens(tokens);
                            methodCallExpression.AddActualParameter(ParserUtils.ExpressionFromTokens(context, tokenIterator));
                        }
                        else
                        {
                            // An empty argument is reported at the comma after it, or at the last
                            // comma when it is the final argument. In "f(a,,b)" the error is at
                            // the second comma; in "f(a,)" it is at the only comma.
                            TextFileInterval sourceInterval;
                            if (i < actualParameterList.DelimiterLocations.Count)
                            {
                                sourceInterval = actualParameterList.DelimiterLocations[i];
                            }
                            else
                            {
                                sourceInterval = actualParameterList.DelimiterLocations.Last();
                            }
                            context.AddEvent(new Error(ErrorId.MissingActualParameter, sourceInterval));
                        }
                    }

                    // The interval runs from the name to the closing parenthesis just consumed.
                    infixQueue.Enqueue(new TextFileIntervalWrapper(methodCallExpression, new TextFileInterval(nameToken.SourceInterval, iterator.PreviousTextInterval)));

                    afterOperand = true;
                }
                else if (iterator.Remaining > 1 && iterator.IsCurrent(SourceTokenType.Identifier) && iterator.Is(1, TokenType.Delimiter, "["))
                {
                    Token nameToken = iterator.Current;
                    iterator.Next();

                    ArrayExpression arrayExpression = new ArrayExpression(new NameSourceInterval(nameToken));

                    // With includeEmptyAsOne true, "a[]" yields one empty index instead of none,
                    // so the missing-index check below can report it.
                    ExpressionTokensList actualParameterList = ParserUtils.ParseExpressionList(context, iterator, true, "[", "]", "]", "[");
                    if (actualParameterList == null)
                    {
                        actualParameterList = ParserUtils.ParseExpressionList(context, iterator, true, "[", "]", ",");
                    }

                    if (actualParameterList == null)
                    {
                        context.AddEventAndAbort(new Error(ErrorId.CannotParseArrayIndexList, iterator.Current.SourceInterval));
                    }

                    if (actualParameterList != null && !actualParameterList.HasIndexExpressionsEnough())
                    {
                        Error error = new Error(ErrorId.MissingIndexExpression, new TextFileInterval(nameToken.SourceInterval, iterator.PreviousTextInterval));
                        context.AddEvent(error);
                    }

                    foreach (List<Token> tokens in actualParameterList)
                    {
                        SourceTokenIterator tokenIterator = new SourceTokenIterator();
                        tokenIterator.FromTokens(tokens);
                        IExpression expression = ParserUtils.ExpressionFromTokens(context, tokenIterator);
                        // An empty index parses to NoExpression. It is given the whole access's
                        // interval so that later errors point at "a[...]".
                        if (expression is NoExpression)
                        {
                            expression.SourceInterval = new TextFileInterval(nameToken.SourceInterval, iterator.PreviousTextInterval);
                        }
                        arrayExpression.AddIndex(expression);
                    }

                    infixQueue.Enqueue(new TextFileIntervalWrapper(arrayExpression, new TextFileInterval(nameToken.SourceInterval, iterator.PreviousTextInterval)));

                    afterOperand = true;
                }
                else if (iterator.IsCurrent(TokenType.Delimiter, "{"))
                {
                    Token token = iterator.Current;
                    ArrayInitializerExpression arrayInitializerExpression = new ArrayInitializerExpression();

                    ExpressionTokensList initializerExpressionList = ParserUtils.ParseExpressionList(context, iterator, false, "{", "}", ",");
                    if (initializerExpressionList == null)
                    {
                        context.AddEventAndAbort(new Error(ErrorId.CannotParseArrayInitializer, iterator.Current.SourceInterval));
                    }

                    for (int i = 0; i < initializerExpressionList.Count; i++)
                    {
                        List<Token> tokens = initializerExpressionList[i];
                        if (tokens.Count > 0)
                        {
                            SourceTokenIterator tokenIterator = new SourceTokenIterator();
                            tokenIterator.FromTokens(tokens);
                            arrayInitializerExpression.AddInitializerExpression(ParserUtils.ExpressionFromTokens(context, tokenIterator));
                        }
                        else if (i < initializerExpressionList.Count - 1)
                        {
                            context.AddEvent(new Error(ErrorId.MissingArrayInitializerEntry, initializerExpressionList.DelimiterLocations[i]));
                        }
                    }

                    infixQueue.Enqueue(new TextFileIntervalWrapper(arrayInitializerExpression, new TextFileInterval(token.SourceInterval, iterator.PreviousTextInterval)));

                    afterOperand = true;
                }
                else if (iterator.IsCurrent(SourceTokenType.ReservedWord, "new"))
                {
                    Token token = iterator.Current;
                    iterator.Next();

                    int index;
                    for (index = 0; index < iterator.Remaining && !iterator.Is(index, TokenType.Delimiter, "(") && !iterator.Is(index, TokenType.Delimiter, "["); index++)
                    {
                    }

                    if (index < iterator.Remaining)
                    {
                        if (iterator.Is(index, "["))
                        {
                            NewArrayExpression newArrayExpression = new NewArrayExpression();
                            newArrayExpression.FromTokens(iterator, context);
                            infixQueue.Enqueue(new TextFileIntervalWrapper(newArrayExpression, new TextFileInterval(token.SourceInterval, iterator.PreviousTextInterval)));
                        }
                        else
                        {
                            NewInstanceExpression newInstanceExpression = new NewInstanceExpression();
                            newInstanceExpression.FromTokens(iterator, context);
                            infixQueue.Enqueue(new TextFileIntervalWrapper(newInstanceExpression, new TextFileInterval(token.SourceInterval, iterator.PreviousTextInterval)));
                        }
                    }
                    else
                    {
                        context.AddEventAndAbort(new Error(ErrorId.MissingArrayIndexesOrParameters, iterator.Current.SourceInterval));
                    }

                    afterOperand = true;
                }
                else if (iterator.IsCurrent(SourceTokenType.Identifier) || iterator.IsCurrent(SourceTokenType.ReservedWord, "this"))
                {
                    infixQueue.Enqueue(new TextFileIntervalWrapper(iterator.Current.Value, iterator.Current.SourceInterval));
                    afterOperand = true;
                    iterator.Next();
                }
                else if (!iterator.IsCurrent(SourceTokenType.StringLiteral) && TypeUtils.IsPrimitiveType(iterator.Current.Value))
                {
                    infixQueue.Enqueue(new TextFileIntervalWrapper(iterator.Current.Value, iterator.Current.SourceInterval));
                    afterOperand = true;
                    iterator.Next();
                }
                else
                {
                    Error error = new Error(ErrorId.UnexpectedCharacterInExpression, iterator.Current.SourceInterval);
                    error.AddDetail(iterator.Current.Value);
                    context.AddEventAndAbort(error);
                }
            }

            // Both conversion steps report the same error, spanning from the first token to the
            // last one consumed, and return null.
            Queue<TextFileIntervalWrapper> postfixQueue = PostfixUtils.FromInfixToPostfix(infixQueue);
            if (postfixQueue == null)
            {
                context.AddEvent(new Error(ErrorId.CouldNotParseExpression, new TextFileInterval(rootToken.SourceInterval, iterator.PreviousTextInterval)));
                return null;
            }

            IExpression rootExpression = PostfixUtils.PostfixToExpressionTree(postfixQueue, context);
            if (rootExpression == null)
            {
                context.AddEvent(new Error(ErrorId.CouldNotParseExpression, new TextFileInterval(rootToken.SourceInterval, iterator.PreviousTextInterval)));
                return null;
            }
            return rootExpression;
        }

        /// <summary>
        /// Only the reserved words public, private and protected count as access modifiers.
        /// </summary>
        internal static bool IsTokenAccessModifier(Token token)
        {
            return token.Is(SourceTokenType.ReservedWord) &&
                   (token.Is("public") || token.Is("private") || token.Is("protected"));
        }

        /// <summary>
        /// Each entry is a single operator instance that is reused for every expression using that
        /// operator.
        /// </summary>
        private static void BuildTokenToBinaryOperatorMapping()
        {
            tokenToBinaryOperatorMapping = new Dictionary<string, Operator>();
            tokenToBinaryOperatorMapping.Add("=", new AssignmentOperator());
            tokenToBinaryOperatorMapping.Add("+=", new AssignmentAdditionOperator());
            tokenToBinaryOperatorMapping.Add("-=", new AssignmentSubstractionOperator());
            tokenToBinaryOperatorMapping.Add("*=", new AssignmentMultiplicationOperator());
            tokenToBinaryOperatorMapping.Add("/=", new AssignmentDivisionOperator());
            tokenToBinaryOperatorMapping.Add("%=", new AssignmentModulusOperator());
            tokenToBinaryOperatorMapping.Add("+", new AdditionOperator());
            tokenToBinaryOperatorMapping.Add("-", new SubstractionOperator());
            tokenToBinaryOperatorMapping.Add("*", new MultiplicationOperator());
            tokenToBinaryOperatorMapping.Add("/", new DivisionOperator());
            tokenToBinaryOperatorMapping.Add("%", new ModulusOperator());
            tokenToBinaryOperatorMapping.Add("&", new AndOperator());
            tokenToBinaryOperatorMapping.Add("&&", new LazyAndOperator());
            tokenToBinaryOperatorMapping.Add("|", new OrOperator());
            tokenToBinaryOperatorMapping.Add("||", new LazyOrOperator());
            tokenToBinaryOperatorMapping.Add("^", new XorOperator());
            tokenToBinaryOperatorMapping.Add("==", new EqualOperator());
            tokenToBinaryOperatorMapping.Add("!=", new NotEqualOperator());
            tokenToBinaryOperatorMapping.Add("<", new LessThanOperator());
            tokenToBinaryOperatorMapping.Add("<=", new LessThanOrEqualOperator());
            tokenToBinaryOperatorMapping.Add(">", new GreaterThanOperator());
            tokenToBinaryOperatorMapping.Add(">=", new GreaterThanOrEqualOperator());
            // "instanceof" and "is" are both spellings of the type test, with separate instances.
            tokenToBinaryOperatorMapping.Add("instanceof", new InstanceOfOperator());
            tokenToBinaryOperatorMapping.Add("is", new InstanceOfOperator());
        }

        /// <summary>
        /// "-" and "+" map to SignOperator with false for minus and true for plus. Any text not in
        /// the table returns null from OperatorFromToken.
        /// </summary>
        private static void BuildTokenToUnaryOperatorMapping()
        {
            tokenToUnaryOperatorMapping = new Dictionary<string, Operator>();
            tokenToUnaryOperatorMapping.Add("-", new SignOperator(false));
            tokenToUnaryOperatorMapping.Add("+", new SignOperator(true));
            tokenToUnaryOperatorMapping.Add("!", new NotOperator());
        }

        /// <summary>
        /// Builds both tables on first use and always consumes the operator token, even when it
        /// returns null. "?" and ":" mean the conditional whatever afterOperand says. Otherwise the
        /// binary table is used after an operand and the unary table elsewhere, so in "a - -b" the
        /// first "-" is subtraction and the second is a sign.
        /// </summary>
        private static Operator OperatorFromToken(SourceTokenIterator iterator, bool afterOperand)
        {
            if (ParserUtils.tokenToBinaryOperatorMapping == null)
            {
                ParserUtils.BuildTokenToBinaryOperatorMapping();
            }
            if (ParserUtils.tokenToUnaryOperatorMapping == null)
            {
                ParserUtils.BuildTokenToUnaryOperatorMapping();
            }

            string text = iterator.Current.Value;
            iterator.Next();

            // "i++" gives a post-increment because an operand came before it; "++i" gives a
            // pre-increment. These are new instances on every call, unlike the shared table
            // entries.
            if (text == "++")
            {
                if (afterOperand)
                {
                    return new PostIncrementOperator();
                }
                else
                {
                    return new PreIncrementOperator();
                }
            }
            else if (text == "--")
            {
                if (afterOperand)
                {
                    return new PostDecrementOperator();
                }
                else
                {
                    return new PreDecrementOperator();
                }
            }
            else if (text == "?")
            {
                return new TernaryOperator();
            }
            else if (text == ":")
            {
                return new TernarySecondOperator();
            }
            else if (afterOperand)
            {
                if (ParserUtils.tokenToBinaryOperatorMapping.ContainsKey(text))
                {
                    return ParserUtils.tokenToBinaryOperatorMapping[text];
                }
                // Text that is not binary but follows an operand, such as "!" in "a ! b", returns
                // null, and the caller reports it.
                return null;
            }
            else
            {
                if (ParserUtils.tokenToUnaryOperatorMapping.ContainsKey(text))
                {
                    return ParserUtils.tokenToUnaryOperatorMapping[text];
                }
                return null;
            }
        }

        #endregion

        #region Arguments

        /// <summary>
        /// Uses GetExpressionTokens as the partitioner, so each item is one expression's tokens,
        /// ending at a top-level terminator.
        /// </summary>
        internal static ExpressionTokensList ParseExpressionList(CContext context, SourceTokenIterator iterator, bool includeEmptyAsOne, string start, string end, params string[] delimiters)
        {
            return ParseList(context, iterator, new GetPartialTokensList(ParserUtils.GetExpressionTokens), includeEmptyAsOne, start, end, delimiters);
        }

        /// <summary>
        /// Saves the cursor, skips start, and reads items separated by the whole delimiter sequence
        /// until the sequence stops matching, then skips end. The bare catch takes every exception
        /// raised meanwhile, including from the partitioner, rewinds to the saved cursor and
        /// returns null, so the caller can try another form.
        /// </summary>
        internal static ExpressionTokensList ParseList(CContext context, SourceTokenIterator iterator, GetPartialTokensList partitioner, bool includeEmptyAsOne, string start, string end, params string[] delimiters)
        {
            TokenCursor cursor = iterator.GetCursor();
            try
            {
                ExpressionTokensList items = new ExpressionTokensList();
                iterator.Skip(start);
                // The delimiter test is needed because "]" can be both the end and the first
                // delimiter. In "[][]" the current token is the end, yet the "][" sequence is
                // present, so items must still be read.
                if (!iterator.IsCurrent(TokenType.Delimiter, end) || ParserUtils.DelimiterDetected(iterator, delimiters))
                {
                    while (iterator.HasCurrent())
                    {
                        if (partitioner != null)
                        {
                            items.Add(partitioner(context, iterator));
                        }
                        else
                        {
                            items.Add(new List<Token>());
                        }

                        if (ParserUtils.DelimiterDetected(iterator, delimiters))
                        {
                            // A delimiter's span runs from the first to the last token of the
                            // sequence. For "]" "[" it covers "][".
                            string path = iterator.Current.SourceInterval.Path;
                            TextLocation delimiterStart = iterator.Current.SourceInterval.Start;
                            TextLocation delimiterEnd = null;
                            foreach (string value in delimiters)
                            {
                                delimiterEnd = iterator.Current.SourceInterval.End;
                                iterator.Skip(value);
                            }
                            items.DelimiterLocations.Add(new TextFileInterval(path, delimiterStart, delimiterEnd));
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                else if (includeEmptyAsOne)
                {
                    items.Add(new List<Token>());
                }
                iterator.Skip(end);
                // Without a partitioner there is always at least one item, so a successful bracket
                // parse never gives a count of zero.
                if (partitioner == null && items.Count == 0)
                {
                    items.Add(new List<Token>());
                }
                return items;
            }
            catch
            {
                iterator.SetCursor(cursor);
                return null;
            }
        }

        /// <summary>
        /// True only when every delimiter matches the token at the same offset. Too few remaining
        /// tokens gives false, and an empty sequence gives true. For example, ("]", "[") matches "]
        /// [" but not "] ,".
        /// </summary>
        private static bool DelimiterDetected(SourceTokenIterator iterator, params string[] delimiters)
        {
            for (int i = 0; i < delimiters.Length; i++)
            {
                if (i >= iterator.Remaining || !iterator.Is(i, delimiters[i]))
                {
                    return false;
                }
            }
            return true;
        }

        #endregion
    }
}
