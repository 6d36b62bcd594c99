/*
 * A variable expression bound directly to a given Variable. Resolution skips the name lookup and
 * returns that variable, wrapped with no class and no instance, so the result's IsStatic() is
 * false.
 */
using System;
using Interpreter.State.Variables;
using Interpreter.Execution;
using Interpreter.State.Values;
using Common;
using Common.Documents;
using Interpreter.Compilation;
using Interpreter.Compilation.Events;
using Interpreter.Compilation.TypeChecking;
using Interpreter.State.Types;
using Interpreter.Parsing;
using Interpreter.Tokens;

namespace Interpreter.Expressions
{
	class FixedVariableExpression : VariableExpression
	{
		private Variable variable;

		internal FixedVariableExpression(Variable variable, bool isStatic, bool isGlobal)
			: base(new NameSourceInterval(variable.Name))
		{
			this.variable = variable;
			VariableInfo variableInfo = new VariableInfo(variable.Name, variable.Type, isStatic, variable.IsFinal,
			                                 variable.IsNative, isGlobal);
		}

		protected override ResolvedVariable ResolveVariableHook(EContext context)
		{
			return new ResolvedVariable(variable);
		}
	}
}
