/*
 * Adds no members; groups numerical types such as char.
 */
namespace Interpreter.State.Types
{
    abstract class ASymmetricalType : NumericalType
    {
    }
}
