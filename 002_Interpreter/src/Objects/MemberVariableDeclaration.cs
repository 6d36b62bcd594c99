/*
 * Holds one member variable declaration line and forwards its access, final and static flags to a
 * VariableDeclarationCollection. At runtime, CreateStateIfNone must run before Evaluate, because
 * Evaluate casts the stored state. Evaluate steps the collection with OnVariableCreated, which
 * gives each created variable the declaration's access and records it in the state. When the
 * collection reports completion, the recorded variables are passed to the caller's handler in
 * creation order. The state is then removed.
 */
using System;
using System.Collections.Generic;
using Interpreter.Expressions;
using Interpreter.Tokens;
using Common.Documents;
using Interpreter.Parsing;
using Interpreter.Execution;
using Interpreter.State.Variables;
using Interpreter.State.Values;
using Common;
using Interpreter.Compilation.TypeChecking;
using Interpreter.State.Types;
using Interpreter.Compilation;
using Interpreter.Compilation.Events;
using Interpreter.CSharp;

namespace Interpreter.Objects
{
	class MemberVariableDeclaration : ITypeCheckable
	{
		private VariableDeclarationCollection declarations;

		internal MemberVariableDeclaration()
		{
			declarations = new VariableDeclarationCollection();
			this.Access = AccessType.Undefined;
		}

		internal AccessType Access
		{
			get
			{
				return declarations.Access;
			}
			set
			{
				declarations.Access = value;
			}
		}

		internal bool IsFinal
		{
			get
			{
				return declarations.IsFinal;
			}
			set
			{
				declarations.IsFinal = value;
			}
		}

		internal bool IsStatic
		{
			get
			{
				return declarations.IsStatic;
			}
			set
			{
				declarations.IsStatic = value;
			}
		}

		public TextFileInterval SourceInterval
		{
			get
			{
				return declarations.SourceInterval;
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		internal void CreateStateIfNone(EContext context)
		{
			// The state and the collection's initialization happen only once per execution.
			// Repeated calls while a state exists do nothing.
			if (context.GetState(this) == null)
			{
				context.SetState(this, new Expressions.ExpressionState());

				this.declarations.Initialize(context);
			}
		}


		private void OnVariableCreated(EContext context, Variable variable)
		{
			// This is done when a member variable is created, access is not set by the declarations. 
			ExpressionState state = (ExpressionState)context.GetState(this);
			variable.Access = this.Access;
			// The state's counter is the next free slot. After two variables, slots 0 and 1 are
			// filled and the counter is 2.
			state[state.EvaluatingExpressionNumber] = variable;
			state.EvaluatingExpressionNumber++;
		}

		// Returns true when finished executed. 

		public bool Evaluate(EContext context, OnVariableCreatedDelegate handler)
		{
			ExpressionState state = (ExpressionState)context.GetState(this);

			bool retval;

			if (this.declarations.Execute(context, this.OnVariableCreated))
			{
				// The counter equals the number of variables created, so each one reaches the
				// handler exactly once.
				for (int i = 0; i < state.EvaluatingExpressionNumber; i++)
				{
					handler.Invoke(context, (Variable)state[i]);
				}
				retval = true;
			}
			else
			{
				// False means the collection needs more steps; the recorded variables stay in the
				// state for the next call.
				retval = false;
			}

			if (retval)
			{
				// Removing the state lets a later CreateStateIfNone initialize the declarations
				// again.
				context.RemoveState(this);
			}

			return retval;
		}

		public void OnOperandEvaluated(EContext context, IValue value)
		{
			// Do nothing, it is handled by the OnVariableCreated callback
		}


		public void TypeCheck(CContext context)
		{
			this.declarations.TypeCheck(context);
		}

		public void FromTokens(CContext context, SourceTokenIterator iterator, QualifierCollection qualifiers)
		{
			// The qualifiers are copied into the collection before it parses the declarators.
			declarations.IsStatic = qualifiers.IsStatic();
			declarations.IsFinal = qualifiers.IsFinal();
			declarations.IsNative = qualifiers.IsNative();

			this.declarations.FromTokens(context, iterator);

			List<object> illegals = qualifiers.IllegalForMemberVariables();
		}

		public VariableInfo GetVariableInfo(NameSourceInterval name)
		{
			return this.declarations.GetVariableInfo(name);
		}

		internal void ToSource(CSContext context)
		{
			this.declarations.ToSource(context);
		}
	}
}
