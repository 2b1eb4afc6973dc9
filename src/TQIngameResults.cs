/*
 * Runs the level-cleared screen. Start reads the last attempt's stats from the state tracker and
 * fills in the time, moves and rotations. It picks a star rating by comparing the score with the
 * controller's gold and silver thresholds. Two coroutines then animate the score counting up and
 * the stars fading in one after another. The buttons either go back to the menu, replay the level
 * or load the next level. Every path, and Start itself, logs an analytics event with the world and
 * level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TQIngameResults : MonoBehaviour
{
	public GTButton m_btn_reset;
	public GTButton m_btn_menu;
	public GTButton m_btn_back;
	public GUIText m_txt_title;
	public GUIText m_txt_scoreTitle;
	public GUIText m_txt_timeTitle;
	public GUIText m_txt_rotationsTitle;
	public GUIText m_txt_movesTitle;
	public GUIText m_txt_score;
	public GUIText m_txt_time;
	public GUIText m_txt_rotations;
	public GUIText m_txt_moves;
	public GUITexture m_star1, m_star2, m_star3;
	public float m_scoreCountTime;
	public float m_starFadeTime;
	public GameObject m_sparclePrefab;
	public Vector3 m_sparcleOffset;
	public Camera m_particleCam;
	
	private int m_rotations;
	private int m_moves;
	private int m_time;
	
	public TQIngameHelp m_helpScreenPrefab;
	
	private LevelRating m_rating;

	// Use this for initialization
	void Start () 
	{
		SetFonts();
		LevelStats stats = TQStateTracker.Instance.LastStats;
		int score = stats.CalculateScore();
		// Formats seconds as minutes:seconds with two-digit seconds, e.g. 125 gives "2:05".
		m_txt_time.text = (stats.time/60) + ":" + (stats.time%60).ToString("D2");
		m_txt_rotations.text = stats.rotations.ToString();
		m_txt_moves.text = stats.moves.ToString();
		m_time = stats.time;
		m_rotations = stats.rotations;
		m_moves = stats.moves;
		m_txt_title.text = "Level " + TQStateTracker.Instance.m_levelNr + " Cleared";
		StartCoroutine( CountUpScore(score) );
		// The thresholds are strict, so a score exactly equal to GoldScore earns Silver, and one
		// equal to SilverScore earns Bronze. Bronze is the minimum here, so this screen never
		// shows zero stars.
		if ( score > TQGameController.Instance.GoldScore )
			m_rating = LevelRating.Gold;
		else if ( score > TQGameController.Instance.SilverScore )
			m_rating = LevelRating.Silver;
		else
			m_rating = LevelRating.Bronze;
		StartCoroutine( FadeInStars(m_rating) );
		m_btn_menu.m_btnAction = BackToMenu;
		
		// On level 25 the continue button is destroyed, so the player can only go back to the menu
		// or replay.
		if(TQStateTracker.Instance.m_levelNr == 25)
			Destroy(m_btn_back.gameObject);
		else
			m_btn_back.m_btnAction = Continue;
		
		m_btn_reset.m_btnAction = ResetWorld;
		
		// Finishing world 1, level 4 counts as the significant event for the rate-this-app prompt.
		if ( TQStateTracker.Instance.m_worldNr == 1 && TQStateTracker.Instance.m_levelNr == 4 )
			GTRateThisApp.UserDidSignificantEvent(true);
		
		SendFinishEvent();
	}
	
	/// <summary>
	/// Waits 0.3 s, then fades the stars in one at a time. The code reads m_rating rather than the
	/// parameter, but Start passes that same value. The last star is started without being awaited,
	/// so this coroutine ends while that star is still fading.
	/// </summary>
	IEnumerator FadeInStars( LevelRating p_rating )
	{
		yield return new WaitForSeconds(0.3f);
		switch ( m_rating )
		{
		case LevelRating.None:
			break;
		case LevelRating.Bronze:
			StartCoroutine( FadeInSingleStar(m_star1) );
			break;
		case LevelRating.Silver:
			yield return StartCoroutine( FadeInSingleStar(m_star1) );
			StartCoroutine( FadeInSingleStar(m_star2) );
			break;
		case LevelRating.Gold:
			yield return StartCoroutine( FadeInSingleStar(m_star1) );
			yield return StartCoroutine( FadeInSingleStar(m_star2) );
			StartCoroutine( FadeInSingleStar(m_star3) );
			break;
		}
	}
	
	/// <summary>
	/// Ramps the star's alpha from 0 to 1 over m_starFadeTime seconds. A zero or negative fade time
	/// jumps straight to 1. The sparkle is spawned once, on the first pass, where t is 0. If t
	/// starts at 1 because the fade time is not positive, no sparkle appears.
	/// </summary>
	IEnumerator FadeInSingleStar( GUITexture p_star )
	{
		float t = 0;
		float timePassed = 0;
		Color tmpCol = p_star.color;
		bool hasFired = false;
		while ( t < 1.0f )
		{
			t = m_starFadeTime > 0 ? timePassed/m_starFadeTime : 1;
			tmpCol.a = t;
			p_star.color = tmpCol;
			if ( !hasFired && t < 0.3f )
			{
				// The star's position is treated as viewport coordinates and turned into a world
				// point for the particle camera. The point is then moved 30 units toward that
				// camera so the sparkle sits in front of it.
				Vector3 particlePos = m_particleCam.ViewportToWorldPoint(p_star.transform.position + m_sparcleOffset);
				particlePos += (m_particleCam.transform.position-particlePos).normalized*30.0f;
				Instantiate(m_sparclePrefab, particlePos, Quaternion.identity);
				hasFired = true;
			}
			// Time is added after the frame ends, so the first pass always runs with t = 0 and
			// alpha 0.
			yield return new WaitForEndOfFrame();
			timePassed += Time.deltaTime;
		}
		tmpCol.a = 1;
		p_star.color = tmpCol;
	}
	
	/// <summary>
	/// Counts the score up with a quadratic ease. For a score of 1000, halfway through
	/// m_scoreCountTime shows (int)(1000*0.25) = 250. Once t reaches 1 the loop ends, and the last
	/// line leaves the exact score.
	/// </summary>
	IEnumerator CountUpScore( int p_score )
	{
		float t = 0;
		float timePassed = 0;
		while ( t < 1.0f )
		{
			t = m_scoreCountTime > 0 ? timePassed/m_scoreCountTime : 1;
			int currentScore = (int)(p_score*(t*t));
			m_txt_score.text = currentScore.ToString();
			yield return new WaitForEndOfFrame();
			timePassed += Time.deltaTime;
		}
		m_txt_score.text = p_score.ToString();
	}

	// Update is called once per frame
	void Update () 
	{		
			
	}
	
	void BackToMenu()
	{
		// Leaving after level 25 raises the outro flag, which the menu loader reads to play the
		// outro screens.
		TQStateTracker.Instance.m_showOutro = TQStateTracker.Instance.m_levelNr == 25;
		TQGameController.Instance.Quit();
		Dictionary<string, string> dict = new Dictionary<string, string>();
		dict.Add("World", TQStateTracker.Instance.m_worldNr.ToString());
		dict.Add("Level", TQStateTracker.Instance.m_levelNr.ToString());
		GTFlurry.LogEvent("UserQuitAfterFinish", dict);
	}

	void ResetWorld()
	{
		// Restarts the level and resumes play with the same fade and unpause steps as the pause
		// screen's back button.
		TQGameController.Instance.Reset();
		Destroy(gameObject);
		TQGameController.Instance.FadeToBlack(false);
		TQGameController.Instance.Pause(false);
		Dictionary<string, string> dict = new Dictionary<string, string>();
		dict.Add("World", TQStateTracker.Instance.m_worldNr.ToString());
		dict.Add("Level", TQStateTracker.Instance.m_levelNr.ToString());
		GTFlurry.LogEvent("UserResetAfterFinish", dict);
	}
	
	void Continue()
	{
		// The level number is raised before the loading scene is requested. The event logged
		// afterwards therefore reports the next level, not the one just finished.
		TQStateTracker.Instance.m_levelNr++;
		TQStateTracker.Instance.m_showIntro = false;
		Application.LoadLevel("loading");
		Dictionary<string, string> dict = new Dictionary<string, string>();
		dict.Add("World", TQStateTracker.Instance.m_worldNr.ToString());
		dict.Add("Level", TQStateTracker.Instance.m_levelNr.ToString());
		GTFlurry.LogEvent("UserContinuedAfterFinish", dict);
	}
	
	void SendFinishEvent()
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		dict.Add("World", TQStateTracker.Instance.m_worldNr.ToString());
		dict.Add("Level", TQStateTracker.Instance.m_levelNr.ToString());
		dict.Add("Time", m_time.ToString());
		dict.Add("Rotations", m_rotations.ToString());
		dict.Add("Moves", m_moves.ToString());
		GTFlurry.LogEvent("UserFinishedLevel", dict);
	}
	
	/// <summary>
	/// Gives every label its font and colour. The first material is the manager's own object and is
	/// recoloured in place. The later ones are copies made with new Material, so their colours
	/// affect only these labels.
	/// </summary>
	void SetFonts()
	{
		Material mat = GTFontManager.Instance.GetFontMaterial(GTFontManager.GTFont.Coolvetica_Medium);
		mat.color = new Color(0.86274f, 0.07450f, 0.06666f);
		Font font = GTFontManager.Instance.GetFont(GTFontManager.GTFont.Coolvetica_Medium);
		m_txt_moves.font = m_txt_rotations.font = m_txt_time.font = font;
		m_txt_moves.material = m_txt_rotations.material = m_txt_time.material = mat;
		
		mat = new Material(GTFontManager.Instance.GetFontMaterial(GTFontManager.GTFont.Fondamento_Medium));
		mat.color = Color.black;
		font = GTFontManager.Instance.GetFont(GTFontManager.GTFont.Fondamento_Medium);
		m_txt_movesTitle.font = m_txt_timeTitle.font = m_txt_rotationsTitle.font = font;
		m_txt_movesTitle.material = m_txt_timeTitle.material = m_txt_rotationsTitle.material = mat;
		
		mat = new Material(GTFontManager.Instance.GetFontMaterial(GTFontManager.GTFont.Fondamento_Large));
		mat.color = Color.white;
		font = GTFontManager.Instance.GetFont(GTFontManager.GTFont.Fondamento_Large);
		m_txt_title.font = font;
		m_txt_title.material = mat;
		
		mat = new Material(GTFontManager.Instance.GetFontMaterial(GTFontManager.GTFont.Coolvetica_Large));
		mat.color = new Color(0.86274f, 0.07450f, 0.06666f);
		font = GTFontManager.Instance.GetFont(GTFontManager.GTFont.Coolvetica_Large);
		m_txt_score.font = font;
		m_txt_score.material = mat;
		
		mat = new Material(GTFontManager.Instance.GetFontMaterial(GTFontManager.GTFont.Fondamento_Large));
		mat.color = Color.black;
		font = GTFontManager.Instance.GetFont(GTFontManager.GTFont.Fondamento_Large);
		m_txt_scoreTitle.font = font;
		m_txt_scoreTitle.material = mat;
	}
}
