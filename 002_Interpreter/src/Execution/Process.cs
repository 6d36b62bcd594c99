/*
 * Holds one program: its top-level classes, global methods and global statements, together with a
 * heap, a thread scheduler and the global activation frame. FromTokens fills the three lists, and
 * the check methods walk them. Start gives the first statement to a main thread, and Tick advances
 * the scheduler. A keep-alive counter and an optional background tick thread can keep execution
 * going by dispatching handleTick calls in new interpreter threads. The ToSource methods write the
 * program as C#, split into parts that all extend the partial class Globals in TheNameSpace.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

using Common.Documents;
using Common.Services;

using Interpreter.Compilation.Events;
using Interpreter.Compilation;

using Interpreter.Expressions;
using Interpreter.Expressions.Operators;

using Interpreter.Methods;
using Interpreter.Objects;
using Interpreter.Parsing;
using Interpreter.Resolving;
using Interpreter.Statements;
using Interpreter.State.Types;
using Interpreter.State.Values;
using Interpreter.State.Variables;
using Interpreter.State;
using Interpreter.Tokens;
using Interpreter.Sources;

using Interpreter.Consoles;
using Interpreter.CSharp;

namespace Interpreter.Execution
{
    public class Process
    {
        /// <summary>
        /// Taken from the static counter nextId, so processes are numbered 0, 1, 2 in the order
        /// they are created.
        /// </summary>
        private long id;
        private Heap heap;
        List<Class> classes;
        List<AbstractMethod> methods;
        List<Statement> statements;
        private ActivationFrame globalFrame;
        private ThreadScheduler scheduler;
        /// <summary>
        /// A positive count keeps the process alive; the Up and Down calls adjust it.
        /// </summary>
        private int keepAlive;
        private Stopwatch executionTimer;

        Dictionary<string, string> sourceTexts;

        private static long nextId = 0;

        /// <summary>
        /// The default is one handleTick dispatch per second.
        /// </summary>
        private int tickDelayMillis = 1000;
        /// <summary>
        /// TickRunner compares this field with its own thread to decide whether to continue;
        /// volatile lets it see a null written by StopTickEvents from another thread.
        /// </summary>
        private volatile Thread tickThread;
        /// <summary>
        /// Measures how long the last handleTick thread ran, so TickRunner can shorten the next
        /// sleep.
        /// </summary>
        private Stopwatch handleTickTimer = new Stopwatch();

        internal Process()
        {
            id = ( nextId++ );
            heap = new Heap();
            classes = new List<Class>();
            methods = new List<AbstractMethod>();
            statements = new List<Statement>();
            scheduler = new ThreadScheduler();
            // keepAlive starts at 0 here, so this call only sets the starting state and stops
            // nothing.
            ClearKeepAlive();
            executionTimer = new Stopwatch();

            sourceTexts = new Dictionary<string, string>();

            globalFrame = new ActivationFrame();
            // Opens a local scope on the global frame before any statement runs.
            globalFrame.EnterLocalScope();
        }

        internal long Id
        {
            get { return id; }
        }

        internal Heap Heap
        {
            get { return heap; }
        }
        internal bool KeepAlive
        {
            get { return keepAlive > 0; }
        }

        public void UpKeepAlive()
        {
            ++keepAlive;
        }

        public void DownKeepAlive()
        {
            // For example, two Up calls give 2; the first Down leaves 1, and the second reaches 0
            // and stops execution. A Down at 0 gives -1 and stops nothing.
            --keepAlive;

            if (keepAlive == 0)
            {
                ServiceLocator.I.Get<ExecutionService>().Stop();
            }
        }

        public void ClearKeepAlive()
        {
            // Does nothing when the count is not positive; otherwise it resets the count and stops
            // execution only while threads are still alive.
            if (keepAlive > 0)
            {
                keepAlive = 0;

                if (IsAlive)
                {
                    ServiceLocator.I.Get<ExecutionService>().Stop();
                }
            }
        }

        internal ActivationFrame GlobalFrame
        {
            get { return globalFrame; }
        }

        internal ActivationFrame CloneGlobalFrame()
        {
            return ActivationFrame.CreateAndIncludeGlobals(globalFrame);
        }

        public Dictionary<string, string> SourceTexts
        {
            get { return sourceTexts; }
        }

        internal Class ResolveClass(string name)
        {
            // Linear search by exact name text; the first match wins, and null means no such
            // class.
            foreach (Class candidate in classes)
            {
                if (candidate.Name.Text == name)
                {
                    return candidate;
                }
            }

            return null;
        }

        public string ProgramBasePath { get; set; }

        public bool IsEmpty
        {
            // Only top-level statements count, so a program with only classes and methods is
            // empty.
            get { return ( statements.Count == 0 ); }
        }

        internal bool IsAlive
        {
            get { return scheduler.ThreadsAlive; }
        }

        internal bool IsReady
        {
            get { return scheduler.ThreadsReady; }
        }

        internal void Start()
        {
            // Needs at least one statement, and only statements[0] goes to the main thread; the
            // RunTime timer restarts here.
            scheduler.Add(SpawnThread(statements[0], true));

            executionTimer.Restart();
        }

        internal void Stop()
        {
            // Tick events stop first so that no new handleTick thread is dispatched while the heap
            // and scheduler are cleared.
            StopTickEvents();

            globalFrame.Cleanup(null);
            heap.Cleanup();
            scheduler.Clear();

            ClearKeepAlive();
        }

        internal double RunTime
        {
            get { return executionTimer.Elapsed.TotalSeconds; }
        }

        internal void Terminate(ActivationThread thread)
        {
            // The thread is removed from the scheduler before its cleanup.
            scheduler.Remove(thread);
            thread.Cleanup();
        }

        internal void SetTickDelay(int tickDelayMillis)
        {
            // TickRunner reads this at the start of each loop, so a change takes effect from the
            // next tick.
            this.tickDelayMillis = tickDelayMillis;
        }

        internal void StartTickEvents()
        {
            // Starts only if no tick thread exists and a global handleTick with no parameters
            // resolves; the thread is a background thread.
            if ((tickThread == null) && HasMethod("handleTick"))
            {
                tickThread = new Thread(TickRunner);
                tickThread.IsBackground = true;
                tickThread.Start();
            }
        }

        internal void StopTickEvents()
        {
            // No join happens here; the runner notices the change at its next check and returns.
            if (tickThread != null)
            {
                // TickRunner ends once tickThread no longer refers to its own thread.
                tickThread = null;
            }
        }

        /// <summary>
        /// For example, with a 1000 ms delay, a handleTick that took 300 ms is followed by a 700 ms
        /// sleep; one that took 1200 ms gives no sleep and an immediate next dispatch.
        /// </summary>
        private void TickRunner()
        {
            ActivationThread handleTickThread = null;

            int handleTickThreadElapsedMilliseconds = 0;

            while (true)
            {
                // synchronize loop by at most one dispatch to handleTick per tick delay
                int sleepMilliseconds =
                    tickDelayMillis - handleTickThreadElapsedMilliseconds;
                if (sleepMilliseconds > 0)
                {
                    Thread.Sleep(sleepMilliseconds);
                }
                // Checked after sleeping, so a stop requested during the sleep ends the loop
                // before another dispatch.
                if (tickThread != Thread.CurrentThread)
                {
                    return;
                }

                // start timer and a thread running handleTick
                handleTickTimer.Restart();
                handleTickThread = DispatchMethodCallInNewThread("handleTick");

                // wait for thread to terminate
                while (!handleTickThread.Terminated() && (tickThread == Thread.CurrentThread))
                {
                    Thread.Yield();
                }

                handleTickTimer.Stop();
                handleTickThreadElapsedMilliseconds =
                    (int)handleTickTimer.ElapsedMilliseconds;
            }
        }

        /// <summary>
        /// Dispatch a call to a method in a new execution thread.
        /// </summary>
        /// <param name="name">A known method accepting the given arguments.</param>
        internal ActivationThread DispatchMethodCallInNewThread(
            string name, params object[] args
        )
        {
            // The call becomes an expression statement run by a new non-main thread; the thread is
            // returned so the caller can poll Terminated.
            MethodCallExpression mc = BuildMethodCallExpression(name, args);

            ExpressionStatement es = new ExpressionStatement();
            es.SetExpression(mc);

            ActivationThread thread = SpawnThread(es, false);
            scheduler.Add(thread);

            return thread;
        }

        /// <summary>
        /// Dispatch a call to a method bound to an object in a new execution thread.
        /// </summary>
        /// <param name="refVariable">A known variable containing an object.</param>
        /// <param name="name">A known method accepting the given arguments.</param>
        internal ActivationThread DispatchMethodCallInNewThread(
            Variable refVariable, string name, params object[] args
        )
        {
            MethodCallExpression mc = BuildMethodCallExpression(name, args);

            FixedVariableExpression ve =
                new FixedVariableExpression(refVariable, false, false);

            // Wrapping the call in a dot expression on the variable's object makes it run like
            // obj.name(args).
            DotExpression dotExp = new DotExpression(ve, mc);

            ExpressionStatement es = new ExpressionStatement();
            es.SetExpression(dotExp);

            ActivationThread thread = SpawnThread(es, false);
            scheduler.Add(thread);

            return thread;
        }

        private MethodCallExpression BuildMethodCallExpression(
            string name, params object[] args
        )
        {
            MethodCallExpression mce = new MethodCallExpression(
                new NameSourceInterval(name)
            );

            // Typed as void, so any result is dropped.
            mce.SetType(VoidType.Type);

            // Only char, bool, int, long and double arguments are accepted; anything else, a
            // string or null for example, throws.
            foreach (object arg in args)
            {
                IExpression argExp;
                if (arg is char)
                {
                    argExp = new LiteralExpression(
                        PrimitiveValue.Create(CharacterType.Type, (char)arg)
                    );
                }
                else if (arg is bool)
                {
                    argExp = new LiteralExpression(
                        PrimitiveValue.Create(BooleanType.Type, (bool)arg)
                    );
                }
                else if (arg is int)
                {
                    argExp = new LiteralExpression(
                        PrimitiveValue.Create(IntegerType.Type, (int)arg)
                    );
                }
                else if (arg is long)
                {
                    argExp = new LiteralExpression(
                        PrimitiveValue.Create(LongType.Type, (long)arg)
                    );
                }
                else if (arg is double)
                {
                    argExp = new LiteralExpression(
                        PrimitiveValue.Create(DoubleType.Type, (double)arg)
                    );
                }
                else
                {
                    throw new Exception(
                        "Unexpected argument for building method call expression"
                    );
                }

                // Literals are type checked without a compile context.
                argExp.TypeCheck(null);

                mce.AddActualParameter(argExp);
            }

            return mce;
        }

        internal bool HasMethod(string name, params IType[] types)
        {
            // Only global methods are searched, and the types given are the exact parameter list;
            // no types means a method with no parameters.
            return ( FindMethod(name, types) != null );
        }

        private ResolvedMethod FindMethod(string name, params IType[] types)
        {
            List<IType> parameterTypes = new List<IType>();
            foreach (IType type in types)
            {
                parameterTypes.Add(type);
            }

            return ResolveMethod(
                new NameSourceInterval(name, null as TextFileInterval), parameterTypes
            );
        }

        internal ResolvedMethod ResolveMethod(
            NameSourceInterval name, List<IType> parameters
        )
        {
            ResolvedMethod rm = null;

            // Scans in declaration order. Each compatible method replaces the earlier one, so the
            // last compatible one wins unless an exact match stops the scan. For example, with
            // f(long) and then f(int) and an int argument, f(int) is found and is exact.
            foreach (Method method in methods)
            {
                if (method.Name.Text == name.Text && method.CanHandle(parameters))
                {
                    rm = new ResolvedMethod(method);

                    if (method.CanHandleExact(parameters))
                    {
                        rm.ExactMatch = true;

                        break;
                    }
                }
            }

            return rm;
        }

        internal ResolvedMethod ResolveMethod(
            NameSourceInterval name, List<IExpression> parameters
        )
        {
            ResolvedMethod rm = null;

            // Same selection as the overload above, but judged against argument expressions.
            foreach (Method method in methods)
            {
                if (method.Name.Text == name.Text && method.CanHandle(parameters))
                {
                    rm = new ResolvedMethod(method);

                    if (method.CanHandleExact(parameters))
                    {
                        rm.ExactMatch = true;

                        break;
                    }
                }
            }

            return rm;
        }

        internal IDebugable WasExecuting { get; set; }

        internal IDebugable Tick()
        {
            return scheduler.Tick();
        }

        internal IDebugable Peek()
        {
            return scheduler.Peek();
        }

        internal ActivationThread SpawnThread(Statement statement, bool mainThread)
        {
            // The thread is started but not added to the scheduler; Start and the dispatch methods
            // do that.
            ActivationThread thread = new ActivationThread(this, mainThread);

            thread.Start(statement);

            return thread;
        }


        /// <summary>
        /// Pre- and postconditions build up until the next element: a method declaration takes
        /// them, and any other element discards them.
        /// </summary>
        internal void FromTokens(CContext context, SourceTokenIterator iterator)
        {
            List<PreCondition> preConditions = new List<PreCondition>();
            List<PostCondition> postConditions = new List<PostCondition>();

            ProgramElementIterator elementIterator =
                new ProgramElementIterator(context, iterator, null);

            while (elementIterator.HasMore())
            {
                ProgramElement element = elementIterator.Next();
                QualifierCollection qualifiers = elementIterator.Qualifiers;

                if (
                    element == ProgramElement.Class ||
                    element == ProgramElement.Interface
                )
                {
                    Class cls = new Class();
                    try
                    {
                        // The finally adds the class even if its parsing throws, so later passes
                        // still see it.
                        cls.FromTokens(context, iterator, qualifiers);
                    }
                    finally
                    {
                        classes.Add(cls);
                    }
                }
                else if (element == ProgramElement.Invariant)
                {
                    ParserUtils.ParseAndAddStatement(
                        context, iterator, element, qualifiers, statements, false
                    );
                }
                else if (element == ProgramElement.PreCondition)
                {
                    PreCondition preCondition = new PreCondition();
                    preCondition.FromTokens(iterator, context);
                    preConditions.Add(preCondition);
                    // Skips the clearing below, so this condition stays pending for the following
                    // element.
                    continue;
                }
                else if (element == ProgramElement.PostCondition)
                {
                    PostCondition postCondition = new PostCondition();
                    postCondition.FromTokens(iterator, context);
                    postConditions.Add(postCondition);
                    continue;
                }
                else if (element == ProgramElement.MethodDeclaration)
                {
                    Method method = new Method();
                    method.FromTokens(context, iterator, elementIterator.Qualifiers, false);
                    // Global methods have no access qualifier and are marked global, unlike class
                    // methods.
                    method.Access = AccessType.Undefined;
                    method.IsGlobal = true;
                    method.AddPreConditions(preConditions);
                    method.AddPostConditions(postConditions);
                    methods.Add(method);
                }
                else if (element == ProgramElement.VariableDeclaration)
                {
                    Statement statement =
                        ParserUtils.ParseAndAddStatement(
                                context, iterator, element,
                                elementIterator.Qualifiers, statements, false
                        );
                    // Unlike the branch below, this assumes a variable declaration always yields a
                    // statement.
                    statement.IsGlobal = true;
                }
                else
                {
                    // A label gives no statement; it goes to the statement after it.
                    Statement statement =
                        ParserUtils.ParseAndAddStatement(
                            context, iterator, element, qualifiers, statements, false
                        );
                    if (statement != null)
                    {
                        statement.IsGlobal = true;
                    }
                }

                preConditions.Clear();
                postConditions.Clear();
            }
        }

        internal void SuperCallFirstCheck()
        {
            foreach (Class cls in classes)
            {
                cls.SuperCallFirstCheck();
            }
        }

        internal void TypeCheck(CContext context)
        {
            // Statements, then methods, then classes are checked inside one global scope, which is
            // closed only after the classes.
            context.Scopes.EnterGlobalScope();

            foreach (Statement statement in statements)
            {
                statement.TypeCheck(context);
            }

            foreach (Method method in methods)
            {
                method.TypeCheck(context);
            }

            foreach (Class cls in classes)
            {
                cls.TypeCheck(context);
            }

            context.Scopes.ExitGlobalScope();
        }

        internal void CheckMultipleGlobalMethodDeclarations(CContext context)
        {
            // Each non-library method with a same-signature twin gets its own error. Two user
            // declarations of print(int) give two errors, and a twin from the standard library
            // gives the other error id.
            foreach (AbstractMethod method in methods)
            {
                if (!method.InStandardLibrary)
                {
                    if (CheckMultipleDeclarationOfGlobalMethod(method))
                    {
                        if (
                            CheckMultipleDeclarationOfGlobalMethodInStandardLibrary(method)
                        )
                        {
                            Error error =
                                new Error(
                                    ErrorId.AnotherGlobalMethodWithSameSignatureInStdLib,
                                    method.Name.SourceInterval
                                );
                            error.AddDetail(method.Name.Text);
                            context.AddEvent(error);
                        }
                        else
                        {
                            Error error =
                                new Error(
                                    ErrorId.AnotherGlobalMethodWithSameSignature,
                                    method.Name.SourceInterval
                                );
                            error.AddDetail(method.Name.Text);
                            context.AddEvent(error);
                        }
                    }
                }
            }
        }

        private bool CheckMultipleDeclarationOfGlobalMethod(AbstractMethod targetMethod)
        {
            foreach (AbstractMethod method in methods)
            {
                // The reference test keeps a method from matching itself.
                if (
                    !Object.ReferenceEquals(method, targetMethod) &&
                    method.SignatureEquals(targetMethod, false)
                )
                {
                    return true;
                }
            }

            return false;
        }

        private bool CheckMultipleDeclarationOfGlobalMethodInStandardLibrary(
            AbstractMethod targetMethod
        )
        {
            foreach (AbstractMethod method in methods)
            {
                if (
                    !Object.ReferenceEquals(method, targetMethod) &&
                    method.SignatureEquals(targetMethod, false) &&
                    method.InStandardLibrary
                )
                {
                    return true;
                }
            }

            return false;
        }

        internal void PrintState()
        {
            ExecutionConsole.I.WriteLine("Process (id=" + id + ")");
            ExecutionConsole.I.IncIndent();

            heap.PrintState();
            scheduler.PrintState();

            ExecutionConsole.I.DecIndent();
        }

        public void ToSourceGlobalStatements(CSContext context)
        {
            context.WriteLine("/*");
            context.WriteLine(" * Global statements");
            context.WriteLine(" */");
            context.WriteLine("using System;");
            context.WriteLine();
            context.WriteLine("namespace TheNameSpace {");
            context.WriteLine();
            context.WriteLine("  internal partial class Globals {");
            context.WriteLine();
            context.WriteLine("    internal static void GlobalMain( string[] args ) {");

            // Three indent levels place the statements inside the namespace, the class and
            // GlobalMain.
            using (context.CreateIndenter(3))
            {
                foreach (Statement statement in statements)
                {
                    if (!statement.InStandardLibrary)
                    {
                        // The global statements include local variable declarations! Here, only
                        // their initialization is inserted to ensure that it is executed in
                        // GlobalMain, otherwise their initialization would occur in GlobalInit.

                        if (statement is LocalDeclaration)
                        {
                            ((LocalDeclaration)statement).ToSourceInitialization(context);
                        }
                        else
                        {
                            statement.ToSource(context);
                        }
                    }
                }
            }

            context.WriteLine("    }");
            context.WriteLine("  }");
            context.WriteLine("}");
            context.WriteLine();
        }

        public void ToSourceGlobalDeclarations(CSContext context)
        {
            context.WriteLine("/*");
            context.WriteLine(" * Declaration of global variables");
            context.WriteLine(" */");
            context.WriteLine();
            context.WriteLine("namespace TheNameSpace {");
            context.WriteLine();
            context.WriteLine("  internal partial class Globals {");
            context.WriteLine();

            // Only non-library local declarations are written, at class level, so they become
            // members of Globals, which GlobalMain then initializes.
            using (context.CreateIndenter(2))
            {
                foreach (Statement statement in statements)
                {
                    if (
                        !statement.InStandardLibrary &&
                        statement is LocalDeclaration
                    )
                    {
                        ((LocalDeclaration)statement).ToSourceDeclaration(context);
                    }
                }
            }

            context.WriteLine("  }");
            context.WriteLine("}");
            context.WriteLine();
        }

        /// <summary>
        /// All non-library global methods become members of the same partial Globals class, each
        /// followed by a blank line.
        /// </summary>
        public void ToSourceGlobalMethods (CSContext context)
        {
            context.WriteLine("/*");
            context.WriteLine(" * Declaration of global methods");
            context.WriteLine(" */");
            context.WriteLine();
            context.WriteLine("namespace TheNameSpace {");
            context.WriteLine();
            context.WriteLine("  internal partial class Globals {");
            context.WriteLine();

            using (context.CreateIndenter(2))
            {
                foreach (AbstractMethod method in methods)
                {
                    if (!method.InStandardLibrary)
                    {
                        method.ToSource(context);

                        context.WriteLine();
                    }
                }
            }

            context.WriteLine("  }");
            context.WriteLine("}");
            context.WriteLine();
        }

        public void ToSourceClasses(CSContext context)
        {
            context.WriteLine("/*");
            context.WriteLine(" * Classes");
            context.WriteLine(" */");
            context.WriteLine();
            context.WriteLine("namespace TheNameSpace {");
            context.WriteLine();

            // Classes sit one level inside the namespace, beside Globals rather than inside it.
            using (context.CreateIndenter())
            {
                foreach (Class cls in classes)
                {
                    if (!cls.InStandardLibrary)
                    {
                        cls.ToSourceAsClass(context);
                    }
                }
            }

            context.WriteLine("}");
            context.WriteLine();
        }
    }
}
