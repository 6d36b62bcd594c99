/*
 * A TextLine whose overridden factory creates SourceLine instances, so lines made through
 * CreateTextLine keep this type.
 */
using Common;
using Common.Documents;


namespace Interpreter.Sources
{
	public class SourceLine : TextLine
	{
		public SourceLine()
		{
		}

		public SourceLine(SourceLine other)
			: base(other)
		{

		}

		protected override TextLine CreateTextLine()
		{
			return new SourceLine();
		}
	}
}
