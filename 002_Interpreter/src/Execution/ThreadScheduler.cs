/*
 * Holds the runnable activation threads and runs them in round-robin order. Tick takes the first
 * ready thread, moves it to the end of the list and ticks it, so each call moves on to the next
 * thread. Peek shows the item that the next Tick will run. One mutex guards both lists, and a
 * thread's own Tick runs outside the lock.
 */
using System.Collections.Generic;
using System.Linq;

using Common;

namespace Interpreter.Execution
{
    internal class ThreadScheduler
    {
        /// <summary>
        /// Guards both readyThreads and blockedThreads.
        /// </summary>
        private object mutex = new object();

        private List<ActivationThread> readyThreads;
        private List<ActivationThread> blockedThreads;

        public ThreadScheduler()
        {
            readyThreads = new List<ActivationThread>();
            blockedThreads = new List<ActivationThread>();
        }

        internal void Add(ActivationThread thread)
        {
            lock (mutex)
            {
                readyThreads.Add(thread);
            }
        }

        internal bool ThreadsAlive
        {
            get
            {
                lock (mutex)
                {
                    // Blocked threads count as alive even when none are ready.
                    return !readyThreads.Empty() || !blockedThreads.Empty();
                }
            }
        }

        internal bool ThreadsReady
        {
            get
            {
                lock (mutex)
                {
                    return !readyThreads.Empty();
                }
            }
        }

        internal void Remove(ActivationThread thread)
        {
            lock (mutex)
            {
                readyThreads.Remove(thread);
            }
        }

        internal void Clear()
        {
            // Only the ready list is cleared, so any blocked threads still keep ThreadsAlive true.
            if (ThreadsAlive)
            {
                lock (mutex)
                {
                    readyThreads.Clear();
                }
            }
        }


        internal IDebugable Tick()
        {
            ActivationThread thread;
            lock (mutex)
            {
                // Rotates before ticking. With a ready list of [A, B, C], the list becomes [B, C,
                // A] and A is ticked. This assumes there is at least one ready thread.
                thread = readyThreads.RemoveFirst();
                readyThreads.InsertLast(thread);
            }
            // The thread is ticked after the lock is released, so the lock is not held while it
            // executes.
            return thread.Tick();
        }

        internal IDebugable Peek()
        {
            lock (mutex)
            {
                // Reads the first thread, which is the one Tick will take next.
                return readyThreads.First().Peek();
            }
        }

        internal void PrintState()
        {
            lock (mutex)
            {
                foreach (ActivationThread thread in readyThreads)
                {
                    thread.PrintState();
                }
            }
        }
    }
}
