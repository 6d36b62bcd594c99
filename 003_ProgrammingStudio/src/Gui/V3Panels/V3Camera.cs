using System;

using System.Drawing;

using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace ProgrammingStudio.Gui.V3Panels
{
	/// <summary>
	/// First-person camera built from eye position, yaw and pitch, with a fixed upward vector.
	/// </summary>
	class V3Camera
	{
		// Angles
		private float pitch;
		private float yaw;

		// Location of eye
		private Vector3 eye;

		// Upwards vector
		private Vector3 up;

		public V3Camera(Vector3 location)
		{
			this.up = new Vector3(0.0f, 1.0f, 0.0f);
			this.eye = location;

			this.pitch = 0.0f;
			this.yaw = 0.0f;
		}

		public Vector3 Up
		{
			get
			{
				return this.up;
			}
		}

		public Vector3 Direction
		{
			get
			{
				// Yaw 0 and pitch 0 give (0, 0, -1), i.e. looking down the negative Z axis; the
				// vector is not normalised, e.g. yaw = pitch = pi/4 gives length about 1.22.
				float x = (float)(Math.Sin(this.yaw));   // left / right
				float y = (float)(Math.Sin(this.pitch));   // up / down
				float z = -(float)Math.Cos(this.pitch) * (float)Math.Cos(this.yaw); // forward / backward

				return new Vector3(x, y, z);
			}
		}

		/// <summary>
		/// Move the eye
		/// </summary>
		public void Move(Vector3 delta)
		{
			this.eye.X += delta.X;
			this.eye.Y += delta.Y;
			this.eye.Z += delta.Z;
		}

		/// <summary>
		/// Turn the camera
		/// </summary>
		public void Turn(float horizontalDelta, float verticalDelta)
		{
			// Horizontal movement
			float newYaw = this.yaw + horizontalDelta;
			// Keeps yaw inside (-2pi, 2pi); the sign follows the sum, as with the C# remainder.
			newYaw %= V3Angles.FLOAT_TAU;
			this.yaw = newYaw;

			// Vertical movement
			float angle = this.pitch + verticalDelta;
			// Pitch is clamped just inside [-pi/2, pi/2] so the view cannot flip over the top, nor
			// look along the up vector, where LookAt finds no sideways axis.
			if (angle > V3Angles.FLOAT_PI_HALF - 0.01f)
			{
				angle = V3Angles.FLOAT_PI_HALF - 0.01f;
			}
			else if (angle < -V3Angles.FLOAT_PI_HALF + 0.01f)
			{
				angle = -V3Angles.FLOAT_PI_HALF + 0.01f;
			}

			// Set tilt
			this.pitch = angle;
		}

		public void OnResize(EventArgs e, Rectangle rectangle)
		{
			GL.Viewport(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);

			// 45 degree vertical field of view, near plane 1 and far plane 64; a zero height gives
			// an infinite aspect ratio.
			Matrix4 projection = Matrix4.CreatePerspectiveFieldOfView(
				(float)Math.PI / 4, (float)rectangle.Width / rectangle.Height, 1.0f, 64.0f);
			GL.MatrixMode(MatrixMode.Projection);
			GL.LoadMatrix(ref projection);
		}

		public void SetView()
		{
			Matrix4 view = Matrix4.LookAt(this.eye, this.eye + Direction, this.up);
			GL.MatrixMode(MatrixMode.Modelview);
			GL.LoadMatrix(ref view);
		}
	}
}
