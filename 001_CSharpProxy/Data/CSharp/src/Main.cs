/*
 * The start of the generated program, its console and the helpers that the generated code calls.
 */
using System;
using System.Globalization;
using System.Text;
using System.Threading;

namespace TheNameSpace {

  internal static class _ps_Program {

    /// <summary>
    /// -ide writes every console action as one line for the IDE; -basepath "dir" names the
    /// program's folder.
    /// </summary>
    internal static void Main( string[] args ) {
      CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
      Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
      for ( int i = 0; i < args.Length; i++ ) {
        if ( args[ i ] == "-ide" ) {
          _ps_Console.Ide = true;
        } else if ( args[ i ] == "-basepath" && i + 1 < args.Length ) {
          Globals.BasePath = args[ ++i ];
        }
      }
      if ( _ps_Console.Ide ) {
        Console.OutputEncoding = new UTF8Encoding( false );
      }
      Globals.GlobalMain( args );
    }
  }

  /// <summary>
  /// In -ide mode each action is a line "[Console.Write]text", "[Console.WriteLine]" or
  /// "[Console.Clear]"; text is split at its newlines so that no line breaks the protocol.
  /// </summary>
  internal static class _ps_Console {

    internal static bool Ide;

    private static readonly object writing = new object();

    internal static void Write( string text ) {
      lock ( writing ) {
        if ( !Ide ) {
          Console.Write( text );
          return;
        }
        string[] parts = text.Replace( "\r\n", "\n" ).Split( '\n' );
        for ( int i = 0; i < parts.Length; i++ ) {
          if ( i > 0 ) {
            Console.WriteLine( "[Console.WriteLine]" );
          }
          if ( parts[ i ].Length > 0 ) {
            Console.WriteLine( "[Console.Write]" + parts[ i ] );
          }
        }
      }
    }

    internal static void WriteLine() {
      lock ( writing ) {
        Console.WriteLine( Ide ? "[Console.WriteLine]" : "" );
      }
    }

    internal static void Clear() {
      lock ( writing ) {
        if ( Ide ) {
          Console.WriteLine( "[Console.Clear]" );
        } else if ( !Console.IsOutputRedirected ) {
          Console.Clear();
        }
      }
    }
  }

  internal static class UtilityMethods {

    /// <summary>
    /// Strings compare by their text, other objects by identity.
    /// </summary>
    internal static bool ObjectReferenceEqual( object a, object b ) {
      if ( a is _ps_cl_String && b is _ps_cl_String ) {
        return a.ToString() == b.ToString();
      }
      return ReferenceEquals( a, b );
    }

    internal static bool ObjectReferenceNotEqual( object a, object b ) {
      return !ObjectReferenceEqual( a, b );
    }

    internal static _ps_cl_String BooleanToString( bool value ) {
      return new _ps_cl_String( value ? "true" : "false" );
    }

    /// <summary>
    /// The fewest digits that read back as the same value, as the interpreter writes a number;
    /// the .NET Framework's ToString() writes at most 15 (double) or 7 (float).
    /// </summary>
    internal static _ps_cl_String NumberToString( double value ) {
      string text = value.ToString( "G15" );
      for ( int digits = 16; digits <= 17 && double.Parse( text ) != value; digits++ ) {
        text = value.ToString( "G" + digits );
      }
      return new _ps_cl_String( text );
    }

    internal static _ps_cl_String NumberToString( float value ) {
      string text = value.ToString( "G7" );
      for ( int digits = 8; digits <= 9 && float.Parse( text ) != value; digits++ ) {
        text = value.ToString( "G" + digits );
      }
      return new _ps_cl_String( text );
    }

    internal static _ps_cl_String ObjectReferenceToString( object value ) {
      return value == null ? new _ps_cl_String( "null" ) : ( ( _ps_cl_Object )value )._ps_mt_toString();
    }
  }
}
