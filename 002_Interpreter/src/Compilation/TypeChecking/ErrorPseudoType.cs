/*
 * Provides a single shared type that the type checker returns after it reports an error; it
 * compares equal to every type, and it cannot create variables or write C# source.
 */
using Interpreter.CSharp;
using Interpreter.Execution;
using Interpreter.State.Types;
using Interpreter.State.Variables;

namespace Interpreter.Compilation.TypeChecking
{
    internal class ErrorPseudoType : IType
    {
        public static readonly ErrorPseudoType Type = new ErrorPseudoType();

        private ErrorPseudoType()
        {
        }

        public bool Equals(IType other)
        {
            // Returns true for any argument, including null, so any equality check against this
            // type succeeds.
            return true;
        }

        public Variable New(EContext context)
        {
            throw new System.NotSupportedException();
        }

        public string Text
        {
            get { return "error-pseudo-type"; }
        }

        public void ToSource(CSContext context)
        {
            throw new System.NotSupportedException();
        }
    }
}
