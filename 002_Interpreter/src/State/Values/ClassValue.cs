/*
 * Wraps a Class as a value; the class object serves as both the value and its type.
 */
using Interpreter.CSharp;
using Interpreter.Expressions;
using Interpreter.Objects;
using Interpreter.Resolving;
using Interpreter.State.Types;

namespace Interpreter.State.Values
{
	internal class ClassValue : IValue
	{
		private Class theClass;

		/// <summary>
		/// Leaves the class null until SetClass is called; ToSource dereferences it, so it must be
		/// set first.
		/// </summary>
		internal ClassValue()
		{
		}

		internal ClassValue(Class theClass)
		{
			this.theClass = theClass;
		}

		public void SetClass(Class theClass)
		{
			this.theClass = theClass;
		}

		public object Value
		{
			get
			{
				return theClass;
			}
		}

		public IType Type
		{
			get
			{
				return theClass;
			}
		}

		public void ToSource(CSContext context)
		{
			context.WriteClassName(theClass.Name);
		}
	}
}
