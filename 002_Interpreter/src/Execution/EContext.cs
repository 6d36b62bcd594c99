/*
 * Holds the execution state one interpreter thread needs while it runs. The statement stack,
 * expression stack and local-scope calls are all read through the frame on top of the thread's
 * activation stack, so they change whenever that frame changes. The process and heap are reached
 * through the thread. A one-shot "dot" target, either an instance or a static class, can be set
 * before a name lookup. The next variable or method lookup consumes and clears that target;
 * otherwise lookups go to the activation stack and then, for methods, to the process.
 */
using System.Collections.Generic;

using Interpreter.Methods;
using Interpreter.Objects;
using Interpreter.Parsing;
using Interpreter.State.Variables;

using Common.Documents;

namespace Interpreter.Execution {
    /// <summary>
    /// Snapshot of the two dot fields, so a caller can read them with GetDotMemento and later put
    /// them back with SetDotMemento.
    /// </summary>
    internal class EDotMemento {
        public Instance DotInstance { get; set; }
        public Class DotStaticClass { get; set; }

        public EDotMemento(Instance dotInstance, Class dotStaticClass) {
            this.DotInstance = dotInstance;
            this.DotStaticClass = dotStaticClass;
        }
    }

    /// <summary>
    /// Both lookup methods read DotInstance before DotStaticClass. A non-super dot instance is used
    /// and cleared while any DotStaticClass set alongside it is left as it was.
    /// </summary>
    internal class EContext {
        private ActivationThread thread;
        private IdBase idBase;

        internal EContext(ActivationThread thread) {
            this.thread = thread;
            // Each context gets its own IdBase instance.
            this.idBase = new IdBase();
            DotInstance = null;
            DotStaticClass = null;
        }

        internal IdBase IdBase {
            get { return idBase; }
        }

        internal ActivationThread Thread {
            get { return thread; }
        }

        /// <summary>
        /// Like ExpressionStack, this reads through CurrentActivationFrame, so it throws
        /// NullReferenceException when there is no current frame.
        /// </summary>
        internal StatementStack StatementStack {
            get { return CurrentActivationFrame.StatementStack; }
        }

        internal ExpressionStack ExpressionStack {
            get { return CurrentActivationFrame.ExpressionStack; }
        }

        internal ActivationStack ActivationStack {
            get { return thread.ActivationStack; }
        }

        internal ActivationFrame CurrentActivationFrame {
            // Null when the thread has no activation stack; any member below that reads
            // CurrentActivationFrame then throws.
            get { return this.ActivationStack != null ? ActivationStack.Current : null; }
        }

        internal Process Process {
            get { return thread.Process;  }
        }

        internal Heap Heap {
            get { return Process.Heap; }
        }

        internal Instance DotInstance { get; set; }
        internal Class DotStaticClass { get; set; }

        internal void ClearDot() {
            DotInstance = null;
            DotStaticClass = null;
        }

        /// <summary>
        /// The memento holds the values as they are at this call; later changes to the dot fields
        /// don't reach it.
        /// </summary>
        internal EDotMemento GetDotMemento() {
            return new EDotMemento(DotInstance, DotStaticClass);
        }

        internal void SetDotMemento(EDotMemento memento) {
            DotInstance = memento.DotInstance;
            DotStaticClass = memento.DotStaticClass;
        }

        /// <summary>
        /// The dot target is cleared before the lookup, so only the next name is qualified by it. A
        /// static-class lookup never falls back to the activation stack: a result with a null Class
        /// is dropped and null is returned.
        /// </summary>
        internal ResolvedVariable ResolveVariable(NameSourceInterval name, bool super) {
            if (DotInstance != null) {
                // A pseudo super instance does not take part in the lookup itself. It is cleared
                // and the name is resolved on the activation stack with super set to true.
                if (DotInstance is PseudoSuperInstance) {
                    super = true;
                    DotInstance = null;
                } else {
                    Instance dotInstance = DotInstance;
                    DotInstance = null;
                    return dotInstance.ResolveVariable(name, super, dotInstance.Class);
                }
            } else if (DotStaticClass != null) {
                Class dotStaticClass = DotStaticClass;
                DotStaticClass = null;
                ResolvedVariable firstTry = dotStaticClass.ResolveVariable(name);
                // Example: a result whose Class is null counts as not found, so the caller gets
                // null.
                if (firstTry != null && firstTry.Class != null) {
                    return firstTry;
                }
                return null;
            }
            return ActivationStack.ResolveVariable(name, super);
        }

        /// <summary>
        /// "this" and "super" become constructor lookups before the dot fields are read, and in
        /// that case the fields are left set. Unqualified names try the activation stack first and
        /// then the process. An exact match from either is returned at once. Otherwise the
        /// process's inexact match replaces the stack's: with inexact A from the stack and inexact
        /// B from the process, B is returned, and A only when the process finds nothing.
        /// </summary>
        internal ResolvedMethod ResolveMethod(NameSourceInterval name, List<Expressions.IExpression> parameters, bool super) {
            if (name.Text == "this") {
                return ActivationStack.ResolveConstructor(parameters, false);
            }
            if (name.Text == "super") {
                return ActivationStack.ResolveConstructor(parameters, true);
            }
            if (DotInstance != null) {
                if (DotInstance is PseudoSuperInstance) {
                    super = true;
                    DotInstance = null;
                    // Looks the name up in the superclass of the current method's class and binds
                    // the current frame's instance as the receiver, so the call runs on this
                    // object.
                    ResolvedMethod superMethod = ActivationStack.Current.Method.Class.SuperClass.ResolveMethod(name, parameters, false);
                    if (superMethod != null) {
                        superMethod.Instance = ActivationStack.Current.Instance;
                    }
                    return superMethod;
                } else {
                    Instance dotInstance = DotInstance;
                    DotInstance = null;
                    return dotInstance.ResolveMethod(name, parameters, super);
                }
            } else if (DotStaticClass != null) {
                Class dotStaticClass = DotStaticClass;
                DotStaticClass = null;
                // Static-class calls always resolve with super false, whatever the caller passed.
                return dotStaticClass.ResolveMethod(name, parameters, false);
            }
            ResolvedMethod returnValue = null;
            ResolvedMethod firstTry = ActivationStack.ResolveMethod(name, parameters, super);
            if (firstTry != null) {
                if (firstTry.ExactMatch) {
                    return firstTry;
                }
                returnValue = firstTry;
            }
            ResolvedMethod secondTry = Process.ResolveMethod(name, parameters);
            if (secondTry != null) {
                if (secondTry.ExactMatch) {
                    return secondTry;
                }
                returnValue = secondTry;
            }
            return returnValue;
        }

        internal void EnterLocalScope() {
            CurrentActivationFrame.EnterLocalScope();
        }

        /// <summary>
        /// The context argument is handed on to the frame unchanged.
        /// </summary>
        internal void ExitLocalScope(EContext context) {
            CurrentActivationFrame.ExitLocalScope(context);
        }

        internal void AddLocalVariable(Variable variable) {
            CurrentActivationFrame.AddLocalVariable(variable);
        }

        /// <summary>
        /// Per-statement state lives on the current frame; StatementStack uses the statement object
        /// itself as the key.
        /// </summary>
        internal object GetState(object key) {
            return CurrentActivationFrame.GetState(key);
        }

        internal void SetState(object key, object state) {
            CurrentActivationFrame.SetState(key, state);
        }

        internal void RemoveState(object key) {
            CurrentActivationFrame.RemoveState(key);
        }
    }
}
