using UnityEngine;

/// <summary>
/// Game state that outlives level loads: the chosen world and level, pending intro/outro, the menu
/// page to show, the last finished run and the sound settings.
/// </summary>
public class TQStateTracker
{
	public const string c_mainMenuScreen = "Menus/TQMainMenu";
	public const string c_levelSelectScreen = "Menus/TQLevelSelect";
	
	private const string c_musicKey = "MusicOn";
	private const string c_soundKey = "SoundOn";
	private const int c_worldCount = 3;
	private const int c_levelsPerWorld = 25;
	
	private static TQStateTracker s_instance;
	
	public int m_worldNr = 1;
	public int m_levelNr = 1;
	public bool m_showIntro;
	public bool m_showOutro;
	
	private string m_currentMenuScreen = c_mainMenuScreen;
	
	public static TQStateTracker Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new TQStateTracker();
			}
			return s_instance;
		}
	}
	
	public bool MusicOn
	{
		get { return GetSetting(c_musicKey); }
		set { SetSetting(c_musicKey, value); }
	}
	
	public bool SoundOn
	{
		get { return GetSetting(c_soundKey); }
		set { SetSetting(c_soundKey, value); }
	}
	
	/// <summary>
	/// Resources path of the menu page the menu level opens with.
	/// </summary>
	public string CurrentMenuScreen
	{
		get { return m_currentMenuScreen; }
		set { m_currentMenuScreen = value; }
	}
	
	public LevelStats LastStats { get; set; }
	
	/// <summary>
	/// Deletes every saved level result and solved mask; the sound settings stay.
	/// </summary>
	public void ResetAllStats()
	{
		for (int world = 1; world <= c_worldCount; world++)
		{
			for (int level = 1; level <= c_levelsPerWorld; level++)
			{
				// Same keys as LevelStats.SaveToPlayerPrefs.
				string prefix = "world" + world + "level" + level;
				PlayerPrefs.DeleteKey(prefix + "time");
				PlayerPrefs.DeleteKey(prefix + "rotations");
				PlayerPrefs.DeleteKey(prefix + "moves");
				PlayerPrefs.DeleteKey(prefix + "rating");
			}
			PlayerPrefs.DeleteKey("World" + world + "Solved");
		}
		PlayerPrefs.Save();
	}
	
	private static bool GetSetting(string p_key)
	{
		// Settings never saved count as on.
		return !PlayerPrefs.HasKey(p_key) || PlayerPrefs.GetInt(p_key) == 1;
	}
	
	private static void SetSetting(string p_key, bool p_isOn)
	{
		PlayerPrefs.SetInt(p_key, p_isOn ? 1 : 0);
		PlayerPrefs.Save();
	}
}
