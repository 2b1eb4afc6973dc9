/*
 * Runs the level-select screen for the current world. InitializeButtons rebuilds the scroll view
 * with one button per level of the selected world. It decides which levels are enabled from a
 * saved bitmask of solved levels and adds up earned stars against the maximum. Menu and level
 * transitions go through the shared black-screen fade, whose completion callback does the actual
 * switch.
 */
using UnityEngine;

public class TQLevelSelect : MonoBehaviour
{
	public GTButton m_btn_back;
	public GameObject m_mainMenuScreen;
	public TQLevelButton m_buttonPrefab;
	public TQWorldSelector m_worldSelector;
	public GTScrollView m_scrollView;
	public GUIText m_starsText;
	private GTFadeToBlack m_blackScreen;
	private GameObject m_nextScreen;


	// Use this for initialization
	void Start () 
	{
		m_scrollView.Initialize();
		m_worldSelector.Initialize();
		m_blackScreen = GameObject.Find("black_screen").GetComponent<GTFadeToBlack>();
		m_blackScreen.FadeOut(null);
		m_btn_back.m_btnAction = GoToMainMenu;
		InitializeButtons();
		if(TQStateTracker.Instance.m_showOutro)
		{
			TQStateTracker.Instance.m_showOutro = false;
			EnableAll(false);
		}
		Material pMat = GTFontManager.Instance.GetFontMaterial(GTFontManager.GTFont.Fondamento_Medium);
		pMat.color = Color.white;
		m_starsText.font = GTFontManager.Instance.GetFont(GTFontManager.GTFont.Fondamento_Medium);
		m_starsText.material = pMat;
	}
	
	/// <summary>
	/// The scroll view component itself is only ever switched on here, never off. Its items are
	/// toggled through its own EnableAll.
	/// </summary>
	public void EnableAll( bool p_doEnable )
	{
		m_btn_back.enabled = p_doEnable;
		m_worldSelector.enabled = p_doEnable;
		if(p_doEnable)
			m_scrollView.enabled = p_doEnable;
		m_scrollView.EnableAll(p_doEnable);
	}
	
	public void InitializeButtons()
	{
		m_scrollView.Clear();
		int numLevels = m_worldSelector.NumLevels;
		int worldNum = TQStateTracker.Instance.m_worldNr;
		// Bit i-1 is set when level i is solved. A world with no saved key reads as 0, so no level
		// counts as solved.
		int levelFinishMask = PlayerPrefs.GetInt("World" + worldNum + "Solved");
		int maxRating = numLevels*3;
		int totalRating = 0;
		for ( int i = 0; i < numLevels; ++i )
		{
			TQLevelButton button = Instantiate(m_buttonPrefab) as TQLevelButton;
			button.LevelNum = i+1;
			button.m_btnAction = StartLevel;
			m_scrollView.AddItem(button);
			// In a locked world every button is disabled and starless, and nothing adds to the
			// star total.
			if ( !m_worldSelector.IsUnlocked )
			{
				button.Enabled = false;
				button.Rating = LevelRating.None;
				continue;
			}

			// A level opens if either of the two levels before it is solved. For level 5: curMask
			// 16, p1 8 (level 4), p2 4 (level 3). For levels 1 and 2 a condition mask is 0, which
			// always matches, and the check further down also forces levels 1 to 3 open.
			int curMask = 1<<(button.LevelNum-1);
			int p1ConditionMask = curMask>>1;
			int p2ConditionMask = curMask>>2;
			button.Enabled = ((p1ConditionMask & levelFinishMask) == p1ConditionMask) || ((p2ConditionMask & levelFinishMask) == p2ConditionMask);
			LevelStats stats = LevelStats.LoadFromPlayerPrefs( worldNum, button.LevelNum );
			button.Rating = stats.levelRating;
			
			// Bronze, Silver and Gold add 1, 2 and 3 stars, out of 3 per level.
			if ( stats.levelRating == LevelRating.Bronze )
			{
				totalRating += 1;
			}
			else if ( stats.levelRating == LevelRating.Silver )
			{
				totalRating += 2;
			}
			else if ( stats.levelRating == LevelRating.Gold )
			{
				totalRating += 3;
			}
			
			if(button.LevelNum <= 3)
				button.Enabled = true;
		}
		m_starsText.text = totalRating.ToString() + "/" + maxRating.ToString();
		// A world with no levels shows "?/?" instead of "0/0".
		if ( maxRating == 0 && totalRating == 0 )
			m_starsText.text = "?/?";
	}

	// Update is called once per frame
	void Update () 
	{
		
	}
	
	void StartLevel()
	{
		m_blackScreen.FadeIn(GoToLevel);
	}
	
	void GoToMainMenu()
	{
		m_nextScreen = m_mainMenuScreen; 
		m_blackScreen.FadeIn(GoToNextScreen);
	}
	
	void GoToNextScreen()
	{
		Instantiate(m_nextScreen);
		Destroy(gameObject);
	}
	
	void GoToLevel()
	{
		// The intro is shown only when level 1 is started from here.
		TQStateTracker.Instance.m_showIntro = TQStateTracker.Instance.m_levelNr == 1;
		Destroy(gameObject);
		Application.LoadLevel("loading");
	}
}
