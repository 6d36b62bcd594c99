/*
 * Describes an array type as an element type plus a count of dimensions. It compares array types,
 * creates array variables, and gives two text forms: Text writes one "[]" per dimension, while
 * ToSource writes a single bracket with commas between dimensions.
 */
using System;
using System.Linq;
using System.Text;
using Interpreter.Execution;
using Interpreter.Compilation.TypeChecking;
using Interpreter.State.Variables;
using Interpreter.CSharp;
using Common;

namespace Interpreter.State.Types
{
    class ArrayType : IType
    {
        IType elementType;
        int dimensions;

        /// <summary>
        /// Wrapping an array type adds a dimension rather than nesting: from int[] (dimensions 1)
        /// this gives element int with dimensions 2.
        /// </summary>
        internal ArrayType(IType other)
        {
            if (other is ArrayType)
            {
                ArrayType a = (ArrayType)other;
                this.elementType = a.elementType;
                this.dimensions = a.dimensions + 1;
            }
            else
            {
                this.elementType = other;
                this.dimensions = 1;
            }
        }

        internal ArrayType(IType elementType, int dimensions)
        {
            this.elementType = elementType;
            this.dimensions = dimensions;
        }

        internal IType ElementType
        {
            get { return this.elementType; }
        }

        internal int Dimensions
        {
            get { return this.dimensions; }
        }

        public bool Equals(IType other)
        {
            if (other is ArrayType)
            {
                ArrayType a = (ArrayType)other;
                // The other type's element may also be the null type, so an array literal with
                // null elements matches any element type of the same dimension count.
                return (this.elementType.Equals(a.elementType) || a.elementType is NullReferenceType) && dimensions == a.dimensions;
            }
            // A non-array type matches only the error pseudo-type.
            return other is ErrorPseudoType;
        }

        public Variable New(EContext context) {
            return new ArrayReferenceVariable(context, this);
        }

        public string Text
        {
            get {
                StringBuilder text = new StringBuilder();
                text.Append(elementType.Text);
                // For element int with dimensions 3, this gives "int[][][]".
                text.Append(Common.Text.CreateSequence("[]", dimensions));
                return text.ToString();
            }
        }

        public void ToSource(CSContext context)
        {
            elementType.ToSource(context);
            context.Write("[");
            // dimensions minus one commas, so dimensions 3 writes "[,,]" after the element type,
            // and dimensions 1 writes "[]".
            context.Write(Common.Text.CreateSequence(",", dimensions - 1));
            context.Write("]");
        }
    }
}
