/*
 * Compiles source text and runs it on the shared ExecutionService, collecting every console write
 * in one StringBuilder. The static constructor runs once. It prepares the working directory and
 * build-tool path, then registers the single instance as a console listener. Start clears the
 * collected text, subscribes a one-shot Terminated handler and begins execution. Run chains
 * CompileClean, Start, a bounded wait and a no-error check, then returns Output. All access to the
 * builder takes a lock on it.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using Common;
using Common.Services;
using Interpreter.Compilation;
using Interpreter.Consoles;
using Interpreter.Execution;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Interpreter.Tests {

    /// <summary>
    /// Compiles and runs programs the way the IDE does, collecting their console output.
    /// </summary>
    internal class Programs : IConsoleListener {

        private static readonly Programs console = new Programs();
        private readonly StringBuilder output = new StringBuilder();

        /// <summary>
        /// Runs before any member is first used, so every test finds the listener registered and
        /// the paths prepared.
        /// </summary>
        static Programs() {
            Prepare();
            ExecutionConsole.I.AddListener(console);
        }

        /// <summary>
        /// The standard library and the test suites are read from the working directory, and the
        /// C# service is pointed at the stand-in build tool of this repository.
        /// </summary>
        internal static void Prepare() {
            // Makes relative reads of the library and suites resolve against the test output
            // directory.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            if (Environment.GetEnvironmentVariable("CSHARP_FRAMEWORK_PATH") == null) {
                string directory = AppContext.BaseDirectory;
                // Walks up from the output directory until a parent holds "stubs". An existing
                // variable is left as it is.
                while (!Directory.Exists(Path.Combine(directory, "stubs"))) {
                    directory = Path.GetDirectoryName(directory);
                }
                Environment.SetEnvironmentVariable("CSHARP_FRAMEWORK_PATH", Path.Combine(directory, "stubs", "Framework"));
            }
        }

        internal static CContext Compile(string text, out Process process) {
            var compiler = new CompilationService();
            var context = new CContext();
            process = compiler.StartCompilation(context);
            // The path and the stored text use the same name that error places report,
            // "program.txt".
            context.CurrentSourcePath = "program.txt";
            process.SourceTexts["program.txt"] = text;
            compiler.CompileFromText(context, process, text);
            compiler.EndCompilation(context, process);
            return context;
        }

        internal static Process CompileClean(string text) {
            Process process;
            CContext context = Compile(text, out process);
            // Any event at all fails the test, not only errors.
            Assert.Empty(context.Events);
            return process;
        }

        /// <summary>
        /// Starts the program on the execution service; wait on the handle for its end.
        /// </summary>
        internal static ManualResetEventSlim Start(Process process, RuntimeErrorListener onError) {
            var terminated = new ManualResetEventSlim();
            var execution = ServiceLocator.I.Get<ExecutionService>();
            SenderlessEventHandler handler = null;
            // The handler unsubscribes itself, so each handle is set once and handlers do not pile
            // up on the shared service. It is declared as null first so the lambda can refer to
            // itself.
            handler = () => { execution.Terminated -= handler; terminated.Set(); };
            execution.Terminated += handler;
            lock (console.output) {
                // Clearing before Execute leaves Output holding only this run's text.
                console.output.Clear();
            }
            execution.Execute(process, onError, true);
            return terminated;
        }

        internal static string Run(string text) {
            RuntimeError error = null;
            // Waits up to 20 seconds for termination; any runtime error fails the run.
            Assert.True(Start(CompileClean(text), e => error = e).Wait(20000));
            Assert.Null(error);
            return Output;
        }

        internal static string Output {
            get { lock (console.output) { return console.output.ToString(); } }
        }

        /// <summary>
        /// A console reset keeps the collected text; only a clear empties it.
        /// </summary>
        public void OnConsoleReset() {
        }

        public void OnConsoleClear() {
            lock (output) { output.Clear(); }
        }

        public void OnConsoleWrite(string text) {
            lock (output) { output.Append(text); }
        }

        public void OnConsoleWriteLine() {
            lock (output) { output.Append('\n'); }
        }

    }

}
