/*
 * Shows a grid of Path shapes coloured from two buffers: drawing calls write the back buffer, and
 * Update copies changed cells into the front buffer and onto their brushes. SetSize allocates both
 * buffers and the shapes, so it must run before Clear or Update, because their loops index those
 * arrays.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ProgrammingStudio.Gui.HexPanels
{
	internal class HexPanel : Canvas
	{
		private int width;
		private int height;
		private Color[,] front;
		private Color[,] back;
		private Path[,] hexagons;
		private bool showGrid;

		internal HexPanel()
		{
			showGrid = true;
			Background = Brushes.Black;
			SizeChanged += OnSizeChanged;
			MouseDown += OnMouseDown;
		}

		private void OnMouseDown(object sender, MouseButtonEventArgs e)
		{
			e.GetPosition(this);
		}

		internal void ShowGrid(bool show)
		{
			showGrid = show;
			DoLayout();
		}

		/// <summary>
		/// Writes only the back buffer, so nothing changes on screen until Update runs.
		/// </summary>
		internal void Clear(Color color)
		{
			for (int tx = 0; tx < width; tx++)
			{
				for (int ty = 0; ty < height; ty++)
				{
					back[tx, ty] = color;
				}
			}
		}

		internal void DrawPixel(int hexX, int hexY, Color color)
		{
		}

		internal void Update()
		{
			for (int x = 0; x < width; x++)
			{
				for (int y = 0; y < height; y++)
				{
					// Comparing the two buffers means only cells whose colour changed get a new
					// brush.
					if (front[x, y] != back[x, y])
					{
						front[x, y] = back[x, y];
						hexagons[x, y].Fill = new SolidColorBrush(front[x, y]);
					}
				}
			}
		}

		internal void SetSize(int width, int height)
		{
			this.width = width;
			this.height = height;
			back = new Color[width, height];
			front = new Color[width, height];
			Color backgroundColor = Color.FromRgb(150, 150, 255);

			for (int x = 0; x < width; x++)
			{
				for (int y = 0; y < height; y++)
				{
					back[x, y] = backgroundColor;
					front[x, y] = backgroundColor;
				}
			}

			// Calling this again replaces the old shapes with a new set.
			Children.Clear();
			hexagons = new Path[width, height];

			for (int x = 0; x < width; x++)
			{
				for (int y = 0; y < height; y++)
				{
					Path hex = new Path();
					hex.Fill = new SolidColorBrush(front[x, y]);
					hexagons[x, y] = hex;
					Children.Add(hex);
				}
			}

			DoLayout();
		}

		private void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			DoLayout();
		}

		private void DoLayout()
		{
			// Layout is skipped until the panel has a real size; inside this block the locals
			// width and height hide the grid-size fields, which are reached through this.
			if (ActualWidth > 0 && ActualHeight > 0)
			{
				double height = 100;

				double width = 100;

				if (hexagons != null)
				{
					for (int x = 0; x < this.width; x++)
					{
						for (int y = 0; y < this.height; y++)
						{
							// Every hexagon gets the same fixed size of 100 by 100.
							hexagons[x, y].Width = width;
							hexagons[x, y].Height = height;
						}
					}
				}
			}
		}
	}
}
