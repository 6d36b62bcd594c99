using Interpreter.Compilation;
using Interpreter.Parsing;
using Interpreter.Compilation.Events;
using Interpreter.State.Types;
using Common.Documents;
using Interpreter.State;
using Interpreter.Execution;
using Interpreter.CSharp;

namespace Interpreter.Expressions
{
    // Just dummy expressions, used during parsing to hold precedens in expression strings
    internal class LeftBracket
    {
        public LeftBracket()
        {
            
        }
    }
    internal class RightBracket
    {
        public RightBracket()
        {
            
        }
    }
}
