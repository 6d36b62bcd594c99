/*
 * Describes the "ulong" type as one shared instance backed by UInt64, defaulting to 0 and written
 * as "ulong" in source. Parsing uses UInt64.Parse, so "-1" or anything above 18446744073709551615
 * throws an OverflowException. Equality matches ULongType and also ErrorPseudoType.
 */
using System;
using Interpreter.Compilation.TypeChecking;
using Interpreter.State.Values;
using Interpreter.CSharp;

namespace Interpreter.State.Types {
	internal class ULongType : ASymmetricalType {
		private ULongType() {
		}

		internal override Type BackingType {
			get { return typeof(UInt64); }
		}

		internal override Object DefaultBackingValue {
			get {
				return (ulong)0;
			}
		}

		internal override ValueRangeIndex ValueRangeIndex {
			get {
				return ValueRangeIndex.ULong;
			}
		}

		internal override Object ParseToPrimitive(String s) {
			return UInt64.Parse(s);
		}

		public override String Text {
			get {
				return "ulong";
			}
		}

		public override Boolean Equals(IType other) {
			return other is ULongType || other is ErrorPseudoType;
		}

		public override void ToSource(CSContext context) {
			context.Write("ulong");
		}

		public static readonly ULongType Type = new ULongType();
	}
}
