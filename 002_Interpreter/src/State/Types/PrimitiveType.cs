/*
 * Base for primitive types. Each subclass supplies its CLR backing type, default value, text
 * parser, name and C# emission, while this class builds values from text and creates variables.
 */
using System;
using Interpreter.State.Values;
using Interpreter.Execution;
using Interpreter.State.Variables;
using Common;
using Interpreter.CSharp;

namespace Interpreter.State.Types
{
    abstract class PrimitiveType : IType
    {
        internal abstract Type BackingType { get; }

        internal abstract object DefaultBackingValue { get; }

        internal PrimitiveValue Parse(String s)
        {
            // Parses through the subclass, then wraps the result with this type.
            return PrimitiveValue.Create(this, ParseToPrimitive(s));
        }

        internal abstract object ParseToPrimitive(String s);

        public Variable New(EContext context)
        {
            return new PrimitiveVariable(context, this);
        }

        public abstract bool Equals(IType other);

        public abstract string Text { get; }

        public abstract void ToSource(CSContext context);
    }
}
