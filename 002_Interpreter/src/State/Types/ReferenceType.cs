/*
 * Wraps another type as a reference to it: equality compares the wrapped types, the text is the
 * wrapped type's text, and new variables for class targets are object reference variables.
 */
using System;
using Interpreter.CSharp;
using Interpreter.Execution;
using Interpreter.Objects;
using Interpreter.State.Variables;

namespace Interpreter.State.Types
{
    internal class ReferenceType : IType
    {
        private IType type;

        public ReferenceType(IType type)
        {
            this.type = type;
        }

        internal IType ReferencedType
        {
            get { return this.type; }
        }

        /// <summary>
        /// Two reference types are equal when their referenced types are equal; a null reference
        /// type also counts as equal.
        /// </summary>
        public bool Equals(IType other)
        {
            if (other is ReferenceType)
            {
                ReferenceType type = (ReferenceType) other;
                return this.type.Equals(type.type);
            }
            return other is NullReferenceType;
        }

        public Variable New(EContext context)
        {
            if (this.type is Class)
            {
                // The context and target class are handed to the new object reference variable.
                return new ObjectReferenceVariable(context, (Class) this.type);
            }
            throw new NotImplementedException();
        }

        public string Text
        {
            // A reference prints exactly as its referenced type does, with no added marker.
            get { return this.type.Text; }
        }
        public void ToSource(CSContext context)
        {
            throw new NotImplementedException();
        }
    }
}
