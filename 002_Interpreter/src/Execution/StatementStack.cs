/*
 * Keeps the statements of one activation frame that are being executed, with the innermost on top.
 * Each push calls Initialize. Each pop first removes the statement's state from the context and
 * then calls Cleanup. Pop also unwinds enclosing statements that have reached the Terminated state
 * and continues with their Next. Break and Continue unwind to a matching loop. Whenever the stack
 * ends up empty, the activation stack's Return is called and the frame returns.
 */
using System.Collections.Generic;

using Interpreter.Compilation;
using Interpreter.Expressions;
using Interpreter.Methods;
using Interpreter.Parsing;
using Interpreter.Statements;

using Common;
using Common.Documents;

namespace Interpreter.Execution {
    internal class StatementStack {
        private Stack<Statement> stack;

        internal StatementStack() {
            stack = new Stack<Statement>();
        }
        
        internal Statement Peek() {
            return stack.Peek();
        }

        /// <summary>
        /// The statement is pushed before Initialize runs, so during Initialize it is already the
        /// top of the stack.
        /// </summary>
        internal void Push(EContext context, Statement statement) {
            stack.Push(statement);
            statement.Initialize(context);
        }

        /// <summary>
        /// Returns the last statement popped, not always the first. Example: the last body
        /// statement of a Terminated loop is popped, then the loop is popped and its Next is
        /// pushed, and the loop is returned. The loop stops as soon as the top is not Terminated,
        /// which includes a Next that was just pushed.
        /// </summary>
        internal Statement Pop(EContext context) {
            Statement popped = stack.Pop();
            context.RemoveState(popped);
            popped.Cleanup(context);
            while (!stack.Empty() && stack.Peek().GetState(context).Value == StatementState.State.Terminated) {
                popped = stack.Pop();
                context.RemoveState(popped);
                popped.Cleanup(context);
                if (popped.Next != null) {
                    Push(context, popped.Next);
                }
            }
            // Runs after unwinding, so an emptied stack ends the frame.
            CheckForReturn(context);
            return popped;
        }

        /// <summary>
        /// Swaps the top statement without unwinding and without a return check, so this never ends
        /// the frame.
        /// </summary>
        internal Statement Replace(EContext context, Statement newStatement) {
            Statement popped = stack.Pop();
            context.RemoveState(popped);
            popped.Cleanup(context);
            Push(context, newStatement);
            return popped;
        }

        /// <summary>
        /// Moves to the following statement. When there is none, Pop unwinds into the enclosing
        /// statements.
        /// </summary>
        internal void SetStatementToNext(EContext context) {
            Statement next = stack.Peek().Next;
            if (next != null) {
                Replace(context, next);
            } else {
                Pop(context);
            }
        }

        internal void Break(EContext context) {
            Break(context, null);
        }
        
        /// <summary>
        /// Pops everything above the nearest switch or loop. An unlabelled break takes the nearest
        /// one; a labelled break takes the first one that carries the label. The target itself then
        /// moves past itself through SetStatementToNext. When nothing matches, the whole stack is
        /// emptied and the frame returns.
        /// </summary>
        internal void Break(EContext context, string label) {
            while (!stack.Empty()) {
                Statement statement = stack.Peek();
                if (statement is SwitchStatement || statement is WhileStatement || statement is DoWhileStatement || statement is ForStatement || statement is LoopStatement) {
                    if (label == null || statement.HasLabel(label)) {
                        SetStatementToNext(context);
                        return;
                    }
                }
                stack.Pop();
                context.RemoveState(statement);
                statement.Cleanup(context);
            }
            CheckForReturn(context);
        }

        internal void Continue(EContext context) {
            Continue(context, null);
        }

        /// <summary>
        /// Unlike Break, switch is not a target here. The matching loop stays on top without
        /// Cleanup, so it is the next statement executed.
        /// </summary>
        internal void Continue(EContext context, string label) {
            while (!stack.Empty()) {
                Statement statement = stack.Peek();
                if (statement is WhileStatement || statement is DoWhileStatement || statement is ForStatement || statement is LoopStatement) {
                    if (label == null || statement.HasLabel(label)) {
                        return;
                    }
                }
                stack.Pop();
                context.RemoveState(statement);
                statement.Cleanup(context);
            }
        }

        internal void CheckForReturn(EContext context) {
            if (stack.Empty()) {
                context.ActivationStack.Return(context);
            }
        }

        /// <summary>
        /// Stack.ToArray lists the top first, so this returns the innermost statement whose
        /// interval has a non-null Path, or null if there is none.
        /// </summary>
        internal TextFileInterval LastUserSourceLocation() {
            Statement[] array = stack.ToArray();
            foreach (Statement statement in array) {
                TextFileInterval sourceInterval = statement.SourceInterval;
                if (sourceInterval != null && sourceInterval.Path != null) {
                    return sourceInterval;
                }
            }
            return null;
        }
    }
}
