/*
 * Keeps the chain of activation frames for one interpreter thread, with the frame given to the
 * constructor at the bottom. Calls push frames through NewFrame, and Return checks postconditions,
 * pops the frame, and hands the result to the expression waiting in the caller's frame. When the
 * bottom frame is popped, the owning thread is terminated. Name lookups search the current frame,
 * then the current instance, then static class members, and finally the bottom frame.
 */
using System;

using System.Collections.Generic;

using Interpreter.Expressions;
using Interpreter.Methods;
using Interpreter.Objects;

using Interpreter.Parsing;
using Interpreter.State.Values;
using Interpreter.State.Variables;
using Interpreter.State;

using Interpreter.Consoles;

using Common;
using Common.Documents;

namespace Interpreter.Execution
{
    class ActivationStack
    {
        /// <summary>
        /// The top is the running frame; the bottom is the frame passed to the constructor.
        /// </summary>
        Stack<ActivationFrame> stack;

        internal ActivationStack(ActivationFrame globalFrame)
        {
            stack = new Stack<ActivationFrame>();
            stack.Push(globalFrame);
        }

        internal int Count
        {
            get { return stack.Count; }
        }

        /// <summary>
        /// Frames above the bottom are popped and cleaned up one by one; the bottom frame is
        /// removed without its Cleanup being called, leaving the stack empty.
        /// </summary>
        internal void Cleanup(EContext context)
        {
            while (stack.Count > 1)
            {
                stack.Pop().Cleanup(context);
            }

            if (stack.Count > 0)
            {
                stack.Pop();
            }
        }

        internal ActivationFrame Current
        {
            get
            {
                // This gives null on an empty stack, and Return depends on that to detect that the
                // bottom frame is gone.
                return ( stack.Empty() ? null : stack.Peek() );
            }
        }

        internal void NewFrame(EContext context, AbstractMethod method)
        {
            NewFrame(context, null as Instance, method);
        }

        internal void NewFrame(EContext context, Instance instance)
        {
            NewFrame(context, instance, null as AbstractMethod);
        }

        /// <summary>
        /// Either the instance or the method may be null; the new frame inherits nothing from the
        /// frame below it.
        /// </summary>
        internal void NewFrame(EContext context, Instance instance, AbstractMethod method)
        {
            ActivationFrame frame = new ActivationFrame();
            frame.Method = method;
            frame.Instance = instance;

            stack.Push(frame);
        }

        /// <summary>
        /// Unlike Return, this checks no postconditions, cleans nothing up and passes no value to
        /// the caller.
        /// </summary>
        internal void PopFrame()
        {
            if (stack.Count > 0)
            {
                stack.Pop();
            }
        }

        internal void Return(EContext context)
        {
            Return(context, new VoidValue());
        }

        /// <summary>
        /// Postconditions are checked against the value before the frame is popped. If a caller
        /// frame remains, the popped frame is cleaned up and the value goes to the top expression
        /// of the caller's expression stack. If no caller remains, the thread ends and the popped
        /// frame is not cleaned up.
        /// </summary>
        internal void Return(EContext context, IValue value)
        {
            if (Current != null)
            {
                if (Current.Method != null)
                {
                    Current.Method.CheckPostConditions(context, value);
                }

                ActivationFrame terminatedFrame = stack.Pop();

                if (Current != null)
                {
                    terminatedFrame.Cleanup(context);

                    if (
                        Current.ExpressionStack.Count > 0
                    )
                    {
                        Current.ExpressionStack.Peek().OnOperandEvaluated(context, value);
                    }
                }
                else
                {
                    // The bottom-most activation frame was popped and the
                    // corresponding thread terminated!

                    context.Thread.Terminate();
                }
            }
        }

        /// <summary>
        /// Expects a current frame. The search order is locals, instance members (checked against
        /// the method's class, or the instance's class when there is no method), static members of
        /// a class method's class, and then the globals in the bottom frame.
        /// </summary>
        internal ResolvedVariable ResolveVariable(NameSourceInterval name,
                                                  bool super)
        {
            ResolvedVariable rv;

            rv = Current.ResolveVariable(name, super);
            if (rv != null)
            {
                return rv;
            }

            if (Current.Instance != null)
            {
                rv = Current.Instance.ResolveVariable(name, super, Current.Method != null ? Current.Method.Class : Current.Instance.Class);
                if (rv != null)
                {
                    return rv;
                }
            }

            if (Current.Method != null && Current.Method is ClassMethod)
            {
                rv = Current.Method.Class.ResolveVariable(name);
                if (rv != null)
                {
                    // A non-static match here yields null without falling through to the globals.
                    return rv.IsStatic() ? rv : null;
                }
            }

            // Globals are searched only when the bottom frame is not bound to an instance.
            ActivationFrame global = stack.PeekBottom();
            if (global != null && global.Instance == null)
            {
                rv = global.ResolveVariable(name, false);
                if (rv != null)
                {
                    return rv;
                }
            }

            return null;
        }

        /// <summary>
        /// Resolves only inside a method running on an instance, and binds the found constructor to
        /// that same instance so it runs on the existing object.
        /// </summary>
        internal ResolvedConstructor ResolveConstructor(List<IExpression> parameters,
                                                        bool super)
        {
            if (
                Current != null &&
                Current.Method != null &&
                Current.Instance != null
            )
            {
                ResolvedConstructor rc =
                    Current.Method.Class.ResolveConstructor(parameters, super);
                if (rc != null)
                {
                    rc.Instance = Current.Instance;
                }

                return rc;
            }
            else
            {
                return null;
            }
        }

        internal ResolvedMethod ResolveMethod(NameSourceInterval name,
                                              List<IExpression> parameters,
                                              bool super)
        {
            if (Current != null)
            {
                if (Current.Instance != null)
                {
                    // An instance takes priority, and the super flag is passed on; in a class
                    // method without an instance, the lookup ignores super.
                    return Current.Instance.ResolveMethod(name, parameters, super);
                }
                else if (
                    Current.Method != null &&
                    Current.Method is ClassMethod
                )
                {
                    return Current.Method.Class.ResolveMethod(name, parameters, false);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        internal void PrintState(EContext context)
        {
            ExecutionConsole.I.WriteLine(
                "ActivationStack (" + stack.Count +
                " activation " + "frame".PluralEnding(stack.Count) +
                ")"
            );
            ExecutionConsole.I.IncIndent();

            // Stack enumeration runs from top to bottom, so the running frame is printed first.
            foreach (ActivationFrame frame in stack)
            {
                frame.PrintState(context);
            }

            ExecutionConsole.I.DecIndent();
        }

        internal TextFileInterval LastUserSourceLocation()
        {
            // ToArray puts the top frame first, so the location from the innermost frame that has
            // one wins; the result is null if no frame has one.
            ActivationFrame[] frames = stack.ToArray();

            TextFileInterval interval = null;

            for (int i = 0; i < frames.Length; ++i)
            {
                if (( interval = frames[i].LastUserSourceLocation() ) != null)
                {
                    break;
                }
            }

            return interval;
        }
    }
}
