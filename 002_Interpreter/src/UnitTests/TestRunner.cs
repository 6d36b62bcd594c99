/*
 * Runs the interpreter's XML-defined tests. Each file in paths is read with XmlReader, and
 * TestGroup walks nested groups to build a dotted path. Test elements are compiled and run, and
 * Compile elements are compiled and checked, with results added to ref counters that accumulate
 * across all files. A Test runs in the interpreter, or is translated to C# and run as a program.
 * Console text reaches tb through the IConsoleListener methods and is compared line by line with
 * the expected output. A Compile compares the compiler's error and warning ids with an expected
 * list.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using Common;
using Common.Services;
using Common.Documents;
using Interpreter.Compilation;
using Interpreter.Compilation.Events;
using Interpreter.Execution;
using Interpreter.Consoles;
using Interpreter.State.Variables;
using Interpreter.CSharp;
using CSharpProxy;

namespace Interpreter.UnitTests
{
    public   class   TestRunner : IConsoleListener
    {
        public TestRunner()
        {
            // The files run in this order and their totals add up into one summary. Paths are
            // relative to the working directory, where the build copies the UnitTests folder.
            paths       = new List<string>();
            tb          = new TextBuilder();
            compiler    = new CompilationService();

            string path = "UnitTests/";

            paths.Add(path + "Execution - Current.xml");
            paths.Add(path + "Execution - Collections.xml");
            paths.Add(path + "Execution - Files.xml");
            paths.Add(path + "Execution - Date.xml");
            paths.Add(path + "Execution.xml");
            paths.Add(path + "Execution - Casting.xml");
            paths.Add(path + "Execution - Classes.xml");
            paths.Add(path + "Execution - Types.xml");
            paths.Add(path + "Compilation - Errors.xml");
        }
        /// <summary>
        /// The counters start at zero for each call. The listener is registered with
        /// ExecutionConsole only in interpreter mode; C# mode passes this to CSharpService.Execute
        /// instead.
        /// </summary>
        public void Run(bool csharpTest)
        {
            int tests    = 0;
            int errors   = 0;
            int disables = 0;

            if (!csharpTest)
            {
                ExecutionConsole.I.AddListener(this);
            }

            // Comments and whitespace are skipped by the reader, so XML comments between tests
            // never appear as nodes the element loops must handle.
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreComments   = true;
            settings.IgnoreWhitespace = true;

            foreach (string path in paths)
            {
                Console.WriteLine("--------------------------------------");
                Console.WriteLine(Path.GetFileName(path) + ":");

                using (XmlReader reader = XmlReader.Create(path, settings))
                {
                    // Positions the reader on the root element, which TestGroup treats as a
                    // TestGroup. ReadStartElement("TestGroup") throws XmlException if the root has
                    // another name.
                    reader.MoveToContent();
                    TestGroup(reader, csharpTest, string.Empty, ref tests, ref errors, ref disables);
                    Console.WriteLine();
                }
                Console.WriteLine();
            }

            if (!csharpTest)
            {
                ExecutionConsole.I.RemoveListener(this);
            }

            Console.WriteLine("\n---------------------------");
            Console.WriteLine("Total    : " + tests);
            Console.WriteLine("Errors   : " + errors);
            Console.WriteLine("Disabled : " + disables);
        }
        /// <summary>
        /// Recursive. A child named "Ints" inside the group path "Casting" gets the path
        /// "Casting.Ints", and a top-level group without a name attribute gets "".
        /// </summary>
        private void TestGroup(XmlReader reader, bool csharpTest, string path, ref int tests, ref int errors, ref int disables)
        {
            // 1. Read Attributes
            string name = reader.GetAttribute("name"); if (name == null) name = "";

            // 2. Group path
            if (path.Length > 0)
            {
                path = path + "." + name;
            }
            else
            {
                path = name;
            }

            // An empty group, <TestGroup/>, has no children and no end tag.
            if (reader.IsEmptyElement)
            {
                // Skip consumes the self-closing element. ReadStartElement and ReadEndElement
                // would fail here, because there is no end tag.
                reader.Skip();
                return;
            }
            reader.ReadStartElement("TestGroup");
            // IsStartElement moves past non-content nodes, and the loop ends at this group's end
            // tag.
            while (reader.IsStartElement())
            {
                if (reader.IsStartElement("TestGroup"))
                {
                    this.TestGroup(reader, csharpTest, path, ref tests, ref errors, ref disables);
                }
                else
                if (reader.IsStartElement("Test"))
                {
                    TestExecute(reader, csharpTest, path, ref tests, ref errors, ref disables);
                }
                else
                if (reader.IsStartElement("Compile"))
                {
                    if (csharpTest)
                    {
                        // In C# mode, Compile elements are passed over without being counted.
                        reader.Skip();
                    }
                    else
                    {
                        TestCompile(reader, path, ref tests, ref errors, ref disables);
                    }
                }
            }
            reader.ReadEndElement();
        }
        /// <summary>
        /// Attributes are read while the reader is still on the Compile element, before
        /// ReadStartElement moves past it. The children must come in this order: the input code,
        /// then an optional Errors element, then an optional Warnings element.
        /// </summary>
        private  void TestCompile(XmlReader reader, string path, ref int tests, ref int errors, ref int disables)
        {
            // 1. Read Attributes
            string name    =                reader.GetAttributeWithDefault("name",    "");
            bool   enabled =                reader.GetAttributeBoolean("enabled", true);
            bool   confirm =                reader.GetAttributeBoolean("confirm", false);
            string show    =                reader.GetAttributeWithDefault("show", "simple");

            // 3. Read Input Code
            reader.ReadStartElement("Compile");
            // Reads the text of the first child element without checking its name, leaving the
            // reader on the next sibling.
            string inputStr = reader.ReadElementContentAsString();

            // 4. Read Expected errors and warnings
            List<string> expectedEvents = new List<string>();
            // A "-" entry in Errors sets this to false. The test then passes if any specified
            // error or any warning was observed, whatever its id.
            bool         reportErrors   = true;
            if (reader.IsStartElement("Errors"))
            {
                // Split with a null separator splits on whitespace. The resulting empty strings
                // are dropped by the Length check below. Names listed after "-" are never read.
                string[] errs = reader.ReadElementContentAsString().Trim().Split((char[])null);
                foreach (string err in errs)
                {
                    if (err.Length > 0)
                    {
                        if (err == "-")
                        {
                            reportErrors = false;
                            break;
                        }
                        // A negative id marks an unknown name. It is printed and left out of the
                        // expected list, so the count check in CompareEvents will then fail if the
                        // compiler reports it.
                        ErrorId id = Error.StringToEnum(err);
                        if (id >= 0)
                        {
                            // "Error." plus the enum name, the same format used for observed
                            // events, so the two strings compare equal.
                            expectedEvents.Add("Error." + id);
                        }
                        else
                        {
                            Console.WriteLine("Unknown ErrorId: " + err);
                        }
                    }
                }
            }
            if (reader.IsStartElement("Warnings"))
            {
                string[] warns = reader.ReadElementContentAsString().Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                // Warning names are added without validation; as in the Errors list, empty
                // entries are skipped, so an empty Warnings element expects no warning.
                for (int i = 0; i < warns.Length; i++)
                {
                    expectedEvents.Add("Warning." + warns[i]);
                }
            }

            // 5. Execution
            if (name.Length > 0)
            {
                if (enabled)
                {
                    try
                    {
                        // A fresh CContext per test keeps events from earlier tests out of this
                        // one. Start, CompileFromText and End run in that order on the same
                        // context and process.
                        CContext     context = new CContext();
                        Process      process = compiler.StartCompilation(context);
                        compiler.CompileFromText(context, process, inputStr);
                        compiler.EndCompilation(context, process);

                        // 6. Compare Events
                        List<string> observedEvents = new List<string>();
                        foreach (Event e in context.Events)
                        {
                            // Errors with id NotSpecified are left out, so they can neither
                            // satisfy nor break the expected list.
                            if (e is Error   && ((Error)   e).Id != ErrorId.NotSpecified)
                            {
                                observedEvents.Add("Error." + ((Error) e).Id);
                            }
                            else
                            if (e is Warning)
                            {
                                observedEvents.Add("Warning." + ((Warning) e).Id);
                            }
                        }
                        if ((reportErrors && CompareEvents(expectedEvents, observedEvents))
                            || (!reportErrors && observedEvents.Count > 0))
                        {
                            if (confirm)
                            {
                                Console.WriteLine("["    + path + "]: "
                                                + name
                                                + ": okay");
                            }
                            else
                            {
                                Console.Write("*");
                            }
                        }
                        else
                        {
                            // 6. Failure, TestResult != TestData.
                            Console.WriteLine("["    + path  + "]: "  
                                            + name
                                            + ": unexpected errors");
                            if (show == "compare")
                            {
                                Console.WriteLine("  expected: ");
                                if (expectedEvents.Count > 0)
                                {
                                    foreach (string err in expectedEvents)
                                    {
                                        Console.WriteLine("    " + err);
                                    }
                                }
                                else
                                {
                                    Console.WriteLine("    <no errors>");
                                }
                                Console.WriteLine("  observed: ");
                                if (observedEvents.Count > 0)
                                {
                                    foreach (string err in observedEvents)
                                    {
                                        Console.WriteLine("    " + err);
                                    }
                                }
                                else
                                {
                                    Console.WriteLine("    <no errors>");
                                }
                            }
                            errors++;
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception during compilation counts as a failed test; its message and
                        // stack appear only when show is "trace".
                        Console.WriteLine("["   + path + "]: "
                                          + name
                                          + ": throws exception");
                        if (show == "trace")
                        {
                            Console.WriteLine("--------------------------------------------------------------");
                            Console.WriteLine(ex.Message);
                            Console.WriteLine(ex.StackTrace);
                            Console.WriteLine("--------------------------------------------------------------");
                        }
                        errors++;
                    }
                }
                else
                {
                    disables++;
                }
                // Enabled and disabled tests both count toward the total.
                tests++;
            }
            // 7. End XML
            reader.ReadEndElement();
        }
        /// <summary>
        /// Checks counts first, then checks that each expected entry appears somewhere in the
        /// observed list. Order is ignored. Each observed entry matches one expected entry only, so
        /// expected [A, A] does not match observed [A, B].
        /// </summary>
        private  bool CompareEvents(List<string> expectedEvents, List<string> observedEvents)
        {
            if (expectedEvents.Count != observedEvents.Count)
            {
                return false;
            }
            else
            {
                List<string> unmatched = new List<string>(observedEvents);
                foreach (string exp in expectedEvents)
                {
                    bool found = false;
                    foreach (string obv in unmatched)
                    {
                        if (exp == obv)
                        {
                            found = true;
                            // Breaking right after Remove keeps the foreach from enumerating a
                            // list it has just modified, which would throw
                            // InvalidOperationException.
                            unmatched.Remove(obv);
                            break;
                        }
                    }
                    if (!found)
                    {
                        return false;
                    }
                }
                return true; 
            }
        }
        /// <summary>
        /// A Test element holds the input code element, then the expected output element. Both are
        /// read before the name and enabled checks, so skipped tests still leave the reader at the
        /// end tag.
        /// </summary>
        private void TestExecute(XmlReader reader, bool csharpTest, string path, ref int tests, ref int errors, ref int disables)
        {
            // 1. Read Attributes
            string name    =                reader.GetAttributeWithDefault("name",    "");
            bool   enabled =                reader.GetAttributeBoolean("enabled", true);
            bool   confirm =                reader.GetAttributeBoolean("confirm", false);
            string show    =                reader.GetAttributeWithDefault("show", "simple");

            reader.ReadStartElement("Test");
            string   inputStr       = reader.ReadElementContentAsString();
            // Expected output goes through the same ToLines normalization as observed output, so
            // line-ending and edge-whitespace differences do not fail a test.
            string[] expectedOutput = ToLines(reader.ReadElementContentAsString());
            if (name.Length > 0)
            {
                if (enabled)
                {
                    // Clearing the shared buffer keeps output from the previous test out of this
                    // comparison.
                    tb.Clear();
                    try
                    {
                        CContext     context = new CContext();
                        Process      process = compiler.StartCompilation(context);
                        compiler.CompileFromText(context, process, inputStr);
                        compiler.EndCompilation(context, process);

                        CSContext    cs = null;
                        bool         csCompiled = true;
                        if (csharpTest)
                        {
                            // Retries until all three directory deletions complete without an
                            // exception; any exception is swallowed and the attempt repeats.
                            while (true)
                            {
                                try
                                {
                                    if (Directory.Exists("Data/CSharp/bin")) { Directory.Delete("Data/CSharp/bin", true); }
                                    if (Directory.Exists("Data/CSharp/obj")) { Directory.Delete("Data/CSharp/obj", true); }
                                    if (Directory.Exists("Data/CSharp/src/g")) { Directory.Delete("Data/CSharp/src/g", true); }
                                    break;
                                }
                                catch
                                { }
                            }

                            // The global scope is entered before the four source parts are
                            // generated and exited after. ClearSource before each part makes every
                            // string hold only that part.
                            cs = new CSContext(process);
                            cs.Scopes.EnterGlobalScope();
                            cs.ClearSource(); process.ToSourceGlobalDeclarations(cs); string  declarations = cs.ToString();
                            cs.ClearSource(); process.ToSourceGlobalMethods(cs);      string  methods      = cs.ToString();
                            cs.ClearSource(); process.ToSourceGlobalStatements(cs);   string  statements   = cs.ToString();
                            cs.ClearSource(); process.ToSourceClasses(cs);            string  classes      = cs.ToString();
                            cs.Scopes.ExitGlobalScope();

                            string  projectName  = "Program";
                            projectName  = projectName.Replace(" ", "");

                            CSharpService csService  = ServiceLocator.I.Get<CSharpService>() ;
                            // If this returns false, execution is skipped and the test is reported
                            // under "compile errors", which lists only the interpreter's errors,
                            // possibly none.
                            csCompiled    = csService.Compile(projectName, declarations, methods, statements, classes);
                        }

                        if (!context.ErrorsFound && csCompiled)
                        {
                            if (csharpTest)
                            {
                                CSharpService csService  = ServiceLocator.I.Get<CSharpService>();
                                // Runs the built program with this runner as listener, then
                                // busy-waits with Thread.Yield until the service reports Stopped.
                                csService.Execute("Data/CSharp/bin/Release", "Program.exe", null, this);
                                while (csService.State != CSharpExecuteState.Stopped)
                                {
                                    System.Threading.Thread.Yield();
                                }
                            }
                            else
                            { 
                                ExecutionService executionService = ServiceLocator.I.Get<ExecutionService>();
                                // Busy-waits with Thread.Yield until the interpreter reports
                                // Stopped. Runtime errors go to RuntimeErrorHandler, which writes
                                // to System.Console rather than tb, so they are not part of the
                                // observed output.
                                executionService.Execute(process, RuntimeErrorHandler, true);
                                while (executionService.State != ExecuteState.Stopped)
                                {
                                    System.Threading.Thread.Yield();
                                }
                            }
                            string[] observedOutput = ToLines(tb.Text);
                            if (this.CompareOutput(expectedOutput, observedOutput))
                            {
                                if (confirm)
                                {
                                    Console.WriteLine("["    + path  + "]: "
                                                    + name
                                                    + ": okay");
                                }
                                else
                                {
                                    Console.Write("*");
                                }
                            }
                            else
                            {
                                Console.WriteLine("["    + path  + "]: "
                                                + name
                                                + ": unexpected output");
                                if (show == "compare")
                                {
                                    Console.WriteLine("  expected: ");
                                    if (expectedOutput.Length > 0)
                                    {
                                        foreach (string line in expectedOutput)
                                        {
                                            Console.WriteLine("    " + line);
                                        }
                                    }
                                    else
                                    {
                                        Console.WriteLine("    <no output>");
                                    }
                                    Console.WriteLine("  observed: ");
                                    if (observedOutput.Length > 0)
                                    {
                                        foreach (string line in observedOutput)
                                        {
                                            Console.WriteLine("    " + line);
                                        }
                                    }
                                    else
                                    {
                                        Console.WriteLine("    <no output>");
                                    }
                                }                    
                                errors++;
                            }
                        }
                        else
                        {
                            Console.WriteLine("["   + path  + "]: "
                                              + name
                                              + ": compile errors");
                            // Only the errors are listed; a warning beside them is left out.
                            foreach (Error e in context.Events.FindAll(ev => ev is Error))
                            {
                                 Console.WriteLine(ErrorInfo(e));

                                if (e.Exception != null)
                                {
                                    Console.WriteLine("--------------------------------------------------------------");
                                    Console.WriteLine(e.Exception.Message);
                                    Console.WriteLine(e.Exception.StackTrace);
                                    Console.WriteLine("--------------------------------------------------------------");
                                }
                            }
                            errors++;
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("["   + path  + "]: "
                                          + name
                                          + ": throws exception");
                        if (show == "trace")
                        {
                            Console.WriteLine("--------------------------------------------------------------");
                            Console.WriteLine(ex.Message);
                            Console.WriteLine(ex.StackTrace);
                            Console.WriteLine("--------------------------------------------------------------");
                        }
                        errors++;
                    }
                }
                else
                {
                    disables++;
                }
                tests++;
            }
            reader.ReadEndElement();        
        }
        /// <summary>
        /// Formats "Error." plus the id, then the details, so id X with details "a" and "b" becomes
        /// "Error.X: a, b"; with no details it is just "Error.X".
        /// </summary>
        string ErrorInfo(Error error)
        {
            StringBuilder result = new StringBuilder();

            result.Append("Error." + error.Id);
            if (error.Details.Count > 0)
            {
                result.Append(":");
                for (int i = 0; i < error.Details.Count; i++)
                {
                    if (i > 0)
                    {
                        result.Append(",");
                    }
                    result.Append(" " + error.Details[i]);
                }
            }
            return result.ToString();
        }
        /// <summary>
        /// Prints the error id and its text interval to System.Console, plus the exception message
        /// and stack when one is attached.
        /// </summary>
        void RuntimeErrorHandler(RuntimeError runtimeError)
        {
            Error error = runtimeError.Error;
            Console.WriteLine("RuntimeError: " + error.Id + " (" + error.TextInterval + ")");
            if (error.Exception != null)
            {
                Console.WriteLine("--------------------------------------------------------------");
                Console.WriteLine(error.Exception.Message);
                Console.WriteLine(error.Exception.StackTrace);
                Console.WriteLine("--------------------------------------------------------------");
            }
        }
        /// <summary>
        /// Line counts must match, and each pair of lines must be exactly equal (case-sensitive)
        /// after ToLines trimming.
        /// </summary>
        bool CompareOutput(string[] expected, string[] observed)
        {
            if (expected.Length != observed.Length)
            {
                return false;
            }
            else
            {
                for (int i = 0; i < expected.Length; i++)
                {
                    if (!expected[i].Equals(observed[i]))
                    {
                        return false;
                    }
                }
                return true;
            }
        }
        /// <summary>
        /// Normalizes newlines to "\n", trims the whole text, splits it, and trims every line.
        /// Empty text yields one empty line, so an empty expected output matches a program that
        /// printed nothing. Blank lines in the middle stay as "" entries.
        /// </summary>
        string[] ToLines(string s)
        {
            s = s.NormalizeNewlines("\n").Trim();
            string[] lines = s.Split(new char[] { '\n' });
            for (int i = 0; i < lines.Length; i++)
            {
                lines[i] = lines[i].Trim();
            }
            return lines;
        }
        // IConsoleListener
        public void OnConsoleReset()
        {
            // Reset and clear both empty the buffer, so output written before a console clear is
            // left out of the comparison.
            tb.Clear();
        }
        public void OnConsoleClear()
        {
            tb.Clear();
        }
        public void OnConsoleWrite(string text)
        {
            tb.Write(text);
        }
        public void OnConsoleWriteLine()
        {
            tb.WriteLine();
        }
        public void OnConsoleRead(out char c)
        {
            // Supplies char 0 for every read, so tested programs get no real input.
            c = (char) 0;
        }

        private List<string>        paths;
        /// <summary>
        /// Shared by the listener callbacks, which write to it, and TestExecute, which clears and
        /// reads it.
        /// </summary>
        private TextBuilder         tb;
        /// <summary>
        /// One CompilationService is reused for every test; each test gets a fresh CContext and
        /// Process.
        /// </summary>
        private CompilationService  compiler;
    }
}
