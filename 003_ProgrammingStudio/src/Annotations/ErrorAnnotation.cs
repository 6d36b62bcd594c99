/*
 * Wraps a compilation Error as a text-break annotation that prints the error in square brackets.
 */
using Common.Documents.Annotations;
using Interpreter.Compilation.Events;
using Error=Interpreter.Compilation.Events.Error;

namespace ProgrammingStudio.Annotations
{
	internal class ErrorAnnotation : ITextBreakAnnotation
	{
		private Error error;

		internal ErrorAnnotation(Error error)
		{
			this.error = error;
		}

		public Error Error
		{
			get { return error; }
		}

		public override string ToString()
		{
			return "[" + error + "]";
		}
	}
}
