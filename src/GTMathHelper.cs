/// <summary>
/// Integer helpers; GCD runs Euclid's remainder loop, e.g. GCD(12, 18) gives 6.
/// </summary>
public class GTMathHelper
{
	public GTMathHelper()
	{
	}
	
	// returns Greatest common divisor
	public static int GCD(int a, int b)
	{
		int temp;
		while(b != 0)
		{
			temp = a % b;
			a= b;
			b = temp;
		}
		return a;
	}
}
