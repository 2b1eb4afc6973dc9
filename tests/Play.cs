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
	/// Level p_level of world p_world started through the loading level, as the level select starts it.
	/// </summary>
	public static Session Load(int p_world, int p_level, bool p_intro)
	{
		Fresh();
		Levels.Register();
		TQStateTracker.Instance.m_worldNr = p_world;
		TQStateTracker.Instance.m_levelNr = p_level;
		TQStateTracker.Instance.m_showIntro = p_intro;
		Application.LoadLevel("loading");
		return new Session();
	}

	/// <summary>
	/// As Load without the intro, run until the game runs.
	/// </summary>
	public static Session Level(int p_world, int p_level)
	{
		Session s = Load(p_world, p_level, false);
		for(int i = 0; i < 100 && (Find<TQGameController>() == null || Find<TQGameController>().m_state != TQGameController.GameState.Running); i++)
		{
			s.Wait(0.1f);
		}
		return s;
	}

	/// <summary>
	/// A finger taps where the main camera sees p_world.
	/// </summary>
	public static void Tap(this Session p_session, Vector3 p_world)
	{
		Vector3 point = Camera.main.WorldToScreenPoint(p_world);
		p_session.Down(point.x, point.y);
		p_session.Up();
	}

	public static TQCubePiece Piece(int p_x, int p_y, int p_z)
	{
		foreach(TQCubePiece piece in Object.FindObjectsOfType(typeof(TQCubePiece)))
		{
			if(piece.ArrayPosition == new Vector3(p_x, p_y, p_z))
			{
				return piece;
			}
		}
		return null;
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
