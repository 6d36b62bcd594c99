/*
 * Tracks the nesting a parser or type checker is in: a list of variable scopes, innermost first,
 * plus stacks of the enclosing classes and methods. Each Enter call is meant to be paired with its
 * Exit; entering a class or method pushes it and adds a ClassScope or MethodScope, and leaving
 * pops both. Variable lookups walk the scopes from inner to outer and ask the Class itself for
 * class scopes, while method resolution goes through the current class.
 */
using Interpreter.Expressions;
using Interpreter.Methods;
using Interpreter.Objects;
using Interpreter.State.Types;
using System.Collections.Generic;
using System.Linq;
using Common;

namespace Interpreter.Parsing
{
	public class ScopeStack
	{
		private List<LocalScope> scopes;
		private Stack<Class> currentClass;
		private Stack<AbstractMethod> currentMethod;

		internal ScopeStack()
		{
			this.scopes = new List<LocalScope>();
			this.currentClass = new Stack<Class>();
			this.currentMethod = new Stack<AbstractMethod>();
		}

		internal Class CurrentClass
		{
			get
			{
				//note: may be null
				if (this.currentClass.Count > 0)
				{
					return this.currentClass.Peek();
				}
				return null;
			}
		}

		internal bool InsideClass()
		{
			return this.currentClass.Count > 0;
		}

		internal AbstractMethod CurrentMethod
		{
			get
			{
				//note: may be null
				if (this.currentMethod.Count > 0)
				{
					return this.currentMethod.Peek();
				}
				return null;
			}
		}

		internal bool InsideMethod()
		{
			return this.currentMethod.Count > 0;
		}

		/// <summary>
		/// Static context means the current method is a ClassMethod inside a class; the result is
		/// passed as TriState.True or TriState.False to the lookups below.
		/// </summary>
		internal bool InsideStatic()
		{
			return this.CurrentClass != null && this.CurrentMethod != null && this.CurrentMethod is ClassMethod;
		}

		/// <summary>
		/// Checks the innermost scope, then returns the answer of the nearest MethodScope; other
		/// scopes are not consulted, and First() throws InvalidOperationException if no scope has
		/// been entered.
		/// </summary>
		internal bool VariableExists(string name)
		{
			if (this.scopes.First().VariableExists(name))
			{
				return true;
			}
			foreach (var scope in this.scopes)
			{
				if (scope is MethodScope)
				{
					return ((MethodScope)scope).VariableExists(name);
				}
			}
			return false;
		}

		/// <summary>
		/// The variable goes into the innermost scope; if that is a ClassScope it is silently
		/// dropped, and a name already present in that scope makes Dictionary.Add throw
		/// ArgumentException.
		/// </summary>
		internal void RegisterVariable(string name, IType type, bool isStatic, bool isFinal, bool isNative, bool isGlobal)
		{
			this.scopes.First().RegisterVariable(name, type, isStatic, isFinal, isNative, isGlobal);
		}

		internal Methods.ResolvedMethod ResolveMethod(ParserContext context, NameSourceInterval name, List<IExpression> parameters, bool super)
		{
			// Outside any class the result is null; the names "this" and "super" select a
			// constructor, the latter passing true, instead of a method.
			if (InsideClass())
			{
				if (name.Text == "this")
				{
					return CurrentClass.ResolveConstructor(parameters, false);
				}
				else if (name.Text == "super")
				{
					return CurrentClass.ResolveConstructor(parameters, true);
				}
				else
				{
					return CurrentClass.ResolveMethod(context, name, parameters, InsideStatic() ? TriState.True : TriState.False, super);
				}
			}
			else
			{
				return null;
			}
		}

		internal VariableInfo GetVariableInfo(ParserContext context, NameSourceInterval name)
		{
			// The first scope holding the name wins, so an inner declaration hides an outer one
			// with the same name; class scopes answer through their Class, not through their own
			// dictionary.
			foreach (var scope in this.scopes)
			{
				if (scope is ClassScope)
				{
					var classScope = (ClassScope)scope;
					var theVariableInfo = classScope.Class.GetVariableInfo(context, name, InsideStatic() ? TriState.True : TriState.False, false);
					if (theVariableInfo != null)
					{
						return theVariableInfo;
					}
				}
				else
				{
					var theVariableInfo = scope.GetVariableInfo(name);
					if (theVariableInfo != null)
					{
						return theVariableInfo;
					}
				}
			}
			return null;
		}

		/*
		 * Scopes
		 */

		private void EnterScope(LocalScope scope)
		{
			// Scopes are added and removed at the front, which keeps First() on the most recently
			// entered scope.
			this.scopes.InsertFirst(scope);
		}

		private void ExitScope()
		{
			this.scopes.RemoveFirst();
		}

		public void EnterGlobalScope()
		{
			this.EnterScope(new LocalScope());
		}

		public void ExitGlobalScope()
		{
			this.ExitScope();
		}

		internal void EnterLocalScope()
		{
			this.EnterScope(new LocalScope());
		}

		internal void ExitLocalScope()
		{
			this.ExitScope();
		}

		internal void EnterClass(Class c)
		{
			// A null class is ignored, and ExitClass does nothing unless given the current class,
			// so a mismatched exit leaves both the class stack and the scope list unchanged.
			if (c != null)
			{
				this.currentClass.Push(c);
				this.EnterScope(new ClassScope(c));
			}
		}

		internal void ExitClass(Class c)
		{
			if (c != null && this.CurrentClass == c)
			{
				this.currentClass.Pop();
				this.ExitScope();
			}
		}

		internal void EnterMethod(AbstractMethod m)
		{
			if (m != null)
			{
				this.currentMethod.Push(m);
				this.EnterScope(new MethodScope(m));
			}
		}

		internal void ExitMethod(AbstractMethod m)
		{
			// As with ExitClass, nothing is popped unless m is the current method.
			if (m != null && this.CurrentMethod == m)
			{
				this.currentMethod.Pop();
				this.ExitScope();
			}
		}

		/*
		 * Helper classes
		 */

		private class LocalScope
		{
			private Dictionary<string, VariableInfo> variables;

			internal LocalScope()
			{
				this.variables = new Dictionary<string, VariableInfo>();
			}

			internal bool VariableExists(string name)
			{
				return this.variables.ContainsKey(name);
			}
			
			internal virtual void RegisterVariable(string name, IType type, bool isStatic, bool isFinal, bool isNative, bool isGlobal)
			{
				var info = new VariableInfo(name, type, isStatic, isFinal, isNative, isGlobal);
				this.variables.Add(name, info);
			}

			public VariableInfo GetVariableInfo(NameSourceInterval name)
			{
				if (this.variables.ContainsKey(name.Text))
				{
					return this.variables[name.Text];
				}
				return null;
			}
		}

		private class ClassScope : LocalScope
		{
			private Class theClass;

			internal ClassScope(Class theClass)
			{
				this.theClass = theClass;
			}

			internal Class Class
			{
				get
				{
					return this.theClass;
				}
			}

			/*
			 * Not allowed to declare variables inside this one. Used only for getting class fields/properties 
			 * in extended methods.
			 */

			internal override void RegisterVariable(string name, IType type, bool isStatic, bool isFinal, bool isNative, bool isGlobal)
			{

			}
		}

		private class MethodScope : LocalScope
		{
			private AbstractMethod method;

			internal MethodScope(AbstractMethod method)
			{
				this.method = method;
			}

			internal AbstractMethod Method
			{
				get
				{
					return this.method;
				}
			}
		}
	}
}
