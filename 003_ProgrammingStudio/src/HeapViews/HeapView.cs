using System.Windows;
using System.Windows.Controls;

namespace ProgrammingStudio.HeapViews
{
	/// <summary>
	/// Heap view displays the objects in the memory space.
	/// </summary>
	class HeapView: Canvas
	{
		public HeapView()
		{
			// A single object view is placed at a fixed 10,10 offset from the canvas's top-left
			// corner.
			ObjectView ov = new ObjectView();
			Canvas.SetLeft(ov, 10);
			Canvas.SetTop(ov, 10);
			Children.Add(ov);
		}
	}
}
