/*
 * Marks each token in the current problem list as a "brackets-failed" range in the annotation
 * model. ShowProblems replaces the list, and the next Annotate call reads it.
 */
using System.Collections.Generic;
using Common.Documents.Annotations;
using Common.Documents;
using Common.Documents.Tokens;

namespace ProgrammingStudio.Annotations {
  class ParantesProblemAnnotator : Annotator {
		private List<Token> problems;

		internal ParantesProblemAnnotator() {
			this.problems = new List<Token>();
		}

		internal void ShowProblems(List<Token> problems) {
			// Keeps the caller's list object itself, so later edits to that list show up on the
			// next Annotate call.
			this.problems = problems;
		}
		public override void Annotate(AnnotationModel model, TextDocument document, int setting) {
			foreach (Token token in this.problems) {
				model.Annotate(token.SourceInterval.Start, token.SourceInterval.End, "brackets-failed", false);
			}
    }
  }
}
