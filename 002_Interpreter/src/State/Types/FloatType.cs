/*
 * Describes the "float" type as one shared instance backed by Single, defaulting to 0 and written
 * as "float" in source. Parsing goes through Single.Parse, which reads the current culture's
 * number format. Equality matches FloatType and also ErrorPseudoType.
 */
using System;
using Interpreter.Compilation.TypeChecking;
using Interpreter.State.Values;
using Interpreter.CSharp;

namespace Interpreter.State.Types {
	internal class FloatType : SymmetricalType {
		private FloatType() {
		}

		internal override Type BackingType {
			get { return typeof(Single); }
		}

		internal override Object DefaultBackingValue {
			get { return (Single)0; }
		}

		internal override ValueRangeIndex ValueRangeIndex {
			get {
				return ValueRangeIndex.Float;
			}
		}

		internal override Object ParseToPrimitive(String s) {
			return Single.Parse(s);
		}

		public override String Text {
			get { return "float"; }
		}

		public override Boolean Equals(IType other) {
			return other is FloatType || other is ErrorPseudoType;
		}

		public override void ToSource(CSContext context) {
			context.Write("float");
		}

		public static readonly FloatType Type = new FloatType();
	}
}
