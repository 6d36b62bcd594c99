/*
 * Describes the language's double type as a singleton backed by System.Double, defaulting to 0.0
 * and written as "double" in C# output.
 */
using System;
using Interpreter.Compilation;
using Interpreter.Compilation.Events;
using Interpreter.CSharp;
using Interpreter.State.Values;
using Interpreter.Compilation.TypeChecking;

namespace Interpreter.State.Types
{
	internal class DoubleType : SymmetricalType
	{
		public static readonly DoubleType Type = new DoubleType();

		private DoubleType()
		{
		}

		internal override Type BackingType
		{
			get
			{
				return typeof(double);
			}
		}

		internal override object DefaultBackingValue
		{
			get
			{
				return 0.0;
			}
		}

		internal override ValueRangeIndex ValueRangeIndex
		{
			get
			{
				return ValueRangeIndex.Double;
			}
		}

		internal override object ParseToPrimitive(string s)
		{
			// double.Parse uses the current thread's culture, so the accepted decimal separator
			// depends on it; text such as "abc" throws FormatException.
			return double.Parse(s);
		}

		public override string Text
		{
			get
			{
				return "double";
			}
		}

		public override bool Equals(IType other)
		{
			// ErrorPseudoType also counts as equal, so an operand that already failed type
			// checking matches double.
			return other is DoubleType || other is ErrorPseudoType;
		}

		public override void ToSource(CSContext context)
		{
			context.Write("double");
		}
    }
}
