/*
 * Represents the absence of a value: its type is VoidType, reading Value throws, and it writes
 * "void" as source.
 */
using System;
using Interpreter.CSharp;
using Interpreter.State.Types;

namespace Interpreter.State.Values
{
	internal class VoidValue : IValue
	{
		public object Value
		{
			get
			{
                throw new NotSupportedException();
			}
		}

		public IType Type
		{
			get
			{
				return VoidType.Type;
			}
		}

		public void ToSource(CSContext context)
		{
			context.Write("void");
		}
	}
}
