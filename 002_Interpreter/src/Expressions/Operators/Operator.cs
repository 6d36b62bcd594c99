/*
 * Base for every operator: it holds the operator's text, the precedence used when infix is
 * converted to postfix, the source interval set while the tree is built, and an execution context.
 * When converting to postfix, an incoming operator is pushed only if the operator on top of the
 * stack has strictly lower precedence; otherwise the top is popped to the output.
 */
using Interpreter.State;
using Interpreter.State.Types;
using Interpreter.State.Values;
using Common.Documents;
using Interpreter.State.Variables;
using Interpreter.Execution;
using Interpreter.Compilation;
using Interpreter.Compilation.Events;
using Interpreter.Compilation.TypeChecking;
using Interpreter.Expressions;

using Interpreter.CSharp;

namespace Interpreter.Expressions.Operators {
	internal abstract class Operator {
		#region Precedens
    
		/// <summary>
		/// A higher number binds tighter. Because equal precedence pops the stack, operators of one
		/// level group left to right, except consecutive assignments, which are handled separately
		/// so they group right to left.
		/// </summary>
		protected const int DOT_PRECEDENS                       /* */ = 14;
		protected const int BRACKET_PRECEDENS                   /* */ = 13;
		protected const int PLUS_PLUS_PRECEDENS                 /* */ = 12;
		protected const int MINUS_MINUS_PRECEDENS               /* */ = 12;
		protected const int PLUS_MINUS_SIGN_PRECEDENS           /* */ = 12;
		protected const int NOT_PRECEDENS                       /* */ = 12;
		protected const int CASTING_PRECEDENS                   /* */ = 12;
		protected const int MULTIPLICATION_PRECEDENS            /* */ = 11;
		protected const int DIVISION_PRECEDENS                  /* */ = 11;
		protected const int MODULUS_PRECEDENS                   /* */ = 11;
		protected const int ADDITION_PRECEDENS                  /* */ = 10;
		protected const int SUBSTRACTION_PRECEDENS              /* */ = 10;
		protected const int LESS_THAN_PRECEDENS                 /* */ = 9;
		protected const int LESS_THAN_OR_EQUAL_PRECEDENS        /* */ = 9;
		protected const int GREATER_THAN_PRECEDENS              /* */ = 9;
		protected const int GREATER_THAN_OR_EQUAL_PRECEDENS     /* */ = 9;
		protected const int INSTANCE_OF_PRECEDENS               /* */ = 9;
		protected const int EQUAL_PRECEDENS                     /* */ = 8;
		protected const int NOT_EQUAL_PRECEDENS                 /* */ = 8;
		protected const int SINGLE_AND_PRECEDENS                /* */ = 7;
		protected const int XOR_PRECEDENS                       /* */ = 6;
		protected const int SINGLE_OR_PRECEDENS                 /* */ = 5;
		protected const int DOUBLE_AND_PRECEDENS                /* */ = 4;
		protected const int DOUBLE_OR_PRECEDENS                 /* */ = 3;
		protected const int TERNARY_PRECEDENS                   /* */ = 2;
		protected const int ASSIGNMENT_PRECEDENS                /* */ = 1;
		protected const int ASSIGNMENT_ADDITION_PRECEDENS       /* */ = 1;
		protected const int ASSIGNMENT_SUBSTRACTION_PRECEDENS   /* */ = 1;
		protected const int ASSIGNMENT_MULTIPLICATION_PRECEDENS /* */ = 1;
		protected const int ASSIGNMENT_DIVISION_PRECEDENS       /* */ = 1;
		protected const int ASSIGNMENT_MODULUS_PRECEDENS        /* */ = 1;
		/// <summary>
		/// The ":" of a ternary sits below every other operator, so it stays under any operator
		/// pushed after it.
		/// </summary>
		protected const int TERNARY_SECOND_PRECEDENS            /* */ = -1;

		#endregion //Precedens


		protected string text;

		public TextFileInterval SourceInterval { get; set; }

		/// <summary>
		/// Execution context set from outside; AssignmentAdditionOperator copies its own into its
		/// sub-operator.
		/// </summary>
		internal EContext Context { get; set; }

		public abstract int Precedens { get; }

		internal string Text { get { return text; } }

		internal abstract void ToSource(CSContext context);


		#region Instance methods

		
		/// <summary>
		/// SourceInterval stays null until the tree builder sets it from the token's location.
		/// </summary>
		internal Operator(string text) {
			this.text = text;
			SourceInterval = null;
		}

		#endregion //Instance methods
	}
}
