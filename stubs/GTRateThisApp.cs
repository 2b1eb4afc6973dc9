// Stand-in for the app store's rate-this-app prompt: the event is logged, no prompt is shown.
using UnityEngine;

public class GTRateThisApp
{
	public static void UserDidSignificantEvent(bool p_canPromptForRating)
	{
		Debug.Log("RateThisApp significant event: " + p_canPromptForRating);
	}
}
