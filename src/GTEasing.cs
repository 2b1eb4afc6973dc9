/// <summary>
/// Easing equations after Robert Penner: t is the time passed, b the start value, c the change in
/// value and d the duration.
/// </summary>
public class GTEasing
{
	public static float linearTween(float t, float b, float c, float d)
	{
		return c * t / d + b;
	}
}
