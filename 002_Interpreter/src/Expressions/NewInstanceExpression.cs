/*
 * Implements `new C(args)`: parsing the class name and argument list, type checking, step-by-step
 * evaluation, and C# output. The class is unknown while parsing, so a type resolver is requested
 * and later supplies it through SetClass. Evaluation moves through NewInstanceState in order. It
 * evaluates each argument, makes sure the class is loaded, creates and initializes the instance,
 * and repeats pre-constructor initialization until that reports completion. It then resolves and
 * calls the constructor. A native constructor returns the new reference in the same pass; an
 * interpreted one returns it on a later pass in the CalledConstructor state.
 */
using Interpreter.Compilation;
using Interpreter.Compilation.Events;
using Interpreter.CSharp;
using Interpreter.Execution;
using Interpreter.Methods;
using Interpreter.Native;
using Interpreter.Objects;
using Interpreter.Parsing;
using Interpreter.Resolving;
using Interpreter.State.Types;
using Interpreter.State.Values;
using Interpreter.Tokens;
using System;
using System.Collections.Generic;
using Common;
using Common.Documents;

namespace Interpreter.Expressions
{
    internal class NewInstanceExpression : AbstractExpression
    {
        /// <summary>
        /// Null until the type resolver calls SetClass; every later phase dereferences it.
        /// </summary>
        private Class theClass;
        /// <summary>
        /// Holds only the non-empty arguments; empty slots are reported during parsing and left
        /// out.
        /// </summary>
        private List<IExpression> parameterExpressions;

        internal NewInstanceExpression()
        {
            theClass = null;
            parameterExpressions = new List<IExpression>();
        }

        internal void SetClass(IType type)
        {
            // The cast throws InvalidCastException if the resolved type is not a Class.
            theClass = (Class)type;
        }

        public override void Initialize(EContext context)
        {
            // Installs the phase-tracking state, so Evaluate can cast GetState's result to
            // NewInstanceExpressionState.
            SetState(context, new NewInstanceExpressionState());
        }

        public override void Evaluate(EContext context)
        {
            NewInstanceExpressionState state = (NewInstanceExpressionState)GetState(context);
            switch (state.Value)
            {
                case NewInstanceState.PreInstance:
                    // Arguments are evaluated left to right, one per pass, and their results land
                    // in state[i].
                    if (state.EvaluatingExpressionNumber < parameterExpressions.Count)
                    {
                        context.ExpressionStack.Push(context,
                            parameterExpressions[state.EvaluatingExpressionNumber]);
                    }
                    else
                    {
                        // Once all arguments are done, an unloaded class is loaded by pushing a
                        // LiteralClassExpression for it. The phase stays PreInstance, so the next
                        // pass tests IsLoaded again.
                        if (!theClass.IsLoaded)
                        {
                            context.ExpressionStack.Push(context, new LiteralClassExpression(theClass));
                        }
                        else
                        {
                            // Creates and initializes the instance, then advances the phase;
                            // nothing is pushed in this pass.
                            state.Instance = new Instance(context, theClass);
                            state.Instance.Initialize(context);
                            state.Value = NewInstanceState.InitInstance;
                        }
                    }
                    break;
                case NewInstanceState.InitInstance:
                    // The phase advances only when this returns true; otherwise the same call is
                    // made again on the next pass.
                    if (state.Instance.PreConstructorInitialize(context))
                    {
                        state.Value = NewInstanceState.PreConstructor;
                    }
                    break;
                case NewInstanceState.PreConstructor:
                    // The constructor is resolved from the argument expressions; a null result
                    // throws a plain Exception rather than a RuntimeError.
                    ResolvedMethod resolvedMethod = theClass.ResolveConstructor(parameterExpressions, false);
                    if (resolvedMethod == null)
                    {
                        throw new Exception("Could not resolve constructor for class " + theClass.Name.Text);
                    }
                    if (resolvedMethod.Method.IsNative)
                    {
                        // A native constructor is replaced by the matching entry from
                        // GlobalNativeMethods, looked up by its declaring class and the argument
                        // expressions.
                        resolvedMethod = GlobalNativeMethods.I.ResolveConstructor(resolvedMethod.Method.Class, parameterExpressions);
                    }
                    List<IValue> pvals = new List<IValue>();
                    // Argument values come from state[0..n-1] in written order; for `new P(1, 2)`
                    // pvals is [1, 2].
                    for (int i = 0; i < parameterExpressions.Count; i++)
                    {
                        pvals.Add((IValue)state[i]);
                    }

                    if (resolvedMethod.Method is NativeMethod)
                    {
                        // A native constructor is dispatched directly, and the new reference is
                        // returned in this same pass.
                        GlobalNativeMethods.I.DispatchNativeMethod(context, state.Instance, resolvedMethod.Method, pvals);
                        ReturnValueToExpression(context, new ObjectReferenceValue(state.Instance));
                    }
                    else
                    {
                        // Starts the interpreted constructor on the new instance. The reference is
                        // returned when Evaluate runs again in the CalledConstructor state.
                        resolvedMethod.Method.Invoke(context, state.Instance, pvals);
                    }
                    state.Value = NewInstanceState.CalledConstructor;
                    break;
                case NewInstanceState.CalledConstructor:
                    ReturnValueToExpression(context, new ObjectReferenceValue(state.Instance));
                    break;
            }
        }

        /// <summary>
        /// Phases in the order Evaluate moves through them; none is skipped or revisited.
        /// </summary>
        private enum NewInstanceState
        {
            PreInstance,
            InitInstance,
            PreConstructor,
            CalledConstructor,
        }

        /// <summary>
        /// Per-evaluation state. It adds the created instance and the current phase to the argument
        /// results that ExpressionState already holds.
        /// </summary>
        private class NewInstanceExpressionState : ExpressionState
        {
            private Instance instance;
            private NewInstanceState value;

            internal NewInstanceExpressionState()
            {
                instance = null;
                value = NewInstanceState.PreInstance;
            }

            internal Instance Instance
            {
                get
                {
                    return instance;
                }
                set
                {
                    instance = value;
                }
            }

            internal NewInstanceState Value
            {
                get
                {
                    return value;
                }
                set
                {
                    this.value = value;
                }
            }
        }

        protected override IType TypeCheckHook(CContext context)
        {
            // All arguments are checked before any of them is inspected, so the type of each is
            // known below.
            AbstractExpression.TypeCheck(context, parameterExpressions);
            foreach (IExpression parameterExpression in parameterExpressions)
            {
                // A bare class name used as an argument, as in `new P(String)`, parses as a
                // LiteralClassExpression and is rejected.
                if (parameterExpression is LiteralClassExpression)
                {
                    Error error = new Error(
                        ErrorId.ClassNameIsNotLegalParameter,
                        parameterExpression.SourceInterval);
                    error.AddDetail(((LiteralClassExpression)parameterExpression).ClassName.Text);
                    context.AddEvent(error);
                }
            }
            // The resolution error and the abstract-class error are independent, so both can be
            // reported. The expression's type is the class either way, so checking of the
            // enclosing code continues.
            if (theClass.ResolveConstructor(parameterExpressions, false) == null)
            {
                context.AddEvent(new Error(
                    ErrorId.CannotResolveConstructor,
                    SourceInterval));
            }
            if (theClass.IsAbstract)
            {
                Error error = new Error(
                    ErrorId.CannotInstantiateAbstractClass,
                    SourceInterval);
                error.AddDetail(theClass.Name.Text);
                context.AddEvent(error);
            }
            return theClass;
        }

        internal void FromTokens(SourceTokenIterator iterator, CContext context)
        {
            // SetClass is handed over as the callback that receives the class once the type name
            // is resolved.
            ParserUtils.RequestTypeResolver(context, iterator, new SetTypeDelegate(SetClass));
            ExpressionTokensList actualParameters = ParserUtils.ParseExpressionList(
                context, iterator, false,
                "(", ")", ",");
            // A null list means the parenthesised argument list could not be parsed at all.
            if (actualParameters == null)
            {
                context.AddEventAndAbort(
                    new Error(
                        ErrorId.ErrorInParmeterList,
                        iterator.CurrentTextInterval));
            }
            for (int i = 0; i < actualParameters.Count; i++)
            {
                var actualParameter = actualParameters[i];
                // An empty slot, as in `new P(1, , 2)`, reports MissingActualParameter and adds no
                // expression.
                if (actualParameter.Count > 0)
                {
                    SourceTokenIterator actualParameterIterator = new SourceTokenIterator();
                    actualParameterIterator.FromTokens(actualParameter);
                    parameterExpressions.Add(
                        ParserUtils.ExpressionFromTokens(context, actualParameterIterator));
                }
                else
                {
                    TextFileInterval errorInterval;
                    // The error points at the delimiter with the same index. When i is past the
                    // recorded delimiters, the last recorded one is used.
                    if (i < actualParameters.DelimiterLocations.Count)
                    {
                        errorInterval = actualParameters.DelimiterLocations[i];
                    }
                    else
                    {
                        errorInterval = actualParameters.DelimiterLocations.Last();
                    }
                    context.AddEvent(new Error(
                        ErrorId.MissingActualParameter,
                        errorInterval));
                }
            }
        }

        public override void ToSource(CSContext context)
        {
            context.Write("new ");
            context.WriteClassName(theClass.Name);
            // Arguments are joined with ", " and no trailing separator: two arguments give `new P(
            // a, b )`, none give `new P()`.
            if (parameterExpressions.Count > 0)
            {
                context.Write("( ");
                for (int i = 0; i < parameterExpressions.Count; i++)
                {
                    parameterExpressions[i].ToSource(context);
                    if (i < parameterExpressions.Count - 1)
                    {
                        context.Write(", ");
                    }
                }
                context.Write(" )");
            }
            else
            {
                context.Write("()");
            }
        }
    }
}
