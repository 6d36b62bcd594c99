/*
 * Completion entry for a method call. Header shows the method name with a placeholder for each
 * parameter. Text is what gets inserted, with blank slots in place of the placeholders.
 * CaretOffset places the caret relative to the inserted text.
 */
using Common.Documents;
using Common.Gui.Documents.TextCompletion;


namespace ProgrammingStudio.Gui.Sources.CodeCompletion
{
	class MethodCodeCompletionEntry : AbstractTextCompletionEntry
	{
		private string name;
		protected int nParameters;

		// CONSTRUCTOR **********************************************************
		public MethodCodeCompletionEntry(string name, int nParameters)
		{
			this.name = name;
			this.nParameters = nParameters;
		}

		// PROPERTIES ***********************************************************
		public override string Header
		{
			get
			{
				// Builds one "..." per parameter, comma-separated; for name "f" and 2 parameters
				// this gives "f(...,...)", and for 0 parameters "f()".
				string output = name + "(";
				for (int i = 0; i < nParameters; i++)
				{
					output += "...";
					if (i < nParameters - 1)
						output += ",";
				}
				output += ")";
				return output;
			}
		}

		public override string Text
		{
			get
			{
				// Puts a space per parameter with commas between, plus one trailing space when
				// there are parameters; for "f" with 2 parameters this traces to "f( , )", with 0
				// parameters "f()".
				string output = name + "(";
				for (int i = 0; i < nParameters; i++)
				{
					output += " ";
					if (i < nParameters - 1)
						output += ",";
				}
				if (nParameters > 0)
					output += " ";
				output += ")";
				return output;
			}
		}


		// MANIPULATIONS ********************************************************
		protected override TextLocation CaretOffset
		{
			// Both branches return the same column, name.Length + 2, so the parameter count does
			// not change it; for "f" the column is 3.
			get
			{
				// the caret is inside the brackets when there are parameters
				if (nParameters > 0)
					return new TextLocation(name.Length + 2, 0);
				else
					return new TextLocation(name.Length + 2, 0);
			}
		}
	}
}
