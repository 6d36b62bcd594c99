/*
 * OpenTK game window that renders a V3World and drives its player from keyboard and mouse. Each
 * update frame advances the world, then reads keys and mouse movement. Each render frame clears,
 * draws the world, calls a hook for subclasses and swaps buffers. Left Alt+Enter toggles between
 * an 800x600 fullscreen mode and the desktop mode saved at load, and Ctrl+F8 saves a PNG screen
 * grab.
 */
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;

namespace ProgrammingStudio.Gui.V3Panels
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using OpenTK.Input;

    class V3Window : GameWindow
    {
        const float moveFactor = 3;
        /// <summary>
        /// Mouse movement in pixels is divided by this, so 200 pixels of horizontal movement pass
        /// 1.0 to Turn.
        /// </summary>
        static float mouseSens = 200;

        protected V3World world;

        bool fullscreen;
        /// <summary>
        /// Desktop mode captured in OnLoad and restored whenever the window leaves fullscreen.
        /// </summary>
        int originalWidth, originalHeight, originalBitsPrPixel;

        /// <summary>
        /// Delay to avoid handling multiple keyboard events in rapid succession.
        /// </summary>
        double keyboardDelay;

        public V3Window(int width, int height, string title)
            : base(width, height, GraphicsMode.Default, title)
        {
            world = new V3World();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            fullscreen = false;
            originalWidth = DisplayDevice.Default.Width;
            originalHeight = DisplayDevice.Default.Height;
            originalBitsPrPixel = DisplayDevice.Default.BitsPerPixel;
            GL.ClearColor(0, 0, 0, 0);
            GL.Enable(EnableCap.DepthTest);
            GL.Enable(EnableCap.CullFace);

            CursorVisible = false;
        }

        /// <summary>
        /// React to keyboard and mouse input.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnUpdateFrame(FrameEventArgs e)
        {
            base.OnUpdateFrame(e);
            world.OnUpdate(e);

            UpdateKeyboard(e);
            UpdateMouse(e);
        }

        private void UpdateKeyboard(FrameEventArgs e)
        {
            // Only respond to keyboard events one at a time to avoid multiple triggers.
            if (keyboardDelay > 0)
            {
                // While the delay is positive, every key is ignored, Escape and arrows included;
                // e.g. after a 0.5 s delay at 60 frames per second, about 30 frames pass before
                // input is read again.
                keyboardDelay -= e.Time;
                if (keyboardDelay > 0) return;
            }

            if (Keyboard[Key.Escape])
                Exit();

            // Speed is moveFactor per second: a frame of 0.02 s moves 3 × 0.02 = 0.06 units.
            if (Keyboard[Key.Left])
                world.Player.MoveLeft(moveFactor * (float)e.Time);

            if (Keyboard[Key.Right])
                world.Player.MoveRight(moveFactor * (float)e.Time);

            if (Keyboard[Key.Up])
                world.Player.MoveForward(moveFactor * (float)e.Time);

            if (Keyboard[Key.Down])
                world.Player.MoveBackward(moveFactor * (float)e.Time);

            if (Keyboard[Key.AltLeft]
                && Keyboard[Key.Enter])
            {
                // Without the 0.5 s delay, holding the keys for a few frames would toggle back and
                // forth.
                fullscreen = !fullscreen;
                if (fullscreen) 
                    ChangeToFullscreen();
                else 
                    ChangeToWindowed();
                keyboardDelay = 0.5;
            }

            if (IsControlPressed() && Keyboard[Key.F8])
            {
                var bitmap = ScreenGrab();
                if (bitmap != null)
                {
                    // Counts up from 0 to the first screen-grab-N.png that does not exist yet,
                    // relative to the current working directory, so earlier grabs are never
                    // overwritten.
                    var i = 0;
                    while (File.Exists(ScreenGrabFilename(i))) i++;
                    bitmap.Save(ScreenGrabFilename(i));
                    bitmap.Dispose();
                }
                keyboardDelay = 0.5;
            }
        }

        string ScreenGrabFilename(int i)
        {
            return "screen-grab-" + i + ".png";
        }

        bool IsControlPressed()
        {
            return Keyboard[Key.ControlLeft] || Keyboard[Key.ControlRight];
        }

        MouseState previous;

        void UpdateMouse(FrameEventArgs e)
        {
            var current = OpenTK.Input.Mouse.GetState();
            // The first frame compares with a default MouseState, so its delta is measured from
            // zero coordinates. Vertical movement is negated before becoming pitch.
            if (current != previous)
            {
                int dx = current.X - previous.X;
                int dy = current.Y - previous.Y;
                float dyaw = dx / mouseSens;
                float dpitch = -dy / mouseSens;
                if (world != null)
                    world.Player.Turn(dyaw, dpitch);
            }
            previous = current;
        }

        /// <summary>
        /// Respond to rendering events.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnRenderFrame(FrameEventArgs e)
        {
            GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);

            // Draw the world
            world.OnRender(e);

            OnRenderPostHook(e);

            // Draw the graphics to the window
            SwapBuffers();
        }

        /// <summary>
        /// Called after the world is drawn and before the buffer swap; subclasses can draw overlays
        /// here.
        /// </summary>
        protected virtual void OnRenderPostHook(FrameEventArgs e)
        {
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            world.Player.Camera.OnResize(e, ClientRectangle);
        }

        protected override void OnFocusedChanged(EventArgs e)
        {
            base.OnFocusedChanged(e);
            // The fullscreen flag is kept while focus changes, so leaving the window restores the
            // desktop mode and coming back restores 800x600 fullscreen.
            if (fullscreen)
            {
                if (Focused)
                    ChangeToFullscreen();
                else
                    ChangeToWindowed();
            }
        }

        private void ChangeToFullscreen()
        {
            DisplayDevice.Default.ChangeResolution(800, 600, 32, -1);
            WindowBorder = WindowBorder.Hidden;
            WindowState = WindowState.Fullscreen;
        }

        private void ChangeToWindowed()
        {
            DisplayDevice.Default.ChangeResolution(
                originalWidth, originalHeight, originalBitsPrPixel, -1);
            WindowBorder = WindowBorder.Resizable;
            WindowState = WindowState.Normal;
        }

        public Bitmap ScreenGrab()
        {
            if (GraphicsContext.CurrentContext != null)
            {
                // Pixels are read as BGR bytes straight into the locked 24-bit bitmap. OpenGL
                // returns rows bottom first, so the image is flipped vertically afterwards.
                // Returns null when no OpenGL context is current on this thread.
                var bitmap = new Bitmap(ClientSize.Width, ClientSize.Height);
                var bitmapData = bitmap.LockBits(ClientRectangle, ImageLockMode.WriteOnly,
                                                 System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                GL.ReadPixels(0, 0, ClientSize.Width, ClientSize.Height, OpenTK.Graphics.OpenGL.PixelFormat.Bgr, PixelType.UnsignedByte,
                              bitmapData.Scan0);
                bitmap.UnlockBits(bitmapData);
                bitmap.RotateFlip(RotateFlipType.RotateNoneFlipY);
                return bitmap;
            }
            return null;
        }
    }
}
