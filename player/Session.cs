// The player stands in for the Unity engine's host: it loads the game's scenes and feeds them touches.
// A session is the one finger on the touch screen, moved by commands, and the frames that run meanwhile.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public class Session
{
	public const float c_frameTime = 1f / 30f;

	private bool m_isDown;
	private Vector2 m_position;

	/// <summary>
	/// Runs round(p_seconds * 30) frames with the finger as it is.
	/// </summary>
	public void Wait(float p_seconds)
	{
		int frames = (int)Math.Round(p_seconds * 30);
		for(int i = 0; i < frames; i++)
		{
			Host.Frame(c_frameTime);
		}
	}

	public void Down(float x, float y)
	{
		Step(TouchPhase.Began, new Vector2(x, y));
	}

	public void Move(float x, float y)
	{
		Step(TouchPhase.Moved, new Vector2(x, y));
	}

	/// <summary>
	/// The finger lifts where it last was; with no finger down, one frame runs untouched.
	/// </summary>
	public void Up()
	{
		if(!m_isDown)
		{
			Host.Frame(c_frameTime);
			return;
		}
		Host.Touch(TouchPhase.Ended, m_position);
		Host.Frame(c_frameTime);
		Host.Release();
		m_isDown = false;
	}

	/// <summary>
	/// One frame sees the finger in p_phase at p_position; the frames after see it resting there.
	/// </summary>
	private void Step(TouchPhase p_phase, Vector2 p_position)
	{
		m_position = p_position;
		m_isDown = true;
		Host.Touch(p_phase, p_position);
		Host.Frame(c_frameTime);
		Host.Touch(TouchPhase.Stationary, p_position);
	}

	/// <summary>
	/// What is on screen: texts, images, collider objects seen by the main camera, sounds.
	/// </summary>
	public List<string> Screen()
	{
		List<string> texts = new List<string>();
		List<string> images = new List<string>();
		List<string> objects = new List<string>();
		List<string> sounds = new List<string>();
		Camera camera = Camera.main;
		foreach(GameObject go in Host.SceneObjects)
		{
			if(!go.active)
			{
				continue;
			}
			GUIText text = go.GetComponent<GUIText>();
			if(text != null && text.enabled && OnScreen(text.GetScreenRect()))
			{
				texts.Add("text \"" + text.text.Replace("\n", "\\n") + "\" at " + Format(text.GetScreenRect()));
			}
			GUITexture image = go.GetComponent<GUITexture>();
			if(image != null && image.enabled && image.color.a > 0 && OnScreen(image.GetScreenRect()))
			{
				images.Add("image " + go.name + " at " + Format(image.GetScreenRect()));
			}
			Collider box = go.GetComponent<Collider>();
			if(box != null && box.enabled && camera != null)
			{
				string seen = Seen(camera, box);
				if(seen != null)
				{
					objects.Add(seen);
				}
			}
			AudioSource source = go.GetComponent<AudioSource>();
			if(source != null)
			{
				foreach(string clip in Host.Playing(source))
				{
					sounds.Add("sound " + clip);
				}
			}
		}
		List<string> lines = new List<string>(texts);
		lines.AddRange(images);
		lines.AddRange(objects);
		lines.AddRange(sounds);
		return lines;
	}

	/// <summary>
	/// The object's line when its centre is on screen and nothing is in front of it there, else null.
	/// </summary>
	private static string Seen(Camera p_camera, Collider p_box)
	{
		Vector3 point = p_camera.WorldToScreenPoint(p_box.bounds.center);
		if(point.z <= 0 || point.x < 0 || point.y < 0 || point.x >= UnityEngine.Screen.width || point.y >= UnityEngine.Screen.height)
		{
			return null;
		}
		RaycastHit hit;
		if(!Physics.Raycast(p_camera.ScreenPointToRay(point), out hit) || hit.collider != p_box)
		{
			return null;
		}
		string line = "object " + p_box.gameObject.name;
		TQCubePiece piece = p_box.GetComponent<TQCubePiece>();
		if(piece != null)
		{
			Vector3 a = piece.ArrayPosition;
			line += " [" + Mathf.RoundToInt(a.x) + ", " + Mathf.RoundToInt(a.y) + ", " + Mathf.RoundToInt(a.z) + "]";
		}
		return line + " at (" + Mathf.RoundToInt(point.x) + ", " + Mathf.RoundToInt(point.y) + ")";
	}

	private static bool OnScreen(Rect p_rect)
	{
		return p_rect.xMax > 0 && p_rect.yMax > 0 && p_rect.xMin < UnityEngine.Screen.width && p_rect.yMin < UnityEngine.Screen.height;
	}

	private static string Format(Rect p_rect)
	{
		return "(" + Mathf.RoundToInt(p_rect.x) + ", " + Mathf.RoundToInt(p_rect.y) + ", " + Mathf.RoundToInt(p_rect.width) + ", " + Mathf.RoundToInt(p_rect.height) + ")";
	}

	/// <summary>
	/// One command a line: wait S, down X Y, move X Y, up, screen. Blank lines and # comments are skipped.
	/// </summary>
	public void Run(TextReader p_input, TextWriter p_output)
	{
		string line;
		while((line = p_input.ReadLine()) != null)
		{
			line = line.Trim();
			if(line.Length == 0 || line.StartsWith("#"))
			{
				continue;
			}
			if(!Execute(line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries), p_output))
			{
				p_output.WriteLine("Error: unknown command: " + line);
			}
			p_output.Flush();
		}
	}

	private bool Execute(string[] p_words, TextWriter p_output)
	{
		float[] args = new float[p_words.Length - 1];
		for(int i = 1; i < p_words.Length; i++)
		{
			if(!float.TryParse(p_words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out args[i - 1]))
			{
				return false;
			}
		}
		switch(p_words[0] + "/" + args.Length)
		{
			case "wait/1":
				Wait(args[0]);
				return true;
			case "down/2":
				Down(args[0], args[1]);
				return true;
			case "move/2":
				Move(args[0], args[1]);
				return true;
			case "up/0":
				Up();
				return true;
			case "screen/0":
				foreach(string entry in Screen())
				{
					p_output.WriteLine(entry);
				}
				return true;
		}
		return false;
	}
}
