/*
 * Holds the current error list, which ShowErrors or ShowRuntimeError replace as a whole, and
 * Annotate marks each listed error's text span with an "error" annotation.
 */
using System.Collections.Generic;
using Common.Documents;
using Common.Documents.Annotations;
using Interpreter.Compilation.Events;
using Error=Interpreter.Compilation.Events.Error;
using Event=Interpreter.Compilation.Events.Event;

namespace ProgrammingStudio.Annotations
{
	internal class ErrorAnnotator : Annotator
	{
		private List<Error> errors;

		internal ErrorAnnotator()
		{
			errors = new List<Error>();
		}

		internal void ClearErrors()
		{
			errors.Clear();
		}

		internal void ShowErrors(List<Event> events)
		{
			// Earlier errors are dropped, so only the Error instances from this batch of events
			// remain.
			errors.Clear();

			foreach (Event e in events)
			{
				if (e is Error)
				{
					errors.Add(e as Error);
				}
			}
		}

		internal void ShowRuntimeError(Error error)
		{
			errors.Clear();
			errors.Add(error);
		}

		public override void Annotate(AnnotationModel model, TextDocument document, int setting)
		{
			foreach (Error e in errors)
			{
				// Errors without a complete, non-empty interval are skipped rather than annotated.
				if (e.TextInterval != null && !e.TextInterval.IsEmpty && e.TextInterval.Start != null && e.TextInterval.End != null)
				{
					model.Annotate(e.TextInterval.Start, e.TextInterval.End, "error", new ErrorAnnotation(e));
				}
			}
		}
	}
}
