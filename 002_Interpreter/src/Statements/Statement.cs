/*
 * Base class for every statement: it parses its own source span from tokens, type-checks itself
 * and the chain after it, runs one step per call against an execution context, and emits C#
 * source. Statements form a singly linked list through Next. Per-execution state is stored in the
 * context, keyed by the statement, created by Initialize and removed by Cleanup. Subclasses supply
 * the hooks, and the expressions they evaluate can deliver their results through
 * OnExpressionEvaluated.
 */
using System;
using Interpreter.Expressions;
using Interpreter.Compilation;
using Common;
using Interpreter.Tokens;
using Common.Documents.Tokens;
using Interpreter.Compilation.TypeChecking;
using Common.Documents;
using Interpreter.Compilation.Events;
using Interpreter.Execution;
using Interpreter.Parsing;
using Interpreter.Objects;
using Interpreter.Methods;
using Interpreter.State.Types;
using Interpreter.State.Values;
using Interpreter.CSharp;

namespace Interpreter.Statements
{
    abstract class Statement : IDebugable, ITypeCheckable
    {
        private String label;
        protected Statement next;
        /// <summary>
        /// TypeCheck runs its hook only when this guard's Begin returns true, and calls End after
        /// the rest of the chain has been checked.
        /// </summary>
        private TypeCheckState typeCheckState;

        internal Statement()
        {
            this.label = null;
            this.next = null;
            this.SourceInterval = null;
            this.typeCheckState = new TypeCheckState();
            this.SkipInDebug = false;
            this.InStandardLibrary = false;
            this.IsGlobal = false;
        }

        public TextFileInterval SourceInterval { get; set; }

        public bool SkipInDebug { get; set; }

        public bool InStandardLibrary { get; set; }

        public abstract bool RequiresSemiColon { get; }

        public virtual bool IsGlobal { get; set; }

        public void TypeCheck(CContext context)
        {
            // Checking recurses down the Next chain, so a call on the first statement checks the
            // whole list, and a chain of n statements nests n calls.
            if (typeCheckState.Begin())
            {
                TypeCheckHook(context);
                if (next != null)
                    next.TypeCheck(context);
                typeCheckState.End();
            }
        }

        protected abstract void TypeCheckHook(CContext context);

        internal String Label
        {
            set { this.label = value; }
        }

        internal bool HasLabel(String target)
        {
            // An unlabelled statement never matches, even when the target is null.
            return this.label != null && this.label == target;
        }

        internal Boolean EndWithReturn()
        {
            // Only the last statement in the chain decides; for A, then B, then a return, the
            // answer comes from the return statement's hook.
            if (next != null)
                return next.EndWithReturn();
            else
                return EndWithReturnHook();
        }

        protected virtual Boolean EndWithReturnHook()
        {
            return this is ReturnStatement;
        }

        internal virtual void Initialize(EContext context)
        {
            // Fresh state on each initialization, so a re-entered statement starts again at
            // Starting with counter 0.
            SetState(context, new StatementState());
        }

        internal virtual void Cleanup(EContext context)
        {
            context.RemoveState(this);
        }

        protected virtual void OnExpressionEvaluated(EContext context, IValue value)
        {
            StatementState state = this.GetState(context);
            // The counter doubles as the key: the first result goes to key 0 and the second to key
            // 1, until a statement resets the counter.
            state[state.EvaluatingExpressionNumber] = value;
            state.EvaluatingExpressionNumber++;
        }

        protected void SetState(EContext context, StatementState state)
        {
            context.SetState(this, state);
        }

        internal StatementState GetState(EContext context)
        {
            return (StatementState)context.GetState(this);
        }

        internal Statement Next
        {
            get { return this.next; }
            set { this.next = value; }
        }

        internal void Execute(EContext context)
        {
            ExecuteHook(context);
        }

        protected void PushStatement(EContext context, Statement statement)
        {
            context.StatementStack.Push(context, statement);
        }

        protected void SetStatementToNext(EContext context)
        {
            context.StatementStack.SetStatementToNext(context);
        }

        protected abstract void ExecuteHook(EContext context);

        public virtual void FromTokens(SourceTokenIterator iterator, CContext context)
        {
            this.InStandardLibrary = context.InStandardLibrary;
            // With no token left, it reports an unexpected end of file and aborts before Current
            // is read.
            if (!iterator.HasCurrent())
                context.AddEventAndAbort(new Error(ErrorId.UnexpectedEndOfFile, new TextFileInterval(iterator.FilePath, (TextInterval)null)));
            String filePath = iterator.Current.SourceInterval.Path;
            TextLocation start = iterator.Current.SourceInterval.Start;
            FromTokensHook(iterator, context);
            // The end comes from the last token consumed, so the interval spans from the first
            // token to whatever the hook read.
            TextLocation end = iterator.PreviousTextInterval.End;
            SourceInterval = new TextFileInterval(filePath, start, end);
        }

        protected abstract void FromTokensHook(SourceTokenIterator iterator, CContext context);

        internal virtual void ToSource(CSContext context)
        {
        }

        /// <summary>
        /// C# has no labelled break or continue, so a labelled loop is written in a block of its
        /// own, begun here and ended by LabelBlockEndToSource with "_ps_break_label: ;", and its
        /// body ends with "_ps_continue_label: ;"; BreakStatement and ContinueStatement go to them.
        /// </summary>
        protected void LabelBlockStartToSource(CSContext context)
        {
            if (label != null)
                context.WriteLine("{");
        }

        protected void LabelBlockEndToSource(CSContext context)
        {
            if (label != null)
            {
                context.WriteLine("_ps_break_" + label + ": ;");
                context.WriteLine("}");
            }
        }

        protected void LoopBodyToSource(CSContext context, Statement body)
        {
            // Unlabelled loops emit the body as it is; labelled ones wrap it so the continue label
            // sits after the body but still inside the loop.
            if (label == null)
            {
                body.ToSource(context);
                return;
            }
            context.WriteLine("{");
            body.ToSource(context);
            context.WriteLine("_ps_continue_" + label + ": ;");
            context.WriteLine("}");
        }

        protected void ExpressionToSourceWithoutParanteses(CSContext context, IExpression expression)
        {
            // The cursor marks where the expression's text begins, so only parentheses around this
            // expression are removed.
            CSContext.Cursor cursor = context.GetCursor();
            expression.ToSource(context);
            context.RemovePossibleParanteses(cursor);
        }
    }
}
