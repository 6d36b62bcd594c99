/*
 * Refers to a run-time Instance; equality code compares the Instance returned by Value by
 * identity.
 */
using Interpreter.CSharp;
using System;
using Interpreter.Compilation;
using Interpreter.Compilation.Events;
using Interpreter.Expressions;
using Interpreter.Objects;
using Interpreter.Resolving;
using Interpreter.State.Types;

namespace Interpreter.State.Values
{
	internal class ObjectReferenceValue : IObjectReferenceValue
	{
		private Instance instance;

		internal ObjectReferenceValue(Instance instance)
		{
			this.instance = instance;
		}

		public virtual object Value
		{
			get
			{
				return instance;
			}
		}

		public virtual IType Type
		{
			get
			{
				// The type is the instance's own class, read afresh on each access.
				return instance.Class;
			}
		}

		public void ToSource(CSContext context)
		{
			// These references cannot be written as C# source; calling ToSource throws
			// NotSupportedException.
			throw new NotSupportedException();
		}
	}
}
