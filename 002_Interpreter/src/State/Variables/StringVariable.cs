/*
 * Holds a string variable's current StringValue, starting from a StringValue built with null.
 */
using Interpreter.Execution;
using Interpreter.State.Types;
using Interpreter.State.Values;

namespace Interpreter.State.Variables
{
	internal class StringVariable : Variable
	{
		private StringValue value;

		internal StringVariable(EContext context) : base(context)
		{
			value = new StringValue(null);
		}
		
		internal override IValue GetValue(EContext context)
		{
			return value;
		}

		internal override void SetValue(EContext context, IValue value)
		{
			// The cast throws InvalidCastException for any IValue that is not a StringValue.
			this.value = (StringValue)value;
		}

		internal override IType Type
		{
			get
			{
				// The type is read from the stored value rather than fixed by the variable.
				return value.Type;
			}
		}
	}
}
