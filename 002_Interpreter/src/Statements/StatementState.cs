/*
 * Adds a phase marker to the expression scratch state that statements step through. It starts at
 * Starting unless the constructor is given another phase.
 */
using Interpreter.Expressions;

namespace Interpreter.Statements
{
    class StatementState : ExpressionState
    {
        internal enum State
        {
            Starting,
            Initialized,
            EvaluatingExpression,
            Iterating,
            Terminated
        };

        private State state;

        internal StatementState()
            : this(State.Starting)
        {
        }

        internal StatementState(State state)
        {
            this.state = state;
        }

        internal State Value
        {
            get { return state; }
            set { state = value; }
        }
    }
}
