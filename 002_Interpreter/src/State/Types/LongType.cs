/*
 * Describes the language's long type as a singleton backed by System.Int64, defaulting to 0L and
 * written as "long" in C# output.
 */
using Interpreter.Compilation;
using Interpreter.Compilation.Events;
using Interpreter.CSharp;
using Interpreter.State.Values;
using System;
using Interpreter.Compilation.TypeChecking;

namespace Interpreter.State.Types
{
	internal class LongType : SymmetricalType
	{
		public static readonly LongType Type = new LongType();

		private LongType()
		{
		}

		internal override Type BackingType
		{
			get
			{
				return typeof(long);
			}
		}

		internal override object DefaultBackingValue
		{
			get
			{
				return 0L;
			}
		}

		internal override ValueRangeIndex ValueRangeIndex
		{
			get
			{
				return ValueRangeIndex.Long;
			}
		}

		internal override object ParseToPrimitive(string s)
		{
			// long.Parse throws OverflowException outside the Int64 range, for example on
			// "9223372036854775808", one past long.MaxValue.
			return long.Parse(s);
		}

		public override string Text
		{
			get
			{
				return "long";
			}
		}

		public override bool Equals(IType other)
		{
			// As in DoubleType, ErrorPseudoType is also treated as equal.
			return other is LongType || other is ErrorPseudoType;
		}

		public override void ToSource(CSContext context)
		{
			context.Write("long");
		}
	}
}
