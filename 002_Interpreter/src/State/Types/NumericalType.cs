/*
 * Numerical types also report which value range index they use.
 */
namespace Interpreter.State.Types
{
    abstract class NumericalType : PrimitiveType
    {
        internal abstract ValueRangeIndex ValueRangeIndex { get; }
    }
}
