/*
 * A variable that holds a reference to an array value, typed by the ArrayType it was created with.
 * It starts with a null reference value and is read and written through the base variable API.
 * When the variable is cleaned up, it also removes itself from the execution context's heap.
 */
using System;
using Interpreter.Execution;
using Interpreter.State.Types;
using Interpreter.State.Values;

namespace Interpreter.State.Variables
{
    internal class ArrayReferenceVariable : AbstractReferenceVariable
    {
        private IArrayReferenceValue referenceValue;
        private ArrayType arrayType;

        internal ArrayReferenceVariable(EContext context, ArrayType arrayType)
            : base(context)
        {
            this.arrayType = arrayType;
            // A new variable never holds a C# null; it holds a null reference value instead.
            this.referenceValue = new NullReferenceValue(context);
        }

        internal override void Cleanup(EContext context)
        {
            base.Cleanup(context);

            // Heap removal is skipped when the stored reference is a C# null or no context is
            // passed, but the base cleanup still runs.
            if (referenceValue != null && context != null)
            {
                context.Heap.RemoveReference(context, this);
            }
        }

        internal override State.Values.IValue GetValue(Execution.EContext context)
        {
            return referenceValue;
        }

        internal override void SetValue(Execution.EContext context, State.Values.IValue value)
        {
            // Any value that does not implement IArrayReferenceValue throws an
            // InvalidCastException here; a C# null passes the cast.
            referenceValue = (IArrayReferenceValue)value;
        }

        internal override Types.IType Type
        {
            get { return this.arrayType; }
        }
    }
}
