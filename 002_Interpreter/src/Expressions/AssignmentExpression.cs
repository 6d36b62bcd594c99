using Interpreter.Execution;
using Interpreter.Expressions.Operators;
using Interpreter.State.Values;
using Interpreter.State.Variables;

namespace Interpreter.Expressions
{
    internal class AssignmentExpression : BinaryExpression
    {
        #region Constructors

        //we need this constructor - see the code in Operators.AssignmentOperator.Create()
        public AssignmentExpression(
			AbstractAssignmentOperator assignmentOperator,
			IExpression leftOperand,
			IExpression rightOperand)
            :base(assignmentOperator, leftOperand, rightOperand)
		{
		}

        #endregion Constructors

        #region Properties

        internal IExpression RightOperand
        {
            get { return this.rightOperand; }
        }

        #endregion Properties

        #region Overriden (IExpression)

        /// <summary>
        /// Called once per stage, selected by EvaluatingExpressionNumber; each earlier stage pushes
        /// one operand and returns, so the left operand is always evaluated before the right.
        /// </summary>
        public override void Evaluate(EContext context)
        {
            ExpressionState evaluationState = this.GetState(context);

            switch (evaluationState.EvaluatingExpressionNumber)
            {
                case 0:
                    //instruct our left operand to be evaluated as a reference
                    this.leftOperand.EvaluationTargetType = ExpressionTargetType.Reference;

                    //so (in BinaryExpression) have it evaluated first - "postponing" this call
                    context.ExpressionStack.Push(context, this.leftOperand);
                    break;

                case 1:
                    //oh, nice - we now have the variable on top of the stack, so now evaluate the right operand
                    context.ExpressionStack.Push(context, this.rightOperand);
                    break;

                // Slots 0 and 1 hold results in push order, so slot 0 is the left reference and
                // slot 1 the right value; swapping the pushes breaks these casts.
                case 2:
                    //get the value for the left operand
                    VariableReferenceValue variableReference = (VariableReferenceValue)evaluationState[0];

                    //get the value for the right operand
                    IValue rightOperandValue = (IValue)evaluationState[1];

                    //if this is a += operator, set the context in the operator -
                    //for "compatibility" with older code
                    if (this.theOperator is AssignmentAdditionOperator)
                    {
                        this.theOperator.Context = context;
                    }

                    //do the operation
                    this.ReturnValueToExpression(
						context,
						this.theOperator.Operate(context,variableReference,rightOperandValue));

                    //if all went well, see if we need to register the variable on the heap
                    if (this.theOperator is AssignmentOperator)
                    {
						// Heap bookkeeping runs only for plain assignment and only after Operate
						// has returned; compound operators never touch reference counts here.
						RegisterOnHeapIfApplicable(context, (Variable)variableReference.Value, rightOperandValue);
                    }

                    break;
            }
        }

		#endregion Overriden (IExpression)

		#region (Heap handling)

		/// <summary>
		/// Only null, array and object references change heap counts; any other value kind leaves
		/// the heap untouched.
		/// </summary>
		internal static void RegisterOnHeapIfApplicable(EContext context, Variable targetVariable, IValue sourceValue)
		{
			// Null drops the target's reference rather than adding one.
			if (sourceValue is NullReferenceValue)
			{
				//we're assigning a nullreference - take care of "reference garbage collection"
				context.Heap.RemoveReference(context, targetVariable);
			}
			else if (sourceValue is IArrayReferenceValue)
			{
				//registers the arrayreference - takes care of heap (allocation and) reference counting
				context.Heap.AddReference(context, targetVariable);
			}
			else if (sourceValue is IObjectReferenceValue)
			{
				//register the objectreference - takes care of heap (allocation and) reference counting
				context.Heap.AddReference(context, targetVariable);
			}
		}

		#endregion (Heap handling)
	}
}
