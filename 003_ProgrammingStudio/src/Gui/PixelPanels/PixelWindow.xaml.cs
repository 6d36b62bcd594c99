/*
 * Hosts a PixelPanel in a fixed-size window and turns its input into simpler events. Pixel clicks
 * are passed on with the window as sender, and key presses are translated to chars through a
 * private lookup table. Only keys found in that table raise CharKeyDown or CharKeyUp. ToChar
 * returns '\x0000' for any other key, and the handlers drop it.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using Common;

namespace ProgrammingStudio.Gui.PixelPanels
{
  public partial class PixelWindow
  {
    private PixelPanel pixelPanel;
    private KeyToCharMapping keyToCharMapping;

    public PixelWindow()
    {
      InitializeComponent();

      // Created before the KeyDown and KeyUp handlers are attached, so the table exists before any
      // key event can reach them.
      this.keyToCharMapping = new KeyToCharMapping();

      this.Icon = (ResourceBase.I.Resources["psIcon"] as Image).Clone().Source;
      this.pixelPanel = new PixelPanel();
      this.pixelPanel.PixelClicked += this.OnPixelClicked;
      this.rootGrid.Children.Add(pixelPanel);
      this.Width = 775;
      this.Height = 800;
      this.KeyDown += this.OnKeyDown;
      this.KeyUp += this.OnKeyUp;
    }

    internal event KeyDownHandler CharKeyDown;
    internal event KeyUpHandler CharKeyUp;
    internal event PixelClickedHandler PixelClicked;

    /// <summary>
    /// Re-raises the panel's click with this window as sender, so subscribers see the window rather
    /// than the panel.
    /// </summary>
    private void OnPixelClicked(object sender, int pixelX, int pixelY)
    {
      if (this.PixelClicked != null)
        this.PixelClicked(this, pixelX, pixelY);
    }

    private void OnKeyDown(object sender, KeyEventArgs e)
    {
      // WPF repeats KeyDown while a key is held, so a held key raises CharKeyDown once per repeat.
      char theChar = keyToCharMapping.ToChar(e.Key);
      if (theChar != '\x0000')
        if (this.CharKeyDown != null)
          this.CharKeyDown(this, theChar);
    }

    private void OnKeyUp(object sender, KeyEventArgs e)
    {
      char theChar = keyToCharMapping.ToChar(e.Key);
      if (theChar != '\x0000')
        if (this.CharKeyUp != null)
          this.CharKeyUp(this, theChar);
    }

    internal PixelPanel PixelPanel
    {
      get { return pixelPanel; }
    }

    /// <summary>
    /// Maps keys without regard to modifiers: Shift+A still yields 'a'. Only the main-row digit
    /// keys D0 to D9 are mapped, and the numeric keypad is not.
    /// </summary>
    private class KeyToCharMapping
    {
      private Dictionary<Key, char> mapping;
      
      public KeyToCharMapping()
      {
        mapping = new Dictionary<Key, char>();
        Init();
      }

      private void Init()
      {
        mapping.Add(Key.A, 'a');
        mapping.Add(Key.B, 'b');
        mapping.Add(Key.C, 'c');
        mapping.Add(Key.D, 'd');
        mapping.Add(Key.E, 'e');
        mapping.Add(Key.F, 'f');
        mapping.Add(Key.G, 'g');
        mapping.Add(Key.H, 'h');
        mapping.Add(Key.I, 'i');
        mapping.Add(Key.J, 'j');
        mapping.Add(Key.K, 'k');
        mapping.Add(Key.L, 'l');
        mapping.Add(Key.M, 'm');
        mapping.Add(Key.N, 'n');
        mapping.Add(Key.O, 'o');
        mapping.Add(Key.P, 'p');
        mapping.Add(Key.Q, 'q');
        mapping.Add(Key.R, 'r');
        mapping.Add(Key.S, 's');
        mapping.Add(Key.T, 't');
        mapping.Add(Key.U, 'u');
        mapping.Add(Key.V, 'v');
        mapping.Add(Key.W, 'w');
        mapping.Add(Key.X, 'x');
        mapping.Add(Key.Y, 'y');
        mapping.Add(Key.Z, 'z');
        mapping.Add(Key.D0, '0');
        mapping.Add(Key.D1, '1');
        mapping.Add(Key.D2, '2');
        mapping.Add(Key.D3, '3');
        mapping.Add(Key.D4, '4');
        mapping.Add(Key.D5, '5');
        mapping.Add(Key.D6, '6');
        mapping.Add(Key.D7, '7');
        mapping.Add(Key.D8, '8');
        mapping.Add(Key.D9, '9');
        // The arrow keys and Escape each get a fixed char that differs from every letter and digit
        // above, so handlers can tell them apart.
        mapping.Add(Key.Left, '\uEA60');
        mapping.Add(Key.Right, '\uEA61');
        mapping.Add(Key.Up, '\uEA62');
        mapping.Add(Key.Down, '\uEA63');
        mapping.Add(Key.Escape, '\uEA64');
      }

      /// <summary>
      /// An unmapped key returns '\x0000', which the window's handlers treat as "ignore this key".
      /// </summary>
      public char ToChar(Key key)
      {
        if (mapping.ContainsKey(key))
          return mapping[key];
        return '\x0000';
      }
    }
  }
}
