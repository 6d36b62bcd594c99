/*
 * Contract for expression nodes: a static type, setup and cleanup around evaluation, evaluation
 * that hands operand results back through OnOperandEvaluated, and C# output through ToSource.
 */
namespace Interpreter.Expressions
{
	using Interpreter.CSharp;
	using Interpreter.Compilation.TypeChecking;
	using Interpreter.Execution;
	using Interpreter.State.Types;
	using Interpreter.State.Values;

	internal interface IExpression : IDebugable, ITypeCheckable
	{
		IType Type { get; }

		void Initialize( EContext context );
		void Cleanup( EContext context );

		ExpressionTargetType EvaluationTargetType { set; }

		bool CanEvaluateToReference();
		void Evaluate( EContext context );
		void OnOperandEvaluated( EContext context, IValue value );

		void ToSource( CSContext context );
	}
}
