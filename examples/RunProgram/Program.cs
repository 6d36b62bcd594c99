using System;
using System.IO;
using System.Threading;
using Common;
using Common.Services;
using Interpreter.Compilation;
using Interpreter.Compilation.Events;
using Interpreter.Consoles;
using Interpreter.Execution;

namespace RunProgram {

    /// <summary>
    /// Compiles a program file and runs it with the interpreter, the way the IDE's Execute command
    /// does, printing the program's console output, then any compile errors or the runtime error.
    /// </summary>
    public class Program : IConsoleListener {

        public static int Main(string[] args) {
            if (args.Length != 1) {
                Console.Error.WriteLine("usage: RunProgram <program file>");
                return 64;
            }
            string path = Path.GetFullPath(args[0]);
            // The standard library is read from the working directory, which beside the IDE is the
            // program's own folder.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);

            var compiler = new CompilationService();
            var context = new CContext();
            Process process = compiler.StartCompilation(context);
            if (process != null) {
                context.CurrentSourcePath = path;
                string text = File.ReadAllText(path);
                process.SourceTexts[path] = text;
                compiler.CompileFromText(context, process, text);
                process.ProgramBasePath = Path.GetDirectoryName(path);
                compiler.EndCompilation(context, process);
            }
            if (process == null || context.ErrorsFound) {
                foreach (Event e in context.Events) {
                    Console.WriteLine("error " + (e is Error ? ((Error)e).Id.ToString() : "") + ": " + e.GetMessage() + Place(e));
                }
                return 1;
            }

            RuntimeError runtimeError = null;
            var terminated = new ManualResetEventSlim();
            var execution = ServiceLocator.I.Get<ExecutionService>();
            ExecutionConsole.I.AddListener(new Program());
            execution.Terminated += terminated.Set;
            execution.Execute(process, e => runtimeError = e, true);
            if (!process.IsEmpty) {
                terminated.Wait();
            }
            if (runtimeError != null) {
                Error error = runtimeError.Error;
                Console.WriteLine("runtime error " + error.Id + ": " + error.GetMessage() + Place(error));
                return 2;
            }
            return 0;
        }

        /// <summary>
        /// " at file(line,column)", counted from one, or nothing without a place.
        /// </summary>
        private static string Place(Event e) {
            if (!e.HasLocation()) {
                return "";
            }
            return " at " + Path.GetFileName(e.TextInterval.Path) + "(" + (e.TextInterval.Start.Line + 1) + "," + (e.TextInterval.Start.Column + 1) + ")";
        }

        public void OnConsoleReset() {
        }

        public void OnConsoleClear() {
            Console.Clear();
        }

        public void OnConsoleWrite(string text) {
            Console.Write(text);
        }

        public void OnConsoleWriteLine() {
            Console.WriteLine();
        }

    }

}
