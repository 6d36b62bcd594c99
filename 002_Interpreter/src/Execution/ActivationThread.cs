/*
 * Runs one thread of interpreted code inside a process. The thread owns an evaluation context
 * bound to itself and an activation stack. For the main thread, the bottom frame of that stack is
 * the process global frame; for any other thread it is the copy returned by CloneGlobalFrame.
 * Start pushes a statement onto the current frame's statement stack. Each Tick then advances that
 * frame one step through the context and returns the item being executed, while Peek shows it
 * without running it.
 */
namespace Interpreter.Execution
{
    using Common.Documents.Tokens;
    using Interpreter.Consoles;
    using Interpreter.Statements;

    internal class ActivationThread
    {
        long id;

        Process         process;
        EContext        context;
        ActivationStack activationStack;

        bool terminated;

        static long nextId;

        internal ActivationThread(Process process, bool mainThread)
        {
            this.process = process;
            this.terminated = false;
            // Post-increment of the static counter: the first thread constructed gets id 0, the
            // next 1, and so on.
            this.id = nextId++;

            // The context holds a reference back to this thread, so it must be created before the
            // activation stack is used by Start, Tick or Cleanup.
            this.context = new EContext(this);

            if (mainThread)
            {
                this.activationStack = new ActivationStack(this.process.GlobalFrame);
            }
            else
            {
                // Non-main threads start from a cloned global frame instead of sharing the
                // process's own global frame object.
                this.activationStack = new ActivationStack(this.process.CloneGlobalFrame());
            }
        }

        internal void Cleanup()
        {
            this.activationStack.Cleanup(this.context);
        }
        
        #region Access
        
        #region Properties
        
        internal long Id
        {
            get
            {
                return id;
            }
        }

        internal Process Process
        {
            get
            {
                return this.process;
            }
        }

        internal ActivationStack ActivationStack
        {
            get
            {
                return this.activationStack;
            }
        }

        #endregion
        
        #endregion

        internal void Start(Statement statement)
        {
            this.activationStack.Current.StatementStack.Push(this.context, statement);
        }

        #region Control
        
        internal void Terminate()
        {
            this.process.Terminate(this);
            // The process is notified first, so Terminated still reports false while the process
            // handles the removal.
            this.terminated = true;
        }

        internal bool Terminated()
        {
            return this.terminated;
        }

        /// <summary>
        /// Steps whichever frame is current at the time of the call, so calls and returns that
        /// change the top of the stack redirect later ticks.
        /// </summary>
        internal IDebugable Tick()
        {
            return this.activationStack.Current.Tick(this.context);
        }

        internal IDebugable Peek()
        {
            return this.activationStack.Current.Peek();
        }

        internal void PrintState()
        {
            ExecutionConsole.I.WriteLine("Thread (id=" + this.id + ", process id=" + this.process.Id + ")");
            ExecutionConsole.I.IncIndent();
            this.activationStack.PrintState(this.context);
            ExecutionConsole.I.DecIndent();
        }
        
        #endregion
        
    }
}
