/*
 * Unary operators, with the shared logic for increment and decrement. IncDecOperator's type check
 * requires a non-constant numerical variable and gives the operand's type. PreIncDecOperator
 * receives a reference to the variable, chooses a Calculate method by the variable's type, writes
 * the new value back and returns it. Subclasses supply the step for each type;
 * PreIncrementOperator adds one.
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
using System;
using Interpreter.Expressions;
using Interpreter.CSharp;

namespace Interpreter.Expressions.Operators {
	internal abstract class UnaryOperator : Operator {
		internal UnaryOperator(string name) : base(name) { }

		internal abstract IValue Operate(EContext context, IValue operand);

		internal abstract IType TypeCheck(CContext context, IExpression operand);

		internal abstract IExpression CreateContainingExpression(IExpression operand);
	}


	internal abstract class IncDecOperator : UnaryOperator {
		internal IncDecOperator(string text) : base(text) { }

		protected abstract int CalculateInteger(int value);

		protected abstract long CalculateLong(long value);

		protected abstract double CalculateDouble(double value);

		protected abstract char CalculateCharacter(char value);

		/// <summary>
		/// Steps the numerical types that have no Calculate method of their own; CalculateInteger(0)
		/// gives the step, 1 or -1. Float is stepped as float. The other types go through decimal,
		/// which holds all their values exactly, and back, which throws on overflow, as the
		/// narrowing in NumericalBinaryOperator does.
		/// </summary>
		protected object CalculateOther(PrimitiveType type, object value) {
			if (type is FloatType)
				return (float)value + CalculateInteger(0);
			// Example: a byte holding 255 becomes decimal 256, which does not fit a byte, so
			// ChangeType throws OverflowException.
			return Convert.ChangeType(Convert.ToDecimal(value) + CalculateInteger(0), type.BackingType);
		}

		internal override IType TypeCheck(CContext context, IExpression operand) {
			TextFileInterval textLocation = new TextFileInterval(SourceInterval.Path, operand.SourceInterval.Start, SourceInterval.End);
			// All three checks run, so each problem gets its own error.
			bool hasErrors = false;
			if (!OperatorUtils.IsVariableExpression(operand)) {
				Error error = new Error(ErrorId.IncDecCannotOperateOnNonVariable, textLocation);
				error.AddDetail(this.Text);
				context.AddEvent(error);
				hasErrors = true;
			}
			if (OperatorUtils.IsConstantVariableExpression(operand)) {
				Error error = new Error(ErrorId.IncDecCannotOperateOnConstantVariable, textLocation);
				error.AddDetail(this.Text);
				context.AddEvent(error);
				hasErrors = true;
			}
			if (!(operand.Type is NumericalType)) {
				Error error = new Error(ErrorId.IncDecCannotOperateOnNonNumericalVariable, textLocation);
				error.AddDetail(this.Text);
				context.AddEvent(error);
				hasErrors = true;
			}
			if (hasErrors)
				return ErrorPseudoType.Type;
			return operand.Type;
		}

		internal override IExpression CreateContainingExpression(IExpression operand) {
			return new IncDecExpression(this, operand);
		}
	}


	internal abstract class PreIncDecOperator : IncDecOperator {
		internal PreIncDecOperator(string text) : base(text) { }

		/// <summary>
		/// The operand arrives as a reference to the variable. The variable is updated first and
		/// then re-read, so the result is the new value.
		/// </summary>
		internal override IValue Operate(EContext context, IValue operand) {
			VariableReferenceValue referenceValue = (VariableReferenceValue)operand;
			Variable variable = (Variable)referenceValue.Value;
			IValue result = null;
			// The specific types are tested before NumericalType, so only the other numerical
			// types go through CalculateOther. Example: an int x holding 4 is set to 5, and 5 is
			// returned.
			if (variable.Type is IntegerType) {
				int value = (int)variable.GetValue(context).Value;
				variable.SetValue(context, PrimitiveValue.Create(IntegerType.Type, CalculateInteger(value)));
				result = variable.GetValue(context);
			}
			else if (variable.Type is LongType) {
				long value = (long)variable.GetValue(context).Value;
				variable.SetValue(context, PrimitiveValue.Create(LongType.Type, CalculateLong(value)));
				result = variable.GetValue(context);
			}
			else if (variable.Type is DoubleType) {
				double value = (double)variable.GetValue(context).Value;
				variable.SetValue(context, PrimitiveValue.Create(DoubleType.Type, CalculateDouble(value)));
				result = variable.GetValue(context);
			}
			else if (variable.Type is CharacterType) {
				char value = (char)variable.GetValue(context).Value;
				variable.SetValue(context, PrimitiveValue.Create(CharacterType.Type, CalculateCharacter(value)));
				result = variable.GetValue(context);
			}
			else if (variable.Type is NumericalType) {
				object value = variable.GetValue(context).Value;
				variable.SetValue(context, PrimitiveValue.Create((PrimitiveType)variable.Type, CalculateOther((PrimitiveType)variable.Type, value)));
				result = variable.GetValue(context);
			}
			return result;
		}
	}

	
	internal class PreIncrementOperator : PreIncDecOperator {
		internal PreIncrementOperator() : base("++") { }

		protected override int CalculateInteger(int value) {
			return value + 1;
		}

		protected override long CalculateLong(long value) {
			return value + 1;
		}

		protected override double CalculateDouble(double value) {
			return value + 1;
		}

		protected override char CalculateCharacter(char value) {
			// The highest char value wraps around to the lowest instead of overflowing.
			if (value < char.MaxValue)
				return (char)(value + 1);
			else
				return char.MinValue;
		}

		/// <summary>
		/// Same level as the other prefix unary operators, above the multiplicative operators.
		/// </summary>
		public override int Precedens { get { return PLUS_PLUS_PRECEDENS; } }

		internal override void ToSource(CSContext context) {
			context.Write("++");
		}
	}
}
