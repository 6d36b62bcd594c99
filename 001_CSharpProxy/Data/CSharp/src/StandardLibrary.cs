/*
 * The standard library (Data/Standard Library/stdlib.txt of the interpreter) in C#, under the
 * masked names that the generated code uses. PixelPanel and V3Panel show their windows with
 * Windows Forms (Windows.cs).
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;

namespace TheNameSpace {

  /// <summary>
  /// Root of the generated object model. Each instance draws a random number once and keeps it as
  /// its hash code for its whole life.
  /// </summary>
  internal class _ps_cl_Object {

    /// <summary>
    /// Shared by every constructor, which locks it because System.Random is not thread-safe and
    /// objects can be created on several threads.
    /// </summary>
    private static readonly Random hashCodes = new Random();
    /// <summary>
    /// Random, so two objects can share a value. It is not a unique identifier.
    /// </summary>
    private readonly int hashCode;

    public _ps_cl_Object() {
      lock ( hashCodes ) {
        hashCode = hashCodes.Next();
      }
    }

    public virtual int _ps_mt_hashCode() {
      return hashCode;
    }

    public virtual _ps_cl_String _ps_mt_toString() {
      // Gives "Object@" followed by the hash code, which for a String is the hash of its
      // characters.
      return new _ps_cl_String( "Object@" + _ps_mt_hashCode() );
    }
  }

  /// <summary>
  /// Wraps a readonly .NET string. Equality and concatenation go through UtilityMethods, and
  /// ordering goes straight to the characters.
  /// </summary>
  internal class _ps_cl_String : _ps_cl_Object {

    private readonly string chars;

    public _ps_cl_String( string value ) {
      chars = value;
    }

    public _ps_cl_String( char[] value ) {
      chars = new string( value );
    }

    public static _ps_cl_String operator +( _ps_cl_String a, _ps_cl_String b ) {
      // Each operand passes through UtilityMethods.ObjectReferenceToString before its chars are
      // read, so neither operand is dereferenced directly.
      return new _ps_cl_String( UtilityMethods.ObjectReferenceToString( a ).chars + UtilityMethods.ObjectReferenceToString( b ).chars );
    }

    public static bool operator ==( _ps_cl_String a, _ps_cl_String b ) {
      // ==, != and Equals all use ObjectReferenceEqual, and GetHashCode must stay consistent with
      // it for dictionary use.
      return UtilityMethods.ObjectReferenceEqual( a, b );
    }

    public static bool operator !=( _ps_cl_String a, _ps_cl_String b ) {
      return !UtilityMethods.ObjectReferenceEqual( a, b );
    }

    public override bool Equals( object other ) {
      return UtilityMethods.ObjectReferenceEqual( this, other );
    }

    public override int GetHashCode() {
      // Hashes the characters, not the random base value, so two strings with the same text hash
      // alike.
      return chars.GetHashCode();
    }

    public static bool operator <( _ps_cl_String a, _ps_cl_String b ) {
      // The ordering operators compare character codes ordinally and read chars directly, without
      // the UtilityMethods step. For example, "B" < "a" because 'B' is 66 and 'a' is 97.
      return string.CompareOrdinal( a.chars, b.chars ) < 0;
    }

    public static bool operator >( _ps_cl_String a, _ps_cl_String b ) {
      return string.CompareOrdinal( a.chars, b.chars ) > 0;
    }

    public static bool operator <=( _ps_cl_String a, _ps_cl_String b ) {
      return string.CompareOrdinal( a.chars, b.chars ) <= 0;
    }

    public static bool operator >=( _ps_cl_String a, _ps_cl_String b ) {
      return string.CompareOrdinal( a.chars, b.chars ) >= 0;
    }

    public override string ToString() {
      return chars;
    }

    public override _ps_cl_String _ps_mt_toString() {
      // chars is readonly, so the instance itself can be returned.
      return this;
    }

    public virtual int _ps_mt_indexOf( _ps_cl_String text ) {
      // string.IndexOf(string) compares using the current culture. It returns -1 when text is not
      // found and 0 for an empty text.
      return chars.IndexOf( text.chars );
    }

    public virtual _ps_cl_String _ps_mt_toLowerCase() {
      // The invariant culture makes the result the same on every machine.
      return new _ps_cl_String( chars.ToLowerInvariant() );
    }

    public virtual _ps_cl_String _ps_mt_toUpperCase() {
      return new _ps_cl_String( chars.ToUpperInvariant() );
    }

    public virtual _ps_cl_String _ps_mt_trim() {
      return new _ps_cl_String( chars.Trim() );
    }

    public override int _ps_mt_hashCode() {
      // Keeps hashCode() equal to GetHashCode().
      return chars.GetHashCode();
    }
  }

  /// <summary>
  /// start runs the virtual run method on a new foreground thread, so the process stays alive until
  /// run returns. Subclasses override run.
  /// </summary>
  internal class _ps_cl_Thread : _ps_cl_Object {

    public virtual void _ps_mt_start() {
      new Thread( _ps_mt_run ).Start();
    }

    public virtual void _ps_mt_run() {
    }
  }

  internal partial class Globals {

    /// <summary>
    /// Read by PixelImage. While it is null, image paths stay relative to the current directory.
    /// </summary>
    internal static string BasePath;

    /// <summary>
    /// Starts when the Globals static fields are initialised, and runtime measures from that
    /// moment.
    /// </summary>
    private static readonly Stopwatch started = Stopwatch.StartNew();
    /// <summary>
    /// Not readonly, because seed replaces it.
    /// </summary>
    private static Random random = new Random();
    /// <summary>
    /// Held in milliseconds and read again on each tick, so the default is one second.
    /// </summary>
    private static int tickDelay = 1000;
    /// <summary>
    /// The current tick thread. Each tick thread compares itself with this field, so clearing or
    /// replacing the field ends that thread's loop.
    /// </summary>
    private static Thread ticks;

    internal static void _ps_mt_print( long value ) { _ps_Console.Write( value.ToString() ); }
    internal static void _ps_mt_print( ulong value ) { _ps_Console.Write( value.ToString() ); }
    /// <summary>
    /// float and double go through UtilityMethods.NumberToString, while the integer types use plain
    /// ToString.
    /// </summary>
    internal static void _ps_mt_print( float value ) { _ps_Console.Write( UtilityMethods.NumberToString( value ).ToString() ); }
    internal static void _ps_mt_print( double value ) { _ps_Console.Write( UtilityMethods.NumberToString( value ).ToString() ); }
    internal static void _ps_mt_print( decimal value ) { _ps_Console.Write( value.ToString() ); }
    /// <summary>
    /// Prints lowercase words, not .NET's "True" and "False".
    /// </summary>
    internal static void _ps_mt_print( bool value ) { _ps_Console.Write( value ? "true" : "false" ); }
    internal static void _ps_mt_print( char value ) { _ps_Console.Write( value.ToString() ); }
    internal static void _ps_mt_print( _ps_cl_String value ) { _ps_Console.Write( value == null ? "null" : value.ToString() ); }
    internal static void _ps_mt_println() { _ps_Console.WriteLine(); }
    internal static void _ps_mt_clear() { _ps_Console.Clear(); }

    /// <summary>
    /// Ends the process with exit code 0, including any foreground threads that are still running.
    /// </summary>
    internal static void _ps_mt_terminate() { Environment.Exit( 0 ); }
    internal static double _ps_mt_runtime() { return started.Elapsed.TotalSeconds; }
    /// <summary>
    /// Counts milliseconds since the start of 1970. The subtraction ignores DateTimeKind, so the
    /// count starts at UTC midnight, and the cast drops the fraction.
    /// </summary>
    internal static long _ps_mt_currentTimeMillis() { return ( long )( DateTime.UtcNow - new DateTime( 1970, 1, 1 ) ).TotalMilliseconds; }

    internal static void _ps_mt_throwRuntimeError( _ps_cl_String errorId ) { throw new Exception( errorId.ToString() ); }
    /// <summary>
    /// The parts are joined through their ToString, giving a message such as "id: d1" or "id: d1,
    /// d2".
    /// </summary>
    internal static void _ps_mt_throwRuntimeError( _ps_cl_String errorId, _ps_cl_String detail ) { throw new Exception( errorId + ": " + detail ); }
    internal static void _ps_mt_throwRuntimeError( _ps_cl_String errorId, _ps_cl_String detail1, _ps_cl_String detail2 ) { throw new Exception( errorId + ": " + detail1 + ", " + detail2 ); }

    /// <summary>
    /// Calls the program's handleTick() every tick delay until tickStop(); ticks alone do not
    /// keep the program running.
    /// </summary>
    internal static void _ps_mt_tickStart() {
      // Looked up once, as a static non-public method with no parameters. If the program declares
      // none, the thread only sleeps.
      MethodInfo handleTick = typeof( Globals ).GetMethod( "_ps_mt_handleTick", BindingFlags.Static | BindingFlags.NonPublic, null, Type.EmptyTypes, null );
      // Declared before the lambda so that the lambda can capture the variable and compare it with
      // ticks. The variable is assigned by the next statement.
      Thread thread = null;
      thread = new Thread( () => {
        // The second check after the sleep means that a tickStop during the sleep skips that call
        // to handleTick.
        while ( ticks == thread ) {
          Thread.Sleep( tickDelay );
          if ( ticks == thread && handleTick != null ) {
            // Invoke wraps any exception thrown by handleTick in a TargetInvocationException.
            handleTick.Invoke( null, null );
          }
        }
      } );
      thread.IsBackground = true;
      // Assigned before Start, so the loop's first check finds its own thread.
      ticks = thread;
      thread.Start();
    }

    /// <summary>
    /// Neither interrupts the current sleep nor a handleTick that is already running; the loop ends
    /// at its next check.
    /// </summary>
    internal static void _ps_mt_tickStop() { ticks = null; }

    internal static void _ps_mt_tickDelay( double seconds ) {
      if ( seconds <= 0 ) {
        throw new ArgumentOutOfRangeException( "secs" );
      }
      // Truncates to whole milliseconds: 0.25 gives 250, and 0.0004 gives 0, which makes
      // Thread.Sleep only yield.
      tickDelay = ( int )( seconds * 1000.0 );
    }

    internal static double _ps_mt_sin( double x ) { return Math.Sin( x ); }
    /// <summary>
    /// Inputs outside the domain throw through Fail, where Math would return NaN; asin(1.5) throws,
    /// for example. sqrt, log and log10 follow the same rule.
    /// </summary>
    internal static double _ps_mt_asin( double x ) { return Math.Abs( x ) > 1.0 ? Fail( "x", x ) : Math.Asin( x ); }
    internal static double _ps_mt_sinh( double x ) { return Math.Sinh( x ); }
    internal static double _ps_mt_cos( double x ) { return Math.Cos( x ); }
    internal static double _ps_mt_acos( double x ) { return Math.Abs( x ) > 1.0 ? Fail( "x", x ) : Math.Acos( x ); }
    internal static double _ps_mt_cosh( double x ) { return Math.Cosh( x ); }
    internal static double _ps_mt_tan( double x ) { return Math.Tan( x ); }
    internal static double _ps_mt_atan( double x ) { return Math.Atan( x ); }
    internal static double _ps_mt_atan2( double y, double x ) { return Math.Atan2( y, x ); }
    internal static double _ps_mt_tanh( double x ) { return Math.Tanh( x ); }
    internal static double _ps_mt_sqrt( double x ) { return x < 0 ? Fail( "x", x ) : Math.Sqrt( x ); }
    internal static double _ps_mt_exp( double x ) { return Math.Exp( x ); }
    internal static double _ps_mt_log( double x ) { return x <= 0 ? Fail( "x", x ) : Math.Log( x ); }
    internal static double _ps_mt_log10( double x ) { return x <= 0 ? Fail( "x", x ) : Math.Log10( x ); }
    internal static double _ps_mt_ceil( double x ) { return Math.Ceiling( x ); }
    internal static double _ps_mt_floor( double x ) { return Math.Floor( x ); }
    /// <summary>
    /// Math.Round rounds halves to even by default, so round(2.5) is 2 and round(3.5) is 4.
    /// </summary>
    internal static int _ps_mt_round( double x ) { return ( int )Math.Round( x ); }
    /// <summary>
    /// 0 to 15 is the range of digits that Math.Round accepts.
    /// </summary>
    internal static double _ps_mt_round( double x, int digits ) { return 0 <= digits && digits <= 15 ? Math.Round( x, digits ) : Fail( "digits", digits ); }
    internal static double _ps_mt_pow( double x, double y ) { return Math.Pow( x, y ); }

    /// <summary>
    /// Declared to return double so that it can stand as a branch of a ?: expression, but it always
    /// throws. Callers with int results cast it.
    /// </summary>
    private static double Fail( string parameter, double value ) {
      throw new ArgumentOutOfRangeException( parameter, value, "ParameterOutOfBounds" );
    }

    /// <summary>
    /// At least pre integer digits (none: optional), post fixed decimals or, when negative, up
    /// to -post optional ones, and thousands separators if asked.
    /// </summary>
    internal static _ps_cl_String _ps_mt_format( double value, int pre, int post, bool thousands ) {
      if ( pre < 0 ) {
        Fail( "pre", pre );
      }
      // Builds a custom numeric format. With value 1234.5, pre 2, post 1 and thousands set, the
      // format is "{0:#,00.0}" and the result is "1,234.5". With pre 0, value 0.5 and post 2, the
      // format "#.00" gives ".50". The separators follow the current culture.
      string format = "{0:" + ( thousands ? "#," : "" ) + ( pre == 0 ? "#" : new string( '0', pre ) );
      if ( post != 0 ) {
        // A negative post gives optional places: post -2 gives ".##", which drops trailing zeros.
        format += "." + new string( post > 0 ? '0' : '#', Math.Abs( post ) );
      }
      return new _ps_cl_String( string.Format( format + "}", value ) );
    }

    internal static double _ps_mt_random() { return random.NextDouble(); }
    /// <summary>
    /// The result is 0 to max-1. The two-argument form gives min to max-1 and needs min to be at
    /// least 0 and below max.
    /// </summary>
    internal static int _ps_mt_random( int max ) { return max <= 0 ? ( int )Fail( "max", max ) : random.Next( max ); }
    internal static int _ps_mt_random( int min, int max ) { return min < 0 || min >= max ? ( int )Fail( "min", min ) : random.Next( min, max ); }
    /// <summary>
    /// A new generator with a fixed seed makes the following numbers repeat for the same seed.
    /// </summary>
    internal static void _ps_mt_seed( int value ) { random = new Random( value ); }

    internal static void _ps_mt_printProcesState() { }
    internal static void _ps_mt_printThreadState() { }
    internal static void _ps_mt_printMethodState() { }
    internal static void _ps_mt_printObjectState() { }
    internal static void _ps_mt_printIds() { }
  }

  /// <summary>
  /// Keeps the date as local calendar fields, and getTime and setTime convert between them and UTC
  /// milliseconds since 1970.
  /// </summary>
  internal class _ps_cl_Date : _ps_cl_Object {

    /// <summary>
    /// Marked UTC so that ToLocalTime in setTime converts from UTC.
    /// </summary>
    private static readonly DateTime Jan1st1970 = new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc );

    public int year;
    public int month;
    public int date;
    public int hours;
    public int minutes;
    public int seconds;

    public _ps_cl_Date() {
      _ps_mt_setTime( Globals._ps_mt_currentTimeMillis() );
    }

    public _ps_cl_Date( long millis ) {
      _ps_mt_setTime( millis );
    }

    /// <summary>
    /// The fields are local time; the result is UTC milliseconds since 1970.
    /// </summary>
    public virtual long _ps_mt_getTime() {
      // The fields are public, so out-of-range values such as month 13 make this constructor throw
      // ArgumentOutOfRangeException.
      DateTime local = new DateTime( year, month, date, hours, minutes, seconds, DateTimeKind.Local );
      return ( long )( local.ToUniversalTime() - Jan1st1970 ).TotalMilliseconds;
    }

    public virtual void _ps_mt_setTime( long millis ) {
      DateTime local = ( Jan1st1970 + TimeSpan.FromMilliseconds( millis ) ).ToLocalTime();
      year = local.Year;
      month = local.Month;
      date = local.Day;
      hours = local.Hour;
      minutes = local.Minute;
      seconds = local.Second;
    }

    public virtual void _ps_mt_add( _ps_cl_Date other ) {
      // Both dates go through getTime, so the fields of other are also read as local time before
      // the milliseconds are combined and split again.
      _ps_mt_setTime( _ps_mt_getTime() + other._ps_mt_getTime() );
    }

    public virtual void _ps_mt_sub( _ps_cl_Date other ) {
      _ps_mt_setTime( _ps_mt_getTime() - other._ps_mt_getTime() );
    }
  }

  /// <summary>
  /// Keeps only the path, and each call checks the file system anew. The path is used as given,
  /// relative to the current directory and not to BasePath.
  /// </summary>
  internal class _ps_cl_File : _ps_cl_Object {

    public _ps_cl_String path;

    public _ps_cl_File( _ps_cl_String path ) {
      this.path = path;
    }

    public virtual bool _ps_mt_delete() {
      // File.Delete does not report a missing file, so existence is checked first to be able to
      // return false.
      if ( !File.Exists( path.ToString() ) ) {
        return false;
      }
      File.Delete( path.ToString() );
      return true;
    }

    public virtual bool _ps_mt_exists() {
      return File.Exists( path.ToString() );
    }

    public virtual bool _ps_mt_touch() {
      try {
        if ( File.Exists( path.ToString() ) ) {
          // An existing file gets its last access time set to now. Its content and write time are
          // left alone.
          File.SetLastAccessTime( path.ToString(), DateTime.Now );
        } else {
          // The using closes the new empty file at once, so it is not held open.
          using ( new FileStream( path.ToString(), FileMode.Create, FileAccess.Write ) ) { }
        }
        return true;
      } catch {
        return false;
      }
    }
  }

  internal class _ps_cl_FileReader : _ps_cl_Object {

    private readonly StreamReader reader;

    public _ps_cl_FileReader( _ps_cl_String path ) {
      if ( !File.Exists( path.ToString() ) ) {
        // The exception carries the path as its file name.
        throw new FileNotFoundException( "FileNotFoundException", path.ToString() );
      }
      // StreamReader detects the encoding from a byte order mark and otherwise reads UTF-8.
      reader = new StreamReader( path.ToString() );
    }

    public virtual char _ps_mt_read() {
      int c = reader.Read();
      if ( c == -1 ) {
        throw new EndOfStreamException( "CannotReadBeyondEOF" );
      }
      return ( char )c;
    }

    public virtual _ps_cl_String _ps_mt_readLine() {
      // ReadLine strips a trailing "\n", "\r\n" or "\r".
      string line = reader.ReadLine();
      if ( line == null ) {
        throw new EndOfStreamException( "CannotReadBeyondEOF" );
      }
      return new _ps_cl_String( line );
    }

    public virtual _ps_cl_String _ps_mt_readToEnd() {
      // At the end of the file this returns an empty string and does not throw.
      return new _ps_cl_String( reader.ReadToEnd() );
    }

    public virtual bool _ps_mt_eof() {
      return reader.EndOfStream;
    }

    public virtual void _ps_mt_close() {
      reader.Close();
    }
  }

  internal class _ps_cl_FileWriter : _ps_cl_Object {

    private readonly StreamWriter writer;

    public _ps_cl_FileWriter( _ps_cl_String path )
      : this( path, false ) {
    }

    public _ps_cl_FileWriter( _ps_cl_String path, bool append ) {
      // Create empties an existing file. Append adds to its end or creates the file. The
      // StreamWriter buffers its output and writes UTF-8.
      writer = new StreamWriter( new FileStream( path.ToString(), append ? FileMode.Append : FileMode.Create, FileAccess.Write ) );
    }

    public virtual void _ps_mt_write( char c ) { writer.Write( c ); }
    public virtual void _ps_mt_write( _ps_cl_String text ) { writer.Write( text.ToString() ); }
    public virtual void _ps_mt_writeLine() { writer.Write( Environment.NewLine ); }
    /// <summary>
    /// The concatenation uses text's ToString, and the line ends with the platform's newline.
    /// </summary>
    public virtual void _ps_mt_writeLine( _ps_cl_String text ) { writer.Write( text + Environment.NewLine ); }
    public virtual void _ps_mt_close() { writer.Close(); }
  }

  /// <summary>
  /// Stores the channels exactly as given, without a range check. ToArgb later keeps only their low
  /// bytes.
  /// </summary>
  internal class _ps_cl_Color : _ps_cl_Object {

    public int r;
    public int g;
    public int b;

    public _ps_cl_Color( int red, int green, int blue ) {
      r = red;
      g = green;
      b = blue;
    }
  }

  internal class _ps_cl_PixelImage : _ps_cl_Object {

    public _ps_cl_Color[,] pixels;

    /// <summary>
    /// A path that is not rooted is relative to the -basepath folder; fully transparent pixels
    /// stay null. Pixels are [x, y], a rectangular array as the generator writes every 2-D array.
    /// </summary>
    public _ps_cl_PixelImage( _ps_cl_String path ) {
      // Backslashes become the platform separator, so paths written with Windows separators also
      // resolve elsewhere.
      string file = path.ToString().Replace( '\\', Path.DirectorySeparatorChar );
      if ( Globals.BasePath != null ) {
        file = Path.Combine( Globals.BasePath, file );
      }
      if ( !File.Exists( file ) ) {
        throw new FileNotFoundException( "FileNotFoundException", file );
      }
      // Disposing the Bitmap releases its hold on the file.
      using ( Bitmap bitmap = new Bitmap( file ) ) {
        pixels = new _ps_cl_Color[ bitmap.Width, bitmap.Height ];
        for ( int x = 0; x < bitmap.Width; x++ ) {
          for ( int y = 0; y < bitmap.Height; y++ ) {
            Color color = bitmap.GetPixel( x, y );
            // Any nonzero alpha counts as opaque, and the alpha value is dropped, so
            // half-transparent pixels are drawn solid.
            if ( color.A > 0 ) {
              pixels[ x, y ] = new _ps_cl_Color( color.R, color.G, color.B );
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Draws into a buffer of width * height pixels (0xAARRGGBB, index x + y * width) that
  /// updatePixels shows in its window.
  /// </summary>
  internal class _ps_cl_PixelPanel : _ps_cl_Object {

    public int width;
    public int height;
    /// <summary>
    /// True means that y grows downward. In this class only drawImage reads it.
    /// </summary>
    public bool yIsDown = true;

    private readonly int[] buffer;
    private readonly _ps_PixelWindow window;
    /// <summary>
    /// Keys that are currently down, used to drop repeated key-down events and key-ups that had no
    /// matching key-down.
    /// </summary>
    private readonly List<char> pressed = new List<char>();

    public _ps_cl_PixelPanel( int width, int height ) {
      if ( width <= 0 || height <= 0 ) {
        throw new ArgumentOutOfRangeException( width <= 0 ? "width" : "height", "ParameterOutOfBounds" );
      }
      this.width = width;
      this.height = height;
      buffer = new int[ width * height ];
      window = _ps_Window.Open( () => new _ps_PixelWindow( this ) );
    }

    public virtual void _ps_mt_setTitle( _ps_cl_String title ) { window.SetTitle( UtilityMethods.ObjectReferenceToString( title ).ToString() ); }
    public virtual void _ps_mt_flipY() { yIsDown = !yIsDown; }
    /// <summary>
    /// Drawing only changes buffer, and the window gets the buffer here.
    /// </summary>
    public virtual void _ps_mt_updatePixels() { window.Show( buffer ); }

    public virtual void _ps_mt_clear( _ps_cl_Color color ) {
      _ps_mt_fillRectangle( 0, 0, width, height, color );
    }

    /// <summary>
    /// An index outside the buffer is ignored; an x outside 0..width-1 wraps to a neighbouring row,
    /// as in the IDE's window.
    /// </summary>
    public virtual void _ps_mt_drawPixel( int x, int y, _ps_cl_Color color ) {
      // With width 100, (105, 2) gives index 305, which is pixel (5, 3), and (-1, 1) gives 99,
      // which is (99, 0).
      int i = x + y * width;
      if ( 0 <= i && i < buffer.Length ) {
        buffer[ i ] = ToArgb( color );
      }
    }

    /// <summary>
    /// Bresenham's algorithm; the minor axis steps when twice the error is positive, and both end
    /// points are drawn.
    /// </summary>
    public virtual void _ps_mt_drawLine( int x1, int y1, int x2, int y2, _ps_cl_Color color ) {
      // For (0,0) to (4,2): dx is 4, dy is 2, the line is not steep and delta starts at 0. The
      // pixels drawn are (0,0), (1,0), (2,1), (3,1) and (4,2), which is major + 1 pixels.
      int dx = Math.Abs( x2 - x1 ), sx = x2 < x1 ? -1 : 1;
      int dy = Math.Abs( y2 - y1 ), sy = y2 < y1 ? -1 : 1;
      bool steep = dy > dx;
      int major = steep ? dy : dx;
      int minor = steep ? dx : dy;
      int delta = 2 * minor - major;
      _ps_mt_drawPixel( x1, y1, color );
      for ( int i = 0; i < major; i++ ) {
        if ( delta > 0 ) {
          if ( steep ) { x1 += sx; } else { y1 += sy; }
          delta -= 2 * major;
        }
        delta += 2 * minor;
        if ( steep ) { y1 += sy; } else { x1 += sx; }
        _ps_mt_drawPixel( x1, y1, color );
      }
    }

    public virtual void _ps_mt_drawRectangle( int x, int y, int width, int height, _ps_cl_Color color ) {
      // The top and bottom rows come first, and then the sides without their corners. With height
      // 1 the two rows coincide and the side strips have height -1, which fillRectangle draws as
      // nothing.
      _ps_mt_fillRectangle( x, y, width, 1, color );
      _ps_mt_fillRectangle( x, y + height - 1, width, 1, color );
      _ps_mt_fillRectangle( x, y + 1, 1, height - 2, color );
      _ps_mt_fillRectangle( x + width - 1, y + 1, 1, height - 2, color );
    }

    /// <summary>
    /// The rectangle is clipped to the buffer.
    /// </summary>
    public virtual void _ps_mt_fillRectangle( int x, int y, int width, int height, _ps_cl_Color color ) {
      int argb = ToArgb( color );
      // Each axis is clipped separately and never wraps. On a panel 8 wide, x -5 with width 10
      // fills columns 0 to 4.
      for ( int py = Math.Max( 0, y ); py < Math.Min( y + height, this.height ); py++ ) {
        for ( int px = Math.Max( 0, x ); px < Math.Min( x + width, this.width ); px++ ) {
          buffer[ px + py * this.width ] = argb;
        }
      }
    }

    /// <summary>
    /// Null pixels are transparent. With y pointing up, row dy is drawn at y - dy, so the picture
    /// still appears upright.
    /// </summary>
    public virtual void _ps_mt_drawImage( int x, int y, _ps_cl_PixelImage image ) {
      // GetLength(0) is the image width and GetLength(1) its height. Each pixel goes through
      // drawPixel, so it is wrapped or dropped in the same way.
      for ( int dx = 0; dx < image.pixels.GetLength( 0 ); dx++ ) {
        for ( int dy = 0; dy < image.pixels.GetLength( 1 ); dy++ ) {
          if ( image.pixels[ dx, dy ] != null ) {
            _ps_mt_drawPixel( x + dx, yIsDown ? y + dy : y - dy, image.pixels[ dx, dy ] );
          }
        }
      }
    }

    /// <summary>
    /// Empty hooks for subclasses. The On methods call each of them on a new thread.
    /// </summary>
    public virtual void _ps_mt_fireMouseClicked( int x, int y ) { }
    public virtual void _ps_mt_fireKeyDown( char c ) { }
    public virtual void _ps_mt_fireKeyUp( char c ) { }

    /// <summary>
    /// The program's handleMouseClick(int, int) runs when it is declared, and fireMouseClicked
    /// always; each on a thread of its own.
    /// </summary>
    internal void OnMouseClicked( int x, int y ) {
      // The handler and the hook run on separate threads, so their order is not fixed.
      Dispatch( "_ps_mt_handleMouseClick", new object[] { x, y } );
      new Thread( () => _ps_mt_fireMouseClicked( x, y ) ).Start();
    }

    /// <summary>
    /// A key that is already down (a repeat) is not passed on again.
    /// </summary>
    internal void OnKeyDown( char c ) {
      if ( !pressed.Contains( c ) ) {
        pressed.Add( c );
        Dispatch( "_ps_mt_handleKeyDown", new object[] { c } );
        new Thread( () => _ps_mt_fireKeyDown( c ) ).Start();
      }
    }

    internal void OnKeyUp( char c ) {
      if ( pressed.Remove( c ) ) {
        Dispatch( "_ps_mt_handleKeyUp", new object[] { c } );
        new Thread( () => _ps_mt_fireKeyUp( c ) ).Start();
      }
    }

    private static void Dispatch( string name, object[] arguments ) {
      // Matches the exact argument types (Int32, Int32 or Char), so only a handler declared with
      // those parameters is found. The lookup runs on every event.
      MethodInfo method = typeof( Globals ).GetMethod( name, BindingFlags.Static | BindingFlags.NonPublic, null, Type.GetTypeArray( arguments ), null );
      if ( method != null ) {
        // The new thread lets the caller return without waiting for the handler.
        new Thread( () => method.Invoke( null, arguments ) ).Start();
      }
    }

    /// <summary>
    /// Keeps the low byte of each component, with alpha fixed at 0xFF.
    /// </summary>
    private static int ToArgb( _ps_cl_Color color ) {
      // Components outside 0 to 255 wrap: r 300 becomes 44, and -1 becomes 255.
      return unchecked( ( int )0xFF000000 ) | ( color.r & 0xFF ) << 16 | ( color.g & 0xFF ) << 8 | ( color.b & 0xFF );
    }
  }

  /// <summary>
  /// Checks the size, opens a _ps_V3Window with it and passes titles on to that window.
  /// </summary>
  internal class _ps_cl_V3Panel : _ps_cl_Object {

    public int width;
    public int height;

    private readonly _ps_V3Window window;

    public _ps_cl_V3Panel( int width, int height ) {
      if ( width <= 0 || height <= 0 ) {
        throw new ArgumentOutOfRangeException( width <= 0 ? "width" : "height", "ParameterOutOfBounds" );
      }
      this.width = width;
      this.height = height;
      window = _ps_Window.Open( () => new _ps_V3Window( width, height ) );
    }

    public virtual void _ps_mt_setTitle( _ps_cl_String title ) { window.SetTitle( UtilityMethods.ObjectReferenceToString( title ).ToString() ); }
  }
}
