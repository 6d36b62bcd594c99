/*
 * An exception whose only payload is a Class object, read back through the Class property.
 */
using System;
using Interpreter.Objects;
using Interpreter.State.Variables;

namespace Interpreter.Expressions
{
	internal class VariableToLiteralClassException : Exception
	{
		private Class theClass;

		internal VariableToLiteralClassException(Class theClass)
		{
			this.theClass = theClass;
		}

		internal Class Class
		{
			get
			{
				return theClass;
			}
		}

	}
}
