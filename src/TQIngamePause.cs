/*
 * Runs the in-game pause screen. Start shows the stars of the best saved rating for the current
 * level, titles the screen and wires four buttons. Each button either resumes play, restarts the
 * level, opens the help screen or quits to the menu. Quitting and restarting first log an
 * analytics event that carries the time, moves and rotations passed to SetStats.
 */
using UnityEngine;
using System.Collections.Generic;

public class TQIngamePause : MonoBehaviour
{
	public GTButton m_btn_reset;
	public GTButton m_btn_menu;
	public GTButton m_btn_help;
	public GTButton m_btn_back;
	public GameObject m_star1, m_star2, m_star3;
		
	private int m_time;
	private int m_moves;
	private int m_rotations;
	
	public TQIngameHelp m_helpScreenPrefab;
	public GUIText m_txtTitle;
	
	private LevelRating m_rating;
	/// <summary>
	/// Shows as many stars as the rating earns, filled from the left: Bronze one, Silver two, Gold
	/// three. Any other value leaves the stars as they were.
	/// </summary>
	public LevelRating Rating 
	{ 
		get { return m_rating; } 
		set 
		{
			m_rating = value;
			switch ( m_rating )
			{
			case LevelRating.None:
				m_star1.active = m_star2.active = m_star3.active = false;
				break;
			case LevelRating.Bronze:
				m_star2.active = m_star3.active = false;
				m_star1.active = true;
				break;
			case LevelRating.Silver:
				m_star3.active = false;
				m_star1.active = m_star2.active = true;
				break;
			case LevelRating.Gold:
				m_star1.active = m_star2.active = m_star3.active = true;
				break;
			}
		}
	}

	// Use this for initialization
	void Start () 
	{
		// Reads the saved best result for this world and level, not the attempt in progress, so
		// the stars show the record so far.
		LevelStats stats = LevelStats.LoadFromPlayerPrefs( TQStateTracker.Instance.m_worldNr, TQStateTracker.Instance.m_levelNr );
		Rating = stats.levelRating;
		m_btn_menu.m_btnAction = BackToMenu;
		m_btn_help.m_btnAction = ShowTutorial;
		m_btn_back.m_btnAction = Continue;
		m_btn_reset.m_btnAction = ResetWorld;
		Material pMat = GTFontManager.Instance.GetFontMaterial(GTFontManager.GTFont.Fondamento_Large);
		pMat.color = Color.black;
		m_txtTitle.font = GTFontManager.Instance.GetFont(GTFontManager.GTFont.Fondamento_Large);
		m_txtTitle.material = pMat;
		m_txtTitle.text = "Level " + TQStateTracker.Instance.m_levelNr;
	}
	
	/// <summary>
	/// Holds the current attempt's figures only for the quit and reset events. If this is never
	/// called, those events report zeros.
	/// </summary>
	public void SetStats( int p_time, int p_moves, int p_rotations )
	{
		m_time = p_time;
		m_moves = p_moves;
		m_rotations = p_rotations;
	}

	// Update is called once per frame
	void Update () 
	{		
	}
	
	void BackToMenu()
	{
		SendQuitEvent( "UserQuit" );
		TQGameController.Instance.Quit();
	}

	void ShowTutorial()
	{
		// The help screen takes over. Its own back button unpauses the game, so the pause screen
		// is destroyed here instead of resuming.
		Instantiate(m_helpScreenPrefab);
		GameObject.Destroy(gameObject);
	}

	/// <summary>
	/// Logs the restart before the controller resets, then resumes the same way the back button
	/// does.
	/// </summary>
	void ResetWorld()
	{
		SendQuitEvent( "UserResetWorld" );
		TQGameController.Instance.Reset();
		Continue();
	}

	void Continue()
	{
		Destroy(gameObject);
		TQGameController.Instance.FadeToBlack(false);
		TQGameController.Instance.Pause(false);
	}
	
	/// <summary>
	/// Builds one analytics event keyed by world, level, time, rotations and moves under the given
	/// event name.
	/// </summary>
	void SendQuitEvent( string p_event )
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		dict.Add("World", TQStateTracker.Instance.m_worldNr.ToString());
		dict.Add("Level", TQStateTracker.Instance.m_levelNr.ToString());
		dict.Add("Time", m_time.ToString());
		dict.Add("Rotations", m_rotations.ToString());
		dict.Add("Moves", m_moves.ToString());
		GTFlurry.LogEvent(p_event, dict);
	}
}
