/*
 * Implements short-circuiting && over boolean operands: LogicalOperation is the plain conjunction
 * of two bools, and ToSource writes "&&".
 */
using Interpreter.CSharp;
using Interpreter.State.Types;
using Interpreter.State.Values;
using System;

namespace Interpreter.Expressions.Operators {
    class LazyAndOperator : LazyLogicalBinaryOperator {

        public LazyAndOperator()
            : base("&&") {
        }

        protected override bool LogicalOperation (bool leftValue, bool rightValue) {
            return leftValue && rightValue;
        }

        public override int Precedens {
            get {
                return DOUBLE_AND_PRECEDENS;
            }
        }

        /// <summary>
        /// A false left value makes the result false whatever the right side holds, so a ready
        /// false is returned. Null for a true value means there is no early result.
        /// </summary>
        protected override IValue OperateHook(bool value) {
            if (!value) {
                return PrimitiveValue.Create(BooleanType.Type, false);
            }
            return null;
        }

        internal override void ToSource(CSContext context) {
            context.Write("&&");
        }

    }
}
