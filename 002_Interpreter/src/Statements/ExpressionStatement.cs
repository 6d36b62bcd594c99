/*
 * A statement made of one expression. Execution hands the expression to the expression stack with
 * a callback, and once the value arrives the statement moves to the next one, discarding the
 * value. It is never parsed from tokens; the expression is supplied through SetExpression. Calls
 * named "this" or "super" are recognised and produce no C# output here.
 */
using Interpreter.CSharp;
using Interpreter.Compilation;
using Interpreter.Execution;
using Interpreter.Expressions;
using Interpreter.State.Values;
using Interpreter.Tokens;

namespace Interpreter.Statements {
    internal class ExpressionStatement : Statement {
        private IExpression expression;

        public ExpressionStatement() {
            expression = null;
        }

        public override bool RequiresSemiColon { get { return true; } }

        internal void SetExpression(IExpression expression) {
            this.expression = expression;
        }

        internal bool IsThisCall() {
            return IsCallSub("this");
        }

        internal bool IsSuperCall() {
            return IsCallSub("super");
        }

        private bool IsCallSub(string methodName) {
            // Only a method call whose name text equals the given name matches; any other kind of
            // expression gives false.
            return expression is MethodCallExpression && (expression as MethodCallExpression).Name.Text == methodName;
        }

        internal MethodCallExpression AsMethodCallExpression() {
            return (expression is MethodCallExpression) ? (MethodCallExpression)expression : null;
        }

        /// <summary>
        /// The value is discarded; only the move to the next statement matters.
        /// </summary>
        protected override void OnExpressionEvaluated(EContext context, IValue value) {
            SetStatementToNext(context);
        }

        protected override void ExecuteHook(EContext context) {
            context.ExpressionStack.Init(context, expression, OnExpressionEvaluated);
        }

        protected override void TypeCheckHook(CContext context) {
            // Passed by ref so that type checking can replace the expression.
            AbstractExpression.TypeCheck(context, ref expression);
        }

        protected override void FromTokensHook(SourceTokenIterator iterator, CContext context) {
            throw new System.NotSupportedException();
        }

        internal override void ToSource(CSContext context) {
            // Constructor calls through this or super write nothing here.
            if (!IsSuperCall() && !IsThisCall()) {
                ExpressionToSourceWithoutParanteses(context, expression);
                context.WriteLine(";");
            }
        }
    }
}
