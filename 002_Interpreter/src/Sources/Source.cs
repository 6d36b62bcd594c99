/*
 * A text document for program source: on loading, it normalizes line breaks, expands tabs to two
 * spaces, builds a SourceLine per line, and tokenizes with a SourceTokenIterator.
 */
using System.Collections.Generic;

using Common;
using Common.Documents;
using Common.Documents.Tokens;

using Interpreter.Tokens;

namespace Interpreter.Sources
{
    public class Source : TextDocument
    {
        public Source() { }

        public Source(Source other)
            : base(other) { }

        public override TextDocument Clone()
        {
            return new Source(this);
        }

        protected override List<TextLine> BuildTextLineList(string text)
        {
            // Line endings are normalized to "\n" before splitting.
            List<string> lines = SplitInLines(text.NormalizeNewlines("\n"));

            List<TextLine> slines = new List<TextLine>();

            foreach (string line in lines)
            {
                slines.Add(BuildSourceLine(line));
            }

            return slines;
        }

        private SourceLine BuildSourceLine(string line)
        {
            SourceLine sl = new SourceLine();

            foreach (char ch in line)
            {
                // A tab becomes two spaces, so "\tx" is stored as "  x" and its columns count the
                // tab as two.
                if (ch == '\t')
                {
                    sl.Append("  ");
                }
                else
                {
                    sl.Append(ch);
                }
            }

            return sl;
        }

        protected override AbstractTokenIterator CreateTokenIterator()
        {
            // Clones and parsing both work on SourceLine text through this iterator.
            return new SourceTokenIterator();
        }
    }

}
