/*
 * Marks a Method as per-instance; Method.ToSource makes it virtual or override.
 */
using Interpreter.Objects;

namespace Interpreter.Methods
{
    internal class InstanceMethod : Method
    {
        public InstanceMethod(Class theClass)
            : base(theClass)
        {
        }
    }
}
