/*
 * Represents the type of the null literal as one shared instance. It matches itself, any class
 * type and the error pseudo-type, and it cannot create a variable.
 */
using System;
using Interpreter.Execution;
using Interpreter.State.Variables;
using Interpreter.CSharp;
using Interpreter.Compilation.TypeChecking;
using Interpreter.Objects;

namespace Interpreter.State.Types
{
    class NullReferenceType : IType
    {
        /// <summary>
        /// The private constructor makes this the only instance.
        /// </summary>
        public static readonly NullReferenceType Type = new NullReferenceType();

        private NullReferenceType()
        {
        }

        public bool Equals(IType other)
        {
            // Array types are not listed, so null matches them only through ArrayType's own
            // Equals.
            return other is NullReferenceType || other is Class || other is ErrorPseudoType;
        }

        public Variable New(EContext context) {
            // No variable can have the null type, so asking for one throws.
            throw new NotSupportedException();
        }

        public string Text
        {
            get { return "null"; }
        }

        public void ToSource(CSContext context)
        {
            context.Write("null");
        }
    }
}
