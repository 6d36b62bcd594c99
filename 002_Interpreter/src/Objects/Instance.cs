/*
 * Represents one object of an interpreted class at runtime. It holds the object's variables, a
 * frame per class in its hierarchy starting from its own class, native state and a random hash.
 * Creation follows a fixed order. The constructor registers the object with the IdBase. Initialize
 * adds the first frame and the stepwise state and puts the object on the heap.
 * PreConstructorInitialize is then called until it returns true; it evaluates each class's
 * instance variable declarations and adds a frame per superclass. ResolveVariable searches frames
 * toward the root, so a subclass variable hides a superclass variable with the same name.
 */
using Common;
using Interpreter.CSharp;
using Interpreter.Native;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Interpreter.Parsing;
using Interpreter.Expressions;
using Interpreter.Execution;
using Interpreter.Methods;
using Interpreter.State.Types;
using Interpreter.State.Values;
using Interpreter.State.Variables;
using Common.Services;

namespace Interpreter.Objects
{
    internal class Instance : IReferenceValue, IdOwner
    {
		private static Random rnd = new Random();
		private Class theClass;
        private List<Variable> variables;
        private List<VariableFrame> frames;
        private Dictionary<string, object> nativeState;
		private int hashCode;
		private long id;

        protected Instance()
        {
			// Next returns a non-negative value below int.MaxValue, and a coin flip negates it
			// half the time, so hashes fall on both sides of zero.
			hashCode = rnd.Next();
			if (rnd.Next(2) == 0)
			{
				hashCode = -hashCode;
			}
        }

        public Instance(EContext context, Class theClass)
            : this() 
		{
			this.theClass = theClass;
            variables = new List<Variable>();
            frames = new List<VariableFrame>();
			nativeState = new Dictionary<string, object>();
			context.IdBase.Register(this);
        }

		internal int HashCode { get { return hashCode; } }

		internal void Cleanup()
		{
			ServiceLocator.I.Get<NativeFinalizeMethods>().Finalize(this);
		}

		internal Class Class { get { return theClass; } }

		internal Dictionary<string, object> NativeState { get { return nativeState; } }

		internal void Initialize(EContext context)
		{
            // Frame 0 always belongs to the object's own class. Superclass frames are appended
            // after it in order.
            frames.InsertLast(new VariableFrame(theClass));
			ExpressionState state = new ExpressionState();
			state["CurrentClass"] = theClass;
			context.SetState(this, state);
			context.Heap.AddInstance(this);
		}

        /// <summary>
        /// Called by a declaration once it has created its variable. The variable goes into the
        /// flat list that ToString uses, and into the last frame, which is the class currently
        /// being initialized.
        /// </summary>
        private void OnVariableCreated(EContext context, Variable variable)
        {
            ExpressionState state = (ExpressionState)context.GetState(this);
            Class currentClass = (Class)state["CurrentClass"];

            variables.Add(variable);

            frames.Last().Variables.Add(variable);
        }
  
		/// <summary>
		/// Each call does at most one evaluation step of one declaration and returns false, so the
		/// caller must loop. The counter advances only when a declaration reports it is finished.
		/// Moving up to a superclass does not return, so a class with no declarations costs no
		/// call. The method returns true once the root class is done.
		/// </summary>
		internal bool PreConstructorInitialize(EContext context)
		{
			while (true)
			{
				ExpressionState state = (ExpressionState)context.GetState(this);
				Class currentClass = (Class)state["CurrentClass"];

				if (state.EvaluatingExpressionNumber < currentClass.InstanceVariableDeclarations.Count)
				{
					MemberVariableDeclaration variable = currentClass.InstanceVariableDeclarations[state.EvaluatingExpressionNumber];

					// A declaration keeps its own progress state across calls, so a multi-step
					// initializer resumes where it stopped.
					variable.CreateStateIfNone(context);

					if (variable.Evaluate(context, OnVariableCreated))
					{
						state.EvaluatingExpressionNumber++;
					}

					return false;
				}
				else
				{
					if (currentClass.SuperClass == null)
					{
						break;
					}
					frames.InsertLast(new VariableFrame(currentClass.SuperClass));
					state["CurrentClass"] = currentClass.SuperClass;
					state.EvaluatingExpressionNumber = 0;
				}
			}
			return true;
		}

		private int GetFrameNo(Class aClass)
		{
			for (int c = 0; c < frames.Count; c++)
			{
				if (frames[c].Class == aClass)
				{
					return c;
				}
			}
			return -1;
		}

		/// <summary>
		/// Example: for B extends A, the frames are [B, A]. A super lookup from B starts at frame
		/// 1. A class outside the hierarchy starts at frame 0.
		/// </summary>
		private int GetStartFrameNo(bool super, Class aClass)
		{
			int frameNo = GetFrameNo(aClass);
			if (frameNo == -1)
			{
				frameNo = 0;
			}
			else
			{
				if (super)
				{
					frameNo++;
				}
			}
			return frameNo;
		}

        private bool InsideHierarki(Class aClass) { return GetFrameNo(aClass) >= 0; }

        /// <summary>
        /// Searches frames from the start frame toward the root and returns the first variable
        /// whose name matches, attached to this instance. If no frame has the name, it falls back
        /// to the class's own resolution.
        /// </summary>
        public ResolvedVariable ResolveVariable(NameSourceInterval name, bool super, Class fromClass)
        {
            int startFrame = GetStartFrameNo(super, fromClass);

            for (int i = startFrame; i < frames.Count; i++)
            {
                foreach (Variable variable in frames[i].Variables)
                {
                    if (variable.Name == name.Text)
                    {
                        ResolvedVariable resolvedVariable = new ResolvedVariable(variable);
                        resolvedVariable.Instance = this;
                        return resolvedVariable;
                    }
                }
            }
            return fromClass.ResolveVariable(name);
        }

		internal ResolvedConstructor ResolveConstructor(List<IExpression> parameters, bool super)
		{
			ResolvedConstructor resolvedConstructor = theClass.ResolveConstructor(parameters, super);
			if (resolvedConstructor != null)
			{
				resolvedConstructor.Instance = this;
			}
			return resolvedConstructor;
		}

        public ResolvedMethod ResolveMethod(NameSourceInterval name, List<IExpression> parameters, bool super)
        {
            ResolvedMethod resolvedMethod = theClass.ResolveMethod(name, parameters, super);
            if (resolvedMethod != null)
            {
                resolvedMethod.Instance = this;
            }
            return resolvedMethod;
        }

        public Interpreter.State.Types.IType Type { get { return theClass; } }

        /// <summary>
        /// Callers get the Instance from a reference value's Value, not from this property.
        /// </summary>
        public object Value { get { throw new NotSupportedException(); } }

        /// <summary>
        /// Lists the id, the class name and then each variable, in the order the variables were
        /// created.
        /// </summary>
        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.Append("[Instance: (id:" + id + ") " + theClass.Name.Text);

            foreach (Variable variable in variables)
            {
                stringBuilder.Append(variable.ToString());
            }

            stringBuilder.Append("]");

            return stringBuilder.ToString();
        }

		public long Id { get { return id; } set { id = value; } }

        public void ToSource(CSContext context)
        {
            throw new NotSupportedException();
        }
	}
}
