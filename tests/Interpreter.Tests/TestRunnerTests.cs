/*
 * Runs the XML unit-test suites through TestRunner, once interpreted and once as C#, capturing
 * what it prints to Console. It then checks that the summary reports no errors and that every case
 * in the files was counted.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Interpreter.UnitTests;
using Xunit;

namespace Interpreter.Tests {

    public class TestRunnerTests {

        private static int Count(string summary, string name) {
            // Reads the number after a label, e.g. "Errors : 0" gives 0. A missing label leaves an
            // empty group, and int.Parse throws.
            return int.Parse(Regex.Match(summary, name + @"\s*: (\d+)").Groups[1].Value);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheNineSuitesPassInTheInterpreterAndAsCSharp(bool csharp) {
            int cases = 0;
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "UnitTests"), "*.xml")) {
                // In C# mode only Test elements count; interpreted runs count Compile elements
                // too. Only elements with a non-empty name are counted.
                cases += Regex.Matches(File.ReadAllText(file), csharp ? @"<Test name=""[^""]" : @"<(Test|Compile) name=""[^""]").Count;
            }
            Programs.Prepare();
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try {
                new TestRunner().Run(csharp);
            } finally {
                Console.SetOut(console);
            }
            string summary = output.ToString();
            Assert.True(Count(summary, "Errors") == 0, summary);
            // Every counted case must appear either as run or as disabled.
            Assert.Equal(cases, Count(summary, "Total") + Count(summary, "Disabled"));
        }

    }

}
