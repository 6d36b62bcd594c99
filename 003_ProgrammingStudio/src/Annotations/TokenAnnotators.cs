using System.Collections.Generic;
using Common.Documents.Annotations;
using Interpreter.Sources;
using Interpreter.Tokens;

namespace ProgrammingStudio.Annotations
{
    /// <summary>
    /// Runs every registered token annotator over a Source document, sharing one iterator.
    /// </summary>
    class TokenAnnotators : Annotator
    {
        List<ITokenAnnotator> tokenAnnotaters;

        internal TokenAnnotators()
        {
            tokenAnnotaters = new List<ITokenAnnotator>();
        }

        internal void Add(ITokenAnnotator annotator)
        {
            tokenAnnotaters.Add(annotator);
        }

        public override void Annotate(AnnotationModel model, Common.Documents.TextDocument document, int setting)
        {
            if (document is Source)
            {
                // The cast assumes a Source always hands out a SourceTokenIterator.
                var iterator = (SourceTokenIterator)document.GetTokenIterator();
                iterator.FromText(document.TextSource);
                foreach (var tokenAnnotater in tokenAnnotaters)
                {
                    // Reset before each annotator so every annotator sees the token stream from
                    // its start.
                    iterator.Reset();
                    tokenAnnotater.Annotate(model, iterator, setting);
                }
            }
        }
    }
}
