/*
 * A ResolvedMethod built from a Constructor, adding nothing of its own.
 */
using Interpreter.Objects;

namespace Interpreter.Methods
{
    internal class ResolvedConstructor : ResolvedMethod
    {
        internal ResolvedConstructor(Constructor constructor)
            : base(constructor)
        {
        }
    }
}
