/*
 * Singleton descriptor of the interpreter's decimal type, backed by System.Decimal. It supplies
 * the default value, parsing, the C# name and the range index. Its equality also accepts
 * ErrorPseudoType.
 */
using System;

using Interpreter.CSharp;
using Interpreter.Compilation.TypeChecking;
using Interpreter.State.Values;

namespace Interpreter.State.Types {
    internal class DecimalType : SymmetricalType {
        public static readonly DecimalType Type = new DecimalType();

        private DecimalType() { }

        internal override Type BackingType { get { return typeof(decimal); } }

        /// <summary>
        /// This is zero with scale 1, that is 0.0m. It equals 0m but prints as "0.0".
        /// </summary>
        internal override object DefaultBackingValue { get { return new decimal(0, 0, 0, false, 1); } }

        internal override ValueRangeIndex ValueRangeIndex { get { return ValueRangeIndex.Decimal; } }

        internal override object ParseToPrimitive(string s) {
            // decimal.Parse uses the current culture and throws FormatException or
            // OverflowException on bad input.
            return decimal.Parse(s);
        }

        public override string Text { get { return "decimal"; } }

        public override bool Equals(IType other) {
            return other is DecimalType || other is ErrorPseudoType;
        }

        public override void ToSource(CSContext context) {
            context.Write("decimal");
        }
    }
}
