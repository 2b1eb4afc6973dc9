// The player stands in for the Unity engine's host: it loads the game's scenes and feeds them touches
// read from standard input.
using System;
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		Host.Reset();
		Host.PlayerPrefsFile = "playerprefs.txt";
		Levels.Register();
		Application.LoadLevel("splash");
		new Session().Run(Console.In, Console.Out);
		// The engine writes the preferences when the application quits.
		PlayerPrefs.Save();
	}
}
