/*
 * Implements the < comparison: type checking goes through TypeCheckGreaterLess, evaluation calls
 * IsLessThan, and C# generation writes <.
 */
using Common;

using Interpreter.Compilation;
using Interpreter.Compilation.Events;
using Interpreter.Execution;
using Interpreter.CSharp;
using Interpreter.State.Types;
using Interpreter.State.Values;

namespace Interpreter.Expressions.Operators
{
    internal class LessThanOperator: CompareOperator
    {
        internal LessThanOperator(): base("<") { }

        internal override IType TypeCheck(CContext context, IExpression leftExpression, IExpression rightExpression)
        {
            return TypeCheckGreaterLess(context, leftExpression, rightExpression);
        }

        protected override bool Compare(IValue leftOperand, IValue rightOperand)
        {
            // Uses the inherited Context member, because Compare receives no context argument.
            return IsLessThan(Context, leftOperand, rightOperand);
        }

        public override int Precedens 
        { 
            get { return LESS_THAN_PRECEDENS; } 
        }

        internal override void ToSource(CSContext context)
        {
            context.Write("<");
        }
    }
}
