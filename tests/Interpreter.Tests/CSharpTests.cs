using System;
using System.IO;
using Common;
using Common.Services;
using CSharpProxy;
using Interpreter.CSharp;
using Interpreter.Execution;
using Xunit;

namespace Interpreter.Tests {

    public class CSharpTests : IConsoleListener {

        private readonly TextBuilder output = new TextBuilder();

        [Fact]
        public void AProgramBuiltAndRunAsCSharpPrintsWhatTheInterpreterPrints() {
            string program = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "hello-csharp.txt"));
            string interpreted = Programs.Run(program);
            Programs.Prepare();

            Process process = Programs.CompileClean(program);
            var cs = new CSContext(process);
            cs.Scopes.EnterGlobalScope();
            cs.ClearSource(); process.ToSourceGlobalDeclarations(cs); string declarations = cs.ToString();
            cs.ClearSource(); process.ToSourceGlobalMethods(cs); string methods = cs.ToString();
            cs.ClearSource(); process.ToSourceGlobalStatements(cs); string statements = cs.ToString();
            cs.ClearSource(); process.ToSourceClasses(cs); string classes = cs.ToString();
            cs.Scopes.ExitGlobalScope();
            var service = ServiceLocator.I.Get<CSharpService>();
            Assert.True(service.Compile("Program", declarations, methods, statements, classes),
                File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "CSharp", "msbuild.log")));
            Assert.True(service.Execute("Data/CSharp/bin/Release", "Program.exe", null, this));
            for (int i = 0; i < 2000 && service.State != CSharpExecuteState.Stopped; i++) {
                System.Threading.Thread.Sleep(10);
            }
            Assert.Equal(interpreted, output.Text);
        }

        public void OnConsoleReset() {
        }

        public void OnConsoleClear() {
            output.Clear();
        }

        public void OnConsoleWrite(string text) {
            lock (output) { output.Write(text); }
        }

        public void OnConsoleWriteLine() {
            lock (output) { output.WriteLine(); }
        }

    }

}
