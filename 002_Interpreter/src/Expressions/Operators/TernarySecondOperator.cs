/*
 * The ":" part of the ternary operator. It supplies only its operator text and the
 * TERNARY_SECOND_PRECEDENS precedence, and it has no expression factory.
 */
using System;
using System.Diagnostics.Contracts;
using Interpreter.State.Values;
using Interpreter.State.Variables;
using Interpreter.Execution;
using Interpreter.State.Types;
using Interpreter.Compilation;
using Common;
using Common.Documents;
using Interpreter.Compilation.TypeChecking;
using Interpreter.Compilation.Events;
using Interpreter.CSharp;

namespace Interpreter.Expressions.Operators
{
	internal class TernarySecondOperator : Operator
	{
		public TernarySecondOperator() : base(":")
		{
		}

		public override int Precedens
		{
			get
			{
				return TERNARY_SECOND_PRECEDENS;
			}
		}

		internal override void ToSource(CSContext context)
		{
			throw new NotImplementedException();
		}
	}
}
