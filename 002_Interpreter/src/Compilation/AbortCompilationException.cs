/*
 * Exception for abandoning a compilation, with an optional message.
 */
using System;

namespace Interpreter.Compilation
{
  internal class AbortCompilationException : Exception
  {
    internal AbortCompilationException()
      {
      }

    internal AbortCompilationException( string message )
      : base( message )
      {
      }
  }
}
