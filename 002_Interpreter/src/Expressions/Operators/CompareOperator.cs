/*
 * Implements the shared core of the comparison operators, covering both the compile-time type
 * rules and the run-time comparisons. Each concrete operator chooses one of two type checks: the
 * equality-style check or the narrower ordering-style check. It also implements Compare, and
 * Operate wraps that result in a boolean primitive value. The static IsEqual, IsLessThan and
 * IsGreaterThan helpers dispatch on the run-time kinds of the operands, and the or-equal variants
 * combine them. A pair rejected by a type check produces a CannotCompareOperands error and the
 * error pseudo-type, while an unhandled pair at run time throws.
 */
using Interpreter.Compilation;
using Interpreter.Compilation.Events;
using Interpreter.Execution;
using Interpreter.Objects;
using Interpreter.State.Types;
using Interpreter.State.Values;

namespace Interpreter.Expressions.Operators
{
	internal abstract class CompareOperator : BinaryOperator
	{
		/// <summary>
		/// Implemented by each concrete operator on already-evaluated operands; Operate turns the
		/// result into a boolean value.
		/// </summary>
		protected abstract bool Compare(IValue leftOperand, IValue rightOperand);

		internal CompareOperator(string text)
			: base(text)
		{
		}

		/// <summary>
		/// Equality-style rules accept two numbers, two booleans or two strings. They also accept a
		/// class or array with the same kind or with null, null with null, and reference types
		/// whose referenced types are both classes. Every accepted pair yields boolean; a class
		/// paired with an array is rejected.
		/// </summary>
		protected IType TypeCheckEquals(CContext context, IExpression leftExpression, IExpression rightExpression)
		{
            if (leftExpression.Type is NumericalType && rightExpression.Type is NumericalType ||
				leftExpression.Type is BooleanType && rightExpression.Type is BooleanType ||
				TypeUtils.IsStringType(leftExpression.Type) && TypeUtils.IsStringType(rightExpression.Type))
			{
				return BooleanType.Type;
			}
			else if (leftExpression.Type is NullReferenceType && rightExpression.Type is NullReferenceType ||
				leftExpression.Type is Class && rightExpression.Type is NullReferenceType ||
				leftExpression.Type is NullReferenceType && rightExpression.Type is Class ||
				leftExpression.Type is Class && rightExpression.Type is Class)
			{
				return BooleanType.Type;
			}
			else if (leftExpression.Type is NullReferenceType && rightExpression.Type is NullReferenceType ||
				leftExpression.Type is ArrayType && rightExpression.Type is NullReferenceType ||
				leftExpression.Type is NullReferenceType && rightExpression.Type is ArrayType ||
				leftExpression.Type is ArrayType && rightExpression.Type is ArrayType)
			{
				return BooleanType.Type;
			}
			else if (leftExpression.Type is ReferenceType && rightExpression.Type is ReferenceType)
			{
				ReferenceType le = (ReferenceType)leftExpression.Type;
				ReferenceType re = (ReferenceType)rightExpression.Type;

				// Reference types pass only when both point at classes; any other reference pair
				// falls through to the error below.
				if (le.ReferencedType is Class && re.ReferencedType is Class)
				{
					return BooleanType.Type;
				}
			}

			// The error's interval spans from the left operand to the right one, and the operator
			// text is added as detail. The caller receives the error pseudo-type instead of
			// boolean.
			Error error = new Error(ErrorId.CannotCompareOperands, new Common.Documents.TextFileInterval(leftExpression.SourceInterval, rightExpression.SourceInterval));
			error.AddDetail(Text);
			context.AddEvent(error);

			return Interpreter.Compilation.TypeChecking.ErrorPseudoType.Type;
		}

		/// <summary>
		/// Ordering rules are narrower: only two numbers or two strings are accepted, while
		/// booleans, references and null get the same error.
		/// </summary>
		protected IType TypeCheckGreaterLess(CContext context, IExpression leftExpression, IExpression rightExpression)
		{
            if (leftExpression.Type is NumericalType && rightExpression.Type is NumericalType ||
				TypeUtils.IsStringType(leftExpression.Type) && TypeUtils.IsStringType(rightExpression.Type))
			{
				return BooleanType.Type;
			}

			Error error = new Error(ErrorId.CannotCompareOperands, new Common.Documents.TextFileInterval(leftExpression.SourceInterval, rightExpression.SourceInterval));
			error.AddDetail(Text);
			context.AddEvent(error);

			return Interpreter.Compilation.TypeChecking.ErrorPseudoType.Type;
		}

		internal override State.Values.IValue Operate(EContext context, IValue leftOperand, IValue rightOperand)
		{
			return PrimitiveValue.Create(BooleanType.Type, Compare(leftOperand, rightOperand));
		}

		/// <summary>
		/// The branches are tried in order, so the first kind both operands satisfy decides the
		/// comparison. A mixed pair such as a number and a boolean reaches the final throw.
		/// </summary>
		public static bool IsEqual(EContext context, IValue leftOperand, IValue rightOperand)
		{
			if (leftOperand.Type is NumericalType && rightOperand.Type is NumericalType)
			{
				return OperatorUtils.Equals(leftOperand as PrimitiveValue, rightOperand as PrimitiveValue);
			}
			else if (leftOperand.Type is BooleanType && rightOperand.Type is BooleanType)
			{
				// Booleans are unboxed and compared by value.
				return (bool)leftOperand.Value == (bool)rightOperand.Value;
			}
			else if (TypeUtils.IsStringValue(context, leftOperand) && TypeUtils.IsStringValue(context, rightOperand))
			{
				// Strings are compared through the language's toString call, using ordinal rules.
				string left = ClassUtils.CallToString(context, leftOperand);
				string right = ClassUtils.CallToString(context, rightOperand);
				// Only identical code-unit sequences give 0, so "a" and "A" are unequal here.
				return (string.CompareOrdinal(left, right) == 0);
			}
			else if (leftOperand is IObjectReferenceValue && rightOperand is IObjectReferenceValue)
			{
				// The casts to object force reference identity, so two references are equal only
				// when they point at the same Instance.
				return (object)(Instance)leftOperand.Value == (object)(Instance)rightOperand.Value;
			}
			else if (leftOperand is IArrayReferenceValue && rightOperand is IArrayReferenceValue)
			{
				// Array references compare the two value objects themselves by reference, not the
				// elements they hold.
				return leftOperand == rightOperand;
			}
			else
			{
				throw new System.Exception("cannot compare these values");
			}
		}

		/// <summary>
		/// Only numbers and strings can be ordered, matching TypeCheckGreaterLess; anything else
		/// throws.
		/// </summary>
		public static bool IsLessThan(EContext context, IValue leftOperand, IValue rightOperand)
		{
			if (leftOperand.Type is NumericalType && rightOperand.Type is NumericalType)
			{
				return OperatorUtils.LessThan(leftOperand as PrimitiveValue, rightOperand as PrimitiveValue);
			}
			else if (TypeUtils.IsStringValue(context, leftOperand) && TypeUtils.IsStringValue(context, rightOperand))
			{
				string left = ClassUtils.CallToString(context, leftOperand);
				string right = ClassUtils.CallToString(context, rightOperand);
				// Ordinal order puts "B" before "a" because 'B' is code unit 0x42 and 'a' is 0x61.
				return string.CompareOrdinal(left, right) < 0;
			}
			else
			{
				throw new System.Exception("cannot compare these values");
			}
		}

		public static bool IsLessThanOrEqual(EContext context, IValue leftOperand, IValue rightOperand)
		{
			// Less-than runs first, and equality runs only if it is false; for 3 and 3 that gives
			// false, then true. For strings, toString is called again on each operand when the
			// first test fails.
			return IsLessThan(context, leftOperand, rightOperand) || IsEqual(context, leftOperand, rightOperand);
		}

		public static bool IsGreaterThan(EContext context, IValue leftOperand, IValue rightOperand)
		{
			if (leftOperand.Type is NumericalType && rightOperand.Type is NumericalType)
			{
				return OperatorUtils.GreaterThan(leftOperand as PrimitiveValue, rightOperand as PrimitiveValue);
			}
			else if (TypeUtils.IsStringValue(context, leftOperand) && TypeUtils.IsStringValue(context, rightOperand))
			{
				string left = ClassUtils.CallToString(context, leftOperand);
				string right = ClassUtils.CallToString(context, rightOperand);
				return string.CompareOrdinal(left, right) > 0;
			}
			else
			{
				throw new System.Exception("cannot compare these values");
			}
		}

		public static bool IsGreaterThanOrEqual(EContext context, IValue leftOperand, IValue rightOperand)
		{
			// Mirrors IsLessThanOrEqual: for 5 and 4, IsGreaterThan returns true and IsEqual is
			// never called.
			return IsGreaterThan(context, leftOperand, rightOperand) || IsEqual(context, leftOperand, rightOperand);
		}
    }
}
