/*
 * Binary operator hierarchy: each operator type-checks its two operand expressions, computes a
 * result from two operand values, and builds the tree node that holds it. Logical operators accept
 * only boolean operands. Assignment operators check that the target is a non-constant variable of
 * an assignable type, receive the left operand as a variable reference, and store the right value
 * cast to the variable's type. Compound assignments such as += first check as assignments, then
 * let a sub-operator combine the old value with the right operand.
 */
using Interpreter.State.Types;
using Interpreter.State.Values;
using Common.Documents;
using Interpreter.Execution;
using Interpreter.Compilation;
using Interpreter.Compilation.Events;
using Interpreter.Compilation.TypeChecking;
using System;
using Interpreter.Expressions;
using Interpreter.State.Variables;

namespace Interpreter.Expressions.Operators {
	internal abstract class BinaryOperator : Operator {
		internal BinaryOperator(string name) : base(name) { }

		internal abstract IValue Operate(EContext context, IValue leftOperand, IValue rightOperand);

		internal abstract IType TypeCheck(CContext context, IExpression leftExpression, IExpression rightExpression);

		internal virtual IExpression CreateContainingExpression(IExpression leftOperand, IExpression rightOperand, CContext context) {
			return new BinaryExpression(this, leftOperand, rightOperand);
		}
	}


	internal abstract class LogicalBinaryOperator : BinaryOperator {
		internal LogicalBinaryOperator(string text) : base(text) { }

		internal override IType TypeCheck(CContext context, IExpression leftExpression, IExpression rightExpression) {
			if (leftExpression.Type is BooleanType && rightExpression.Type is BooleanType)
				return BooleanType.Type;

			// The error location is built from the intervals of both operands.
			Error error = new Error(ErrorId.LogicalBinaryOperatorMustOperateOnBooleanOperands, new TextFileInterval(leftExpression.SourceInterval, rightExpression.SourceInterval));
			error.AddDetail(this.Text);
			context.AddEvent(error);
			return ErrorPseudoType.Type;
		}

		protected abstract bool LogicalOperation(bool leftValue, bool rightValue);

		internal override IValue Operate(EContext context, IValue leftOperand, IValue rightOperand) {
			// These casts rely on the type check having allowed only boolean operands.
			bool leftValue = (bool)leftOperand.Value;
			bool rightValue = (bool)rightOperand.Value;
			return PrimitiveValue.Create(BooleanType.Type, LogicalOperation(leftValue, rightValue));
		}
	}


	internal abstract class AbstractAssignmentOperator : BinaryOperator {
		internal AbstractAssignmentOperator(string text) : base(text) { }

		internal override IType TypeCheck(CContext context, IExpression leftExpression, IExpression rightExpression) {
			// Find the left most operand of an possibly assignment sequence. Example: a = b = c = 5;			
			while (leftExpression is AssignmentExpression) // All assignments operators are a specialisation of the AssignmentExpression, so in there resides the RightOperand.
				leftExpression = ((AssignmentExpression)leftExpression).RightOperand;
			// For a dot chain, the checks and the result type apply to its right-most operand.
			if (leftExpression is DotExpression)
				leftExpression = ((DotExpression)leftExpression).RightMostOperand;
            
            
			// All three checks run, so each problem gets its own error before ErrorPseudoType is
			// returned.
			bool hasErrors = false;
			if (!OperatorUtils.IsVariableExpression(leftExpression)) {
				Error error = new Error(ErrorId.LeftHandSideOfAssignmentNotVariableOrArrayEntry, leftExpression.SourceInterval);
				error.AddDetail(this.Text);
				context.AddEvent(error);
				hasErrors = true;
			}
			if (OperatorUtils.IsConstantVariableExpression(leftExpression)) {
				Error error = new Error(ErrorId.LeftHandSideOfAssignmentIsConstantVariable, leftExpression.SourceInterval);
				error.AddDetail(this.Text);
				context.AddEvent(error);
				hasErrors = true;
			}

			if (!TypeUtils.CanAssignToType(leftExpression.Type, rightExpression.Type)) {
				Error error = new Error(ErrorId.CannotAssignOperands, new TextFileInterval(leftExpression.SourceInterval, rightExpression.SourceInterval));
				error.AddDetail(this.Text);
				context.AddEvent(error);
				hasErrors = true;
			}

			if (hasErrors)
				return ErrorPseudoType.Type;

			// The result type is the target's type, so an assignment expression can be used as a
			// value of that type.
			return leftExpression.Type;
		}

		internal override IValue Operate(EContext context, IValue leftOperand, IValue rightOperand) {
			// The left operand arrives as a reference to the variable, not as its value.
			VariableReferenceValue referenceValue = (VariableReferenceValue)leftOperand;
			Variable variable = (Variable)referenceValue.Value;
			// A final variable is left unchanged, and its current value is still returned.
			if (!variable.IsFinal) {
				Operate(context, variable, rightOperand);
			}
			// The result is read back from the variable, so it is the value after the cast to the
			// variable's type.
			return variable.GetValue(context);
		}

		protected abstract void Operate(EContext context, Variable variable, IValue rightOperand);

		protected void Assign(EContext context, Variable variable, IValue rightOperand) {
			variable.SetValue(Context, TypeUtils.CastValue(variable.Type, rightOperand, SourceInterval));
		}

		internal override IExpression CreateContainingExpression(IExpression leftOperand, IExpression rightOperand, CContext context) {
			// Assignment operators build an AssignmentExpression instead of a BinaryExpression.
			return new AssignmentExpression(this, leftOperand, rightOperand);
		}
	}


	internal class AssignmentOperator : AbstractAssignmentOperator {
		public AssignmentOperator()
			: base("=") { }
		protected override void Operate(EContext context, Variable variable, IValue rightOperand) {
			Assign(context, variable, rightOperand);
		}

		public override int Precedens { get { return ASSIGNMENT_PRECEDENS; } }

		internal override void ToSource(Interpreter.CSharp.CSContext context) {
			context.Write("=");
		}
	}


	internal abstract class AlteringAssignmentOperator : AbstractAssignmentOperator {
		/// <summary>
		/// Operator that computes the new value from the current one, such as AdditionOperator for
		/// +=.
		/// </summary>
		protected BinaryOperator subOperator;

		internal AlteringAssignmentOperator(string text, BinaryOperator subOperator)
			: base(text) {
			this.subOperator = subOperator;
		}

		internal override IType TypeCheck(CContext context, IExpression leftExpression, IExpression rightExpression) {
			// The sub-operator's check runs only when the assignment checks pass.
			IType type = base.TypeCheck(context, leftExpression, rightExpression);
			if (type != ErrorPseudoType.Type) {
				IType suboperatorType = subOperator.TypeCheck(context, leftExpression, rightExpression);
				if (suboperatorType != ErrorPseudoType.Type) {
					return leftExpression.Type;
				}
				else {
					// Replaces the last recorded event with a CannotAssignOperands error carrying
					// this operator's text.
					context.RemoveLastEvent();
					Error error = new Error(ErrorId.CannotAssignOperands, new TextFileInterval(leftExpression.SourceInterval, rightExpression.SourceInterval));
					error.AddDetail(this.Text);
					context.AddEvent(error);
					return ErrorPseudoType.Type;
				}
			}
			else {
				return ErrorPseudoType.Type;
			}
		}

		protected override void Operate(EContext context, Variable variable, IValue rightOperand) {
			// Example: with x holding 3, "x += 2" applies the sub-operator to 3 and 2, then
			// assigns 5 cast to x's type.
			Assign(context, variable, subOperator.Operate(context, variable.GetValue(context), rightOperand));
		}
	}


	internal class AssignmentAdditionOperator : AlteringAssignmentOperator {
		public AssignmentAdditionOperator()
			: base("+=", new AdditionOperator()) { }

		/// <summary>
		/// When the left side is a String, any right side is accepted and the result type is
		/// String; only the left side is checked, as the target of an assignment of a String.
		/// </summary>
		internal override IType TypeCheck(CContext context, IExpression leftExpression, IExpression rightExpression) {
			if (TypeUtils.IsStringType(leftExpression.Type)) {
				return base.TypeCheck(context, leftExpression, leftExpression);
			}
			else {
				return base.TypeCheck(context, leftExpression, rightExpression);
			}
		}

		protected override void Operate(EContext context, Variable variable, IValue rightOperand) {
			subOperator.Context = this.Context; // This is for the string concatination.
			base.Operate(context, variable, rightOperand);
		}

		public override int Precedens { get { return ASSIGNMENT_ADDITION_PRECEDENS; } }

		internal override void ToSource(Interpreter.CSharp.CSContext context) {
			context.Write("+=");
		}
	}
}
