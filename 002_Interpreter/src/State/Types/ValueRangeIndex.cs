/*
 * Numeric kinds, with a separator member placed between the integral group and the floating-point
 * group.
 */
namespace Interpreter.State.Types
{
	internal enum ValueRangeIndex
	{
		Byte,
		UByte,

		Short,
		Char,
		UShort,

		Integer,
		UInteger,

		Long,
		ULong,

		IntegerFloatDelimiter,

		Float,
		Double,
		Decimal,
	}
}
