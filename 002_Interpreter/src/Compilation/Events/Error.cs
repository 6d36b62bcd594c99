/*
 * A compile error event that carries an ErrorId, an optional text interval and an optional
 * exception. Its message is looked up in the language table under a key built from the id's name,
 * and the details are then inserted.
 */
namespace Interpreter.Compilation.Events
{
	using System;

	using Common;
	using Common.Documents;
	using Common.Documents.Tokens;

	using Common.Languages;

	public class Error : Event
	{
		private Interpreter.Compilation.Events.ErrorId id;

		public Error( ErrorId id )
		{
			this.id = id;
		}

		internal Error( ErrorId id, Token token )
			: this( id )
		{
			// A single-token error points one column past the token's end, with zero width.
			TextLocation location = new TextLocation( token.SourceInterval.End.Column + 1, token.SourceInterval.End.Line );
			textInterval = new TextFileInterval( token.SourceInterval.Path, location, location );
		}

		internal Error( ErrorId id, Token first, Token last )
			: this( id, new TextFileInterval( first.SourceInterval, last.SourceInterval ) )
		{
		}

		public Error( ErrorId id, TextFileInterval textInterval )
		{
			this.id = id;

			this.textInterval = textInterval;
		}

		public ErrorId Id
		{
			get
			{
				return id;
			}
		}

		public Exception Exception { get; set; }

		public override string GetMessage()
		{
			// For MissingSemiColon the key is "error-messages.Error.MissingSemiColon".
			return InsertDetails( LanguageBase.I[ "error-messages.Error." + Id ] );
		}

		public static Interpreter.Compilation.Events.ErrorId StringToEnum( string s )
		{
			if( Enum.IsDefined( typeof( ErrorId ), s ) )
			{
				return ( ErrorId )Enum.Parse( typeof( ErrorId ), s );
			}
			else
			{
				// A name that isn't a member maps to -1, which is no defined id.
				return ( ErrorId )( -1 );
			}
		}
	}
}
