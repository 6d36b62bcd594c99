/*
 * Stores a reference to an instance of a given class, starting as a null reference. The variable's
 * type is that class. Cleanup unregisters the id and removes the heap reference when a reference
 * is held.
 */
using Interpreter.State.Types;
using Interpreter.State.Values;
using Interpreter.Execution;
using Interpreter.Objects;
using Interpreter.Consoles;

namespace Interpreter.State.Variables
{
    internal class ObjectReferenceVariable : AbstractReferenceVariable
    {
        Class theClass;

        private IObjectReferenceValue referenceValue;

        internal ObjectReferenceVariable(EContext context, Class theClass) : base(context)
        {
            this.theClass = theClass;
            // Each new variable holds a null reference until SetValue is called.
            referenceValue = new NullReferenceValue(context);
        }

        internal override void Cleanup(EContext context)
        {
            base.Cleanup(context);

            // The heap reference is removed only when a reference is held and a context is given.
            if (referenceValue.Value != null && context != null)
            {
                context.Heap.RemoveReference(context, this);
            }
        }

        internal override IType Type
        {
            get
            {
                return theClass;
            }
        }
        
        internal override IValue GetValue(EContext context)
        {
            return referenceValue;
        }
        
        internal override void SetValue(EContext context, IValue value)
        {
            // The cast throws an InvalidCastException for any value that is not an object
            // reference value.
            referenceValue = (IObjectReferenceValue)value;
        }

    }
}
