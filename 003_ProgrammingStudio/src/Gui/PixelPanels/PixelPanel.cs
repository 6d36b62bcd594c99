/*
 * Acts as a small pixel screen. Drawing calls write colours into an int array with one value per
 * pixel, stored row by row. Update copies the whole array into a Bgra32 WriteableBitmap shown by
 * an Image that fills the panel with nearest-neighbour scaling. SetSize must come before any
 * drawing, clearing or Update because it creates the array and bitmap, and calling it again
 * discards the picture. Drawing shows only after the next Update. Mouse clicks are mapped back to
 * pixel coordinates, taking the optional y flip into account, and raised through PixelClicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ProgrammingStudio.Gui.PixelPanels {
    internal class PixelPanel : Canvas {

        private Image image;

        private WriteableBitmap wb;
        private int[] buffer; // one integer for each pixel

        /// <summary>
        /// Pixel dimensions of the buffer and bitmap as set by SetSize, not the panel's size on
        /// screen.
        /// </summary>
        private int width;
        private int height;

        private bool flipY;

        private PixelClickedHandler pixelClicked;

        internal PixelPanel() {
            this.flipY = false;
            this.Background = Brushes.Black;
            this.wb = null;
            this.image = new Image();
            // Nearest-neighbour scaling keeps each pixel a sharp square when enlarged; the centre
            // transform origin lets FlipY mirror the picture in place.
            image.SetValue(RenderOptions.BitmapScalingModeProperty, BitmapScalingMode.NearestNeighbor);
            image.RenderTransformOrigin = new Point(0.5, 0.5);
            this.Children.Add(image);
            this.SizeChanged += OnSizeChanged;
            this.MouseDown += OnMouseDown;
        }

        internal event PixelClickedHandler PixelClicked {
            add { pixelClicked += value; }
            remove { pixelClicked -= value; }
        }

        /// <summary>
        /// s is the on-screen size of one pixel, the largest that fits the whole picture inside the
        /// panel less a 1-unit border; left and top centre the picture. For a 100x50 picture in a
        /// 201x101 panel: s = min(200/100, 100/50) = 2 and left = top = (1)/2 + 1 = 1.5, so a click
        /// at (21.5, 11.5) maps to pixel (10, 5). The int cast truncates toward zero, so points
        /// less than one pixel left of or above the picture still map to column or row 0.
        /// </summary>
        private void OnMouseDown(object sender, MouseButtonEventArgs e) {
            Point p = e.GetPosition(this);
            double border = 1;
            double s = Math.Min((this.ActualWidth - border) / width, (this.ActualHeight - border) / height);
            double left = (this.ActualWidth - s * width) / 2 + border;
            double top = (this.ActualHeight - s * height) / 2 + border;
            int x = (int)((p.X - left) / s);
            if (x < 0 || width <= x) {
                return;
            }
            int y = (int)((p.Y - top) / s);
            if (y < 0 || height <= y) {
                return;
            }
            // With flipY on, row 0 is shown and reported at the bottom, so clicks match a y-up
            // coordinate system.
            if (this.flipY) {
                y = this.height - 1 - y;
            }
            if (pixelClicked != null) {
                pixelClicked(this, x, y);
            }
        }

        /// <summary>
        /// The picture turns upside down with the y axis, so that clicks and drawing agree.
        /// </summary>
        internal void FlipY() {
            // Toggles, so a second call restores the original orientation.
            this.flipY = !this.flipY;
            image.RenderTransform = new ScaleTransform(1, this.flipY ? -1 : 1);
        }

        /// <summary>
        /// Cache of a full screen in the last clear colour. It is rebuilt only when the colour
        /// changes or after SetSize drops it, so repeated clears in one colour cost just an array
        /// copy.
        /// </summary>
        private int[] clearBuffer = null;
        private int lastClearColor;
        internal void Clear(int color) {
            if (color != lastClearColor || clearBuffer == null) {
                if (clearBuffer == null) {
                    clearBuffer = new int[width * height];
                }
                for (int i = 0; i < clearBuffer.Length; i++) {
                    clearBuffer[i] = color; // set all pixels to the current background color
                }
                lastClearColor = color;
            }
            Array.Copy(clearBuffer, this.buffer, this.buffer.Length);
        }

        /// <summary>
        /// Writes at index x + y*width. A write that falls outside the array is swallowed by the
        /// empty catch, so lines may run off the screen without throwing.
        /// </summary>
        internal void DrawPixel(int x, int y, int color) {
            try {
                buffer[x + y * width] = color;
            } catch {
            }
        }

        /// <summary>
        /// Picks one of eight octant routines by the signs of dx and dy and which is larger, so
        /// each routine steps by exactly one along its main axis. On a boundary such as dx equal to
        /// dy, the first matching branch wins; a zero-length line falls into the first branch and
        /// draws only its start point.
        /// </summary>
        internal void DrawLine(int x0, int y0, int x1, int y1, int color) {
            int dx = x1 - x0;
            int dy = y1 - y0;
            if(dx>=0 && dy>=0 && dy<=dx) {
                // octant 0-45 deg of Bresenham's algorithm
                this.DrawLine1(x0, y0, x1, y1, color);
            } else if(dx>=0 && dy>=0 && dy>=dx) {
                // 45-90 deg
                this.DrawLine2(x0, y0, x1, y1, color);
            } else if(dx<=0 && dy>=0 && dy>=-dx) {
                // 90-135 deg
                this.DrawLine3(x0, y0, x1, y1, color);
            } else if(dx<=0 && dy>=0 && dy<=-dx) {
                // 135-180 deg
                this.DrawLine4(x0, y0, x1, y1, color);
            } else if(dx<=0 && dy<=0 && -dy<=-dx) {
                // 180-225 deg
                this.DrawLine5(x0, y0, x1, y1, color);
            } else if(dx<=0 && dy<=0 && -dy>=-dx) {
                // 225-270 deg
                this.DrawLine6(x0, y0, x1, y1, color);
            } else if(dx>=0 && dy<=0 && -dy>=dx) {
                // 270-315 deg
                this.DrawLine7(x0, y0, x1, y1, color);
            } else if(dx>=0 && dy<=0 && -dy<=dx) {
                // 315-360 deg
                this.DrawLine8(x0, y0, x1, y1, color);
            }
        }

        /// <summary>
        /// Bresenham for 0 &lt;= dy &lt;= dx: x steps by one, and y rises by one whenever delta is
        /// positive. From (0,0) to (4,2): dx=4, dy=2, delta=0, and the pixels are (0,0), (1,0) with
        /// delta 4, (2,1) with delta 0, (3,1) with delta 4, then (4,2).
        /// </summary>
        private void DrawLine1(int x0, int y0, int x1, int y1, int color) {
            int dx = x1-x0;
            int dy = y1-y0;
            int delta = 2*dy-dx;
            DrawPixel(x0, y0, color);
            int y = y0;
            for(int x=x0+1; x<=x1; x++) {
                if(delta>0) {
                    y++;
                    DrawPixel(x, y, color);
                    delta += 2*dy-2*dx;
                } else {
                    DrawPixel(x, y, color);
                    delta += 2*dy;
                }
            }
        }
        
        /// <summary>
        /// DrawLine1 with the roles of x and y swapped: y steps every time and x follows.
        /// </summary>
        private void DrawLine2(int x0, int y0, int x1, int y1, int color) {
            int dx = x1-x0;
            int dy = y1-y0;
            int delta = 2*dx-dy;
            DrawPixel(x0, y0, color);
            int x = x0;
            for(int y=y0+1; y<=y1; y++) {
                if(delta>0) {
                    x++;
                    DrawPixel(x, y, color);
                    delta += 2*dx-2*dy;
                } else {
                    DrawPixel(x, y, color);
                    delta += 2*dx;
                }
            }
        }
        
        /// <summary>
        /// The remaining routines mirror DrawLine1 or DrawLine2. dx and dy are taken as
        /// non-negative distances, and the loop counts down where the line runs toward smaller
        /// coordinates.
        /// </summary>
        private void DrawLine3(int x0, int y0, int x1, int y1, int color) {
            int dx = x0-x1;
            int dy = y1-y0;
            int delta = 2*dx-dy;
            DrawPixel(x0, y0, color);
            int x = x0;
            for(int y=y0+1; y<=y1; y++) {
                if(delta>0) {
                    x--;
                    DrawPixel(x, y, color);
                    delta += 2*dx-2*dy;
                } else {
                    DrawPixel(x, y, color);
                    delta += 2*dx;
                }
            }
        }
        
        private void DrawLine4(int x0, int y0, int x1, int y1, int color) {
            int dx = x0-x1;
            int dy = y1-y0;
            int delta = 2*dy-dx;
            DrawPixel(x0, y0, color);
            int y = y0;
            for(int x=x0-1; x>=x1; x--) {
                if(delta>0) {
                    y++;
                    DrawPixel(x, y, color);
                    delta += 2*dy-2*dx;
                } else {
                    DrawPixel(x, y, color);
                    delta += 2*dy;
                }
            }
        }

        private void DrawLine5(int x0, int y0, int x1, int y1, int color) {
            int dx = x0-x1;
            int dy = y0-y1;
            int delta = 2*dy-dx;
            DrawPixel(x0, y0, color);
            int y = y0;
            for(int x=x0-1; x>=x1; x--) {
                if(delta>0) {
                    y--;
                    DrawPixel(x, y, color);
                    delta += 2*dy-2*dx;
                } else {
                    DrawPixel(x, y, color);
                    delta += 2*dy;
                }
            }
        }
        
        private void DrawLine6(int x0, int y0, int x1, int y1, int color) {
            int dx = x0-x1;
            int dy = y0-y1;
            int delta = 2*dx-dy;
            DrawPixel(x0, y0, color);
            int x = x0;
            for(int y=y0-1; y>=y1; y--) {
                if(delta>0) {
                    x--;
                    DrawPixel(x, y, color);
                    delta += 2*dx-2*dy;
                } else {
                    DrawPixel(x, y, color);
                    delta += 2*dx;
                }
            }
        }
        
        private void DrawLine7(int x0, int y0, int x1, int y1, int color) {
            int dx = x1-x0;
            int dy = y0-y1;
            int delta = 2*dx-dy;
            DrawPixel(x0, y0, color);
            int x = x0;
            for(int y=y0-1; y>=y1; y--) {
                if(delta>0) {
                    x++;
                    DrawPixel(x, y, color);
                    delta += 2*dx-2*dy;
                } else {
                    DrawPixel(x, y, color);
                    delta += 2*dx;
                }
            }
        }
        
        private void DrawLine8(int x0, int y0, int x1, int y1, int color) {
            int dx = x1-x0;
            int dy = y0-y1;
            int delta = 2*dy-dx;
            DrawPixel(x0, y0, color);
            int y = y0;
            for(int x=x0+1; x<=x1; x++) {
                if(delta>0) {
                    y--;
                    DrawPixel(x, y, color);
                    delta += 2*dy-2*dx;
                } else {
                    DrawPixel(x, y, color);
                    delta += 2*dy;
                }
            }
        }

        /// <summary>
        /// Outline only. The top and bottom rows are drawn full length, then the side columns
        /// between them, so corners are not drawn twice. With height 1 the side ranges are empty,
        /// and a width or height of 0 draws nothing.
        /// </summary>
        internal void DrawRectangle(int x, int y, int width, int height, int color) {
            DrawHorizontalLine(x, x+width-1, y, color);
            DrawHorizontalLine(x, x+width-1, y+height-1, color);
            DrawVerticalLine(x, y+1, y+height-2, color);
            DrawVerticalLine(x+width-1, y+1, y+height-2, color);
        }

        /// <summary>
        /// Skips columns off screen and clips the row range; k advances one row per step by adding
        /// width. If the range is empty after clipping, nothing is written.
        /// </summary>
        private void DrawVerticalLine(int x, int y0, int y1, int color) {
            if(0<=x && x<width) {
                y0 = Math.Max(0, y0);
                y1 = Math.Min(y1, height-1);
                for(int k=x+y0*width; k<=x+y1*width; k+=width) {
                    this.buffer[k] = color;
                }
            }
        }
        
        private void DrawHorizontalLine(int x0, int x1, int y, int color) {
            if(0<=y && y<height) {
                x0 = Math.Max(0, x0);
                x1 = Math.Min(x1, width-1);
                for(int k=x0+y*width; k<=x1+y*width; k++) {
                    this.buffer[k] = color;
                }
            }
        }

        /// <summary>
        /// Turns the size into inclusive end corners, clips both to the screen and fills row by
        /// row. For example, x0=-2 and width 5 give columns -2 to 2, clipped to 0 to 2.
        /// </summary>
        internal void FillRectangle(int x0, int y0, int width, int height, int color) {
            int x1 = x0+width-1;
            int y1 = y0+height-1;
            x0 = Math.Max(0, x0);
            x1 = Math.Min(x1, this.width-1);
            y0 = Math.Max(0, y0);
            y1 = Math.Min(y1, this.height-1);
            if(x0<=x1 && y0<=y1) {
                for(int y=y0; y<=y1; y++) {
                    DrawHorizontalLine(x0, x1, y, color);
                }
            }
        }

        private Int32Rect wholeRectangle;
        internal void Update() {
            // Bgra32 has 32 bits per pixel, so bpp is 4 and a bitmap row is PixelWidth*4 bytes,
            // with one buffer int per pixel.
            int bpp = (wb.Format.BitsPerPixel + 7) / 8;
            int stride = wb.PixelWidth * bpp;
            wb.WritePixels(wholeRectangle, buffer, stride, 0);
        }
        
        /// <summary>
        /// Replaces the buffer and bitmap with blank ones of the new size. The clear cache is
        /// dropped because its length would no longer match.
        /// </summary>
        internal void SetSize(int width, int height) {
            this.width = width;
            this.height = height;
            double dpiX = 96, dpiY = 96;
            this.buffer = new int[width * height]; // one int per pixel
            this.clearBuffer = null;
            wholeRectangle = new Int32Rect(0, 0, width, height);
            wb = new WriteableBitmap(width, height, dpiX, dpiY, PixelFormats.Bgra32, null);
            image.Source = wb;
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e) {
            DoLayout();
        }

        /// <summary>
        /// The Image gets the panel's full size; with the Image's default uniform stretch the
        /// picture is centred, which matches the mapping in OnMouseDown.
        /// </summary>
        private void DoLayout() {
            if (this.ActualWidth > 0 && this.ActualHeight > 0 && image != null) {
                SetLeft(image, 0);
                SetTop(image, 0);
                image.Width = this.ActualWidth;
                image.Height = this.ActualHeight;
            }
        }
    }
}
