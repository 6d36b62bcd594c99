/*
 * Describes the language's "byte" type as a single shared instance backed by a signed SByte, so it
 * is written as "sbyte" in C# source. Parsing uses SByte.Parse, which limits values to -128
 * through 127, so "200" throws an OverflowException. It also counts as equal to ErrorPseudoType.
 */
using System;
using Interpreter.State.Values;
using Interpreter.Compilation.TypeChecking;
using Interpreter.CSharp;

namespace Interpreter.State.Types {
	internal class ByteType : SymmetricalType {
		private ByteType() {
		}

		internal override Type BackingType {
			get { return typeof(SByte); }
		}

		internal override Object DefaultBackingValue {
			get {
				return (sbyte)0;
			}
		}

		internal override ValueRangeIndex ValueRangeIndex {
			get {
				return ValueRangeIndex.Byte;
			}
		}

		internal override Object ParseToPrimitive(String s) {
			return SByte.Parse(s);
		}

		public override String Text {
			get {
				return "byte";
			}
		}

		public override Boolean Equals(IType other) {
			return other is ByteType || other is ErrorPseudoType;
		}

		public override void ToSource(CSContext context) {
			context.Write("sbyte");
		}

		public static readonly ByteType Type = new ByteType();
	}
}
