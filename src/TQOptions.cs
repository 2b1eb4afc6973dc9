/*
 * Runs the options screen. It covers music and sound toggles kept in the state tracker, a stats
 * reset behind a confirmation box, and a news popup. Tutorial and back navigation go through the
 * black-screen fade. While a popup or message box is open, EnableAllButtons(false) freezes the
 * screen's buttons and the credits scroll, and they are turned back on when the popup answers or
 * closes.
 */
using UnityEngine;

public class TQOptions : MonoBehaviour
{
	public GTButton m_btn_back;
	public GTToggleButton m_btn_music;
	public GTToggleButton m_btn_sfx;
	public GTButton m_btn_reset;
	public GTButton m_btn_tutorial;
	public GTButton m_btn_news;
	public TQCredits m_credits;
	public GameObject m_mainMenuScreen;
	public GameObject m_newsScreen;
	public GameObject m_tutorialScreen;
	public GUIText m_txt_btnReset;
	public GUIText m_txt_btnTutorial;
	public GUIText m_txt_btnNews;
	public GTMessageBox m_msgBoxPrefab;
	private GTFadeToBlack m_blackScreen;
	private GameObject m_nextScreen;

	// Use this for initialization
	void Start () 
	{
		m_blackScreen = GameObject.Find("black_screen").GetComponent<GTFadeToBlack>();
		m_blackScreen.FadeOut(null);
		m_btn_back.m_btnAction = GoToMainMenu;
		m_btn_tutorial.m_btnAction = GoToTutorial;
		m_btn_reset.m_btnAction = ResetStats;
		m_btn_news.m_btnAction = ShowNews;
		// Each toggle's state is set from the tracker before its actions are assigned.
		m_btn_music.IsOn = TQStateTracker.Instance.MusicOn;
		m_btn_music.m_btnAction = MusicOn;
		m_btn_music.m_btnOffAction = MusicOff;
		m_btn_sfx.IsOn = TQStateTracker.Instance.SoundOn;
		m_btn_sfx.m_btnAction = SoundOn;
		m_btn_sfx.m_btnOffAction = SoundOff;
		SetFonts();
	}

	// Update is called once per frame
	void Update () 
	{
	}
	
	void GoToMainMenu()
	{
		m_nextScreen = m_mainMenuScreen;
		m_blackScreen.FadeIn(GoToNextScreen);
	}
	
	void GoToTutorial()
	{
		m_nextScreen = m_tutorialScreen;
		m_blackScreen.FadeIn(GoToNextScreen);
	}
	
	void ResetStats()
	{
		EnableAllButtons(false);
		// The message box is given this object's name and the method name ResetMsgResponse, and
		// the answer comes back through that method.
		GTMessageBox.ShowMessageBox("Warning!",
			"Do you really want to reset all of your stats?",
			gameObject.name,
			"ResetMsgResponse");
	}
	
	void ResetMsgResponse( string p_response )
	{
		// Buttons come back for any answer, but only the exact string "Ok" resets the stats.
		EnableAllButtons(true);
		if ( p_response == "Ok" )
			TQStateTracker.Instance.ResetAllStats();
	}
	
	void GoToNextScreen()
	{
		Instantiate(m_nextScreen);
		Destroy(gameObject);
	}
	
	void ShowNews()
	{
		EnableAllButtons(false);
		// The buttons stay off until the news popup's Close turns them back on.
		Instantiate(m_newsScreen);
	}
	
	public void EnableAllButtons( bool p_doEnable )
	{
		m_btn_back.enabled = p_doEnable;
		m_btn_music.enabled = p_doEnable;
		m_btn_news.enabled = p_doEnable;
		m_btn_reset.enabled = p_doEnable;
		m_btn_sfx.enabled = p_doEnable;
		m_btn_tutorial.enabled = p_doEnable;
		// Disabling the credits component stops its Update, so the credits stop scrolling while a
		// popup is open.
		m_credits.enabled = p_doEnable;
	}
	
	void SoundOn()
	{
		TQStateTracker.Instance.SoundOn = true;
	}

	void SoundOff()
	{
		TQStateTracker.Instance.SoundOn = false;
	}
	
	/// <summary>
	/// Turning music on or off updates the stored flag and starts or stops the menu music at once.
	/// The sound handlers only store their flag.
	/// </summary>
	void MusicOn()
	{
		TQStateTracker.Instance.MusicOn = true;
		TQMenuAudio.Instance.StartMusic();
	}

	void MusicOff()
	{
		TQStateTracker.Instance.MusicOn = false;
		TQMenuAudio.Instance.StopMusic();
	}
	
	void SetFonts()
	{
		// One material, taken from the manager and recoloured in place, is shared by all three
		// button labels.
		Material mat = GTFontManager.Instance.GetFontMaterial(GTFontManager.GTFont.Coolvetica_Medium);
		mat.color = Color.white;
		m_txt_btnNews.font = GTFontManager.Instance.GetFont(GTFontManager.GTFont.Coolvetica_Medium);
		m_txt_btnNews.material = mat;
		m_txt_btnReset.font = GTFontManager.Instance.GetFont(GTFontManager.GTFont.Coolvetica_Medium);
		m_txt_btnReset.material = mat;
		m_txt_btnTutorial.font = GTFontManager.Instance.GetFont(GTFontManager.GTFont.Coolvetica_Medium);
		m_txt_btnTutorial.material = mat;
	}
}
