/*
 * The singleton "void" type. Its text and its C# source are both "void".
 */
using System;
using Interpreter.Execution;
using Interpreter.Compilation.TypeChecking;
using Interpreter.State.Variables;
using Interpreter.CSharp;

namespace Interpreter.State.Types
{
	class VoidType : IType
	{
		public static readonly VoidType Type = new VoidType();

		private VoidType()
		{
		}

		/// <summary>
		/// An error pseudo type also counts as equal to void.
		/// </summary>
		public bool Equals(IType other)
		{
			return other is VoidType || other is ErrorPseudoType;
		}

		public Variable New(EContext context)
		{
			throw new NotImplementedException();
		}

		public string Text
		{
			get
			{
				return "void";
			}
		}

		public void ToSource(CSContext context)
		{
			context.Write("void");
		}
	}
}
