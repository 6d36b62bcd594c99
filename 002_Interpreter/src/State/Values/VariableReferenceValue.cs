/*
 * Wraps a Variable as a value so the variable itself, not its contents, can be handed around.
 * Value returns the Variable, Type wraps the variable's type in a ReferenceType on each read, and
 * ToSource has no C# form and throws NotSupportedException.
 */
using System;
using Interpreter.CSharp;
using Interpreter.State.Variables;
using Interpreter.State.Types;

namespace Interpreter.State.Values
{
    internal   class    VariableReferenceValue : IVariableReferenceValue, IReferenceValue, IValue
    {
        internal VariableReferenceValue(Variable value)
        {
            this.value = value;
        }
        public object  Value
        {
            get { return value; }
        }
        public IType   Type
        {
            get { return new ReferenceType(value.Type); }
        }
        public void ToSource(CSContext context)
        {
            throw new NotSupportedException();
        }
        private Variable value;
    }
}
