/*
 * Collects IResolver tasks and runs them in rounds. Each round takes the current list, installs a
 * fresh one, and resolves every task in order. Tasks added during a round land in the new list,
 * and ResolveAll repeats until a round ends with no new tasks.
 */
using Common;
using Interpreter.Compilation;
using Interpreter.Execution;
using Interpreter.Resolving;
using System.Collections.Generic;

namespace Interpreter.Parsing {

    internal class ResolverBase {

        private List<IResolver> resolveTasks;

        internal ResolverBase () {
            this.resolveTasks = new List<IResolver>();
        }

        internal void Clear () {
            this.resolveTasks.Clear();
        }

        internal void Add (IResolver resolveTask) {
            this.resolveTasks.Add(resolveTask);
        }

        internal void ResolveAll (Process process, CContext context) {
            while (!this.resolveTasks.Empty<IResolver>()) {
                ResolveTasks(process, context);
            }
        }

        private void ResolveTasks (Process process, CContext context) {
            // Swapping the list before iterating keeps new tasks out of the list being enumerated;
            // adding to a List<T> during foreach would throw InvalidOperationException.
            var tasks = this.resolveTasks;
            this.resolveTasks = new List<IResolver>();
            foreach (var resolveTask in tasks) {
                resolveTask.Resolve(process, context);
            }
        }

    }

}
