/*
 * Singleton describing the interpreted short type. It is backed by System.Int16 with default 0,
 * parsed with short.Parse, written as `short` in C#, and equal to itself or to the error
 * pseudo-type.
 */
using Interpreter.CSharp;
using Interpreter.Compilation.TypeChecking;
using Interpreter.State.Values;
using System;

namespace Interpreter.State.Types
{
    internal class ShortType : SymmetricalType
    {
        /// <summary>
        /// The only instance; the private constructor prevents others, so code tests for this type
        /// with `is ShortType`.
        /// </summary>
        public static readonly ShortType Type = new ShortType();

        private ShortType()
        {
        }

        internal override Type BackingType
        {
            get { return typeof(short); }
        }

        internal override object DefaultBackingValue
        {
            get { return default(short); }
        }

        internal override ValueRangeIndex ValueRangeIndex
        {
            get
            {
                return ValueRangeIndex.Short;
            }
        }

        internal override object ParseToPrimitive(string s)
        {
            // short.Parse throws FormatException for non-numeric text and OverflowException
            // outside -32768..32767, e.g. for "40000".
            return short.Parse(s);
        }

        public override string Text
        {
            get { return "short"; }
        }

        public override bool Equals(IType other)
        {
            // Also returns true for ErrorPseudoType, so a comparison against an already erroneous
            // expression's type succeeds.
            return other is ShortType || (other is ErrorPseudoType);
        }

        public override void ToSource(CSContext context)
        {
            context.Write("short");
        }
    }
}
