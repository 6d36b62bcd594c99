/*
 * Float angle helpers. The π constants are computed in double and cast once, and the conversions
 * scale by 180/π, so 90 degrees becomes about 1.5708 radians.
 */
using System;

namespace ProgrammingStudio.Gui.V3Panels
{
  internal class V3Angles
  {
    public const float FLOAT_PI = (float)Math.PI;
    public const float FLOAT_TAU = (float)(Math.PI * 2.0);
    public const float FLOAT_PI_HALF = (float)(Math.PI * 0.5);

    public static float RadiansToDegrees(float radians)
    {
      return (radians / (float)Math.PI) * 180.0f;
    }

    public static float DegreesToRadians(float degrees)
    {
      return (degrees / 180.0f) * (float)Math.PI;
    }
  }
}
