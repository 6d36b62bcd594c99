/*
 * Run-time array value. Each element is a Variable, and nested dimensions are built recursively as
 * arrays of ArrayReferenceVariables. Every array is registered with IdBase and paired with an
 * ArrayAsClass instance that points back to it. Initialize fills the elements and adds the array
 * to the heap. Lookups walk the nesting one index per level, and the array cannot be written as
 * source.
 */
using System;
using System.Collections.Generic;
using Interpreter.Compilation;
using Interpreter.Execution;
using Interpreter.Objects;
using Interpreter.State.Types;
using Interpreter.State.Variables;
using Common;
using Common.Services;
using Interpreter.CSharp;

namespace Interpreter.State.Values
{
    internal class ArrayReferenceValue : IArrayReferenceValue, IdOwner
    {
        private Variable[] elementArray;
        private ArrayType type;
        private Instance arrayAsInstance;
        private long id;

        /// <summary>
        /// The instance stores this array under the key "ArrayReferenceValue" in its NativeState,
        /// so code holding the instance can get back to the array.
        /// </summary>
        private ArrayReferenceValue(EContext context)
        {
            context.IdBase.Register(this);
            arrayAsInstance = ClassUtils.CreateObject(context, ServiceLocator.I.Get<ArrayAsClass>(), new object[0]);
            arrayAsInstance.NativeState["ArrayReferenceValue"] = this;
        }

        /// <summary>
        /// Builds a one-dimensional array: new int[10] gives ten variables from the element type's
        /// New.
        /// </summary>
        internal ArrayReferenceValue(EContext context, IType elementType, int length) : this(context)
        {
            // new int[10]
            var sizes = new List<int>();
            sizes.Add(length);
            Initialize(context, elementType, new List<int>(sizes));
            type = new ArrayType(elementType, 1);
        }

        internal ArrayReferenceValue(EContext context, ArrayType arrayType, int length)
            : this(context)
        {
            // Array array = new Array[10]
            List<int> sizes = new List<int>();
            sizes.Add(length);
            // For an array type of d dimensions, the ten elements are variables created from the
            // (d-1)-dimensional array type.
            Initialize(context, new ArrayType(arrayType.ElementType, arrayType.Dimensions - 1), new List<int>(sizes));
            type = arrayType;
        }

        internal ArrayReferenceValue(EContext context, IType elementType, List<int> sizes)
            : this(context)
        {
            // The list is copied because Initialize removes its first entry, so the caller's list
            // is left as it was.
            Initialize(context, elementType, new List<int>(sizes));
            type = new ArrayType(elementType, sizes.Count);
        }

        internal Instance Instance => arrayAsInstance;

        internal Variable[] VariableArray => elementArray;

        /// <summary>
        /// The first size is consumed at each level. For sizes [2,3], two ArrayReferenceVariables
        /// are created, each holding a new three-element array of element variables, typed as
        /// one-dimensional. A remaining size of -1, as in [2,-1], leaves each element holding a
        /// NullReferenceValue instead.
        /// </summary>
        private void Initialize(EContext context, IType elementType, List<int> sizes)
        {
            int sizesFirst = sizes[0];
            elementArray = new Variable[sizesFirst];
            if (sizes.Count == 1)
            {
                for (int i = 0; i < sizesFirst; i++)
                {
                    elementArray[i] = elementType.New(context);
                }
            }
            else
            {
                sizes.RemoveFirst();
                for (int i = 0; i < sizesFirst; i++)
                {
                    var elementVariable = new ArrayReferenceVariable(context, new ArrayType(elementType, sizes.Count));
                    if (sizes[0] > -1)
                    {
                        // The shortened list is passed on, and that constructor copies it, so
                        // sibling sub-arrays never share a list.
                        elementVariable.SetValue(context, new ArrayReferenceValue(context, elementType, sizes));
                    }
                    else
                    {
                        elementVariable.SetValue(context, new NullReferenceValue(context));
                    }
                    elementArray[i] = elementVariable;
                }
            }
            context.Heap.AddArray(this);
        }

        internal void Cleanup(EContext context)
        {
            foreach (Variable elementVariable in elementArray)
            {
                elementVariable.Cleanup(context);
            }
        }

        internal VariableReferenceValue Lookup(int index)
        {
            return new VariableReferenceValue(elementArray[index]);
        }

        /// <summary>
        /// Resolves a multi-index access such as [1][2]: index 1 at this level gives a sub-array,
        /// then index 2 there gives the element variable.
        /// </summary>
        internal VariableReferenceValue Lookup(EContext context, List<int> indexes)
        {
            return Lookup(context, indexes, 0);
        }

        internal VariableReferenceValue Lookup(EContext context, List<int> indexes, int n)
        {
            try
            {
                if (n < indexes.Count - 1)
                {
                    return ((ArrayReferenceValue)elementArray[indexes[n]].GetValue(context)).Lookup(context, indexes, n + 1);
                }
                else
                {
                    return new VariableReferenceValue(elementArray[indexes[n]]);
                }
            }
            catch (IndexOutOfRangeException)
            {
                // A bad index is rethrown as a plain Exception naming the level, index and length.
                // Because that is not an IndexOutOfRangeException, the catch blocks of outer
                // levels let it pass, so the message describes the innermost level that failed.
                throw new Exception("ArrayIndexOutOfBounds " + n + " " + indexes[n] + " " + elementArray.Length);
            }
        }

        internal int Length => elementArray.Length;

        /// <summary>
        /// Dimensions above 0 are measured on element 0's sub-array, so element 0 must exist and
        /// hold an array.
        /// </summary>
        internal int GetLength(EContext context, int dimension)
        {
            if (dimension == 0)
            {
                return Length;
            }
            return ((ArrayReferenceValue)elementArray[0].GetValue(context)).GetLength(context, dimension - 1);
        }

        internal Variable this[int i] => elementArray[i];

        #region IValue Members

        public object Value => this;

        public IType Type => type;

        public void ToSource(CSContext context)
        {
            // Array values have no source form, so writing one throws.
            throw new NotSupportedException();
        }

        #endregion IValue Members

        public long Id
        {
            get { return id; }
            set { id = value; }
        }
    }
}
