/*
 * Shows the interpreter's pixel panels as PixelWindow objects, keyed by the long id the
 * interpreter uses. Open, close, title, flip and update requests go to the GUI thread through
 * GuiDispatcherService, while drawing calls reach the window's panel from the caller's thread
 * under a lock on windows. Clicks and key presses on a window are traced back to its id and
 * forwarded to ExecutionPixelPanel. An entry leaves windows only in OnClosing, which also tells
 * ExecutionPixelPanel to remove that id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Common;
using Common.Gui;
using Common.Services;
using Interpreter.Execution;
using Interpreter.Gui.PixelPanels;

namespace ProgrammingStudio.Gui.PixelPanels
{
	internal class PixelPanelController : IPixelPanelListener
	{
		/// <summary>
		/// Open windows by id; the dictionary object itself is the lock shared by the program's
		/// thread and the GUI thread.
		/// </summary>
		private Dictionary<long, PixelWindow> windows;

		internal PixelPanelController()
		{
			windows = new Dictionary<long, PixelWindow>();
		}

		/// <summary>
		/// Reverse lookup by reference, linear in the number of windows; -1 means the sender is not
		/// registered, and every event handler then does nothing.
		/// </summary>
		private long GetId(object obj)
		{
			foreach (long id in windows.Keys) {
				if (windows[id] == obj) {
					return id;
				}
			}
			return -1;
		}

		/// <summary>
		/// The program's thread asks this while the GUI thread adds and removes windows.
		/// </summary>
		private bool IsOpen(long id)
		{
			lock (windows) {
				return windows.ContainsKey(id);
			}
		}

		/*
		 * PixelWindow's events
		 */

		private void OnPixelClicked(object sender, int pixelX, int pixelY)
		{
			long id = GetId(sender);
			if (id >= 0) {
				ServiceLocator.I.Get<ExecutionPixelPanel>().OnMouseClicked(id, pixelX, pixelY);
			}
		}

		private void OnKeyDown(object sender, char c)
		{
			long id = GetId(sender);
			if (id >= 0) {
				ServiceLocator.I.Get<ExecutionPixelPanel>().OnKeyDown(id, c);
			}
		}

		private void OnKeyUp(object sender, char c)
		{
			long id = GetId(sender);
			if (id >= 0) {
				ServiceLocator.I.Get<ExecutionPixelPanel>().OnKeyUp(id, c);
			}
		}

		private void OnClosing(object sender, CancelEventArgs e)
		{
			// Runs for every closing window, before the id lookup, so it happens even for a window
			// not found in windows.
			ServiceLocator.I.Get<ExecutionService>().Process.DownKeepAlive();
			long id = GetId(sender);
			if (id >= 0) {
				// Unsubscribes all four handlers so a closed window raises nothing more; any
				// exception here is ignored and Remove below still runs.
				try {
					PixelWindow window = windows[id];
					window.Closing -= OnClosing;
					window.CharKeyDown -= OnKeyDown;
					window.CharKeyUp -= OnKeyUp;
					window.PixelClicked -= OnPixelClicked;
					lock (windows) {
						windows.Remove(id);
					}
				} catch {
				}
				ServiceLocator.I.Get<ExecutionPixelPanel>().Remove(id);
			}
		}

		/*
		 * IPixelPanelListener's methods
		 */

		public void OnOpen(long id, int width, int height)
		{
			// Handlers are attached before Show and the entry is added last, so drawing calls find
			// the id only after the window is visible.
			if (!IsOpen(id)) {
				ServiceLocator.I.Get<GuiDispatcherService>().Invoke(new Action(() => {
					PixelWindow window = new PixelWindow();
					window.PixelPanel.SetSize(width, height);
					window.Closing += OnClosing;
					window.CharKeyDown += OnKeyDown;
					window.CharKeyUp += OnKeyUp;
					window.PixelClicked += OnPixelClicked;
					window.Show();
					lock (windows) {
						windows.Add(id, window);
					}
				}));
			}
		}

		public void OnClose(long id)
		{
			// Closing is not unsubscribed, so Close still reaches OnClosing, which removes the
			// entry and notifies ExecutionPixelPanel.
			if (IsOpen(id)) {
				ServiceLocator.I.Get<GuiDispatcherService>().Invoke(new Action(() => {
					// The id may be gone between the IsOpen check and this dispatched action; the
					// resulting exception is ignored.
					try {
						PixelWindow window = windows[id];
						window.CharKeyDown -= OnKeyDown;
						window.CharKeyUp -= OnKeyUp;
						window.PixelClicked -= OnPixelClicked;
						window.Close();
					} catch {
					}
				}));
			}
		}

		public void OnTitleChanged(long id, string title)
		{
			if (IsOpen(id)) {
				ServiceLocator.I.Get<GuiDispatcherService>().Invoke(new Action(() => {
					try {
						windows[id].Title = title;
					} catch {
					}
				}));
			}
		}

		public void OnFlipY(long id)
		{
			if (IsOpen(id)) {
				ServiceLocator.I.Get<GuiDispatcherService>().Invoke(new Action(() => {
					try {
						windows[id].PixelPanel.FlipY();
					} catch {
					}
				}));
			}
		}

		public void OnClear(long id, PixelColor color)
		{
			try {
				// No dispatcher here: the lock keeps the lookup consistent with adds and removes,
				// and an unknown id is skipped.
				lock (windows) {
					if (windows.ContainsKey(id)) {
						windows[id].PixelPanel.Clear(ToWindowsColor(color));
					}
				}
			} catch {
			}
		}

		public void OnDrawPixel(long id, int x, int y, PixelColor color)
		{
			try {
				lock (windows) {
					if (windows.ContainsKey(id)) {
						windows[id].PixelPanel.DrawPixel(x, y, ToWindowsColor(color));
					}
				}
			} catch {
			}
		}

		public void OnDrawLine(long id, int x0, int y0, int x1, int y1, PixelColor color)
		{
			try {
				lock (windows) {
					if (windows.ContainsKey(id)) {
						windows[id].PixelPanel.DrawLine(x0, y0, x1, y1, ToWindowsColor(color));
					}
				}
			} catch {
			}
		}

		public void OnDrawRectangle(long id, int x, int y, int width, int height, PixelColor color)
		{
			try {
				lock (windows) {
					if (windows.ContainsKey(id)) {
						windows[id].PixelPanel.DrawRectangle(x, y, width, height, ToWindowsColor(color));
					}
				}
			} catch {
			}
		}

		public void OnFillRectangle(long id, int x, int y, int width, int height, PixelColor color)
		{
			try {
				lock (windows) {
					if (windows.ContainsKey(id)) {
						windows[id].PixelPanel.FillRectangle(x, y, width, height, ToWindowsColor(color));
					}
				}
			} catch {
			}
		}

		public void OnUpdate(long id)
		{
			if (IsOpen(id)) {
				ServiceLocator.I.Get<GuiDispatcherService>().Invoke(new Action(() => {
					try {
						windows[id].PixelPanel.Update();
					} catch {
					}
				}));
				// Dispatcher.Invoke is synchronous, and an empty action at ContextIdle priority,
				// below Render, makes the caller wait until the queued update and pending
				// rendering are done.
				ServiceLocator.I.Get<GuiDispatcherService>().Dispatcher.Invoke(new Action(() => {}), System.Windows.Threading.DispatcherPriority.ContextIdle);
			}
		}

		private int ToWindowsColor(PixelColor color)
		{
			// Packs 0xAARRGGBB with alpha fixed at 0xFF; red 255, green 128, blue 0 gives
			// 0xFFFF8000, which is negative as an int.
			return (int) (0xFF000000 | (color.Red << 16) | (color.Green << 8) | color.Blue);
		}
	}
}
