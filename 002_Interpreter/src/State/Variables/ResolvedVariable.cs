/*
 * The result of a variable lookup: the variable, plus an optional owning class and instance set
 * after construction.
 */
using Interpreter.Execution;
using Interpreter.Objects;
using Interpreter.State.Types;

namespace Interpreter.State.Variables
{
	class ResolvedVariable
	{
		private Variable variable;
		private Class theClass;
		private Instance instance; 

		internal ResolvedVariable(Variable variable)
		{
			this.variable = variable;
			this.instance = null;
		}

		internal Variable Variable
		{
			get
			{
				return variable;
			}
		}

		internal Class Class
		{
			get
			{
				return theClass;
			}
			set
			{
				theClass = value;
			}
		}

		internal Instance Instance
		{
			get
			{
				return instance;
			}
			set
			{
				instance = value;
			}
		}

		/// <summary>
		/// Static exactly when a class has been set; a set instance alone does not make the result
		/// static.
		/// </summary>
		internal bool IsStatic()
		{
			return (this.theClass != null);
		}
	}
}
