/*
 * The windows of PixelPanel and V3Panel, with Windows Forms, on a GUI thread of their own.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace TheNameSpace {

  /// <summary>
  /// While a window is open the program keeps running after its last statement (the GUI thread
  /// is a foreground thread); when the user closes the last one, the program ends.
  /// </summary>
  internal class _ps_Window : Form {

    private static readonly object opening = new object();
    private static Control gui;
    private static int open;

    /// <summary>
    /// Starts the GUI thread the first time, then creates and shows the window on it.
    /// </summary>
    internal static T Open<T>( Func<T> create ) where T : _ps_Window {
      lock ( opening ) {
        if ( gui == null ) {
          ManualResetEvent started = new ManualResetEvent( false );
          Thread thread = new Thread( () => {
            gui = new Control();
            // Its handle is made on this thread, so that Invoke runs actions here.
            IntPtr handle = gui.Handle;
            started.Set();
            Application.Run();
          } );
          thread.SetApartmentState( ApartmentState.STA );
          thread.Start();
          started.WaitOne();
        }
        open++;
      }
      T window = null;
      Gui( () => {
        window = create();
        window.Show();
      } );
      return window;
    }

    internal static void Gui( Action action ) {
      gui.Invoke( action );
    }

    internal _ps_Window() {
      BackColor = Color.Black;
    }

    internal void SetTitle( string title ) {
      Gui( () => Text = title );
    }

    protected override void OnFormClosed( FormClosedEventArgs e ) {
      base.OnFormClosed( e );
      lock ( opening ) {
        if ( --open == 0 ) {
          Environment.Exit( 0 );
        }
      }
    }
  }

  /// <summary>
  /// Shows a PixelPanel's pixels scaled up, centred, and turned over while its y axis points up;
  /// clicks and keys go back to the panel.
  /// </summary>
  internal class _ps_PixelWindow : _ps_Window {

    private readonly _ps_cl_PixelPanel panel;
    private readonly Bitmap shown;

    internal _ps_PixelWindow( _ps_cl_PixelPanel panel ) {
      this.panel = panel;
      shown = new Bitmap( panel.width, panel.height, PixelFormat.Format32bppArgb );
      Size = new Size( 775, 800 );
      DoubleBuffered = true;
      ResizeRedraw = true;
    }

    /// <summary>
    /// The program waits until the pixels are shown.
    /// </summary>
    internal void Show( int[] buffer ) {
      Gui( () => {
        if ( !IsDisposed ) {
          BitmapData data = shown.LockBits( new Rectangle( 0, 0, shown.Width, shown.Height ), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb );
          Marshal.Copy( buffer, 0, data.Scan0, buffer.Length );
          shown.UnlockBits( data );
          Refresh();
        }
      } );
    }

    /// <summary>
    /// The pixels' place in the window: the largest scale that fits, centred.
    /// </summary>
    private RectangleF Place() {
      float scale = Math.Min( ( float )ClientSize.Width / shown.Width, ( float )ClientSize.Height / shown.Height );
      return new RectangleF( ( ClientSize.Width - scale * shown.Width ) / 2, ( ClientSize.Height - scale * shown.Height ) / 2, scale * shown.Width, scale * shown.Height );
    }

    protected override void OnPaint( PaintEventArgs e ) {
      e.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
      e.Graphics.PixelOffsetMode = PixelOffsetMode.Half;
      if ( !panel.yIsDown ) {
        e.Graphics.TranslateTransform( 0, ClientSize.Height );
        e.Graphics.ScaleTransform( 1, -1 );
      }
      e.Graphics.DrawImage( shown, Place() );
    }

    protected override void OnMouseDown( MouseEventArgs e ) {
      RectangleF place = Place();
      int x = ( int )Math.Floor( ( e.X - place.X ) * shown.Width / place.Width );
      int y = ( int )Math.Floor( ( e.Y - place.Y ) * shown.Height / place.Height );
      if ( 0 <= x && x < shown.Width && 0 <= y && y < shown.Height ) {
        panel.OnMouseClicked( x, panel.yIsDown ? y : shown.Height - 1 - y );
      }
    }

    protected override void OnKeyDown( KeyEventArgs e ) {
      char c = ToChar( e.KeyCode );
      if ( c != '\0' ) {
        panel.OnKeyDown( c );
      }
    }

    protected override void OnKeyUp( KeyEventArgs e ) {
      char c = ToChar( e.KeyCode );
      if ( c != '\0' ) {
        panel.OnKeyUp( c );
      }
    }

    /// <summary>
    /// The keys that the IDE's window passes on: letters (lower case) and digits, and the arrows
    /// and Escape as the private-use characters U+EA60 to U+EA64; zero for any other.
    /// </summary>
    private static char ToChar( Keys key ) {
      if ( Keys.A <= key && key <= Keys.Z ) {
        return ( char )( 'a' + ( key - Keys.A ) );
      }
      if ( Keys.D0 <= key && key <= Keys.D9 ) {
        return ( char )( '0' + ( key - Keys.D0 ) );
      }
      switch ( key ) {
        case Keys.Left: return '\uEA60';
        case Keys.Right: return '\uEA61';
        case Keys.Up: return '\uEA62';
        case Keys.Down: return '\uEA63';
        case Keys.Escape: return '\uEA64';
      }
      return '\0';
    }
  }

  /// <summary>
  /// A V3Panel's window of its size; Escape closes it. A stand-in for the IDE's window: the 3-D
  /// world that the IDE draws with OpenGL is not drawn here, and the window stays black.
  /// </summary>
  internal class _ps_V3Window : _ps_Window {

    internal _ps_V3Window( int width, int height ) {
      ClientSize = new Size( width, height );
      Text = "V3Panel (Press ESC to close)";
    }

    protected override void OnKeyDown( KeyEventArgs e ) {
      if ( e.KeyCode == Keys.Escape ) {
        Close();
      }
    }
  }
}
