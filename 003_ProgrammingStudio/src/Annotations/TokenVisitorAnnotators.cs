using System.Collections.Generic;

using Common.Documents.Annotations;

using Interpreter.Tokens;

using ProgrammingStudio.Annotations.Visitors;

namespace ProgrammingStudio.Annotations
{
	/// <summary>
	/// Token visitor iterates through a source code and let token visitors alter regions.
	/// </summary>
	class TokenVisitorAnnotators : ITokenAnnotator
	{
		List<AbstractAnnotatorVisitor> annotatorVisitors;			// A list of all visitors.

		/// <summary>
		/// Construct a new token visitor annotator.
		/// </summary>
		internal TokenVisitorAnnotators()
		{
			annotatorVisitors = new List<AbstractAnnotatorVisitor>();
		}

		/// <summary>
		/// Add a visitor to the collection of visitors.
		/// </summary>
		/// <param name="visitor">The visitor to add.</param>
		internal void Add(AbstractAnnotatorVisitor visitor)
		{
			annotatorVisitors.Add(visitor);
		}

		/// <summary>
		/// Each visitor takes part only when its Type bits overlap the setting mask, and the same
		/// test is used for Init, Visit and Terminate, so a visitor is never visited without being
		/// initialised first.
		/// </summary>
		public void Annotate(AnnotationModel model, SourceTokenIterator iterator, int setting)
		{
			// Initialize the visitors.
			foreach (AbstractAnnotatorVisitor visitor in annotatorVisitors)
			{
				if ((setting & visitor.Type) != 0) visitor.Init();
			}

			// Visit all tokens.
			while (iterator.HasCurrent())
			{
				Common.Documents.Tokens.Token token = iterator.Current;

				// Visitors see each token in the order they were added, so an earlier visitor's
				// changes to the model are visible to later ones for the same token.
				foreach (AbstractAnnotatorVisitor visitor in annotatorVisitors)
				{
					if ((setting & visitor.Type) != 0) visitor.Visit(model, token);
				}

				// The iterator is advanced here and not by the visitors, so each token is visited
				// exactly once.
				iterator.Next();
			}

			// Terminate annotations.
			foreach (AbstractAnnotatorVisitor visitor in annotatorVisitors)
			{
				if ((setting & visitor.Type) != 0) visitor.Terminate(model);
			}
		}
	}
}
