namespace Interpreter.Parsing
{
	using Interpreter.Tokens;
	using System.Collections.Generic;

	internal class MultipleUse
	{
		public List<TokenSourceInterval> tokens;
	}

	/// <summary>
	/// Qualifier words on a declaration, such as final, mapped to their tokens.
	/// </summary>
	internal class QualifierCollection
	{
		public void Add( string text, TokenSourceInterval token )
		{
			// A repeated qualifier maps to null, marking it as used more than once.
			if( dictionary.ContainsKey( text ) )
			{
				dictionary[ text ] = null;
			}
			else
			{
				dictionary[ text ] = token;
			}
		}

		public int Count
		{
			get
			{
				return dictionary.Count;
			}
		}

		public bool Contains( string text )
		{
			return dictionary.ContainsKey( text );
		}

		public IEnumerable<string> Keys
		{
			get
			{
				return dictionary.Keys;
			}
		}

		public Dictionary<string, TokenSourceInterval>.Enumerator GetEnumerator()
		{
			return dictionary.GetEnumerator();
		}

		/// <summary>
		/// Also true for a qualifier added with a null token, as ArrayAsClass does; throws if the
		/// name is absent.
		/// </summary>
		public bool MultipleUses( string name )
		{
			return dictionary[ name ] == null;
		}

		private Dictionary<string, TokenSourceInterval> dictionary = new Dictionary<string, TokenSourceInterval>();
	}
}
