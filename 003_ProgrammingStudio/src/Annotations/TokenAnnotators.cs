/*
 * Runs a list of token annotators over a source document, giving each one the same token iterator.
 */
using System.Collections.Generic;
using Common.Documents.Annotations;
using Interpreter.Sources;
using Interpreter.Tokens;

namespace ProgrammingStudio.Annotations
{
    class TokenAnnotators : Annotator
    {
        List<ITokenAnnotator> tokenAnnotators;

        internal TokenAnnotators()
        {
            tokenAnnotators = new List<ITokenAnnotator>();
        }

        internal void Add(ITokenAnnotator annotator)
        {
            tokenAnnotators.Add(annotator);
        }

        public override void Annotate(AnnotationModel model, Common.Documents.TextDocument document, int setting)
        {
            if (document is Source)
            {
                // The iterator is loaded from the text once, and Reset before each annotator
                // rewinds it so every annotator sees the whole token stream from the start.
                // Documents that are not Source get no annotations.
                var iterator = (SourceTokenIterator)document.GetTokenIterator();
                iterator.FromText(document.TextSource);
                foreach (var tokenAnnotator in tokenAnnotators)
                {
                    iterator.Reset();
                    tokenAnnotator.Annotate(model, iterator, setting);
                }
            }
        }
    }
}
