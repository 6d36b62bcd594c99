/*
 * Wraps a NativeMethodImplementation as a callable method that starts out global, nameless and
 * returning void. Its parameter types are appended in order through AddNamelessFormalParameter.
 * InvokeImmediately converts primitive arguments to those declared types before handing them to
 * the implementation, and no C# source is written for it.
 */
using System;
using System.Collections.Generic;

using Common;

using Interpreter.CSharp;
using Interpreter.Execution;
using Interpreter.Expressions;
using Interpreter.Objects;
using Interpreter.State;
using Interpreter.State.Types;
using Interpreter.State.Values;
using Interpreter.Methods;

namespace Interpreter.Native
{
    internal class NativeMethod: AbstractMethod
    {
        private NativeMethodImplementation implementation;

        internal string ClassName { get; set; }

        internal NativeMethod(NativeMethodImplementation implementation)
        {
            this.implementation = implementation;
            this.Name = null;
            this.ClassName = null;
            this.IsGlobal = true;
            this.ReturnType = VoidType.Type;
        }

        /// <summary>
        /// Returns this so several parameters can be chained; the call order fixes each parameter's
        /// position.
        /// </summary>
        internal NativeMethod AddNamelessFormalParameter(IType type)
        {
            formalParameters.Add(new FormalParameter(type));
            return this;
        }

        internal virtual IValue InvokeImmediately(EContext context, List<IValue> parameters)
        {
            // The implementations unbox their arguments, so each takes its declared primitive type.
            for (int i = 0; i < parameters.Count; i++)
            {
                // Arguments are converted in place, so the caller's list also sees the cast
                // values. The list must have no more entries than there are formal parameters.
                if (formalParameters[i].Type is PrimitiveType)
                {
                    parameters[i] = TypeUtils.CastValue(formalParameters[i].Type, parameters[i]);
                }
            }
            return implementation.InvokeImmediately(context, parameters);
        }

        internal override void ToSource(CSContext context)
        {
        }
    }
}
