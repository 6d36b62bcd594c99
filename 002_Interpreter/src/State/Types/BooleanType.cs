/*
 * Describes the language's boolean type as one shared instance, tying it to the .NET bool for
 * runtime values, for parsing literal text and for the C# source emitted from a program.
 */
using System;
using Interpreter.Compilation.TypeChecking;
using Interpreter.CSharp;

namespace Interpreter.State.Types
{
    /// <summary>
    /// This is the type of boolean expression
    /// </summary>
    internal class BooleanType : PrimitiveType
    {
        /// <summary>The one and only instance of BooleanType</summary>
        public static readonly BooleanType Type = new BooleanType();

        /// <summary>
        /// The constructor is private, so the static Type field is the only instance.
        /// </summary>
        private BooleanType()
        {
        }

        #region InternalProperties

        internal override Type BackingType
        {
            get { return typeof(bool); }
        }

        internal override Object DefaultBackingValue
        {
            // This value does not impact the interpretation
            get { return false; }
        }

        #endregion

        #region IType Members

        internal override Object ParseToPrimitive(String s)
        {
            // Boolean.Parse accepts "true" or "false" in any letter case, with surrounding
            // whitespace allowed; any other text throws a FormatException.
            return Boolean.Parse(s);
        }

        public override String Text
        {
            get { return "boolean"; }
        }

        #endregion
        
        #region IEquatable<IType> Members

        public override bool Equals(IType other)
        {
            // Any ErrorPseudoType also compares equal here, as well as another BooleanType.
            return other is BooleanType || other is ErrorPseudoType;
        }

        #endregion

        #region ICsEmittable Members

        public override void ToSource(CSContext context)
        {
            context.Write("bool");
        }

        #endregion
    }
}
