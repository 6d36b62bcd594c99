/*
 * Describes the interpreter's char type as one shared instance, backed by the CLR char. It
 * defaults to the zero character, parses text with Char.Parse and is written to C# as "char".
 */
using System;
using Interpreter.Compilation.TypeChecking;
using Common;
using Interpreter.Execution;
using Interpreter.State.Variables;
using Interpreter.State.Values;
using Interpreter.CSharp;

namespace Interpreter.State.Types
{
    class CharacterType : ASymmetricalType
    {
        /// <summary>
        /// The private constructor makes this the only instance, so reference comparisons against
        /// CharacterType.Type hold.
        /// </summary>
        public static readonly CharacterType Type = new CharacterType();

        private CharacterType()
            : base()
        {
        }

        internal override System.Type BackingType
        {
            get { return typeof(char); }
        }

        internal override object DefaultBackingValue
        {
            get { return (char)0; }
        }

        internal override ValueRangeIndex ValueRangeIndex
        {
            get { return ValueRangeIndex.Char; }
        }

        internal override object ParseToPrimitive(string s)
        {
            return Char.Parse(s);
        }

        public override string Text
        {
            get { return "char"; }
        }

        public override bool Equals(IType other)
        {
            // Also equal to ErrorPseudoType, so an expression already typed as an error passes
            // comparisons against char.
            return other is CharacterType || other is ErrorPseudoType;
        }

        public override void ToSource(CSContext context)
        {
            context.Write("char");
        }
    }
}
