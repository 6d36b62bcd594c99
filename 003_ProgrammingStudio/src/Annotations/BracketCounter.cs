/*
 * Tracks how deeply round, square and curly brackets are nested across the delimiter tokens passed
 * to Register, so BracketsClosed reports whether every opened bracket has been matched.
 */
using Common.Documents.Tokens;

namespace ProgrammingStudio.Annotations
{
	internal class BracketCounter
	{
		private int openNormalBrackets;
		private int openSquareBrackets;
		private int openCurlyBrackets;

		internal BracketCounter()
		{
			openNormalBrackets = 0;
			openSquareBrackets = 0;
			openCurlyBrackets = 0;
		}

		internal BracketCounter(Token token)
			: this()
		{
			Register(token);
		}

		internal bool BracketsClosed
		{
			// Each kind is counted on its own and can go negative, so ")(" ends closed (-1, then
			// 0) while "(]" does not (round 1, square -1).
			get { return openNormalBrackets == 0 && openSquareBrackets == 0 && openCurlyBrackets == 0; }
		}

		internal void Register(Token token)
		{
			if (token.Is(TokenType.Delimiter))
			{
				switch (token.Value)
				{
					case "(":
						openNormalBrackets++;
						break;

					case ")":
						openNormalBrackets--;
						break;

					case "[":
						openSquareBrackets++;
						break;

					case "]":
						openSquareBrackets--;
						break;

					case "{":
						openCurlyBrackets++;
						break;

					case "}":
						openCurlyBrackets--;
						break;

					default:
						break;
				}
			}
		}
	}
}
