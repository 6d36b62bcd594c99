/*
 * Method pre- and postconditions, parsed from a bracketed form with a colon before the expression.
 * The expression is filled in by a resolver callback, so it stays null until that callback runs. A
 * precondition evaluates the expression as a bool. A postcondition first binds the returned value
 * to a local named "return".
 */
using Interpreter.Compilation;
using Interpreter.Execution;
using Interpreter.Expressions;
using Interpreter.Parsing;
using Interpreter.Resolving;
using Interpreter.State.Values;
using Interpreter.State.Variables;
using Interpreter.Tokens;

namespace Interpreter.Methods {
    internal abstract class MethodCondition {
        protected IExpression expression;

        internal MethodCondition() {
            expression = null;
        }

        private void SetExpression(IExpression expression) {
            this.expression = expression;
        }

        /// <summary>
        /// The one token between "[" and ":" is consumed without being inspected.
        /// </summary>
        internal void FromTokens(SourceTokenIterator iterator, CContext context) {
            iterator.Skip("[");
            iterator.Next();
            iterator.Skip(":");
            ParserUtils.RequestExpressionResolver(context, iterator, SetExpression);
            iterator.Skip("]");
        }
    }

    internal class PreCondition : MethodCondition {

        internal bool Check(EContext context) {
            // The expression must evaluate to a primitive value holding a bool; any other result
            // throws.
            return (bool)(context.ExpressionStack.EvaluateImmediately(context, expression) as PrimitiveValue).Value;
        }
    }

    internal class PostCondition : MethodCondition {
        internal bool Check(EContext context, IValue returnValue) {
            // The new scope makes the "return" variable visible only while the condition is
            // evaluated; ExitLocalScope drops it again.
            context.EnterLocalScope();
            Variable returnVariable = returnValue.Type.New(context);
            returnVariable.Name = "return";
            returnVariable.SetValue(context, returnValue);
            context.AddLocalVariable(returnVariable);
            IValue result = context.ExpressionStack.EvaluateImmediately(context, expression);
            context.ExitLocalScope(context);
            return (bool)result.Value;
        }
    }
}
