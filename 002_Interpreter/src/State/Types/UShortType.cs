/*
 * Describes the unsigned 16-bit integer type as a single shared instance. Values are backed by the
 * CLR ushort with a default of 0, and text is parsed with ushort.Parse. The type compares equal to
 * itself and to the error type.
 */
using System;
using Interpreter.CSharp;

namespace Interpreter.State.Types
{
    internal class UShortType : ASymmetricalType
    {
        public static readonly UShortType Type = new UShortType();

        private UShortType()
        {
        }
        
        internal override Type BackingType
        {
            get
            {
                return typeof(ushort);
            }
        }

        internal override object DefaultBackingValue
        {
            get
            {
                return (ushort)0;
            }
        }

        internal override ValueRangeIndex ValueRangeIndex
        {
            get
            {
                return ValueRangeIndex.UShort;
            }
        }

        internal override object ParseToPrimitive(string s)
        {
            // ushort.Parse throws on invalid text. For example, "70000" is outside 0 to 65535 and
            // throws an OverflowException.
            return ushort.Parse(s);
        }

        public override string Text
        {
            get
            {
                return "ushort";
            }
        }

        public override bool Equals(IType other)
        {
            // Accepting the error type means an expression that already failed its type check
            // matches here and raises no second error.
            return other is UShortType || other is Compilation.TypeChecking.ErrorPseudoType;
        }

        public override void ToSource(CSContext context)
        {
            context.Write("ushort");
        }
    }
}
