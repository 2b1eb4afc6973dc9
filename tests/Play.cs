using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in is one global state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh engine for each test: no objects, prefs in memory, the game's plain singletons forgotten.
/// </summary>
public static class Play
{
	public static readonly List<string> s_lines = new List<string>();

	public static void Fresh()
	{
		Host.Reset();
		s_lines.Clear();
		Host.Output = s_lines.Add;
		typeof(TQStateTracker).GetField("s_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		typeof(GTFontManager).GetField("s_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
	}

	/// <summary>
	/// A fresh engine with the player's levels, the level p_level loaded.
	/// </summary>
	public static Session Start(string p_level)
	{
		Fresh();
		Levels.Register();
		Application.LoadLevel(p_level);
		return new Session();
	}

	/// <summary>
	/// A finger taps the middle of the button's image (down, then up).
	/// </summary>
	public static void Tap(this Session p_session, GTButton p_button)
	{
		Rect rect = p_button.m_background.GetScreenRect();
		p_session.Down(rect.center.x, rect.center.y);
		p_session.Up();
	}

	public static T Find<T>() where T : Object
	{
		return (T)Object.FindObjectOfType(typeof(T));
	}

	public static void Frames(float p_seconds)
	{
		for(int i = 0; i < Mathf.RoundToInt(p_seconds * 30); i++)
		{
			Host.Frame(1f / 30);
		}
	}
}
