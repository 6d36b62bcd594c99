/*
 * Stands for a bare "super" used as a qualifier. It can't be evaluated: each runtime member throws
 * NotSupportedException, and its type is the error pseudo-type. Type checking always records
 * IllegalUseOfSuper at its source interval, while C# output writes "base". The target-type setter
 * ignores its value.
 */
namespace Interpreter.Expressions
{
	using Compilation;
	using Compilation.Events;
	using Compilation.TypeChecking;
	using CSharp;
	using Execution;
	using State.Types;
	using State.Values;
	using System;

	internal class SuperQualifier : IExpression
	{
		public IType Type
		{
			get
			{
				return ErrorPseudoType.Type;
			}
		}

		public void Initialize( EContext context )
		{
			throw new NotSupportedException();
		}

		public void Cleanup( EContext context )
		{
			throw new NotSupportedException();
		}

		public ExpressionTargetType EvaluationTargetType
		{
			set
			{
			}
		}

		public bool CanEvaluateToReference()
		{
			throw new NotSupportedException();
		}

		public void Evaluate( EContext context )
		{
			throw new NotSupportedException();
		}

		public void OnOperandEvaluated( EContext context, IValue value )
		{
			throw new NotSupportedException();
		}

		public Common.Documents.TextFileInterval SourceInterval { get; set; }
		public bool SkipInDebug { get; set; }

		public void TypeCheck( CContext context )
		{
			context.AddEvent( new Error( ErrorId.IllegalUseOfSuper, SourceInterval ) );
		}

		public void ToSource( CSContext context )
		{
			context.Write( "base" );
		}
	}
}
