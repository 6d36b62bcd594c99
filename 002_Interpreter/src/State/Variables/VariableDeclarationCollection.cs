/*
 * Holds one declaration statement that introduces several variables sharing a single type, access
 * and modifiers, such as a type followed by "a = 1, b". FromTokens parses the names and optional
 * initializers, passing the type and each initializer to resolvers through callbacks. TypeCheck
 * and GetVariableInfo then use that shared type. At run time Initialize must run first to store an
 * ExpressionState; Execute is then called repeatedly, interleaved with expression-stack
 * evaluation, creating variables in order until it returns true. The ToSource methods emit
 * equivalent C# and register each name in the output scopes.
 */
using System;
using System.Collections.Generic;
using Common.Documents;
using Common.Documents.Tokens;
using Interpreter.Compilation;
using Interpreter.Compilation.Events;
using Interpreter.Compilation.TypeChecking;
using Interpreter.CSharp;
using Interpreter.Execution;
using Interpreter.Expressions;
using Interpreter.Parsing;
using Interpreter.Resolving;
using Interpreter.State.Types;
using Interpreter.State.Values;
using Interpreter.Tokens;
using Interpreter.Objects;

namespace Interpreter.State.Variables
{
	internal class VariableDeclarationCollection : ITypeCheckable
	{
		private AccessType access;
		private IType type;
		/// <summary>
		/// One entry per declared name, in source order; an entry's index is also its slot in
		/// ExpressionState.
		/// </summary>
		private List<VariableDeclaration> declarations;

		public VariableDeclarationCollection()
		{
			declarations = new List<VariableDeclaration>();

            access = AccessType.Undefined;
            this.IsStatic = false;
			this.IsFinal = false;
			this.IsNative = false;
			this.IsGlobal = false;
		}

        public TextFileInterval SourceInterval { get; set; }

        internal AccessType Access
        {
            get
            {
                return access;
            }
            set
            {
                access = value;
            }
        }

		internal bool IsStatic { get; set; }

		internal bool IsFinal { get; set; }

		internal bool IsNative { get; set; }

		internal bool IsGlobal { get; set; }

		/// <summary>
		/// Callback given to the type resolver in FromTokens; every declaration in the collection
		/// uses this one type.
		/// </summary>
		private void SetType(IType type)
		{
			this.type = type;
		}

		/// <summary>
		/// Run-time progress is kept in the context keyed by this object, not in fields.
		/// </summary>
		internal virtual void Initialize(EContext context)
		{
			context.SetState(this, new ExpressionState());
		}

		/// <summary>
		/// Callback for the expression stack: stores the evaluated initializer at the current
		/// declaration's index and advances the counter, so the next Execute call creates that
		/// variable.
		/// </summary>
		internal void OnExpressionEvaluated(EContext context, IValue value)
		{
			ExpressionState expState = (ExpressionState)context.GetState(this);
			expState[expState.EvaluatingExpressionNumber] = value;
			expState.EvaluatingExpressionNumber++;
		}

		/// <summary>
		/// Each call first finishes the previous declaration if its initializer has delivered a
		/// value, then starts the next declaration. For "a = 1, b", call 1 pushes a's initializer
		/// and returns false, and the callback stores 1 in slot 0 and sets the counter to 1. Call 2
		/// creates a, then creates b directly; the counter reaches 2 and it returns true.
		/// </summary>
		internal bool Execute(EContext context, OnVariableCreatedDelegate variableCreated)
		{
			ExpressionState expState = (ExpressionState)context.GetState(this);

			if (expState.EvaluatingExpressionNumber > 0)
			{
				int valueNumber = expState.EvaluatingExpressionNumber - 1;
				// Only a stored non-null value creates a variable here; a declaration without an
				// initializer is created in the branch below.
				if (expState[valueNumber] != null)
				{
					Variable variable = type.New(context);
					variable.Access = access;
					variable.Name = declarations[valueNumber].Name.Text;
					variable.IsFinal = IsFinal;
					variable.IsNative = IsNative;

					IValue value = (IValue)expState[valueNumber];
					// The initializer value is cast to the variable's type before it is stored,
					// with the declaration's interval passed along.
					variable.SetValue(context, TypeUtils.CastValue(variable.Type, value, declarations[valueNumber].SourceInterval));

					AssignmentExpression.RegisterOnHeapIfApplicable(context, variable, value);
					variableCreated(context, variable);
				}
			}

			if (expState.EvaluatingExpressionNumber < declarations.Count)
			{
				VariableDeclaration declaration = declarations[expState.EvaluatingExpressionNumber];

				if (declaration.Expression != null)
				{
					// The counter is not advanced here but in OnExpressionEvaluated, so calling
					// Execute again before that callback pushes the same initializer a second
					// time.
					context.ExpressionStack.Init(context, declaration.Expression, OnExpressionEvaluated);
				}
				else
				{
					// Without an initializer the variable is created from type.New without
					// assigning any value, and the counter moves on at once.
					Variable variable = type.New(context);
					variable.Access = access;
					variable.Name = declaration.Name.Text;
					variable.IsFinal = IsFinal;
					variable.IsNative = IsNative;

					variableCreated(context, variable);
					expState.EvaluatingExpressionNumber++;
				}
			}

			// On completion the state is removed, so running the statement again needs another
			// Initialize.
			bool performed = expState.EvaluatingExpressionNumber >= declarations.Count;

			if (performed)
			{
				context.RemoveState(this);
			}

			return performed;
		}

		/// <summary>
		/// Matches names by text and returns the first hit, built from the shared type and
		/// modifiers; null means this statement does not declare the name.
		/// </summary>
		public VariableInfo GetVariableInfo(NameSourceInterval name)
		{
			foreach (VariableDeclaration declaration in declarations)
			{
				if (declaration.Name.Text == name.Text)
				{
					return new VariableInfo(name.Text, type, IsStatic, IsFinal, IsNative, IsGlobal);
				}
			}

			return null;
		}

		public void TypeCheck(CContext context)
		{
			foreach (VariableDeclaration declaration in declarations)
			{
				declaration.TypeCheck(context, type, IsStatic, IsFinal, IsNative, IsGlobal);
			}
		}

		public void FromTokens(CContext context, SourceTokenIterator iterator)
		{
			Token firstToken = iterator.Current;

			ParserUtils.RequestTypeResolver(context, iterator, SetType);

			// Names are read until one of ; ) ] } ends the list, and the terminator itself is not
			// consumed.
			while (!";)]}".Contains(iterator.Current.Value))
			{
				Token varToken = iterator.Current;
				string name = iterator.Current.Value;

				VariableDeclaration declaration = new VariableDeclaration(new NameSourceInterval(name, iterator.Current.SourceInterval));

				// A reserved word used as a name is reported, but parsing continues and the
				// declaration is still added.
				if (iterator.IsCurrent(SourceTokenType.ReservedWord))
				{
					Error error = new Error(ErrorId.IlligalVariableName, iterator.Current.SourceInterval);
					error.AddDetail(name);
					context.AddEvent(error);
				}

				iterator.Next();

				if (iterator.IsCurrent("="))
				{
					iterator.Next();
					ParserUtils.RequestExpressionResolver(context, iterator, declaration.SetExpression);
				}

				// The declaration's interval runs from its name to the last consumed token, so it
				// covers any initializer.
				declaration.SourceInterval = new TextFileInterval(varToken.SourceInterval, iterator.PreviousTextInterval);

				if (iterator.IsCurrent(","))
				{
					iterator.Next();
				}
				else if (!";)]}".Contains(iterator.Current.Value))
				{
					Error error = new Error(ErrorId.UnexpectedCharacterInDeclaration, iterator.Current.SourceInterval);
					error.AddDetail(iterator.Current.Value);
					context.AddEventAndAbort(error);
				}

				declarations.Add(declaration);
			}

			SourceInterval = new TextFileInterval(firstToken.SourceInterval, iterator.PreviousTextInterval);
		}

		internal void ToSource(CSContext context)
		{
			// With no access set, no qualifier is written.
			if (access != AccessType.Undefined)
			{
				ToSourceSub(context, CSUtils.AccessToSource(access), true);
			}
			else
			{
				ToSourceSub(context, null, true);
			}
		}

		/// <summary>
		/// Emits a field-style declaration with a fixed internal qualifier and no initializers;
		/// ToSourceInitialization writes the initializers separately.
		/// </summary>
		internal void ToSourceDeclaration(CSContext context)
		{
			ToSourceSub(context, "internal", false);
		}

		private void ToSourceSub(CSContext context, string accessQualifier, bool includeInitialization)
		{
			if (accessQualifier != null)
			{
				context.Write(accessQualifier + " ");
			}

			if (IsFinal)
			{
				context.Write("readonly ");
			}

            // Global variables are emitted as static too; for example, a final global double under
            // ToSourceDeclaration starts with "internal readonly static double ".
            if (this.IsStatic || this.IsGlobal)
			{
				context.Write("static ");
			}

			type.ToSource(context);
			context.Write(" ");

			for (int i = 0; i < declarations.Count; i++)
			{
				if (includeInitialization)
				{
					declarations[i].ToSourceLocal(context, type);
				}
				else
				{
					declarations[i].ToSourceDeclaration(context);
				}

				// Every emitted name is registered in the output scopes with the native flag
				// always false, in either output form.
				context.Scopes.RegisterVariable(declarations[i].Name.Text, type, this.IsStatic, this.IsFinal, false, this.IsGlobal);

				// A comma goes only between names, never after the last one.
				if (i < declarations.Count - 1)
				{
					context.Write(", ");
				}
			}

			context.WriteLine(";");
		}

		internal void ToSourceInitialization(CSContext context)
		{
			foreach (VariableDeclaration declaration in declarations)
			{
				declaration.ToSourceInitialization(context, type);
			}
		}
	}
}
