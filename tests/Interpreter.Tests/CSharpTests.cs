/*
 * These tests take a program through the full C# path. The interpreter's compiler checks it,
 * CSContext generates C# from it, CSharpService builds that C#, and the resulting Program.exe is
 * run. The class is its own console listener, so the executable's output collects in output. One
 * test compares it with the interpreter's output for the same program; the other clicks the
 * program's window through xdotool. WaitUntil polls, because each test waits for the run's state
 * or output before checking it.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Common;
using Common.Services;
using CSharpProxy;
using Interpreter.CSharp;
using Interpreter.Execution;
using Xunit;

namespace Interpreter.Tests {

    public class CSharpTests : IConsoleListener {

        /// <summary>
        /// The listener callbacks write here under a lock while the test polls Text.
        /// </summary>
        private readonly TextBuilder output = new TextBuilder();

        /// <summary>
        /// Generates the program's C# and builds it with the C# service, as Compile to C# does.
        /// </summary>
        private static CSharpService Build(string program) {
            Programs.Prepare();
            Process process = Programs.CompileClean(program);
            var cs = new CSContext(process);
            cs.Scopes.EnterGlobalScope();
            // Each part is generated into a cleared buffer and taken out with ToString before the
            // next one starts, so the four strings never overlap. Their order matches the
            // parameters of Compile.
            cs.ClearSource(); process.ToSourceGlobalDeclarations(cs); string declarations = cs.ToString();
            cs.ClearSource(); process.ToSourceGlobalMethods(cs); string methods = cs.ToString();
            cs.ClearSource(); process.ToSourceGlobalStatements(cs); string statements = cs.ToString();
            cs.ClearSource(); process.ToSourceClasses(cs); string classes = cs.ToString();
            cs.Scopes.ExitGlobalScope();
            var service = ServiceLocator.I.Get<CSharpService>();
            // The msbuild log is read as an argument before the assertion runs, so it must exist
            // even when the build succeeds; on failure it becomes the assertion message.
            Assert.True(service.Compile("Program", declarations, methods, statements, classes),
                File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "CSharp", "msbuild.log")));
            return service;
        }

        /// <summary>
        /// Polls every 10 ms, at most 2000 times (about 20 seconds), and returns without error on
        /// timeout, so callers that need the condition assert it afterwards.
        /// </summary>
        private static void WaitUntil(Func<bool> condition) {
            for (int i = 0; i < 2000 && !condition(); i++) {
                Thread.Sleep(10);
            }
        }

        [Fact]
        public void AProgramBuiltAndRunAsCSharpPrintsWhatTheInterpreterPrints() {
            string program = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "hello-csharp.txt"));
            string interpreted = Programs.Run(program);
            CSharpService service = Build(program);
            Assert.True(service.Execute("Data/CSharp/bin/Release", "Program.exe", null, this));
            // The output is compared only once the service reports Stopped, so the whole run has
            // been collected.
            WaitUntil(() => service.State == CSharpExecuteState.Stopped);
            Assert.Equal(interpreted, output.Text);
        }

        /// <summary>
        /// Runs under an X server (xvfb-run); xdotool finds the window by its title and clicks the
        /// middle of its middle pixel. The image is read beside the program, as the IDE passes it.
        /// </summary>
        [Fact]
        public void APixelProgramRunAsCSharpOpensItsWindowAndAnswersAClick() {
            CSharpService service = Build(
                "void handleMouseClick(int x, int y) { print(\"clicked \" + x + \" \" + y); println(); }\n" +
                "PixelImage img = new PixelImage(\"img.png\");\n" +
                "print(img.pixels.length + \" \" + img.pixels[0][0].r); println();\n" +
                "PixelPanel panel = new PixelPanel(11, 11);\n" +
                "panel.setTitle(\"Clicks\");\n" +
                "panel.drawLine(0, 0, 10, 10, new Color(255, 255, 0));\n" +
                "panel.drawImage(0, 0, img);\n" +
                "panel.updatePixels();\n");
            // A 3 by 2 image whose top-left pixel has red 200. The program therefore prints "3
            // 200": pixels.length is 3, matching the width, and pixels[0][0].r is 200.
            using (var image = new System.Drawing.Bitmap(3, 2)) {
                image.SetPixel(0, 0, System.Drawing.Color.FromArgb(200, 10, 20));
                image.Save(Path.Combine(AppContext.BaseDirectory, "img.png"));
            }
            // The image file is written before Execute because the program loads it in its first
            // statements.
            Assert.True(service.Execute("Data/CSharp/bin/Release", "Program.exe", AppContext.BaseDirectory, this));
            try {
                string window = "";
                // The assignment inside the lambda keeps the last search result, and ^Clicks$
                // matches only the exact title the program sets.
                WaitUntil(() => (window = Xdotool("search --onlyvisible --name ^Clicks$")) != "");
                Assert.NotEqual("", window);
                // When several windows match, xdotool lists one id per line and only the first is
                // used.
                window = window.Split('\n')[0];
                Match size = Regex.Match(Xdotool("getwindowgeometry " + window), @"(\d+)x(\d+)");
                // Integer halves of the window size give its middle, for example 55 55 for a
                // 110x110 window. The expected "clicked 5 5" requires this point to fall on pixel
                // 5,5 of the 11 by 11 panel.
                Xdotool("mousemove --window " + window + " " + int.Parse(size.Groups[1].Value) / 2 + " " + int.Parse(size.Groups[2].Value) / 2 + " click 1");
                WaitUntil(() => output.Text.Contains("clicked"));
                // Trim drops the newline printed by println after the click line.
                Assert.Equal("3 200\nclicked 5 5", output.Text.Trim());
            } finally {
                // This runs even when an assertion fails, so the open window's program is stopped
                // and reaches Stopped before the test ends.
                service.StopExecution();
                WaitUntil(() => service.State == CSharpExecuteState.Stopped);
            }
        }

        /// <summary>
        /// Standard output is read to its end before WaitForExit, so a full pipe cannot block the
        /// child. The trimmed text is empty when a search finds nothing.
        /// </summary>
        private static string Xdotool(string arguments) {
            var xdotool = new System.Diagnostics.Process();
            xdotool.StartInfo = new System.Diagnostics.ProcessStartInfo("xdotool", arguments) { RedirectStandardOutput = true };
            xdotool.Start();
            string text = xdotool.StandardOutput.ReadToEnd().Trim();
            xdotool.WaitForExit();
            return text;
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
