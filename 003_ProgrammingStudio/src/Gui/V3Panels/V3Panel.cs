/*
 * Defines a first-person player whose camera moves along with it, and a controller that opens and
 * closes a separate window when the interpreter asks it to. The window's loop runs on a thread of
 * its own. If the window is closed from its own side, a keep-alive on the running process is
 * released. OnClose unsubscribes from Closing first, so that release does not happen when the
 * interpreter closes the window.
 */
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using OpenTK.Input;
using System;
using System.ComponentModel;
using System.Threading;

using Interpreter.Execution;
using Common.Services;

namespace ProgrammingStudio.Gui.V3Panels
{
	class V3Player
	{
		protected Vector3 location;
		protected V3Camera camera;

		public V3Player(Vector3 location)
		{
			this.location = location;
			this.camera = new V3Camera(location);
			// The camera starts 1.75 units above the location, and Move shifts both by the same
			// delta, which keeps this offset.
			camera.Move(new Vector3(0, 1.75f, 0));
		}

		public Vector3 Location { get { return location; } }
		public V3Camera Camera { get { return camera; } }

		public virtual void MoveLeft(float delta)
		{
			// The two cross products use opposite operand orders, so left and right point in
			// opposite directions. After normalizing, delta is the distance moved.
			Vector3 move = Vector3.Cross(camera.Up, camera.Direction);
			move.Normalize();
			Vector3 deltaMove = Vector3.Multiply(move, delta);

			Move(deltaMove);
		}

		public virtual void MoveRight(float delta)
		{
			Vector3 move = Vector3.Cross(camera.Direction, camera.Up);
			move.Normalize();
			Vector3 deltaMove = Vector3.Multiply(move, delta);

			Move(deltaMove);
		}

		public virtual void MoveForward(float delta)
		{
			Vector3 move = camera.Direction;
			move.Normalize();
			Vector3 deltaMove = Vector3.Multiply(move, delta);

			Move(deltaMove);
		}

		public virtual void MoveBackward(float delta)
		{
			Vector3 move = -camera.Direction;
			move.Normalize();
			Vector3 deltaMove = Vector3.Multiply(move, delta);

			Move(deltaMove);
		}

		protected virtual void Move(Vector3 delta)
		{
			location += delta;
			camera.Move(delta);
		}

		public virtual void Turn(float dx, float dy)
		{
			camera.Turn(dx, dy);
		}
	}

	class V3PanelController : Interpreter.Gui.V3Panels.IV3PanelListener
	{
		private V3Window window;

		public V3PanelController()
		{
			window = null;
		}

		private void OnClosing(object sender, CancelEventArgs e)
		{
			window = null;
			ServiceLocator.I.Get<ExecutionService>().Process.DownKeepAlive();
		}

		public void OnOpen(int width, int height)
		{
			if (window == null)
			{
				string title = "V3Panel (Press ESC to close)";
				double updatesPrSec = 60d;
				double framesPrSec = 60d;

				Thread t = new Thread(() =>
				{
					window = new V3Window(width, height, title);
					window.Closing += OnClosing;
					window.Run(updatesPrSec, framesPrSec);
				});

				t.Start();

				// The caller spins until the new thread has assigned window, so calls to OnClose
				// or OnTitleChanged that follow see the window.
				while (window == null)
				{
					Thread.Yield();
				}

				Thread.Sleep(100);
			}
		}

		public void OnClose()
		{
			if (window != null)
			{
				window.Closing -= OnClosing;
				window.Exit();

				window = null;
			}
		}

		public void OnTitleChanged(string title)
		{
			if (window != null) window.Title = title;
		}
	}
}
