/*
 * Steps a Process one statement at a time and counts the work done. Init starts the process, and
 * Step ticks it until a tick executes a Statement. Both methods then run PostSkipDebug, which
 * executes any items marked SkipInDebug, so the next item shown is one the user should see. When
 * the process stops, Step writes the statement and expression tick counts to the execution
 * console.
 */
using Common;
using Common.Documents;

using Interpreter.Expressions;
using Interpreter.Statements;
using Interpreter.Execution;
using Interpreter.Consoles;

namespace Interpreter
{
    public class Debugger
    {
        private Process process;
        /// <summary>
        /// Ticks that returned a Statement. Ticks run inside PostSkipDebug are counted as well.
        /// </summary>
        private long nStatementTicks;
        /// <summary>
        /// Ticks that returned anything other than a Statement.
        /// </summary>
        private long nExpressionTicks;

        public Debugger(Process process)
        {
            this.process = process;
            this.nStatementTicks = 0;
            this.nExpressionTicks = 0;
        }

        public void Init()
        {
            process.Start();
            // Init must run before Step, because Step does nothing on a process that is not alive.
            PostSkipDebug();
        }

        public bool Step()
        {
            while (process.IsAlive)
            {
                Debugging.I.WriteLine("Step: [" + process.Peek().GetType().Name + "] " + process.Peek().SourceInterval);

                // Tick returns the item it just executed. Only a Statement ends the step, so any
                // expressions evaluated before it run within the same Step call.
                if (process.Tick() is Statement)
                {
                    nStatementTicks++;
                    PostSkipDebug();

                    break;
                }
                else
                {
                    nExpressionTicks++;
                    PostSkipDebug();
                }
            }

            if (!process.IsAlive)
            {
                ExecutionConsole.I.WriteLine("Program terminated (ticks: " + nStatementTicks + " statements, " + nExpressionTicks + " expressions)");
            }
            
            // Returns false once the program has ended, and callers use that to stop stepping.
            return process.IsAlive;
        }

        private void PostSkipDebug()
        {
            // The IsAlive check comes first, so Peek is never called after the process has ended.
            while (process.IsAlive && process.Peek().SkipInDebug)
            {
                if (process.Peek() is ResultExpression)
                {
                    Debugging.I.WriteLine("PostSkipDebug: [ResultExpression( " + ((ResultExpression)process.Peek()).Result + " )] " + process.Peek().SourceInterval);
                }
                else
                {
                    Debugging.I.WriteLine("PostSkipDebug: [" + process.Peek().GetType().Name + "] " + process.Peek().SourceInterval);
                }
                if (process.Tick() is Statement)
                {
                    nStatementTicks++;
                }
                else
                {
                    nExpressionTicks++;
                }
            }
        }
    }
}
