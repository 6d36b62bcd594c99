/*
 * Represents one class or interface of the interpreted language, which is parsed from tokens, type
 * checked, loaded at run time and emitted as C#. FromTokens sorts the body into separate lists of
 * static and instance variables, constructors and methods. It queues resolvers for the superclass
 * and interfaces, and it synthesizes a parameterless constructor when a class declares none.
 * TypeCheck walks those lists inside the class scope, then reports unimplemented abstract methods
 * and duplicate signatures. Lookups search this class first and then follow the SuperClass chain;
 * the parser-facing variants record access and static errors as events. Load runs static
 * initialization one step per call and returns true only when it has finished.
 */
using System;
using System.Collections.Generic;
using Common;
using Common.Documents;
using Common.Documents.Tokens;
using Interpreter.CSharp;
using Interpreter.Compilation;
using Interpreter.Compilation.Events;
using Interpreter.Compilation.TypeChecking;
using Interpreter.Execution;
using Interpreter.Expressions;
using Interpreter.Methods;
using Interpreter.Parsing;
using Interpreter.Resolving;
using Interpreter.State;
using Interpreter.State.Types;
using Interpreter.State.Values;
using Interpreter.State.Variables;
using Interpreter.Tokens;

namespace Interpreter.Objects
{
	class Class : IType, ITypeCheckable
	{
		/// <summary>
		/// Set by Load once every static declaration has been evaluated. Until then, Load keeps
		/// returning false.
		/// </summary>
		protected bool isLoaded;
		private NameSourceInterval name;
		private bool isAbstract;
		private bool isInterface;
		protected bool isFinal;
		/// <summary>
		/// Filled through AddInterface. It is searched by IsSubClassOf and
		/// RemainingAbstractMethods, and it is written after the superclass in the C# output.
		/// </summary>
		private List<Class> interfaces;
		/// <summary>
		/// Static declarations that Load evaluates in list order. The variables they create land in
		/// classVariables through OnVariableCreated.
		/// </summary>
		private List<MemberVariableDeclaration> classVariableDeclarations;
		/// <summary>
		/// Runtime static variables that ResolveVariable searches by name. The list stays empty
		/// until Load has run the matching declarations.
		/// </summary>
		private List<Variable> classVariables;
		/// <summary>
		/// Static methods are kept apart from instance methods because FromTokens sorts methods by
		/// the static qualifier. ResolveMethod and the static-call checks rely on this split.
		/// </summary>
		private List<AbstractMethod> classMethods;
		private List<MemberVariableDeclaration> instanceVariableDeclarations;
		protected List<AbstractMethod> instanceMethods;
		private List<Constructor> constructors;

		/// <summary>
		/// Every recursive lookup below follows this link and stops where it is null.
		/// </summary>
		internal Class SuperClass { get; set; }

		/// <summary>
		/// Starts as a concrete, non-final, non-interface class with empty member lists. The name
		/// stays unset until the other constructor or FromTokens supplies it.
		/// </summary>
		public Class ()
		{
			this.isLoaded = false;
			this.isAbstract = false;
			this.isFinal = false;
			this.isInterface = false;
			this.SuperClass = null;
			this.interfaces = new List<Class> ();
			this.classVariableDeclarations = new List<MemberVariableDeclaration> ();
			this.classVariables = new List<Variable> ();
			this.classMethods = new List<AbstractMethod> ();
			this.instanceVariableDeclarations = new List<MemberVariableDeclaration> ();
			this.constructors = new List<Constructor> ();
			this.instanceMethods = new List<AbstractMethod> ();
		}

		public Class (NameSourceInterval name)
			: this ()
		{
			this.name = name;
		}

		public NameSourceInterval Name
		{
			get { return this.name; }
		}

		public bool IsAbstract
		{
			get { return this.isAbstract; }
		}

		public bool IsInterface
		{
			get { return this.isInterface; }
		}

		public bool IsFinal
		{
			get { return this.isFinal; }
		}

		public bool IsLoaded
		{
			get { return this.isLoaded; }
		}

		/// <summary>
		/// Copied from the compile context at the start of FromTokens.
		/// </summary>
		public bool InStandardLibrary { get; set; }

		public void AddInterface (Class aInterface)
		{
			this.interfaces.Add (aInterface);
		}

		/// <summary>
		/// Returns a new ObjectReferenceVariable typed by this class in the given execution
		/// context.
		/// </summary>
		public Variable New (EContext context)
		{
			return new ObjectReferenceVariable (context, this);
		}

		internal List<MemberVariableDeclaration> InstanceVariableDeclarations
		{
			get { return this.instanceVariableDeclarations; }
		}

		/// <summary>
		/// Matches static variables by exact name text and stamps the result with the class that
		/// owns the variable. If nothing matches, the superclass chain is searched, and the result
		/// is null when no class in the chain has the name. Only variables already created by Load
		/// can be found.
		/// </summary>
		internal ResolvedVariable ResolveVariable (NameSourceInterval name)
		{
			foreach (Variable variable in this.classVariables) {
				if (variable.Name == name.Text) {
					ResolvedVariable resolvedVariable = new ResolvedVariable (variable);
					resolvedVariable.Class = this;

					return resolvedVariable;
				}
			}
			return this.SuperClass != null ? this.SuperClass.ResolveVariable (name) : null;
		}

		/// <summary>
		/// Picks a constructor for runtime argument values. With super set, only the direct
		/// superclass's own constructors are searched, and the result is null if there is no
		/// superclass. Otherwise, the first exact match returns at once; failing that, the last
		/// constructor that CanHandle the arguments is returned with ExactMatch false, or null if
		/// none can.
		/// </summary>
		public ResolvedConstructor ResolveConstructor (List<IValue> parameters, bool super)
		{
			if (super) {
				if (this.SuperClass != null)
					return this.SuperClass.ResolveConstructor (parameters, false);

				return null;
			}

			ResolvedConstructor resolvedConstructor = null;
			foreach (Constructor constructor in this.constructors) {
				if (constructor.CanHandle (parameters)) {
					resolvedConstructor = new ResolvedConstructor (constructor);
					if (constructor.CanHandleExact (parameters)) {
						resolvedConstructor.ExactMatch = true;
						return resolvedConstructor;
					}
				}
			}
			return resolvedConstructor;
		}

		/// <summary>
		/// Applies the same selection rule as the value overload, but to argument expressions.
		/// </summary>
		public ResolvedConstructor ResolveConstructor (List<IExpression> parameters, bool super)
		{
			if (super) {
				if (this.SuperClass != null)
					return this.SuperClass.ResolveConstructor (parameters, false);

				return null;
			}

			ResolvedConstructor resolvedConstructor = null;
			foreach (Constructor constructor in this.constructors) {
				if (constructor.CanHandle (parameters)) {
					resolvedConstructor = new ResolvedConstructor (constructor);
					if (constructor.CanHandleExact (parameters)) {
						resolvedConstructor.ExactMatch = true;
						return resolvedConstructor;
					}
				}
			}
			return resolvedConstructor;
		}

		/// <summary>
		/// Prefers an exact instance method, then an exact static method, then any compatible
		/// instance method, then any compatible static method. With super set, the search starts at
		/// the superclass, and that superclass search does continue up the chain.
		/// </summary>
		public ResolvedMethod ResolveMethod (NameSourceInterval name, List<IExpression> parameters, bool super)
		{
			if (super) {
				if (this.SuperClass != null)
					return this.SuperClass.ResolveMethod (name, parameters, false);

				return null;
			}

			ResolvedMethod resolvedMethod = null;

			ResolvedMethod bestInstanceMethod = this.ResolveMethodSub (name, parameters, this.instanceMethods);
			if ((bestInstanceMethod != null) && (bestInstanceMethod.ExactMatch)) {
				resolvedMethod = bestInstanceMethod;
			} else {
				ResolvedMethod bestClassMethod = this.ResolveMethodSub (name, parameters, classMethods);
				if ((bestClassMethod != null) && (bestClassMethod.ExactMatch)) {
					resolvedMethod = bestClassMethod;
				} else {
					if (bestInstanceMethod != null) {
						resolvedMethod = bestInstanceMethod;
					} else {
						resolvedMethod = bestClassMethod;
					}
				}
			}

			// A non-exact local result can still be replaced from the superclass chain. For
			// example, if a local foo(Object) is merely compatible and a superclass foo(int) is
			// exact, the superclass method is returned. A superclass candidate that is only
			// compatible wins only when nothing matched here.
			if ((resolvedMethod == null) || (!resolvedMethod.ExactMatch)) {
				if (this.SuperClass != null) {
					ResolvedMethod bestSuperClassMethod = this.SuperClass.ResolveMethod (name, parameters, false);
					if (bestSuperClassMethod != null) {
						if (bestSuperClassMethod.ExactMatch || (resolvedMethod == null))
							return bestSuperClassMethod;
					}
				}
			}
			return resolvedMethod;
		}

		/// <summary>
		/// Scans one list with the first-exact/last-compatible rule that ResolveConstructor uses,
		/// comparing names by text.
		/// </summary>
		private ResolvedMethod ResolveMethodSub (NameSourceInterval name, List<IExpression> parameters, List<AbstractMethod> methods)
		{
			ResolvedMethod resolvedMethod = null;
			foreach (Method method in methods) {
				if (method.Name.Text == name.Text) {
					if (method.CanHandle (parameters)) {
						resolvedMethod = new ResolvedMethod (method);
						if (method.CanHandleExact (parameters)) {
							resolvedMethod.ExactMatch = true;
							break;
						}
					}
				}
			}
			return resolvedMethod;
		}

		/// <summary>
		/// Returns true when this class or any superclass has an instance method with this name
		/// whose parameters match the formal list exactly. Interfaces are not searched.
		/// </summary>
		internal bool HasInstanceMethod (NameSourceInterval name, List<FormalParameter> parameters)
		{
			foreach (Method method in this.instanceMethods) {
				if (method.Name.Text == name.Text)
					if (method.CanHandleExact (parameters))
						return true;
			}
			if (this.SuperClass != null)
				return this.SuperClass.HasInstanceMethod (name, parameters);

			return false;
		}

		/// <summary>
		/// Compares by reference identity. ErrorPseudoType is also treated as equal, so an operand
		/// already typed as an error matches this class.
		/// </summary>
		public bool Equals (IType other)
		{
			return (this == other) || (other is ErrorPseudoType);
		}

		/// <summary>
		/// Load casts this state back without checking it, so this has to run before the first Load
		/// of this class.
		/// </summary>
		internal void Initialize (EContext context)
		{
			context.SetState (this, new ExpressionState ());
		}

		/// <summary>
		/// Passed as the callback to each static declaration's Evaluate, so that every created
		/// variable becomes visible to ResolveVariable.
		/// </summary>
		void OnVariableCreated (EContext context, Variable variable)
		{
			this.classVariables.Add (variable);
		}

		/// <summary>
		/// Each call does at most one step and returns false while work remains, so the caller must
		/// keep calling until it returns true. The progress lives in the ExpressionState stored for
		/// this class.
		/// </summary>
		internal bool Load (EContext context)
		{
			// The superclass is loaded first, so its statics exist for this class's code.
			if (this.SuperClass != null && !this.SuperClass.IsLoaded) {
				// The superclass state is created lazily here because its Load reads that state
				// unchecked.
				if (context.GetState (this.SuperClass) == null)
					this.SuperClass.Initialize (context);
				this.SuperClass.Load (context);
				// Returns false even when the superclass finished during this call, so this
				// class's own initializers start on the next call.
				return false;
			}
			ExpressionState expressionState = (ExpressionState)context.GetState (this);
			// EvaluatingExpressionNumber indexes the next static declaration. For example, with
			// two declarations, the values 0 and 1 evaluate them and 2 marks the class loaded.
			if (expressionState.EvaluatingExpressionNumber < this.classVariableDeclarations.Count) {

				MemberVariableDeclaration classVariableDeclaration = this.classVariableDeclarations [expressionState.EvaluatingExpressionNumber];
				classVariableDeclaration.CreateStateIfNone (context);
				// The index advances only when Evaluate reports completion. Otherwise, the same
				// declaration, with the state created just above, is evaluated again on the next
				// Load.
				if (classVariableDeclaration.Evaluate (context, this.OnVariableCreated))
					++expressionState.EvaluatingExpressionNumber;
				
				return false;
			}
			this.isLoaded = true;

			return true;
		}

		/// <summary>
		/// Checks members in a fixed order inside the class scope: instance variables, static
		/// variables, constructors, instance methods, then static methods. The class-level checks
		/// run after the scope is exited.
		/// </summary>
		public void TypeCheck (CContext context)
		{
			context.Scopes.EnterClass (this);

			foreach (MemberVariableDeclaration variableDeclaration in this.instanceVariableDeclarations) {
				variableDeclaration.TypeCheck (context);
			}

			foreach (MemberVariableDeclaration variableDeclaration in this.classVariableDeclarations) {
				variableDeclaration.TypeCheck (context);
			}

			foreach (Constructor constructor in this.constructors) {
				constructor.TypeCheck (context);
			}

			foreach (AbstractMethod method in this.instanceMethods) {
				method.TypeCheck (context);
			}

			foreach (AbstractMethod method in this.classMethods) {
				method.TypeCheck (context);
			}

			context.Scopes.ExitClass (this);

			// Only concrete classes must implement every inherited abstract method. A single error
			// is reported at the class name, however many methods remain.
			if ((!this.isAbstract) && (!IsInterface)) {
				List<AbstractMethod> abstractMethods = new List<AbstractMethod> ();
				this.RemainingAbstractMethods (new List<AbstractMethod> (), abstractMethods);

				if (abstractMethods.Count > 0) {
					context.AddEvent (new Error (ErrorId.ClassMustBeAbstractItDoesNotImplementAllMethod, this.name.SourceInterval));
				}
			}

			// Each member of a duplicated pair is tested on its own, so two identical constructors
			// produce two errors, one at each name. The methods below behave the same way.
			foreach (Constructor constructor in this.constructors) {
				if (this.CheckMultipleDeclarationOfConstructor (constructor)) {
					Error error = new Error (ErrorId.AnotherConstructorWithSameFormalParameters, constructor.Name.SourceInterval);
					error.AddDetail (this.Name.Text);
					context.AddEvent (error);
				}
			}

			foreach (AbstractMethod method in this.instanceMethods) {
				if (this.CheckMultipleDeclarationOfMethod (method)) {
					Error error = new Error (ErrorId.AnotherMethodInClassWithSameSignature, method.Name.SourceInterval);
					error.AddDetail (this.Name.Text);
					error.AddDetail (method.Name.Text);
					context.AddEvent (error);
				}
			}

			foreach (AbstractMethod method in this.classMethods) {
				if (this.CheckMultipleDeclarationOfMethod (method)) {
					Error error = new Error (ErrorId.AnotherMethodInClassWithSameSignature, method.Name.SourceInterval);
					error.AddDetail (this.Name.Text);
					error.AddDetail (method.Name.Text);
					context.AddEvent (error);
				}
			}
		}

		/// <summary>
		/// The reference test keeps a constructor from matching itself.
		/// </summary>
		private bool CheckMultipleDeclarationOfConstructor (AbstractMethod targetConstructor)
		{
			foreach (AbstractMethod constructor in this.constructors) {
				if ((constructor != targetConstructor) && constructor.SignatureEquals (targetConstructor))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Searches both instance and static methods, so a static method and an instance method
		/// with the same signature also count as duplicates. SignatureEquals receives false as its
		/// second argument here.
		/// </summary>
		private bool CheckMultipleDeclarationOfMethod (AbstractMethod targetMethod)
		{
			foreach (AbstractMethod method in this.instanceMethods) {
				if ((method != targetMethod) && method.SignatureEquals (targetMethod, false))
					return true;
			}

			foreach (AbstractMethod method in this.classMethods) {
				if ((method != targetMethod) && method.SignatureEquals (targetMethod, false))
					return true;
			}

			return false;
		}

		private void RemainingAbstractMethods (List<AbstractMethod> implementedMethods, List<AbstractMethod> abstractMethods)
		{
			foreach (AbstractMethod method in this.instanceMethods) {
				bool alreadyImplemented = false;
				foreach (AbstractMethod alreadyImplementedMethod in implementedMethods) {
					if (alreadyImplementedMethod.SignatureEquals (method)) {
						alreadyImplemented = true;
						break;
					}
				}

				if (!alreadyImplemented) {
					if (method.IsAbstract) {
						abstractMethods.Add (method);
					} else {
						implementedMethods.Add (method);
					}
				}
			}

			if (SuperClass != null)
				SuperClass.RemainingAbstractMethods (implementedMethods, abstractMethods);

			foreach (Class iface in this.interfaces) {
				iface.RemainingAbstractMethods (implementedMethods, abstractMethods);
			}
		}


		/// <summary>
		/// Resolves with the plain overload, then records access and static errors. The method is
		/// still returned after an error; only a failed resolution yields null.
		/// </summary>
		public ResolvedMethod ResolveMethod (ParserContext context, NameSourceInterval name, List<IExpression> parameters, TriState mustBeStatic, bool super)
		{
			ResolvedMethod resolvedMethod = this.ResolveMethod (name, parameters, super);
			if (resolvedMethod != null) {
				// A non-public method needs the current class to be the declaring class or a
				// subclass of it. IsSubClassOf also counts implemented interfaces.
				if ((!context.Scopes.InsideClass () || !context.Scopes.CurrentClass.IsSubClassOf (resolvedMethod.Method.Class)) && (resolvedMethod.Method.Access != AccessType.Public)) {
					Error error = new Error (ErrorId.NotAccessableBecauseItIsNotPublic, name.SourceInterval);
					error.AddDetail (name.Text);
					context.AddEvent (error);
				} else if (!context.Scopes.InsideClass () || (resolvedMethod.Method.Class != context.Scopes.CurrentClass)) {
					if (resolvedMethod.Method.Access == AccessType.Private) {
						Error error = new Error (ErrorId.NotAccessableBecauseItIs, name.SourceInterval);
						error.AddDetail (name.Text);
						error.AddDetail (resolvedMethod.Method.Access);
						context.AddEvent (error);
					}
				}

				// True requires a static method, False forbids one, and any other TriState value
				// skips this check.
				if (mustBeStatic == TriState.True) {
					if (!(resolvedMethod.Method is ClassMethod)) {
						Error error = new Error (ErrorId.CannotCallMethodBecauseItIsNotStatic, name.SourceInterval);
						error.AddDetail (name.Text);
						context.AddEvent (error);
					}
				} else if (mustBeStatic == TriState.False) {
					if (resolvedMethod.Method is ClassMethod) {
						Error error = new Error (ErrorId.CannotCallMethodBecauseItIsStatic, name.SourceInterval);
						error.AddDetail (name.Text);
						context.AddEvent (error);
					}
				}
				return resolvedMethod;
			}
			return null;
		}

		/// <summary>
		/// Finds a member variable for the parser. The name this is answered directly, and it is an
		/// error when this class is not the current one or when a static access is required. Static
		/// declarations are searched before instance ones, and a static mismatch is reported while
		/// the match is still returned. With super set, this class is skipped. A missing name
		/// yields null after the whole chain has been walked.
		/// </summary>
		public VariableInfo GetVariableInfo (ParserContext context, NameSourceInterval name, TriState mustBeStatic, bool super)
		{
			if (!super) {
				if (name.Text == "this") {
					if (this != context.Scopes.CurrentClass) {
						Error error = new Error (ErrorId.NotAccessable, name.SourceInterval);
						error.AddDetail (name.Text);
						context.AddEvent (error);
					} else if (mustBeStatic == TriState.True) {
						Error error = new Error (ErrorId.CannotAccessVariableBecauseItIsNotStatic, name.SourceInterval);
						error.AddDetail (name.Text);
						context.AddEvent (error);
					}
					return new VariableInfo ("this", this, false, true, false, false);
				}

				foreach (MemberVariableDeclaration declaration in this.classVariableDeclarations) {
					VariableInfo variableInfo = this.GetVariableInfoSub (context, declaration, name);
					if (variableInfo != null) {
						if (mustBeStatic == TriState.False) {
							Error error = new Error (ErrorId.CannotAccessVariableBecauseItIsStatic, name.SourceInterval);
							error.AddDetail (name.Text);
							context.AddEvent (error);
						}
						return variableInfo;
					}
				}

				foreach (MemberVariableDeclaration declaration in this.instanceVariableDeclarations) {
					VariableInfo variableInfo = this.GetVariableInfoSub (context, declaration, name);
					if (variableInfo != null) {
						if (mustBeStatic == TriState.True) {
							Error error = new Error (ErrorId.CannotAccessVariableBecauseItIsNotStatic, name.SourceInterval);
							error.AddDetail (name.Text);
							context.AddEvent (error);
						}
						return variableInfo;
					}
				}
			}

			if (this.SuperClass != null) {
				return this.SuperClass.GetVariableInfo (context, name, mustBeStatic, false);
			}
			return null;
		}

		/// <summary>
		/// Asks the declaration whether it declares the name, then applies the access rules. A
		/// non-public variable needs the current class to be this class or a subclass of it. A
		/// private variable also needs the current method, when there is one, to belong to this
		/// class.
		/// </summary>
		private VariableInfo GetVariableInfoSub (ParserContext context, MemberVariableDeclaration declaration, NameSourceInterval name)
		{
			VariableInfo variableInfo = declaration.GetVariableInfo (name);
			if (variableInfo != null) {
				if ((declaration.Access != AccessType.Public) && (!context.Scopes.InsideClass () || !context.Scopes.CurrentClass.IsSubClassOf (this))) {
					Error error = new Error (ErrorId.NotAccessableBecauseItIsNotPublic, name.SourceInterval);
					error.AddDetail (name.Text);
					context.AddEvent (error);
				} else if (declaration.Access == AccessType.Private) {
					if (!context.Scopes.InsideClass () || ((context.Scopes.CurrentMethod != null) && (this != context.Scopes.CurrentMethod.Class))) {
						Error error = new Error (ErrorId.NotAccessableBecauseItIs, name.SourceInterval);
						error.AddDetail (name.Text);
						error.AddDetail (declaration.Access);
						context.AddEvent (error);
					}
				}
			}
			return variableInfo;
		}

		/// <summary>
		/// Reflexive, and follows both the superclass chain and the implemented interfaces
		/// recursively. As a result, a class counts as a subclass of every interface it implements.
		/// </summary>
		internal bool IsSubClassOf (Class aClass)
		{
			if (aClass == this)
				return true;

			if ((this.SuperClass != null) && (this.SuperClass.IsSubClassOf (aClass)))
				return true;

			foreach (Class iface in this.interfaces) {
				if (iface.IsSubClassOf (aClass))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Delegates to each constructor's own SuperCallFirstCheck, except in the class named
		/// Object, which gets no implicit superclass.
		/// </summary>
		public void SuperCallFirstCheck ()
		{
			if (this.name.Text != "Object") {
				foreach (Constructor constructor in this.constructors) {
					constructor.SuperCallFirstCheck ();
				}
			}
		}

		/// <summary>
		/// Parses the header and the body of a class or interface. Superclass and interface names
		/// are only queued as resolvers here, not looked up.
		/// </summary>
		public void FromTokens (CContext context, SourceTokenIterator iterator, QualifierCollection qualifiers)
		{
			this.InStandardLibrary = context.InStandardLibrary;

			this.isAbstract = qualifiers.IsAbstract ();
			this.isFinal = qualifiers.IsFinal ();

			// If neither keyword is present, isInterface keeps its default of false and no error
			// is raised here.
			if (iterator.IsCurrent (SourceTokenType.ReservedWord, "class")) {
				this.isInterface = false;
				iterator.Next ();

				qualifiers.IllegalForClass ();
			} else if (iterator.IsCurrent (SourceTokenType.ReservedWord, "interface")) {
				this.isInterface = true;
				iterator.Next ();

				qualifiers.IllegalForInterface ();
			}

			if (iterator.IsCurrent (SourceTokenType.Identifier)) {
				this.name = new NameSourceInterval (iterator.Current);
				iterator.Next ();

				// An existing class with this name is reported, but parsing continues.
				if (context.GetClass (this.name.Text) != null) {
					Error error = new Error (ErrorId.ClassNameAlreadyUsed, this.name.SourceInterval);
					error.AddDetail (this.name.Text);
					context.AddEvent (error);
				}
			} else {
				context.AddEventAndAbort (new Error (ErrorId.MissingClassName, iterator.CurrentTextInterval));
			}

			if (iterator.IsCurrent (SourceTokenType.ReservedWord, "extends")) {
				iterator.Next ();

				if (iterator.IsCurrent (SourceTokenType.Identifier)) {
					context.ResolverBase.Add (new SuperClassResolver (this, iterator.Current));
					iterator.Next ();
				} else {
					context.AddEvent (new Error (ErrorId.MissingNameOfSuperClass, iterator.Current.SourceInterval));
				}
			} else {
				// Without extends, every class except Object gets Object as its implicit
				// superclass.
				if (this.name.Text != "Object")
					context.ResolverBase.Add (new SuperClassResolver (this, new Token (SourceTokenType.Identifier, "Object")));
			}

			if (iterator.IsCurrent (SourceTokenType.ReservedWord, "implements")) {
				iterator.Next ();

				if (iterator.IsCurrent (SourceTokenType.Identifier)) {
					context.ResolverBase.Add (new InterfaceResolver (this, iterator.Current));
					iterator.Next ();

					// Reads a comma-separated list and stops with one error at the first comma
					// that is not followed by a name.
					while (iterator.IsCurrent (TokenType.Delimiter, ",")) {
						iterator.Next ();

						if (iterator.IsCurrent (SourceTokenType.Identifier)) {
							context.ResolverBase.Add (new InterfaceResolver (this, iterator.Current));
							iterator.Next ();
						} else {
							context.AddEvent (new Error (ErrorId.MissingNameOfInterface, iterator.CurrentTextInterval));
							break;
						}
					}
				} else {
					context.AddEvent (new Error (ErrorId.MissingNameOfInterface, iterator.CurrentTextInterval));
				}
			}

			iterator.Skip ("{");

			ProgramElementIterator programElementIterator = new ProgramElementIterator (context, iterator, this.name.Text);
			while (programElementIterator.HasMore ()) {
				ProgramElement programElement = programElementIterator.Next ();

				// Interface members are implicitly public. A class member without an access
				// qualifier is reported but still added with that access type.
				AccessType accessType = this.IsInterface ? AccessType.Public : programElementIterator.Qualifiers.GetAccessType ();
				if (accessType == AccessType.Undefined) {
					context.AddEvent (new Error (ErrorId.MissingAccessQualifier, iterator.Current.SourceInterval));
				}

				if (programElement == ProgramElement.Constructor) {
					if (this.isInterface) {
						context.AddEvent (new Error (ErrorId.InterfaceCannotHaveConstructor, iterator.Current.SourceInterval));
					}

					programElementIterator.Qualifiers.IllegalForConstructor ();

					if (programElementIterator.Qualifiers.IsAbstract ()) {
						context.AddEvent (new Error (ErrorId.ConstructorCannotBeAbstract, iterator.Current.SourceInterval));
					}

					Constructor constructor = new Constructor (this);
					constructor.FromTokens (context, iterator, programElementIterator.Qualifiers, this.isInterface);
					constructor.Access = accessType;
					this.constructors.Add (constructor);
				} else if (programElement == ProgramElement.MethodDeclaration) {
					Method method;
					// The static qualifier decides which list the method joins, and with it how
					// ResolveMethod and the static checks treat the method.
					if (programElementIterator.Qualifiers.IsStatic ()) {
						method = new ClassMethod (this);
						this.classMethods.Add (method);
					} else {
						method = new InstanceMethod (this);
						this.instanceMethods.Add (method);
					}
					method.Access = accessType;
					method.FromTokens (context, iterator, programElementIterator.Qualifiers, this.isInterface);
				} else if (programElement == ProgramElement.VariableDeclaration) {
					if (this.isInterface) {
						context.AddEvent (new Error (ErrorId.CannotDeclareVariablesInInterface, iterator.Current.SourceInterval));
					}
					
					MemberVariableDeclaration variableDeclaration = new MemberVariableDeclaration ();
					variableDeclaration.Access = accessType;
					variableDeclaration.FromTokens (context, iterator, programElementIterator.Qualifiers);
					// Only static declarations join the list that Load evaluates; instance
					// declarations are exposed through InstanceVariableDeclarations.
					if (programElementIterator.Qualifiers.IsStatic ()) {
						this.classVariableDeclarations.Add (variableDeclaration);
					} else {
						this.instanceVariableDeclarations.Add (variableDeclaration);
					}

					iterator.Skip (";");
				
				} else {
					// An element that is none of the three kinds is reported through
					// AddEventAndAbort.
					context.AddEventAndAbort (new Error (ErrorId.UnexpectedContentInClass, iterator.Current.SourceInterval));
				}
			}
			iterator.Skip ("}");

			// A class without constructors gets a synthesized one. The text public Name() {
			// super(); } is tokenized and parsed like user code, with super() left out for Object.
			// The constructor is marked SkipInDebug, and InStandardLibrary is forced to true
			// during parsing and restored afterwards.
			if ((!this.IsInterface) && (this.constructors.Count == 0)) {
                var wasInStandardLibrary = context.InStandardLibrary;
                context.InStandardLibrary = true;

                string superLine = "";
				if (this.name.Text != "Object")
					superLine = " super(); ";

				string text = "public " + this.name.Text + "() {" + superLine + "}";

				SourceTokenIterator iter = new SourceTokenIterator ();
				iter.FromText (text);
				ProgramElementIterator programIterator = new ProgramElementIterator (context, iter, this.name.Text);
				// Next classifies the element and fills Qualifiers, which supply the access type
				// of the synthesized constructor.
				programIterator.Next ();

				Constructor constructor = new Constructor (this);
				constructor.FromTokens (context, iter, programIterator.Qualifiers, this.isInterface);
				constructor.Access = programIterator.Qualifiers.GetAccessType ();
				constructor.SkipInDebug = true;
				this.constructors.Add (constructor);
			
                context.InStandardLibrary = wasInStandardLibrary;
            }
		}

		public string Text
		{
			get { return this.name.Text; }
		}

		public override string ToString ()
		{
			return "[Class: name=" + this.name.Text + "]";
		}

		/// <summary>
		/// Writes only the class name, for use where this class appears as a type.
		/// </summary>
		public void ToSource (CSContext context)
		{
			context.WriteClassName (this.name);
		}

		/// <summary>
		/// Emits the full C# declaration, which is always internal. An interface gets only its
		/// instance methods. A class maps abstract and final to abstract and sealed, puts the
		/// superclass before its interfaces after the colon, and writes instance members before
		/// static ones, each group under a banner only when the group is non-empty.
		/// </summary>
		public void ToSourceAsClass (CSContext context)
		{
			context.Scopes.EnterClass (this);

			context.Write ("internal ");

			if (this.IsInterface) {
				context.Write ("interface ");
				context.WriteClassName (name);
				context.WriteLine (" {");

				using (context.CreateIndenter ()) {
					foreach (AbstractMethod method in this.instanceMethods) {
						method.ToSource (context);
					}
				}

			} else {
				if (this.IsAbstract) {
					context.Write ("abstract ");
				}
				if (this.IsFinal) {
					context.Write ("sealed ");
				}
				context.Write ("class ");
				context.WriteClassName (name);

				if ((this.SuperClass != null) || (this.interfaces.Count > 0)) {
					context.Write (" : ");

					if (this.SuperClass != null) {
						context.WriteClassName (this.SuperClass.Name);
						if (this.interfaces.Count > 0) {
							context.Write (", ");
						}
					}

					for (int i = 0; i < this.interfaces.Count; ++i) {
						context.WriteClassName(this.interfaces [i].Name);
						if (i < this.interfaces.Count - 1) {
							context.Write (", ");
						}
					}
				}
				context.WriteLine (" {");
				
				using (context.CreateIndenter ()) {
					if ((this.instanceVariableDeclarations.Count > 0) || (this.constructors.Count > 0) || (this.instanceMethods.Count > 0)) {
						context.WriteLine ("/*");
						context.WriteLine (" * instance members");
						context.WriteLine (" */");
					}

					foreach (MemberVariableDeclaration variableDeclaration in this.instanceVariableDeclarations) {
						variableDeclaration.ToSource (context);
					}
					if (this.instanceVariableDeclarations.Count > 0) {
						context.WriteLine ();
					}

					foreach (Constructor constructor in this.constructors) {
						constructor.ToSource (context);
						context.WriteLine ();
					}
					foreach (AbstractMethod method in this.instanceMethods) {
						method.ToSource (context);
						context.WriteLine ();
					}
					
					if ((this.classVariableDeclarations.Count > 0) || (this.classMethods.Count > 0)) {
						context.WriteLine ("/*");
						context.WriteLine (" * class members");
						context.WriteLine (" */");
					}

					foreach (MemberVariableDeclaration variableDeclaration in this.classVariableDeclarations) {
						variableDeclaration.ToSource (context);
					}
					if (this.classVariableDeclarations.Count > 0) {
						context.WriteLine ();
					}
					foreach (AbstractMethod method in this.classMethods) {
						method.ToSource (context);
						context.WriteLine ();
					}
				}
				
				// Each member above is followed by a blank line, so the trailing empty lines are
				// trimmed before the closing brace.
				context.UndoEmptyLines ();
			}
			context.WriteLine ("}");
			context.WriteLine ();

			// Pairs with the EnterClass at the start, so the scope stack is balanced for both the
			// interface and the class path.
			context.Scopes.ExitClass (this);
		}
	}
}
