/*
 * Placeholder expression that evaluates by handing null back to the expression machinery, type
 * checks as IntegerType, and writes nothing when C# source is generated.
 */
using Interpreter.State.Types;
using Interpreter.State.Values;
using Interpreter.Compilation;
using Interpreter.Execution;
using System;

namespace Interpreter.Expressions
{
	internal class NoExpression : AbstractExpression
	{
		public override void Evaluate(EContext context)
		{
			this.ReturnValueToExpression(context, null);
		}

		protected override IType TypeCheckHook(CContext context)
		{
			return IntegerType.Type;
		}

        public override void ToSource(Interpreter.CSharp.CSContext context)
        {
            
        }
	}
}
