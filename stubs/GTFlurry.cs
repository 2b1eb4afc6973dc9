// Stand-in for the Flurry analytics service: events are logged instead of sent.
using System.Collections.Generic;
using UnityEngine;

public class GTFlurry
{
	public static void LogEvent(string p_event, Dictionary<string, string> p_parameters)
	{
		List<string> values = new List<string>();
		foreach(KeyValuePair<string, string> pair in p_parameters)
		{
			values.Add(pair.Key + "=" + pair.Value);
		}
		Debug.Log("Flurry event " + p_event + ": " + string.Join(", ", values.ToArray()));
	}
}
