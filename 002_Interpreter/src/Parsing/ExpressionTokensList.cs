/*
 * Holds a sequence of token lists, one per expression, plus a list of delimiter locations that
 * callers fill through DelimiterLocations. The three checks report which lists are empty.
 */
using System.Collections.Generic;
using Common;
using Common.Documents;
using Common.Documents.Tokens;

namespace Interpreter.Parsing
{
	internal class ExpressionTokensList
	{
		private List<List<Token>> lists;
		private List<TextFileInterval> delimiterLocations;

		internal ExpressionTokensList()
		{
			lists = new List<List<Token>>();
			delimiterLocations = new List<TextFileInterval>();
		}

		internal void Add(List<Token> list)
		{
			lists.Add(list);
		}

		internal int Count
		{
			get
			{
				return lists.Count;
			}
		}

		internal List<Token> this[int index]
		{
			get
			{
				return lists[index];
			}
		}

		internal List<TextFileInterval> DelimiterLocations
		{
			get
			{
				return delimiterLocations;
			}
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return lists.GetEnumerator();
		}

		/// <summary>
		/// Every list except the last must be non-empty; the last may be empty. Counts [2, 0] pass,
		/// [0, 3] fail, and with no lists the loop never runs, so the result is true.
		/// </summary>
		internal bool HasIndexExpressionsEnough()
		{
			for (int c = 0; c < lists.Count - 1; c++)
			{
				if (lists[c].Count == 0)
					return false;
			}
			return true;
		}

		internal bool ExpressionsAreAllEmpty()
		{
			for (int c = 0; c < lists.Count; c++)
			{
				if (lists[c].Count > 0)
					return false;
			}

			return true;
		}

		/// <summary>
		/// With no lists at all, this returns true, and ExpressionsAreAllEmpty also returns true.
		/// </summary>
		internal bool ExpressionsAreAllNonEmpty()
		{
			for (int c = 0; c < lists.Count; c++)
			{
				if (lists[c].Count == 0)
					return false;
			}

			return true;
		}
	}
}
