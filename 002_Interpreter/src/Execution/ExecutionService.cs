/*
 * Runs an interpreted Process on a background thread and reports its progress to listeners.
 * Execute resets the console and starts an ExecuterThread. That thread ticks the process until it
 * is stopped or is neither alive nor kept alive. Pause toggles a flag the loop polls, and Stop
 * sets another flag; both use the executer made by an earlier Execute. Callbacks into OnPaused and
 * OnTerminated update the shared state field and raise the public events. Exceptions are converted
 * to RuntimeError objects for the error listener, and the finally block always closes panels,
 * stops the process and reports termination.
 */
using System;
using System.Collections.Generic;
using Common;
using Common.Services;
using Common.Documents.Tokens;
using Common.Reporting;
using Interpreter.Compilation.Events;
using Common.Documents;
using System.Diagnostics;
using Interpreter.Consoles;
using System.Globalization;
using System.Threading;
using Interpreter.Statements;
using Interpreter.Expressions.Operators;
using Interpreter.State.Variables;
using Interpreter.Expressions;
using Interpreter.Parsing;
using Interpreter.State.Types;
using Interpreter.Objects;
using Interpreter.State.Values;
using Interpreter.Gui.PixelPanels;
using Interpreter.Gui.V3Panels;

namespace Interpreter.Execution
{
	public class ExecutionService : IService
	{
		private Process process;
		private ExecuterThread executer;
		private ExecuteState state;

		public event PausedListener Paused;
		public event SenderlessEventHandler Terminated;

		private ExecutionService()
		{
			state = ExecuteState.Stopped;
			process = null;
		}

		public ExecuteState State { get { return state; } }

		public void Execute(Process process, RuntimeErrorListener runtimeErrorHandler, bool silent)
		{
			// An empty process is ignored: no thread starts and the state stays as it was.
			if (!process.IsEmpty)
			{
				this.process = process;
				state = ExecuteState.Running;
				ExecutionConsole.I.Reset();
				executer = new ExecuterThread(process, OnPaused, OnTerminated, runtimeErrorHandler, silent);
				executer.Start();
			}
		}

		public Process Process { get { return process; } }

		public void Pause()
		{
			executer.Pause();
		}

		public void Stop()
		{
			executer.Stop();
		}

		private void OnPaused(bool pause)
		{
			// true means Paused and false means Running, so the same callback serves both halves
			// of the toggle.
			state = pause ? ExecuteState.Paused : ExecuteState.Running;
			if (Paused != null)
			{
				Paused.Invoke(pause);
			}
		}

		private void OnTerminated(object sender)
		{
			// Runs on the worker thread from its finally block, so Terminated is raised there too.
			state = ExecuteState.Stopped;
			if (Terminated != null)
			{
				Terminated.Invoke();
			}
		}

		public void Destruct()
		{
		}

		/// <summary>
		/// Owns the worker thread and the flags the caller uses to pause or stop it. It reports
		/// back only through the handlers it is given.
		/// </summary>
		private class ExecuterThread
		{
            private Thread thread;
			private Process process;
			private PausedListener pausedHandler;
			private SenderEventHandler terminatedHandler;
			private RuntimeErrorListener runtimeErrorHandler;

			private bool silent;
            private bool pause;
			private bool stop;

			internal ExecuterThread(Process process, PausedListener pausedHandler, SenderEventHandler terminatedHandler, RuntimeErrorListener runtimeErrorHandler, bool silent)
			{
				this.process = process;
				this.pausedHandler = pausedHandler;
				this.terminatedHandler = terminatedHandler;
				this.runtimeErrorHandler = runtimeErrorHandler;
				this.silent = silent;
				this.stop = false;
                this.pause = false;
			}

			internal void Start()
			{
                this.thread = new Thread(Run);
                this.thread.IsBackground = true;
                this.thread.Start();
			}

            /// <summary>
            /// Each call flips the flag: the first call pauses and the next resumes. The handler is
            /// told the new value.
            /// </summary>
            internal void Pause()
            {
                pause = !pause;
                if (pausedHandler != null)
                {
					pausedHandler.Invoke(pause);
                }
            }

			internal void Stop()
			{
                // Keep-alive is cleared as well, so that neither condition can hold the loop open.
                process.ClearKeepAlive();
				stop = true;
			}

			private void Run()
			{
				// The worker uses the invariant culture, so number formatting and parsing in the
				// running program do not depend on the machine's regional settings.
				Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                long statementTickCounter = 0;
                long expressionTickCounter = 0;
                Stopwatch stopWatch = new Stopwatch();
                stopWatch.Start();

                try
                {
                    process.Start();
                    // Keeps going while the process is alive or asks to be kept alive, and ends as
                    // soon as stop is set.
                    while (!stop && (process.IsAlive || process.KeepAlive))
                    {
                        // While paused or not ready, the loop sleeps for 1 ms instead of ticking,
                        // so it does not spin at full speed.
                        if (pause || !process.IsReady)
                        {
                            Thread.Sleep(1);
                        }
                        else
                        {

                            // Each tick returns the item it executed. Statements and everything
                            // else are counted separately for the final summary.
                            IDebugable debugable = process.Tick();
                            if (debugable is Statement)
                            {
                                statementTickCounter++;
                            }
                            else
                            {
                                expressionTickCounter++;
                            }

                        }
                    }
                }
                catch (Exception e)
                {
                    // The path of the item that was executing, when known, is used to locate both
                    // the report and the error.
                    string filePath = null;
                    if (process.WasExecuting != null && process.WasExecuting.SourceInterval != null && process.WasExecuting.SourceInterval.Path != null)
                    {
                        filePath = process.WasExecuting.SourceInterval.Path;
                    }

                    RuntimeError error;
                    // A RuntimeError already carries its error. Any other exception is wrapped in
                    // a NotSpecified error that has the message as a detail and the exception
                    // attached.
                    if (e is RuntimeError)
                    {
                        error = (RuntimeError)e;
                    }
                    else
                    {
                        // Send report (unless known exception)
                        if (filePath != null)
                        {
                            ServiceLocator.I.Get<ReportService>().SendReport("Unknown Execution Error", e, filePath, process.SourceTexts.GetValueOrDefault(filePath));
                        }

                        error = new RuntimeError();
                        Error runtimeProblem;
                        if (filePath != null)
                        {
                            runtimeProblem = new Error(ErrorId.NotSpecified, new TextFileInterval(filePath, (TextInterval)null));
                        }
                        else
                        {
                            runtimeProblem = new Error(ErrorId.NotSpecified);

                        }
                        runtimeProblem.AddDetail("(" + e.Message + ")");

                        runtimeProblem.Exception = e;
                        error.Error = runtimeProblem;
                    }

                    if (runtimeErrorHandler != null)
                    {
                        runtimeErrorHandler.Invoke(error);
                    }

					// Without a listener the exception is rethrown; the finally block below still
					// runs first.
					if (runtimeErrorHandler == null)
					{
						throw e;
					}
                }
                finally
                { 
					// The stopwatch is stopped before cleanup, so the reported time covers only
					// the run itself.
					stopWatch.Stop();

					// Close all panels
					ServiceLocator.I.Get<ExecutionPixelPanel>().CloseAll();
					ServiceLocator.I.Get<ExecutionV3Panel>().Close();

					// Send to execution engine that the thread should be terminated
					process.Stop();

					// This is called after process.Stop, so Terminated listeners see a stopped
					// process.
					if (terminatedHandler != null)
                    {
                        terminatedHandler.Invoke(this);
                    }
                    if (!silent)
                    {
                        // Prints a summary such as "Program terminated (12 ms)  (ticks: 40
                        // statements, 95 expressions)".
                        ExecutionConsole.I.WriteLine("Program terminated (" + stopWatch.ElapsedMilliseconds + " ms)  (ticks: " + statementTickCounter + " statements, " + expressionTickCounter + " expressions)");
                    }
                }
			}
		}
    }
}
