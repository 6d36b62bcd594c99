/*
 * Makes a method completion entry for a procedure by adding a semicolon to its header and inserted
 * text.
 */
using System.Runtime.CompilerServices;

using Common.Documents;

namespace ProgrammingStudio.Gui.Sources.CodeCompletion {
	class ProcedureCodeCompletionEntry : MethodCodeCompletionEntry {
		public ProcedureCodeCompletionEntry(string text, int nParameters) : base(text, nParameters) {}


		public override string Header {
			get { return base.Header + ';'; }
		}

		public override string Text {
			get { return base.Text + ';'; }
		}

		protected override TextLocation CaretOffset {
			get { 
				TextLocation caretOffset = base.CaretOffset;
				// With no parameters, the caret moves one column further, past the added
				// semicolon; otherwise the base caret position is kept.
				if(nParameters == 0)
					caretOffset = new TextLocation(caretOffset.Column + 1, caretOffset.Line);
				return caretOffset;
			}
		}
	}
}
