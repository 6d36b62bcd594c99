/*
 * Implements a switch whose case labels may list several values or inclusive ranges written
 * min..max, separated by commas. Parsing links every statement in the body into one Next chain and
 * points each label at the statement that follows it, so execution can fall through into later
 * cases. Execution evaluates the target once, then tests entries in order, one condition at a
 * time, with each expression evaluated by the expression stack between calls, and pushes the first
 * accepted entry's statement. Translation to C# emulates this with if blocks guarded by a
 * fall-through flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Documents.Tokens;
using Interpreter.Compilation;
using Interpreter.Compilation.Events;
using Interpreter.Execution;
using Interpreter.Expressions;
using Interpreter.Expressions.Operators;
using Interpreter.Parsing;
using Interpreter.State.Values;
using Interpreter.State.Types;
using Interpreter.Tokens;
using Interpreter.Compilation.TypeChecking;
using Interpreter.State.Variables;
using Interpreter.Resolving;
using Interpreter.CSharp;

namespace Interpreter.Statements
{
    class SwitchStatement : Statement        
    {
        private IExpression targetExpression;
        /// <summary>
        /// Entries stay in source order because the first accepted entry wins and fall-through
        /// follows that order.
        /// </summary>
        private List<CaseEntry> caseEntries;

        internal SwitchStatement()
            : base()
        {
            this.caseEntries = new List<CaseEntry>();
        }

        public override bool RequiresSemiColon
        {
            get { return false; }
        }

        private void SetTargetExpression(IExpression expression)
        {
            this.targetExpression = expression;
        }

        /// <summary>
        /// The switch ends in a return only if it has a default and every entry's chain ends in a
        /// return, so a switch with no default, or with no entries, does not.
        /// </summary>
        protected override Boolean EndWithReturnHook()
        {
            if (!caseEntries.Exists(e => e.IsDefault))
                return false;
            // All statements share one chain, so each entry's answer comes from the body's last
            // statement, except a trailing label's EmptyStatement, which makes the result false.
            foreach (var entry in caseEntries)
            {
                if (!entry.EntryStatement.EndWithReturn())
                    return false;
            }
            return true;
        }

        internal override void Initialize(EContext context)
        {
            // The local scope entered here and left in Cleanup holds declarations made inside the
            // case bodies until the switch ends.
            SetState(context, new SwitchStatementState());
            context.EnterLocalScope();
        }

        internal override void Cleanup(EContext context)
        {
            context.ExitLocalScope(context);
        }

        protected override void ExecuteHook(EContext context)
        {
            SwitchStatementState state = (SwitchStatementState)GetState(context);
            switch (state.Value)
            {
                // First step: start evaluating the target; its value reaches key 0 through
                // OnExpressionEvaluated before the next call.
                case StatementState.State.Starting:
                    context.ExpressionStack.Init(context, targetExpression, OnExpressionEvaluated);
                    state.Value = StatementState.State.EvaluatingExpression;
                    break;
                case StatementState.State.EvaluatingExpression:
                    state.TargetValue = (IValue)state[0];
                    state.CaseNumber = 0;
                    // -1 marks entry 0 as not started, so CaseEntry.Accepts clears the expression
                    // counter; that counter is still 1 from the target, and without the reset
                    // CaseEqual would compare the target with itself at key 0.
                    state.CaseSubNumber = -1;
                    state.Value = StatementState.State.Iterating;
                    // Jumps straight to testing the first case in the same step; with no cases,
                    // control moves past the switch.
                    if (caseEntries.Count == 0)
                    {
                        SetStatementToNext(context);
                        break;
                    }
                    goto case StatementState.State.Iterating;
                case StatementState.State.Iterating:
                    // Undefined means a condition expression is being evaluated, so the state is
                    // left as it is and the same entry is tried again on the next call.
                    TriState result = caseEntries[state.CaseNumber].Accepts(context, state, OnExpressionEvaluated);
                    if (result == TriState.Yes)
                    {
                        PushStatement(context, caseEntries[state.CaseNumber].EntryStatement);
                        // The switch has no branch for Terminated, so any later step into it does
                        // nothing more.
                        state.Value = StatementState.State.Terminated;
                    }
                    else if (result == TriState.No)
                    {
                        // With three entries, after entry 2 answers No, 2 + 1 is not below 3, so
                        // control leaves the switch without running any case.
                        if (state.CaseNumber + 1 < caseEntries.Count)
                        {
                            state.CaseNumber++;
                            state.CaseSubNumber = -1;
                        }
                        else
                        {
                            SetStatementToNext(context);
                        }
                    }
                    break;
            }
        }

        protected override void TypeCheckHook(CContext context)
        {
            // The target is checked first so that its type is known when each entry's conditions
            // are compared against it.
            AbstractExpression.TypeCheck(context, ref targetExpression);
            foreach (var entry in caseEntries)
            {
                entry.TypeCheck(context);
                entry.CheckAgainstTargetType(context, targetExpression.Type);
            }
        }

        protected override void FromTokensHook(SourceTokenIterator iterator, CContext context)
        {
            iterator.Skip("switch");
            // Missing brackets are reported but parsing continues, so later errors in the same
            // switch are still found.
            if (!iterator.SkipIfIs("("))
                context.AddEvent(new Error(ErrorId.SwitchStatementMissingStartBracketBeforeExpression, iterator.Previous));
            // The cursor keeps the expression's first token, so a missing ')' is reported over the
            // whole expression.
            TokenCursor start = iterator.GetCursor();
            ParserUtils.RequestExpressionResolver(context, iterator, SetTargetExpression);
            if (!iterator.SkipIfIs(")"))
                context.AddEvent(new Error(ErrorId.SwitchStatementMissingEndBracketAfterExpression, iterator.GetToken(start), iterator.Previous));
            if (!iterator.SkipIfIs("{"))
                context.AddEvent(new Error(ErrorId.SwitchStatementMissingStartCurlyBracket, iterator.Previous));
            // Labels seen since the last statement; all of them point at the next statement
            // parsed, so in 'case 1: case 2: x;' both entries start at x.
            List<CaseEntry> lastCaseEntries = new List<CaseEntry>();
            Statement lastStatement = null;
            while (iterator.HasCurrent() && !iterator.IsCurrent("}"))
            {
                if (iterator.IsCurrent("case") || iterator.IsCurrent("default"))
                {
                    CaseEntry entry = new CaseEntry();
                    entry.FromTokens(iterator, context);
                    caseEntries.Add(entry);
                    lastCaseEntries.Add(entry);
                }
                else
                {
                    Statement statement = ParserUtils.ParseStatement(context, iterator, false);
                    // Labels only ever attach to the statement immediately after them.
                    if (!lastCaseEntries.Empty())
                    {
                        foreach (var entry in lastCaseEntries)
                            entry.EntryStatement = statement;
                        lastCaseEntries.Clear();
                    }
                    // Each statement is linked after the previous one regardless of labels, so an
                    // entry's chain continues into the statements of later labels.
                    if (lastStatement != null)
                        lastStatement.Next = statement;
                    lastStatement = statement;
                }
            }
            // Labels before the closing brace lead to an empty statement.
            foreach (var entry in lastCaseEntries)
                entry.EntryStatement = new EmptyStatement();
            iterator.Skip("}");
        }

        internal override void ToSource(CSContext context)
        {
            // Two fresh identifiers: one holds the target, evaluated once, and one is the
            // fall-through flag.
            String targetIdentifier = context.newIdentifier();
            String globalCaseFallThroughCheck = context.newIdentifier();
            context.WriteLine("// switch-case-emulation");
            targetExpression.Type.ToSource(context);
            context.Write(" " + targetIdentifier + " = ");
            targetExpression.ToSource(context);
            context.WriteLine(";");
            context.WriteLine();
            // The single-case switch on 0 lets a break emitted directly in a case body leave the
            // whole emulation, and the final break ends that section.
            context.WriteLine("switch ( 0 ) {");
            using (context.CreateIndenter())
            {
                context.WriteLine("case 0: {");
                using (context.CreateIndenter())
                {
                    context.WriteLine("bool " + globalCaseFallThroughCheck + " = false;");
                    context.WriteLine();
                    for (int c = 0; c < caseEntries.Count; c++)
                    {
                        var caseEntry = caseEntries[c];
                        context.Write("if ( ");
                        // From the second entry on, a set flag means an earlier entry matched and
                        // fell through, so this entry's statements run without being tested.
                        if (c > 0)
                            context.Write(globalCaseFallThroughCheck + " || ");
                        caseEntry.ToSourceConditions(context, targetIdentifier);
                        context.WriteLine(" ) {");
                        using (context.CreateIndenter())
                        {
                            context.WriteLine(globalCaseFallThroughCheck + " = true;");
                            // Later entries are passed so emission stops where the next label's
                            // statements begin; 'case 1: a; case 2: b; break;' emits only a under
                            // the first if, and the set flag then makes the second if run b and
                            // break.
                            caseEntry.ToSourceStatements(context, caseEntries.GetRange(c + 1, caseEntries.Count - c - 1));
                        }
                        context.WriteLine("}");
                        context.WriteLine();
                    }
                    // Reached when no case broke out, ending the only switch section as C#
                    // requires.
                    context.WriteLine("break;");
                }
                context.WriteLine("}");
            }
            context.WriteLine("}");
        }

        /// <summary>
        /// Per-execution progress: the target value, the index of the entry being tested, and the
        /// index of the condition within that entry, where -1 means not yet started.
        /// </summary>
        private class SwitchStatementState : StatementState
        {
            private IValue targetValue;
            private int caseNumber;
            private int caseSubNumber;

            internal SwitchStatementState()
                : base()
            {
                this.caseNumber = 0;
                this.caseSubNumber = 0;
            }

            internal IValue TargetValue
            {
                get { return targetValue; }
                set { targetValue = value; }
            }

            internal int CaseNumber
            {
                get { return caseNumber; }
                set { caseNumber = value; }
            }

            internal int CaseSubNumber
            {
                get { return caseSubNumber; }
                set { caseSubNumber = value; }
            }
        }

        /// <summary>
        /// One case or default label. Its conditions are alternatives joined by OR, and it counts
        /// as a default exactly when it has none, which also covers a 'case:' whose missing
        /// expression was reported.
        /// </summary>
        private class CaseEntry : ITypeCheckable
        {
            private List<ICaseCondition> conditions;
            private Statement entryStatement;

            internal CaseEntry()
            {
                this.conditions = new List<ICaseCondition>();
            }

            internal bool IsDefault
            {
                get { return conditions.Count == 0; }
            }

            internal Statement EntryStatement
            {
                get { return entryStatement; }
                set { entryStatement = value; }
            }

            internal TriState Accepts(EContext context, SwitchStatementState state, ExpressionEvaluatedHandler handler)
            {
                // A default accepts as soon as it is reached, so any case listed after it is never
                // tested.
                if (conditions.Empty())
                    return TriState.Yes;

                // First call on this entry: start at its first condition with the result counter
                // cleared.
                if (state.CaseSubNumber == -1)
                {
                    state.CaseSubNumber = 0;
                    state.EvaluatingExpressionNumber = 0;
                }

                // Yes and Undefined pass straight back; only No moves on.
                TriState result = conditions[state.CaseSubNumber].Accepts(context, state, handler);
                if (result == TriState.No)
                {
                    // Moving to the next condition returns Undefined so SwitchStatement calls
                    // again instead of advancing to the next entry; for 'case 1, 5:' with target
                    // 5, condition 1 answers No, then 5 answers Yes on later calls.
                    if (state.CaseSubNumber + 1 < conditions.Count)
                    {
                        state.CaseSubNumber++;
                        state.EvaluatingExpressionNumber = 0;
                        return TriState.Undefined;
                    }
                    else
                    {
                        return TriState.No;
                    }
                }

                return result;
            }

            public void TypeCheck(CContext context)
            {
                foreach (var condition in conditions)
                {
                    condition.TypeCheck(context);
                }
                // Parsing always sets the entry statement, either to the following statement or to
                // an EmptyStatement; its check runs down a Next chain that overlaps other entries'
                // chains, and each statement's guard decides whether the shared part is checked
                // again.
                entryStatement.TypeCheck(context);
            }

            internal void CheckAgainstTargetType(CContext context, IType targetType)
            {
                foreach (var condition in conditions)
                {
                    condition.CheckAgainstTargetType(context, targetType);
                }
            }

            public void FromTokens(SourceTokenIterator iterator, CContext context)
            {
                // The keyword is kept so that an empty expression list is an error only after
                // case, not after default.
                Token keyword = iterator.Current;
                iterator.Next();
                // Reads comma-separated conditions up to the colon; anything other than a comma
                // after a condition ends the list.
                while (iterator.HasCurrent() && !iterator.IsCurrent(":"))
                {
                    List<Token> expressionTokens = ParserUtils.GetExpressionTokens(context, iterator);

                    if (expressionTokens.Count > 0)
                    {
                        // A '..' after an expression makes it the minimum of an inclusive range,
                        // as in 'case 1..5:', and the maximum is resolved from the tokens that
                        // follow.
                        if (iterator.HasCurrent() && iterator.IsCurrent(".."))
                        {
                            CaseInterval caseInterval = new CaseInterval();
                            ParserUtils.RequestExpressionResolver(context, expressionTokens, caseInterval.SetMinimum);
                            iterator.Skip("..");
                            ParserUtils.RequestExpressionResolver(context, iterator, caseInterval.SetMaximum);
                            conditions.Add(caseInterval);
                        }
                        else
                        {
                            CaseEqual caseEqual = new CaseEqual();
                            ParserUtils.RequestExpressionResolver(context, expressionTokens, caseEqual.SetExpression);
                            conditions.Add(caseEqual);
                        }
                    }
                    else if (!keyword.Is(SourceTokenType.ReservedWord, "default"))
                    {
                        context.Events.Add(new Error(ErrorId.MissingExpression, iterator.CurrentTextInterval));
                    }

                    if (!iterator.IsCurrent(","))
                        break;
                    iterator.Next();
                }

                // A missing colon is reported, but the entry is kept.
                if (!iterator.SkipIfIs(":"))
                    context.Events.Add(new Error(ErrorId.ColonExpectedAfterCaseOrDefault, iterator.CurrentTextInterval));
            }

            internal void ToSourceConditions(CSContext context, String expressionVariable)
            {
                // A default emits 'true', so its if always runs when reached.
                if (conditions.Count > 0)
                {
                    for (int c = 0; c < conditions.Count; c++)
                    {
                        conditions[c].ToSource(context, expressionVariable);
                        if (c < conditions.Count - 1)
                            context.Write(" ||");
                    }
                }
                else
                {
                    context.Write("true");
                }
            }

            internal void ToSourceStatements(CSContext context, List<CaseEntry> laterEntries)
            {
                // A break or a later case's first statement ends this case's emitted statements;
                // the flag runs the later cases' ifs for fall-through.
                for (Statement stm = entryStatement; stm != null && !laterEntries.Exists(e => e.entryStatement == stm); stm = stm.Next)
                {
                    stm.ToSource(context);
                    if (stm is BreakStatement)
                        break;
                }
            }

            /// <summary>
            /// Single-value condition: evaluates its expression, then tests it for equality with
            /// the target value.
            /// </summary>
            private class CaseEqual : ICaseCondition
            {
                private IExpression expression;

                internal void SetExpression(IExpression expression)
                {
                    this.expression = expression;
                }

                public TriState Accepts(EContext context, SwitchStatementState state, ExpressionEvaluatedHandler handler)
                {
                    // A counter below 1 means the value is not ready; once the handler stores it
                    // at key 0, the next call compares.
                    if (state.EvaluatingExpressionNumber < 1)
                    {
                        context.ExpressionStack.Init(context, expression, handler);
                        return TriState.Undefined;
                    }

                    if (CompareOperator.IsEqual(context, state.TargetValue, (IValue)state[0]))
                        return TriState.Yes;
                    return TriState.No;
                }

                public void TypeCheck(CContext context)
                {
                    AbstractExpression.TypeCheck(context, ref expression);
                }

                public void CheckAgainstTargetType(CContext context, IType targetType)
                {
                    // The check runs per condition at its own expression, so each mismatched value
                    // in a list gets its own error.
                    if (!TypeUtils.IsComparableTypes(targetType, expression.Type))
                        context.AddEvent(new Error(ErrorId.SwitchStatementNotComparableTypesEquals, expression.SourceInterval));
                }

                public void ToSource(CSContext context, String expressionVariable)
                {
                    context.Write("( " + expressionVariable + " == ( ");
                    expression.ToSource(context);
                    context.Write(" ) )");
                }
            }

            /// <summary>
            /// Inclusive range condition min..max; the maximum is evaluated only when the target is
            /// not below the minimum.
            /// </summary>
            private class CaseInterval : ICaseCondition
            {
                private IExpression minimum;
                private IExpression maximum;

                internal void SetMinimum(IExpression expression)
                {
                    this.minimum = expression;
                }

                internal void SetMaximum(IExpression expression)
                {
                    this.maximum = expression;
                }

                public TriState Accepts(EContext context, SwitchStatementState state, ExpressionEvaluatedHandler handler)
                {
                    // The counter shows how far evaluation has got: 0 means nothing yet, 1 means
                    // the minimum is at key 0, and 2 means the maximum is at key 1.
                    switch (state.EvaluatingExpressionNumber)
                    {
                        case 0:
                            context.ExpressionStack.Init(context, minimum, handler);
                            return TriState.Undefined;
                        case 1:
                            // For 1..5, target 0 is below 1 and gives No without evaluating 5;
                            // target 7 passes the minimum but exceeds 5 and gives No; target 3
                            // gives Yes.
                            if (CompareOperator.IsLessThan(context, state.TargetValue, (IValue)state[0]))
                                return TriState.No;
                            else
                                context.ExpressionStack.Init(context, maximum, handler);
                            return TriState.Undefined;
                        case 2:
                            if (CompareOperator.IsGreaterThan(context, state.TargetValue, (IValue)state[1]))
                                return TriState.No;
                            return TriState.Yes;
                        default:
                            return TriState.Undefined;
                    }
                }

                public void TypeCheck(CContext context)
                {
                    AbstractExpression.TypeCheck(context, ref minimum);
                    AbstractExpression.TypeCheck(context, ref maximum);
                }

                public void CheckAgainstTargetType(CContext context, IType targetType)
                {
                    if (!TypeUtils.IsComparableTypes(targetType, minimum.Type))
                        context.AddEvent(new Error(ErrorId.SwitchStatementNotComparableTypesIntervalMinimum, minimum.SourceInterval));
                    if (!TypeUtils.IsComparableTypes(targetType, maximum.Type))
                        context.AddEvent(new Error(ErrorId.SwitchStatementNotComparableTypesIntervalMaximum, maximum.SourceInterval));
                }

                public void ToSource(CSContext context, String expressionVariable)
                {
                    // Emits '( ( min ) <= t ) && ( t <= ( max ) )', matching the inclusive bounds
                    // used at run time.
                    context.Write("( ( ");
                    minimum.ToSource(context);
                    context.Write(" ) <= " + expressionVariable + " ) && ( " + expressionVariable + " <= ( ");
                    maximum.ToSource(context);
                    context.Write(" ) )");
                }
            }

            /// <summary>
            /// Shared contract for single-value and range conditions: step-wise acceptance, a
            /// comparability check against the target type, and C# emission.
            /// </summary>
            private interface ICaseCondition : ITypeCheckable
            {
                TriState Accepts(EContext context, SwitchStatementState state, ExpressionEvaluatedHandler handler);

                void CheckAgainstTargetType(CContext context, IType targetType);

                void ToSource(CSContext context, String expressionVariable);
            }
        }
    }
}
