/*
 * Shared base for methods and constructors. It holds a signature (name, return type, formal
 * parameters), an optional body and lists of pre- and postconditions. Subclasses parse their own
 * leading tokens and then call FromTokens here, which parses the parameter list and either a
 * braced body or a ";", and checks that a body is present exactly when the method is neither
 * abstract, native nor in an interface. TypeCheck checks parameters and body inside a method
 * scope. Invoke opens a frame, pushes the body and binds `this` and the parameters as locals.
 * Writing C# is left to subclasses through the abstract ToSource.
 */
using System;
using System.Collections.Generic;
using Interpreter.Compilation;
using Interpreter.Compilation.Events;
using Interpreter.Compilation.TypeChecking;
using Interpreter.Execution;
using Interpreter.Expressions;
using Interpreter.Objects;
using Interpreter.Parsing;
using Interpreter.State.Types;
using Interpreter.State.Values;
using Interpreter.State.Variables;
using Interpreter.Statements;
using Interpreter.Tokens;
using Common.Documents.Tokens;
using Interpreter.Consoles;
using Interpreter.CSharp;
using Interpreter.Resolving;

namespace Interpreter.Methods
{
    internal abstract class AbstractMethod : ITypeCheckable
    {
        /// <summary>
        /// Taken from the qualifiers in FromTokens; together with a null body it tells a native
        /// method apart from an abstract one.
        /// </summary>
        internal bool isNative;
        protected AccessType access;
        protected IType returnType;
        protected NameSourceInterval name;
        protected List<FormalParameter> formalParameters;
        /// <summary>
        /// Stays null for abstract, native and interface methods, and IsAbstract is derived from
        /// it.
        /// </summary>
        protected CompoundStatement body;
        protected Class theClass;
        protected List<PreCondition> preConditions;
        protected List<PostCondition> postConditions;
        /// <summary>
        /// TypeCheck registers parameters and checks the body only when Begin() returns true, and
        /// closes that work with End().
        /// </summary>
        private TypeCheckState typeCheckState;

        internal abstract void ToSource(CSContext context);
        
        internal AccessType Access
        {
            get { return access; }
            set { access = value; }
        }

        internal IType ReturnType
        {
            get { return returnType; }
            set { returnType = value; }
        }

        internal NameSourceInterval Name
        {
            get { return name; }
            set { name = value; }
        }

        internal AbstractMethod()
            : this(null)
        {
        }

        /// <summary>
        /// theClass may be null, since the parameterless constructor passes null. The return type
        /// stays null until a subclass parser sets it through SetReturnType.
        /// </summary>
        public AbstractMethod(Class theClass)
        {
            this.theClass = theClass;
            access = AccessType.Undefined;
            isNative = false;
            returnType = null;
            formalParameters = new List<FormalParameter>();
            body = null;
            preConditions = new List<PreCondition>();
            postConditions = new List<PostCondition>();
            SkipInDebug = false;
            InStandardLibrary = false;
            IsGlobal = false;
            typeCheckState = new TypeCheckState();
        }

        internal Class Class => theClass;

        /// <summary>
        /// True for any method with no body that is not native, so a bodyless interface method also
        /// counts as abstract.
        /// </summary>
        internal bool IsAbstract => body == null && !isNative;

        internal bool IsNative => isNative;

        internal bool SkipInDebug { get; set; }

        public bool InStandardLibrary { get; set; }

        public bool IsGlobal { get; set; }

        /// <summary>
        /// Method.FromTokens passes this as the callback to ParserUtils.RequestTypeResolver.
        /// </summary>
        protected void SetReturnType(IType type)
        {
            returnType = type;
        }

        /**
         * Equals
         *     
         */

        internal bool SignatureEquals(AbstractMethod other)
        {
            // The return type is also compared.
            return SignatureEquals(other, true);
        }

        /// <summary>
        /// Names must match as text, return types must be the same object when checkReturnType is
        /// set, and parameter types must match pairwise by ExactTypeMatch. Parameter names are
        /// ignored, so f(int a) and f(int b) give true.
        /// </summary>
        internal bool SignatureEquals(AbstractMethod other, bool checkReturnType)
        {
            if (name.Text == other.name.Text)
            {
                if (!checkReturnType || returnType == other.returnType)
                {
                    if (formalParameters.Count == other.formalParameters.Count)
                    {
                        for (int c = 0; c < formalParameters.Count; c++)
                        {
                            if (!TypeUtils.ExactTypeMatch(formalParameters[c].Type, other.formalParameters[c].Type))
                            {
                                return false;
                            }
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        internal void AddPreConditions(List<PreCondition> preConditions)
        {
            this.preConditions.AddRange(preConditions);
        }

        internal void AddPostConditions(List<PostCondition> postConditions)
        {
            this.postConditions.AddRange(postConditions);
        }
        
        /**
         * Can Handle
         * 
         */

        internal bool CanHandleExact(List<IExpression> actualParameters)
        {
            // The four CanHandleExact overloads differ only in where each actual type comes from
            // (expression, value, type or parameter). Counts must be equal and each pair must pass
            // ExactTypeMatch, formal type first.
            if (formalParameters.Count == actualParameters.Count)
            {
                for (int c = 0; c < formalParameters.Count; c++)
                {
                    if (!TypeUtils.ExactTypeMatch(formalParameters[c].Type, actualParameters[c].Type))
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        internal bool CanHandleExact(List<IValue> actualParameters)
        {
            if (formalParameters.Count == actualParameters.Count)
            {
                for (int c = 0; c < formalParameters.Count; c++)
                {
                    if (!TypeUtils.ExactTypeMatch(formalParameters[c].Type, actualParameters[c].Type))
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        internal bool CanHandleExact(List<IType> actualParameters)
        {
            if (formalParameters.Count == actualParameters.Count)
            {
                for (int c = 0; c < formalParameters.Count; c++)
                {
                    if (!TypeUtils.ExactTypeMatch(formalParameters[c].Type, actualParameters[c]))
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        internal bool CanHandleExact(List<FormalParameter> parameters)
        {
            // A null list counts as empty, so a method without formal parameters matches null and
            // the loop is never reached.
            if (formalParameters.Count == (parameters == null ? 0 : parameters.Count))
            {
                for (int c = 0; c < formalParameters.Count; c++)
                {
                    if (!TypeUtils.ExactTypeMatch(formalParameters[c].Type, parameters[c].Type))
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        internal bool CanHandle(List<IExpression> actualParameters)
        {
            // Unlike CanHandleExact, each actual type only needs to pass CanAssignToType with the
            // formal type as the target.
            if (formalParameters.Count == actualParameters.Count)
            {
                for (int c = 0; c < formalParameters.Count; c++)
                {
                    if (!TypeUtils.CanAssignToType(formalParameters[c].Type, actualParameters[c].Type))
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        internal bool CanHandle(List<IValue> actualParameters)
        {
            if (formalParameters.Count == actualParameters.Count)
            {
                for (int c = 0; c < formalParameters.Count; c++)
                {
                    if (!TypeUtils.CanAssignToType(formalParameters[c].Type, actualParameters[c].Type))
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        internal bool CanHandle(List<IType> actualParameters)
        {
            if (formalParameters.Count == actualParameters.Count)
            {
                for (int c = 0; c < formalParameters.Count; c++)
                {
                    if (!TypeUtils.CanAssignToType(formalParameters[c].Type, actualParameters[c]))
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        /**
         * Invoke
         *
         */

        protected void CheckPreConditions(EContext context)
        {
            // A failing precondition only writes "Precondition failed" to the execution console.
            // Execution goes on, and every remaining condition is still checked.
            foreach (PreCondition preCondition in preConditions)
            {
                if (!preCondition.Check(context))
                {
                    ExecutionConsole.I.WriteLine("Precondition failed");
                }
            }
        }

        /// <summary>
        /// Invoke does not call this; the caller supplies the method's return value. Failures are
        /// only printed, as with preconditions.
        /// </summary>
        internal void CheckPostConditions(EContext context, IValue returnValue)
        {
            foreach (PostCondition postCondition in postConditions)
            {
                if (!postCondition.Check(context, returnValue))
                {
                    ExecutionConsole.I.WriteLine("Postcondition failed");
                }
            }
        }

        /// <summary>
        /// The frame is opened first so that the locals added below land in it. The body is pushed
        /// but not run here, because Invoke returns once binding is done. parameters must hold at
        /// least formalParameters.Count values.
        /// </summary>
        internal virtual void Invoke(EContext context, Instance instance, List<IValue> parameters)
        {
            context.ActivationStack.NewFrame(context, instance, this);
            context.StatementStack.Push(context, body);
            if (instance != null)
            {
                // `this` is typed with the instance's own class and marked final, so it is bound
                // only for instance calls.
                ObjectReferenceVariable variable = new ObjectReferenceVariable(context, instance.Class);
                variable.Name = "this";
                variable.SetValue(context, new ObjectReferenceValue(instance));
                variable.IsFinal = true;
                context.AddLocalVariable(variable);
            }

            for (int c = 0; c < formalParameters.Count; c++)
            {
                FormalParameter formalParameter = formalParameters[c];
                // Each parameter gets a fresh variable from its formal type's New, and the
                // argument is converted with CastValue. No source interval is passed to CastValue.
                Variable variable = formalParameter.Type.New(context);
                variable.Name = formalParameter.Name.Text;
                variable.SetValue(context, TypeUtils.CastValue(variable.Type, parameters[c], null));
                context.AddLocalVariable(variable);
            }

            // Checked after `this` and the parameters are bound, so the conditions can read them.
            CheckPreConditions(context);
        }

        /// <summary>
        /// Linear search of formal parameter names; returns null when no parameter has that name.
        /// </summary>
        public IType GetVariableType(string name)
        {
            foreach (FormalParameter formalParameter in formalParameters)
            {
                if (formalParameter.Name.Text == name)
                {
                    return formalParameter.Type;
                }
            }
            return null;
        }

        public virtual void TypeCheck(CContext context)
        {
            // The scope is entered and left on every call, even when Begin() declines and nothing
            // is checked.
            context.Scopes.EnterMethod(this);
            if (typeCheckState.Begin())
            {
                foreach (FormalParameter a in formalParameters)
                {
                    // Parameters are registered by name and type with all four flags false.
                    context.Scopes.RegisterVariable(a.Name.Text, a.Type, false, false, false, false);
                }
                if (body != null)
                {
                    body.TypeCheck(context);
                }
                typeCheckState.End();
            }
            context.Scopes.ExitMethod(this);
        }

        /**
         * From tokens
         *
         */

        internal virtual void FromTokens(CContext context, SourceTokenIterator iterator, QualifierCollection qualifiers, bool inInterface)
        {
            // Program
            InStandardLibrary = context.InStandardLibrary;
            // Methods parsed in the standard library are flagged to be skipped in debug.
            SkipInDebug = context.InStandardLibrary;

            // Modifiers
            isNative = qualifiers.IsNative();

            // Parameter list
            ExpressionTokensList partialTokensList = ParserUtils.ParseList(context, iterator, ParserUtils.GetFormalParameterTokens, false, "(", ")", ",");
            // A null list means the parenthesised parameter list could not be parsed, which is
            // reported through AddEventAndAbort.
            if (partialTokensList == null)
            {
                context.AddEventAndAbort(new Error(ErrorId.ErrorInParmeterList, iterator.CurrentTextInterval));
            }
            foreach (List<Token> parameterTokens in partialTokensList)
            {
                FormalParameter formalParameter = new FormalParameter();
                formalParameter.FromTokens(context, parameterTokens);
                // The first parameter with a given name is kept, and later ones are reported and
                // dropped, so formalParameters never holds two equal names.
                if (!DoublicateParameterName(formalParameters, formalParameter))
                {
                    formalParameters.Add(formalParameter);
                }
                else
                {
                    Error error = new Error(ErrorId.DoublicateFormalParameterName, formalParameter.Name.SourceInterval);
                    error.AddDetail(formalParameter.Name.Text);
                    context.AddEvent(error);
                }
            }

            // Body
            if (iterator.IsCurrent("{"))
            {
                // A "{" starts a body. Otherwise a ";" is skipped and the method has no body.
                body = new CompoundStatement();
                body.FromTokens(iterator, context);
            }
            else
            {
                body = null;
                iterator.Skip(";");
            }

            // These two checks pair up: a body with abstract, native or interface is an error, and
            // no body without any of the three is an error.
            if (body != null)
            {
                if (qualifiers.IsAbstract() || IsNative || inInterface)
                {
                    context.AddEventAndAbort(new Error(ErrorId.AbstractMethodMustNotHaveImplementation, iterator.Current.SourceInterval));
                }
            }

            if (body == null)
            {
                if (!qualifiers.IsAbstract() && !IsNative && !inInterface)
                {
                    context.AddEventAndAbort(new Error(ErrorId.NonAbstractMethodMustHaveImplementation, iterator.Current.SourceInterval));
                }
            }
        }

        /// <summary>
        /// Compares names only, as text.
        /// </summary>
        private bool DoublicateParameterName(List<FormalParameter> formalParameters, FormalParameter targetParameter)
        {
            foreach (FormalParameter formalParameter in formalParameters)
            {
                if (formalParameter.Name.Text == targetParameter.Name.Text)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
