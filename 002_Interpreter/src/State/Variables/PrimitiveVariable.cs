/*
 * Holds one primitive value, starting at the type's default backing value. SetValue casts to
 * PrimitiveValue, so a non-primitive value throws InvalidCastException, and Type reports the type
 * of whatever value is currently held.
 */
using Interpreter.State.Types;
using Interpreter.State.Values;
using System;
using Interpreter.Execution;
using Interpreter.Compilation;

namespace Interpreter.State.Variables
{
	internal class PrimitiveVariable : Variable
	{
		private PrimitiveValue value;

		internal PrimitiveVariable(EContext context, PrimitiveType type)
			: base(context)
		{
			this.value = PrimitiveValue.Create(type, type.DefaultBackingValue);
		}

		internal override IValue GetValue(Execution.EContext context)
		{
			return this.value;
		}

		internal override void SetValue(Execution.EContext context, IValue value)
		{
			this.value = (PrimitiveValue)value;
		}

		internal override IType Type
		{
			get { return this.value.Type; }
		}
	}
}
