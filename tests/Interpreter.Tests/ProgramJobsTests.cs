/*
 * Tests compiling and running small programs through the Programs helper. Compile errors come back
 * as events on a CContext, each with an id, a message and a place in the text. Runs go through the
 * shared ExecutionService, and the tests check its console output, its pause toggle, stop and
 * error state. They also step a program with a Debugger and check the static and instance member
 * access rules. The tests all share one service and one output collector, so they depend on
 * running one at a time.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using Common.Services;
using Interpreter.Compilation;
using Interpreter.Compilation.Events;
using Interpreter.Execution;
using Interpreter.Gui.PixelPanels;
using Interpreter.Gui.V3Panels;
using Xunit;

namespace Interpreter.Tests {

    public class ProgramJobsTests {

        [Fact]
        public void CompileReportsEachErrorWithItsIdMessageAndPlace() {
            Process process;
            // A valid program yields no events at all, not even warnings.
            Assert.Empty(Programs.Compile("int x = 1; print(x);", out process).Events);

            CContext context = Programs.Compile("int x = 1;\nint x = 2;\ny = 3;", out process);
            Assert.True(context.ErrorsFound);
            var errors = context.Events.ConvertAll(e => (Error)e);
            errors.Sort();
            Assert.Equal(new[] { ErrorId.VariableNameAlreadyUsed, ErrorId.UnknownVariableName }, errors.ConvertAll(e => e.Id));
            Assert.Equal("The variable name 'x' is already used", errors[0].GetMessage());
            Assert.Equal("program.txt", errors[0].TextInterval.Path);
            Assert.Equal(1, errors[0].TextInterval.Start.Line);
            Assert.Equal(4, errors[0].TextInterval.Start.Column);
            Assert.Equal(2, errors[1].TextInterval.Start.Line);
        }

        [Fact]
        public void ExecuteWritesToTheConsoleAndReportsARuntimeErrorWithItsPlace() {
            // square(1)+square(2)+square(3) = 1+4+9 = 14. println() reaches the collector as a
            // single '\n'.
            Assert.Equal("total=14\n", Programs.Run(
                "int square(int n) { return n * n; }\n" +
                "int total = 0;\n" +
                "for (int i = 1; i <= 3; i++) { total += square(i); }\n" +
                "print(\"total=\" + total); println();"));

            RuntimeError error = null;
            // `a` holds two elements, so a[2] is one past the end. This happens only after
            // "before" has been printed.
            Process process = Programs.CompileClean("int[] a = {1, 2};\nprint(\"before\");\nprint(a[2]);");
            // The wait succeeds only if Terminated is raised, so a runtime error must still end
            // the run.
            Assert.True(Programs.Start(process, e => error = e).Wait(20000));
            Assert.Equal("before", Programs.Output);
            Assert.Equal(ErrorId.ArrayIndexToLarge, error.Error.Id);
            Assert.Equal(2, error.Error.TextInterval.Start.Line);
            Assert.Equal(ExecuteState.Stopped, ServiceLocator.I.Get<ExecutionService>().State);
        }

        [Fact]
        public void AProgramThatRunsForeverCanBePausedResumedAndStopped() {
            var execution = ServiceLocator.I.Get<ExecutionService>();
            var pauses = new List<bool>();
            // Pause() is a toggle: the first call pauses and raises Paused(true), the second
            // resumes and raises Paused(false).
            PausedListener onPaused = p => pauses.Add(p);
            execution.Paused += onPaused;
            ManualResetEventSlim terminated = Programs.Start(Programs.CompileClean("int i = 0; while (true) { i++; }"), null);
            Assert.Equal(ExecuteState.Running, execution.State);
            execution.Pause();
            Assert.Equal(ExecuteState.Paused, execution.State);
            execution.Pause();
            Assert.Equal(ExecuteState.Running, execution.State);
            // The loop never ends on its own, so the handle must still be unset after resuming.
            Assert.False(terminated.Wait(200));
            execution.Stop();
            Assert.True(terminated.Wait(20000));
            // The listener is removed before asserting so it does not stay on the shared service
            // for later tests.
            execution.Paused -= onPaused;
            Assert.Equal(new[] { true, false }, pauses);
        }

        [Fact]
        public void TheDebuggerStepsStatementByStatementToTheEnd() {
            Process process = Programs.CompileClean("int a = 1;\na = a + 1;\nprint(a);");
            var debugger = new Debugger(process);
            debugger.Init();
            // Start is not used here, so earlier output stays in the collector. Only its growth is
            // measured.
            int before = Programs.Output.Length;
            int steps = 1;
            // The first statement is a declaration, so stepping it prints nothing.
            Assert.True(debugger.Step());
            Assert.Equal(before, Programs.Output.Length);
            // Step returns false once the program has ended; the cap of 100 stops a debugger that
            // never finishes.
            while (debugger.Step() && steps < 100) {
                steps++;
            }
            Assert.InRange(steps, 2, 99);
            // print(a) writes "2" with no line end, directly followed by the termination message.
            Assert.Contains("2Program terminated", Programs.Output);
        }

        [Fact]
        public void DotAccessAllowsStaticMembersThroughTheClassAndInstanceMembersThroughObjects() {
            const string classes =
                "class A { public static int s = 1; public int i = 2; public static int sm() { return 3; } public int im() { return i; } }\n" +
                "class B extends A { public int im() { return super.im() + 10; } }\n";
            // A.s (1) + A.sm() (3) + a.i (2) + a.im() gives 18, because B's override returns A's i
            // (2) plus 10. arr.length is 4, and the unassigned byte reads as 0, so b + 1 is 1.
            Assert.Equal("18 4 1", Programs.Run(classes +
                "A a = new B(); int[] arr = new int[4]; byte b;\n" +
                "print(A.s + A.sm() + a.i + a.im()); print(\" \" + arr.length + \" \"); print(b + 1);"));

            Process process;
            // Each access breaks one rule: an instance method through the class, a static method
            // through an object, an instance field through the class. Both sides are sorted before
            // comparing.
            var errors = Programs.Compile(classes + "A a = new A();\nint x = A.im() + a.sm() + A.i;", out process).Events.ConvertAll(e => ((Error)e).Id);
            errors.Sort();
            Assert.Equal(new[] { ErrorId.CannotCallMethodBecauseItIsNotStatic, ErrorId.CannotCallMethodBecauseItIsStatic, ErrorId.CannotAccessVariableBecauseItIsNotStatic }.OrderBy(id => id), errors);
        }

    }

}
