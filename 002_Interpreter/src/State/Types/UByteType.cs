/*
 * Describes the language's unsigned byte type as one shared instance, backed by the .NET byte,
 * with its own value-range index, its parser and the C# keyword it emits.
 */
using System;
using Interpreter.Compilation.TypeChecking;
using Interpreter.CSharp;

namespace Interpreter.State.Types
{
    internal class UByteType : ASymmetricalType
    {
        public static readonly UByteType Type = new UByteType();

        private UByteType()
        {
        }

        #region InternalProperties

        internal override Type BackingType
        {
            get { return typeof(byte); }
        }

        internal override Object DefaultBackingValue
        {
            // The zero is cast to byte so the boxed default is a byte; a boxed int could not be
            // unboxed straight to byte.
            get { return (byte)0; }
        }

        internal override ValueRangeIndex ValueRangeIndex
        {
            get { return ValueRangeIndex.UByte; }
        }

        #endregion

        internal override Object ParseToPrimitive(String s)
        {
            // Byte.Parse accepts only 0 to 255; text outside that range throws an
            // OverflowException, and non-numeric text throws a FormatException.
            return Byte.Parse(s);
        }

        public override String Text
        {
            get { return "ubyte"; }
        }

        #region IEquatable<IType> Members

        public override bool Equals(IType other)
        {
            return other is UByteType || other is ErrorPseudoType;
        }

        #endregion

        #region ICsEmittable Members

        public override void ToSource(CSContext context)
        {
            // The language's name for this type is "ubyte", but the emitted C# name is "byte".
            context.Write("byte");
        }

        #endregion
    }
}
