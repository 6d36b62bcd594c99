/*
 * Singleton descriptor of the interpreter's uint type, a 32-bit unsigned value from 0 to
 * 4294967295. It supplies the default value, parsing and the C# name. Its equality also accepts
 * ErrorPseudoType.
 */
using System;

using Interpreter.CSharp;
using Interpreter.Compilation.TypeChecking;
using Interpreter.State.Values;

namespace Interpreter.State.Types {
    internal class UIntegerType : ASymmetricalType {
        public static readonly UIntegerType Type = new UIntegerType();

        private UIntegerType() { }

        internal override Type BackingType { get { return typeof(uint); } }

        /// <summary>
        /// Boxed as uint, which the (uint) unboxing in OperatorUtils needs; a boxed int 0 would
        /// fail that cast.
        /// </summary>
        internal override object DefaultBackingValue { get { return (uint)0; } }

        internal override ValueRangeIndex ValueRangeIndex { get { return ValueRangeIndex.UInteger; } }

        internal override object ParseToPrimitive(string s) {
            // Both "-1" and "4294967296" throw OverflowException.
            return uint.Parse(s);
        }

        public override string Text { get { return "uint"; } }

        public override bool Equals(IType other) {
            return other is UIntegerType || other is ErrorPseudoType;
        }

        public override void ToSource(CSContext context) {
            context.Write("uint");
        }
    }
}
