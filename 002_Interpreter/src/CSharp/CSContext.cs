/*
 * Builds C# source text line by line, keeping for each line an indent level and its text. Write
 * appends to the last line and WriteLine starts a new line at the current indent, so at least one
 * line must exist before either is called. Indenter raises the indent and lowers it again when
 * disposed, which suits a using block. The Undo methods and RemovePossibleParanteses trim output
 * that has already been written, and ToString renders each indent level as two spaces. Names are
 * emitted with a "_ps_" prefix plus a kind tag ("cl_", "mt_" or "id_").
 */
namespace Interpreter.CSharp
{
	using Common;
	using Interpreter.Execution;
	using Interpreter.Methods;
	using Interpreter.Objects;
	using Interpreter.Parsing;
	using System.Collections.Generic;

	public class CSContext : ParserContext
	{
		public CSContext( Process process )
			: base( process )
		{
			// Numbering starts at zero, so newIdentifier yields _ps_id_0, then _ps_id_1, and so
			// on.
			identifierNumber = 0;
			// Leaves one empty line, which Write, GetCursor and the Undo methods need because they
			// read lines.Last().
			ClearSource();
		}

		public void ClearSource()
		{
			// Starting over also resets the indent to zero, so any Indenter still open is out of
			// step with the new text.
			indents = 0;
			lines = new List<Line>();
			lines.Add( new Line( indents ) );
		}

		public override string ToString()
		{
			return ToString( 0 );
		}

		public string ToString( int extraIndents )
		{
			var builder = new TextBuilder();
			foreach( var line in lines )
			{
				// Each level is two spaces; a line at level 1 rendered with extraIndents 2 gets 6
				// spaces.
				builder.Write( Text.CreateSpaces( 2 * ( line.Indents + extraIndents ) ) );
				builder.WriteLine( line.Text );
			}

			return builder.Text;
		}

		public class Cursor
		{
			public int Line { get; set; }
			public int Index { get; set; }
		}

		/// <summary>
		/// The cursor points just past the end of the last line, which is where the next Write
		/// lands; RemovePossibleParanteses takes it later to find the bracket written there.
		/// </summary>
		public Cursor GetCursor()
		{
			var cursor = new Cursor();

			cursor.Line = lines.Count - 1;
			cursor.Index = lines.Last().Text.Length;

			return cursor;
		}

		/// <summary>
		/// Strips one "( " at the cursor and the closing " )" at the end, two characters each, as
		/// written by the emitters, when the one closes the other.
		/// </summary>
		public void RemovePossibleParanteses( Cursor start )
		{
			// Any exception, such as an index past the end when nothing followed the cursor, is
			// swallowed and the text is left unchanged.
			try
			{
				var startLine = lines[ start.Line ];
				var endLine = lines.Last();

				// For "( a + b )" the bracket at the cursor closes on the last character of the
				// last line, so both ends are stripped; for "( a ) + ( b )" it closes at index 4,
				// so nothing changes.
				if( startLine.Text[ start.Index ] == '(' &&
					ClosingBracket( start ) == endLine.Text.Length - 1 )
				{
					// Removes the space and ')' at the end, then the '(' and space at the cursor.
					endLine.Text = endLine.Text.RemoveTail( 2 );
					startLine.Text = startLine.Text.Remove( start.Index, 2 );
				}
			}
			catch { }
		}

		/// <summary>
		/// The index, in the last line, of the bracket that closes the one at the cursor; -1 when
		/// it closes before the last line. Brackets in string and character literals don't count.
		/// </summary>
		private int ClosingBracket( Cursor start )
		{
			// depth counts brackets still open from the cursor on, and quote holds the delimiter
			// of the literal being skipped, or '\0' outside one.
			int depth = 0;
			char quote = '\0';
			for( int line = start.Line; line < lines.Count; line++ )
			{
				string text = lines[ line ].Text;
				for( int i = line == start.Line ? start.Index : 0; i < text.Length; i++ )
				{
					char c = text[ i ];
					if( quote != '\0' )
					{
						if( c == '\\' )
						{
							// Skips the escaped character, so \" or \' doesn't end the literal.
							i++;
						}
						else if( c == quote )
						{
							quote = '\0';
						}
					}
					else if( c == '"' || c == '\'' )
					{
						quote = c;
					}
					else if( c == '(' )
					{
						depth++;
					}
					else if( c == ')' && --depth == 0 )
					{
						// This bracket closes the one at the cursor, and its index is reported
						// only when it lies on the last line.
						return line == lines.Count - 1 ? i : -1;
					}
				}
			}
			// Reached when the bracket at the cursor never closes.
			return -1;
		}

		public void WriteLine()
		{
			lines.Add( new Line( indents ) );
		}

		public void WriteLine( object obj )
		{
			Write( obj );
			WriteLine();
		}

		public void Write( object obj )
		{
			var line = lines.Last();
			// Appends obj's string form as-is, so text containing line breaks still counts as one
			// Line.
			line.Text += obj;
		}

		public void UndoNewLine()
		{
			// Only an empty last line is removed, so text already written is never dropped.
			if( lines.Last().Text.Length == 0 )
			{
				lines.RemoveLast();
			}
		}

		public void UndoEmptyLines()
		{
			// Collapses trailing empty lines to one: with three at the end, the second-to-last is
			// removed twice.
			while( lines.Count > 1 &&
				   lines.Last().Text.Length == 0 &&
				   lines[ lines.Count - 2 ].Text.Length == 0 )
			{
				lines.RemoveAt( lines.Count - 2 );
			}
		}

		public void UndoSemiColon()
		{
			// Removes exactly one trailing ';', if there is one.
			if( lines.Last().Text.EndsWith( ";" ) )
			{
				lines.Last().Text = lines.Last().Text.RemoveTail( 1 );
			}
		}

		public int Indents
		{
			get
			{
				return indents;
			}
			set
			{
				indents = value;

				// Also re-indents the line already started, which is usually the empty line left
				// by WriteLine, so the change applies to the next text written.
				if( lines.Count > 0 )
					lines.Last().Indents = value;
			}
		}

		internal Indenter CreateIndenter()
		{
			return CreateIndenter( 1 );
		}

		internal Indenter CreateIndenter( int indents )
		{
			return new Indenter( this, indents );
		}

		internal void WriteClassName( NameSourceInterval name )
		{
			// A class named Foo becomes _ps_cl_Foo, and WriteMethodName gives _ps_mt_Foo in the
			// same way.
			Write( maskPrefix + "cl_" + name.Text );
		}

		internal void WriteVariableName( NameSourceInterval name )
		{
			var info = GetVariableInfo( name );

			// Global variables are reached through a Globals prefix, and other variables are
			// written bare.
			if( info.IsGlobal )
			{
				Write( "Globals." );
			}

			Write( CSUtils.Identifier( name.Text ) );
		}

		internal void WriteMethodName( NameSourceInterval name )
		{
			Write( maskPrefix + "mt_" + name.Text );
		}

		internal void WriteMethodCallName( ResolvedMethod resolvedMethod )
		{
			// Calls to "super" become base and constructor chaining becomes this; super(...)
			// resolves to a constructor of the superclass.
			if( resolvedMethod.Method.Name.Text == "super" )
			{
				Write( "base" );
			}
			else if( resolvedMethod.Method is Constructor )
			{
				// A constructor of the class being emitted chains with this, and one of another
				// class chains with base.
				Write( resolvedMethod.Method.Class == Scopes.CurrentClass ? "this" : "base" );
			}
			else
			{
				if( resolvedMethod.Method.IsGlobal )
				{
					Write( "Globals." );
				}

				WriteMethodName( resolvedMethod.Method.Name );
			}
		}

		private static string maskPrefix = "_ps_";
		private List<Line> lines;
		private int indents;
		private int identifierNumber;

		public string newIdentifier()
		{
			// The counter survives ClearSource, so names stay unique for the whole life of the
			// context.
			return maskPrefix + "id_" + identifierNumber++;
		}

		private class Line
		{
			internal int Indents { get; set; }
			internal string Text { get; set; }

			internal Line( int indents )
			{
				Indents = indents;
				Text = "";
			}
		}

		internal class Indenter : System.IDisposable
		{
			internal Indenter( CSContext context, int indents )
			{
				this.context = context;
				this.indents = indents;

				// Adds its amount now and subtracts the same amount in Dispose, so nested
				// Indenters stack and unwind in order.
				context.Indents += indents;
			}

			public void Dispose()
			{
				context.Indents -= indents;
			}

			private CSContext context;
			private int indents;
		}

		internal class StringInstantiator : System.IDisposable
		{
			internal StringInstantiator( CSContext context )
			{
				this.context = context;

				// Opens "new _ps_cl_String( ", and Dispose closes it with " )", the two-character
				// bracket form used throughout this class.
				context.Write( "new " );

				context.WriteClassName( new NameSourceInterval( "String" ) );

				context.Write( "( " );
			}

			public void Dispose()
			{
				context.Write( " )" );
			}

			private CSContext context;
		}
	}
}
