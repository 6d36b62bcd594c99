/*
 * Describes the interpreter's string type: equality with other types, creation of runtime string
 * variables, a display name, and its C# spelling.
 */
using System;

using Interpreter.State.Variables;
using Interpreter.Compilation.TypeChecking;
using Interpreter.Execution;
using Interpreter.CSharp;

namespace Interpreter.State.Types
{
    class StringType: IType
    {
        /// <summary>
        /// An error pseudo-type also compares equal, so checks against it succeed.
        /// </summary>
        public bool Equals(IType other)
        {
            return other is StringType || other is ErrorPseudoType;
        }

        public Variable New(EContext context)
        {
            return new StringVariable(context);
        }

        public string Text
        {
            get { return "String"; }
        }

        public void ToSource(CSContext context)
        {
            // C# output uses the lowercase keyword, unlike the display name in Text.
            context.Write("string");
        }
    }
}
